/*
 * Drives a coupon share list window whose data and requests live in the shared
 * CouponShareMessageCtrl. Only the first ShowWindow asks the controller for the list and shows a
 * loading circle; the list callback then fills the list and hides the circle. Each collect
 * callback updates the coin balance and plays a coin effect on success, or marks the item failed,
 * then drops the coupon id. Three seconds after the latest collect result, an emptied list is
 * cleared and requested again. Handlers are attached only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class CouponShareListMessageWindow : MonoBehaviour
{
	public Transform m_UIRoot;
	public CouponList m_CouponList;
	public GameObject m_NoCouponObj;
	public Transform m_LoadingCircle;

	/// <summary>
	/// Read once when the component is created, so later calls use that same controller object.
	/// </summary>
	private CouponShareMessageCtrl m_Ctrl = CouponShareMessageCtrl.Instance;
	private List<PlayerCouponListItemData> m_PlayerCouponListItemData;
	private bool m_isShowBefore = false;

	public void ShowWindow()
	{
		// The flag is set on the first call, so later calls only reactivate the root and never
		// fetch again.
		if (m_isShowBefore == false)
		{
			m_LoadingCircle.gameObject.SetActive(true);
			m_Ctrl.SeneGetCouponList(UserData.Instance.m_sArkID);
			m_isShowBefore = true;
			m_UIRoot.gameObject.SetActive(true);
		}
		else
		{
			m_UIRoot.gameObject.SetActive(true);
		}
	}

	public void DisableWindow()
	{
		m_UIRoot.gameObject.SetActive(false);
	}

	void InitCouponList()
	{
		m_CouponList.InitList(m_Ctrl.PlayerCouponListItemData);

		// The "no coupon" object shows exactly when the controller's list has zero entries.
		m_NoCouponObj.SetActive(m_Ctrl.PlayerCouponListItemData.Count == 0);
		m_LoadingCircle.gameObject.SetActive(false);
	}

	public void GetCouponListCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		InitCouponList();
	}

	private void UpdateUI(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		JSON data = (JSON)cmdData["data"];

		// The "coin" field acts as the success flag: any value above zero counts as a credited
		// collect.
		int isSuccess = System.Convert.ToInt32(data["coin"]);
		string coupon_id = System.Convert.ToString(data["coupon_id"]);

		if (isSuccess > 0)
		{
			double _dCoinNum = System.Convert.ToDouble(data["user_balance"]); 

			MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(_dCoinNum, true);
			UserData.Instance.m_dCoinNum = _dCoinNum;

			if (string.IsNullOrEmpty(coupon_id) == false)
			{
				PlayCoinEffect(coupon_id);
				m_Ctrl.DelCouponIDListByID(coupon_id);
			}
		}
		else
		{
			GameObject _go = m_CouponList.GetItemByCouponID(coupon_id);
			if (_go != null)
			{
				_go.GetComponent<CouponShareItem>().FailToCollect();
			}
			m_Ctrl.DelCouponIDListByID(coupon_id);
		}

		//領取快的時候清單可能在呼叫api前就刪除item 再來判斷
		CancelInvoke("DoCheckList");
		// Cancelling first restarts the timer, so several quick collects lead to a single check
		// three seconds after the last one.
		Invoke("DoCheckList", 3.0f);
	}

	private void PlayCoinEffect(string id)
	{
		GameObject _go = m_CouponList.GetItemByCouponID(id);

		if (_go != null)
		{
			Vector3 _pos = _go.GetComponent<CouponShareItem>().m_ButtonCoin.transform.position;

			//起始點
			Vector2 _fallPosition = new Vector2(_pos.x, _pos.y);
			//偏移角度
			Vector2 _fallFaceDir = new Vector2(_pos.x, _pos.y + 0.03f);
			//目標位置
			Vector2 _targetPosition = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);

			// The integer overload excludes its upper bound, so 4 to 6 coins fly.
			CoinFly.Begin(UnityEngine.Random.Range(4, 7), _fallPosition, _fallFaceDir, _targetPosition, null, true);
		}
	}

	/// <summary>
	/// 缓存领取的优惠券，列表为空再次访问接口，造成闪烁
	/// </summary>
	void DoCheckList()
	{
		// A refetch happens only when the controller's list is empty; otherwise nothing changes.
		if (m_Ctrl.PlayerCouponListItemData.Count == 0)
		{
			m_CouponList.RemoveAllListItems();
			m_Ctrl.SeneGetCouponList(UserData.Instance.m_sArkID);
			m_LoadingCircle.gameObject.SetActive(true);
		}
	}

	private void DoError()
	{
		PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);
	}

	void OnEnable()
	{
		// The static events are unsubscribed in OnDisable, so results that arrive while the window
		// is disabled are not handled here.
		CouponShareMessageCtrl.s_GetCouponListCallback += GetCouponListCallback;
		CouponShareMessageCtrl.s_CollectCoupoCallback += UpdateUI;
		CouponShareMessageCtrl.Instance.OnErrorCallBack += DoError;
	}

	void OnDisable()
	{
		CouponShareMessageCtrl.s_GetCouponListCallback -= GetCouponListCallback;
		CouponShareMessageCtrl.s_CollectCoupoCallback -= UpdateUI;
		CouponShareMessageCtrl.Instance.OnErrorCallBack -= DoError;
	}

	public void CleanData()
	{
		CouponShareMessageCtrl.Instance.CleanData();
	}
}
