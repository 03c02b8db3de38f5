/*
 * Acts as a singleton that sends the daily sicbo info and play commands, parses the responses and
 * reports to listeners through delegates. For the info response, when the feature is enabled and
 * no scene is loading, it stores the init data, clears other popups and opens the bonus window at
 * zero scale. For the play response, it stores the game result only when the status id is 0.
 * Listeners should subscribe before sending, because results arrive only in the callbacks.
 */
using Ark;

public class DailyBonusVer2Ctrl
{
    /// <summary>
    /// Receives the "enable" flag from the info response.
    /// </summary>
    public delegate void GetDailySicboData(bool _bIsOn);
    /// <summary>
    /// Receives the status id from the play response, where 0 means a result was stored.
    /// </summary>
    public delegate void GetPlaySicboData(int _iId);
 
    public GetDailySicboData OnGetDailySicboInitData;
    public GetPlaySicboData OnGetDailyPlaySicboData;
    public System.Action<bool,int> OnResaleCallback;

    /// <summary>
    /// Captured once when the static instance is built.
    /// </summary>
    private NetCnct                             m_NetCnct = NetCnct.Instance;
    private static DailyBonusVer2Ctrl           _Instance = new DailyBonusVer2Ctrl();
    public DailyBonusVer2MessageWindow.DailyBonusVer2InitData m_DailyBonusVer2InitData;
    public DailyBonusVer2MessageWindow.DailyBonusVer2GameResultData m_DailyBonusVer2GameResultData;

    private ProductInfo m_ProductInfo;
    public static DailyBonusVer2Ctrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    public void SendDailySicboInitDataCmd()
    {
        JSON sendCmdData = new JSON();
        m_NetCnct.SendCmd(CMD.GET_DAILY_SICBO_INFO, sendCmdData, DailySicboInitDataCallBack);
    }

    private void DailySicboInitDataCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failure is only logged, so OnGetDailySicboInitData is not called and any listener
        // waiting on it gets nothing.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetDailyBonusVer2CallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
        }
        else
        {
            try
            {
                JSON data = (JSON)cmdData["data"];

                // While a scene is loading, no window opens, but the listener below still receives
                // the enable flag.
                if (data.ToBoolean("enable")&& LoadSceneManager.Instance.NowState != SceneState.Loading)
                {
                    m_DailyBonusVer2InitData = new DailyBonusVer2MessageWindow.DailyBonusVer2InitData(data);
                    PopUpMessageCtrl.DestroyAllPopUpMessage();
                    UnityEngine.GameObject pop = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.DAILY_BONUS_MESSAGE_VER2, null, true, false);
                    if (pop != null)
                    {
                        // Starts at zero scale, so the window stays invisible until its scale is
                        // changed.
                        pop.transform.localScale = UnityEngine.Vector3.zero;

                        DailyBonusVer2MessageWindow dailyBonusVer2MessageWindow = pop.GetComponent<DailyBonusVer2MessageWindow>();
                        if (dailyBonusVer2MessageWindow != null)
                        {
                            dailyBonusVer2MessageWindow.InitUI(m_DailyBonusVer2InitData,null,false,false);
                        }
                    }
                }

                if (OnGetDailySicboInitData != null)
                {
                    // Called whether or not the window was opened, with "enable" read again from
                    // the same data.
                    OnGetDailySicboInitData(data.ToBoolean("enable"));
                }                             
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(ex.ToString()); 
            }
        }
    }

    public void SendPlaySicboDataCmd(string _sSetDiceReadyHandIndex)
    {
        JSON sendCmdData = new JSON();
        sendCmdData["pay_type"] = BuyCtrl.Instance.m_sPayType;
        
        m_NetCnct.SendCmd(CMD.PLAY_DAILY_SICBO, sendCmdData, PlaySicboDataCallBack);
    }

    private void PlaySicboDataCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetDailyBonusCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
        }
        else
        {
            try
            {
                JSON statusData = (JSON)cmdData["status"];
                // A non-zero id leaves m_DailyBonusVer2GameResultData holding the previous result.
                if (statusData.ToInt("id") == 0)
                {
                    JSON data = (JSON)cmdData["data"];                    
                    m_DailyBonusVer2GameResultData = new DailyBonusVer2MessageWindow.DailyBonusVer2GameResultData(data);
                    if (data.fields.ContainsKey("golden_sicbo_sale"))
                    {
                        m_DailyBonusVer2GameResultData.m_GoldenSicboInitData = data.ToJSON("golden_sicbo_sale");
                    }
                    else
                    {
                        // Reset to null so a golden sicbo sale from an earlier play does not carry
                        // over into this result.
                        m_DailyBonusVer2GameResultData.m_GoldenSicboInitData = null;
                    }
                }

                if (OnGetDailyPlaySicboData != null)
                {
                    // Called for both success and non-zero ids, so the listener decides how to
                    // branch on the id.
                    OnGetDailyPlaySicboData(statusData.ToInt("id"));
                }

            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(ex.ToString());
            }
        }
    }

    void OnDisable()
    {
        // Clearing both delegates stops further notifications to any subscribed listeners.
        OnGetDailySicboInitData = null;
        OnGetDailyPlaySicboData = null;
    }
}
