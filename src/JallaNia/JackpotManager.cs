/*
 * Drives the jackpot widget: it listens to the jackpot system for pool values, winner history and
 * wins, tweens the shown pool toward each server value, and switches the widget between enabled
 * and disabled as the player's bet and VIP level change. Pool updates flow through GetJackpot into
 * ScrollingJP and TweenValue, which writes both the enabled and disabled texts. A win by the main
 * player pauses auto-fire, plays a start sound and then spawns the award panel, whose collect
 * event calls ReScrolling; a win by anyone else goes to the notice board and calls ReScrolling at
 * once. On rookie or none lobby levels the widget is hidden and the pool and history events are
 * not hooked. Prompt messages only appear after onInitShowMsg has run once, since ShowMsg
 * redirects to it until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ValriZo;

namespace JallaNia
{
    public class JackpotManager : MonoBehaviour
    {
        #region 屬性

        private const string JP_AWARD_NAME = "JACKPOT";     //JP得獎面板名

        [SerializeField]
        private JackpotListBox m_JackpotBoxPrefabs;
        [SerializeField]
        private GameObject m_ClickUICollider;
        /// <summary>
        /// Set when the award panel is spawned; OnDestroy and OnGetJackpotFinished use it to unhook
        /// the collect event.
        /// </summary>
        private GameObject m_JackpotAward;
        [SerializeField]
        private GameObject m_DisableObj;
        [SerializeField]
        private GameObject m_EnableObj;
        [SerializeField]
        private GameObject m_Openview;
        /// <summary>
        /// Found in Start under the open view; holds every list row after the first one.
        /// </summary>
        private GridLayoutGroup m_Grid;
        /// <summary>
        /// Row that receives the newest history entry; it stays hidden from Start until the first
        /// history reply arrives.
        /// </summary>
        private JackpotListBox m_FirstBox;
        [SerializeField]
        private Text m_EnableTxt, m_DisableTxt;

        /// <summary>
        /// Found by path under "Msg" in Start; they are shown and hidden by scaling, not by
        /// activation.
        /// </summary>
        private GameObject m_WarningMsg, m_NormalMsg;
        private Text m_WarningMsgTxt, m_NormalMsgTxt;

        private ValriZo.JackpotSystem m_JackpotSystem;                                //JPSystem
        private ValriZo.PlayerSystem m_PlayerSystem;                              //玩家Sys

        private Coroutine m_Coroutine;                                                      //Coroutine

        private const float m_MsgDisplayTime = 3.0f;                                        //Warning版面的等待時間

        /// <summary>
        /// Tween ids used to pause or kill the pool scroll, the delayed award call and the list
        /// slide; OnDestroy kills all three.
        /// </summary>
        private const string m_JpTweenKey = "JPTween";                                      //JP漸變Tween Key
        private const string m_JpWaitWinnerAlarmKey = "JPWinnerAlerm";                      //JP中獎之前的警報Key
        private const string m_JpMoveListTweenKey = "JPScrollTween";                        //JP中獎名單移動Tween Key
        /// <summary>
        /// Value currently on screen; it is the getter for the scroll tween, so each scroll starts
        /// from what is displayed.
        /// </summary>
        private double m_JpUICoin = 0;                                                      //JPזY·~Ѽ
        /// <summary>
        /// Target of the current scroll; starts at 80% of the first server value and is reset by
        /// every scroll, win and ReScrolling.
        /// </summary>
        private double m_JpServerCoin = 0;                                                  //JP֦BҺAWѼ
        private double m_JpValue = 0;                                                        //JP_

        /// <summary>
        /// Set by InitJackpotData, which runs once, from either the first pool update or
        /// onInitShowMsg, whichever comes first.
        /// </summary>
        private bool m_IsInit = false;                                                      //JP BơD_l
        /// <summary>
        /// Until this is true, ShowMsg runs onInitShowMsg instead of showing the message it was
        /// given.
        /// </summary>
        private bool m_IsInitMsgShow = false;                                               //୪B^tC_@ΫT

        /// <summary>
        /// Minimum bet for the jackpot; 5000 and VIP 1 are used until the server sends its own
        /// values.
        /// </summary>
        private int m_JPBet = 5000;                                                          //JPڳ~̧CBet
        private int m_JPVipLv = 1;                                                          //JPڳ̧CVip
        /// <summary>
        /// Current on/off state kept by ChangeBet so a bet change that does not cross the gate does
        /// nothing.
        /// </summary>
        private bool m_IsJackpotOn = false;                                                 //JP v}ƪA
        /// <summary>
        /// While false, ChangeBet returns at once and the widget stays in whatever state it is in.
        /// </summary>
        private bool m_PlayerVipIsEnough = false;                                           //aVip~B
        /// <summary>
        /// Once true, DelayCloseMsg no longer replaces the warning text with the JP_WARNING string.
        /// </summary>
        private bool m_IsChangeWarningTxt = false;                                           //T

        /// <summary>
        /// True from ShowWinnerList until HideWinnerList; OnJackpotClick uses it to toggle the
        /// list.
        /// </summary>
        private bool m_IsWinnerListShowing = false;                                         //C欰}zW[
        /// <summary>
        /// True from a win event until ReScrolling; while set, pool updates are stored but not
        /// scrolled.
        /// </summary>
        private bool m_IsJackpotWinnerShowing = false;                                      //JPצrjM{Ӥ
        /// <summary>
        /// True while the list slide tween runs; both show and hide return early during it.
        /// </summary>
        private bool m_IsOpenViewMove = false;                                              //C欰}z
        private double m_WinMoney;                                                          //JP_
        /// <summary>
        /// Seat of the last winner, passed to the award panel.
        /// </summary>
        private int m_Seat = -1;                                                             //JP٦Bockn

        /// <summary>
        /// False until the first history reply; while false, opening the list also requests
        /// history.
        /// </summary>
        private bool m_IsGetJPWinnerListData = false;                                       //JP{Ӿ^b&\
        private bool m_IsNeedOpen = false;                                                  //_DZ}

        /// <summary>
        /// Cooldown in seconds between history requests made by opening the list.
        /// </summary>
        private const float GETWINNERLIST_CDTIME = 3f;                                      //ǦC^b
        /// <summary>
        /// Counts down in Update; a new request is allowed only when it is exactly 0.
        /// </summary>
        private float m_GetWinnerListCDTimer = 0f;                                          //ǦC^bBվ

        #endregion 

        #region 製_

        void Awake()
        {
            // Fetched before the level check so Start and OnDestroy can still use it on rookie
            // levels.
            m_JackpotSystem = GameClient.Instance.getJackpotSystem();

            // 新手房禁止JP
            if ((GameLogic_Lobby.Instance != null) && (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.none ||
                    GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie))
            {
                // Leaving here skips the pool and history subscriptions, so on these levels the
                // text never scrolls and the list never fills; Start still hooks the win event.
                return;
            }
            
            m_JackpotSystem.Event_GetJackpot += GetJackpot;
            m_JackpotSystem.Event_GetJackpotWinners += GetJackpotWinnersList;
        }

        // Use this for initialization
        void Start()
        {
            // Each reference is looked up by path or component only when the inspector left it
            // empty.
            if (m_Openview == null)
            {
                m_Openview = transform.Find("Open").gameObject;
            }

            if (m_Grid == null)
            {
                m_Grid = m_Openview.GetComponentInChildren<GridLayoutGroup>();
            }

            if (m_WarningMsg == null)
            {
                m_WarningMsg = transform.Find("Msg/warning").gameObject;
            }

            if (m_NormalMsg == null)
            {
                m_NormalMsg = transform.Find("Msg/normal").gameObject;
            }

            if (m_WarningMsgTxt == null)
            {
                m_WarningMsgTxt = m_WarningMsg.FindChild("Text").GetComponentInChildren<Text>();
            }

            if (m_NormalMsgTxt == null)
            {
                m_NormalMsgTxt = m_NormalMsg.FindChild("Text").GetComponentInChildren<Text>();
            }


            if (m_FirstBox == null)
            {
                // The true argument includes inactive objects, so the row is found even when
                // hidden.
                m_FirstBox = m_Openview.transform.GetComponentInChildren<JackpotListBox>(true);
            }

            m_PlayerSystem = GameClient.Instance.getPlayerSystem();

            // 新手房禁止JP
            if ((GameLogic_Lobby.Instance != null) && (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.none ||
                    GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie))
            {
                // Rookie levels hide every part of the widget and its colliders, but still hook
                // the win event.
                m_DisableObj.SetActive(false);
                m_DisableTxt.gameObject.SetActive(false);
                m_EnableObj.SetActive(false);
                m_EnableTxt.gameObject.SetActive(false);
                m_Openview.SetActive(false);
                m_NormalMsg.transform.parent.gameObject.SetActive(false);
                m_JackpotSystem.Event_WinJackpot += GetJackpotWinnerNow;
                m_ClickUICollider.SetActive(false);
                transform.Find("BoxCollider").gameObject.SetActive(false);
                return;
            }

            m_FirstBox.gameObject.SetActive(false);
            // Stays false until InitJackpotData sets it.
            PlayerUIManager.Instance.IsInitForJP = false;
            m_JackpotSystem.Event_WinJackpot += GetJackpotWinnerNow;
            m_PlayerSystem.OnUpdateBetAction += ChangeBet;

            PlayerUIManager.Instance.OnVIPLvUPAction += VIPLvUp;
            if (SceneLoading.instance != null)
            {
                // onInitShowMsg unhooks itself, so this runs once, when the scene finishes
                // loading.
                SceneLoading.instance.OnSceneLoadedEvent += onInitShowMsg;
            }

            // 354 is the hidden Y position, the same target HideWinnerList slides to; -30.5 is the
            // shown position.
            m_Openview.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 354f);

            m_IsJackpotWinnerShowing = false;
            m_IsWinnerListShowing = false;
            m_IsGetJPWinnerListData = false;
            m_IsNeedOpen = false;
            m_IsOpenViewMove = false;

            MoveObject.ShowGameObjectWithX(m_ClickUICollider, false, 10000);
        }

        private void OnDestroy()
        {
            if (m_JackpotSystem != null)
            {
                m_JackpotSystem.Event_GetJackpot -= GetJackpot;
                m_JackpotSystem.Event_GetJackpotWinners -= GetJackpotWinnersList;
                m_JackpotSystem.Event_WinJackpot -= GetJackpotWinnerNow;
            }

            if (m_PlayerSystem != null)
            {
                m_PlayerSystem.OnUpdateBetAction -= ChangeBet;
            }

            if (m_JackpotAward != null)
            {
                m_JackpotAward.GetComponentInChildren<JackpotWinner>().Event_CollectJackpot -= OnGetJackpotFinished;
            }

            if (PlayerUIManager.Instance != null)
            {
                PlayerUIManager.Instance.OnVIPLvUPAction -= VIPLvUp;
            }

            DG.Tweening.DOTween.Kill(m_JpTweenKey, false);
            DG.Tweening.DOTween.Kill(m_JpMoveListTweenKey, false);
            DG.Tweening.DOTween.Kill(m_JpWaitWinnerAlarmKey, false);

            MoveObject.ShowGameObjectWithX(m_ClickUICollider, false, 10000);
        }

        /// <summary>
        /// Runs the history cooldown; once it drops below zero it is clamped to exactly 0, for
        /// example 0.01 minus a 0.016 frame gives -0.006 and becomes 0, so ShowWinnerList's
        /// equality check can pass again.
        /// </summary>
        void Update()
        {
            if (m_GetWinnerListCDTimer > 0)
            {
                m_GetWinnerListCDTimer -= Time.deltaTime;
            }

            if (m_GetWinnerListCDTimer < 0)
            {
                m_GetWinnerListCDTimer = 0f;
                // A request that got no reply within the cooldown is treated as no longer pending.
                m_IsNeedOpen = false;
            }
        }

        #endregion

        #region JP 

        /// <summary> JP B_@ </summary>
        void GetJackpot(double _value, int _betGate, int vipLv)
        {
            // Stores the server's pool, bet gate and VIP level before InitJackpotData, so its
            // first run uses real values.
            m_JpValue = _value;
            m_JPBet = _betGate;
            m_JPVipLv = vipLv;

            if (!m_IsInit)
            {
                InitJackpotData();
            }

            // During a win display the value is stored but not scrolled; ReScrolling starts the
            // next scroll.
            if (!m_IsJackpotWinnerShowing)
            {
                ScrollingJP(_value);
            }
        }

        void InitJackpotData()
        {
            // If this runs from onInitShowMsg before any pool update, it compares against the
            // default VIP level of 1.
            m_PlayerVipIsEnough = m_PlayerSystem.getMainPlayer().vip_lv >= m_JPVipLv;

            // The first scroll starts at 80% of the server value: 1,000,000 gives 800,000, and
            // ScrollingJP then climbs from 800,000 to 1,000,000 over 10 seconds.
            m_JpServerCoin = m_JpValue * 0.8f;
            m_IsInit = true;
            // Applies the starting on/off state for the current bet; it does nothing if the VIP
            // level is short.
            ChangeBet(m_PlayerSystem.getMainPlayer().bet_value);
            PlayerUIManager.Instance.IsInitForJP = true;
        }

        /// <summary>
        /// JP Пgߪ̥ܫ̡B~Vip{ O_vΥܤT
        /// 
        /// bJ kѰe
        /// </summary>
        void onInitShowMsg()
        {
            // Unhooks itself so the scene-loaded event triggers it only once, even when ShowMsg
            // calls it first.
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.OnSceneLoadedEvent -= onInitShowMsg;
            }

            if (!m_IsInit)
            {
                InitJackpotData();
            }

            // Set before ShowMsg at the end, so that call shows the message instead of coming back
            // here.
            m_IsInitMsgShow = true;
            m_PlayerVipIsEnough = m_PlayerSystem.getMainPlayer().vip_lv >= m_JPVipLv;

            //vipU-}lN
            string vipStr = m_PlayerVipIsEnough ? "JP_INFO" : "JP_INFO_VIP";
            var localStr = LanguageManager.Instance.GetStaticString(vipStr);
            // ⪩ ^堤
            localStr = localStr.Replace("\\n", "\n").ToString();

            // The placeholder gets the minimum bet when the VIP level is enough, otherwise
            // m_JPVipLv + 1, so a required level of 3 shows 4.
            int countValue = m_PlayerVipIsEnough ? m_JPBet : m_JPVipLv + 1;
            string warningTxt = localStr;
            warningTxt = string.Format(warningTxt, countValue);

            m_WarningMsgTxt.text = warningTxt;

            //@~Ĭ鍱
            m_NormalMsgTxt.text = LanguageManager.Instance.GetStaticString("JP_BETGET").Replace("\\n", "\n").ToString();

            var defaultMsg = m_NormalMsg;
            // The warning is picked when the VIP level is short or the bet is below the gate;
            // otherwise the normal message is picked.
            if ((!m_PlayerVipIsEnough) || (m_PlayerSystem.getMainPlayer().bet_value < m_JPBet))
            {
                defaultMsg = m_WarningMsg;
            }

            ShowMsg(defaultMsg.transform);
        }

        /// <summary> U JP </summary>
        /// <param name="_val">{bJPѦ</param>
        void ScrollingJP(double _val)
        {
            //pU
            if (DOTween.IsTweening(m_JpTweenKey))
            {
                //_lU
                DOTween.Pause(m_JpTweenKey);
            }

            // Pauses any running scroll and snaps the text to the previous target, so a new value
            // never scrolls from a half-finished position; then a 10-second tween runs from there
            // to the new value.
            TweenValue(m_JpServerCoin); //UIѦȨS
            m_JpServerCoin = _val;  //sJPѦ

            //jpزTweeneJPѽY
            DOTween.To(() => m_JpUICoin, TweenValue, _val, 10.0f).SetId(m_JpTweenKey);
        }

        /// <summary> SetWӤJP</summary>
        /// <param name="_Val">JP</param>
        void SetJP(double _Val)
        {
            //Pƥת
            if (DOTween.IsTweening(m_JpTweenKey))
            {
                // Unlike ScrollingJP, this snaps to the old target and stores the new one without
                // starting a tween.
                DOTween.Pause(m_JpTweenKey);
            }

            TweenValue(m_JpServerCoin);

            m_JpServerCoin = _Val;
        }

        /// <summary> TweenĶʤJPѼ </summary>
        /// <param name="_val">U֦ܬ­</param>
        void TweenValue(double _val)
        {
            // Formats with group separators, so 1234567.6 shows "1,234,568"; 0 gives an empty
            // string because every digit is optional.
            string _str = _val.ToString("##,###");  //Ѧr
            m_DisableTxt.text = _str;               //C~UI
            m_EnableTxt.text = _str;                //@~UI
            m_JpUICoin = _val;                      //Oo
        }

        /// <summary> JP記錄 </summary>
        /// <param name="InfoList"></param>
        void GetJackpotWinnersList(JackpotInfo[] InfoList)
        {
            // An empty history leaves the list as it was; more than 10 entries are cut to the
            // first 10.
            int Count = InfoList.Length;

            if (Count == 0)
            {
                return;
            }

            if (Count > 10)
            {
                Count = 10;
            }


            JackpotListBox[] allBox = m_Grid.GetComponentsInChildren<JackpotListBox>(true);
            int allBox_Count = allBox.Length;

            JackpotInfo info = InfoList[0];

            m_FirstBox.gameObject.SetActive(true);
            // The newest entry goes to the first row, and entry i goes to grid row i-1, creating
            // rows from the prefab when the grid has too few.
            m_FirstBox.Set(info);

            for (int i = 1; i < Count; i++)
            {
                info = InfoList[i];
                JackpotListBox _box = null;

                int boxIndex = i - 1;

                if ((boxIndex) >= allBox_Count)
                {
                    _box = Instantiate(m_JackpotBoxPrefabs);
                    _box.transform.SetParent(m_Grid.transform);
                    _box.transform.localPosition = new Vector3(0f, 0f);
                    _box.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    _box = allBox[boxIndex];
                }
                _box.Set(info);
            }

            Vector2 temp = m_Grid.GetComponent<RectTransform>().sizeDelta;
            // The grid height fits the rows after the first; spacing 5 and cell 60 with 10 entries
            // give 65 × 9 = 585.
            temp.y = (m_Grid.spacing.y + m_Grid.cellSize.y) * (Count - 1);
            m_Grid.GetComponent<RectTransform>().sizeDelta = temp;
            m_Grid.SetLayoutVertical();

           

            m_IsGetJPWinnerListData = true;

            // A reply to a request made on opening clears the pending flag and the cooldown.
            if(m_IsNeedOpen)
            {
                m_IsNeedOpen = false;
                m_GetWinnerListCDTimer = 0f;
            }
        }

        /// <summary> miJP </summary>
        void ShowWinnerList()
        {
            // History is fetched only while none has arrived and the cooldown is 0; the list opens
            // anyway and may be empty until the reply.
            if(!m_IsGetJPWinnerListData && m_GetWinnerListCDTimer == 0)
            {
                m_IsNeedOpen = true;
                m_JackpotSystem.getJackpotHistory();
                m_GetWinnerListCDTimer = GETWINNERLIST_CDTIME;
            }

            // A click during a slide is ignored rather than queued.
            if (m_IsOpenViewMove)
            {
                return;                 //C欰}Ƥݨ
            }

            m_IsWinnerListShowing = true;       //}
            m_IsOpenViewMove = true;
            m_Openview.SetActive(true);         //}

            if (DOTween.IsTweening(m_JpMoveListTweenKey))
            {
                DOTween.Pause(m_JpMoveListTweenKey);
            }

            // Slides the list down to the shown position over 0.8 s; the move flag clears when it
            // lands.
            m_Openview.GetComponent<RectTransform>().DOAnchorPosY(-30.5f, 0.8f).SetId(m_JpMoveListTweenKey).SetEase(Ease.InCubic).OnComplete(() =>
            {
                m_IsOpenViewMove = false;
            });

            //for learger click collider
            MoveObject.ShowGameObjectWithX(m_ClickUICollider, true, 10000);
        }

        /// <summary> P}JPTl </summary>
        void HideWinnerList()
        {
            // A hide asked for while the list is sliding is dropped, so the list stays open.
            if (m_IsOpenViewMove)
            {
                return;                 //C欰}ƨPW[
            }

            m_IsWinnerListShowing = false;      //}P
                                                //P|C欰}
                                                //}
            if (DOTween.IsTweening(m_JpMoveListTweenKey))
            {
                DOTween.Pause(m_JpMoveListTweenKey);
            }

            // Also closes any open player info panel before sliding up.
            if (PlayerUIManager.Instance != null)
            {
                PlayerUIManager.Instance.ClosePlayerInfo();
            }

            m_IsOpenViewMove = true;
            // Slides back to 354 and only deactivates the list once the tween ends.
            m_Openview.GetComponent<RectTransform>().DOAnchorPosY(354f, 0.8f).SetId(m_JpMoveListTweenKey).SetEase(Ease.InCubic).OnComplete(() =>
            {
                m_IsOpenViewMove = false;
                m_Openview.SetActive(false);
            });

            //for learger click collider
            MoveObject.ShowGameObjectWithX(m_ClickUICollider, false, 10000);
        }

        /// <summary> I«IUTmJPC欰 </summary>
        public void OnJackpotClick()
        {
            //ɤOClick
            if (!ValriZo.Global.Instance.IsCanClick())
            {
                // A global click gate can swallow the click before any state is checked.
                return;
            }

            //p_v}JP
            if (m_DisableObj.activeSelf)
            {
                // While disabled, a click shows the warning and collapses the normal message
                // instead of opening the list.
                ShowMsg(m_WarningMsg.transform);
                m_NormalMsg.transform.localScale = Vector3.zero;
            }

            //pJPꪩ迵黯C欰}z
            else if (m_IsWinnerListShowing)
            {
                //PW[C欰}
                HideWinnerList();
            }

            //KappJPCoC欰}z
            else//właЖVm
            {
                //}I«IUC欰
                ShowWinnerList();
            }
        }

        /// <summary> If else Fo JPC欰 }WڥIڥIUT </summary>
        public void OnMouseDownToHideList()
        {
            // Only hides; it never opens the list.
            if (m_IsWinnerListShowing)
            {
                HideWinnerList();
            }
        }

        /************************************
         * Lobby 諸
         * JP functions
         *
         * *********************************/

        /// <summary> JP v}ʤ</summary>
        /// <param name="bet">jĮת BetkJ</param>
        public void ChangeBet(int bet)
        {
            //aڤ~@JP|
            if (!m_PlayerVipIsEnough)
            {
                // With too low a VIP level, bet changes never switch the widget on or off.
                return;
            }

            //p}^亦CӨS}KζiRГ即 Ay壼^亦礬b}
            bool isMatchBet = bet >= m_JPBet;
            // Returns when the state already matches, for example gate 5000, jackpot on, bet 6000.
            if ((isMatchBet && m_IsJackpotOn) || (!isMatchBet && !m_IsJackpotOn))
            {
                return;         //MUiAYv}CӪAIRBz
            }

            //}Coroutineب
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }

            //"Bet, >= JPڵer亦}
            if (isMatchBet)
            {
                // The "on" sound plays only when the disabled look was actually showing.
                if (AudioManager.Instance != null && m_DisableObj.activeSelf == true)
                {
                    AudioManager.Instance.PlayOneShot("Jackpot_on", 1.0f);
                }
               // Shows the normal message and collapses the warning so the two never overlap.
               ShowMsg(m_NormalMsg.transform);
                m_WarningMsg.transform.localScale = Vector3.zero;

                //win}
                m_DisableObj.SetActive(false);
                m_DisableTxt.gameObject.SetActive(false);
                m_EnableTxt.gameObject.SetActive(true);

                m_IsJackpotOn = true;
            }
            else//"Bet, < JPڵC亦
            {
                // The "off" sound plays only when the widget was visibly enabled.
                if (AudioManager.Instance != null && m_DisableObj.activeSelf == false)
                {
                    AudioManager.Instance.PlayOneShot("Jackpot_off", 1.0f);
                }
                ShowMsg(m_WarningMsg.transform);
                m_NormalMsg.transform.localScale = Vector3.zero;


                //win}P
                m_DisableObj.SetActive(true);
                m_DisableTxt.gameObject.SetActive(true);
                m_EnableTxt.gameObject.SetActive(false);

                // Dropping below the gate also slides the winner list away.
                HideWinnerList();

                m_IsJackpotOn = false;
            }
        }

        /// <summary> nVipɪJPT </summary>
        /// <param name="VipLv">sVipLv</param>
        public void VIPLvUp(int VipLv)
        {
            //aX~@JP|A^
            if (m_PlayerVipIsEnough)
            {
                // Once the VIP level is enough this handler does nothing, so later level-ups skip
                // the message.
                return;
            }

            //}}_qJPVipҨD
            m_PlayerVipIsEnough = VipLv >= m_JPVipLv;
            
            //Vipz
            if (m_PlayerVipIsEnough)
            {
                //-}
                string vipStr = "JP_INFO";

                // The warning text is rebuilt with the bet gate now that VIP is no longer the
                // limit.
                var localStr = LanguageManager.Instance.GetStaticString(vipStr);
                // ⪩ ^堤
                localStr = localStr.Replace("\\n", "\n").ToString();

                string warningTxt = localStr;

                warningTxt = warningTxt = string.Format(warningTxt, m_JPBet);
                m_WarningMsgTxt.text = warningTxt;

            }

            //CHack

            var defaultMsg = m_NormalMsg;
            // Same choice as onInitShowMsg: warning if VIP is short or the bet is below the gate.
            if ((!m_PlayerVipIsEnough) || (m_PlayerSystem.getMainPlayer().bet_value < m_JPBet))
            {
                defaultMsg = m_WarningMsg;
            }

            ShowMsg(defaultMsg.transform);

            // Reapplies the bet check, which can now switch the jackpot on because the VIP gate
            // passed.
            ChangeBet(m_PlayerSystem.getMainPlayer().bet_value);
        }

        /// <summary>
        /// Tܤ
        /// 
        /// bL> ToasešѰe
        /// </summary>
        /// <param name="Msg">anVipϥ>normal Hack>warning</param>
        private void ShowMsg(Transform Msg)
        {
            //C_J UI |ܡAn波
            if (!m_IsInitMsgShow)
            {
                // Before the first message the given Msg is dropped; onInitShowMsg picks and shows
                // the right one itself.
                onInitShowMsg();
                return;
            }

            // Scales the message up over 0.5 s, then a coroutine waits 3 s and scales it back to
            // 0; each call starts its own coroutine.
            Msg.DOScale(1f, 0.5f).OnComplete(() =>
            {
                //h0f
                StartCoroutine(DelayCloseMsg(Msg, 3.0f));

            }).SetEase(Ease.OutQuint);
        }

        /// <summary> 還原訊息縮放 </summary>
        /// <param name="Msg"></param>
        private void CloseMsg(Transform Msg)
        {
            Msg.localScale = Vector3.one;
        }

        /// <summary>  h </summary>
        /// <param name="msg">emn</param>
        /// <param name="time">鬲@@@d</param>
        /// <returns>yield朵</returns>
        IEnumerator DelayCloseMsg(Transform msg, float time)
        {
            yield return new WaitForSeconds(time);

            msg.DOScale(0f, 0.5f).SetEase(Ease.OutQuint);

            // The first close after the VIP level is enough switches the warning text to the plain
            // JP_WARNING string, with no number filled in.
            if (m_PlayerVipIsEnough && !m_IsChangeWarningTxt)
            {
                //T@C_Ϋ令
                m_IsChangeWarningTxt = true;
                //-}
                string lanKey = "JP_WARNING";
                var localStr = LanguageManager.Instance.GetStaticString(lanKey);
                // ⪩ ^堤
                localStr = localStr.Replace("\\n", "\n").ToString();

                string warningTxt = localStr;
                m_WarningMsgTxt.text = warningTxt;
            }
        }

        #endregion

        #region JP 

        //JPd
        void GetJackpotWinnerNow(int Seat, double Win, double Jp, JackpotInfo UserInfo)
        {
            // Blocks pool scrolling until ReScrolling clears the flag.
            m_IsJackpotWinnerShowing = true;
            m_Seat = Seat;
            m_WinMoney = Win;
            // SetJP snaps the text to the old target; the next line replaces the target with the
            // pool value sent with the win.
            SetJP(Win);

            m_JpServerCoin = Jp;

            // Refreshes the winner list so it includes this win.
            GameClient.Instance.getJackpotSystem().getJackpotHistory();

            // The winner is the main player only when the user id string matches the player id as
            // text.
            if (UserInfo.UserID == m_PlayerSystem.getMainPlayer().id.ToString())
            {
                StartShowJackpotWinner(Win);
            }
            else
            {
                // Other players' wins go to the notice board and resume scrolling at once.
                PlayerUIManager.Instance.SetNoticeBoardData(UserInfo);
                ReScrolling();
            }
        }

        /// <summary> Start Show Jackpot Winner </summary>
        /// <param name="Win"> </param>
        void StartShowJackpotWinner(double Win)
        {
            //JPCAnJPBAA岴

            HideWinnerList();

            // Mutes sounds, stops the game's BGM, plays the start sound and pauses auto-fire
            // before the panel appears.
            AudioManager.Instance.SetTempSoundMute(true);
            AudioManager.Instance.StopBGM(GameClient.Instance.getGameSystem().GameInfo().BGM);
            AudioManager.Instance.PlaySound("Jackpot_start", false, 1.0f);

            WeaponManager wm = WeaponManager.Instance;
            wm.m_bPauseAutoShoot = true;

            // The panel waits for the start sound plus 0.3 s.
            float JP_StartDelayTime = AudioManager.Instance.GetSoundLength("Jackpot_start") + 0.3f;

            // The delayed call ignores time scale and carries an id so OnDestroy can kill it.
            DOVirtual.DelayedCall(JP_StartDelayTime, () =>
            {
                //Load面板
                LoadJackpotAwardBoard(Win);

            }, true).SetId(m_JpWaitWinnerAlarmKey);
        }

        void LoadJackpotAwardBoard(double Win)
        {
            // Spawns the award panel under the global popup root.
            SourceManager.Instance.SpawnEffect(JP_AWARD_NAME, new Vector3(0f, 0f), transform.rotation, (obj) =>
            {
                m_JackpotAward = obj;
                m_JackpotAward.transform.SetSiblingIndex(0);
                m_JackpotAward.transform.localPosition = Vector3.zero;
                // Index 0 is set first, but moving to last sibling leaves the panel drawn above
                // its siblings.
                m_JackpotAward.transform.SetAsLastSibling();
                m_JackpotAward.SetActive(true);
                m_JackpotAward.GetComponentInChildren<JackpotWinner>().Set(Win, m_Seat);

                // Collecting the award calls OnGetJackpotFinished, which unhooks this again.
                m_JackpotAward.GetComponentInChildren<JackpotWinner>().Event_CollectJackpot += OnGetJackpotFinished;

            }, PopWindow_Global.Instance.transform);
        }

        void OnGetJackpotFinished()
        {
            if (m_JackpotAward != null)
            {
                // Unhooked so a later panel from the same spawn does not call this twice.
                m_JackpotAward.GetComponentInChildren<JackpotWinner>().Event_CollectJackpot -= OnGetJackpotFinished;
            }

            ReScrolling();

            // Auto-fire paused in StartShowJackpotWinner resumes only here.
            WeaponManager.Instance.m_bPauseAutoShoot = false;
        }

        void ReScrolling()
        {
            // Scrolls from 80% of the current target up to it, for example 5,000,000 snaps to
            // 4,000,000 and climbs back over 10 s, then lets pool updates scroll again.
            var winCount = m_JpServerCoin;
            m_JpServerCoin = (winCount) * 0.8f;
            ScrollingJP(winCount);
            m_IsJackpotWinnerShowing = false;
        }

        #endregion
    }
}
