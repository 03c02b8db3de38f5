/*
 * Ticket payment window for a tournament room. On open it reads the room, the player's ticket
 * count, the round-one ticket and free-pass costs, and a variable run of extended-round entries
 * from the window data. It then lays out two or three round panels and marks each join button as
 * affordable or not. A join tap plays the click sound and disables every button collider. If
 * tickets are short, it closes the window and requests the ticket product list; otherwise it calls
 * PKTourLobby.JoinGame once. m_bIsRequestEnter blocks further taps until ResetCanPress or the next
 * open.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament {
    public class PKTourMsgTicketPay : PKTourMsgBase {
        private enum Sound {
            BUTTON_CLICK = 3,
        }

        #region - Varaible -
        #region - Public -
        public UILabel m_PlayerCureentTicketsNum = null;
        public UILabel m_StartRoundOneNeedTicketsNum = null;
        /// <summary>
        /// Indexed by extended-round position, like the other per-round arrays here. Each must hold
        /// at least as many entries as there are extended rounds in the window data.
        /// </summary>
        public UILabel[] m_ExtendRoundNeedTicketsNum = null;         //陣列，依關卡設定需求
        public UILabel[] m_ExtendRoundNumber = null;                 //陣列，依關卡設定數量

        public UISprite m_JoinRoundOneBtnBG;
        public UISprite[] m_JoinExtendRoundBtnBG;
        public UILabel m_JoinRoundOneBtnLabel = null;
        public UILabel[] m_JoinExtendRoundBtnLabel = null;

        public UIButton m_JoinRoundOneBtn = null;
        public UIButton[] m_JoinExtendRoundBtn = null;

        public UIButton m_RoundOneFreePassBtn = null;
        public UIButton[] m_ExtendRoundFreePassBtn = null;   //陣列，依關卡設定

        /// <summary>
        /// Sprite names swapped onto a join button's background and normal state, depending on
        /// whether the player's tickets cover that entry's cost.
        /// </summary>
        public string m_JoinBtnEnoughSprite;
        public string m_JoinBtnNotEnoughSprite;

        public GameObject m_RoundOneNeedTicketObj = null;
        public UISprite m_RoundOneNeedTicketSprite = null;
        public UILabel m_RoundOneNeedTicketLabel = null;

        public GameObject[] m_ExtendRoundNeedTicketObj;     //陣列，依關卡設定
        public GameObject m_RoundOneFreePassObj = null;
        public GameObject m_FreePassPlusGobj = null;

        public GameObject[] m_ExtendRoundFreePassObj = null;     //陣列，依關卡設定
        public GameObject[] m_ExtendRoundSaleObj = null;     //陣列，依關卡設定

        public UISpriteAnimation[] m_SpriteAniAry = null;
        /// <summary>
        /// Highlight frames: index 0 belongs to the round-one button, and index i + 1 to extended
        /// round i.
        /// </summary>
        public GameObject[] m_ShinyFrame = null;
        public GameObject m_Round6ParticleGO = null;

        [Header ( "Window Frame GameObject Ctrl" )]
        public GameObject m_ButtonXObj = null;
        public GameObject m_TickerObj = null;
        public GameObject m_BG1Obj = null;
        /// <summary>
        /// WindowCtrl positions entries 0 to 2 and toggles entry 2, so this needs at least three
        /// objects.
        /// </summary>
        public GameObject[] m_RoundObjAry = null;
        #endregion

        #region - Private -
        private int m_iPlayerCurrentTickets = 0;
        private int m_iStartRoundOneNeedTickets = 0;	//進關1需求
        private int m_iStartRoundOneNeedFreePass = 0;	//進關1需求
        private List<int> m_iExtendRoundNeedTickets;		//延長關需求陣列
        private List<int> m_iExtendRoundNum;             	//延長關數量陣列
        /// <summary>
        /// Filled in step with the two lists above, one entry per extended round.
        /// </summary>
        private List<bool> m_bExtendRoundIsSale = null;

        private string m_strRoomID;          //進哪個房
        private const int m_const_iStartRound = 1;
        #endregion

        private BattleType m_BattleType;

        /// <summary>
        /// Cost passed to the last EnterGame call; ShowTicketAnimation plays it back as the
        /// deduction.
        /// </summary>
        private int m_iNeedTicket = 0;
        /// <summary>
        /// Set once EnterGame sends a join request. While true, join and close taps are ignored. It
        /// is cleared on each open and by ResetCanPress.
        /// </summary>
        private bool m_bIsRequestEnter = false;
        #endregion

        #region - Public Func -
        public override void OnOpenWindowEvent() {
            // 強制設為 Active（Bug修正）
            this.gameObject.SetActive(true);
            if (m_Round6ParticleGO != null) {
                m_Round6ParticleGO.SetActive(true);
            }

            m_bIsRequestEnter = false;

            m_iStartRoundOneNeedTickets = m_data.ToInt ( "start_round_one_need_tickets" );
            m_iStartRoundOneNeedFreePass = m_data.ToInt("start_round_one_need_freepass");
            m_iPlayerCurrentTickets = m_data.ToInt ( "player_current_tickets_count" );

            int index = 0;
            m_iExtendRoundNeedTickets = new List<int> ();
            m_iExtendRoundNum = new List<int> ();
            m_bExtendRoundIsSale = new List<bool>();
            // Reads extended rounds from index 0 upward and stops at the first index missing
            // either the ticket key or the round key. Data with keys 0 and 1 but not 2 yields two
            // extended rounds, and the sale flag is read for every index kept.
            while ( m_data.fields.ContainsKey ( "extend_round_ticket_" + index ) && m_data.fields.ContainsKey ( "extend_round_" + index ) ) {
                m_iExtendRoundNeedTickets.Add ( m_data.ToInt ( "extend_round_ticket_" + index ) );
                m_iExtendRoundNum.Add ( m_data.ToInt ( "extend_round_" + index ) );
                m_bExtendRoundIsSale.Add(m_data.ToBoolean("extend_round_sale_" + index));

                index++;
            }

            m_strRoomID = m_data.ToString ( "room_id" );
            string BattleTypeStr = m_data.ToString("room_type");
            // Only the exact string "SLOTS" selects the slots type; any other value falls back to
            // TABLE.
            if(BattleTypeStr == "SLOTS") {
                m_BattleType = BattleType.SLOTS;
            } else {
                m_BattleType = BattleType.TABLE;
            }

            // Layout follows the extended-round count: exactly 2 gives the wide three-panel frame,
            // and any other count the narrow two-panel one.
            WindowCtrl (m_iExtendRoundNum.Count);

            for (int i = 0; i < m_SpriteAniAry.Length; i++) {
                m_SpriteAniAry [ i ].enabled = true;
            }

            m_PlayerCureentTicketsNum.text = m_iPlayerCurrentTickets.ToString("N0");
            m_StartRoundOneNeedTicketsNum.text = m_iStartRoundOneNeedTickets.ToString ();
            for ( int i = 0 ; i < m_iExtendRoundNum.Count ; i++ ) {
                m_ExtendRoundNeedTicketsNum [ i ].text = m_iExtendRoundNeedTickets [ i ].ToString ();
                m_ExtendRoundNumber [ i ].text = m_iExtendRoundNum [ i ].ToString ();
                m_ExtendRoundSaleObj[i].SetActive ( m_bExtendRoundIsSale [ i ] );

                // The button index is stored as the event ID, which ExtendRoundBtnEvent uses to
                // pick the cost, round number and highlight frame.
                UIButtonEventSender.AddTo ( m_JoinExtendRoundBtn [ i ].gameObject , ExtendRoundBtnEvent ).ID = i;
            }

            // Round one has three looks. Free pass plus tickets shows the ticket cost with a
            // smaller icon and font and a plus sign. Free pass with no ticket cost swaps in the
            // free-pass button instead. No free pass shows only the ticket cost at the larger
            // size.
            if(m_iStartRoundOneNeedFreePass > 0) {
                m_RoundOneFreePassObj.SetActive(true);

                if(m_iStartRoundOneNeedTickets > 0) {
                    m_JoinRoundOneBtn.gameObject.SetActive(true);
                    m_RoundOneFreePassBtn.gameObject.SetActive(false);

                    m_RoundOneNeedTicketObj.SetActive(true);
                    m_RoundOneNeedTicketSprite.width = 32;
                    m_RoundOneNeedTicketSprite.height = 16;
                    m_RoundOneNeedTicketLabel.fontSize = 18;

                    m_FreePassPlusGobj.SetActive(true);
                } else {
                    m_JoinRoundOneBtn.gameObject.SetActive(false);
                    m_RoundOneFreePassBtn.gameObject.SetActive(true);

                    m_RoundOneNeedTicketObj.SetActive(false);
                    m_FreePassPlusGobj.SetActive(false);
                }
            }
            else {
                m_JoinRoundOneBtn.gameObject.SetActive(true);
                m_RoundOneFreePassBtn.gameObject.SetActive(false);

                m_RoundOneNeedTicketObj.SetActive(true);
                m_RoundOneNeedTicketSprite.width = 35;
                m_RoundOneNeedTicketSprite.height = 18;
                m_RoundOneNeedTicketLabel.fontSize = 20;

                m_FreePassPlusGobj.SetActive(false);

                m_RoundOneFreePassObj.SetActive(false);
            }

            for (int i = 0; i < m_iExtendRoundNeedTickets.Count; i++) {
                // An extended round costing zero or fewer tickets shows the free-pass button and
                // panel instead of the ticket join button.
                if(m_iExtendRoundNeedTickets[i] <= 0) {
                    m_JoinExtendRoundBtn[i].gameObject.SetActive(false);
                    m_ExtendRoundFreePassBtn[i].gameObject.SetActive(true);

                    m_ExtendRoundNeedTicketObj[i].SetActive(false);
                    m_ExtendRoundFreePassObj[i].SetActive(true);
                }else {
                    m_JoinExtendRoundBtn[i].gameObject.SetActive(true);
                    m_ExtendRoundFreePassBtn[i].gameObject.SetActive(false);

                    m_ExtendRoundNeedTicketObj[i].SetActive(true);
                    m_ExtendRoundFreePassObj[i].SetActive(false);
                }
            }

            // A player with exactly the required count gets the enough sprite. Only a strictly
            // smaller count switches to the not-enough sprite and its outline color.
            if ( m_iPlayerCurrentTickets < m_iStartRoundOneNeedTickets ) {
                m_JoinRoundOneBtnBG.spriteName = m_JoinBtnNotEnoughSprite;
                m_JoinRoundOneBtn.normalSprite = m_JoinBtnNotEnoughSprite;
                m_JoinRoundOneBtnLabel.effectColor = new Color ( 0.165f , 0.500f , 0.000f , 1.000f );
            }
            else {
                m_JoinRoundOneBtnBG.spriteName = m_JoinBtnEnoughSprite;
                m_JoinRoundOneBtn.normalSprite = m_JoinBtnEnoughSprite;
                m_JoinRoundOneBtnLabel.effectColor = new Color ( 0.000f , 0.165f , 0.500f , 1.000f );
            }

            for ( int i = 0 ; i < m_iExtendRoundNeedTickets.Count ; i++ ) {
                if ( m_iPlayerCurrentTickets < m_iExtendRoundNeedTickets [ i ] ) {
                    m_JoinExtendRoundBtnBG[i].spriteName = m_JoinBtnNotEnoughSprite;
                    m_JoinExtendRoundBtn [ i ].normalSprite = m_JoinBtnNotEnoughSprite;
                    m_JoinExtendRoundBtnLabel [ i ].effectColor = new Color ( 0.165f , 0.500f , 0.000f , 1.000f );
                }
                else {
                    m_JoinExtendRoundBtnBG[i].spriteName = m_JoinBtnEnoughSprite;
                    m_JoinExtendRoundBtn [ i ].normalSprite = m_JoinBtnEnoughSprite;
                    m_JoinExtendRoundBtnLabel [ i ].effectColor = new Color ( 0.000f , 0.165f , 0.500f , 1.000f );
                }
            }
            // Colliders can still be off from a tap in an earlier showing, so every button is
            // re-enabled here.
            SetActiveAllBtn(true);

            // Any open tutorial is closed first. For room S10001, the tutorial jumps to step 4
            // after a 0.25 second delay.
            PKTutorialCtrl.Instance.CloseAllTutorial();
            if (this.m_strRoomID == "S10001") {
                StartCoroutine(ShowTutorialStep());
            }
        }

        private IEnumerator ShowTutorialStep() {
            yield return new WaitForSeconds(0.25f);
            PKTutorialCtrl.Instance.GoToStep(4);
        }

        public void ClickJoinRoomAndSelectRoundOneBtn ( ) {
            // Taps while a join request is pending do nothing, not even the click sound.
            if ( m_bIsRequestEnter )
                return;
            
            PlayButtonClickSound();
            SetActiveAllBtn(false);
            // Short on tickets: the window closes and the ticket purchase flow starts instead of a
            // join.
            if ( m_iPlayerCurrentTickets < m_iStartRoundOneNeedTickets ) {

                OnClose ();
                OpenBuyTicketWindow ();

            }
            else {
                EnterGame ( m_const_iStartRound , m_iStartRoundOneNeedTickets , m_iStartRoundOneNeedFreePass );
            }
            // Runs after EnterGame, so the frame lights only when a request was actually sent. On
            // the short-of-tickets path the flag is still false, so the frame is hidden.
            OnClickButtonToCheckEffect(m_ShinyFrame[0]);
        }

        public void ExtendRoundBtnEvent ( object sender , EventArgs e ) {
            UIButtonEventSender.OnTriggerArgs args = e as UIButtonEventSender.OnTriggerArgs;
            Debug.Log ( "Enter Extend Round " + args.ID );

            if ( m_bIsRequestEnter )
                return;
            PlayButtonClickSound();
            SetActiveAllBtn(false);
            if ( m_iPlayerCurrentTickets < m_iExtendRoundNeedTickets[args.ID] ) {

                OnClose ();
                OpenBuyTicketWindow ();

            } else {

                // Extended rounds join at the round number from the data and pass no free-pass
                // cost.
                EnterGame ( m_iExtendRoundNum [ args.ID ] , m_iExtendRoundNeedTickets [ args.ID ] );
            }
            OnClickButtonToCheckEffect(m_ShinyFrame[args.ID + 1]);
        }

        /// <summary>
        /// Toggles hit colliders on every join and free-pass button in the inspector arrays,
        /// whether or not that round is in use. A disabled button ignores taps but stays visible.
        /// </summary>
        void SetActiveAllBtn(bool _active) {
            m_JoinRoundOneBtn.GetComponent<BoxCollider>().enabled = _active;
            for (int i = 0; i < m_JoinExtendRoundBtn.Length; i++) {
                m_JoinExtendRoundBtn[i].GetComponent<BoxCollider>().enabled = _active;
            }

            m_RoundOneFreePassBtn.GetComponent<BoxCollider>().enabled = _active;
            for (int i = 0; i < m_ExtendRoundFreePassBtn.Length; i++) {
                m_ExtendRoundFreePassBtn[i].GetComponent<BoxCollider>().enabled = _active;
            }
        }

        void PlayButtonClickSound() {
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK);
        }

        /// <summary>
        /// Runs only for a positive cost. A clone of the ticket label showing "-cost" starts 25
        /// units above it and rises to +45 over 1.3 seconds. It fades out between the first and
        /// second second. Meanwhile the real label is reduced and scaled up toward 1.5, then back
        /// to 1 after 0.2 seconds.
        /// </summary>
        IEnumerator TicketAnimation(int _iNeedTicket) {
            if(_iNeedTicket > 0)
            {
                UILabel effectLabel = Instantiate(m_PlayerCureentTicketsNum);
                effectLabel.transform.parent = m_PlayerCureentTicketsNum.transform.parent;
                Vector3 v3from = m_PlayerCureentTicketsNum.transform.localPosition;
                effectLabel.transform.localPosition = new Vector3(v3from.x, v3from.y + 25, v3from.z);
                effectLabel.transform.localScale = m_PlayerCureentTicketsNum.transform.localScale;
                effectLabel.color = new Color(0.92f, 0.188f, 255f);
                effectLabel.text = "-" + _iNeedTicket.ToString();
                effectLabel.alignment = NGUIText.Alignment.Right;

                TweenPosition twp = TweenPosition.Begin(effectLabel.gameObject, 1.3f, new Vector3(v3from.x, v3from.y + 45));
                TweenAlpha twa = TweenAlpha.Begin(effectLabel.gameObject, 1.0f, 0.0f);
                twa.delay = 1.0f;

                // Parses the displayed text with thousand separators, matching the N0 format used
                // elsewhere, so "1,250" with a cost of 50 becomes "1,200". Only the label changes;
                // m_iPlayerCurrentTickets stays as it is until UpdateTicketNum.
                int currentTicket = int.Parse(m_PlayerCureentTicketsNum.text, System.Globalization.NumberStyles.AllowThousands);
                m_PlayerCureentTicketsNum.text = (currentTicket - _iNeedTicket).ToString("N0");

                TweenScale twc = TweenScale.Begin(m_PlayerCureentTicketsNum.gameObject, 0.3f, new Vector3(1.5f, 1.5f));

                yield return new WaitForSeconds(0.2f);
                TweenScale.Begin(m_PlayerCureentTicketsNum.gameObject, 0.2f, new Vector3(1.0f, 1.0f));

                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// The flag check means at most one join request is sent until the flag is cleared. The
        /// cost is kept in m_iNeedTicket for a later ShowTicketAnimation.
        /// </summary>
        private void EnterGame ( int _iRound , int _iNeedTicket ,int iFreePass = 0) {
            if ( m_bIsRequestEnter == true )
                return;

            m_bIsRequestEnter = true;
            Debug.Log ( "Enter Game" );
            m_iNeedTicket = _iNeedTicket;

            PKTourLobby.Instance.JoinGame(m_BattleType, m_strRoomID, _iRound, _iNeedTicket, iFreePass);
        }

        /// <summary>
        /// Fixed local positions for the close button, ticket counter and round panels. The 2 case
        /// also re-activates panel 2, which the other case hides.
        /// </summary>
        void WindowCtrl(int _entranceNum) {    //1 or 2
            if(_entranceNum == 2) {
                m_BG1Obj.GetComponent<UISprite>().width = 774;

                m_ButtonXObj.transform.localPosition = new Vector3(385, 180);
                m_TickerObj.transform.localPosition = new Vector3(240, 145);
                m_RoundObjAry[0].transform.localPosition = new Vector3(-235, -17.5f);
                m_RoundObjAry[1].transform.localPosition = new Vector3(0, -17.5f);
                m_RoundObjAry[2].transform.localPosition = new Vector3(235, -17.5f);
                m_RoundObjAry[2].SetActive(true);
            } else {
                m_BG1Obj.GetComponent<UISprite>().width = 535;

                m_ButtonXObj.transform.localPosition = new Vector3(264, 180);
                m_TickerObj.transform.localPosition = new Vector3(120, 145);
                m_RoundObjAry[0].transform.localPosition = new Vector3(-120, -17.5f);
                m_RoundObjAry[1].transform.localPosition = new Vector3(120, -17.5f);
                m_RoundObjAry[2].SetActive(false);
            }
        }

        /// <summary>
        /// Hides the round-six particle effect, if assigned, before asking PKTourCtrl for the
        /// product list.
        /// </summary>
        public void OpenBuyTicketWindow () {
            PlayButtonClickSound();
            if (m_Round6ParticleGO != null) {
                m_Round6ParticleGO.SetActive(false);
            }
            PKTourCtrl.Instance.GetPkProductList();
        }

        /// <summary>
        /// Keeps the label and the stored count in step, so later affordability checks use the new
        /// value.
        /// </summary>
        public void UpdateTicketNum ( int _ticketNum ) {
            m_PlayerCureentTicketsNum.text = _ticketNum.ToString("N0");
            m_iPlayerCurrentTickets = _ticketNum;
        }

        public void ShowTicketAnimation() {
            StartCoroutine(TicketAnimation(m_iNeedTicket));
        }

        /// <summary>
        /// Undoes the lock from a join attempt: clears the pending flag, re-enables all colliders
        /// and hides every highlight frame.
        /// </summary>
        public void ResetCanPress ( ) {
            m_bIsRequestEnter = false;
            SetActiveAllBtn(true);
            ResetButtonCheckEffect();
        }

        public void ClickCloseWindow ( ) {
            if ( m_bIsRequestEnter )
                return;
            
            OnClose ();
        }
        #endregion

        #region - Private Func -
        /// <summary>
        /// Shows the frame only while a join request is pending; otherwise hides it.
        /// </summary>
        public void OnClickButtonToCheckEffect( GameObject Obj) {
            if (m_bIsRequestEnter) {
                Obj.SetActive( true);
            } else {
                Obj.SetActive( false);
            }
        }

        private void ResetButtonCheckEffect() {
            for (int i = 0; i < m_ShinyFrame.Length; i++) {
                m_ShinyFrame[i].SetActive(false);
            }
        }
        #endregion
    }
}
