/*
 * Shows one contest result popup and pays out its coin prize. InitUI waits until the end of the
 * frame, then picks the money or no-money board from coin_prize, fills the rank text and the
 * top-list entries, and plays the matching sound. Either button adds the prize to the user's coins
 * once. It then updates the top bar after a delay and closes the window, which first calls the
 * close callback passed in by the caller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FH_LeagueRewardCtrl : PopUpMessageBase
{
	[SerializeField]
	private GameObject		m_CoinFlyBegin;
	[SerializeField]
	private GameObject		m_NoMoneyBoard;
	[SerializeField]
	private GameObject		m_MoneyBoard;
	[SerializeField]
	private MultLangBehaviour m_ContentMult;
	[SerializeField]
	private MultLangBehaviour m_MoneyContentMult;
	[SerializeField]
	private FH_LeagueRewardItem[] m_LeagueItem = new FH_LeagueRewardItem[0];
	[SerializeField]
	private TweenScale		m_ShowTweenScale;
	[SerializeField]
	private UILabel m_CoinLabel;
	[SerializeField]
	private UILabel m_SNLabel;

	/// <summary>
	/// Guards both buttons so the prize is added at most once, even if both are pressed.
	/// </summary>
	private bool		m_bIsClick		= false;
	private double		m_dCoinPrize	= 0;
	private Action		CloseWindow;

	public void InitUI(JSON ResultJson, Action CloseRewardMessage)
	{
		StartCoroutine(InitCo(ResultJson, CloseRewardMessage));
	}

	private IEnumerator InitCo(JSON ResultJson, Action CloseRewardMessage)
	{
		yield return new WaitForEndOfFrame();

		CloseWindow = CloseRewardMessage;

		if (ResultJson.fields.ContainsKey("coin_prize"))
		{
			// If the key is missing the prize stays 0, so the no-money board is shown.
			m_dCoinPrize = ResultJson.ToDouble("coin_prize");
		}
		if (m_dCoinPrize > 0)
		{
			m_MoneyBoard.SetActive(true);
			m_NoMoneyBoard.SetActive(false);
			if (ResultJson.fields.ContainsKey("rank"))
			{
				m_MoneyContentMult.SetLabelStringFormat("ocaen_league_rank", ResultJson.ToInt("rank").ToString());
			}
			if (null != m_CoinLabel)
			{
				m_CoinLabel.text = m_dCoinPrize.ToString("N0");
			}
		}
		else
		{
			m_MoneyBoard.SetActive(false);
			m_NoMoneyBoard.SetActive(true);
			if (ResultJson.fields.ContainsKey("rank"))
			{
				m_ContentMult.SetLabelStringFormat("ocaen_league_rank", ResultJson.ToInt("rank").ToString());
			}
		}

		if (ResultJson.fields.ContainsKey("top_list"))
		{
			JSON[] TopList = ResultJson.ToArray<JSON>("top_list");
			// top_list entries are assigned to m_LeagueItem by index, so the list must not be
			// longer than the serialized item array.
			for (int i = 0; i < TopList.Length; i++)
			{
				m_LeagueItem[i].SetInit(TopList[i]);
			}
		}

		if (null != m_ShowTweenScale)
			m_ShowTweenScale.PlayForward();

		AudioCtrlManager audioCtrl = gameObject.GetComponent<AudioCtrlManager>();
		if (audioCtrl != null)
		{
			if (m_dCoinPrize > 0)
			{
				audioCtrl.PlaySound("LG_ROUND_WIN");
			}
			else
			{
				audioCtrl.PlaySound("LG_ROUND_NO_WIN");
			}
		}
	}
	public void ClickGetCoin()
	{
		if (m_bIsClick == true)
		{
			return;
		}
		m_bIsClick = true;

		// The coin total is raised at once, while the top bar display is refreshed 1.3 seconds
		// later, after the coin fly animation. The window closes after 2 seconds.
		if (m_dCoinPrize > 0)
		{
			UserData.Instance.m_dCoinNum += m_dCoinPrize;
			// Without the top bar root there is no fly target, so both the animation and the
			// delayed refresh are skipped, but the coins are still added.
			if (TopBarMainRoot.MonoRef != null)
			{
				//更新錢
				PlayCoinFly();
				StartCoroutine(UpdateCoin(1.3f));
			}
			StartCoroutine(DelayCloseWindow(2f));
		}
		else
		{
			//無獎勵關閉視窗
			ClickCloseWindow();
		}
	}

	public void ClickBtnX()
	{
		if (m_bIsClick == true)
		{
			return;
		}
		m_bIsClick = true;

		//有幫助產生調整過去爆幣的特效問題
		if (m_dCoinPrize > 0)
		{
			UserData.Instance.m_dCoinNum += m_dCoinPrize;
			// Same payout as ClickGetCoin, without the fly animation and with shorter delays:
			// refresh after 0.3 seconds, close after 0.5 seconds.
			StartCoroutine(UpdateCoin(0.3f));
			StartCoroutine(DelayCloseWindow(0.5f));
		}
		else
		{
			//無獎勵關閉視窗
			ClickCloseWindow();
		}
	}

	private IEnumerator UpdateCoin(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		if (TopBarManager.MonoRef != null)
		{
			TopBarManager.MonoRef.UpdateCoin(UserData.Instance.m_dCoinNum, true);
		}
	}
	private IEnumerator DelayCloseWindow(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		ClickCloseWindow();
	}
	/// <summary>
	/// The callback runs before the base close, so the caller can queue its next popup.
	/// </summary>
	private void ClickCloseWindow()
	{
		if (CloseWindow != null)
		{
			CloseWindow();
		}

		ClickXButton();
	}

	private void PlayCoinFly()
	{
		if (m_CoinFlyBegin == null)
			return;

		// The flight starts at m_CoinFlyBegin, arcs through a point 0.03 world units above it and
		// ends at the top bar coin symbol. Only x and y are used.
		Vector2 v2Start = new Vector2(m_CoinFlyBegin.transform.position.x,
			m_CoinFlyBegin.transform.position.y);
		Vector2 v2Middle = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);
		Vector2 v2End = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);

		// The number of flying coins is derived from the prize by
		// DragonCtrl.GetFlyCoinNumByReward.
		CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dCoinPrize), v2Start, v2Middle, v2End);
	}

	private void OnDestroy()
	{
		if (CloseWindow != null)
		{
			CloseWindow = null;
		}
	}
}
