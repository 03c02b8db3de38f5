/*
 * Asks the server to join the fishing game once, on the first LateUpdate, and acts on the reply:
 * error statuses become on-screen messages and error logs, and a success enters the game or first
 * hands off to an asset bundle download check. Whenever entry goes ahead, it also asks the server
 * whether the fishing boat is open and, in that callback, starts the logo picture request. For
 * players whose IP country string contains "cn", a coroutine also waits about one command timeout
 * and enters the game if no reply has arrived yet. m_bIsEnterGame is the shared guard, so the
 * timeout and the reply never both enter the game.
 */
using Ark;
using JallaNia;
using System;
using System.Collections;
using UnityEngine;

public class EnterFishHunterCheck : MonoBehaviour {

    #region - Var -
    private bool m_bSendEnterFishHunterCmd;
    private bool m_bIsEnterGame;
    private Coroutine m_CoroutineWatchTimeOut;
    private bool m_bGetFishBoatData;

    [SerializeField]
    private FishInitDownloadCtrl m_LogoDownload;
    #endregion

    #region - Unity -
    private void Start()
    {
    }

    /// <summary>
    /// m_bSendEnterFishHunterCmd makes this a one-shot: the command and the optional watchdog start
    /// only on the first LateUpdate.
    /// </summary>
    private void LateUpdate()
    {
        if (false == m_bSendEnterFishHunterCmd)
        {
            m_bSendEnterFishHunterCmd = true;

            if (UserData.Instance.m_sIPCountry.ToLower().Contains("cn"))
            {
                Debug.LogError("CN Coroutine WatchTimeOut Start");
                // The wait is one second under the command timeout, with a floor of one second.
                // Example: a timeout of 5 gives 4 seconds, and a timeout of 0.5 gives 1 second.
                float fTestWaitTime = ((ArgsCtrl.Instance.m_fCmdTimeout - 1) > 0) ? ArgsCtrl.Instance.m_fCmdTimeout - 1 : 1;
                m_CoroutineWatchTimeOut = StartCoroutine(WatchTimeOut(fTestWaitTime));
            }

            SendEnterFishHunterCmd();
        }
    }
    #endregion

    #region - private Method -

    /// <summary>
    /// If the server has not answered in time, the game is entered directly, skipping the download
    /// checks the normal reply path makes. The flag stops a late reply from entering a second time.
    /// </summary>
    private IEnumerator WatchTimeOut(float fWaitTime)
    {
        yield return new WaitForSeconds(fWaitTime);
        if (false == m_bIsEnterGame)
        {
            m_bIsEnterGame = true;
            SendFishBoatCMD();
            EnterGame();
        }
    }

