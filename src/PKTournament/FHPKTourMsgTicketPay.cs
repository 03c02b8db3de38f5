/*
 * Shows the ticket payment window for a PK tournament room and sends the player's join request.
 * OnOpenWindowEvent reads into fields, from m_data, the round-one cost and free pass count, the
 * current ticket count, the room ID and type, and a numbered run of extend-round entries. It then
 * lays out the frame, labels and buttons from those fields. The join handlers compare the current
 * count with a round's cost: when the player is short they close the window and ask for the
 * product list, otherwise EnterGame passes the round to FHPKTourLobby. EnterGame also sets
 * m_bIsRequestEnter, which blocks further joins and closing until ResetCanPress or the next open
 * clears it. ShowTicketAnimation later plays the deduction using the cost that EnterGame stored.
 */
using FishCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace PKTournament {
    public class FHPKTourMsgTicketPay : PKTourMsgBase
    {
        public UILabel m_PlayerCureentTicketsNum;
        public UILabel m_StartRoundOneNeedTicketsNum;
        /// <summary>
        /// One entry per extend-round slot; these arrays line up by index with the extend-round
        /// lists filled in OnOpenWindowEvent, so slot j shows entry j of each list.
        /// </summary>
        public UILabel[] m_ExtendRoundNeedTicketsNum;
        public UILabel[] m_ExtendRoundNumber;
        public UISprite m_JoinRoundOneBtnBG;
        public UISprite[] m_JoinExtendRoundBtnBG;
        public UILabel m_JoinRoundOneBtnLabel;
        public UILabel[] m_JoinExtendRoundBtnLabel;
        public UIButton m_JoinRoundOneBtn;
        public UIButton[] m_JoinExtendRoundBtn;
        public UIButton m_RoundOneFreePassBtn;
        public UIButton[] m_ExtendRoundFreePassBtn;
        /// <summary>
        /// Sprite names swapped onto each join button: the enough sprite when the current count is
        /// at least that round's cost, the not-enough sprite when it is below.
        /// </summary>
        public string m_JoinBtnEnoughSprite;
        public string m_JoinBtnNotEnoughSprite;
        public GameObject m_RoundOneNeedTicketObj;
        public UISprite m_RoundOneNeedTicketSprite;
        public UILabel m_RoundOneNeedTicketLabel;
        public GameObject[] m_ExtendRoundNeedTicketObj;
        public GameObject m_RoundOneFreePassObj;
        public GameObject m_FreePassPlusGobj;
        public GameObject[] m_ExtendRoundFreePassObj;
        public GameObject[] m_ExtendRoundSaleObj;
        public UISpriteAnimation[] m_SpriteAniAry;
        /// <summary>
        /// Index 0 belongs to round one and index j + 1 to extend slot j, matching the indexes used
        /// by the two click handlers; ResetButtonCheckEffect hides all of them together.
        /// </summary>
        public GameObject[] m_ShinyFrame;
        public GameObject m_Round6ParticleGO;
        [Header("Window Frame GameObject Ctrl")]
        public GameObject m_ButtonXObj;
        public GameObject m_TickerObj;
        public GameObject m_BG1Obj;
        public GameObject[] m_RoundObjAry;
        /// <summary>
        /// Cached count, set on open and by UpdateTicketNum; the deduction animation changes only
        /// the label text, not this value.
        /// </summary>
        private int m_iPlayerCurrentTickets;
        private int m_iStartRoundOneNeedTickets;
        private int m_iStartRoundOneNeedFreePass;
        /// <summary>
        /// Parallel lists built fresh on each open, one entry per extend slot; a button's ID
        /// indexes all three.
        /// </summary>
        private List<int> m_iExtendRoundNeedTickets;
        private List<int> m_iExtendRoundNum;
        private List<bool> m_bExtendRoundIsSale;
        private string m_strRoomID;
        private const int m_const_iStartRound = 1;
        private BattleType m_BattleType;
        /// <summary>
        /// Cost passed to the last EnterGame call, read later by ShowTicketAnimation.
        /// </summary>
        private int m_iNeedTicket;
        /// <summary>
        /// True from a sent join request until ResetCanPress or the next open; while true, the join
        /// handlers and ClickCloseWindow return without doing anything.
        /// </summary>
        private bool m_bIsRequestEnter;

        public FHPKTourMsgTicketPay()
        {
        }

        /// <summary>
        /// Ignored while a join request is pending, so the window cannot be closed while that
        /// request is outstanding.
        /// </summary>
        public void ClickCloseWindow()
        {
            if (!this.m_bIsRequestEnter)
            {
                base.OnClose();
            }
        }

        /// <summary>
        /// The flag is set before the lobby call, so a second click during the same request is
        /// dropped here. Round one passes its free pass count; extend rounds always pass 0.
        /// </summary>
        private void EnterGame(int _iRound, int _iNeedTicket, int iFreePass = 0)
        {
            if (!this.m_bIsRequestEnter)
            {
                this.m_bIsRequestEnter = true;
                Debug.Log("Enter Game", Debug.PrintLevel.all);
                this.m_iNeedTicket = _iNeedTicket;
                FHPKTourLobby.Instance.JoinGame(this.m_BattleType, this.m_strRoomID, _iRound, _iNeedTicket, iFreePass);
            }
        }

        /// <summary>
        /// Handler for extend-round join buttons; args.ID is the slot index j assigned in
        /// OnOpenWindowEvent. Example: costs [3, 8] with 5 tickets; a click on ID 1 finds 5 &lt; 8,
        /// so the window closes and the buy flow starts, while a click on ID 0 enters round
        /// m_iExtendRoundNum[0] at a cost of 3.
        /// </summary>
        public void ExtendRoundBtnEvent(object sender, EventArgs e)
        {
            UIButtonEventSender.OnTriggerArgs args = (UIButtonEventSender.OnTriggerArgs) e;
            Debug.Log("Enter Extend Round " + args.ID, Debug.PrintLevel.all);
            if (!this.m_bIsRequestEnter)
            {
                this.PlayButtonClickSound();
                // Colliders go off before the branch; on the not-enough path they stay off until
                // the next open or ResetCanPress turns them back on.
                this.SetActiveAllBtn(false);
                if (this.m_iPlayerCurrentTickets < this.m_iExtendRoundNeedTickets[args.ID])
                {
                    base.OnClose();
                    this.OpenBuyTicketWindow();
                }
                else
                {
                    this.EnterGame(this.m_iExtendRoundNum[args.ID], this.m_iExtendRoundNeedTickets[args.ID], 0);
                }
                // Runs after EnterGame, so frame ID + 1 lights only when a request went out; on
                // the buy path the flag is still false and the frame is hidden.
                this.OnClickButtonToCheckEffect(this.m_ShinyFrame[args.ID + 1]);
            }
        }

        /// <summary>
        /// Shows the highlight frame only while a join request is pending, and hides it otherwise.
        /// </summary>
        public void OnClickButtonToCheckEffect(GameObject Obj)
        {
            if (this.m_bIsRequestEnter)
            {
                Obj.SetActive(true);
            }
            else
            {
                Obj.SetActive(false);
            }
        }

        /// <summary>
        /// Runs on each open: it clears the pending flag and rebuilds the cached costs, counts and
        /// lists from m_data before any layout is applied.
        /// </summary>
        public override void OnOpenWindowEvent()
        {
            base.gameObject.SetActive(true);
            if (this.m_Round6ParticleGO != null)
            {
                this.m_Round6ParticleGO.SetActive(true);
            }
            this.m_bIsRequestEnter = false;
            this.m_iStartRoundOneNeedTickets = this.m_data.ToInt("start_round_one_need_tickets");
            this.m_iStartRoundOneNeedFreePass = this.m_data.ToInt("start_round_one_need_freepass");
            this.m_iPlayerCurrentTickets = this.m_data.ToInt("player_current_tickets_count");
            int extendRoundIndex = 0;
            this.m_iExtendRoundNeedTickets = new List<int>();
            this.m_iExtendRoundNum = new List<int>();
            this.m_bExtendRoundIsSale = new List<bool>();
            // Collects extend rounds in the order 0, 1, 2 and so on, stopping at the first index
            // that lacks either the ticket key or the round key; the sale flag is read without a
            // presence check. Example: keys for indices 0 and 1 give two entries, and
            // WindowCtrl(2) then picks the three-column layout.
            while (this.m_data.fields.ContainsKey("extend_round_ticket_" + extendRoundIndex) && this.m_data.fields.ContainsKey("extend_round_" + extendRoundIndex))
            {
                this.m_iExtendRoundNeedTickets.Add(this.m_data.ToInt("extend_round_ticket_" + extendRoundIndex));
                this.m_iExtendRoundNum.Add(this.m_data.ToInt("extend_round_" + extendRoundIndex));
                this.m_bExtendRoundIsSale.Add(this.m_data.ToBoolean("extend_round_sale_" + extendRoundIndex));
                extendRoundIndex++;
            }
            this.m_strRoomID = this.m_data.ToString("room_id");
            string roomType = this.m_data.ToString("room_type");
            // Any room_type other than SLOTS or TABLE maps to FISH.
            if (roomType == "SLOTS")
            {
                this.m_BattleType = BattleType.SLOTS;
            }
            else if (roomType == "TABLE")
            {
                this.m_BattleType = BattleType.TABLE;
            }
            else
            {
                this.m_BattleType = BattleType.FISH;
            }
            // The layout depends only on how many extend rounds were read.
            this.WindowCtrl(this.m_iExtendRoundNum.Count);
            for (int i = 0; i < this.m_SpriteAniAry.Length; i++)
            {
                this.m_SpriteAniAry[i].enabled = true;
            }
            // The current count is formatted with N0 group separators in the current culture;
            // TicketAnimation parses this text back with AllowThousands, so both sides rely on the
            // same culture.
            this.m_PlayerCureentTicketsNum.text = this.m_iPlayerCurrentTickets.ToString("N0");
            this.m_StartRoundOneNeedTicketsNum.text = this.m_iStartRoundOneNeedTickets.ToString();
            for (int j = 0; j < this.m_iExtendRoundNum.Count; j++)
            {
                this.m_ExtendRoundNeedTicketsNum[j].text = this.m_iExtendRoundNeedTickets[j].ToString();
                this.m_ExtendRoundNumber[j].text = this.m_iExtendRoundNum[j].ToString();
                this.m_ExtendRoundSaleObj[j].SetActive(this.m_bExtendRoundIsSale[j]);
                // The ID records the slot so that ExtendRoundBtnEvent can index the parallel
                // lists.
                UIButtonEventSender.AddTo(this.m_JoinExtendRoundBtn[j].gameObject, new EventHandler(this.ExtendRoundBtnEvent)).ID = j;
            }
            // There are three round-one layouts. With a free pass plus a ticket cost, the join
            // button shows with a smaller ticket icon (32 by 16, font 18) and a plus sign. With a
            // free pass and no ticket cost, only the free pass button shows. With no free pass,
            // the join button shows with the larger icon (35 by 18, font 20).
            if (this.m_iStartRoundOneNeedFreePass > 0)
            {
                this.m_RoundOneFreePassObj.SetActive(true);
                if (this.m_iStartRoundOneNeedTickets > 0)
                {
                    this.m_JoinRoundOneBtn.gameObject.SetActive(true);
                    this.m_RoundOneFreePassBtn.gameObject.SetActive(false);
                    this.m_RoundOneNeedTicketObj.SetActive(true);
                    this.m_RoundOneNeedTicketSprite.width = 0x20;
                    this.m_RoundOneNeedTicketSprite.height = 0x10;
                    this.m_RoundOneNeedTicketLabel.fontSize = 0x12;
                    this.m_FreePassPlusGobj.SetActive(true);
                }
                else
                {
                    this.m_JoinRoundOneBtn.gameObject.SetActive(false);
                    this.m_RoundOneFreePassBtn.gameObject.SetActive(true);
                    this.m_RoundOneNeedTicketObj.SetActive(false);
                    this.m_FreePassPlusGobj.SetActive(false);
                }
            }
            else
            {
                this.m_JoinRoundOneBtn.gameObject.SetActive(true);
                this.m_RoundOneFreePassBtn.gameObject.SetActive(false);
                this.m_RoundOneNeedTicketObj.SetActive(true);
                this.m_RoundOneNeedTicketSprite.width = 0x23;
                this.m_RoundOneNeedTicketSprite.height = 0x12;
                this.m_RoundOneNeedTicketLabel.fontSize = 20;
                this.m_FreePassPlusGobj.SetActive(false);
                this.m_RoundOneFreePassObj.SetActive(false);
            }
            // A slot whose cost is zero or less shows its free pass button and object instead of
            // the join button and ticket cost.
            for (int k = 0; k < this.m_iExtendRoundNeedTickets.Count; k++)
            {
                if (this.m_iExtendRoundNeedTickets[k] <= 0)
                {
                    this.m_JoinExtendRoundBtn[k].gameObject.SetActive(false);
                    this.m_ExtendRoundFreePassBtn[k].gameObject.SetActive(true);
                    this.m_ExtendRoundNeedTicketObj[k].SetActive(false);
                    this.m_ExtendRoundFreePassObj[k].SetActive(true);
                }
                else
                {
                    this.m_JoinExtendRoundBtn[k].gameObject.SetActive(true);
                    this.m_ExtendRoundFreePassBtn[k].gameObject.SetActive(false);
                    this.m_ExtendRoundNeedTicketObj[k].SetActive(true);
                    this.m_ExtendRoundFreePassObj[k].SetActive(false);
                }
            }
            // A count equal to the cost counts as enough. Example: 5 tickets against a cost of 5
            // takes the enough sprite, while against 6 it takes the other one; the label outline
            // colour switches along with it.
            if (this.m_iPlayerCurrentTickets < this.m_iStartRoundOneNeedTickets)
            {
                this.m_JoinRoundOneBtnBG.spriteName = this.m_JoinBtnNotEnoughSprite;
                this.m_JoinRoundOneBtn.normalSprite = this.m_JoinBtnNotEnoughSprite;
                this.m_JoinRoundOneBtnLabel.effectColor = new Color(0.165f, 0.5f, 0f, 1f);
            }
            else
            {
                this.m_JoinRoundOneBtnBG.spriteName = this.m_JoinBtnEnoughSprite;
                this.m_JoinRoundOneBtn.normalSprite = this.m_JoinBtnEnoughSprite;
                this.m_JoinRoundOneBtnLabel.effectColor = new Color(0f, 0.165f, 0.5f, 1f);
            }
            for (int m = 0; m < this.m_iExtendRoundNeedTickets.Count; m++)
            {
                if (this.m_iPlayerCurrentTickets < this.m_iExtendRoundNeedTickets[m])
                {
                    this.m_JoinExtendRoundBtnBG[m].spriteName = this.m_JoinBtnNotEnoughSprite;
                    this.m_JoinExtendRoundBtn[m].normalSprite = this.m_JoinBtnNotEnoughSprite;
                    this.m_JoinExtendRoundBtnLabel[m].effectColor = new Color(0.165f, 0.5f, 0f, 1f);
                }
                else
                {
                    this.m_JoinExtendRoundBtnBG[m].spriteName = this.m_JoinBtnEnoughSprite;
                    this.m_JoinExtendRoundBtn[m].normalSprite = this.m_JoinBtnEnoughSprite;
                    this.m_JoinExtendRoundBtnLabel[m].effectColor = new Color(0f, 0.165f, 0.5f, 1f);
                }
            }
            // Turns back on the colliders that a previous click turned off.
            this.SetActiveAllBtn(true);
            // Any tutorial already showing is closed first; only room F10001 starts a tutorial
            // step here.
            FHPKTutorialCtrl.Instance.CloseAllTutorial();
            if (this.m_strRoomID == "F10001")
            {
                base.StartCoroutine(this.ShowTutorialStep());
            }
        }

        /// <summary>
        /// Enters round 1 with the round-one cost and free pass count. With a cost of 0, any
        /// non-negative ticket count passes the check, so a free-pass-only entry does not go to the
        /// buy flow.
        /// </summary>
        public void ClickJoinRoomAndSelectRoundOneBtn()
        {
            if (!this.m_bIsRequestEnter)
            {
                this.PlayButtonClickSound();
                this.SetActiveAllBtn(false);
                if (this.m_iPlayerCurrentTickets < this.m_iStartRoundOneNeedTickets)
                {
                    base.OnClose();
                    this.OpenBuyTicketWindow();
                }
                else
                {
                    this.EnterGame(1, this.m_iStartRoundOneNeedTickets, this.m_iStartRoundOneNeedFreePass);
                }
                // Index 0 is the round-one frame; it lights only if EnterGame set the flag.
                this.OnClickButtonToCheckEffect(this.m_ShinyFrame[0]);
            }
        }

        /// <summary>
        /// This method only hides the particle object and asks PKTourCtrl for the product list.
        /// </summary>
        public void OpenBuyTicketWindow()
        {
            this.PlayButtonClickSound();
            if (this.m_Round6ParticleGO != null)
            {
                this.m_Round6ParticleGO.SetActive(false);
            }
            PKTourCtrl.Instance.GetPkProductList();
        }

        private void PlayButtonClickSound()
        {
            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK, false);
        }

        /// <summary>
        /// Undoes a join attempt by clearing the flag, re-enabling every button collider and hiding
        /// all highlight frames; FHPKTourWindowHandler.ResetTicketCanPress calls it on the open
        /// window.
        /// </summary>
        public void ResetCanPress()
        {
            this.m_bIsRequestEnter = false;
            this.SetActiveAllBtn(true);
            this.ResetButtonCheckEffect();
        }

        private void ResetButtonCheckEffect()
        {
            for (int i = 0; i < this.m_ShinyFrame.Length; i++)
            {
                this.m_ShinyFrame[i].SetActive(false);
            }
        }

        /// <summary>
        /// Toggles only the BoxColliders, so buttons stay visible but stop taking clicks; it covers
        /// every array entry, including slots that the layout hides.
        /// </summary>
        private void SetActiveAllBtn(bool _active)
        {
            this.m_JoinRoundOneBtn.GetComponent<BoxCollider>().enabled = _active;
            for (int i = 0; i < this.m_JoinExtendRoundBtn.Length; i++)
            {
                this.m_JoinExtendRoundBtn[i].GetComponent<BoxCollider>().enabled = _active;
            }
            this.m_RoundOneFreePassBtn.GetComponent<BoxCollider>().enabled = _active;
            for (int j = 0; j < this.m_ExtendRoundFreePassBtn.Length; j++)
            {
                this.m_ExtendRoundFreePassBtn[j].GetComponent<BoxCollider>().enabled = _active;
            }
        }

        /// <summary>
        /// Waits 0.25 seconds after the open before moving the tutorial to step 4.
        /// </summary>
        private IEnumerator ShowTutorialStep()
        {
            yield return new WaitForSeconds(0.25f);
            FHPKTutorialCtrl.Instance.GoToStep(4);
        }

        /// <summary>
        /// Uses the cost from the last EnterGame call; with no join made or a cost of 0, the
        /// coroutine does nothing.
        /// </summary>
        public void ShowTicketAnimation()
        {
            base.StartCoroutine(this.TicketAnimation(this.m_iNeedTicket));
        }

        private IEnumerator TicketAnimation(int _iNeedTicket)
        {
            if (_iNeedTicket > 0)
            {
                // A clone of the count label shows the deduction. It starts 25 units above the
                // count and rises to 45 above over 1.3 seconds, and it fades out from the 1 second
                // mark.
                UILabel effectLabel = UnityEngine.Object.Instantiate<UILabel>(this.m_PlayerCureentTicketsNum);
                effectLabel.transform.parent = this.m_PlayerCureentTicketsNum.transform.parent;
                Vector3 v3from = this.m_PlayerCureentTicketsNum.transform.localPosition;
                effectLabel.transform.localPosition = new Vector3(v3from.x, v3from.y + 25f, v3from.z);
                effectLabel.transform.localScale = this.m_PlayerCureentTicketsNum.transform.localScale;
                effectLabel.color = new Color(0.92f, 0.188f, 255f);
                effectLabel.text = "-" + _iNeedTicket;
                effectLabel.alignment = NGUIText.Alignment.Right;
                TweenPosition twp = TweenPosition.Begin(effectLabel.gameObject, 1.3f, new Vector3(v3from.x, v3from.y + 45f));
                TweenAlpha twa = TweenAlpha.Begin(effectLabel.gameObject, 1f, 0f);
                twa.delay = 1f;
                // The new value comes from the displayed text, not from m_iPlayerCurrentTickets.
                // Example: with comma grouping, a label of 1,200 and a cost of 300 gives 900,
                // shown as 900, while the field keeps 1200 until UpdateTicketNum runs.
                int currentTicket = int.Parse(this.m_PlayerCureentTicketsNum.text, NumberStyles.AllowThousands);
                this.m_PlayerCureentTicketsNum.text = (currentTicket - _iNeedTicket).ToString("N0");
                // The count label grows to 1.5 times its size over 0.3 seconds; after 0.2 seconds
                // a second tween takes it back to 1 over 0.2 seconds.
                TweenScale twc = TweenScale.Begin(this.m_PlayerCureentTicketsNum.gameObject, 0.3f, new Vector3(1.5f, 1.5f));
                yield return new WaitForSeconds(0.2f);
                TweenScale.Begin(this.m_PlayerCureentTicketsNum.gameObject, 0.2f, new Vector3(1f, 1f));
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Sets the label and the cached count together, so the affordability checks in the click
        /// handlers use the new value; button sprites are not recomputed until the next open.
        /// </summary>
        public void UpdateTicketNum(int _ticketNum)
        {
            this.m_PlayerCureentTicketsNum.text = _ticketNum.ToString("N0");
            this.m_iPlayerCurrentTickets = _ticketNum;
        }

        /// <summary>
        /// With two extra rounds the frame is 774 wide and the rounds sit at x -235, 0 and 235.
        /// Otherwise it is 535 wide with two rounds at -120 and 120, and the third is hidden.
        /// The two-round layout shows the third one again.
        /// </summary>
        private void WindowCtrl(int _entranceNum)
        {
            // Only a count of exactly 2 selects the wide layout; 0, 1 or any other count uses the
            // narrow one. The close button and ticker move with it, to x 385 and 240 in the wide
            // layout and to 264 and 120 in the narrow one.
            if (_entranceNum == 2)
            {
                this.m_BG1Obj.GetComponent<UISprite>().width = 0x306;
                this.m_ButtonXObj.transform.localPosition = new Vector3(385f, 180f);
                this.m_TickerObj.transform.localPosition = new Vector3(240f, 145f);
                this.m_RoundObjAry[0].transform.localPosition = new Vector3(-235f, -17.5f);
                this.m_RoundObjAry[1].transform.localPosition = new Vector3(0f, -17.5f);
                this.m_RoundObjAry[2].transform.localPosition = new Vector3(235f, -17.5f);
                this.m_RoundObjAry[2].SetActive(true);
            }
            else
            {
                this.m_BG1Obj.GetComponent<UISprite>().width = 0x217;
                this.m_ButtonXObj.transform.localPosition = new Vector3(264f, 180f);
                this.m_TickerObj.transform.localPosition = new Vector3(120f, 145f);
                this.m_RoundObjAry[0].transform.localPosition = new Vector3(-120f, -17.5f);
                this.m_RoundObjAry[1].transform.localPosition = new Vector3(120f, -17.5f);
                this.m_RoundObjAry[2].SetActive(false);
            }
        }

        private enum Sound
        {
            BUTTON_CLICK = 3
        }
    }
}
