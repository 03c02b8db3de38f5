/*
 * Shows a group-competition sleigh panel during a game and keeps it in step with the server by
 * polling. Start checks the inspector references, caches labels and sprite components, then calls
 * RequestData. RequestCallback then does one of three things: it hides the panel and stops, it
 * waits and retries, or it opens the panel. When it opens the panel, it refreshes group icons,
 * score, rank, boost rate and boost countdown, queues cheer announcements, and schedules the next
 * RequestData by name through Invoke. Two coroutines run beside this loop: one plays queued
 * announcements one at a time and records the serial sent back on the next request, and the other
 * ticks the boost countdown each real second. Pause time reported by AppActiveStatus is taken off
 * that countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GroupCompetition
{

public class GroupCompetitionGameSleighCtrl : MonoBehaviour {

    public Transform m_Root;
    public Animator m_Animator;
    public Transform m_Score;
    public Transform m_Rank;
    public Transform m_BoostRate;
    public Transform m_BoostEffect;
    public Transform m_BoostTips;
    public Transform m_BoostCountDownTimer;
    public Transform m_GroupIcon;		
    public Transform m_DeerIcon;     

    public Transform m_SleighRoot;      // 按遊戲資訊，抬頭進出場的狀態
    public Transform m_CannotOpenTipRoot;   // 玩家沒領到指揮部的提示TIP

    public Vector3 m_SleighRootPos;     // 這是000過版後的位置，x:90、y70。六機都在x,y 90、70

    public AudioCtrlManager m_AudioCtrlManager;      


    private NumberAnimationCurve m_ScoreNumber;

    private UILabel m_RankLabel;
    
    private UILabel[] m_BoostRateLabels;
    private MultLangBehaviour m_BoostRateMultLangBehavior;
    private UILabel m_BoostCountDownTimerLabel;
    /// <summary>
    /// Seconds of boost left, not a clock time: set from cheer_up_time, lowered by one per
    /// countdown tick and by any pause duration, and held at zero or above after a pause.
    /// </summary>
    private float m_fCountDownTimestamp;


    private float m_fBoostDisplayTime = 4f;
    private double m_dScore;

    private int m_iGroupRank;
    private int m_iGroupIndex;

    /// <summary>
    /// Announcements waiting to be shown; RequestCallback appends to it and BoostAnnounceCorutine
    /// drains it, so a batch arriving while one is playing joins the same run.
    /// </summary>
    private Queue<JSON> m_BoostAnnounceDataQueue;


    /// <summary>
    /// Seconds between successful polls; starts at 10 in Start and is replaced by sent_time_gap
    /// whenever the server sends it.
    /// </summary>
    private float m_fRequestDataGap;

    /// <summary>
    /// Non-null while the announcement coroutine runs; RequestCallback starts a new one only when
    /// this is null, and the coroutine clears it on exit.
    /// </summary>
    private Coroutine m_BoostAnnounceCorutine;
    private Coroutine m_UpdateCountDownTimerLabelCorutine;
    


    private NGUISpriteChange[] m_GroupIconSprites;
    private NGUISpriteChange[] m_DeerIconSprites;
    

    // cheer  
    private string m_sAnnounceSn;           // 上次 cheer serial，於request data時帶重連request刪掉對應log，避免遊戲中重複收到舊的cheer log公告

    
    // CannotOpenTip
    private string m_sCheerUpTip;
    private Coroutine m_CannotOpenTipCorutine;

    /// <summary>
    /// CloseSleigh runs first and guards m_Root itself, so the panel is hidden even when the
    /// reference check below then disables the component.
    /// </summary>
    void Start()
    {
        CloseSleigh();  // 預設狀態關閉

        if (CheckReferenceNull()) {
            Debug.LogError("[GroupCompetitionGameSleighCtrl]Check Reference!!!!");
            enabled = false;
            return;
        }

        m_sAnnounceSn = string.Empty;
        // Starts at -1 so the first group index from the server differs from it and SetupGroupIcon
        // applies the icons.
        m_iGroupIndex = -1;
        m_fRequestDataGap = 10f;        // 如果一開始就失敗，等10秒request一次       

        // =================score===================
        m_ScoreNumber = m_Score.GetComponent<NumberAnimationCurve>();
        m_Score.gameObject.SetActive(false);

        // =================boost===================
        m_BoostRateLabels = m_BoostRate.GetComponentsInChildren<UILabel>(true);

        m_BoostRateMultLangBehavior = m_BoostTips.GetComponent<MultLangBehaviour>();
        // The tip label's current text is kept as the format template that ShowBoostTips later
        // fills with a name and a time, so it has to be read before any tip overwrites the label.
        m_sCheerUpTip = m_BoostRateMultLangBehavior.FindLabel("cheer_player_tips").text;

        m_BoostCountDownTimerLabel = m_BoostCountDownTimer.GetComponent<UILabel>();

        m_BoostAnnounceDataQueue = new Queue<JSON>();

        // ===============group icon================
        m_GroupIconSprites = m_GroupIcon.GetComponentsInChildren<NGUISpriteChange>(true);
        m_DeerIconSprites = m_DeerIcon.GetComponentsInChildren<NGUISpriteChange>(true);
        
        
        // ================rank==================== 
        m_RankLabel = m_Rank.GetComponent<UILabel>();


        // Sent only after every cached component and the queue exist, because the callback uses
        // them.
        RequestData();

        // 清除時間戳檢查
        AppActiveStatus.s_DurationCallback += OnApplicationPauseBack;


        // 遊戲資訊
        SlotGDK.Instance.Event_ClickInfoBtn += GameInfoClick;
        // Both opening and closing the info page call GameInfoClick, which toggles, so the sleigh
        // hides and returns in turn.
        SlotGDK.Instance.Event_InfoPageClosed += GameInfoClick;

    }

    /// <summary>
    /// 檢查必要參考(靜態參考不檢查)
    /// </summary>
    /// <returns></returns>
    private bool CheckReferenceNull()
    {
        // Returns true on the first missing reference; m_SleighRoot, m_CannotOpenTipRoot and
        // m_AudioCtrlManager are not part of this check.
        if (!m_Root)
            return true;
        if (!m_Animator)
            return true;
        if (!m_Score)
            return true;
        if (!m_Rank)
            return true;
        if (!m_BoostRate)
            return true;
        if (!m_BoostEffect)
            return true;
        if (!m_BoostTips)
            return true;
        if (!m_BoostCountDownTimer)
            return true;
        if (!m_GroupIcon)
            return true;
        if (!m_DeerIcon)
            return true;

        return false;
    }


    private void OnDestroy()
    {
        // Removing handlers that were never added is harmless in C#, so this also runs cleanly
        // when Start returned early.
        AppActiveStatus.s_DurationCallback -= OnApplicationPauseBack;

        // 遊戲資訊
        SlotGDK.Instance.Event_ClickInfoBtn -= GameInfoClick;
        SlotGDK.Instance.Event_InfoPageClosed -= GameInfoClick;
    }

    private void OnApplicationPauseBack(float bPauseDuration)
    {
        // Takes the paused seconds off the boost countdown, clamped at zero: 30 left and a
        // 45-second pause gives 0, and the countdown's next tick then turns the boost off.
        m_fCountDownTimestamp = ((m_fCountDownTimestamp - bPauseDuration) < 0) ? 0 : (m_fCountDownTimestamp - bPauseDuration);
    }

    #region Request

    private void RequestData()
    {
        JSON json = new JSON();
        // The serial of the last announcement shown, empty at first, lets the server leave out
        // cheer logs already displayed.
        json["serial"] = m_sAnnounceSn;

        NetCnct.Instance.SendCmd(CMD.GROUP_COMPETITION_INGAME_ICON, json, RequestCallback, CmdData.LEVEL.IGNORE_BUT_RETRY, 1);

    }

    private void RequestCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Any failed or empty reply hides the panel and disables the component without scheduling
        // another request, so polling stops here.
        if (status != Ark.ArkClient.ResultStatus.SUCCESS || cmdData == null || cmdData.fields.Count == 0) {
            enabled = false;
            CloseSleigh();
            return;
        }

        // Also returns without scheduling another request.
        if (m_Root == null) {
            return;
        }

        var statusJson = cmdData.ToJSON("status");
        var dataJson = cmdData.ToJSON("data");
        if (statusJson != null && statusJson.ToInt("id") != 0) {
            enabled = false;
            CloseSleigh();

            Debug.LogError(this.gameObject.name + " error id:" + statusJson.ToInt("id") + ",Msg:" + statusJson.ToString("msg"));
            return;
        }

        if (dataJson == null || dataJson.fields.Count == 0) {
            enabled = false;
            CloseSleigh();

            Debug.LogError(this.gameObject.name + " data error");
            return;
        }

        // is_activity_start: 是否有活動在進行中.  0:沒活動. 1:有活動
        if (dataJson.ToInt("is_activity_start") == 0) {
            enabled = false;
            CloseSleigh();
            Debug.LogError(this.gameObject.name + " no competition active");
            return;
        }

        
        // 活動開啟，但免費指揮部不是玩家最新拿到，伺服器這裡會回狀態false，要玩家正常下載後才改狀態。
        if (dataJson.ToInt("is_activity_start") == 1 && dataJson.fields.Count == 1) {
            // An active competition whose reply carries only is_activity_start means the player
            // does not qualify yet; the panel stays as it is and the request repeats after 40
            // seconds instead of the normal gap.
            Invoke("RequestData", 40f);
            return;
        }

        
        OpenSleigh();

        // 檢查我的組別
        int myGroup = dataJson.ToInt("my_group");
        SetupGroupIcon(myGroup);


        // 助威公告
        List<JSON> boostAnnounceList = dataJson.ToList<JSON>("announce");
        for (int i = 0; i < boostAnnounceList.Count; i++)
        {
            m_BoostAnnounceDataQueue.Enqueue(boostAnnounceList[i]);
        }
        if (m_BoostAnnounceDataQueue != null && m_BoostAnnounceDataQueue.Count > 0 && m_BoostAnnounceCorutine == null) {
            m_BoostAnnounceCorutine = StartCoroutine(BoostAnnounceCorutine());    
        }
        
        // 請求間隔
        if (dataJson.fields.ContainsKey("sent_time_gap"))
            m_fRequestDataGap = dataJson.ToFloat("sent_time_gap");

        
        // 分數排名
        double score = dataJson.ToDouble("group_score");
        int rank = dataJson.ToInt("group_rank");
        UpdateScoreAndRankLabel(score, rank);


        // 助威
        int cheerTime = dataJson.ToInt("cheer_up_time");
        // The countdown coroutine restarts on every poll, so the server's cheer_up_time resyncs
        // the local timer each time.
        UpdateCountDownTime(cheerTime);


        // 助威倍率
        if (dataJson.fields.ContainsKey("score_rate") && m_BoostRateLabels != null) {
            for (int i = 0; i < m_BoostRateLabels.Length; i++) {
                // A score_rate of 2 gives every rate label the text x2.
                m_BoostRateLabels[i].text = "x" + dataJson.ToInt("score_rate").ToString();
            }
            
        }
        
        // Invoke finds the method by this name string, so the string has to change with any rename
        // of RequestData.
        Invoke("RequestData", m_fRequestDataGap);
    }

    #endregion

    #region Sleigh Open & Close
    
    private void OpenSleigh()
    {
        if (m_Root == null) {
            return;
        }
        // Position is set only when the root goes from hidden to shown, so repeated polls do not
        // move it; pad scale shrinks either position to 90 percent.
        if (!m_Root.gameObject.activeSelf) {
            if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)) {
                if (BaseFunc.IsPadScale) {
                    m_SleighRoot.transform.localPosition = new Vector3(112f, 118f, 0f) * 0.9f;
                } else {
                    m_SleighRoot.transform.localPosition = new Vector3(112f, 118f, 0f);
                }
            } else {
                if (BaseFunc.IsPadScale) {
                    m_SleighRoot.transform.localPosition = m_SleighRootPos * 0.9f;
                } else {
                    m_SleighRoot.transform.localPosition = m_SleighRootPos;
                }
            }
            m_Root.gameObject.SetActive(true);
        }
    }

    
    // 遊戲資訊打開改為關掉單軌，結束時相反
    private void GameInfoClick()
    {
        // Toggles rather than sets, relying on the open and close events to alternate; the
        // collider follows the visibility so the hidden sleigh takes no clicks.
        if (m_Root.gameObject.activeSelf) {
            if (m_SleighRoot != null) {
                bool newActive = !m_SleighRoot.gameObject.activeSelf;
                m_SleighRoot.gameObject.SetActive(newActive);
                var box = m_SleighRoot.gameObject.GetComponent<BoxCollider>();
                if (box != null) {
                    box.enabled = newActive;
                }
            }
        }
    }

    private void CloseSleigh()
    {
        if (m_Root == null) {
            return;
        }
        if (m_Root.gameObject.activeSelf) {
            m_Root.gameObject.SetActive(false);
        }
    }

    #endregion

    private void SetupGroupIcon(int iGroupIndex)
    {
        // 組不變就不更換
        if (m_iGroupIndex == iGroupIndex) {
            return;
        }
        m_iGroupIndex = iGroupIndex;

        // 組icon
        if (m_GroupIconSprites != null) {
            for (int i = 0; i < m_GroupIconSprites.Length; i++) {
                m_GroupIconSprites[i].ChangeSprite(iGroupIndex);
            }
        }

        // 馴鹿icon
        if (m_DeerIconSprites != null) {
            for (int i = 0; i < m_DeerIconSprites.Length; i++) {
                m_DeerIconSprites[i].ChangeSprite(iGroupIndex);
            }
            // The animation prefix comes from the first deer sprite's name after the change: its
            // first two underscore-separated parts plus a trailing underscore, so a name a_b_c
            // gives a_b_. That name must contain at least one underscore.
            var deerAniArry = m_DeerIcon.GetComponentsInChildren<QUAVATO.UIMultiAtlasAnimation>(true);
            if (deerAniArry != null && m_DeerIconSprites.Length > 0) {
                string[] nameSplit = m_DeerIconSprites[0].mSprite.spriteName.Split('_');
                for (int i = 0; i < deerAniArry.Length; i++) {
                    deerAniArry[i].ResetSpriteName(nameSplit[0] + "_" + nameSplit[1] + "_");
                }
            }
        }
    }

    private void UpdateScoreAndRankLabel(double dNewScore, int iRank)
    {
        m_dScore = dNewScore;
        m_ScoreNumber.Play(dNewScore);

        m_iGroupRank = iRank;
        // Rank 3 shows as No.3.
        m_RankLabel.text = "No." + m_iGroupRank;
    }

    private void UpdateCountDownTime(int iTime)
    {
        m_fCountDownTimestamp = iTime;

        if (m_UpdateCountDownTimerLabelCorutine != null) {
            StopCoroutine(m_UpdateCountDownTimerLabelCorutine);
        }
        m_UpdateCountDownTimerLabelCorutine = StartCoroutine(UpdateCountDownTimerLabel());
    }

    /// <summary>
    /// Each loop shows the remaining time, waits one real second unaffected by time scale, then
    /// subtracts one. With 5 seconds the label shows 5, 4, 3, 2, 1 and the boost ends on the sixth
    /// check; with 0 or less it ends at once.
    /// </summary>
    private IEnumerator UpdateCountDownTimerLabel()
    {
        while (true)
        {
            if (m_fCountDownTimestamp <= 0f) {
                // 助威時間結束
                BoostEffect(false);
                yield break;
            }

            // Turned on only on the first tick of a run, so the effect is not reset every second.
            if (!m_BoostEffect.gameObject.activeSelf) {
                // 助威時間開始
                BoostEffect(true);
            }

            m_BoostCountDownTimerLabel.text = BaseFunc.GetTimeStringFormat(0f, m_fCountDownTimestamp);
            yield return new WaitForSecondsRealtime(1f);
            m_fCountDownTimestamp--;
        }
    }

    private void BoostEffect(bool bActive)
    {


        m_BoostEffect.gameObject.SetActive(bActive);
        m_BoostRate.gameObject.SetActive(bActive);
        // The timer label's parent is toggled so its surrounding frame hides with it.
        m_BoostCountDownTimer.parent.gameObject.SetActive(bActive);

        // 倒數期間顯示搭配音樂ee的狀態
        m_Animator.SetBool("IsCheerUp", bActive);
    }

    private IEnumerator BoostAnnounceCorutine()
    {
        
        // Each announcement takes the display time of 4 seconds plus a 1-second gap, so three
        // queued ones take 15 seconds; these waits use scaled time, unlike the countdown.
        while (m_BoostAnnounceDataQueue.Count > 0) {

            JSON data = m_BoostAnnounceDataQueue.Dequeue();

            ShowBoostTips(data.ToString("player_name"), data.ToString("cheer_up_time"));

            // Recorded when shown, not when received, so announcements still waiting in the queue
            // are not acknowledged to the server.
            m_sAnnounceSn = data.ToString("serial");

            yield return new WaitForSeconds(m_fBoostDisplayTime);

            CloseBoostTips();

            yield return new WaitForSeconds(1f);
        }

        m_BoostAnnounceCorutine = null;
    }

    private void ShowBoostTips(string strName, string strBoostTime)
    {
        if (!m_BoostTips.gameObject.activeSelf) {
            m_BoostTips.gameObject.SetActive(true);
        }

        // 超過十個字元，符號"..."
        strName = TooLongStringCut(strName, 10);
        // The template's first placeholder gets the shortened name and the second gets the boost
        // time string.
        string boostTipText = string.Format(m_sCheerUpTip, strName, strBoostTime);
        m_BoostRateMultLangBehavior.SetLabelString("cheer_player_tips", boostTipText);
    }

    private void CloseBoostTips()
    {
        m_BoostTips.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (ArgsCtrl.Instance.IsLowEndDevice) {
            return;
        }

        // The event window opens when there is no top bar, when its event button is enabled, or
        // when in-game opening is not restricted; otherwise a click toggles the cannot-open tip.
        if (TopBarMainRoot.MonoRef == null || TopBarMainRoot.MonoRef.CheckButtonEnable(TopBarMainRoot.Button.EVENT_BUTTON) || !ArgsCtrl.Instance.m_InGameCannotOpenInfo) {
            // 打開Event視窗
            PopUpMessageCtrl.OpenEventWindow("group_competition");
        } else {
            
            if (m_CannotOpenTipRoot != null) {
            
                // A second click while the tip shows hides it and stops the auto-close timer.
                if (m_CannotOpenTipRoot.gameObject.activeSelf) {
                    m_CannotOpenTipRoot.gameObject.SetActive(false);
                    if (m_CannotOpenTipCorutine != null) {
                        StopCoroutine(m_CannotOpenTipCorutine);
                    }
                } else {
                    m_CannotOpenTipRoot.gameObject.SetActive(true);
                    // The tip closes itself after 2 seconds unless it is clicked away first.
                    m_CannotOpenTipCorutine = StartCoroutine(CannotOpenTipCorutine());
                }
                
            }
        }
    }

#region Cannot Open Tip

    private IEnumerator CannotOpenTipCorutine()
    {
        yield return new WaitForSeconds(2f);
        CloseCannotOpenTip();
    }

    private void CloseCannotOpenTip()
    {
        m_CannotOpenTipRoot.gameObject.SetActive(false);
    }

#endregion


    private string TooLongStringCut(string _target, int _length)
    {
        string tmpStr = string.Empty;
        // 輸入的字串已太長，進行截取後面用...顯示
        if (_target.Length >= _length)
        {
            // Names at or over the limit are cut and marked: with 10, abcdefghij becomes
            // abcdefghij..., while a 9-character name is kept whole.
            tmpStr = _target.Substring(0, _length);
            tmpStr += "...";
        }
        else
        {
            tmpStr = _target;
        }

        return tmpStr;        
    }

}

}
