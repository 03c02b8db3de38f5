/*
 * Drives one seat's on-screen panel: currency texts and floating gain numbers, name, flag and VIP
 * badge, bet buttons, tips, auto-shoot icons, special weapon and weapon card UIs, and the profile
 * board. Start hides the panel as an empty seat, fills the weapon card lookup and subscribes to
 * the player system's init event and the profile board's close event. OnDestroy removes those
 * subscriptions. InitPlayerUI must run before bet changes or player-info calls because it caches
 * PlayerUIManager and the seat. Bet presses send the chosen bet index to the player system and
 * show the new value right away. Update runs the countdown that closes a tip opened by UseTip.
 */
using ValriZo;
using DG.Tweening;
using JallaNia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class PlayerUICtrl : MonoBehaviour
    {
        Coroutine m_PlayerInfoCoroutine = null;
        /// <summary>
        /// Cached in InitPlayerUI; SetPlayerDate, SetPlayerVIPLv and OnChangeBet dereference it, so
        /// InitPlayerUI has to run before them.
        /// </summary>
        PlayerUIManager m_PlayerUIManager;

        /// <summary>
        /// Seat this panel shows; it is compared with the main player's seat to decide whether bet
        /// buttons, right-mouse input and the profile board apply.
        /// </summary>
        public int m_SeatID;


        [Header("Money & Coin")]
        [SerializeField]
        Text m_MoneyText;
        [SerializeField]
        Text m_DiamondText;
        [SerializeField]
        GameObject m_JumpMoneyPrefab;
        /// <summary>
        /// Last displayed money and gem values, clamped to zero or more; returned by the getters
        /// and pushed to the profile board.
        /// </summary>
        double m_UIMoney;
        int m_UIGem;
        /// <summary>
        /// Captured in Start before any tween runs; both the money and the diamond pop tweens
        /// shrink back to this scale.
        /// </summary>
        Vector3 m_OriginalMoneyTextScale;
        [SerializeField]
        bool IsTop = false;

        [Header("Normal User Info")]
        [SerializeField]
        Text m_Bet;
        [SerializeField]
        Text m_PlayerName;
        [SerializeField]
        Image m_Picture;
        [SerializeField]
        Image m_VIP;
        [SerializeField]
        Image m_Country;
        [SerializeField]
        GameObject m_Blocker;
        [SerializeField]
        PlayerProfileUI m_ProfileBoard;

        [Header("Tip")]
        [SerializeField]
        GameObject m_WaitingHint;
        /// <summary>
        /// Root of the seat panel: PlayerInOut toggles it, floating gain texts initialize only
        /// while it is active in the hierarchy, and its local y decides GetPlayerIsTop.
        /// </summary>
        [SerializeField]
        GameObject m_main;
        [SerializeField]
        GameObject m_PlayTip;
        [SerializeField]
        Text m_NextBetValue;
        [SerializeField]
        Text m_NextConditionValue;
        [SerializeField]
        GameObject m_AutoShootOn;
        [SerializeField]
        GameObject m_AutoShootOff;

        [SerializeField]
        Image m_BlockerBG;
        [SerializeField]
        GameObject m_UIText;

        [SerializeField]
        GameObject m_UIProfileText;

        [Header("Anchor Objects")]
        [SerializeField]
        Transform m_JumpPos;
        public GameObject SpecialDeclaredAnchor = null;

        public GameObject OtherHitsPos = null;
        public GameObject MoneyBackPos = null;

        Coroutine m_AddBetCoroutine = null;
        Coroutine m_MinusBetCoroutine = null;
        /// <summary>
        /// Hold the running bet-pop and next-bet-tip coroutines so a restart can stop the previous
        /// one first.
        /// </summary>
        Coroutine m_BetEnlargeEffectCoroutine = null;
        Coroutine m_NextTipCoroutine = null;


        [Header("Bet Button")]
        [SerializeField]
        GameObject BetButton = null;
        [SerializeField]
        GameObject m_BetBtnAdd;
        [SerializeField]
        GameObject m_BetBtnMinus;
        
        [SerializeField]
        GameObject m_BtnSpecialWeaponShoot;
        [SerializeField]
        Text m_ShootBtnText;

        [Header("Bet ButtonM")]
        [SerializeField]
        GameObject BetButtonM = null;
        [SerializeField]
        GameObject m_BetBtnAddM;
        [SerializeField]
        GameObject m_BetBtnMinusM;
        [SerializeField]
        GameObject m_AddEff;
        [SerializeField]
        GameObject m_BetBtnAddEffectM;
        [SerializeField]
        GameObject m_BetBtnMinusEffectM;
        [Header("Mission Button")]
        [SerializeField]
        GameObject m_MissionBtn;
        [SerializeField]
        GameObject m_MissionBtnText;
        [Header("WeaponCard")]
        [SerializeField]
        WeaponCardManager m_WeaponCardMgr;
        [SerializeField]
        WeaponCardPlayerUI m_WeaponCardUI_electric;
        [SerializeField]
        WeaponCardPlayerUI m_WeaponCardUI_drill;
        /// <summary>
        /// Maps skill type to its card UI; Start fills it only for the card UIs assigned in the
        /// inspector, so other types look up as null.
        /// </summary>
        Dictionary<ESkillType, WeaponCardPlayerUI> m_WeaponCardUIDict = new Dictionary<ESkillType, WeaponCardPlayerUI>();

        [Header("Sticker")]
        [SerializeField]
        GameObject m_StickerMenuBtn;
        [SerializeField]
        GameObject m_StickerMenu;

        [Header("WeaponSpeedUp")]
        [SerializeField]
        GameObject m_WeaponSpeedUpIcon;
        [SerializeField]
        Animator m_WeaponSpeedUpIconAnimator;
        string SpeedUpIconIdleName = "SpeedIcon";       //速度大小一般
        string SpeedUpIconSpeedUpName = "SpeedIconGoGo";    //速度大小提升

        /// <summary>
        /// UseTip and Update share this tip state; m_TipTime is the number of seconds left before
        /// the tip closes.
        /// </summary>
        bool m_TipOpen = false;
        float m_TipTime = 0;

        int m_BetValue = 0;
        /// <summary>
        /// Edge flag so a held right mouse button adds bet once per press; the button-up handler
        /// clears it.
        /// </summary>
        bool m_MouseRightBtnDownPrevious = false;
        bool IsTempHideAutoBtn = false;

        SkillModel m_SpecialWeapon;
        SkillModel m_WeaponCard;    //武器卡
        [System.NonSerialized]
        public bool IsLockChangeBet = false;

        float m_fChangeBetTime = 1.0f;

		public void Start()
		{
			// Both currency texts start at 0; the scale saved here is the target both pop tweens
			// return to.
			if (m_MoneyText != null)
			{
				m_OriginalMoneyTextScale = m_MoneyText.transform.localScale;
				UpdateMoneyText(0);
			}
			if (m_DiamondText != null)
			{
				UpdateDiamonText(0);
			}
			IsLockChangeBet = false;

			// Starts as an empty seat, with the panel hidden and the waiting hint shown until
			// PlayerInOut(true).
			PlayerInOut(false);

            // Removed again in OnDestroy; the handler binds mouse input only for the main player's
            // seat.
            ValriZo.GameClient.Instance.getPlayerSystem().OnInitPlayerAction += OnInitPlayerSetting;
            if (m_ProfileBoard != null)
            {
                m_ProfileBoard.Event_CloseProfile += OnProfileClose;
            }

            // Initialize Auto Shoot
            if (m_AutoShootOn != null)
            {
                // Only m_AutoShootOn is null-checked, so m_AutoShootOff must be assigned whenever
                // m_AutoShootOn is.
                m_AutoShootOn.SetActive(false);
                m_AutoShootOff.SetActive(false);
            }
            // Weapon Card
            if (m_WeaponCardUI_electric != null)
            {
                // Each card UI is registered and given this controller, which is how
                // SendWeaponCardUICommand and SetWeaponCard reach it.
                m_WeaponCardUIDict[ESkillType.Ts_skc_electric] = m_WeaponCardUI_electric;
                m_WeaponCardUI_electric.Initialize(this);
            }
            if (m_WeaponCardUI_drill != null)
            {
                m_WeaponCardUIDict[ESkillType.Ts_skc_drill] = m_WeaponCardUI_drill;
                m_WeaponCardUI_drill.Initialize(this);
            }
        }

        public void InitWaitingImg(Sprite Img)
        {
            m_WaitingHint.GetComponent<Image>().sprite = Img;
        }

        public void JumpMoney(double Money, bool IsOther)
        {
            // Spawns the effect under m_JumpPos through a callback; init runs only if the seat
            // panel is still active when the effect arrives.
            SourceManager.Instance.SpawnEffect("AddMoneyText", Vector3.zero, this.transform.rotation, (moneyText) =>
            {
                if (m_main.activeInHierarchy)
                {
                    moneyText.GetComponent<AddMoneyText>().init(Money, m_JumpPos.position, IsTop, IsOther);
                }
            }, m_JumpPos);
        }

        public void JumpGem(double count)
        {
            SourceManager.Instance.SpawnEffect("AddGemText", Vector3.zero, this.transform.rotation, (gemText) =>
            {
                if (m_main.activeInHierarchy)
                {
                    gemText.GetComponent<AddGemText>().init(count, m_JumpPos.position, IsTop);
                }
            }, m_JumpPos);
        }

        // 更新UI金幣、鑽石
        public void UpdateMoneyText(double Money, bool isScale = false)
        {
            // Pops the text to 1.5x, then tweens it back to the original scale over 0.2 seconds.
            if (isScale)
            {
                m_MoneyText.transform.localScale = Vector3.one * 1.5f;
                m_MoneyText.transform.DOScale(m_OriginalMoneyTextScale, 0.2f);
            }

            // The stored value is clamped but the text uses the raw argument, so -5 stores 0 yet
            // displays "-5".
            m_UIMoney = Money < 0 ? 0 : Money;
            // Zero needs its own branch because "##,###" formats 0 as an empty string; 1234567
            // shows as "1,234,567" and 1234.6 rounds to "1,235".
            if (Money != 0)
            {
                m_MoneyText.text = Money.ToString("##,###");
            }
            else
            {
                m_MoneyText.text = "0";
            }
            if (m_ProfileBoard != null)
            {
                m_ProfileBoard.SetUIMoney(m_UIMoney);
            }
        }
        public void UpdateDiamonText(int DiamonNum, bool isScale = false)
        {
            if (isScale)
            {
                m_DiamondText.transform.localScale = Vector3.one * 1.5f;
                m_DiamondText.transform.DOScale(m_OriginalMoneyTextScale, 0.2f);
            }

            // Same clamping and formatting as the money text; the pop returns to the money text's
            // saved scale.
            m_UIGem = DiamonNum < 0 ? 0 : DiamonNum;
            if (DiamonNum != 0)
            {
                m_DiamondText.text = DiamonNum.ToString("##,###");
            }
            else
            {
                m_DiamondText.text = "0";
            }
            if (m_ProfileBoard != null)
            {
                m_ProfileBoard.SetUIGem(m_UIGem);
            }
        }
        public double GetUiMoney()
        {
            return m_UIMoney;
        }
        public int GetUiGem()
        {
            return m_UIGem;
        }
        /// <summary>
        /// Target for money fly-back effects: the optional MoneyBackPos anchor if set, otherwise
        /// the money text.
        /// </summary>
        public Vector3 GetMoneyBackPos()
        {
            if (MoneyBackPos != null)
            {
                return MoneyBackPos.transform.position;
            }
            else
            {
                return m_MoneyText.transform.position;
            }
        }
        public void SetHideAuto(bool isHide, bool isAutoShoot = false)
        {
            IsTempHideAutoBtn = isHide;
            // Hiding overrides the auto-shoot state; unhiding shows the on or off image chosen by
            // isAutoShoot.
            if (IsTempHideAutoBtn)
                HideAutoShootImage();
            else
                ActiveAutoShootImage(isAutoShoot);
        }
        public bool GetHideAuto()
        {
            return IsTempHideAutoBtn;
        }

        // 副玩家提醒
        public void UseTip(Sprite _Sprite, float ShowTime)
        {
            // Calling again while the tip is open only swaps the sprite and restarts the countdown
            // at ShowTime.
            if (!m_TipOpen)
            {
                m_PlayTip.SetActive(true);
                m_TipOpen = true;
            }
            m_TipTime = ShowTime;

            m_PlayTip.GetComponent<Image>().sprite = _Sprite;
        }

        void Update()
        {
            if (m_TipOpen)
            {
                // Closes on the first frame the remaining time reaches zero or below.
                m_TipTime -= Time.deltaTime;
                if (m_TipTime <= 0)
                {
                    TipClose();
                }
            }
        }

        public void TipClose()
        {
            m_TipOpen = false;
            m_PlayTip.SetActive(false);
        }

        // 初始化玩家UI
        public void InitPlayerUI(int _SeatID, int _MySeat)
        {
            m_PlayerUIManager = PlayerUIManager.Instance;
            // A missing manager is only logged and execution continues; methods that use
            // m_PlayerUIManager still need it.
            if (m_PlayerUIManager == null)
            {
                Debug.LogError("PlayerUIManager.Instance = null");
            }
            m_SeatID = _SeatID;
            // Only the seat that matches _MySeat gets its bet buttons enabled.
            InitBetBtnsAndBase(_MySeat);
        }

        #region Player Info
        public void SetPlayerDate(ValriZo.Player player)
        {
            m_PlayerName.text = player.name;
            m_Country.sprite = LanguageManager.Instance.GetFlagStrite(player.country);
            if (m_VIP != null)
            {
                // The VIP badge is optional here; SetNativeSize resizes the image to fit the new
                // sprite.
                m_VIP.sprite = m_PlayerUIManager.GetVIPSprite(player.vip_lv);
                m_VIP.SetNativeSize();
            }
        }
        #endregion


		public void SetPlayerVIPLv(int seat, int viplv)
		{
			// Also writes the level into the game system's record for that seat, so other readers
			// of that player see it; m_VIP is not null-checked on this path.
			ValriZo.GameClient.Instance.getGameSystem().getPlayer(seat).vip_lv = viplv;
			m_VIP.sprite = m_PlayerUIManager.GetVIPSprite(viplv);
			m_VIP.SetNativeSize();
		}

		#region Bet Button
		void InitBetBtnsAndBase(int iPlayerSeatID)
        {
            // Either button set turns on only for the player's own seat; the normal set also stops
            // m_BlockerBG from catching raycasts so clicks reach the buttons.
            if (m_BetBtnAdd != null && m_BetBtnMinus != null && iPlayerSeatID == m_SeatID)
            {
                if (iPlayerSeatID == m_SeatID)
                {
                    if (m_BetBtnAdd) m_BetBtnAdd.SetActive(true);       // 加注按鈕開啟
                    if (m_BetBtnMinus) m_BetBtnMinus.SetActive(true);   // 減注按鈕開啟

                    // 開啟按鈕
                    m_BlockerBG.raycastTarget = false;
                }
            }

            if (m_BetBtnAddM != null && m_BetBtnMinusM != null && iPlayerSeatID == m_SeatID)
            {
                if (iPlayerSeatID == m_SeatID)
                {
                    if (m_BetBtnAddM) m_BetBtnAddM.SetActive(true);       // 加注按鈕開啟
                    if (m_BetBtnMinusM) m_BetBtnMinusM.SetActive(true);   // 減注按鈕開啟
                    // The M set also switches on its hint and effect objects; GetHintActive
                    // reports m_AddEff and CloseHint turns it off.
                    if (m_AddEff) m_AddEff.SetActive(true);
                    if (m_BetBtnAddEffectM) m_BetBtnAddEffectM.SetActive(true);
                    if (m_BetBtnMinusEffectM) m_BetBtnMinusEffectM.SetActive(true);
                }
            }



        }
        
        public bool GetHintActive()
        {
            if(m_AddEff != null)
            {
                return m_AddEff.activeSelf;
            }
            return false;
        }
        public void CloseHint()
        {
            m_AddEff.SetActive(false);
        }

        public void OnBtnClickAddBet()
        {
            // Clicks are ignored while global clicking is disabled or the bet is locked; otherwise
            // the bet steps and the bet text pops.
            if (ValriZo.Global.Instance.IsCanClick() == false)
                return;
            if (IsLockChangeBet)
                return;
            OnChangeBet(true);
            BetEnlargeEffect();
        }
        public void OnBtnClickMinusBet()
        {
            if (ValriZo.Global.Instance.IsCanClick() == false)
                return;
            if (IsLockChangeBet)
                return;
            OnChangeBet(false);
            BetEnlargeEffect();
        }

        /// <summary>
        /// 修改押注
        /// </summary>
        /// <param name="bAdd">加注 or 扣注</param>
        void OnChangeBet(bool bAdd)
        {
            ValriZo.Player MainPlayer = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer();

            // bet_type is the current bet index, and set_type is the index the game system gives
            // for the next step in the pressed direction.
            int bet_type = ValriZo.GameClient.Instance.getGameSystem().GameInfo().BetType;
            int set_type = ValriZo.GameClient.Instance.getGameSystem().GetNextBetValue(bAdd);

            if (MainPlayer != null)
            {
                WeaponManager.Instance.GunShootAnim();
                // The bet at BetList[set_type] is shown at once, before any reply to the update
                // request.
                m_PlayerUIManager.UpdateUIBet(MainPlayer.seat, ValriZo.GameClient.Instance.getGameSystem().GameInfo().BetList[set_type]);
            }
            else
            {
                Debug.LogError("PlayerUICtrl: player = null");
            }

            int BetAdd = -1;

            if (bAdd == true)
                BetAdd = 1;

            // A request goes out only when the index actually changes; pressing add at the top of
            // the list shows the next-bet unlock tip instead, if NextBet is positive.
            if (bet_type != set_type)
            {
                ValriZo.GameClient.Instance.getPlayerSystem().sendUpdateBetRequest(set_type);
            }
            else if(bAdd == true)
            {
                if (GameClient.Instance.getGameSystem().GameInfo().NextBet > 0)
                    ShowNextTip();
            }

			if (MainPlayer != null)
			{
				if (AudioManager.Instance != null)
				{
					// The max-bet sound plays when the index ends at the limit in the pressed
					// direction. For example, with 5 bets it plays when adding lands on index 4 or
					// subtracting lands on index 0; any other press plays the switch sound.
					if ((set_type == GameClient.Instance.getGameSystem().GameInfo().BetList.Count - 1 && BetAdd == 1) || (set_type == 0 && BetAdd == -1))
					{                        
                        AudioManager.Instance.PlayOneShot("02_maxbet");
					}
					else
					{
                        AudioManager.Instance.PlayOneShot("02_betswitch");
					}
				}
			}

		}

        public void SetBet(int iBet)
        {
            m_BetValue = iBet;

            // Values of 1000 or more are scaled by 0.001 and suffixed with "K"; m_BetValue keeps
            // the raw number.
            if (iBet >= 1000)
            {
                m_Bet.text = (iBet * 0.001).ToString() + "K";
            }
            else
            {
                m_Bet.text = iBet.ToString();
            }
        }


        public void CheckMillionBet(double bet)
        {
            // At or above 10,000,000,000 the M button set replaces the normal one, and below it
            // the normal set shows; nothing changes unless both roots are assigned.
            if (bet >= 10000000000)
            {
                if (BetButtonM != null && BetButton != null)
                {
                    BetButtonM.SetActive(true);
                    BetButton.SetActive(false);
                }
            }
            else
            {
                if (BetButtonM != null && BetButton != null)
                {
                    BetButtonM.SetActive(false);
                    BetButton.SetActive(true);
                }
            }
        }

        void ShowNextTip()
        {
            // Texts are rebuilt only while the tip is hidden, but the coroutine restarts either
            // way, so another press keeps the tip up for a fresh 3 seconds.
            if (m_PlayTip.activeInHierarchy == false)
            {
                if (m_NextBetValue == null)
                {
                    // If the texts were not wired in the inspector, they are found once by child
                    // name.
                    m_NextBetValue = m_PlayTip.FindChild("BetValue").GetComponent<Text>();
                    m_NextConditionValue = m_PlayTip.FindChild("ConditionValue").GetComponent<Text>();
                }

                if (GameClient.Instance.getGameSystem().GameInfo().NextBet >= 1000)
                {
                    m_NextBetValue.text = string.Format(LanguageManager.Instance.GetStaticString("NEXTBET"),
                       (GameClient.Instance.getGameSystem().GameInfo().NextBet * 0.001).ToString() + "K");
                }
                else
                {
                    m_NextBetValue.text = string.Format(LanguageManager.Instance.GetStaticString("NEXTBET"),
                      GameClient.Instance.getGameSystem().GameInfo().NextBet);
                }

                // While the main player's VIP level is below NextVIP, the condition line shows the
                // VIP requirement; otherwise it shows the level requirement.
                if (GameClient.Instance.getGameSystem().getMainPlayer().vip_lv < GameClient.Instance.getGameSystem().GameInfo().NextVIP)
                {
                    m_NextConditionValue.text = string.Format(LanguageManager.Instance.GetStaticString("NEXTBET_VIP"),
                    GameLogic_Lobby.Instance.GetVIPText(GameClient.Instance.getGameSystem().GameInfo().NextVIP));
                }
                else
                {
                    m_NextConditionValue.text = string.Format(LanguageManager.Instance.GetStaticString("NEXTBET_LV"),
                    GameClient.Instance.getGameSystem().GameInfo().NextLv);
                }
            }

            if (m_NextTipCoroutine != null)
                StopCoroutine(m_NextTipCoroutine);

            m_NextTipCoroutine = StartCoroutine(PlayNextTip());
        }
        IEnumerator PlayNextTip()
        {
            // m_PlayTip is shared with UseTip, so a running UseTip countdown in Update can hide it
            // before the 3 seconds end.
            m_PlayTip.SetActive(true);
            WaitForSeconds snd = new WaitForSeconds(3.0f);
            yield return snd;

            m_PlayTip.SetActive(false);

            // Cleared so the next ShowNextTip has nothing to stop.
            m_NextTipCoroutine = null;
        }

        /// <summary>
        /// 下注UI增減表現
        /// </summary>
        public void BetEnlargeEffect()
        {
            if (m_BetEnlargeEffectCoroutine != null)
                StopCoroutine(m_BetEnlargeEffectCoroutine);

            m_BetEnlargeEffectCoroutine = StartCoroutine(PlayBetEnlargeEffect());
        }
        IEnumerator PlayBetEnlargeEffect()
        {
            // Grows the bet text to 1.5x over 0.05 s, waits 0.1 s, then shrinks it back to 1 over
            // 0.05 s.
            m_Bet.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.05f);
            yield return new WaitForSeconds(0.1f);
            m_Bet.transform.DOScale(Vector3.one, 0.05f);
        }

        /// <summary>
        /// 滑鼠右鍵加注事件
        /// </summary>
        void OnMouseRightBtnDown()
        {
            // Only the first down event of a press adds bet; OnMouseRightBtnUp re-arms it.
            if (m_MouseRightBtnDownPrevious == false)
                OnBtnClickAddBet();

            m_MouseRightBtnDownPrevious = true;
        }

        void OnInitPlayerSetting()
        {
            // Only the main player's seat listens to the right mouse button; OnDestroy removes
            // these handlers.
            if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() == m_SeatID)
            {
                InputController.Instance.MouseRightBtnDown += OnMouseRightBtnDown;
                InputController.Instance.MouseRightBtnUp += OnMouseRightBtnUp;

            }
        }

        /// <summary>
        /// 滑鼠右鍵彈起事件
        /// </summary>
        void OnMouseRightBtnUp()
        {
            m_MouseRightBtnDownPrevious = false;
        }

        public void EnableBetLock(bool enable)
        {
        }
        #endregion

        public void PlayerInOut(bool IsPlayer)
        {
            // A seated player shows the panel, blocker and name texts and hides the waiting hint;
            // an empty seat does the reverse, and the profile board closes in both cases.
            if (m_main != null)
            {
                m_main.SetActive(IsPlayer);
            }
            if (m_Blocker != null)
            {
                m_Blocker.SetActive(IsPlayer);
                TigerCtrl.ShowGameObject(m_Blocker, IsPlayer);
                // m_UIText is toggled only inside the blocker branch, so it has to be assigned
                // together with m_Blocker.
                m_UIText.SetActive(IsPlayer);
                if (m_UIProfileText != null)
                {
                    TigerCtrl.ShowGameObject(m_UIProfileText, IsPlayer);
                }
            }

            if (m_WaitingHint != null)
            {
                m_WaitingHint.SetActive(!IsPlayer);
            }
            if (m_ProfileBoard != null)
            {
                m_ProfileBoard.Hide();
            }
        }

        public void PlayerBust(bool isShow = true)
        {
            AudioManager.Instance.PlayOneShot("bankrupt");
        }

        public void ActiveAutoShootImage(bool isOn)
        {
            if (m_AutoShootOn)
            {
                m_AutoShootOn.SetActive(isOn);
            }
            if (m_AutoShootOff)
            {
                m_AutoShootOff.SetActive(!isOn);
            }
        }
        public void HideAutoShootImage()
        {
            m_AutoShootOn.SetActive(false);
            m_AutoShootOff.SetActive(false);
        }
        public void SetSpecialWeapon(SkillModel _skill)
        {
            // Swaps the bet text for the special-weapon shoot button until
            // CloseSpecialWeaponShootBtn restores the bet text.
            m_SpecialWeapon = _skill;
            m_Bet.gameObject.SetActive(false);
            m_BtnSpecialWeaponShoot.SetActive(true);
            if (m_ShootBtnText != null)
            {
                m_ShootBtnText.text = LanguageManager.Instance.GetStaticString("SPECIALWEAPON_TEXT");
            }
        }
        public void CloseSpecialWeaponShootBtn()
        {
            m_SpecialWeapon = null;
            m_BtnSpecialWeaponShoot.SetActive(false);
            m_Bet.gameObject.SetActive(true);
        }

        public void SpecialShoot()
        {
            if (m_SpecialWeapon == null)
            {
                return;
            }
            // Calls PlayerShoot on the drill or electric skill; any other skill type, or none,
            // does nothing.
            if (m_SpecialWeapon is SkillDrill)
            {
                ((SkillDrill)m_SpecialWeapon).PlayerShoot();
            }
            else if (m_SpecialWeapon is SkillElectric)
            {
                ((SkillElectric)m_SpecialWeapon).PlayerShoot();
            }
        }

        public void SendWeaponCardUICommand(ESkillType skillType, WeaponCardUIAction action, JSON data = null)
        {
            // Commands for skill types without a registered card UI are dropped.
            WeaponCardPlayerUI weaponCardUI = GetWeaponCardUIByType(skillType);
            if (weaponCardUI != null)
            {
                weaponCardUI.StartUIAction(action, data);
            }
        }

        public WeaponCardPlayerUI GetWeaponCardUIByType(ESkillType skillType)
        {
            WeaponCardPlayerUI weaponCardUI = null;
            m_WeaponCardUIDict.TryGetValue(skillType, out weaponCardUI);
            return weaponCardUI;
        }

        public void SetWeaponCard(SkillModel _skill)
        {
            WeaponCardPlayerUI weaponCardUI = GetWeaponCardUIByType(_skill.SkillType);
            if (weaponCardUI != null)
            {
                weaponCardUI.SetSkillModel(_skill);
            }
            // The model is kept even when no card UI matches its type.
            m_WeaponCard = _skill;
        }
        public void InitWeaponCard(ESkillType _skill)
        {
            if (m_WeaponCardMgr != null)
            {
                m_WeaponCardMgr.EquipWeaponCard(_skill);
            }
        }
        /// <summary>
        /// These manager-backed queries fall back to level -1, bet 0 or count 0 when no manager is
        /// assigned.
        /// </summary>
        public int GetWeaponCardLevel(string sLevel)
        {
            if (m_WeaponCardMgr != null)
            {
                return m_WeaponCardMgr.ParseWeaponCardLevel(sLevel);
            }
            return -1;
        }

        public double GetWeaponCardBet(ESkillType _skill, string _sLevel)
        {
            if (m_WeaponCardMgr != null)
            {
                return m_WeaponCardMgr.GetWeaponCardBet(_skill, _sLevel);
            }
            return 0;
        }
        public int GetWeaponCardCount()
        {
            if (m_WeaponCardMgr != null)
            {
                return m_WeaponCardMgr.GetCurrentWeaponCardCount();
            }
            return 0;
        }

        public void WeaponCardDeclareFinish(ESkillType skillType, bool bIsMainPlayer)
        {
            if (m_WeaponCardMgr != null)
            {
                m_WeaponCardMgr.DeclareFinish(skillType, bIsMainPlayer);
            }
        }

        public void CloseWeaponCard()
        {
            m_WeaponCard = null;
        }

        public void SetPicture(Sprite S, string fbid)
        {
            // Destroys the texture on the picture's material before the new sprite is assigned.
            DestroyImmediate(m_Picture.material.mainTexture);
            m_Picture.sprite = S;
        }

        public void ShowPlayerInfo()
        {
            if (ValriZo.Global.Instance.IsCanClick() == false)
                return;

            int nMainPlayerSeat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
            // The main player's own seat never opens a profile; other seats show the board and
            // hide the blocker and profile text until OnProfileClose brings them back.
            if (m_SeatID == nMainPlayerSeat)
            {
                return;
            }

            m_ProfileBoard.Show(m_SeatID);
            TigerCtrl.ShowGameObject(m_Blocker, false);
            TigerCtrl.ShowGameObject(m_UIProfileText, false);
        }

        void OnProfileClose(string UserID)
        {
            m_ProfileBoard.Hide();
            TigerCtrl.ShowGameObject(m_Blocker, true);
            TigerCtrl.ShowGameObject(m_UIProfileText, true);
        }

        public Vector3 GetPlayerBetBoardPos()
        {
            if (m_main != null)
            {
                return m_main.transform.position;
            }
            Debug.LogError("[Player Seat] Main is NULL!!!!");
            return m_main.transform.position;
        }

        public Vector3 GetPlayerBetBoardLocalPos()
        {
            if (m_main != null)
            {
                return m_main.transform.localPosition;
            }
            Debug.LogError("[Player Seat] Main is NULL!!!!");
            return m_main.transform.localPosition;
        }

        public bool GetPlayerIsTop()
        {
            // A seat counts as top when its panel sits above its parent's origin, meaning local y
            // is greater than 0.
            if (m_main.transform.localPosition.y > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles whichever button sets are fully assigned, without the seat check that
        /// InitBetBtnsAndBase applies.
        /// </summary>
        public void BetBtnSetActive(bool _active)
        {
            if (m_BetBtnAdd != null && m_BetBtnMinus != null)
            {
                m_BetBtnAdd.SetActive(_active);
                m_BetBtnMinus.SetActive(_active);
            }

            if (m_BetBtnAddM != null && m_BetBtnMinusM != null)
            {
                m_BetBtnAddM.SetActive(_active);
                m_BetBtnMinusM.SetActive(_active);
            }
        }

        public void EnableMissionBtn(bool _active)
        {
            m_MissionBtn.SetActive(_active);
            m_MissionBtnText.SetActive(_active);
        }
        public GameObject GetMissionBtn()
        {
            // Returns the text object rather than m_MissionBtn.
            return m_MissionBtnText;
        }

        public void EnableStickerBtn(bool _active)
        {
            m_StickerMenuBtn.SetActive(_active);
        }

        public void InitStickerMenu()
        {
            m_StickerMenu.GetComponent<JallaNia.StickerManager>().LeaveEvent();
        }

        public void EnableWeaponSpeedUpIcon(bool _active)
        {
            if (m_WeaponSpeedUpIcon != null)
            {
                m_WeaponSpeedUpIcon.SetActive(_active);
            }
        }
        public void SetWeaponSpeedUpAnimation(int _status) //_status:0為idle, _status:1為加速(放大)
        {
            if (m_WeaponSpeedUpIconAnimator == null)
            {
                return;
            }

            // Only 0 (idle) and 1 (speed-up) are written to the animator's State parameter; other
            // values leave it as it was.
            switch (_status)
            {
                case 0:
                    m_WeaponSpeedUpIconAnimator.SetInteger("State", 0);
                    break;
                case 1:
                    m_WeaponSpeedUpIconAnimator.SetInteger("State", 1);
                    break;
            }
        }

        void OnDestroy()
        {
            // Input handlers are removed only while the input controller exists; removing a
            // handler that was never added has no effect on a C# event.
            if (InputController.Instance != null)
            {
                InputController.Instance.MouseRightBtnDown -= OnMouseRightBtnDown;
                InputController.Instance.MouseRightBtnUp -= OnMouseRightBtnUp;
            }
            ValriZo.GameClient.Instance.getPlayerSystem().OnInitPlayerAction -= OnInitPlayerSetting;

            if (m_ProfileBoard != null)
            {
                m_ProfileBoard.Event_CloseProfile -= OnProfileClose;
            }
        }
    }
}
