/*
 * Shows the result of a lost PK round and offers retry, retry-down, prize collection or a return
 * to the lobby. SetData parses the server JSON into fields, lays out the buttons through
 * BtnShowCtrl, fills the labels and starts CountDownTimer. That coroutine enables retry, counts
 * the remaining seconds down once a second and greys the retry buttons out at zero. A retry click
 * compares the player's tickets with the cost and either opens the ticket shop or sends the
 * request, then locks every button until ResetCanPress. m_bCanShowBtnEffect lets only the first
 * click effect show until it is reset.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

namespace PKTournament
{
    public class PKTourWindowLose : PKTourResultWindow
    {

        public UILabel m_MyScoreUI;
        public UILabel m_MyNameUI;
        public UserFBPic m_MyFBPic;

        public UILabel m_OppoScoreUI;
        public UILabel m_OppoNameUI;
        public UserFBPic m_OppoFBPic;

        public UILabel m_RoundUI;
        public UILabel m_AccuPrizeUI;

        public UILabel m_RetryTicketUI;
        public UILabel m_RetryDownTicketUI;
        public UILabel m_RetryLeftTimeUI;
        public GameObject m_WinnerTextLabel;

        public UIButton m_RetryBtn;
        public UILabel[] m_RetryBtnTextLabel;
        public UILabel[] m_RetryRoundNumAry;
        public UIButton m_RetryDownBtn;
        public UILabel[] m_RetryDownTextLabel;
        public UILabel[] m_RetryDownRoundNumAry;
        public UIButton m_LobbyBtn;
        public UIButton m_GetPrizeBtn;
        public GameObject m_GetPrizeBtnEffect;
        public GameObject m_LobbyBtnEffect;
        public GameObject m_RetryBtnEffect;
        public GameObject m_RetryDBtnEffect;

        /// <summary>
        /// Set from can_get_prize on each SetData; here it only chooses between the prize and lobby
        /// buttons.
        /// </summary>
        public bool m_bIsAbleToGetPrize;

        /// <summary>
        /// Remaining seconds below which the countdown label turns red; at or above this value it
        /// stays green.
        /// </summary>
        public int m_iHintLessThanSec;

        public UISprite m_RetryBtnBG;
        public UISprite m_RetryDownBtnBG;
        public string m_RetryBtnSprite;
        public string m_RetryDownBtnSprite;
        /// <summary>
        /// Used as the background for both retry buttons once the countdown has run out.
        /// </summary>
        public string m_RetryBtnDisactiveSprite;

        public PKTourRoundTower m_RoundTower;

        public UILabel m_PlayerCurrentTicketsLabel;
        public GameObject m_RetryBtnParticle;
        public GameObject m_RetryDBtnParticle;
        public GameObject m_RetryTips;

        [Header("WindowsCtrlObject")]
        public GameObject m_LeftTimeObj;
        public GameObject m_LobbyBtnObj;
        public GameObject m_GetBtnObj;
        public GameObject m_RetryBtnObj;
        public GameObject m_RetryDownBtnObj;
        public GameObject m_RoundOneLoseObj;

        private enum BtnDisplayType
        {
            BACK_TO_LOBBY,
            GET_PRIZE,
        }

        private string m_strBattleID;
        private double m_MyScore;
        private string m_MyName;
        private int m_iPlayerCurrentTickets;
        private string m_strMyThirdPartyID;
        private ThirdPartyType m_MyThirdPartyType;
        private string m_strMyThirdPartyPicUrl;

        private double m_OppoScore;
        private string m_OppoName;
        private string m_strOppoThirdPartyID;
        private ThirdPartyType m_OppoThirdPartyType;
        private string m_strOppoThirdPartyPicUrl;

        private int m_round;
        private double m_AccuPrize;
        private int m_RetryTicket;
        private int m_RetryLeftTime;
        private double m_WinRoundPrize;
        private bool m_bCanRetry;
        private bool m_bCanRetryDown;
        private int m_iRetryDownRound;
        private int m_iRetryDownNeedTickets;

        /// <summary>
        /// Cost of the last retry or retry-down click, kept so ShowTicketAnimation can show the
        /// deduction after the click has returned.
        /// </summary>
        private int m_iTempNeedTickets;

        /// <summary>
        /// True until one button effect has been shown; ShowBtnEffect clears it, and SetData and
        /// ResetButtonCheckEffect set it again.
        /// </summary>
        private bool m_bCanShowBtnEffect;

        private JSON m_data;

        /// <summary>
        /// Kept so a later SetData or OnDestroy can stop the running countdown.
        /// </summary>
        private Coroutine m_CountDownTimer;

        public override void InitData()
        {
            m_type = "LoseResult";
        }

        public override void SetData(JSON _data)
        {
            // Each profile picture is reset to its default image before being given the parsed
            // third-party type, id and URL.
            m_bCanShowBtnEffect = true;
            m_MyFBPic.SetDefaultPictureVisible(true);
            m_MyFBPic.SetUserPictureVisible(false);

            m_OppoFBPic.SetDefaultPictureVisible(true);
            m_OppoFBPic.SetUserPictureVisible(false);

            m_data = _data;
            m_strBattleID = m_data.ToString("battle_id");

            m_MyScore = m_data.ToDouble("player_score");
            JSON MyInfo = m_data.ToJSON("user_info");
            JSON tpMyInfo = MyInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(tpMyInfo, ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);

            m_MyFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true);
            m_MyName = MyInfo.ToString("nickname");
            m_iPlayerCurrentTickets = MyInfo.ToInt("ticket");
            m_OppoScore = m_data.ToDouble("opponent_score");

            m_PlayerCurrentTicketsLabel.text = m_iPlayerCurrentTickets.ToString("N0");

            JSON OppoInfo = m_data.ToJSON("opponent_user_info");
            JSON tpOppoInfo = OppoInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(tpOppoInfo, ref m_OppoThirdPartyType, ref m_strOppoThirdPartyID, ref m_strOppoThirdPartyPicUrl);

            m_OppoFBPic.SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true);
            m_OppoName = OppoInfo.ToString("nickname");
            m_round = m_data.ToInt("round_no");
            m_AccuPrize = m_data.ToDouble("pre_prize");

            m_RetryTicket = m_data.ToInt("retry_ticket");
            m_RetryLeftTime = m_data.ToInt("retry_left_time");
            m_WinRoundPrize = m_data.ToDouble("total_prize");

            // Retry-down values are reset on each call so a reused window never keeps another
            // battle's values; -1 marks them as not given.
            m_bCanRetryDown = false;
            m_iRetryDownNeedTickets = -1;
            m_iRetryDownRound = -1;

            m_bCanRetry = m_data.ToBoolean("can_retry");
            // Retry-down is read only when retry is allowed and the keys exist. If the round or
            // ticket key is missing, the cost stays -1 and the retry-down labels are left as they
            // were.
            if (m_bCanRetry)
            {
                if (m_data.fields.ContainsKey("can_retry_down"))
                {
                    m_bCanRetryDown = m_data.ToBoolean("can_retry_down");
                    if (m_data.fields.ContainsKey("retry_down_round") && m_data.fields.ContainsKey("retry_down_ticket"))
                    {
                        m_iRetryDownRound = m_data.ToInt("retry_down_round");
                        m_iRetryDownNeedTickets = m_data.ToInt("retry_down_ticket");
                        foreach (UILabel RDNI in m_RetryDownRoundNumAry)
                        {
                            RDNI.text = "" + m_iRetryDownRound;
                        }
                        m_RetryDownTicketUI.text = m_iRetryDownNeedTickets.ToString();
                    }
                }
            }

            // Round 1 counts as a round-one loss, which matters only when retry-down is not
            // offered.
            BtnShowCtrl(m_bCanRetryDown, (m_round == 1) ? true : false);
            m_RetryTips.SetActive(m_bCanRetryDown);

            // Re-enables the buttons that an earlier retry click locked.
            SetActiveAllBtn(true);

            m_RoundTower.SetRoundLayer(m_round);

            m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
            m_MyNameUI.text = m_MyName;

            m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
            m_OppoNameUI.text = m_OppoName;

            m_RoundUI.text = m_round.ToString();
            m_AccuPrizeUI.text = string.Format("{0:N0}", m_AccuPrize);

            foreach (UILabel NumLabel in m_RetryRoundNumAry)
            {
                NumLabel.text = m_round.ToString();
            }

            m_RetryTicketUI.text = m_RetryTicket.ToString();

            m_RetryLeftTimeUI.text = getTimeString(m_RetryLeftTime);

            m_bIsAbleToGetPrize = m_data.ToBoolean("can_get_prize");

            // The prize button appears only in the PK tournament lobby state and only when the
            // server allows collecting; otherwise the lobby button shows.
            if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                if (m_bIsAbleToGetPrize)
                {
                    showButton(BtnDisplayType.GET_PRIZE);
                }
                else
                {
                    showButton(BtnDisplayType.BACK_TO_LOBBY);
                }
            }
            else
            {
                showButton(BtnDisplayType.BACK_TO_LOBBY);
            }

            // Stops a countdown left from an earlier SetData so that two coroutines never
            // decrement m_RetryLeftTime together.
            if (m_CountDownTimer != null)
            {
                StopCoroutine(m_CountDownTimer);
            }
            m_CountDownTimer = StartCoroutine(CountDownTimer());
            StartCoroutine(ResetSizeOfWinnerText());
        }

        /// <summary>
        /// Sets the 0.4 scale only after the current frame has ended.
        /// </summary>
        private IEnumerator ResetSizeOfWinnerText()
        {
            yield return new WaitForEndOfFrame();
            m_WinnerTextLabel.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
        }

        void showButton(BtnDisplayType _type)
        {
            if (_type == BtnDisplayType.BACK_TO_LOBBY)
            {
                m_GetPrizeBtn.gameObject.SetActive(false);
                m_LobbyBtn.gameObject.SetActive(true);
            }
            else if (_type == BtnDisplayType.GET_PRIZE)
            {
                m_GetPrizeBtn.gameObject.SetActive(true);
                m_LobbyBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Formats seconds as mm:ss. Negative values become 0 and minutes wrap at 60, so 3725
        /// seconds (62 min 5 s) shows as 02:05.
        /// </summary>
        private string getTimeString(int iTime)
        {
            if (iTime < 0)
            {
                iTime = 0;
            }

            int iSecs = iTime % 60;
            int iMins = (iTime / 60) % 60;

            return string.Format("{0:00}:{1:00}", iMins, iSecs);

        }

        /// <summary>
        /// Enables retry first, then each second decrements and redraws the time. With
        /// m_iHintLessThanSec at 10, a value of 10 stays green and 9 turns red. Retry is disabled
        /// when the count reaches zero, and at once when it starts at zero or below.
        /// </summary>
        private IEnumerator CountDownTimer()
        {
            EnableRetry();
            while (m_RetryLeftTime > 0)
            {
                yield return new WaitForSeconds(1.0f);
                m_RetryLeftTime--;
                m_RetryLeftTimeUI.text = getTimeString(m_RetryLeftTime);
                if (m_RetryLeftTime < m_iHintLessThanSec)
                {
                    m_RetryLeftTimeUI.color = new Color(1, 0, 0);
                }
                else
                {
                    m_RetryLeftTimeUI.color = new Color(0, 1, 0);
                }
            }
            DisableRetry();
        }

        /// <summary>
        /// Chooses which button objects show and places them on one row at y -177.5. Lobby and
        /// prize share a slot because only one of them is shown. With retry-down there are three
        /// slots; a round-one loss shows only the lobby slot plus the round-one object; no retry
        /// moves the lobby/prize slot right; plain retry uses two slots.
        /// </summary>
        private void BtnShowCtrl(bool _bCanRetryDown, bool _bRoundOneLose)
        {
            if (_bCanRetryDown)
            {
                m_LeftTimeObj.SetActive(true);
                m_RetryDownBtnObj.SetActive(true);
                m_RetryDownBtnObj.transform.localPosition = new Vector3(270.0f, -177.5f);
                m_RetryBtnObj.SetActive(true);
                m_RoundOneLoseObj.SetActive(false);
                m_RetryBtnObj.transform.localPosition = new Vector3(107f, -177.5f);
                m_GetBtnObj.transform.localPosition = new Vector3(-55f, -177.5f);
                m_LobbyBtnObj.transform.localPosition = new Vector3(-55f, -177.5f);
            }
            else
            {
                if (_bRoundOneLose)
                {
                    m_LeftTimeObj.SetActive(false);
                    m_RetryDownBtnObj.SetActive(false);
                    m_RetryBtnObj.SetActive(false);
                    m_RoundOneLoseObj.SetActive(true);
                    m_LobbyBtnObj.transform.localPosition = new Vector3(-55f, -177.5f);
                }
                else
                {
                    if (!m_bCanRetry)
                    {
                        m_LeftTimeObj.SetActive(false);
                        m_RetryDownBtnObj.SetActive(false);
                        m_RetryBtnObj.SetActive(false);
                        m_RoundOneLoseObj.SetActive(false);
                        m_GetBtnObj.transform.localPosition = new Vector3(107.5f, -177.5f);
                        m_LobbyBtnObj.transform.localPosition = new Vector3(107.5f, -177.5f);
                    }
                    else
                    {
                        m_LeftTimeObj.SetActive(true);
                        m_RetryDownBtnObj.SetActive(false);
                        m_RetryBtnObj.SetActive(true);
                        m_RoundOneLoseObj.SetActive(false);
                        m_RetryBtnObj.transform.localPosition = new Vector3(196, -177.5f);
                        m_GetBtnObj.transform.localPosition = new Vector3(18f, -177.5f);
                        m_LobbyBtnObj.transform.localPosition = new Vector3(18f, -177.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Greys out both retry buttons and their round numbers, switches both backgrounds to the
        /// inactive sprite and hides their particles; EnableRetry undoes all of this.
        /// </summary>
        private void DisableRetry()
        {
            m_RetryBtn.isEnabled = false;
            m_RetryDownBtn.isEnabled = false;
            m_RetryBtnParticle.SetActive(false);
            m_RetryDBtnParticle.SetActive(false);
            m_RetryBtnBG.spriteName = m_RetryBtnDisactiveSprite;
            m_RetryDownBtnBG.spriteName = m_RetryBtnDisactiveSprite;
            for (int i = 0; i < m_RetryBtnTextLabel.Length; i++)
            {
                m_RetryBtnTextLabel[i].color = new Color(0.5f, 0.5f, 0.5f);
            }
            for (int j = 0; j < m_RetryDownTextLabel.Length; j++)
            {
                m_RetryDownTextLabel[j].color = new Color(0.5f, 0.5f, 0.5f);
            }
            foreach (UILabel NumLabel in m_RetryRoundNumAry)
            {
                NumLabel.color = new Color(0.5f, 0.5f, 0.5f);
            }

            foreach (UILabel NumLabel in m_RetryDownRoundNumAry)
            {
                NumLabel.color = new Color(0.5f, 0.5f, 0.5f);
            }
        }

        /// <summary>
        /// Runs at the start of each countdown and when the window is disabled, so a window shown
        /// again starts with retry active until its countdown ends.
        /// </summary>
        private void EnableRetry()
        {
            m_RetryBtn.isEnabled = true;
            m_RetryDownBtn.isEnabled = true;
            m_RetryBtnParticle.SetActive(true);
            m_RetryDBtnParticle.SetActive(true);
            for (int i = 0; i < m_RetryBtnTextLabel.Length; i++)
            {
                m_RetryBtnTextLabel[i].color = new Color(1.0f, 1.0f, 1.0f);
            }
            for (int j = 0; j < m_RetryDownTextLabel.Length; j++)
            {
                m_RetryDownTextLabel[j].color = new Color(1.0f, 1.0f, 1.0f);
            }
            m_RetryLeftTimeUI.color = new Color(0, 1, 0);
            foreach (UILabel NumLabel in m_RetryRoundNumAry)
            {
                NumLabel.color = new Color(0, 1, 0);
            }

            foreach (UILabel NumLabel in m_RetryDownRoundNumAry)
            {
                NumLabel.color = new Color(0, 1, 0);
            }
            m_RetryBtnBG.spriteName = m_RetryBtnSprite;
            m_RetryDownBtnBG.spriteName = m_RetryDownBtnSprite;
        }

        /// <summary>
        /// In MACHINE state it asks the controller to go to the PK lobby; in any other state it
        /// closes this window.
        /// </summary>
        public void ClickBackToLobbyBtn()
        {
            PlayButtonClickSound();
            ShowBtnEffect(m_LobbyBtnEffect, true);
            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                if (PKTourCtrl.Instance != null)
                    PKTourCtrl.Instance.ToPKLobby();
            }
            else
            {
                OnClickCloseWindow();

                // force PKT button and PK window update information
                PKTourCtrl.Instance.ReloadUserBattleList();
            }

        }

        /// <summary>
        /// Opens the CollectPrize message with the battle_id, round and prize keys, which are the
        /// keys PKTourWindowCollect reads; outside MACHINE state this window closes first. The
        /// prize sent is the accumulated prize.
        /// </summary>
        public void ClickGetPrize()
        {
            if (DragonCtrl.State != DragonCtrl.DragonState.MACHINE)
            {
                ShowBtnEffect(m_GetPrizeBtnEffect, true);
                OnClickCloseWindow();
            }
            JSON data = new JSON();
            data["battle_id"] = m_strBattleID;
            data["round"] = m_round;
            data["prize"] = m_AccuPrize;
            PKTourWindowHandler.Instance.OpenMsg("CollectPrize", data);
        }

        /// <summary>
        /// The cost is stored before the check so ShowTicketAnimation can show it later. With too
        /// few tickets the shop opens and the buttons stay usable; otherwise the retry is requested
        /// and all buttons lock until ResetCanPress.
        /// </summary>
        public void ClickRetryBtn()
        {
            m_iTempNeedTickets = m_RetryTicket;
            if (m_iPlayerCurrentTickets < m_RetryTicket)
            {
                OpenBuyTicketWindow();
                return;
            }
            else
            {
                PlayButtonClickSound();
                PKTourCtrl.Instance.RetryRound(m_strBattleID, m_RetryTicket);
                SetActiveAllBtn(false);
                ShowBtnEffect(m_RetryBtnEffect, true);
            }
        }

        /// <summary>
        /// Same flow as ClickRetryBtn, using the retry-down cost and request.
        /// </summary>
        public void ClickRetryDownBtn()
        {
            m_iTempNeedTickets = m_iRetryDownNeedTickets;
            if (m_iPlayerCurrentTickets < m_iRetryDownNeedTickets)
            {
                OpenBuyTicketWindow();
                return;
            }
            else
            {
                PlayButtonClickSound();
                PKTourCtrl.Instance.RetryDownRound(m_strBattleID, m_iRetryDownNeedTickets);
                SetActiveAllBtn(false);
                ShowBtnEffect(m_RetryDBtnEffect, true);
            }
        }

        /// <summary>
        /// Turns off both the button scripts and their box colliders.
        /// </summary>
        private void SetActiveAllBtn(bool _active)
        {
            m_RetryDownBtn.enabled = _active;
            m_RetryBtn.enabled = _active;
            m_GetPrizeBtn.enabled = _active;
            m_LobbyBtn.enabled = _active;
            m_RetryDownBtnObj.GetComponent<BoxCollider>().enabled = _active;
            m_RetryBtnObj.GetComponent<BoxCollider>().enabled = _active;
            m_GetBtnObj.GetComponent<BoxCollider>().enabled = _active;
            m_LobbyBtnObj.GetComponent<BoxCollider>().enabled = _active;
        }

        private void PlayButtonClickSound()
        {
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK, false);
        }

        public void OpenBuyTicketWindow()
        {
            PlayButtonClickSound();
            PKTourCtrl.Instance.GetPkProductList();

        }

        /// <summary>
        /// Uses the cost stored by the last retry click. Nothing is shown when that cost is zero or
        /// negative, including the -1 default.
        /// </summary>
        public void ShowTicketAnimation()
        {
            StartCoroutine(TicketAnimation(m_iTempNeedTickets));
        }

        /// <summary>
        /// Updates both the label and the count that retry clicks are checked against.
        /// </summary>
        public void UpdateTicketNum(int _ticketNum)
        {
            m_PlayerCurrentTicketsLabel.text = _ticketNum.ToString("N0");
            m_iPlayerCurrentTickets = _ticketNum;
        }

        /// <summary>
        /// Clones the ticket label as a floating "-N" text that rises 20 units over 1.3 s and fades
        /// after a 1 s delay. The shown count is then lowered with a brief 1.5x pulse, e.g. 1,250
        /// with a cost of 50 becomes 1,200. Only the label changes here; m_iPlayerCurrentTickets is
        /// set through UpdateTicketNum.
        /// </summary>
        private IEnumerator TicketAnimation(int _iNeedTicket)
        {
            if (_iNeedTicket > 0)
            {
                UILabel effectLabel = Instantiate(m_PlayerCurrentTicketsLabel);
                effectLabel.transform.parent = m_PlayerCurrentTicketsLabel.transform.parent;
                Vector3 v3from = m_PlayerCurrentTicketsLabel.transform.localPosition;
                effectLabel.transform.localPosition = new Vector3(v3from.x, v3from.y + 25.0f, v3from.z);
                effectLabel.transform.localScale = m_PlayerCurrentTicketsLabel.transform.localScale;
                effectLabel.color = new Color(235.0f / 255.0f, 48.0f / 255.0f, 255.0f);
                effectLabel.text = "-" + _iNeedTicket.ToString();
                effectLabel.alignment = NGUIText.Alignment.Right;
                TweenPosition twp = TweenPosition.Begin(effectLabel.gameObject, 1.3f, new Vector3(v3from.x, v3from.y + 45.0f));
                TweenAlpha twa = TweenAlpha.Begin(effectLabel.gameObject, 1.0f, 0.0f);
                twa.delay = 1.0f;
                // The count is read back from the label, so the label must hold a whole number
                // formatted with the current culture's group separators.
                int currentTicket = int.Parse(m_PlayerCurrentTicketsLabel.text, NumberStyles.AllowThousands);
                m_PlayerCurrentTicketsLabel.text = (currentTicket - _iNeedTicket).ToString("N0");
                TweenScale twc = TweenScale.Begin(m_PlayerCurrentTicketsLabel.gameObject, 0.3f, new Vector3(1.5f, 1.5f));
                yield return new WaitForSeconds(0.2f);
                TweenScale.Begin(m_PlayerCurrentTicketsLabel.gameObject, 0.2f, new Vector3(1f, 1f, 0f));
                yield return new WaitForSeconds(1.0f);

            }
        }

        /// <summary>
        /// Showing is gated, so only the first effect after a reset appears; hiding always takes
        /// effect.
        /// </summary>
        private void ShowBtnEffect(GameObject _object, bool _active)
        {
            if (m_bCanShowBtnEffect && _active)
            {
                _object.SetActive(_active);
                m_bCanShowBtnEffect = false;
            }
            else if (!_active)
            {
                _object.SetActive(false);
            }
        }

        /// <summary>
        /// Undoes the lock from a retry click by re-enabling all buttons and hiding the click
        /// effects.
        /// </summary>
        public void ResetCanPress()
        {
            SetActiveAllBtn(true);
            ResetButtonCheckEffect();
        }

        private void ResetButtonCheckEffect()
        {
            m_bCanShowBtnEffect = true;
            m_GetPrizeBtnEffect.SetActive(false);
            m_LobbyBtnEffect.SetActive(false);
            m_RetryBtnEffect.SetActive(false);
            m_RetryDBtnEffect.SetActive(false);
        }

        /// <summary>
        /// Clears click effects and restores retry when the window is hidden, so neither carries
        /// into the next SetData.
        /// </summary>
        public void OnDisable()
        {
            ResetButtonCheckEffect();
            EnableRetry();
        }

        /// <summary>
        /// Stops the countdown if it is still running when the window is destroyed.
        /// </summary>
        public void OnDestroy()
        {
            if (m_CountDownTimer != null)
            {
                StopCoroutine(m_CountDownTimer);
            }
        }
    }
}
