/*
 * Polls the server for the ocean league contest and turns the replies into lobby notices and
 * reward popups. Once the lobby is reached, StartSetting begins a loop: GetContestRank sends the
 * current contest serial, its callback passes the data to SetData, and SetData schedules the next
 * request after m_fUpdateDuring seconds. Status changes raise marquee HUD messages, and the end of
 * a contest this client saw running raises a winner HUD for the previous serial. When a lobby
 * scene finishes loading, that serial's results are queued and shown one popup at a time. Each
 * request is retried up to three times in a row on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FH_LeagueMessage : MonoBehaviour
{
	/// <summary>
	/// The first component to wake becomes the instance; later copies remove only this component,
	/// not their GameObject.
	/// </summary>
	private static FH_LeagueMessage m_Instance;
	public static FH_LeagueMessage Instance	{ get	{ return m_Instance; } }

	private Coroutine m_InitCo;
	/// <summary>
	/// Counts consecutive failures per request type; each resets to zero on a successful reply.
	/// </summary>
	private int m_iGetRankTimes;
	private int m_iGetWinnerTimes;
	private int m_iGetResultTimes;
	private enum ContestType
	{
		NONE = 0,
		WAIT_PRIZE,
		GAME_READY,
		CONTESTING,
		OVER,
	}

	private ContestType m_NowStatus;
	private ContestType m_LastSattus;
	/// <summary>
	/// m_strNowSn is the serial of the contest being polled; m_strOldSn keeps the serial it
	/// replaced, which the winner and result requests use. For example, serials "A" then "B" leave
	/// old = "A".
	/// </summary>
	private string m_strOldSn = string.Empty;
	private string m_strNowSn = string.Empty;
	/// <summary>
	/// Only ever raised by the server's update_frequency, never lowered, so polling is never faster
	/// than every 5 seconds.
	/// </summary>
	private float m_fUpdateDuring = 5.0f;
	private Coroutine m_ContestRewardCo;
	/// <summary>
	/// Queue of result entries waiting to be shown; entries are appended by the result callback and
	/// removed from the front as popups open.
	/// </summary>
	private List<JSON> m_ResultList = new List<JSON>();
	/// <summary>
	/// Set while a CONTESTING status has been seen, so that leaving that status marks the winner as
	/// due once.
	/// </summary>
	private bool m_bJoinContest;
	private bool m_bCanShowWinner;

	void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
		else
		{
			GameObject.Destroy(this);
		}
	}

	private void Start()
	{
		m_InitCo = StartCoroutine(InitCo());
	}

	/// <summary>
	/// Checks every 2 seconds until the game is in the lobby. Until then it starts a fresh copy of
	/// itself and ends the current one.
	/// </summary>
	private IEnumerator InitCo()
	{
		yield return new WaitForSeconds(2);
		if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY)
		{
			StartSetting();
			EnterSceneAskReward(SceneState.Lobby);
			StopCoroutine(m_InitCo);
		}
		else
		{
			m_InitCo = StartCoroutine(InitCo());
			yield break;
		}
	}

	/// <summary>
	/// Starts the rank polling loop and subscribes to scene-load events. Calling it again would
	/// start a second loop and add the handler twice.
	/// </summary>
	public void StartSetting()
	{
		StartCoroutine(ContestRankUpdate(m_fUpdateDuring));
		LoadSceneManager.Instance.OnSceneloadFinishNotify += EnterSceneAskReward;
	}

	/// <summary>
	/// Applies one rank reply and always finishes by scheduling the next rank request, which keeps
	/// the polling loop running.
	/// </summary>
	private void SetData(JSON Data)
	{
		if (Data.fields.ContainsKey("status"))
		{
			int iStatus = Data.ToInt("status");

			//执行关卡炫耀战报
			if (iStatus == (int)ContestType.CONTESTING && !m_bJoinContest)
			{
				m_bJoinContest = true;
			}
			else if (iStatus != (int)ContestType.CONTESTING && m_bJoinContest)
			{
				// Leaving CONTESTING while outside the fish hunter game marks the winner HUD as
				// due; inside the game it is not shown for that contest.
				m_bJoinContest = false;

				if (DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER)
				{
					m_bCanShowWinner = true;
				}
			}

			// The raw server integer is cast directly, so it must match the ContestType order from
			// NONE = 0 to OVER = 4.
			m_NowStatus = (ContestType)iStatus;
		}
		if (Data.fields.ContainsKey("contest_sn"))
		{
			// The old serial changes only when a different serial arrives, so a repeated serial
			// keeps the previous contest's value.
			if (m_strNowSn != Data.ToString("contest_sn"))
			{
				m_strOldSn = m_strNowSn;
			}

			m_strNowSn = Data.ToString("contest_sn");
		}
		if (Data.fields.ContainsKey("update_frequency"))
		{
			// Example: a value of 3 is ignored while the delay is 5, and a value of 10 raises the
			// delay to 10.
			if (m_fUpdateDuring < Data.ToFloat("update_frequency"))
			{
				m_fUpdateDuring = Data.ToFloat("update_frequency");
			}
		}

		//跑馬燈顯示
		if (m_NowStatus != m_LastSattus)
		{
			// The marquee only fires when the status differs from the last one shown.
			m_LastSattus = m_NowStatus;
		
			//捕魚內不顯示跑馬燈
			if (DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER && !PopUpMessageCtrl.IsNowShowMessage())
			{
				// Only GAME_READY and CONTESTING produce a marquee; the other statuses only update
				// the stored status.
				JSON JsonShow = null;
				switch (m_NowStatus)
				{
					case ContestType.NONE:
						break;
					case ContestType.WAIT_PRIZE:
						break;
					case ContestType.GAME_READY:
						JsonShow = new JSON();
						if (Data.fields.ContainsKey("left_time"))
						{
							JsonShow["left_time"] = Data.ToInt("left_time");
						}
						if (Data.fields.ContainsKey("prize_pool"))
						{
							JsonShow["prize_pool"] = Data.ToDouble("prize_pool");
						}
						// The enum is stored boxed in the JSON for the HUD to read back.
						JsonShow["type"] = (object)m_NowStatus;
						AddOceanNotifyHUD(JsonShow);
						break;
					case ContestType.CONTESTING:
						JsonShow = new JSON();
						if (Data.fields.ContainsKey("prize_pool"))
						{
							JsonShow["prize_pool"] = Data.ToDouble("prize_pool");
						}
						JsonShow["type"] = (object)m_NowStatus;
						AddOceanNotifyHUD(JsonShow);
						break;
				}

				//顯示優勝箱
				if (m_bCanShowWinner)
				{
					// Cleared before the request starts, so the winner is requested only once per
					// finished contest.
					m_bCanShowWinner = false;
					StartCoroutine(ContestWinner());
				}
			}else//捕魚內不顯示跑馬燈
			{
				// While the marquee cannot be shown, the last status is reset so the next poll
				// with a non-NONE status counts as a change and shows it.
				m_LastSattus = ContestType.NONE;
			}
		}

		//持續詢問後端排行榜
		StartCoroutine(ContestRankUpdate(m_fUpdateDuring));
	}

	private void AddOceanNotifyHUD(JSON JsonShow)
	{
		HUDManager.HUDMsgInfo infoContest = new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.OceanLeague_NOTIFY_HUD, JsonShow, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.OceanLeague_NOTIFY);
		HUDManager.Instance.AddHUDMsg(infoContest);
	}

	private void AddOceanWinnerHUD(JSON JsonShow)
	{
		HUDManager.HUDMsgInfo infoContest = new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.OceanLeague_WINNER_HUD, JsonShow, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.OceanLeague_WINER);
		HUDManager.Instance.AddHUDMsg(infoContest);
	}

	//持續詢問後端排行榜
	private IEnumerator ContestRankUpdate(float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);
		GetContestRank();
	}
	//排行榜
	private void GetContestRank()
	{
		JSON json = new JSON();
		json["contest_sn"] = m_strNowSn;
		NetCnct.Instance.SendCmd(CMD.GET_TS_CONTEST_RANK, json, GetContestRankCallBack);
	}
	public void GetContestRankCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN,
	Ark.ArkConnModule www, JSON extraLocalData)
	{
		// On failure the next rank request is scheduled here instead of through SetData. After the
		// fourth consecutive failure nothing is scheduled, and the polling loop ends.
		if (status != Ark.ArkClient.ResultStatus.OK || cmdData == null)
		{
			//回應CallBack_Error
			Debug.LogError("[FHLeagueMessage]RankCallBack_Error: ArkType=" + sArkType + ",arkStatus=" + status.ToString() + ",error=" + www.error);
			m_iGetRankTimes++;
			if (m_iGetRankTimes <= 3)
			{
				// With int arguments Unity's Random.Range excludes the maximum, so the delay is 3
				// or 4 whole seconds.
				float fWaitRange = UnityEngine.Random.Range(3, 5);
				StartCoroutine(ContestRankUpdate(fWaitRange));
			}
			return;
		}

		m_iGetRankTimes = 0;
		try
		{
			// Errors in the reply data are logged and swallowed. A reply that fails here never
			// reaches SetData, so no further poll is scheduled.
			JSON data = cmdData.ToJSON("data");
			SetData(data);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	//持續請求排行榜優勝者
	private IEnumerator ContestWinner()
	{
		float fWaitRange = UnityEngine.Random.Range(3, 5);
		yield return new WaitForSeconds(fWaitRange);
		GetContestWinner();
	}
	//關卡炫耀
	private void GetContestWinner()
	{
		JSON json = new JSON();
		// Asks for the winner of the previous contest serial, not the current one.
		json["contest_sn"] = m_strOldSn;
		NetCnct.Instance.SendCmd(CMD.GET_TS_LAST_CONTEST_WINNER, json, GetContestWinnerCallBack);
	}

	private void GetContestWinnerCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN,
		Ark.ArkConnModule www, JSON extraLocalData)
	{
		if (status != Ark.ArkClient.ResultStatus.OK || cmdData == null)
		{
			//回應CallBack_Error
			Debug.LogError("FH_LeagueHUD:GetContestWinnerCallBack_Error: ArkType=" + sArkType + ",arkStatus=" + status.ToString() + ",error=" + www.error);
			m_iGetWinnerTimes++;
			if (m_iGetWinnerTimes <= 3)
			{
				StartCoroutine(ContestWinner());
			}
			return;
		}

		m_iGetWinnerTimes = 0;
		try
		{
			JSON data = cmdData.ToJSON("data");
			JSON[] TopList = data.ToArray<JSON>("top_list");
			// Only the first entry of top_list is shown; an empty list shows nothing.
			if (TopList.Length > 0)
			{
				JSON JsonShow = new JSON();
				JsonShow["user_id"] = TopList[0].ToString("user_id");
				JsonShow["country"] = TopList[0].ToString("country");
				JsonShow["nickname"] = TopList[0].ToString("nickname");
				JsonShow["third_party_info"] = TopList[0].ToJSON("third_party_info");
				JsonShow["score"] = TopList[0].ToString("score");

				AddOceanWinnerHUD(JsonShow);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	/// <summary>
	/// Called once from InitCo and afterwards on every finished scene load. Only the main lobby and
	/// the fish hunter lobby request the results.
	/// </summary>
	public void EnterSceneAskReward(SceneState state)
	{
		if (state == SceneState.Lobby || state == SceneState.FishHunterLobby)
		{
			StartCoroutine(ContestRankResult());
		}
	}

	private IEnumerator ContestRankResult()
	{
		float fWaitRange = UnityEngine.Random.Range(3, 5);
		yield return new WaitForSeconds(fWaitRange);
		GetContestRankResult();
	}

	//積分王結果
	private void GetContestRankResult()
	{
		JSON json = new JSON();
		// Results are requested for the previous contest serial. Before any serial change has been
		// seen this is still the empty initial value.
		json["contest_sn"] = m_strOldSn;
		NetCnct.Instance.SendCmd(CMD.GET_TS_CONTEST_RESULT, json, GetContestRankResultCallBack);
	}

	private void GetContestRankResultCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN,
	Ark.ArkConnModule www, JSON extraLocalData)
	{
		if (status != Ark.ArkClient.ResultStatus.OK || cmdData == null)
		{
			//回應CallBack_Error
			Debug.LogError("FH_LeagueHUD:RankResultCallBack_Error: ArkType=" + sArkType + ",arkStatus=" + status.ToString() + ",error=" + www.error);
			m_iGetResultTimes++;
			if (m_iGetResultTimes <= 3)
			{
				StartCoroutine(ContestRankResult());
			}
			return;
		}

		m_iGetResultTimes = 0;
		try
		{
			JSON data = cmdData.ToJSON("data");
			JSON[] ResultList = data.ToArray<JSON>("result_list");
			for (int i = 0; i < ResultList.Length; i++)
			{
				// New entries are appended behind any still waiting, so popups appear in arrival
				// order.
				m_ResultList.Add(ResultList[i]);
			}
			ShowLeagueMessage();
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	private void ShowLeagueMessage()
	{
		// Any running popup loop is stopped first, so only one loop stays tracked in
		// m_ContestRewardCo.
		if (m_ContestRewardCo == null)
		{
			m_ContestRewardCo = StartCoroutine(WaitPopUpLeagueMessage());
		}
		else
		{
			StopCoroutine(m_ContestRewardCo);
			m_ContestRewardCo = StartCoroutine(WaitPopUpLeagueMessage());
		}
	}

	private IEnumerator WaitPopUpLeagueMessage()
	{
		// Each pass shows at most one result, and only in a lobby state with no other popup open;
		// otherwise it waits 1 second and checks again. The loop ends once the queue is empty.
		if (m_ResultList != null)
		{
			if (m_ResultList.Count > 0)
			{
				bool bIsLobby = false;
				if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY || DragonCtrl.State == DragonCtrl.DragonState.LOBBY)
				{
					bIsLobby = true;
				}

				if (!PopUpMessageCtrl.IsNowShowMessage() && bIsLobby)
				{
					try
					{
						// The entry is removed before the popup is built, so an exception while
						// showing it drops that entry rather than retrying it.
						JSON PopUpJson = m_ResultList[0];
						m_ResultList.RemoveRange(0, 1);

						GameObject popUpWindow = null;
						popUpWindow = PopUpMessageCtrl.ShowFHLeageuRewardMessage(PopUpMessageCtrl.RewardMessageType.OCEANLEAGUE_LEADER_AWARD_MESSAGE);
						if (popUpWindow != null)
						{
							// CloseRewardMessage is handed to the popup, so closing it restarts
							// this loop for the next queued result.
							popUpWindow.GetComponent<FH_LeagueRewardCtrl>().InitUI(PopUpJson, CloseRewardMessage);
						}
						if (m_ContestRewardCo != null)
						{
							StopCoroutine(m_ContestRewardCo);
						}
					}
					catch (System.Exception e)
					{
						Debug.LogError("[FHLeagueMessage]PopUp_LeagueReward_Error!!" + e.ToString());
					}
				}
				yield return new WaitForSeconds(1.0f);
				m_ContestRewardCo = StartCoroutine(WaitPopUpLeagueMessage());
			}
		}
	}

	public void CloseRewardMessage()
	{
		ShowLeagueMessage();
	}

	void OnDestroy()
	{
		// Only the registered instance unsubscribes, and only while the scene manager still
		// exists.
		if (Instance == this && LoadSceneManager.Instance != null)
			LoadSceneManager.Instance.OnSceneloadFinishNotify -= EnterSceneAskReward;
		if (m_ContestRewardCo != null)
		{
			StopCoroutine(m_ContestRewardCo);
			m_ContestRewardCo = null;
		}
	}
}
