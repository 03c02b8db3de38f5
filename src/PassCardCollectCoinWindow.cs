/*
 * Shows the pass card daily coin reward. While the subscription still has days left, it also shows
 * a per-second countdown to the next collection, corrected when the app returns from the
 * background. Collecting plays a coin flight, credits the coins after 1.5 s and closes after a
 * further 2.5 s. The X button credits and closes at once. m_bIsCollect ensures coins are credited
 * at most once across the collect, X and destroy paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PassCardCollectCoinWindow : PopUpMessageBase
{
	public UILabel 								m_CoinUILabel;
	public UILabel 								m_CountDownUILabel;
	public UIButton 							m_CollectCoinBtn;
	public UILabel 								m_FinishCollectText;
	public GameObject							m_CoinFlyBeginGobj;
	public GameObject							m_CountDownText;
	public AudioCtrlManager 					m_AudioCtrlManager;

	private PassCardCtrl 						m_PassCardCtrl = PassCardCtrl.Instance;
	private PassCardCtrl.PassCardStatus 		m_PassCardStatus = PassCardCtrl.Instance.m_PassCardStatus;

	private bool 								m_bIsCollect = false;
	private int									m_CountDown;
	void Start()
	{	
		SortPanelDepth ();
		AppActiveStatus.s_DurationCallback += ComeBackAppCallBack;
		InitUI ();
	}
		
	private void InitUI()
	{
		if (m_PassCardCtrl._bIsSubScribed == true && m_PassCardStatus.m_iLeftDays > 0)
		{
			m_CountDownText.SetActive (true);
			m_FinishCollectText.gameObject.SetActive (false);

			// Remaining seconds are the status countdown minus the value from
			// SubtractReceiveCmdTime, so 3600 minus 120 leaves 3480.
			m_CountDown = (m_PassCardStatus.m_iCollectCountDownTime - m_PassCardCtrl.SubtractReceiveCmdTime());
			MultLang.SetLabel (m_CountDownUILabel, BaseFunc.getTimeString_hms(m_CountDown));
			// The first tick comes one second from now, then one per second.
			InvokeRepeating ("CountDown", 1, 1);
		}
		else
		{
			m_CountDownText.SetActive (false);
			m_FinishCollectText.gameObject.SetActive (true);
		}

		m_AudioCtrlManager.PlaySound ("DailyCoinsPopUpOpen", true, false);

		MultLang.SetLabel (m_CoinUILabel, m_PassCardStatus.m_iCoin.ToString ("N0"));
	}

	/// <summary>
	/// Repeating stops once the count reaches zero. A negative count from ComeBackAppCallBack is
	/// set to 0 on the next tick without updating the label.
	/// </summary>
	private void CountDown()
	{
		if (m_CountDown > 0) {
			m_CountDown--;
			MultLang.SetLabel (m_CountDownUILabel, BaseFunc.getTimeString_hms(m_CountDown));
		} else {
			m_CountDown = 0;
			CancelInvoke ("CountDown");
		}
	}

	private void ComeBackAppCallBack(float _fDurationTimer)
	{
		// The time spent in the background is truncated to whole seconds and subtracted, keeping
		// the countdown in step with real time.
		m_CountDown -= (int)_fDurationTimer;
	}

	public void OnClickCollectBtn()
	{
		BaseFunc.SetButtonEnble (m_CollectCoinBtn, false);
		StartCoroutine (DelayCloseWindow ());
	}

	public void OnClickXBtn()
	{
		if (m_bIsCollect == false) {
			m_bIsCollect = true;
			UpdateCoin ();
			ClickXButton (null);
		}
	}

	IEnumerator DelayCloseWindow()
	{
		// The flag is set before the waits, so a click on X during the delay does nothing.
		if (m_bIsCollect == false) {
			m_bIsCollect = true;
			PlayCoinFly ();
			yield return new WaitForSeconds (1.5f);
			UpdateCoin ();
			yield return new WaitForSeconds (2.5f);
			ClickXButton (null);
		}
	}

	public void PlayCoinFly()
	{
		if (m_CoinFlyBeginGobj == null || m_PassCardStatus == null || MonoSingleton<TopBarMainRoot>.Instance == null
		    || MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform() == null) {
			return;
		}
		Vector2 vSrc = new Vector2 (m_CoinFlyBeginGobj.transform.position.x,
			m_CoinFlyBeginGobj.transform.position.y);
		Vector2 vMid = new Vector2 (m_CoinFlyBeginGobj.transform.position.x,
			m_CoinFlyBeginGobj.transform.position.y + 0.03f);

		Vector2 vDes = new Vector2 (MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform ().position.x,
			MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform ().position.y);

		CoinFly.Begin (DragonCtrl.GetFlyCoinNumByReward (m_PassCardStatus.m_iCoin), vSrc, vMid,  vDes, null, true);
	}

	private void UpdateCoin()
	{
		if (m_PassCardStatus == null) {
			return;
		}

		UserData.Instance.m_dCoinNum += m_PassCardStatus.m_iCoin;

		if (TopBarMainRoot.MonoRef != null) {
			TopBarMainRoot.MonoRef.UpdateCoinBankWithPlusValue (m_PassCardStatus.m_iCoin, true);
		}
	}

	/// <summary>
	/// Adds the VP reward to the user data; the coins are added once, by the guarded UpdateCoin call
	/// below.
	/// </summary>
	void OnDestroy ()
	{
		UserData.Instance.m_iVPNum += m_PassCardStatus.m_iVP;

		if (m_bIsCollect == false) {
			m_bIsCollect = true;
			UpdateCoin ();
			ClickXButton (null);
		}

		// The lobby flag is cleared before the callback is invoked, so the lobby step runs once.
		if (m_PassCardCtrl.m_bIsLobbyProcess == true) {

			m_PassCardCtrl.m_bIsLobbyProcess = false;

			if (m_PassCardCtrl.OnLobbyCheckPassCardProcess != null) {
				m_PassCardCtrl.OnLobbyCheckPassCardProcess ();
			}
		}

		// Unsubscribing from the static event keeps it from calling into the destroyed window.
		AppActiveStatus.s_DurationCallback -= ComeBackAppCallBack;
		CancelInvoke ("CountDown");
	}
}
