/*
 * Shows one tournament room entry in a list and reports clicks on it. UpdateRoomDisplay fills the
 * labels, background, colors and buttons from a RoomData, stores the room IDs and free-pass times,
 * and makes the object visible only at its end, since Awake hides it. While a free-pass countdown
 * runs, Update redraws the remaining time each frame. When the time reaches zero, Update asks
 * PKTourCtrl for the free-pass reward. Join and prize-info clicks go out through static events
 * carrying the string room ID, so one subscriber hears every entry.
 */
using System;
using UnityEngine;


namespace PKTournament
{
    public class FHPKTourRoomItem : MonoBehaviour
    {
        public delegate void ClickJoinRoomBtnAction(string _sRoomID);
        public delegate void ClickPrizeInfoBtnAction(string _sRoomID);

        /// <summary>
        /// Static, so handlers are shared by all instances; each handler receives the clicked
        /// entry's m_strRoomID.
        /// </summary>
        public static event ClickJoinRoomBtnAction OnClickJoinRoomBtnEvent;
        public static event ClickPrizeInfoBtnAction OnClickPrizeInfoBtnEvent;
        private string m_strRoomID;
        private int m_iRoomID;
        public Color[] m_RoomNameOutlineColor;           //每個房間的名稱外側顏色
        public UILabel m_RoomName;                      //房間名稱
        public UILabel m_NeedTicketText;                //需要的Ticket說明文字
        public UILabel m_NeedTicketNum;                 //需要的Ticket數量
        public UILabel m_MaxPrizeCoinNum;               //總獎金獎池
        public UISprite m_RoomBG;                       //房間樣貌
        public string[] m_RoomBGSpriteNameAry;          //房間樣貌的Sprite名稱
        public GameObject[] m_HighRoomStarAry;        //高級房間的皇冠星星
        public GameObject m_FreePass;                   //有沒有FreePass Ticket票券
        public GameObject m_JoinNowBtnGO;               //金錢按鈕時間
        public GameObject m_FreePassBtnGO;              //免費按鈕時間
        public GameObject m_FPLeftTimeGO;               //FP倒數物件
        public MultLangBehaviour m_MultLangBehaviour;

        /// <summary>
        /// Server left time plus one second; only a value above 1 turns the countdown on.
        /// </summary>
        private int m_iFPLeftTime = 0;
        /// <summary>
        /// Local clock time at which the countdown reaches zero, set to now plus m_iFPLeftTime
        /// seconds.
        /// </summary>
        private DateTime m_FPLeftTimeDt;               //Freepass 時間資料
        private Timer m_FreePassUpdataTimer;            //每秒計算並給Freepass時間的Timer
        private double m_dFreePassFinalDate = 0;       //領取Freepass結束的時間
        /// <summary>
        /// Set by UpdateRoomDisplay when time is left and cleared when the countdown ends, so the
        /// reward request in Update goes out once per countdown.
        /// </summary>
        private bool m_bCanCountdown = false;
        /// <summary>
        /// True until the first UpdateRoomDisplay, which saves the ticket format template in
        /// m_sOriNeedTicketText.
        /// </summary>
        private bool m_bIsOriNeedTicketText = true;     //這筆虛擬資料是否是一開始的預設
        private string m_sOriNeedTicketText = string.Empty;     //原始NeedTicketNum的 Text字串

        public GameObject m_GetFreePassTip;             //沒有FP要跳出的提示說明
        

        public void Awake()
        {
            // Stays hidden until UpdateRoomDisplay has filled it in.
            gameObject.SetActive(false);
            m_FreePassUpdataTimer = new Timer();
        }

        private void Update()
        {
            if (m_bCanCountdown)
            {
                string joinStr = string.Empty;
                // Only English gets the "in " prefix before the time.
                if (MultLang.IsEnglish())
                    joinStr = "in ";
                // Example: a deadline 90.4 seconds away gives TotalSeconds 90.4, which is cut to
                // 90 for getTimeString.
                TimeSpan ts = m_FPLeftTimeDt.Subtract(DateTime.Now);
                if (ts.TotalSeconds > 0)
                {
                    m_MultLangBehaviour.SetLabelString("m_FPLeftTimeLabel", joinStr + BaseFunc.getTimeString((int)ts.TotalSeconds));
                }
                else
                {
                    m_MultLangBehaviour.SetLabelString("m_FPLeftTimeLabel", joinStr + BaseFunc.getTimeString(0));
                    m_bCanCountdown = false;
                    // m_bCanCountdown is already cleared at this point, so later frames skip the
                    // countdown and the reward is not requested again until a new
                    // UpdateRoomDisplay restarts it.
                    PKTourCtrl.Instance.ReqGetFreePassReward();
                }
            }
        }