    private void SendEnterFishHunterCmd()
    {
        JSON jsonData = new JSON();
        jsonData["game_name"] = "FishHunter_Init";
        jsonData["game_id"] = 304;

        NetCnct.Instance.SendCmd(CMD.CLICK_TABLE_GAME, jsonData, EnterFishHunterCmdCallback, CmdData.LEVEL.IGNORE);

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SEND_CLICK_TABLEGAME, string.Empty, string.Empty, false);
    }

    private void EnterFishHunterCmdCallback(string arkType, ArkClient.ResultStatus arkStatus, JSON arkData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // Stopping the watchdog first keeps it from firing after a reply has already been handled.
        if (null != m_CoroutineWatchTimeOut)
        {
            StopCoroutine(m_CoroutineWatchTimeOut);
        }

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISHHUNTER, string.Empty, string.Empty, false);

        //網路連線成功
        if (arkStatus == ArkClient.ResultStatus.OK)
        {
            Debug.Log("EnterFishHunterCmdCallback: sArkType=" + arkType + " arkStatus=" + arkStatus + " arkData=" + arkData.serialized + " sn=" + sSN, Debug.PrintLevel.all);

            JSON statusJson = arkData.ToJSON("status");
            int iStatusID = statusJson.ToInt("id");

            switch (iStatusID)
            {
                case 28:   //已經進入捕魚機遊戲
                    SceneLoading.instance.ShowErrorMsg(MultLang.GetText(Txt.FH_IS_PLAYING_TXT));
                    break;
                case 32://程式維護中
                case 9999:
                    SceneLoading.instance.ShowErrorMsg(MultLang.GetText(Txt.M_HEAVENANDEARTH));
                    break;
                // Only a success status returns early, so it skips the error log written after the
                // switch. A success whose data has no game_name does nothing at all.
                case 0:
                    //解析data
                    JSON dataJson = arkData.ToJSON("data");
                    string sGameName = dataJson.ToString("game_name");       //遊戲名稱
                    if (sGameName != null)
                    {
                        if (false == m_bIsEnterGame)
                        {
                            m_bIsEnterGame = true;

                            SendFishBoatCMD();

                            // With download confirmation on, each known room checks its own
                            // preload flag: a value other than 1 hands off to
                            // CheckDownloadAssetbundle, and 1 enters at once. The normal and vip
                            // rooms share one flag; unknown rooms enter directly.
                            if (ArgsCtrl.Instance.m_isNeedToConfirmToDownload)
                            {
                                if (DragonCtrl.sFishHunterData.sChooseRoom == "normal" || DragonCtrl.sFishHunterData.sChooseRoom == "vip")
                                {
                                    if (Local.GetInt(SaveType.FH_IS_PRELOAD_ASSETBUNDLE) != 1)
                                    {
                                        GameLogic_Lobby.Instance.CheckDownloadAssetbundle(DragonCtrl.sFishHunterData.sChooseRoom);
                                    }
                                    else
                                    {
                                        EnterGame();
                                    }
                                }
                                else if (DragonCtrl.sFishHunterData.sChooseRoom == "king_taco")
                                {
                                    if (Local.GetInt(SaveType.FH_TACO_IS_PRELOAD_ASSETBUNDLE) != 1)
                                    {
                                        GameLogic_Lobby.Instance.CheckDownloadAssetbundle(DragonCtrl.sFishHunterData.sChooseRoom);
                                    }
                                    else
                                    {
                                        EnterGame();
                                    }
                                }
                                else if (DragonCtrl.sFishHunterData.sChooseRoom == "rookie")
                                {
                                    if (Local.GetInt(SaveType.FH_ROOKIE_IS_PRELOAD_ASSETBUNDLE) != 1)
                                    {
                                        GameLogic_Lobby.Instance.CheckDownloadAssetbundle(DragonCtrl.sFishHunterData.sChooseRoom);
                                    }
                                    else
                                    {
                                        EnterGame();
                                    }
                                }
                                else if (DragonCtrl.sFishHunterData.sChooseRoom == "tutorial")
                                {
                                    if (Local.GetInt(SaveType.FH_TUTORIAL_IS_PRELOAD_ASSETBUNDLE) != 1)
                                    {
                                        GameLogic_Lobby.Instance.CheckDownloadAssetbundle(DragonCtrl.sFishHunterData.sChooseRoom);
                                    }
                                    else
                                    {
                                        EnterGame();
                                    }
                                }
                                else
                                {
                                    EnterGame();
                                }
                            }
                            else
                            {
                                EnterGame();
                            }
                        }
                    }
                    return;
                default://未定義錯誤
                    // Unknown statuses are shown and logged with a 200000 offset, so status 5
                    // becomes code 200005 after the OCEAN_KING2 prefix.
                    SceneLoading.instance.ShowErrorMsg(ErrorType.OCEAN_KING2.ToString() + (200000 + iStatusID).ToString());
                    break;
            }

            LogCtrl.Instance.AddErrorLog(ErrorType.OCEAN_KING2, 200000 + iStatusID, string.Empty, string.Empty);
        }
        else
        {
            Debug.LogError("EnterFishHunterCmdCallback: arkType=" + arkType + " arkStatus=" + arkStatus.ToString() + " error=" + www.error);
            NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_NET_ERROR, arkData, (int) arkStatus, www, CMD.CLICK_TABLE_GAME);
        }
    }

    /// <summary>
    /// Sent on every path that enters the game, and its reply only updates the shared boat flag.
    /// </summary>
    private void SendFishBoatCMD()
    {
        JSON jsonData = new JSON();
        jsonData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
        jsonData["pay_type"] = BuyCtrl.Instance.m_sPayType;

        NetCnct.Instance.SendCmd(CMD.GET_FISHING_BOAT_STATUS, jsonData, GetFishBoatCMDCallBack, CmdData.LEVEL.IGNORE);
    }

    /// <summary>
    /// The logo picture request starts before any status check, so it runs even when this reply
    /// failed. A network error or a non-zero status leaves m_bFishBoatOpen at its previous value.
    /// </summary>
    private void GetFishBoatCMDCallBack(string arkType, ArkClient.ResultStatus arkStatus, JSON arkData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (null != m_LogoDownload)
        {
            m_LogoDownload.SendGetPicCMD();
        }

        if (arkStatus != ArkClient.ResultStatus.OK || arkData == null)
        {
            return;
        }

        //解析ark_stauts
        JSON arkStatusJson = arkData.ToJSON("status");
        int iStatusID = arkStatusJson.ToInt("id");
        if(iStatusID != 0)
        {
            return;
        }

        //解析data
        JSON dataJson = arkData.ToJSON("data");
        if(null == DragonCtrl.sFishHunterData)
        {
            DragonCtrl.sFishHunterData = new FishHunterData();
        }
        DragonCtrl.sFishHunterData.m_bFishBoatOpen = dataJson.ToBoolean("enable");
    }

    /// <summary>
    /// Public so outside code can resume entry after a download. It reads
    /// DragonCtrl.sFishHunterData.sChooseRoom, so that shared data must exist. The tutorial room
    /// and unknown rooms enter without a room log event.
    /// </summary>
    public void EnterGame()
    {
        GameLogic_Lobby.Instance.m_CheckDownloadMsg.SetActive(false);
        GameLogic_Lobby.Instance.FishStart();

        if (DragonCtrl.sFishHunterData.sChooseRoom == "normal")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_NORMAL_BACK, string.Empty, string.Empty, false);
        }
        else if (DragonCtrl.sFishHunterData.sChooseRoom == "vip")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_VIP_BACK, string.Empty, string.Empty, false);
        }
        else if (DragonCtrl.sFishHunterData.sChooseRoom == "king_taco")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_KING_TACO_BACK, string.Empty, string.Empty, false);
        }
        else if (DragonCtrl.sFishHunterData.sChooseRoom == "rookie")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_ROOKIE_BACK, string.Empty, string.Empty, false);
        }
    }

    #endregion

}
