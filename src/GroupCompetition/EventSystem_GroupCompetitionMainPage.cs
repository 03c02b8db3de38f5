/*
 * Shows a team race page driven by server JSON, and keeps polling the server while the race runs.
 * Awake takes the GroupCompetitionCtrl singleton, and Start then routes its data callback to
 * Launch. Each Launch checks the event ID in ParserData and fills the fields and the GroupInfo
 * array. SetUI then pushes scores, cheer-up times and leader pictures to the racing control, and
 * StartCountEndTime starts the end countdown. That countdown fires a chain of triggers:
 * fierce-competition music, then the RESULT state, after which Launch ignores all data. Each
 * accepted Launch also restarts a one-shot coroutine that asks for data again after m_fSendTimeGap
 * seconds, and the reply calls Launch again.
 */
namespace GroupCompetition
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using SolleZa;

    /// <summary>
    /// 團隊競賽主頁面
    /// </summary>
    public class EventSystem_GroupCompetitionMainPage : EventSystemPageBase
    {
        /// <summary>
        /// 頁面關閉時，需要重行開啓Lobby Bgm
        /// </summary>
        public delegate void CloseLobbyBGM(bool _bIsOn);
        /// <summary>
        /// Static, so it is shared by every instance; invoked with true when this page starts its
        /// own music and with false when the page is destroyed.
        /// </summary>
        public static CloseLobbyBGM OnCloseLobbyBGM = null;

        /// <summary> 比賽中、結果顯示 </summary>
        private enum RacingType { RACING, RESULT };

        /// <summary> 比賽目前的狀態型態 </summary>
        private RacingType m_RacingType;
        private float FIRST_TIME_INIT_MOVING_DURATION_TIME = 2.0f;
        /// <summary> 結果時間 </summary>
        private float RESULT_SHOW_TIME = 10.0f;
        /// <summary> 激烈競爭倒數 </summary>
        public double m_dFierceCompetitionCDTime = 3600;
        /// <summary> 關閉應援按鈕倒數 </summary>
        public double m_dCheerUpCloseCDTime = 60;
        /// <summary> 目前活動ID </summary>
        private string m_sEventID = string.Empty;
        /// <summary> 我的隊伍編號 </summary>
        private int m_iMyGroup = -1;
        /// <summary> 推擠起始值 </summary>
        private float m_fMovingOriginValue = -1.0f;
        /// <summary> 活動總時間 </summary>
        private float m_fEventTotalTime = -1.0f;
        /// <summary> 活動剩餘時間 </summary>
        private float m_fEndTime = -1.0f;
        /// <summary>
        /// Seconds between automatic data requests; replaced by "sent_time_gap" when present, and
        /// also used to decide whether the cheer-up button must close before the next refresh.
        /// </summary>
        private float m_fSendTimeGap = 30.0f;
        /// <summary> My Team Score </summary>
        private double m_dMyScore = -1;

        /// <summary> 累計獎勵顯示 </summary>
        public UILabel m_TeamAcculatedRewardLabel;

        /// <summary> 競賽倒數顯示 </summary>
        public CountDownTimer m_EndTimeCountDown;
        /// <summary> 累計獎勵 </summary>
        public NumberAnimationCurve m_TeamAcculatedRewardAnimation;
        /// <summary> 跑道 </summary>
        public EventSystem_GroupCompetitionRacingCtrl m_RacingCtrl;
        /// <summary> 跑馬燈 </summary>
        public EventSystem_GroupCompetitionMarquee m_MarqueeCtrl;
        /// <summary> 隊伍標誌 </summary>
        public NGUISpriteChange m_GroupSymbol;
        /// <summary> 倒數計時排版組件 </summary>
        public UIWidgetGrid m_CDTimerUIWidgetGrid;
        /// <summary> 應援按鈕 </summary>
        public GameObject m_CheerUpBtnGO;

        /// <summary> 累計募款金額 </summary>
        private double m_dTeamAccmulatedCoin = -1;

        /// <summary>
        /// 音樂撥放类
        /// </summary>
        public AudioCtrlManager m_AudioManager;

        /// <summary>
        /// 應援時間，0 代表無效
        /// </summary>
        public CountDownTimer m_CheerUpTime;
        /// <summary>
        /// 每組的時間、分數資訊
        /// </summary>
        private GroupInfo[] m_GroupInfoAry;
        /// <summary>
        /// 關閉按鈕Coroutine
        /// </summary>
        private Coroutine m_CloseCheerUpButton;
        /// <summary>
        /// 倒數Coroutine
        /// </summary>
        private Coroutine m_CouuntEndTime;
        /// <summary>
        /// Event system controller
        /// </summary>
        private GroupCompetitionCtrl m_GroupCompetitionCtrl;

        /// <summary>
        /// Start scales its ClipScale once, by device type and orientation.
        /// </summary>
        public QUAVATO.ParticleSystemClipper m_ParticleSystemClipper;
        /// <summary>
        /// 是否為第一次載入
        /// </summary>
        private bool m_isFirstInit = true;

        /// <summary>
        /// Cleared by StopUpdate when the end countdown reaches zero.
        /// </summary>
        private bool m_isUpdateUI = true;

        private Coroutine m_SendGetData;
        private Coroutine m_RefreshTimeCoroutine;
        private bool m_bIsCheerUpEnable = true;
        private double m_dTotalCheerUpTime;
        public GameObject m_MaxLabelGO;
        /// <summary>
        /// Music stage: 0 means nothing started yet, 1 means track 0 started by Launch, and 2 means
        /// track 1 started by StartToFierceCompetition; each stage only moves forward.
        /// </summary>
        private int m_PlayingBGMusicState;

        /// <summary>
        /// Tells RootTesting whether to cache the incoming values or to build altered data from the
        /// cache.
        /// </summary>
        bool isFirstRoot = true;

        [SerializeField]
        private Transform m_ExtraRewardTipObj;

        /// <summary>
        /// Lets other windows that raise RouletteMono.OnCloseLobbyBGM switch this page's music;
        /// OnDisable removes the handler so a disabled page is not driven.
        /// </summary>
        private void OnEnable()
        {
            RouletteMono.OnCloseLobbyBGM += ElseBGMStartOnWindow;
        }

        private void OnDisable()
        {
            RouletteMono.OnCloseLobbyBGM -= ElseBGMStartOnWindow;
        }
        public override void Start()
        { 
            base.Start();

            // Needs m_GroupCompetitionCtrl, which Awake sets before Start runs.
            Register();

            // 目前只有比賽狀態
            m_RacingType = RacingType.RACING;
            isFirstRoot = true;


            if (m_RacingCtrl != null)
            {
                m_RacingCtrl.SetAudioCtrlManager(m_AudioManager);
                
            }

            // The clip scale factors are 0.93 (portrait) or 0.9 (landscape) on a pad in a dragon
            // machine or center lobby, and 0.8 on other pads; on phones it is 0.77 in portrait and
            // unchanged in landscape.
            if (BaseFunc.IsPadScale)
            {
                //判斷是否在龍台界面
                if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE ||
                    DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY)
                {   
                    //龍台的iPad要再小點
                    if (ScreenCtrl.Instance.IsScreenPortrait)
                    {
                        m_ParticleSystemClipper.ClipScale *= 0.93f;
                    }
                    else
                    {
                        m_ParticleSystemClipper.ClipScale *= 0.9f;
                    }
                }
                else
                {
                    m_ParticleSystemClipper.ClipScale *= 0.8f;
                }
                     
            }
            else
            {
                if (ScreenCtrl.Instance.IsScreenPortrait)
                {
                    m_ParticleSystemClipper.ClipScale *= 0.77f;
                }

            }

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_GROUP_COMPETITION, string.Empty, string.Empty, false);
        }


        public override void Clean()
        {
            base.Clean();
        }

        /// <summary>
        /// 當解鎖該功能頁面時
        /// </summary>
        /// <param name="_JsData">首次進槽機回傳Event_info</param>
        public override void ResetUI(JSON _JsData)
        {
            // Returns from the m_OnSetUIFinish callback before the event-ID check and Launch.
            base.ResetUI(_JsData);

            if (m_OnSetUIFinish != null)
                m_OnSetUIFinish();

            // CurrentEventID still holds the last received ID here, because Launch overwrites it.
            // A new ID must clear m_sEventID through ResetData before Launch; otherwise
            // CheckSession rejects the data.
            if (_JsData.ToString("event_id") != GroupCompetitionCtrl.Instance.CurrentEventID)
            {
                ResetData();
            }
            Launch(_JsData);
        }

        /// <summary>
        /// 頁面實體化成功時
        /// </summary>
        /// <param name="_JsData">該頁面相對應的Data</param>
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow = null)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            // Unlike ResetUI, this path does not compare event IDs, so data for a different event
            // is rejected by CheckSession.
            Launch(_JsData);

            if (m_OnSetUIFinish != null)
                m_OnSetUIFinish();
        }

        void Awake()
        {
            m_GroupCompetitionCtrl = GroupCompetitionCtrl.Instance;
        }

        /// <summary>
        /// Tears down in order: drops the controller callback, stops pending coroutines, tells
        /// listeners the page music is off, then calls PlayMusic on track 0 with its second
        /// argument false.
        /// </summary>
        void OnDestroy()
        {
            Unregister();
            m_GroupCompetitionCtrl = null;

            if (m_RefreshTimeCoroutine != null)
            {
                StopCoroutine(m_RefreshTimeCoroutine);
            }

            if (m_SendGetData != null)
            {
                StopCoroutine(m_SendGetData);
            }
            if(OnCloseLobbyBGM != null)
            {
                OnCloseLobbyBGM(false);
            }
           m_AudioManager.PlayMusic(0, false,true);
        }

        private void Register()
        {
            // Plain assignment replaces any handler set earlier, so only the last registered page
            // receives data.
            m_GroupCompetitionCtrl.OnGetGroupCompetitionData = Launch;
        }

        private void Unregister()
        {
            m_GroupCompetitionCtrl.OnGetGroupCompetitionData = null;
        }

        private void ResetData()
        {
            m_RacingCtrl.ResetData();
            m_MarqueeCtrl.StopAndClear();
            // 目前只有比賽狀態
            m_RacingType = RacingType.RACING;
            // Undoes the red colour that StopUpdate sets when the countdown ends.
            m_EndTimeCountDown.m_TimerLabel.color = new Color(1, 1, 1);
            // An empty ID makes CheckSession accept whatever event ID comes next.
            m_sEventID = string.Empty;
        }

        private double eventEndTime ;
        private JSON[] groupInfo;
        private double accumulatedCoin;

        /// <summary>
        /// On the first call it launches with the given data and caches end time, group entries and
        /// coin. Each later call lowers the cached end time by 5 (clamped at 0) and multiplies
        /// every cached score by a random 1.05–1.07. It also multiplies the coin by 1.5. The cached
        /// JSON entries are modified in place, so growth compounds: a score of 1000 becomes about
        /// 1060, then about 1124.
        /// </summary>
        public void RootTesting(JSON _JsData)
        {
            if (isFirstRoot == true)
            {
                // 設定畫面
                Launch(_JsData);
                isFirstRoot = false;
                eventEndTime = _JsData.ToDouble("event_end_time");
                groupInfo = _JsData.ToArray<JSON>("group_info");
                accumulatedCoin = _JsData.ToDouble("accumulated_coin");
            }
            else
            {
                // 設定畫面
                eventEndTime -= 5;
                // Mathf.Max works on float, so the value is cast down and back to double.
                _JsData["event_end_time"] = (double)Mathf.Max(0, (float)eventEndTime);

                for (int i = 0; i < groupInfo.Length; i++ )
                {
                    double score = groupInfo[i].ToDouble("score");
                    score *= UnityEngine.Random.Range(1.05f, 1.07f);
                    groupInfo[i]["score"] = score;
                }
                _JsData["group_info"] = groupInfo;

                accumulatedCoin *= 1.5f;
                _JsData["accumulated_coin"] = accumulatedCoin;

                Launch(_JsData);
            }
        
        }

        /// <summary>
        /// 當取得資料時
        /// </summary>
        /// <param name="_Value">從Server回傳，需轉型成JSON格式。</param>
        public void Launch(System.Object _Value)
        {

            JSON exchangeInfoRule = _Value as JSON;


            // After StartToShowResult sets RESULT, all data is dropped, and no further refresh is
            // scheduled from here.
            if (m_RacingType == RacingType.RESULT)
            {
                return;
            }

            // Track 0 starts only on the first Launch; later calls see stage 1 or 2 and skip this
            // block.
            if (m_PlayingBGMusicState == 0)
            {
                if (OnCloseLobbyBGM != null)
                {
                    OnCloseLobbyBGM(true);
                }
                m_AudioManager.PlayMusic(0, true, true);
                m_PlayingBGMusicState = 1;
            }

            // Stored before parsing, so ResetUI compares against the last ID received even if that
            // data was rejected.
            GroupCompetitionCtrl.Instance.CurrentEventID = exchangeInfoRule.ToString("event_id");

            // 解析Data
            bool _bIsParserSuccess = ParserData(exchangeInfoRule);
            // A rejected payload skips the UI and does not schedule another refresh from this
            // call.
            if (_bIsParserSuccess == false)
            {
                return;
            }

            // 設定畫面
            SetUI(m_isFirstInit);

            // Runs after SetUI, so its countdown setup, with the StopUpdate callback and the
            // clamped time, replaces the one SetUI started.
            StartCountEndTime(m_isFirstInit);
            m_isFirstInit = false;

            // 間隔時間後送下次request
            if (m_RefreshTimeCoroutine != null)
            {
                // Stopping the old coroutine first keeps at most one pending refresh timer.
                StopCoroutine(m_RefreshTimeCoroutine);
            }
            m_RefreshTimeCoroutine = StartCoroutine(RefreshDataAuto());
        }

        /// <summary>
        /// Waits once and sends one request; polling continues only because the reply reaches
        /// Launch, which starts this coroutine again.
        /// </summary>
        IEnumerator RefreshDataAuto()
        {
            yield return new WaitForSeconds(m_fSendTimeGap);

            GroupCompetitionCtrl.Instance.SendGetGroupCompetitionData();
        }

        /// <summary>
        /// EventTime倒數.
        /// </summary>
        private void SetCountDownTimer(double _dCountDownTime)
        {
            if (m_EndTimeCountDown != null)
            {
                // Removes the handler before SetCountDownTime is given it again on each refresh.
                m_EndTimeCountDown.CleanCallback(OnCountDownOverCallback);
            }

            m_EndTimeCountDown.gameObject.SetActive(true);
            m_EndTimeCountDown.SetCountDownTime(_dCountDownTime, OnCountDownOverCallback);
            m_EndTimeCountDown.StartCounting();
        }

        /// <summary>
        /// 倒數時間結束 Callback。
        /// 通知BackEnd，EventTime時間結束.
        /// </summary>
        private void OnCountDownOverCallback()
        {
            // Sends DragonBoatCtrl's data request, not GroupCompetitionCtrl's.
            DragonBoatCtrl._Instance.SendGetDragonBoatData();
        }

        /// <summary>
        /// 解析從Server取得的資料.
        /// </summary>
        /// <param name="_DataJS">資料(JSON格式)</param>
        private bool ParserData(JSON _DataJS)
        {
            if (_DataJS == null)
            {
                return false;
            }

            // 取出Event id.
            string _sEventID = _DataJS.ToString("event_id");

            // 檢查Event id.
            if (CheckSession(_sEventID))
            {
                m_sEventID = _sEventID;
            }
            else
            {
                // 活動週期不同。
                return false;
            }

            // Optional key; when absent, the previous value stays, and it starts as true.
            if (_DataJS.fields.ContainsKey("cheer_up_enable"))
            {
                m_bIsCheerUpEnable = _DataJS.ToBoolean("cheer_up_enable");
            }

            // 我的阵营(0 ~ 3).
            m_iMyGroup = _DataJS.ToInt("my_group");
            // 分數.
            m_dMyScore = _DataJS.ToDouble("my_score");
            // 活動總時間(86400).
            m_fEventTotalTime = _DataJS.ToInt("event_total_time");
            // 活動剩餘時間(Second).
            m_fEndTime = _DataJS.ToFloat("event_end_time");
            // Optional key; the racing control gets the same interval as its UI update frequency.
            if (_DataJS.fields.ContainsKey("sent_time_gap"))
            {
                m_fSendTimeGap = _DataJS.ToFloat("sent_time_gap");
                m_RacingCtrl.SetUIUpdateFrequency(m_fSendTimeGap);
            }

            // Compared in SetUI with the remaining event time to decide between the cheer-up timer
            // and the max label.
            m_dTotalCheerUpTime = _DataJS.ToDouble("total_cheer_on_time");
            // 累積獎勵.
            m_dTeamAccmulatedCoin = _DataJS.ToDouble("accumulated_coin");

            // 團隊資訊.
            JSON[] _GroupInfoJs = _DataJS.ToArray<JSON>("group_info");
            if (_GroupInfoJs != null && _GroupInfoJs.Length > 0)
            {
                // A fresh array sized by the number of entries. Each entry goes to the index given
                // by its "group" field, not by its position, so groups must run from 0 to
                // Length-1: entries with groups 2, 0, 1 fill slots 0, 1, 2. A repeated group
                // overwrites the earlier entry's fields.
                m_GroupInfoAry = new GroupInfo[_GroupInfoJs.Length];

                for (int i = 0; i < m_GroupInfoAry.Length; i++)
                {
                    int _iGroup = _GroupInfoJs[i].ToInt("group");
                    if (m_GroupInfoAry[_iGroup] == null)
                    {
                        m_GroupInfoAry[_iGroup] = new GroupInfo();
                    }

                    // 分數.
                    m_GroupInfoAry[_iGroup].m_dScore = _GroupInfoJs[i].ToDouble("score");
                    // UserID
                    m_GroupInfoAry[_iGroup].m_sUserID = _GroupInfoJs[i].ToString("user_id");
                    // 應援時間
                    m_GroupInfoAry[_iGroup].m_fCheerUpCDTime = _GroupInfoJs[i].ToFloat("cheer_up_time");

                    // Without leader info, the slot keeps empty ID and URL strings and the default
                    // ThirdPartyType.
                    JSON _ThirdPartyInfoJs = _GroupInfoJs[i].ToJSON("leader_third_party_info");
                    if (_ThirdPartyInfoJs != null)
                    {
                        // 第三方ID
                        m_GroupInfoAry[_iGroup].m_sThirdPartyID = _ThirdPartyInfoJs.ToString("id");
                        // Only twitter and wechat read "pic_url"; any unrecognised type is stored
                        // as GUEST.
                        string _sThirdPartyType = _ThirdPartyInfoJs.ToString("type");
                        // 第三方類別
                        if (_sThirdPartyType == "facebook")
                        {
                            m_GroupInfoAry[_iGroup].m_ThirdPartyType = ThirdPartyType.FACEBOOK;

                        }
                        else if (_sThirdPartyType == "twitter")
                        {
                            // 第三方類別
                            m_GroupInfoAry[_iGroup].m_ThirdPartyType = ThirdPartyType.TWITTER;
                            // 第三方圖檔網址
                            m_GroupInfoAry[_iGroup].m_sThirdPartyPicUrl = _ThirdPartyInfoJs.ToString("pic_url");

                        }
                        else if (_sThirdPartyType == "wechat")
                        {
                            // 第三方類別
                            m_GroupInfoAry[_iGroup].m_ThirdPartyType = ThirdPartyType.WECHAT;
                            // 第三方圖檔網址
                            m_GroupInfoAry[_iGroup].m_sThirdPartyPicUrl = _ThirdPartyInfoJs.ToString("pic_url");
                        }
                        else if (_sThirdPartyType == "guest")
                        {
                            m_GroupInfoAry[_iGroup].m_ThirdPartyType = ThirdPartyType.GUEST;
                        }
                        else if (_sThirdPartyType == "dalverex")
                        {
                            m_GroupInfoAry[_iGroup].m_ThirdPartyType = ThirdPartyType.DALVEREX;
                        }
                        else
                        {
                            m_GroupInfoAry[_iGroup].m_ThirdPartyType = ThirdPartyType.GUEST;
                        }
                    }
                }
            }
            else
            {
                // An empty or absent group list fails the whole parse, so nothing on screen
                // updates.
                Debug.LogError("Group Info is null or empty.");
                return false;
            }

            // 取出跑馬燈Data
            JSON[] _MarqueeDataJs = _DataJS.ToArray<JSON>("announce");
            // Every announcement is passed on each refresh; the marquee skips serials it already
            // holds.
            MarqueeData[] _MarqueeDataAry = new MarqueeData[_MarqueeDataJs.Length];
            for (int i = 0; i < _MarqueeDataJs.Length; i++)
            {
                JSON _DataJS1 = _MarqueeDataJs[i];
                MarqueeData _MarqueeData = new MarqueeData(_DataJS1);
                _MarqueeDataAry[i] = _MarqueeData;
            }

            // 添加至跑馬燈Ctrl.
            m_MarqueeCtrl.AddData(_MarqueeDataAry);


            if (m_ExtraRewardTipObj != null)
            {
                m_ExtraRewardTipObj.gameObject.SetActive( _DataJS.ToBoolean("extra_reward_time_flag") );
            }

            return true;
        }
        /// <summary>
        /// 取得目前活動ID是否改變, 若改變表示活動結束。
        /// 即重新開啟,取得ServerDateTime.
        /// </summary>
        /// <param name="_sValue"></param>
        /// <returns>- false: 不同的活動ID</returns>
        private bool CheckSession(string _sValue)
        {
            // Accepts when no ID is stored yet (first data, or after ResetData) or when the ID
            // matches. Any other ID is refused until ResetData clears the stored one, which
            // ResetUI does.
            if (string.IsNullOrEmpty(m_sEventID) == true)
            {
                // 初始狀態
                return true;
            }

            if (m_sEventID == _sValue)
            {
                // ID 正常
                return true;
            }

            // 活動ID與前次不同, 代表活動結束, 重新開啟活動
            return false;
        }

        /// <summary>
        /// 設定畫面資訊
        /// </summary> 
        private bool SetUI(bool _isFirstInit)
        {
            // The group count must equal the number of team objects in the racing control, or
            // nothing is drawn.
            if (m_GroupInfoAry != null &&  m_GroupInfoAry.Length != m_RacingCtrl.GetGameObjectCount)
            {
                // 資料數量與GameObject數量不符
                Debug.LogError("Data count != GameObject count !!");
                return false;
            }

            // Zero still sets the progress (to 1.0); a negative value skips it.
            if (m_fEndTime >= 0)
            {
                // 活動結束百分比
                SetRiverArea(GetEventRunPercentage(m_fEndTime));
            }

            #region 解決方案不穩定時，“我的”-更新至後端定義值
            SetGroupSymbol(m_iMyGroup);
            #endregion

            // 累計募款金額
            SetTeamAcculatedReward(m_dTeamAccmulatedCoin);

            // Both arrays are indexed by group, matching the slot order ParserData built.
            double[] _dScoreAry = new double[m_GroupInfoAry.Length];
            for (int i = 0; i < m_GroupInfoAry.Length; i++)
            {
                _dScoreAry[i] = m_GroupInfoAry[i].m_dScore;
            }

            float[] _fCheerUpCDTimeAry = new float[m_GroupInfoAry.Length];
            for (int i = 0; i < m_GroupInfoAry.Length; i++)
            {
                _fCheerUpCDTimeAry[i] = m_GroupInfoAry[i].m_fCheerUpCDTime;
            }

            // 更新分數及賽程
            m_RacingCtrl.SetScoreAndRun(_dScoreAry, _fCheerUpCDTimeAry, m_iMyGroup);

            // Countdown starts only for positive time; StartCountEndTime sets it again afterwards.
            if (m_fEndTime > 0)
            {
                // 活動結束倒數計時間(秒)
                SetCountDownTimer(m_fEndTime);
            }

            #region 解決方案不穩定時，“應援時間”- 更新至後端定義值
            // Reads CountDownTime after SetCountDownTimer has run, so it uses the new remaining
            // time. Example: 500 s remaining and 495 s of total cheer-up gives 495 >= 490, so the
            // max label shows instead of the timer.
            if (m_dTotalCheerUpTime >= m_EndTimeCountDown.CountDownTime - 10)
            {
                m_CheerUpTime.gameObject.SetActive(false);
                m_MaxLabelGO.SetActive(true);
            }
            else
            {
                m_CheerUpTime.gameObject.SetActive(true);
                m_MaxLabelGO.SetActive(false);
                // Blanks the label before the new countdown value is written.
                m_CheerUpTime.m_TimerLabel.text = string.Empty;
                m_CheerUpTime.SetCountDownTime(m_dTotalCheerUpTime);
                m_CheerUpTime.StartCounting();
            }
          
            #endregion

            #region 解決方案不穩定時，“隊長FB PIC對應隊伍”- 正確顯示
            // 設定所有隊長FB pic.
            UserFBPic.ThirdPartyPicInfo[] _ThirdPartyInfoAry = new UserFBPic.ThirdPartyPicInfo[m_GroupInfoAry.Length];
            string[] _UserIDAry= new string[m_GroupInfoAry.Length];
            for (int i = 0; i < m_GroupInfoAry.Length; i++)
            {
                _ThirdPartyInfoAry[i] = new UserFBPic.ThirdPartyPicInfo(m_GroupInfoAry[i].m_sThirdPartyID, m_GroupInfoAry[i].m_sThirdPartyPicUrl, m_GroupInfoAry[i].m_ThirdPartyType);
                _UserIDAry[i] = m_GroupInfoAry[i].m_sUserID;
            }
            m_RacingCtrl.SetPlayerPic(_UserIDAry, _ThirdPartyInfoAry);

            #endregion

            #region 解決方案不穩定時，應援按鈕 - 更新至後端定義值
            // With the defaults of 60 s close time and 30 s gap, 60 s or less remaining hides the
            // button. Between 60 and 90 s it schedules a hide: 75 s remaining hides it 15 s later,
            // before the next refresh could. More time shows it. When cheer-up is disabled, the
            // button is always hidden.
            if (m_bIsCheerUpEnable)
            {
                if (m_EndTimeCountDown.CountDownTime <= m_dCheerUpCloseCDTime)
                {
                    m_CheerUpBtnGO.SetActive(false);
                }
                else if (m_EndTimeCountDown.CountDownTime <= m_dCheerUpCloseCDTime + m_fSendTimeGap)
                {
                    if (m_CloseCheerUpButton != null)
                    {
                        StopCoroutine(m_CloseCheerUpButton);
                    }
                    m_CloseCheerUpButton = StartCoroutine(CloseCheerUpButton());
                }
                else
                {
                    m_CheerUpBtnGO.SetActive(true);
                }
            }
            else
            {
                m_CheerUpBtnGO.SetActive(false);
            }
            #endregion

            return true;
        }

        private IEnumerator CloseCheerUpButton()
        {
            // The delay is computed once, when StartCoroutine runs this first step.
            yield return new WaitForSeconds((float)(m_EndTimeCountDown.CountDownTime - m_dCheerUpCloseCDTime));
            if (m_CheerUpBtnGO != null)
            {
                m_CheerUpBtnGO.SetActive(false);
            }
        }
        /// <summary>
        /// 當時間到停止更新
        /// </summary>
        private void StopUpdate()
        {
            // Runs as the end-countdown callback once it reaches zero, marking the timer red and
            // freezing the racing control.
            m_isUpdateUI = false;
            m_EndTimeCountDown.m_TimerLabel.color = Color.red;
            m_RacingCtrl.StopUpdate();
        }

        /// <summary>
        /// 設定河道的活動進程
        /// </summary>
        /// <param name="_fEventRunPercentage">_fEventRunPercentage</param>
        private void SetRiverArea(float _fEventRunPercentage)
        {
            m_RacingCtrl.SetRiverArea(_fEventRunPercentage);
        }

        /// <summary>
        /// 取得已經執行的活動時間比例 %
        /// </summary>
        private float GetEventRunPercentage(float _fEndTime)
        {
            // Fraction of the event already elapsed: 86400 s total with 21600 s left gives 1 -
            // 0.25 = 0.75.
            float _fEventRunPercentage = 1 - (_fEndTime / m_fEventTotalTime);
            return _fEventRunPercentage;
        }

        /// <summary>
        /// 取得目前我的團隊分數
        /// </summary>
        private string GetMyTeamScore
        {
            get
            {
                // Reads the label of team entry 1 of the racing control.
                return m_RacingCtrl.m_Team[1].m_dScoreLabel.text;
            }
        }

        private void StartCountEndTime(bool _isFirstInit)
        {
            // Never starts the countdown below the 10 s result threshold; e.g. 3 s remaining
            // becomes 10.
            if (m_fEndTime <= RESULT_SHOW_TIME)
            {
                m_fEndTime = RESULT_SHOW_TIME;
            }

            // Inside the last 3600 s, fierce mode starts at once; otherwise the countdown calls it
            // when the remaining time reaches 3600.
            if (m_fEndTime <= m_dFierceCompetitionCDTime)
            {
                StartToFierceCompetition();
            }
            else
            {
                m_EndTimeCountDown.SetTriggerEventCallback(m_dFierceCompetitionCDTime, StartToFierceCompetition);
            }
            

            // The StopUpdate callback fires when this countdown reaches zero, after the result
            // trigger at 10 s.
            m_EndTimeCountDown.SetCountDownTime(m_fEndTime, StopUpdate);
            m_EndTimeCountDown.StartCounting();

            m_CDTimerUIWidgetGrid.InitSize();
        }

        /// <summary>
        /// 進入強烈競爭
        /// </summary>
        private void StartToFierceCompetition()
        {
            // Switches to track 1 only from stage 0 or 1, so repeated calls while already in stage
            // 2 leave the music alone.
            if (m_PlayingBGMusicState <= 1)
            {
                if (OnCloseLobbyBGM != null)
                {
                    OnCloseLobbyBGM(true);
                }
                m_AudioManager.PlayMusic(1,true,true);
                m_PlayingBGMusicState = 2;
            }

            // Chains the last trigger: at 10 s remaining the page switches to the result state.
            m_EndTimeCountDown.SetTriggerEventCallback(RESULT_SHOW_TIME, StartToShowResult);
        }

        public void ClickReadMore()
        {
            // The info page URL depends on the current language and opens in a large web view
            // popup.
            string _sUrl = ArgsCtrl.Instance.GetAboutDragonRaceUrl(LanguageCtrl.Instance._LanguageType.ToString());
            GameObject _obj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);

            NewsWeb _Web = _obj.GetComponentInChildren<NewsWeb>();
            _Web.OpenWebView(_sUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);

        }

        public void ClickCheerUp()
        {
            GameObject _obj = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.XMAS_CHEER_ON_PACK, null, true,false);
            // The popup gets the remaining event time and reports a purchase through
            // BuyCheerUpCallback.
            _obj.GetComponent<EventSystem_CheerOnMessageWindow>().SetInitData(m_EndTimeCountDown.CountDownTime,BuyCheerUpCallback);
        }

        public void BuyCheerUpCallback()
        {
            // Fetches data at once after a purchase, then restarts the timer so the next automatic
            // request comes a full gap later.
            GroupCompetitionCtrl.Instance.SendGetGroupCompetitionData();
            if (m_RefreshTimeCoroutine != null)
            {
                StopCoroutine(m_RefreshTimeCoroutine);
            }
            m_RefreshTimeCoroutine = StartCoroutine(RefreshDataAuto());
        }

        /// <summary>
        /// 設定我的隊伍標誌
        /// </summary>
        private void SetGroupSymbol(int _iGroup)
        {
            // Sprite index equals the group number.
            m_GroupSymbol.ChangeSprite(_iGroup);
        }

        /// <summary>
        /// 設定累計獎勵
        /// </summary>
        private void SetTeamAcculatedReward(double _dValue)
        {
            m_TeamAcculatedRewardAnimation.Play(_dValue);
        }

        /// <summary>
        /// 跳至結果
        /// </summary>
        private void StartToShowResult()
        {
            // Setting RESULT first makes Launch drop any data arriving while the result shows.
            SetType(RacingType.RESULT);
            // 比賽結果顯示
            m_RacingCtrl.StartToShowResult();
        }

        /// <summary>
        /// 設定目前競賽狀態
        /// </summary>
        private void SetType(RacingType _Type)
        {
            // 更換至結果階段
            m_RacingType = _Type;
        }

        /// <summary>
        /// 取得時間字串(天:時:分:秒)
        /// </summary>
        private string getTimeString(int _iTime)
        {
            // Negative input is shown as zero. Example: 90061 s gives 1 day, 25 % 24 = 1 hour,
            // 1501 % 60 = 1 minute and 1 second, so "1d:01h:01m:01s".
            if (_iTime < 0)
            {
                _iTime = 0;
            }

            int _iSec = _iTime % 60;
            int _iMin = _iTime / 60 % 60;
            int _iHour = _iTime / 3600 % 24;
            int _iDay = _iTime / 86400;
            return string.Format("{0:0}d:{1:00}h:{2:00}m:{3:00}s", _iDay, _iHour, _iMin, _iSec);
        }

        /// <summary>
        /// 隊伍資訊
        /// </summary>
        private class GroupInfo
        {
            /// <summary> 第三方類型 </summary>
            public ThirdPartyType m_ThirdPartyType;
            /// <summary> 排名 </summary>
            public int m_iRank = -1; 
            /// <summary> 應援時間 </summary>
            public float m_fCheerUpCDTime;
            /// <summary> 第三方 ID </summary>
            public string m_sThirdPartyID = string.Empty;
            /// <summary> 第三方圖檔網址 </summary>
            public string m_sThirdPartyPicUrl = string.Empty;
            /// <summary> 分數 </summary>
            public double m_dScore = -1;
            /// <summary> UserID </summary>
            public string m_sUserID = string.Empty;
        }

        /// <summary>
        /// 請求該應用界面的背景音樂
        /// </summary>
        public void ElseBGMStartOnWindow(bool _isOn)
        {
            // Plays the track for the current stage; the flag is inverted, so when another window
            // turns its music on, this page's track is switched off.
            if (m_PlayingBGMusicState <= 1)
        { 
            m_AudioManager.PlayMusic(0, !_isOn, true);
        }
        else
        { 
            m_AudioManager.PlayMusic(1, !_isOn, true);
        }
        }
    }
}
