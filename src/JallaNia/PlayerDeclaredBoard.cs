/*
 * Runs a pooled board that announces one player's special-skill win. Show runs Init, which picks
 * the language variant, scale and animation listeners, then starts the entry animation and
 * schedules the narrow state; animation events then call OnSmallizeStart, OnStartCounter and
 * HideFinished. Winnings arrive through ShowMoneyText, or as per-fish entries that
 * AddUpdateMoneyToList queues and Update releases into UpdateMoneyText once their delays expire.
 * Both paths tween m_CurrentCoin toward a target through UpdateMoney. When scrolling ends,
 * WaitToHide leads to Hide and then HideFinished, which credits m_FinalCoin to the seat HUD,
 * raises Event_HideFinished or deactivates, and resets the board for reuse. The KingTaco, ZalneLin
 * and GemFish settings change placement, sound and timing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValriZo;
using ALLAVEX;

namespace JallaNia
{
    /// <summary>
    /// Pooled so one instance is reused across shows, which is why listener wiring and anchor
    /// capture are guarded by flags, and why Reset clears all per-show state.
    /// </summary>
    public class PlayerDeclaredBoard : IPoolObeject
    {
        /// <summary>
        /// Init and OnSmallizeStart check for SerialDrill: another player's board goes straight to
        /// its seat anchor, and the main player's board plays a catch sound when it shrinks.
        /// </summary>
        public ESkillType m_DeclaredBoardType = ESkillType.None;

        //Event
        public System.Action Event_AnimationFinished;
        /// <summary>
        /// When a handler is set, HideFinished calls it with this board instead of deactivating the
        /// GameObject itself.
        /// </summary>
        public System.Action<PlayerDeclaredBoard> Event_HideFinished;

        [SerializeField]
        protected Animator          m_Animator;
        [SerializeField]
        protected Text              m_MoneyText;
        [SerializeField]
        private Font m_MoneyFont;
        [SerializeField]
        private Font m_OtherFont;
        [SerializeField]
        protected Transform         m_AddMoneyPos;
        /// <summary>
        /// Holds the absolute x and y of the add-money anchor, so the mirroring in Show always
        /// starts from positive offsets and a mirrored position from an earlier show never carries
        /// over.
        /// </summary>
        protected Vector3           m_OriginalAddMoney;
        /// <summary>
        /// Makes sure the anchor offset is captured only on the first Init, before any show has
        /// mirrored it.
        /// </summary>
        private bool                m_IsOriginalAddMoneySaved = false;

        [NonSerialized]
        public bool IsMainPlayer = false;
        [NonSerialized]
        public bool IsHaveScore = false;

        /// <summary>
        /// Indexed by sound tier minus one (0 to 3) when a final scroll completes, so it needs an
        /// entry for every tier that ScrollingMoney can reach.
        /// </summary>
        [SerializeField]
        private List<float> m_WaitCloseTimeList; // 聽音樂多久關閉
        /// <summary>
        /// Init treats indexes 0 to 3 as the CHT, CHS, EN and JP variants and activates exactly one
        /// of them.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_LangObj;
        /// <summary>
        /// Uses the same order as m_LangObj; GetSpriteLang reads it only when there are no language
        /// objects.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_LangSprite;

        /// <summary>
        /// Copied into isFirstHide on every Init, so when set, the board is hidden the first time
        /// it shrinks in each show.
        /// </summary>
        [SerializeField]
        private bool m_FirstHide = false;
        /// <summary>
        /// Consumed by OnSmallizeStart and ShowGemFishDeclarePos, which deactivate the object once
        /// and then clear it.
        /// </summary>
        private bool isFirstHide = false;
        /// <summary>
        /// Set once the board has been moved to its seat anchor by OnSmallizeStart or
        /// ShowGemFishDeclarePos.
        /// </summary>
        public bool isOnSmallizeStart = false;
        /// <summary>
        /// Set by WaitToHide just before a KingTaco board takes the immediate hide path.
        /// </summary>
        public bool isFinish = false;
        /// <summary>
        /// For feature kills the board keeps full scale, never receives IsNarrow, and another
        /// player's board is not repositioned when it shrinks.
        /// </summary>
        private bool m_isFeatureKill = false;
        /// <summary>
        /// When set, an animated Hide also sends the reward request.
        /// </summary>
        private bool m_isReward = false;

        /// <summary>
        /// Pending per-fish increments; each Update counts their delays down and passes an expired
        /// entry to UpdateMoneyText.
        /// </summary>
        protected List<DeclaredBoardUpdateData> m_UpdateDataList = new List<DeclaredBoardUpdateData>();
        /// <summary>
        /// Set once money has started scrolling. It stops a queued entry from re-showing the board,
        /// and makes SetDeclaredBoardFinalCoin keep the displayed value instead of resetting it.
        /// </summary>
        protected bool  m_Scrolling = false;
        /// <summary>
        /// Keeps HideFinished from crediting the HUD twice in one show; Show and Reset clear it.
        /// </summary>
        public bool     m_IsGivePlayerCoin = false;

        /// <summary>
        /// Lifetime in seconds after Show before Update force-kills the board; SetExistTime
        /// overrides the 90-second default.
        /// </summary>
        private float   m_ExistTime = 90f;

        protected bool  m_IsShowingMoneyText = false;
        /// <summary>
        /// Chooses the result sound tier and the close delay in ScrollingMoney.
        /// </summary>
        protected int   m_TotalOdds = 0;
        /// <summary>
        /// The value currently displayed. UpdateMoney writes it on every tween step, so each new
        /// tween starts from where the last one stopped.
        /// </summary>
        protected double m_CurrentCoin = 0;
        /// <summary>
        /// Running sum of the increments applied so far; Update compares it with m_FinalCoin to
        /// tell whether an entry is the last one.
        /// </summary>
        protected double m_TargetCoin = 0;
        /// <summary>
        /// Server total for the win, credited to the player's HUD in HideFinished when it is
        /// positive.
        /// </summary>
        protected double m_FinalCoin = 0;
        /// <summary>
        /// Listeners are added to the AnimationEvents only once per instance, because pooled reuse
        /// calls Init on every show.
        /// </summary>
        protected bool m_IsAddEventInAnimation = false;
        protected bool m_IsFinal = false;
        /// <summary>
        /// Fish ids whose money AddUpdateMoneyToList accepts; AddDieFishIDToList fills it and Reset
        /// clears it.
        /// </summary>
        protected List<int> m_DieFishIdList;

        protected int   m_LangID;
        protected int   m_SeatID;
        protected int   m_SkillTypeID;

        /// <summary>
        /// While this reference is non-null, Hide returns without hiding; Kill and WaitToHide null
        /// it first.
        /// </summary>
        protected Tween m_ScrollingTween;
        protected Tween m_HideTween;
        private Tween m_WaitToShowMoney;
        /// <summary>
        /// At most one delayed pop and add-money spawn is pending at a time; the reference is
        /// cleared when it fires.
        /// </summary>
        protected Tween m_DelayJumpMoney;
        /// <summary>
        /// Non-null while the text pop scale tween is running, so onScrollCompleted does not start
        /// a second pop.
        /// </summary>
        protected Tween m_JumpMoney;
        protected AnimationEvents m_AniEvents;

        /// <summary>
        /// Shared id of the delayed narrow call. Because it is a constant string, killing by it in
        /// OnDestroy stops the pending narrow call of every board, not only this one's.
        /// </summary>
        private const string m_WaitToNarrowKey = "Narrowing";
        /// <summary>
        /// Added to the caller's NarrowDelayTime, so the narrow state never starts during the first
        /// second of the entry animation.
        /// </summary>
        private const float m_FirstShowDuration = 1f;
        /// <summary>
        /// Created fresh in Show. Kill and Update null it so the lifetime check fires only once.
        /// </summary>
        private Timer m_Timer;

        public int SeatID
        {
            get
            {
                return m_SeatID;
            }
        }

        public int SkillType
        {
            get
            {
                return m_SkillTypeID;
            }
        }

        /// <summary>
        /// HideFireStormText shows this when passed true and hides it when passed false.
        /// </summary>
        [SerializeField]
        private GameObject m_FireStormFreeGameText = null;

        /// <summary>
        /// Removes the listeners that Init or ZalneLinFishBoardSetting added, and kills pending
        /// tweens so their callbacks never reach a destroyed object.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (m_AniEvents != null)
            {
                if (m_AniEvents.AnimationCenter != null && m_AniEvents.AnimationCenter.Count > 0)
                {
                    for (int i = 0; i < m_AniEvents.AnimationCenter.Count; i++)
                    {
                        m_AniEvents.AnimationCenter[i].RemoveAllListeners();
                    }
                }
                if (m_AniEvents.AnimationEnd != null)
                {
                    m_AniEvents.AnimationEnd.RemoveAllListeners();
                }
            }

            DOTween.Kill(m_ScrollingTween);
            DOTween.Kill(m_HideTween);
            DOTween.Kill(m_WaitToNarrowKey);
            DOTween.Kill(m_WaitToShowMoney);
            DOTween.Kill(m_DelayJumpMoney);
            DOTween.Kill(m_JumpMoney);
        }

        /// <summary>
        /// Prepares the board for a show. Show calls it after storing the seat, language and
        /// feature-kill fields, because the scale and sprite choices here read them.
        /// </summary>
        protected virtual void Init()
        {
            // Fresh lists each show, so queued increments and accepted fish ids from an earlier
            // show cannot leak into this one.
            m_UpdateDataList = new List<DeclaredBoardUpdateData>();
            m_DieFishIdList = new List<int>();
            if (m_Animator == null)
            {
                m_Animator = GetComponentInChildren<Animator>();
            }
            if (m_MoneyText == null)
            {
                m_MoneyText = GetComponentInChildren<Text>();
            }

            // Boards with language objects switch variants; boards without them swap the sprites
            // under Foreground/w instead.
            if (m_LangObj.Count > 0)
            {
                GameObject _LangObj = null;

                // Any unlisted language falls back to the EN variant at index 2.
                switch (LanguageManager.Instance.GetLanguage())
                {
                    case "CHT":
                        m_LangObj[0].SetActive(true);
                        m_LangObj[1].SetActive(false);
                        m_LangObj[2].SetActive(false);
                        m_LangObj[3].SetActive(false);
                        _LangObj = m_LangObj[0];
                        break;
                    case "CHS":
                        m_LangObj[0].SetActive(false);
                        m_LangObj[1].SetActive(true);
                        m_LangObj[2].SetActive(false);
                        m_LangObj[3].SetActive(false);
                        _LangObj = m_LangObj[1];
                        break;
                    case "EN":
                        m_LangObj[0].SetActive(false);
                        m_LangObj[1].SetActive(false);
                        m_LangObj[2].SetActive(true);
                        m_LangObj[3].SetActive(false);
                        _LangObj = m_LangObj[2];
                        break;
                    case "JP":
                        m_LangObj[0].SetActive(false);
                        m_LangObj[1].SetActive(false);
                        m_LangObj[2].SetActive(false);
                        m_LangObj[3].SetActive(true);
                        _LangObj = m_LangObj[3];
                        break;
                    default:
                        m_LangObj[0].SetActive(false);
                        m_LangObj[1].SetActive(false);
                        m_LangObj[2].SetActive(true);
                        m_LangObj[3].SetActive(false);
                        _LangObj = m_LangObj[2];
                        break;
                }
                // Another player's board starts at half size, or full size for a feature kill, and
                // moves straight to its seat anchor. The main player's board stays full size until
                // the animation event shrinks it.
                if (!IsMainPlayer)
                {
                    if (m_isFeatureKill)
                    {
                        transform.localScale = Vector3.one;
                    }
                    else
                    {
                       transform.localScale = Vector3.one * 0.5f;
                    }
                    OnSmallizeStart();
                }
                else
                {
                    transform.localScale = Vector3.one;
                }
                // The main player gets the "Effect" child and other seats get "Effect_s"; exactly
                // one of them is active.
                _LangObj.FindChild("Effect").SetActive(IsMainPlayer);
                _LangObj.FindChild("Effect_s").SetActive(!IsMainPlayer);
            }
            else
            {
                // The ShowAwardsUI parent is used only when m_LangSprite is empty, to supply the
                // special-fish sprite for m_LangID.
                ShowAwardsUI _ui = GetComponentInParent<ShowAwardsUI>();
                Transform root = m_Animator.transform.Find("Foreground");
                if (root != null)
                {
                    Transform WWin = root.Find("w");
                    if (WWin != null)
                    {
                        var imageList = WWin.GetComponentsInChildren<Image>();
                        for (int i = 0; i < imageList.Length; i++)
                        {
                            if (m_LangSprite.Count > 0)
                            {
                                imageList[i].sprite = GetSpriteLang();
                            }
                            else
                            {
                                imageList[i].sprite = _ui.GetSpecialFishSprite(m_LangID);// set sprite
                            }
                            // Resizes each image to its new sprite, since the language sprites can
                            // differ in size.
                            imageList[i].SetNativeSize();
                        }
                    }
                }
            }

            // Another player's SerialDrill board also jumps to its anchor here, so on boards with
            // language objects OnSmallizeStart runs twice in one Init.
            if(m_DeclaredBoardType == ESkillType.SerialDrill && !IsMainPlayer)
            {
                OnSmallizeStart();
            }

            if (m_AddMoneyPos != null && !m_IsOriginalAddMoneySaved)
            {
                // Stores absolute values, for example a local position of (-40, 25, 0) is saved as
                // (40, 25, 0), so the per-seat mirroring in Show decides the signs.
                m_OriginalAddMoney = new Vector3(Math.Abs(m_AddMoneyPos.transform.localPosition.x), Math.Abs(m_AddMoneyPos.transform.localPosition.y), m_AddMoneyPos.transform.localPosition.z);
                m_IsOriginalAddMoneySaved = true;
            }

            // Uses a child AnimationEvents when there is one and otherwise adds one to this
            // object; the animation clips drive the board through these events.
            m_AniEvents = GetComponentInChildren<AnimationEvents>();
            if (m_AniEvents == null)
            {
                m_AniEvents = gameObject.AddComponent<AnimationEvents>();
            }
            if (!m_IsAddEventInAnimation)
            {
                // Appends two center events. Index 0 shrinks the board to its seat and index 1
                // starts the counter, while the end event finishes the hide.
                m_AniEvents.AnimationCenter.Add(new UnityEngine.Events.UnityEvent());
                m_AniEvents.AnimationCenter.Add(new UnityEngine.Events.UnityEvent());
                m_AniEvents.AnimationCenter[0].AddListener(this.OnSmallizeStart);
                m_AniEvents.AnimationCenter[1].AddListener(this.OnStartCounter);
                m_AniEvents.AnimationEnd.AddListener(HideFinished);
                m_IsAddEventInAnimation = true;
            }

            // Re-armed each show so the first-hide behaviour applies once per show.
            this.isFirstHide = m_FirstHide;
            // Coin-jump sounds stay off until ScrollingMoney or OnStartCounter enables them for
            // this show.
            this.m_TacoJumpMoneySoundSwitch = false;
            this.m_ZalneLinJumpMoneySoundSwitch = false;
        }
        /// <summary>
        /// Picks the sprite in the same language order as m_LangObj; EN and any unknown language
        /// use index 2.
        /// </summary>
        private Sprite GetSpriteLang()
        {
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT":
                    return m_LangSprite[0];
                case "CHS":
                    return m_LangSprite[1];
                case "JP":
                    return m_LangSprite[3];
                default:
                    return m_LangSprite[2];
            }
        }

        /// <summary>
        /// Takes effect for the next lifetime check in Update, measured from the timer that Show
        /// started.
        /// </summary>
        public void SetExistTime(float t)
        {
            m_ExistTime = t;
        }

        /// <summary>
        /// Returns the board to its pooled state. The object is activated around the animator calls
        /// and deactivated again, so it leaves Reset inactive, in Idle, with all parameters
        /// cleared.
        /// </summary>
        public virtual void Reset()
        {
            gameObject.SetActive(true);
            m_Animator.SetBool("IsMainPlayer", false);
            m_Animator.SetBool("IsHaveScore", false);
            m_Animator.SetBool("IsNarrow", false);
            m_Animator.SetBool("IsEnd", false);
            //特殊烤盤
            m_Animator.SetBool("HitTrigger", false);
            // A seat of -1 matches no seat-specific transition.
            m_Animator.SetInteger("Seat", -1);
            m_Animator.Play("Idle");
            gameObject.SetActive(false);

            IsMainPlayer = false;
            IsHaveScore = false;
            m_Scrolling = false;
            m_IsFinal = false;
            m_IsGivePlayerCoin = false;

            m_CurrentCoin = 0;
            m_TargetCoin = 0;
            m_FinalCoin = 0;
            m_UpdateDataList.Clear();
            m_DieFishIdList.Clear();
            // Cleared here; nothing else in the class reads it.
            isIntial = false;

            // Clears the displayed amount so a reused board does not show the previous win.
            m_MoneyText.text = "0";

            // Re-centres the anchors, which OnSmallizeStart had copied from a seat anchor.
            this.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            this.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        }

        /// <summary>
        /// Show
        /// </summary>
        /// <param name="SeatID">Seat index number</param>
        /// <param name="LangID">Language index number</param>
        /// <param name="AudioName">Open Audio name</param>
        /// <param name="NarrowDelayTime">Change to narrow delay time</param>
        public virtual void Show(int SeatID, int LangID, string AudioName, float NarrowDelayTime, int SkillType , bool IsFeatureKill = false , bool IsReward = false)
        {
            // These must be stored before Init, which reads m_isFeatureKill and m_LangID.
            m_LangID = LangID;
            m_SeatID = SeatID;
            m_SkillTypeID = SkillType;
            m_isFeatureKill = IsFeatureKill;
            m_isReward = IsReward;
            Init();
            m_IsGivePlayerCoin = false;
            // A KingTaco board flattens its animator's z scale. Another player's board starts
            // invisible at scale zero with its move particles off, until OnSmallizeStart sets
            // 0.65, and the main player's board enlarges to 1.3.
            if (m_IsKingTacoDeclareBoard)
            {
                m_Animator.transform.localScale = new Vector3(1, 1, 0);
                if (!this.IsMainPlayer)
                {
                    transform.localScale = Vector3.zero;
                    GameObject MoveEffectObj = transform.Find("ParticleMove").gameObject;
                    if (MoveEffectObj)
                    {
                        MoveEffectObj.SetActive(false);
                    }
                }
                else
                {
                    transform.localScale = new Vector3(1.3f, 1.3f, 0);
                }
            }

            // INTO starts the entry animation; the Seat value lets the controller pick the
            // seat-specific path.
            m_Animator.SetTrigger("INTO");
            m_Animator.SetBool("IsMainPlayer", IsMainPlayer);
            m_Animator.SetBool("IsHaveScore", false);
            m_Animator.SetInteger("Seat", SeatID);

            // Starts the lifetime that Update checks against m_ExistTime.
            m_Timer = new Timer();
            m_Timer.Reset();

            if (m_MoneyFont != null && m_OtherFont != null)
            {
                m_MoneyText.font = IsMainPlayer ? m_MoneyFont : m_OtherFont;
            }

            // Mirrors the add-money anchor toward the screen centre from each seat, relative to
            // the main player's side. With the main player on seat 0 and SeatID 3, fixDir is (-1,
            // -1), so a saved (40, 25) becomes (-40, -35), including the extra 10 downward.
            if (m_AddMoneyPos != null)
            {
                Vector2 fixDir = Vector2.one;
                if (GameClient.Instance.getGameSystem().getMainPlayerSeat() >= 2)
                {
                    if (SeatID == 0 || SeatID == 2)
                    {
                        fixDir.x = -1;
                    }
                    if (SeatID == 0 || SeatID == 1)
                    {
                        fixDir.y = -1;
                    }
                }
                else
                {
                    if (SeatID == 1 || SeatID == 3)
                    {
                        fixDir.x = -1;
                    }
                    if (SeatID == 2 || SeatID == 3)
                    {
                        fixDir.y = -1;
                    }
                }
                //fix add money position by seat

                m_AddMoneyPos.transform.localPosition = new Vector3(m_OriginalAddMoney.x * fixDir.x, m_OriginalAddMoney.y * fixDir.y + (fixDir.y < 0 ? -10 : 0), m_OriginalAddMoney.z);
            }

            if (!string.IsNullOrEmpty(AudioName) && AudioManager.Instance != null)
            {
                // The opening sound plays at full volume for the main player's seat and at 0.4 for
                // other seats.
                AudioManager.Instance.PlaySound(AudioName, false, m_SeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat() ? 1 : 0.4f);
            }

            // Sets IsNarrow after NarrowDelayTime plus one second, independent of time scale,
            // except on feature-kill boards, which never narrow.
            DOVirtual.DelayedCall(NarrowDelayTime +  m_FirstShowDuration , () => 
            {
                if(!m_isFeatureKill)
                {
                    m_Animator.SetBool("IsNarrow", true);
                }
            },true).SetId(m_WaitToNarrowKey);
        }
        /// <summary>
        /// A lighter form of Show: it stores the same fields and runs Init, but sets only the seat,
        /// timer and font, with no entry trigger, opening sound, narrow call or add-money
        /// mirroring.
        /// </summary>
        public virtual void FeatureKillDragonShow(int SeatID, int LangID, string AudioName, float NarrowDelayTime, int SkillType , bool IsFeatureKill = false )
        {
            m_LangID = LangID;
            m_SeatID = SeatID;
            m_SkillTypeID = SkillType;
            m_isFeatureKill = IsFeatureKill;
            Init();
            m_Animator.SetInteger("Seat", SeatID);
            
            m_Timer = new Timer();
            m_Timer.Reset();

            if (m_MoneyFont != null && m_OtherFont != null)
            {
                m_MoneyText.font = IsMainPlayer ? m_MoneyFont : m_OtherFont;
            }
        }
        /// <summary>
        /// Closes the board either by animation, where the IsEnd state's end event calls
        /// HideFinished, or at once.
        /// </summary>
        public virtual void Hide(bool IsAnimation = true)
        {
            // For the main player, achievement sale data is requested whenever a hide is
            // attempted, even one that the scroll guard below refuses.
            if (GameClient.Instance.GetAchievementFlag && this.IsMainPlayer)
            {
                BuyCtrl.Instance.GetFishHunterAchievementSaleData();
            }
            // A hide is refused while a scroll tween is held, so callers that must close, such as
            // Kill and WaitToHide, null the tween first.
            if(m_ScrollingTween != null)
            {
                return;
            }
            if (!IsAnimation)
            {
                // An immediate KingTaco hide enables its board animator, plays the coin sound, and
                // after 2.5 seconds clears the number UI before finishing. Other boards finish at
                // once.
                if (m_IsKingTacoDeclareBoard)
                {
                    if (m_KingTacoboardAnimator)
                    {
                        m_KingTacoboardAnimator.enabled = true;
                    }
                    AudioManager.Instance.PlayOneShot("34_coinjump_c_other", 1f);

                    DOVirtual.DelayedCall(2.5f, () =>
                    {
                        m_MoneyText.text = string.Empty;
                        if (this.m_KingTacoNumberBG != null)
                        {
                            this.m_KingTacoNumberBG.transform.localScale = Vector3.zero;
                        }
                        if (this.m_KingTacoNumber != null)
                        {
                            this.m_KingTacoNumber.FindChild("Root").GetComponent<Animator>().SetBool("MoneyScale", false);
                            this.m_KingTacoNumber.SetActive(false);
                        }
                        if (m_KingTacoboardAnimator)
                        {
                            m_KingTacoboardAnimator.enabled = false;
                        }
                        HideFinished();
                    }, isTimeScaleIndependent: true);
                }
                else
                {
                    HideFinished();
                }
            }
            else
            {
                // The animated path plays the ZalneLin pass sound for the main player, starts the
                // end animation, and is the only path that sends the reward request.
                if (m_ZalneLinBoardLv.Count > 0 && IsMainPlayer)
                {
                    AudioManager.Instance.PlayOneShot("08_Zalnelin_ bonus_pass", 1f);
                }
                m_Animator.SetBool("IsEnd", true);
                if (this.m_isReward)
                {
                    this.SendRewardCMD(m_isReward);
                }
            }
        }
        /// <summary>
        /// Closes like Hide but without the scroll guard, achievement fetch, sounds, reward request
        /// or KingTaco handling.
        /// </summary>
        public void HideFireBoard(bool IsAnimation = true)
        {
            if (!IsAnimation)
            {
                HideFinished();
            }
            else
            {
                m_Animator.SetBool("IsEnd", true);
            }
        }
        /// <summary>
        /// Force-closes the board. The scroll tween is killed and nulled so that Hide(false) is not
        /// refused, and the timer is dropped so Update cannot kill it again.
        /// </summary>
        public void Kill()
        {
            if (GameClient.Instance.GetAchievementFlag && this.IsMainPlayer)
            {
                BuyCtrl.Instance.GetFishHunterAchievementSaleData();
            }
            DOTween.Kill(m_ScrollingTween);
            m_ScrollingTween = null;

            Hide(false);

            m_Timer = null;
        }

        /// <summary>
        /// Final step of every hide. It credits the win once, notifies the owner, then resets the
        /// board for reuse.
        /// </summary>
        protected virtual void HideFinished()
        {
            if (!m_IsGivePlayerCoin && PlayerUIManager.Instance != null)
            {
                // Only a positive final total is credited. The HUD coin update is delayed 0.5
                // seconds, and in PK level the PK coin is updated too.
                if (m_FinalCoin > 0)
                {
                    PlayerUIManager.Instance.DoDelayHUDCoin(m_FinalCoin, m_SeatID, 0.5f);
                    if (GameLogic_Lobby.Instance && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
                    {
                        PlayerUIManager.Instance.UpdataPKCoin(m_FinalCoin, m_SeatID, 0.5f);
                    }
                }

                m_IsGivePlayerCoin = true;
            }

            // Stops a pending WaitToHide call so it cannot start another Hide on a board that has
            // already finished.
            if (m_HideTween != null && DOTween.IsTweening(m_HideTween))
            {
                DOTween.Kill(m_HideTween);
            }

            if (Event_HideFinished != null)
            {
                Event_HideFinished(this);
            }
            else
            {
                gameObject.SetActive(false);
            }
            // Reset deactivates the object, so the board goes back to the pool hidden.
            Reset();
            if (gameObject.activeInHierarchy)
            {
                Despawn(true);
            }
        }

        /// <summary>
        /// Ignored when there is no money text. Otherwise it either tweens to Target with a
        /// floating increment of UpdateVal or writes Target at once.
        /// </summary>
        public void SetMoneyText(double Target, double UpdateVal, bool IsScrolling = false, float ScrollingTime = 3f, bool IsEnd = true)
        {
            if (m_MoneyText == null)
            {
                return;
            }
            if (IsScrolling)
            {
                ScrollingMoney(Target, UpdateVal, ScrollingTime, IsEnd);
            }
            else
            {
                UpdateMoney(Target);
            }
        }

        /// <summary>
        /// Starts the money display for a single known win. A win of zero or less closes the board
        /// after 1.5 seconds; a positive win shows m_CurrentCoin now or after ScrollingDelay.
        /// </summary>
        public void ShowMoneyText(double Current,double WinMoney, int TotalOdds, bool IsScrolling = false, float ScrollingDelay = 0)
        {
            Debug.LogError("ShowMoneyText Current " + Current + " winmoney " + WinMoney + " TotalOdds " + TotalOdds + " IsScrolling " + IsScrolling + " ScrollingDelay " + ScrollingDelay);

            m_CurrentCoin = Current;
            m_TargetCoin = WinMoney;
            m_TotalOdds = TotalOdds;
            m_Scrolling = IsScrolling;
            IsHaveScore = true;
            
            if (WinMoney > 0)
            {
                if (ScrollingDelay > 0)
                {
                    // A delayed show that is still pending is paused before the new one is
                    // scheduled, so only the latest fires.
                    if (m_WaitToShowMoney != null && DOTween.IsTweening(m_WaitToShowMoney))
                    {
                        DOTween.Pause(m_WaitToShowMoney);
                    }
                    m_WaitToShowMoney = DOVirtual.DelayedCall(ScrollingDelay, () =>
                    {
                        SetShowMoneyAndScrolling();
                    },true);
                }
                else
                {
                    SetShowMoneyAndScrolling();
                }
            }
            else
            {
                WaitToHide(1.5f);
            }
        }
        /// <summary>
        /// Records the server total. Unless scrolling has already begun, the display restarts from
        /// StartMoney.
        /// </summary>
        public virtual void SetDeclaredBoardFinalCoin(double WinMoney, int TotalOdds, double StartMoney = 0)
        {
            if (!m_Scrolling)
            {
                m_CurrentCoin = StartMoney;
            }
            m_FinalCoin = WinMoney;
            m_TotalOdds = TotalOdds;
            m_IsFinal = true;
            // Closes when there is nothing left to count. For example, with WinMoney 500 and both
            // current and target at 500, the board hides after 1.5 seconds; otherwise the
            // remaining queued increments drive the close.
            if (WinMoney <= 0 || (m_CurrentCoin == m_FinalCoin && m_TargetCoin == m_FinalCoin))
            {
                WaitToHide(1.5f);
            }
        }

        /// <summary>
        /// Adds one increment to the running target and scrolls to it. With the target at 200 and
        /// UpdateWin 50, the text tweens to 250 and the floating text shows 50. Zero or negative
        /// increments are ignored.
        /// </summary>
        public void UpdateMoneyText(double UpdateWin, float ScrollTime = 0.5f, bool IsEnd = false)
        {
            if (UpdateWin <= 0)
            {
                return;
            }
            m_TargetCoin += UpdateWin;

            if (m_TargetCoin > 0)
            {
                SetMoneyText(m_TargetCoin, UpdateWin, true, ScrollTime, IsEnd);
            }
            else
            {
                WaitToHide(1.5f);
            }
            m_Scrolling = true;
        }

        /// <summary>
        /// Queues money from one fish. Only ids recorded by AddDieFishIDToList, or id 0, are
        /// accepted.
        /// </summary>
        public void AddUpdateMoneyToList(double money, int FishID, float DelayTime = 0 ,float ScrollTime = 0.5f, bool IsSmaillFish = false)
        {
            if (m_DieFishIdList.IndexOf(FishID) == -1 && FishID != 0)
            {
                return;
            }

            // The first accepted entry before any scrolling also makes the board show its score.
            if (m_UpdateDataList.Count == 0 && !m_Scrolling)
            {
                IsHaveScore = true;
                SetShowMoneyAndScrolling();
            }

            bool didFind = false;
            for (int i = 0; i < m_UpdateDataList.Count; ++i)
            {
                // Small-fish entries whose delays are within 0.1 seconds are merged. Amounts of 30
                // and 20 with delays 0.5 and 0.55 become one entry of 50 that scrolls once.
                if (IsSmaillFish && m_UpdateDataList[i].DataIsSmallFiah
                    && Mathf.Abs(m_UpdateDataList[i].UpdateDelayTime - DelayTime) < 0.1f)
                {
                    m_UpdateDataList[i].UpdateMoney += money;
                    didFind = true;
                    break;
                }
            }

            if (!didFind)
            {
                DeclaredBoardUpdateData data = new DeclaredBoardUpdateData(money, DelayTime, ScrollTime, IsSmaillFish);
                m_UpdateDataList.Add(data);
            }
        }

        /// <summary>
        /// Must be called before that fish's AddUpdateMoneyToList, otherwise its money is dropped.
        /// </summary>
        public void AddDieFishIDToList(int DieFishID)
        {
            m_DieFishIdList.Add(DieFishID);
        }

        /// <summary>
        /// Writes the current value without a tween, then passes IsHaveScore to the animator so the
        /// score state appears.
        /// </summary>
        protected virtual void SetShowMoneyAndScrolling()
        {
            SetMoneyText(m_CurrentCoin, 0, false, 3f, true);
            m_Animator.SetBool("IsHaveScore", IsHaveScore);
        }

        /// <summary>
        /// Tweens the displayed value from m_CurrentCoin to _val, then pops the text and spawns the
        /// floating increment.
        /// </summary>
        protected virtual void ScrollingMoney(double _val, double _updateval , float ScrollingTime = 3f, bool IsEnd = true)
        {
            // The earlier tween is only paused; its reference is replaced below, or killed when
            // the target is zero.
            if (m_ScrollingTween != null)
            {
                DOTween.Pause(m_ScrollingTween);
            }

            // A target of zero cancels scrolling and closes the board after 1.5 seconds.
            if (_val == 0)
            {
                DOTween.Kill(m_ScrollingTween);
                m_ScrollingTween = null;
                WaitToHide(1.5f);
                return;
            }
            
            int _AudioId = 1;
            // The tier comes from total odds: 0 to 60 gives 1, 61 to 150 gives 2, 151 to 250 gives
            // 3, and 251 or more gives 4. Only the main player's final scroll leaves tier 1, so
            // odds of 120 give tier 2 and the close wait m_WaitCloseTimeList[1].
            if (IsMainPlayer && IsEnd)
            {
                if (m_TotalOdds >= 0 & m_TotalOdds <= 60)
                {
                    _AudioId = 1;
                }
                else if (m_TotalOdds >= 61 & m_TotalOdds <= 150)
                {
                    _AudioId = 2;
                }
                else if (m_TotalOdds >= 151 & m_TotalOdds <= 250)
                {
                    _AudioId = 3;
                }
                else if (m_TotalOdds >= 251)
                {
                    _AudioId = 4;
                }

                if(!m_IsKingTacoDeclareBoard && m_ZalneLinBoardLv.Count <0)
                {
                    AudioManager.Instance.PlayOneShot("25_bonus_result" + _AudioId, 1f);
                }
            }
            // A KingTaco board always takes 2 seconds and its tween is not stored in
            // m_ScrollingTween. When it completes, the number's MoneyScale is set and the board
            // closes after 2 seconds.
            if (this.m_IsKingTacoDeclareBoard)
            {
                this.m_TacoJumpMoneySoundSwitch = true;
                DOTween.To(() => m_CurrentCoin, UpdateMoney, _val, 2f).OnComplete(() =>
                {
                    if (this.m_KingTacoNumber != null)
                    {
                        this.m_KingTacoNumber.FindChild("Root").GetComponent<Animator>().SetBool("MoneyScale", true);
                    }

                    WaitToHide(2f);
                });
            }
            else
            {
                // Only a final scroll schedules the close, using the tier's wait time;
                // intermediate increments keep the board open.
                m_ScrollingTween = DOTween.To(() => m_CurrentCoin, UpdateMoney, _val, ScrollingTime).OnComplete(() =>
                {
                    if (IsEnd)
                    {
                        WaitToHide(m_WaitCloseTimeList[_AudioId - 1]);
                    }
                });
            }
            // With no scroll time, the pop and the floating text happen at once. Otherwise they
            // wait for ScrollingTime, and calls made while one is pending add no second pop or
            // floating text. The floating text appears only for scrolls shorter than one second
            // and is marked as another player's when the seat is not the main one.
            if(ScrollingTime == 0)
            {
                onScrollCompleted();
                JumpMoney(_updateval, !(SeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()), ScrollingTime < 1);
            }
            else if (m_DelayJumpMoney == null) 
            {
                m_DelayJumpMoney = DOVirtual.DelayedCall(ScrollingTime, onScrollCompleted,true).OnComplete(() =>
                {
                    JumpMoney(_updateval, !(SeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()), ScrollingTime < 1);
                    m_DelayJumpMoney = null;
                });
            }
        }

        /// <summary>
        /// Chains up to three tweens through state. State 1 tweens start to end, then state 2 goes
        /// to half of finalEndMoney in 0.5 seconds, then state 3 goes to finalEndMoney in 0.25
        /// seconds, then the number scales, the top result sound plays and the board closes. With a
        /// final of 1000, stages two and three run to 500 and then to 1000.
        /// </summary>
        private void ScrollingTweenMoney(double startMoney, double endMoney, float scrollingTime, double finalEndMoney, int state)
        {
            m_ScrollingTween = DOTween.To(() => startMoney, UpdateMoney, endMoney, scrollingTime).OnComplete(() =>
            {
                switch (state)
                {
                    case 1:
                        startMoney = endMoney;
                        endMoney = finalEndMoney * 0.5;
                        state = 2;
                        ScrollingTweenMoney(startMoney, endMoney, 0.5f, finalEndMoney, state);
                        break;
                    case 2:
                        startMoney = endMoney;
                        endMoney = finalEndMoney;
                        state = 3;
                        ScrollingTweenMoney(startMoney, endMoney, 0.25f, finalEndMoney, state);
                        break;
                    case 3:
                        if (this.m_KingTacoNumber != null)
                        {
                            this.m_KingTacoNumber.FindChild("Root").GetComponent<Animator>().SetBool("MoneyScale", true);
                        }
                        AudioManager.Instance.PlayOneShot("25_bonus_result4", 1f);

                        WaitToHide(1.5f);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Writes the current value and pops the text to its base scale plus 0.4 in 0.01 seconds,
        /// then eases back over 0.25 seconds. If a pop is still running, only the text is updated.
        /// </summary>
        public virtual void onScrollCompleted()
        {
            m_MoneyText.text = m_CurrentCoin.ToString("N0");
            // Text longer than 11 characters uses base scale 0.8. For example "1,234,567,890" has
            // 13 characters.
            float LocalScale = m_MoneyText.text.Length > 11 ? 0.8f : 1f;
            if(m_JumpMoney != null)
            {
                return;
            }
            m_JumpMoney = m_MoneyText.transform.DOScale(LocalScale + 0.4f, 0.01f).OnComplete(() =>
            {
                m_MoneyText.transform.DOScale(LocalScale, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_JumpMoney = null;
                });
            });
        }

        /// <summary>
        /// Spawns the floating add-money text at the add-money anchor, and tells it whether the
        /// anchor lies below the centre, which is the case for seats that Show mirrored downward.
        /// </summary>
        public virtual void JumpMoney(double Money, bool IsOther, bool IsFeature = true)
        {
            if (!IsFeature)
            {
                return;
            }

            SourceManager.Instance.SpawnEffect("AddMoneyText", Vector3.zero, this.transform.rotation, (GameObject moneyText) =>
               {
                   moneyText.GetComponent<AddMoneyText>().init(Money, m_AddMoneyPos.position, m_AddMoneyPos.transform.localPosition.y < 0, IsOther, IsFeature);
               }, m_AddMoneyPos);
        }
        /// <summary>
        /// Setter for every money tween, called once per tween update. Because it also stores
        /// m_CurrentCoin, a following tween or onScrollCompleted picks up the last shown value.
        /// </summary>
        public virtual void UpdateMoney(double Money)
        {
            m_MoneyText.text = Money.ToString("N0");
            Vector3 LocalScale = m_MoneyText.text.Length > 11 ? new Vector3(0.8f, 0.8f) : new Vector3(1f, 1f);
            m_MoneyText.transform.localScale = LocalScale;
            m_CurrentCoin = Money;

            // Coin sounds are throttled by subtracting each frame's deltaTime from a 0.05-second
            // budget, so at most about one plays every 0.05 seconds. The branches are checked in
            // the order KingTaco, ZalneLin, GemFish, and only the main player hears them.
            if (m_IsKingTacoDeclareBoard && this.IsMainPlayer && m_TacoJumpMoneySoundSwitch)
            {
                m_JumpMoneySoundTime -= Time.deltaTime;
                if (m_JumpMoneySoundTime <= 0)
                {
                    this.m_JumpMoneySoundTime = 0.05f;
                    AudioManager.Instance.PlayOneShot("06_Kingcrab_coinjump", 1f);
                }
            }
            else if(m_ZalneLinJumpMoneySoundSwitch && this.IsMainPlayer && m_ZalneLinBoardLv.Count > 0)
            {
                m_JumpMoneySoundTime -= Time.deltaTime;
                if (m_JumpMoneySoundTime <= 0)
                {
                    this.m_JumpMoneySoundTime = 0.05f;
                    AudioManager.Instance.PlayOneShot("06_Kingcrab_coinjump", 1f);
                }
            }
            else if (this.IsMainPlayer && m_IsGemFishDeclareBoard)
            {
                m_JumpMoneySoundTime -= Time.deltaTime;
                if (m_JumpMoneySoundTime <= 0)
                {
                    this.m_JumpMoneySoundTime = 0.05f;
                    AudioManager.Instance.PlayOneShot("06_Kingcrab_coinjump", 1f);
                }
            }
        }

        /// <summary>
        /// Schedules the close independent of time scale. The scroll tween is killed and nulled
        /// inside, so that Hide is not refused by its guard.
        /// </summary>
        protected void WaitToHide(float Delay = 1.5f)
        {
           m_HideTween = DOVirtual.DelayedCall(Delay, () =>
            {
                if (m_ScrollingTween != null)
                {
                    DOTween.Kill(m_ScrollingTween);
                }
                m_ScrollingTween = null;
                
                // KingTaco boards are marked finished and take the immediate path with its
                // 2.5-second cleanup; other boards play the end animation.
                if (m_IsKingTacoDeclareBoard)
                {
                    this.isFinish = true;
                    Hide(false);
                }
                else
                {
                    Hide();
                }

            },true);
        }

        /// <summary>
        /// Fired by the first center animation event, and called directly from Init for other
        /// seats. It moves the board onto the seat's SpecialDeclaredAnchor. If that seat has no
        /// player UI, the board is killed instead.
        /// </summary>
        public void OnSmallizeStart()
        {
            if (isFirstHide)
            {
                this.gameObject.SetActive(false);
            }
            isFirstHide = false;
            PlayerUICtrl target = PlayerUIManager.Instance.GetPlayerUICtrl(m_SeatID);
            if (target == null)
            {
                Kill();
                return;
            }
            GameObject specialDeclaredObj = target.SpecialDeclaredAnchor;
            RectTransform rectTransform = specialDeclaredObj.GetComponent<RectTransform>();
            Vector3 anchorPos = specialDeclaredObj.transform.position;
            // Copies the anchor's anchors, so the board stays attached to the seat's corner; Reset
            // re-centres them.
            this.GetComponent<RectTransform>().anchorMax = rectTransform.anchorMax;
            this.GetComponent<RectTransform>().anchorMin = rectTransform.anchorMin;
            if (IsMainPlayer)
            {
                // The main player's board tweens over 0.2 seconds to 7 units above the anchor,
                // scaled by the UI scale. A KingTaco board instead shrinks to 0.65, sits 20 units
                // above, and sets HitTrigger once the move ends.
                if (this.m_IsKingTacoDeclareBoard)
                {
                    this.transform.DOScale(0.65f, 0.2f);
                    this.transform.DOMove(anchorPos + new Vector3(0, 20f, 0f) * BoundCalculater.UIScale, 0.2f).OnComplete(
                    () =>
                    {
                        m_Animator.SetBool("HitTrigger", true);
                    });
                }
                else if (m_ZalneLinBoardLv.Count > 0)
                {
                    this.transform.DOMove(anchorPos + new Vector3(0f, 7f, 0f) * BoundCalculater.UIScale, 0.2f);
                }
                else
                {
                    this.transform.DOMove(anchorPos + new Vector3(0f, 7f, 0f) * BoundCalculater.UIScale, 0.2f);
                }

                if (m_DeclaredBoardType == ESkillType.SerialDrill)
                {
                    AudioManager.Instance.PlayOneShot("06_Kingoctopus_catch", 1f);
                }
            }
            else
            {
                if (!m_isFeatureKill)
                {
                    // Another player's KingTaco board is placed at once, at 5 units above the
                    // anchor for top seats or 10 for bottom seats, with no UI scale. It is set to
                    // scale 0.65 with the move particles on.
                    if (this.m_IsKingTacoDeclareBoard)
                    {
                        Vector3 dirToCenter;
                        if (target.GetPlayerIsTop())
                        {
                            dirToCenter = new Vector3(0f, 5f, 0f);
                        }
                        else
                        {
                            dirToCenter = new Vector3(0f, 10f, 0f);
                        }
                        GameObject MoveEffectObj = this.transform.Find("ParticleMove").gameObject;
                        if (MoveEffectObj)
                        {
                            MoveEffectObj.SetActive(true);
                        }

                        transform.localScale = new Vector3(0.65f, 0.65f, 1f);
                        transform.position = anchorPos + dirToCenter;

                        m_Animator.SetBool("HitTrigger", true);
                    }
                    else if (m_ZalneLinBoardLv.Count > 0)
                    {
                        this.transform.DOMove(anchorPos + new Vector3(0f, 7f, 0f) * BoundCalculater.UIScale, 0.2f);
                    }
                    else
                    {
                        // Other boards snap onto the anchor with no offset.
                        this.transform.position = anchorPos;
                    }
                }
            }
            if(m_ZalneLinBoardLv.Count > 0 && this.IsMainPlayer)
            {
                AudioManager.Instance.PlayOneShot("07_Zalnelin_bonus_open", 1f);
            }
            this.isOnSmallizeStart = true;
        }

        /// <summary>
        /// Seat placement for GemFish boards: the same first-hide, seat lookup and anchor copy as
        /// OnSmallizeStart, but with a direct snap onto the anchor and no sounds or triggers.
        /// </summary>
        public void ShowGemFishDeclarePos()
        {
            if (isFirstHide)
            {
                this.gameObject.SetActive(false);
            }
            isFirstHide = false;
            PlayerUICtrl target = PlayerUIManager.Instance.GetPlayerUICtrl(m_SeatID);
            if (target == null)
            {
                Kill();
                return;
            }
            GameObject specialDeclaredObj = target.SpecialDeclaredAnchor;
            RectTransform rectTransform = specialDeclaredObj.GetComponent<RectTransform>();
            Vector3 anchorPos = specialDeclaredObj.transform.position;
            this.GetComponent<RectTransform>().anchorMax = rectTransform.anchorMax;
            this.GetComponent<RectTransform>().anchorMin = rectTransform.anchorMin;

            this.transform.position = anchorPos;

            this.isOnSmallizeStart = true;
        }

        /// <summary>
        /// Moves the board to its seat, 7 scaled units up for the main player, and force-resets the
        /// animator and score state. It then reactivates the object, plays INTO_NoMove, and
        /// restores the seat parameter one second later.
        /// </summary>
        public void OnSamllStartToShowMoney(bool isSelf)
        {
            PlayerUICtrl target = PlayerUIManager.Instance.GetPlayerUICtrl(m_SeatID);
            if (target == null)
            {
                Kill();
                return;
            }
            GameObject specialDeclaredObj = target.SpecialDeclaredAnchor;
            RectTransform rectTransform = specialDeclaredObj.GetComponent<RectTransform>();
            Vector3 anchorPos = specialDeclaredObj.transform.position;
            this.GetComponent<RectTransform>().anchorMax = rectTransform.anchorMax;
            this.GetComponent<RectTransform>().anchorMin = rectTransform.anchorMin;

            if (IsMainPlayer)
            {
                this.transform.position = anchorPos + new Vector3(0f, 7f, 0f) * BoundCalculater.UIScale;
            }
            else
            {
                this.transform.position = anchorPos;
            }

            //強迫重置
            m_Animator.SetBool("IsMainPlayer", false);
            m_Animator.SetBool("IsHaveScore", false);
            m_Animator.SetBool("IsNarrow", false);
            m_Animator.SetBool("IsEnd", false);
            m_Animator.SetInteger("Seat", -1);
            m_Animator.Play("Idle");

            IsHaveScore = false;
            m_Scrolling = false;
            m_IsFinal = false;
            m_IsGivePlayerCoin = false;

            if (!this.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(true);
            }

            m_Animator.SetTrigger("INTO_NoMove");
            DOVirtual.DelayedCall(1f, () =>
            {
                m_Animator.SetBool("IsMainPlayer", false);
                m_Animator.SetInteger("Seat", m_SeatID);
            }, true);
        }

        /// <summary>
        /// Fired by the second center animation event. A KingTaco board shows its number object and
        /// hides the money text for 0.1 seconds, and a ZalneLin board enables its coin-jump sound.
        /// </summary>
        public void OnStartCounter()
        {
            if (this.m_KingTacoNumber != null)
            {
                this.m_MoneyText.gameObject.SetActive(false);

                this.m_KingTacoNumber.SetActive(true);
                if (this.IsMainPlayer)
                {
                    AudioManager.Instance.PlayOneShot("06_Kingoctopus_catch", 1f);
                }
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    this.m_MoneyText.gameObject.SetActive(true);
                }, true);
            }

            if (m_ZalneLinBoardLv.Count > 0)
            {
                this.m_ZalneLinJumpMoneySoundSwitch = true;
            }
        }

        /// <summary>
        /// Releases queued increments when their delays expire and enforces the board's lifetime.
        /// </summary>
        protected virtual void Update()
        {
            for (int i = 0; i < m_UpdateDataList.Count; ++i)
            {
                if (m_UpdateDataList[i].UpdateDelayTime > 0)
                {
                    m_UpdateDataList[i].UpdateDelayTime -= Time.deltaTime;
                }
                // An entry applies once its delay has run out, including an entry queued with
                // delay 0.
                if (m_UpdateDataList[i].UpdateDelayTime <= 0)
                {
                    m_UpdateDataList[i].UpdateDelayTime = 0f;

                    // An entry that is the only one left and brings the target exactly to
                    // m_FinalCoin is applied as final. With a final of 1000, a target of 800 and
                    // an entry of 200, it scrolls with IsEnd so the board closes afterwards.
                    if (m_UpdateDataList.Count == 1 && m_FinalCoin == m_TargetCoin + m_UpdateDataList[i].UpdateMoney)
                    {
                        UpdateMoneyText(m_UpdateDataList[i].UpdateMoney, m_UpdateDataList[i].UpdateScrollTime, true);
                    }
                    else
                    {
                        UpdateMoneyText(m_UpdateDataList[i].UpdateMoney, m_UpdateDataList[i].UpdateScrollTime);
                    }

                    // Removes the applied entry and steps the index back, so the entry that shifts
                    // into this slot is not skipped.
                    m_UpdateDataList.RemoveAt(i);
                    i--;
                }
            }

            // The timer is nulled before Kill, so the lifetime expiry triggers only one kill.
            if (m_Timer != null && m_Timer.IsAbove(m_ExistTime, true))
            {
                m_Timer = null;
                Kill();
            }
        }


        public void HideFireStormText(bool Isopen)
        {
            this.m_FireStormFreeGameText.SetActive(Isopen);
        }

        /// <summary>
        /// Mutable so Update can count the delay down in place and small-fish merges can add to the
        /// amount.
        /// </summary>
        public class DeclaredBoardUpdateData
        {
            public double UpdateMoney;
            public float UpdateDelayTime;
            public float UpdateScrollTime;
            public bool DataIsSmallFiah;

            public DeclaredBoardUpdateData(double Money = 0, float Delay = 0,float ScrollTime = 0.5f,bool IsSmallFiah = false)
            {
                UpdateMoney = Money;
                UpdateDelayTime = Delay;
                UpdateScrollTime = ScrollTime;
                DataIsSmallFiah = IsSmallFiah;
            }
        }

        #region kingTaco
        [Header("KingTaco")]
        [SerializeField]
        private bool m_IsKingTacoDeclareBoard = false;

        [SerializeField]
        private float m_KingTacoboardUpdateMoneyTime = 2f;
        /// <summary>
        /// When assigned, this marks the board as counting on the KingTaco number. Its Root child's
        /// Animator receives MoneyScale when the count ends, and the bool is cleared on hide.
        /// </summary>
        [SerializeField]
        private GameObject m_KingTacoNumber;
        [SerializeField]
        private GameObject m_KingTacoNumberBG;
        /// <summary>
        /// Enabled only for the 2.5-second immediate KingTaco hide, then disabled again.
        /// </summary>
        [SerializeField]
        private Animator m_KingTacoboardAnimator;
        /// <summary>
        /// Countdown shared by every coin-jump sound branch in UpdateMoney.
        /// </summary>
        private float m_JumpMoneySoundTime = 0.05f;

        private bool m_TacoJumpMoneySoundSwitch = false;
        #endregion
        public int id = -1;
        public bool isIntial = false;
        #region ZalneLin
        [Header("ZalneLin")]
        [SerializeField]
        private Text ZalneLinBoardOddsText;
        /// <summary>
        /// A non-empty list marks this as a ZalneLin board, which changes its placement, sounds and
        /// event wiring. The level objects are indexed 0 to 3.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_ZalneLinBoardLv;
        [SerializeField]
        private List<Text> m_ZalneLinBoardLvFont;
        private bool m_ZalneLinJumpMoneySoundSwitch = false;
        /// <summary>
        /// One flag per level index, so each level board's AnimationEvents gets listeners only once
        /// across pooled reuse.
        /// </summary>
        private bool[] m_ZalneLinBoardAniEventsInAnimation = new bool[5];
        #endregion
        /// <summary>
        /// Turns on coin-jump sounds for the main player in UpdateMoney.
        /// </summary>
        [SerializeField]
        private bool m_IsGemFishDeclareBoard = false;
        /// <summary>
        /// Chooses the ZalneLin level board from extraType, where 2 and 3, and 4 and above, share a
        /// board. The animator, text and events are rebound to that board, and each level is wired
        /// only once.
        /// </summary>
        public void ZalneLinFishBoardSetting(int odd, int extraType)
        {
            //特殊魚烤盤
            if (m_ZalneLinBoardLv.Count > 0)
            {
                GameObject _LangObj = null;
                // Cleared so the null checks below always rebind to the chosen level instead of
                // keeping the previous board's components.
                this.m_Animator = null;
                this.m_MoneyText = null;

                int _Index = 0;
                switch (extraType)
                {
                    case 0:
                        m_ZalneLinBoardLv[0].SetActive(true);
                        m_ZalneLinBoardLv[1].SetActive(false);
                        m_ZalneLinBoardLv[2].SetActive(false);
                        m_ZalneLinBoardLv[3].SetActive(false);
                        this.ZalneLinBoardOddsText = this.m_ZalneLinBoardLvFont[0];
                        _LangObj = m_ZalneLinBoardLv[0];
                        _Index = 0;
                        break;
                    case 1:
                        m_ZalneLinBoardLv[0].SetActive(false);
                        m_ZalneLinBoardLv[1].SetActive(true);
                        m_ZalneLinBoardLv[2].SetActive(false);
                        m_ZalneLinBoardLv[3].SetActive(false);
                        this.ZalneLinBoardOddsText = this.m_ZalneLinBoardLvFont[1];
                        _LangObj = m_ZalneLinBoardLv[1];
                        _Index = 1;
                        break;
                    case 2:
                    case 3:
                        m_ZalneLinBoardLv[0].SetActive(false);
                        m_ZalneLinBoardLv[1].SetActive(false);
                        m_ZalneLinBoardLv[2].SetActive(true);
                        m_ZalneLinBoardLv[3].SetActive(false);
                        this.ZalneLinBoardOddsText = this.m_ZalneLinBoardLvFont[2];
                        _LangObj = m_ZalneLinBoardLv[2];
                        _Index = 2;
                        break;
                    case 4:
                    case 5:
                        m_ZalneLinBoardLv[0].SetActive(false);
                        m_ZalneLinBoardLv[1].SetActive(false);
                        m_ZalneLinBoardLv[2].SetActive(false);
                        m_ZalneLinBoardLv[3].SetActive(true);
                        this.ZalneLinBoardOddsText = this.m_ZalneLinBoardLvFont[3];
                        _LangObj = m_ZalneLinBoardLv[3];
                        _Index = 3;
                        break;
                    default:
                        m_ZalneLinBoardLv[0].SetActive(false);
                        m_ZalneLinBoardLv[1].SetActive(false);
                        m_ZalneLinBoardLv[2].SetActive(false);
                        m_ZalneLinBoardLv[3].SetActive(true);
                        this.ZalneLinBoardOddsText = this.m_ZalneLinBoardLvFont[3];
                        _LangObj = m_ZalneLinBoardLv[3];
                        _Index = 3;
                        break;
                }

                if (m_Animator == null)
                {
                    m_Animator = _LangObj.GetComponentInChildren<Animator>();
                }
                if (m_MoneyText == null)
                {
                    m_MoneyText = _LangObj.GetComponentInChildren<Text>();
                }

                this.m_AniEvents = _LangObj.GetComponentInChildren<AnimationEvents>();
                if (m_AniEvents == null)
                {
                    m_AniEvents = gameObject.AddComponent<AnimationEvents>();
                }

                if (!this.m_ZalneLinBoardAniEventsInAnimation[_Index])
                {
                    m_AniEvents.AnimationCenter.Add(new UnityEngine.Events.UnityEvent());
                    m_AniEvents.AnimationCenter.Add(new UnityEngine.Events.UnityEvent());
                    m_AniEvents.AnimationCenter[0].AddListener(this.OnSmallizeStart);
                    m_AniEvents.AnimationCenter[1].AddListener(this.OnStartCounter);
                    m_AniEvents.AnimationEnd.AddListener(HideFinished);
                    this.m_ZalneLinBoardAniEventsInAnimation[_Index] = true;
                }

            }

            // Writes the odds as "*" followed by the number, so 30 shows "*30". This also runs on
            // boards without level objects, using the serialized text when it is assigned.
            if (ZalneLinBoardOddsText != null)
            {
                ZalneLinBoardOddsText.text = "*" + odd;
            }
        }
        /// <summary>
        /// Requests the fish reward with the device language code and reason 0; the reply is
        /// handled by GetRewardCMDCallBack.
        /// </summary>
        private void SendRewardCMD(bool IsReward)
        {
            if (!IsReward)
            {
                return;
            }

            JSON _json = new JSON();
            _json["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
            _json["reason_id"] = 0;

            NetCnct.Instance.SendCmd(CMD.GET_FISH_REWARD, _json, this.GetRewardCMDCallBack);
        }

        /// <summary>
        /// Ignores failed or empty replies and any reply whose status id is not 0. The reward popup
        /// opens only when the data object has at least one field.
        /// </summary>
        private void GetRewardCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www,
             JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.Ok || arkData == null)
            {
                return;
            }

            JSON _rData1 = arkData.ToJSON("status");
            int _id = _rData1.ToInt("id");

            if (_id != 0)
            {
                return;
            }

            if (arkData.fields.ContainsKey("data"))
            {
                JSON _content = arkData.ToJSON("data");

                //client show what you want if data isn't null
                if (_content != null && _content.fields.Count > 0)
                {
                    PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_REWARD_PAGE, _content, true, true);
                }
            }
        }
    }
}
