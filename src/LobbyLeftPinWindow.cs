/*
 * Drives the lobby's left-side entrance column: the fish hunter, gem center, tournament and
 * high-roller entries. Start sets each entry's lock, maintenance, language and badge state from
 * ArgsCtrl and UserData, then sends two server requests. Their callbacks fill in the online player
 * count, the tournament's availability and its free-pass countdown. After StartCheckTag, a
 * coroutine slides the high-roller tag in or out as the icon root crosses a checkpoint. The PK
 * free-pass overlays give the tournament button a temporary UIPanel and can be closed only after a
 * one-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyLeftPinWindow : MonoBehaviour
{
	public TweenPosition m_HrcRootTagTweenPosition;
	public GameObject m_HrcLockGobj;
	public UILabel m_HrcLevelLockLabel;

    // 聚寶盤按鈕
    public UIButton m_TreasureOfDeepSeaBtn;
    // 寶石中心按鈕
    public UIButton m_GemCenterBtn;
    // PK比賽按鈕
    public UIButton m_TournamentBtn;
    // 寶石中心無法進入標籤
    public Transform m_GemCenterComingSoon;
    // PK比賽無法進入標籤
    public Transform m_TournamentComingSoon;

    public UISprite m_Bg;

    /// <summary>
    /// Tween durations in seconds: sliding in takes 0.25 and sliding out takes 0.17, chosen by
    /// direction in PlayTagTweenPosition.
    /// </summary>
    private readonly float ANIMATION_TIME_FORWARD = 0.25f;
    private readonly float ANIMATION_TIME_BACK = 0.17f;

    /// <summary>
    /// Direction of the next tag tween; it always holds the opposite of m_isTagShow, which starts
    /// false.
    /// </summary>
    private bool m_isTagTweenPositionForward = true;
    /// <summary>
    /// Assigned from outside through HrcIconRootTf and needed before StartCheckTag, because the
    /// check coroutine reads its position on every pass.
    /// </summary>
    private Transform m_HrcIconRootTf;
    public Transform HrcIconRootTf { set { m_HrcIconRootTf = value; } }
    [SerializeField]
    private Transform m_CheckPoint;

    [SerializeField]
    private Transform m_OceanKingName;
    [SerializeField]
    private Transform m_GemCenterName;
    [SerializeField]
    private Transform m_TournamentName;

    private bool m_isChecking;
    private bool m_isTagShow;
    private Coroutine m_CheckTagTrigger = null;
    [SerializeField]
    private Transform m_HrcJpSecondaryEffect;
    float m_fStartFishTutorailTime = 3f;
    float m_fReCallFishTutorailTime = 1f;
    /// <summary>
    /// Init and the Set*UI calls settle the static layout before the player-count request goes out;
    /// the low-end flag that SetHrcJpSecondaryEffectActive reads is decided last.
    /// </summary>
    void Start()
    {
        Init();
        Register();

        SetOceanKingUI();
        SetGemCenterUI();
        SetTournamentUI();

        //送ＨＦ人數
        SendGetFhPlayerCount();

        m_UISpriteLoadAtlas = GetComponents<UISpriteLoadAtlas>();
        // Loaders are enabled only when memory exceeds ArgsCtrl's low-end threshold and at least
        // one loader is attached; otherwise the device counts as low-end.
        if (SystemInfo.systemMemorySize > ArgsCtrl.Instance.m_iLowEndDeviceMemory && m_UISpriteLoadAtlas.Length != 0)
        {
            for (int i = 0; i < m_UISpriteLoadAtlas.Length; i++)
            {
                m_UISpriteLoadAtlas[i].enabled = true;
            }
            m_bIsLowEndDevice = false;
        }
        else
        {
            m_bIsLowEndDevice = true;
        }
    }

    void OnEnable()
    {
        TutorialCtrl.Instance.OnFishHunterTutorialSwitch += this.SetFishHunterTutorial;
    }

    void OnDisable()
    {
        TutorialCtrl.Instance.OnFishHunterTutorialSwitch -= this.SetFishHunterTutorial;

        // Also drops the guide-stop handler that SetFishHunterTutorial may have added; removing a
        // handler that was never added leaves the delegate unchanged.
        BeginnersGuide.BeginnersGuideController.s_BGControllerStopCallback -= this.CheckBeginnersGuideStop;
    }

    public BoxCollider m_OceanKingCollider;
    public UILabel m_OceanKingMaintainLabel;
    [SerializeField]
    public GameObject m_OceanKingMaintainGObj;
    [SerializeField]
    private GameObject m_OceanKingOpenAllGobj;
    [SerializeField]
    private GameObject m_OceanKingMissionGobj;
    public UILabel m_PlayerCount;
    bool m_isCanShowPlayerCount;
    public GameObject m_ComingSoonObj;

    public GameObject m_PKFreePassTutorialObj;
    private bool m_bIsCanCloseTutorial = false;
    private bool m_bIsComingSoon = false;
    public RedDotNotification m_UnFinishRedDot;
    public GameObject m_PKFreePassLeftThreeDayObj;
    private bool m_bIsCanCloseLeftDays = false;
    public GameObject m_FishHunterTutorialObj;

    void Init()
    {
        //是不是不能玩
        bool bShowHrcBlock = UserData.Instance.m_iLv < ArgsCtrl.Instance.m_iHRCUnlockLv;
        // The lock covers the entry while the player's level is below the unlock level; for
        // example, level 5 against 10 shows the lock with the label reading 10.
        m_HrcLockGobj.SetActive(bShowHrcBlock);
        if (bShowHrcBlock)
        {
            m_HrcLevelLockLabel.text = ArgsCtrl.Instance.m_iHRCUnlockLv.ToString();
        }

        ShowPKTournament();

        m_FishHunterTutorialObj.SetActive(false);
    }

    /// <summary>
    /// Shows the tutorial only when asked to and the saved FH_ENTER_FROM_LOBBY value is not 1;
    /// every other case hides it.
    /// </summary>
    public void SetFishHunterTutorial(bool bShow)
    {
        bool bEnterFrmLobby = false;
        if (Local.HasKey(SaveType.FH_ENTER_FROM_LOBBY) && Local.GetInt(SaveType.FH_ENTER_FROM_LOBBY) == 1)
        {
            bEnterFrmLobby = true;
        }

        if (!bEnterFrmLobby && bShow)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_OK_WINDOW_SHOW, string.Empty, string.Empty, false);
            BeginnersGuide.BeginnersGuideController.s_BGControllerStopCallback += this.CheckBeginnersGuideStop;
            m_FishHunterTutorialObj.SetActive(bShow);
        }
        else
        {
            m_FishHunterTutorialObj.SetActive(false);
        }
    }

    //新手指引被強制關閉
    //引導中返回了大廳
    void CheckBeginnersGuideStop()
    {
        // Unsubscribes itself first, so each subscription made in SetFishHunterTutorial is used up
        // by one stop.
        BeginnersGuide.BeginnersGuideController.s_BGControllerStopCallback -= this.CheckBeginnersGuideStop;
        m_FishHunterTutorialObj.SetActive(false);
    }

    void Register()
    {
    }
    void SetOceanKingPlayerCount(int _iTotalPlayer)
    {
        // The count stays hidden until GetFhPlayerCountCallback has parsed a non-empty reply and
        // set this flag.
        if (!m_isCanShowPlayerCount)
            return;
        // N0 gives group separators and no decimals in the current culture, e.g. 12345 becomes
        // 12,345 where the separator is a comma.
        string stemp = _iTotalPlayer.ToString("N0");
        m_PlayerCount.text = stemp;
    }

    void SetOceanKingUI()
    {
        // An unavailable fish root makes the entry unclickable by disabling its collider and shows
        // the maintenance cover in place of the icon; the extra maintenance object is optional.
        if (!ArgsCtrl.Instance.m_isFishRootAvalible)
        {
            m_OceanKingCollider.enabled = false;
            m_OceanKingMaintainLabel.gameObject.SetActive(true);
            if(m_OceanKingMaintainGObj != null)
            {
                m_OceanKingMaintainGObj.SetActive(true);
            }
            m_OceanKingIcon.SetActive(false);
        }
        else
        {
			m_OceanKingOpenAllGobj.SetActive(ArgsCtrl.Instance.m_bFishHunterOpenAll);
			m_OceanKingMissionGobj.SetActive(ArgsCtrl.Instance.m_bFishHunterMission);

			if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH && m_OceanKingName != null)
            {
                m_OceanKingName.gameObject.SetActive(false);
            }
        }

    }
    void SetGemCenterUI()
    {
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH)
        {
            m_GemCenterName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the localized name for English and shows the red dot whenever the tournament hint
    /// count is above zero.
    /// </summary>
    void SetTournamentUI()
    {
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH)
        {
            m_TournamentName.gameObject.SetActive(false);
        }

        // 處理紅點顯示
        HandleUnFinishLayout(ArgsCtrl.Instance.m_iTournamentHintCount > 0);
    }
    public void StartCheckTag()
    {
        // Stopping any earlier loop first means repeated calls leave exactly one check coroutine
        // running.
        if (m_CheckTagTrigger != null)
        {
            StopCoroutine(m_CheckTagTrigger);
            m_CheckTagTrigger = null;
            m_isChecking = false;
        }

        m_isChecking = true;
        m_CheckTagTrigger = StartCoroutine(CheckTagTrigger());
    }

    IEnumerator CheckTagTrigger()
    {
        while (m_isChecking)
        {
            // Four end-of-frame waits space the checks about four frames apart instead of checking
            // every frame.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // Left of the checkpoint means the tag should show; a tween plays only when that
            // differs from m_isTagShow, so a steady position triggers nothing.
            if (m_HrcIconRootTf.position.x < m_CheckPoint.position.x)
            {
                if (!m_isTagShow)
                {
                    PlayTagTweenPosition();
                }
            }
            else
            {
                if (m_isTagShow)
                {
                    PlayTagTweenPosition();
                }
            }

            CheckHrcJpSecondaryEffect();

        }
    }

    void PlayTagTweenPosition()
    {
        m_HrcRootTagTweenPosition.duration = m_isTagTweenPositionForward ? ANIMATION_TIME_FORWARD : ANIMATION_TIME_BACK;
        m_HrcRootTagTweenPosition.Play(m_isTagTweenPositionForward);
        m_isTagShow = m_isTagTweenPositionForward;
        // Recording before flipping keeps the two flags opposite: a forward play sets show to true
        // and the next direction to back.
        m_isTagTweenPositionForward = !m_isTagTweenPositionForward;
    }

    /// <summary>
    /// 聚寶盤按鈕
    /// </summary>
    /// <param name="_isEnabled"></param>
    public void SetTreasureOfDeepSeaRootEnabled(bool _isEnabled)
    {
        m_TreasureOfDeepSeaBtn.enabled = false;
    }

    /// <summary>
    /// 寶石中心按鈕
    /// </summary>
    /// <param name="_isEnabled"></param>
    public void SetGemCenterRootEnabled(bool _isEnabled)
    {
        // Button and coming-soon cover stay complementary: enabled hides the cover, disabled shows
        // it.
        m_GemCenterBtn.enabled = _isEnabled;
        m_GemCenterComingSoon.gameObject.SetActive(!_isEnabled);
    }

    /// <summary>
    /// PK比賽按鈕
    /// </summary>
    /// <param name="_isEnabled"></param>
    public void SetTournamentRootEnabled(bool _isEnabled)
    {
        m_TournamentBtn.enabled = _isEnabled;
        m_TournamentComingSoon.gameObject.SetActive(!_isEnabled);
    }

    //入口
    public void ClickTreasureOfDeepSeaBtn()
    {
        // Clicking during the tutorial's icon step advances the tutorial before the scene change.
        if(TutorialCtrl.Instance.m_TutorialStep == TutorialCtrl.TutorialStep.CLICK_FISH_HUNTER_ICON)
        {
            TutorialCtrl.Instance.NextStep();
        }
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISH_HUNTER_ICON_V2, string.Empty, string.Empty, false);
        BuyCtrl.Instance.m_iFHFlashSaleAutoPopUpCount = 0;
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby, true);
        BeginnersGuide.BeginnersGuideController.MonoRef.Transit("StepOK-EnterOKLobby",0);
    }

    public void ClickGemCenterBtn()
    {
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.GameCenterLobby, true);
    }

    public void ClickPKTournamentBtn()
    {
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.PKTournament, true);
    }

    public void ClickTournamentCenterBtn()
    {
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.TournamentCenter, true);
    }

    public void ClickHrcBtn()
    {
        if (LobbyHost.MonoRef != null)
        {
            LobbyHost.MonoRef.GotoHRCLobby();
        }
        else
        {
            Debug.LogError("LobbyHost.MonoRef is null!!");
        }
    }

    void SendGetFhPlayerCount()
    {
        JSON cmdT = new JSON();
        NetCnct.Instance.SendCmd(CMD.GET_FH_PLAYER_COUNT, cmdT, GetFhPlayerCountCallback, CmdData.LEVEL.IGNORE_BUT_RETRY);
    }

    /// <summary>
    /// 取得FH在線人數
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    public void GetFhPlayerCountCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // A failed request only logs, so the count label keeps its previous text.
        if (status != Ark.ArkClient.ResultStatus.SUCCESS)
        {
            Ark.ArkDebug.LogError("GetFhPlayerCountCallback callback: sArkType=" + sArkType +
                                  " arkStatus=" + status +
                                  " error=" + www.error);
        }
        else
        {
            // Any exception while parsing is swallowed, leaving the label as it was.
            try
            {
                JSON jdata = (JSON)cmdData["data"];
                // Missing or empty data returns early and leaves the count hidden.
                if (jdata == null || jdata.fields.Count == 0)
                {
                    return;
                }

                // The total is the sum of the four room counts; for example, normal 100, vip 20,
                // rookie 5 and king_taco 0 give 125.
                int iPlayerCount = 0;
                iPlayerCount += jdata.ToInt("normal");
                iPlayerCount += jdata.ToInt("vip");
                iPlayerCount += jdata.ToInt("rookie");
                iPlayerCount += jdata.ToInt("king_taco");

                m_isCanShowPlayerCount = true;

                SetOceanKingPlayerCount(iPlayerCount);
            }
            catch
            {
            }
        }
    }

    #region 錦標賽PK比賽進入流程FlyControl與動態播特效相關實作
    private void ShowPKTournament()
    {
        if (!ArgsCtrl.Instance.m_isPKTournamentOpen)
        {
            m_ComingSoonObj.SetActive(true);
            return;
        }
        else
        {
            SendPKInfo();
        }

    }

    private void SendPKInfo()
    {
        if (NetCnct.Instance != null)
        {
            JSON cmdJson = new JSON();
            cmdJson["channel"] = (int)UserData.Instance.m_Channel;
            NetCnct.Instance.SendCmd(CMD.GET_PK_INFO, cmdJson, GetBattleTourInfoCallback, CmdData.LEVEL.IGNORE_BUT_RETRY);
        }
    }

    private void GetBattleTourInfoCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // A reply is used only when the status is success, the id field is 0 and data is present;
        // any other case logs and changes nothing.
        if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        int iRet = arkData.ToInt("id");
        string sMsg = arkData.ToString("msg");
        JSON jdata = arkData.ToJSON("data");

        if (iRet != 0 || jdata == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
            return;
        }
        // When enable is false, the coming-soon cover turns on and the free-pass check is skipped.
        m_bIsComingSoon = !jdata.ToBoolean("enable");
        EnableComingSoonObj(m_bIsComingSoon);

        if (!m_bIsComingSoon)
        {
            // 限時倒數功能顯示
            int iShowAlertDays = jdata.ToInt("free_pass_left_days");

            // Only 1 to 3 remaining days trigger the alert: with 2, the saved date is now plus two
            // days and ShowFreePassLeftDay is set; 0 or more than 3 clears it.
            if (iShowAlertDays > 0 && iShowAlertDays <= 3)
            {
                Local.SetString(SaveType.PK_FREE_PASS_SHOW_DATE, System.DateTime.Now.AddDays(iShowAlertDays).ToString());
                UserData.Instance.ShowFreePassLeftDay = true;
            }
            else
            {
                UserData.Instance.ShowFreePassLeftDay = false;
            }
        }
    }

    private void EnableComingSoonObj(bool enable)
    {
        if (m_ComingSoonObj != null)
        {
            m_ComingSoonObj.SetActive(enable);
        }
    }

    public void EnableLeftThreeDaysObj(int iDayDiff)
    {
        // Does nothing while the tournament is closed; the day label is filled only on the call
        // that first activates the overlay.
        if (!ArgsCtrl.Instance.m_isPKTournamentOpen)
        {
            return;
        }

        if (m_PKFreePassLeftThreeDayObj != null)
        {
            // Gives the tournament button its own panel at depth 500, and toggling the object off
            // and on re-enables its widgets under that panel; ClosePKFreePassTutorial removes the
            // panel again.
            m_TournamentBtn.gameObject.AddComponent<UIPanel>().depth = 500;
            m_TournamentBtn.gameObject.SetActive(false);
            m_TournamentBtn.gameObject.SetActive(true);

            if (!m_PKFreePassLeftThreeDayObj.activeSelf)
            {
                m_PKFreePassLeftThreeDayObj.SetActive(true);
                MultLangBehaviour _langbehaviour = m_PKFreePassLeftThreeDayObj.GetComponentInChildren<MultLangBehaviour>(true);
                if (_langbehaviour != null)
                {
                    _langbehaviour.SetLabelStringFormat("Left_Date", iDayDiff.ToString());
                }
            }

            // Closing stays blocked until SetCanClosePKTutorial runs one second later; Invoke
            // looks it up by this exact name string.
            m_bIsCanCloseLeftDays = false;
            Invoke("SetCanClosePKTutorial", 1.0f);
        }
    }

    private void HandleUnFinishLayout(bool isShow)
    {
        if (m_UnFinishRedDot != null)
        {
            m_UnFinishRedDot.SetActive(isShow);
        }
    }

    public void OpenPKFreePassTutorial()
    {
        bool bIsShowTutorial = false;

        bIsShowTutorial = UserData.Instance.m_bIsPKTutorialOpenFromServer || UserData.Instance.m_bIsArenaTutorialOpenFromServer || UserData.Instance.m_bIsFHPKTutorialOpenFromServer;

        // The outcome rests on the saved LOBBY_PK_FREE_PASS_TUTORIAL_IS_SHOW value: a missing key
        // or a positive value shows the tutorial.
        if (Local.HasKey(SaveType.LOBBY_PK_FREE_PASS_TUTORIAL_IS_SHOW))
        {
            bIsShowTutorial = Local.GetInt(SaveType.LOBBY_PK_FREE_PASS_TUTORIAL_IS_SHOW) > 0;
        }
        else
        {
            bIsShowTutorial = true;
        }

        if (bIsShowTutorial)
        {
            m_TournamentBtn.gameObject.AddComponent<UIPanel>().depth = 500;
            m_TournamentBtn.gameObject.SetActive(false);
            m_TournamentBtn.gameObject.SetActive(true);

            if (!m_PKFreePassTutorialObj.activeSelf)
            {
                m_PKFreePassTutorialObj.SetActive(true);
            }

            // Writing 0 makes later calls skip the tutorial.
            Local.SetInt(SaveType.LOBBY_PK_FREE_PASS_TUTORIAL_IS_SHOW, 0);

            m_bIsCanCloseTutorial = false;
            Invoke("SetCanClosePKTutorial", 1.0f);
        }
        else
        {
            // When skipped, RemoteCheckWork is called at once; when shown, that call waits for
            // SetCanClosePKTutorial.
            if (LobbyHost.MonoRef != null)
            {
                LobbyHost.MonoRef.RemoteCheckWork();
            }

            return;
        }
    }

    public void ClosePKFreePassTutorial()
    {
        // Both flags start false and only SetCanClosePKTutorial sets them, so closing works only
        // after that delayed call.
        if (!m_bIsCanCloseTutorial || !m_bIsCanCloseLeftDays)
        {
            return;
        }

        if (m_PKFreePassTutorialObj.activeSelf)
        {
            m_PKFreePassTutorialObj.SetActive(false);
        }

        if (m_PKFreePassLeftThreeDayObj.activeSelf)
        {
            m_PKFreePassLeftThreeDayObj.SetActive(false);
        }

        if (m_TournamentBtn.gameObject.GetComponent<UIPanel>() != null)
        {
            Destroy(m_TournamentBtn.gameObject.GetComponent<UIPanel>());
        }
    }

    /// <summary>
    /// Unlocks closing of both overlays together, then calls RemoteCheckWork.
    /// </summary>
    void SetCanClosePKTutorial()
    {
        m_bIsCanCloseTutorial = true;
        m_bIsCanCloseLeftDays = true;


        if (LobbyHost.MonoRef != null)
        {
            LobbyHost.MonoRef.RemoteCheckWork();
        }
    }
    #endregion

    void CheckHrcJpSecondaryEffect()
    {
        double iBaseCoin = JackpotNumberCount.MonoRef.GetTopbarCoin(JackpotType.HRC_LAYER_A);
        // The effect turns on only when the HRC layer A coin is positive and above its threshold,
        // e.g. 1,200,000 against 1,000,000; a zero coin turns it off without reading the
        // threshold.
        if (iBaseCoin > 0)
        {
            double iCoinThreshold = JackpotNumberCount.MonoRef.GetTopbarSecondaryThreshold(JackpotType.HRC_LAYER_A);
            SetHrcJpSecondaryEffectActive(iBaseCoin > iCoinThreshold);
        }
        else
        {
            SetHrcJpSecondaryEffectActive(false);
        }
    }
    void SetHrcJpSecondaryEffectActive(bool _isActive)
    {
        // The low-end tag shows only on low-end devices while the effect is active.
        HighRollerTagForLowEnd.gameObject.SetActive(_isActive && m_bIsLowEndDevice);
        // SetActive is called only when the hierarchy state differs, so the repeated checks don't
        // toggle it on every pass.
        if (m_HrcJpSecondaryEffect.gameObject.activeInHierarchy != _isActive)
        {
            m_HrcJpSecondaryEffect.gameObject.SetActive(_isActive);
        }
    }

    [SerializeField]
    public GameObject m_OceanKingIcon;

    private UISpriteLoadAtlas[] m_UISpriteLoadAtlas;
    private bool m_bIsLowEndDevice = false;
    [SerializeField]
    private UISprite HighRollerTagForLowEnd;
}