        public void UpdateRoomDisplay(RoomData _data)
        {
            //記下相對RoomID
            m_iRoomID = _data.m_iRoomID;

            //記下相對房間ID
            m_strRoomID = _data.m_sRoomID;
            //更改房間名稱
            m_RoomName.text = string.IsNullOrEmpty(_data.m_sRoomName) ? "-" : _data.m_sRoomName;

            //更改房間名稱文字外框色
            m_RoomName.effectColor = m_RoomNameOutlineColor[(int)_data.m_matchRoomType];
            m_NeedTicketText.effectColor = m_RoomNameOutlineColor[(int)_data.m_matchRoomType];

            //更改需求Ticket 數量
            try
            {
                // The label text is overwritten by the formatted number below, so the "{0}"
                // template is written and saved once and then restored on every later call before
                // formatting.
                if(m_bIsOriNeedTicketText)
                {
                    m_NeedTicketNum.text = "{0}";
                    m_sOriNeedTicketText = m_NeedTicketNum.text;//紀錄原始NeedTicketNum的 Text字串
                    m_bIsOriNeedTicketText = false;
                }
                else
                {
                    m_NeedTicketNum.text = m_sOriNeedTicketText;//直接套用
                }
                // Example: m_iCombineTicket 3 gives "3"; any negative value gives "-".
                m_NeedTicketNum.text = (_data.m_iCombineTicket < 0) ? "-" : string.Format(m_NeedTicketNum.text, _data.m_iCombineTicket);
                m_NeedTicketNum.effectColor = m_RoomNameOutlineColor[(int)_data.m_matchRoomType];

            }
            catch
            {
                // Any exception in the block above, such as a bad format string or an out-of-range
                // color index, leaves the ticket count as "-".
                m_NeedTicketNum.text = "-";
                Debug.LogError("Format Exception");
            }

            // "{0:N0}" rounds to a whole number with group separators, e.g. 1234567.8 shows as
            // 1,234,568 under comma grouping; a negative pool shows "-".
            m_MaxPrizeCoinNum.text = (_data.m_dPrizePool < 0) ? "-" : string.Format("{0:N0}", _data.m_dPrizePool);

            // m_matchRoomType is used as an index here and into m_RoomNameOutlineColor, so both
            // arrays need an entry for every room type value in use.
            m_RoomBG.spriteName = m_RoomBGSpriteNameAry[(int)_data.m_matchRoomType];

            // Example: 30 seconds left gives 31 and a deadline 31 seconds from now; 0 left gives
            // 1, which turns the countdown off below.
            m_iFPLeftTime = _data.m_iFreePassLeftTime + 1;
            m_FPLeftTimeDt = System.DateTime.Now.AddSeconds(m_iFPLeftTime);
            m_dFreePassFinalDate = _data.m_dFreePassFinalDate;

            // An interval of -1 leaves the tutorial controller's free-pass values unchanged.
            if(_data.m_iGetTicketInterval != -1 && FHPKTutorialCtrl.Instance != null)
            {
                FHPKTutorialCtrl.Instance.iGetFreeTicketInterval = _data.m_iGetTicketInterval;
                FHPKTutorialCtrl.Instance.iFreePassMaxLimit = _data.m_iFreePassMaxLimit;
                FHPKTutorialCtrl.Instance.iGetFreeTicketLeftTime = _data.m_iFreePassLeftTime;
                FHPKTutorialCtrl.Instance.dFinalDate = _data.m_dFreePassFinalDate;
            }
            
            if(m_iFPLeftTime > 1)
            {
                m_bCanCountdown = true;
                m_FPLeftTimeGO.SetActive(true);
            }
            else
            {
                m_FPLeftTimeGO.SetActive(false);
                m_bCanCountdown = false;
            }

            // The tip appears only in room type 0 and only when free passes have run out.
            if (_data.m_bFreePassRunOut == true && (int)_data.m_matchRoomType == 0)
            {
                m_GetFreePassTip.SetActive(true);
            }
            else
            {
                m_GetFreePassTip.SetActive(false);
            }

            if (_data.m_matchRoomType == MatchRoomType.High)
            {
                for (int i = 0; i < m_HighRoomStarAry.Length; i++)
                {
                    m_HighRoomStarAry[i].SetActive(true);
                } 
            }

            // With free passes, Join Now shows when tickets are also held and the free-pass button
            // shows otherwise; without free passes, Join Now shows.
            if (_data.m_iCombineFreePass > 0)
            {
                m_FreePass.SetActive(true);

                if (_data.m_iCombineTicket > 0)
                {
                    m_JoinNowBtnGO.SetActive(true);
                    m_FreePassBtnGO.SetActive(false);
                }
                else
                {
                    m_JoinNowBtnGO.SetActive(false);
                    m_FreePassBtnGO.SetActive(true);
                }
            }
            else
            {
                m_FreePass.SetActive(false);
                m_JoinNowBtnGO.SetActive(true);
                m_FreePassBtnGO.SetActive(false);
            }
            gameObject.SetActive(true);     //正式開放該項目
        }

        public void ClickJoinRoomBtn()
        {
            if (OnClickJoinRoomBtnEvent != null)
            {
                OnClickJoinRoomBtnEvent(m_strRoomID);
            }
        }

        public void ClickPrizeInfoBtn()
        {
            if (OnClickPrizeInfoBtnEvent != null)
            {
                OnClickPrizeInfoBtnEvent(m_strRoomID);
            }
        }

        public void OnClickFreePassLeftTime()
        {
            // A final date of zero or less makes the click do nothing.
            if (m_dFreePassFinalDate <= 0)
            {
                return;
            }

            FHPKTutorialCtrl.Instance.isClickShow = true;
            // The tutorial step is derived from the stored numeric room ID.
            FHPKTutorialCtrl.Instance.GoToStep(m_iRoomID + 10);
        }

        public void OnClickGetFreePassTip()
        {
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.FHPK_FREEPASS_RUNOUT_MESSAGE, null, true);
        }

        private void OnDestroy()
        {
        }
    }
}
