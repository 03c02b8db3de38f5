/*
 * Opens the bet selection popup for a fish hunter room. OpenUI records the chosen room, copies the
 * room's bet list into four parallel arrays, hands them to the popup's FishHunterEnterGameCtrl and
 * logs an event by room type. The controller reference is kept so UpdateBtnData can push the same
 * arrays again, until ResetEnterGameCtrl clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#pragma warning disable 108
public class FishHunterOpenUI : MonoBehaviour
{
	private FishHunterEnterGameCtrl				m_EnterGameCtrl;
	#region STATIC

	/// <summary>
	/// Set in Start; OpenUI does nothing until then.
	/// </summary>
	private bool	m_InitFinish;

	#endregion

	#region RESOURCE REFERENCE

	[SerializeField]
	private Vector3		m_Position			= new Vector3( 0f, 0f, 0f );
	[SerializeField]
	private float		m_fAppearTime		= 0.2f;	//上升时间

	#endregion
	/// <summary>
	/// The four arrays are parallel: index i in each describes the same bet option. SetBetBtnData
	/// resizes them to the room's bet count.
	/// </summary>
	private int[] m_iLimitLv = new int[4];                  // 下注金额限制, 1st BB, 2nd BB, 3rd BB, 4th BB
	private short[] m_sJpLimitVIPLv = new short[4];
	private int[] m_iBetValue = new int[4];
	private int[] m_iLimitVipLv = new int[4];             // vip 會員等級
	#region MONOBEHAVIOUR METHOD

	void Start()
	{
		m_InitFinish = true;
	}

	// ================================================================================
	// PUBLIC 'MONOBEHAVIOUR LIKE' METHOD
	// ================================================================================

	public void						OpenUI(FishHunterRoomInfo roomInfo)
	{
		if (false == m_InitFinish)
			return;

		GameObject popUpWindow = PopUpMessageCtrl.ShowMachineToolPopUpMessage(PopUpMessageCtrl.MachineToolMessageType.FH_SELECT_BET_MESSAGE);
		if (popUpWindow == null)
			return;

		// Stores the room type's name as the chosen room in the shared fish hunter data.
		DragonCtrl.sFishHunterData.sChooseRoom = roomInfo.m_RoomType.ToString();
		//设定按钮 和 等级
		SetBetBtnData(roomInfo.m_BetInfoAry);

		m_EnterGameCtrl = popUpWindow.GetComponent<FishHunterEnterGameCtrl>();
		m_EnterGameCtrl.SetBtnDataAndCreatBtn(m_iLimitLv, m_sJpLimitVIPLv, m_iBetValue, m_iLimitVipLv);//建立按钮
		m_EnterGameCtrl.SetLayout(roomInfo);

		// Log, 開啟玩法面板
		if (roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.normal)
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_FISHHUNTER_NORMAL_BETINFO);
		}
		else if (roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.vip)
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_FISHHUNTER_VIP_BETINFO);
		}
		else if (roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.rookie)
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_FISHHUNTER_ROOKIE_BETINFO);
		}
		else if (roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_FISHHUNTER_KING_TACO_BETINFO);
		}
		else
		{
			// Any room type not listed above is logged as a normal room.
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_FISHHUNTER_NORMAL_BETINFO);
		}

		if (true == roomInfo.m_bIsShowBuyCoin)
		{
			StartCoroutine(ShowBuyCoinUI(1.2f));
		}
	}

	public void ResetEnterGameCtrl()
	{
		m_EnterGameCtrl = null;
	}

	/// <summary>
	/// Does nothing after ResetEnterGameCtrl or before the first OpenUI. Otherwise it resends the
	/// last copied arrays.
	/// </summary>
	public void UpdateBtnData()
	{
		if (null == m_EnterGameCtrl)
			return;
		
		m_EnterGameCtrl.UpdateBtnListAndCreateBtn(m_iLimitLv, m_sJpLimitVIPLv, m_iBetValue, m_iLimitVipLv);//建立按钮
	}

	IEnumerator ShowBuyCoinUI(float fWaitTime)
	{
		yield return new WaitForSeconds(fWaitTime);
	}

	/// <summary>
	/// Example: a room with 3 bet infos gives four arrays of length 3, with the JP VIP level
	/// narrowed to short. A null or empty list gives four empty arrays.
	/// </summary>
	void SetBetBtnData(FishHunterRoomInfo.BetInfo[] betInfoAry)
	{
		if (betInfoAry != null && betInfoAry.Length > 0)
		{
			m_iLimitLv = new int[betInfoAry.Length];
			m_sJpLimitVIPLv = new short[betInfoAry.Length];
			m_iBetValue = new int[betInfoAry.Length];
			m_iLimitVipLv = new int[betInfoAry.Length];

			for (int i = 0; i < betInfoAry.Length; i++)
			{
				m_iLimitLv[i] = betInfoAry[i].m_iLimitLv;
				m_sJpLimitVIPLv[i] = (short)betInfoAry[i].m_iJpLimitVipLv;
				m_iBetValue[i] = betInfoAry[i].m_iBetValue;
				m_iLimitVipLv[i] = betInfoAry[i].m_iLimitVipLv;
			}
		}
		else
		{
			m_iLimitLv = new int[0];
			m_sJpLimitVIPLv = new short[0];
			m_iBetValue = new int[0];
			m_iLimitVipLv = new int[0];
		}
	}
	#endregion
}
