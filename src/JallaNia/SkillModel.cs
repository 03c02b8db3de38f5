/*
 * Holds the data and rules behind skills and the scene objects that play them. SkillIconData is
 * built from a server JSON item and spends trial items before owned ones, and SkillRules maps each
 * skill to the skills it rejects. SkillModel is the pooled base for a skill playing on one seat:
 * Init wires it to a SkillSystem, and UseSkill registers it with WeaponManager and arms a time
 * limit that ends in UnuseSkill. It also drives the sign animation, the declared win board and
 * spaced award timings. SkillLaser aims a lightning beam at the locked fish and sends paid hits at
 * a fixed rate.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnitySteer2D.Behaviors;


namespace JallaNia
{
    /// <summary>
    /// 技能資訊資料
    /// </summary>
    public class SkillIconData
    {
        public int SkillID;
        public int NormalQuantity;
        public int Diamond;
        public bool IsLocking;
        public float ColdDownTime;
        public int VIP;
        public int Test_Quantity;
        public int Gift_Quantity;
        public ESkillType[] RejectList;
        public bool IsUsing;

        public SkillIconData() {
        }

        /// <summary>
        /// 技能資訊設置
        /// </summary>
        /// <param name="_Data"></param>
        public SkillIconData(JSON _Data) {
            SkillID = _Data.ToInt("item_id");
            NormalQuantity = _Data.ToInt("qty");
            Diamond = _Data.ToInt("buy");
            IsLocking = _Data.ToBoolean("lock");
            VIP = _Data.ToInt("vip");
            // A missing cd key falls back to a one-second cooldown rather than 0.
            ColdDownTime = _Data["cd"] != null ? _Data.ToFloat("cd") : 1.0f;
            Test_Quantity = _Data.ToInt("test_qty");
            Gift_Quantity = _Data.ToInt("gift_qty");
            // The reject list comes from SkillRules by casting the item id to ESkillType, so item
            // ids have to line up with the enum values. It is null for skills that have no rules.
            RejectList = SkillRules.GetRejectList((ESkillType)SkillID);
            IsUsing = false;
        }

        ~SkillIconData() {
            RejectList = null;
        }

        public bool IsCostDiamond {
            get {
                // Needs both pools to be exactly zero; negative counts do not make the skill cost
                // diamonds here.
                return NormalQuantity == 0 && Test_Quantity == 0;
            }
        }
        /// <summary>
        /// 扣除道具方法
        /// </summary>
        /// <param name="Value">數量</param>
        /// <returns></returns>
        public int Cost(int Value = 1) {
            // Trial items are spent first, and the whole Value comes from one pool. Example: with
            // Test 1 and Normal 5, Cost() returns 0 and leaves Test at 0, and the next Cost()
            // returns 4 from Normal. With Test 1, Cost(2) leaves Test at -1 and Normal untouched.
            if(Test_Quantity > 0) {
                Test_Quantity -= Value;
                return Test_Quantity;
            }
            else {
                NormalQuantity -= Value;
                return NormalQuantity;
            }
        }
    }

    public class SkillRules
    {
        /// <summary>
        /// Returns a new array on each call. Lock rejects Violent, Thunder and ThunderTwo; Violent
        /// rejects Thunder and ThunderTwo; Thunder rejects only itself. Every other type gets null,
        /// so callers have to handle null.
        /// </summary>
        public static ESkillType[] GetRejectList(ESkillType SkillID)
        {
            switch (SkillID)
            {
                case ESkillType.Lock:
                    return new ESkillType[] { ESkillType.Violent, ESkillType.Thunder, ESkillType.ThunderTwo };
                case ESkillType.Violent:
                    return new ESkillType[] { ESkillType.Thunder, ESkillType.ThunderTwo };
                case ESkillType.Thunder:
                    return new ESkillType[] { ESkillType.Thunder };
            }
            return null;
        }
    }
    /// <summary>
    /// Init sets the SkillSystem and GameSystem that UnuseSkill and ShowSign use, so it has to run
    /// before UseSkill. Subclasses override UseSkill, UnuseSkill and Destroy and call the base
    /// versions, and UnuseSkill ends by handing the object to Despawn.
    /// </summary>
    public class SkillModel : IPoolObeject
    {
        [HeaderAttribute("Sign")]
        [SerializeField]
        protected GameObject m_SkillSign;
        [SerializeField]
        private SpriteRenderer m_SkillSignTitle;
        [SerializeField]
        private SpriteRenderer m_SkillSignLight;
        [SerializeField]
        [HeaderAttribute("Others")]
        protected GameObject m_GunEffect;
        [SerializeField]
        protected GameObject m_GunEffectOther;

        [System.NonSerialized]
        public int SeatID;
        public ESkillType SkillType;
        /// <summary>
        /// Seconds after which the timer started by UseSkill calls UnuseSkill. A value of 0 or less
        /// means no timer.
        /// </summary>
        protected float m_LimitTime = 10f;
        protected int m_SkillLv = 1;
        protected SkillSystem m_SkillSystem;
        protected GameSystem m_GameSystem;
        protected PlayerDeclaredBoard m_DeclaredBoard = null;
        protected WeaponCardDeclaredBoard m_WeaponCardDeclaredBoard = null;
        protected bool m_IsPlayerSelf;
        protected bool m_IsUnuse;
        /// <summary>
        /// Coin total for this use. Init resets it; SetGetCoin and SetTotalCoin change it.
        /// </summary>
        private double m_CurrentCountCoin = 0;
        /// <summary>
        /// Remaining wait times, counted down in Update. GetQueueStayTime tries to keep new entries
        /// at least MinWaitIntervalTime apart.
        /// </summary>
        protected List<float> m_ShowArardsWaitList = new List<float>();
        protected List<ShowAwardsWait> m_ShowFeatureArardsWaitList = new List<ShowAwardsWait>();

        protected const float m_SIGN_SHOW_TIME = 2.5f;
        /// <summary>
        /// Minimum spacing in seconds between queued award times.
        /// </summary>
        private const float MinWaitIntervalTime = 1.5f;

        #region UnityFunction
        protected virtual void Update()
        {
            // Counts every positive entry down by the frame time and removes an entry once it
            // drops below zero. The index steps back so that the entry shifting into slot i is
            // still visited this frame.
            for (int i = 0; i < m_ShowArardsWaitList.Count; ++i)
            {
                if (m_ShowArardsWaitList[i] > 0)
                {
                    m_ShowArardsWaitList[i] -= Time.deltaTime;
                }

                if (m_ShowArardsWaitList[i] < 0)
                {
                    m_ShowArardsWaitList[i] = 0;
                    m_ShowArardsWaitList.RemoveAt(i);
                    --i;
                }
            }
        }

        void OnDestroy()
        {
            // Unity's OnDestroy routes into the virtual Destroy, so subclasses can release their
            // subscriptions.
            Destroy();
        }
        #endregion

        #region UseSkill Function
        public virtual void UseSkill()
        {
            m_IsUnuse = false;

            // Clearing the wait queue lets a reused instance start with no pending award spacing.
            m_ShowArardsWaitList.Clear();

            var WeaponMgr = WeaponManager.Instance;
            Vector3 _GunGatePos = Vector3.zero;
            if (WeaponMgr != null)
            {
                WeaponMgr.SetIsUsingSkill(SeatID, this);
                _GunGatePos = WeaponMgr.GetWeaponParent(SeatID).transform.position;
            }
            // Effects sit 30 units above the weapon for seats above 1 and 30 units below it for
            // seats 0 and 1. Without a WeaponManager, the offset is applied to the origin.
            _GunGatePos.y += (SeatID > 1 ? 30f : -30f);

            if (m_GunEffect != null)
            {
                m_GunEffect.transform.position = _GunGatePos;
            }
            if (m_GunEffectOther != null)
            {
                m_GunEffectOther.transform.position = _GunGatePos;
            }

            // The coroutine runs on this object, so StopAllCoroutines in a subclass also cancels
            // the time limit.
            if (m_LimitTime > 0)
            {
                StartCoroutine(WaitLimitTimeUp());
            }
        }

        public virtual void UnuseSkill()
        {
            m_IsUnuse = true;
            // Tells the SkillSystem first. It then releases the weapon only when
            // WeaponManager.GetSkillType returns true for this type and seat.
            this.m_SkillSystem.UnuseSkill(this, SeatID);

            var weaponMgr = WeaponManager.Instance;
            if (weaponMgr != null && weaponMgr.GetSkillType(SkillType, SeatID))
            {
                weaponMgr.SetUnuseSkill(SeatID, this);
            }
            HideSign();
            Despawn(false);
        }

        public virtual void Destroy()
        {

        }

        public virtual void Init(ESkillType Type, SkillSystem System, int Seat, float Limit, int Lv, bool IsMe)
        {
            this.SkillType = Type;
            this.SeatID = Seat;
            this.m_LimitTime = Limit;
            this.m_SkillLv = Lv;
            this.m_SkillSystem = System;
            this.m_IsPlayerSelf = IsMe;
            m_CurrentCountCoin = 0;
            HideSign();
            m_GameSystem = Global.Instance.GameClient().getGameSystem();
            // In PK games the model listens for the game end, so OnPKEndEvent can close the
            // declared board for this seat.
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            {
                GameClient.Instance.getPKGameSystem().Event_GameEnd += OnPKEndEvent;
            }
        }
        #endregion

        #region MoneyFuction
        public void ShowDeclaredBoard(int SkillLangID, string Type, string AudioName = "", float NarrowDelay = 0.5f, double TotalWin = -1, int TotalOdds = 0, float ShowMoneyDelay = 0, double Credits = 0, Action CreateCB = null)
        {
            // Without a ShowAwardsManager nothing is shown and CreateCB never runs. The board is
            // stored only when the manager's callback fires, so the money methods below do nothing
            // until then.
            if (ShowAwardsManager.Instance == null) return;
            Debug.LogWarning(ShowAwardsManager.Instance.name);
            SpecialDeclareEventArgs args = new SpecialDeclareEventArgs();
            args.Seat = SeatID;
            args.LangID = SkillLangID;
            args.IsMainPlayer = m_IsPlayerSelf;
            args.NarrowDelay = NarrowDelay;
            args.TotalWin = TotalWin;
            args.TotalOdds = TotalOdds;
            args.PlayerCredits = Credits;
            args.EffectType = Type;
            args.AudioName = AudioName;
            args.ScrollingDelay = ShowMoneyDelay;
            args.SkillType = (int)SkillType;

            var _CreateCB = CreateCB;
            ShowAwardsManager.Instance.ShowSpecialDeclare(args, (Obj) => {
                m_DeclaredBoard = Obj.GetComponentInChildren<PlayerDeclaredBoard>();
                if (_CreateCB != null)
                    CreateCB();
            });
        }

        public void AddUpdateMoney(double money, int FishID, float DelayTime = 0f, float ScrollTime = 0.5f, bool IsSmaillFish = false)
        {
            if (m_DeclaredBoard != null)
            {
                m_DeclaredBoard.AddUpdateMoneyToList(money, FishID, DelayTime, ScrollTime, IsSmaillFish);
            }
        }

        public void ShowDeclaredMoney(double Credits, double TotalWin = -1, int TotalOdds = 0, float Delay = 0)
        {
            if (m_DeclaredBoard != null)
            {
                // Passes 60 % of TotalWin together with TotalWin: a TotalWin of 1000 sends 600 and
                // 1000.
                m_DeclaredBoard.ShowMoneyText(TotalWin * 0.6f, TotalWin, TotalOdds, true, Delay);
            }
        }

        public void SetDeclaredFinalMoney(double TotalWin = -1, int TotalOdds = 0)
        {
            if (m_DeclaredBoard != null)
            {
                m_DeclaredBoard.SetDeclaredBoardFinalCoin(TotalWin, TotalOdds, 0);
            }
        }

        public void AddFishIDToDeclared(int FishId)
        {
            if (m_DeclaredBoard != null)
            {
                m_DeclaredBoard.AddDieFishIDToList(FishId);
            }
            else
            {
                // Unlike the other board methods, this one logs a missing board as an error.
                Debug.LogError("[SkillModel]DeclaredBoard is NULL!!!");
            }
        }

        public void HideDeclaredBoard(bool IsAnimation = false)
        {
            if (m_DeclaredBoard != null)
            {
                m_DeclaredBoard.Hide(IsAnimation);
            }
        }

        public void SetDeclareActive()
        {
            if (m_DeclaredBoard != null)
            {
                m_DeclaredBoard.OnSamllStartToShowMoney(m_IsPlayerSelf);
            }
        }
        #endregion

        #region Other Function
        protected IEnumerator WaitLimitTimeUp()
        {
            // Ends the skill after m_LimitTime seconds unless the coroutine is stopped first.
            yield return new WaitForSeconds(m_LimitTime);

            UnuseSkill();
        }

        protected bool IsRowTopAndIsMe()
        {
            // 是成排且是自己，則指示燈需要上下相反
            if (SeatID > 1 && m_IsPlayerSelf)
            {
                return true;
            }
            return false;
        }

        #region ShowSign
        public void ShowSign(int Position = 1, bool IsEarlyHide = true)
        {
            // The sign sits 14 UI-scaled units past the weapon, upward for seats above 1 and
            // downward otherwise. With IsEarlyHide it then slides 170 scaled units the other way.
            if (m_SkillSign == null) return;

            m_SkillSign.SetActive(true);
            Vector3 pos = Vector3.zero;
            Quaternion q = Quaternion.Euler(Vector3.zero);

            if (WeaponManager.Instance != null)
            {
                pos = WeaponManager.Instance.GetWeaponParent(SeatID).transform.position;
            }

            float _UIScale = 14f * BoundCalculater.UIScale;
            pos += new Vector3(0, SeatID > 1 ? _UIScale : -_UIScale);

            Vector3 MoveDir = (SeatID <= 1) ? new Vector3(0, 170) : new Vector3(0, -170);
            MoveDir *= BoundCalculater.UIScale;

            // For another player the sign turns 180 degrees whenever the local player sits in seat
            // 2 or higher; both halves of the test reduce to that. For the local player it turns
            // when its own seat is above 1.
            if (!m_IsPlayerSelf)
            {
                int SelfSeat = m_GameSystem.getMainPlayerSeat();
                if ((SelfSeat > 1 && SeatID <= 1) || (SelfSeat > 1 && SeatID > 1))
                {
                    q = Quaternion.Euler(new Vector3(0, 0, 180));
                }
            }
            else
            {
                if (SeatID > 1)
                {
                    q = Quaternion.Euler(new Vector3(0, 0, 180));
                }
            }

            m_SkillSign.transform.position = pos;
            m_SkillSign.transform.rotation = q;

            // Without title or light sprites the sign is placed but not animated, and it stays up
            // until HideSign.
            if (m_SkillSignTitle == null || m_SkillSignLight == null) return;
            // Sequence timing: a 0.5 s slide, a 0.2 s title grow to 1.5, a 0.3 s elastic settle, a
            // 1 s hold, then a 0.3 s fade of light and title together, about 2.3 s in all. On
            // completion the alphas go back to 1 so the next ShowSign starts visible, then the
            // sign is hidden. With IsEarlyHide false the sign stays until HideSign.
            if (IsEarlyHide)
            {
                var _DoMotion = m_SkillSign.transform.localPosition + MoveDir;
                Sequence _Plan = DOTween.Sequence();
                _Plan.Append(m_SkillSign.transform.DOLocalMove(_DoMotion, 0.5f, false).SetEase(Ease.InCubic));

                _Plan.Append(m_SkillSignTitle.transform.DOScale(1.5f, 0.2f));
                _Plan.Append(m_SkillSignTitle.transform.DOScale(1, 0.3f).SetEase(Ease.OutElastic));
                _Plan.AppendInterval(1f);
                _Plan.Append(m_SkillSignLight.DOFade(0, 0.3f));
                _Plan.Join(m_SkillSignTitle.DOFade(0, 0.3f));
                _Plan.OnComplete(() =>
                {
                    m_SkillSignLight.SetAlpha(1f);
                    m_SkillSignTitle.SetAlpha(1f);
                    HideSign();
                    _Plan.Kill(false);
                });
                _Plan.Play();
            }
        }

        public void HideSign()
        {
            if (m_SkillSign == null) return;
            // Kills the tweens whose target is the sign GameObject before hiding it.
            DOTween.Kill(m_SkillSign);
            m_SkillSign.SetActive(false);
        }
        #endregion

        #region Show Flow 
        protected float GetFeatureQueueStayTime(float StayTime, int type)
        {
            // Walks the time-ordered list. A time within 1.5 s of an entry is pushed to 1.5 s
            // after that entry. The new entry goes before the first entry with a later time, or at
            // the end. An earlier time is inserted without the spacing check: for list [2] and
            // StayTime 1, it inserts 1 at index 0 and returns 1.
            int _Index = -1;
            for (int i = 0; i < m_ShowFeatureArardsWaitList.Count; i++)
            {
                if (StayTime < m_ShowFeatureArardsWaitList[i].stayTime)
                {
                    _Index = i;
                    break;
                }
                else if (Mathf.Abs(StayTime - m_ShowFeatureArardsWaitList[i].stayTime) < MinWaitIntervalTime)
                {
                    StayTime = m_ShowFeatureArardsWaitList[i].stayTime + MinWaitIntervalTime;
                }
            }

            if (_Index == -1)
            {
                m_ShowFeatureArardsWaitList.Add(new ShowAwardsWait(StayTime, type));
            }
            else
            {
                m_ShowFeatureArardsWaitList.Insert(_Index, new ShowAwardsWait(StayTime, type));
            }

            return StayTime;
        }

        protected float GetQueueStayTime(float StayTime)
        {
            // Same walk, except that insertion only happens before an entry more than 1.5 s later,
            // so the returned time keeps its spacing from that entry. Example: for list [2, 6] and
            // StayTime 2.5, the time is within 1.5 of 2 and moves to 3.5. Since 3.5 is below 6 -
            // 1.5, it is inserted at index 1 and 3.5 is returned.
            int _Index = -1;
            for (int i = 0; i < m_ShowArardsWaitList.Count; i++)
            {
                if (StayTime < m_ShowArardsWaitList[i] - MinWaitIntervalTime)
                {
                    _Index = i;
                    break;
                }
                else if (Mathf.Abs(StayTime - m_ShowArardsWaitList[i]) < MinWaitIntervalTime)
                {
                    StayTime = m_ShowArardsWaitList[i] + MinWaitIntervalTime;
                }
            }

            if (_Index == -1)
            {
                m_ShowArardsWaitList.Add(StayTime);
            }
            else
            {
                m_ShowArardsWaitList.Insert(_Index, StayTime);
            }

            return StayTime;
        }
        #endregion

        #region Object Function
        public DieFishData GetDieFishData(Fish2D dieFish,
            double Wins = -1,
            int Odds = -1,
            int Wintype = 0,
            float ShowAwardTime = 0,
            float DelayTime = 0,
            int CrabID = -1)
        {
            // Odds and Wins use -1 to mean "take the fish's own value": Odds -1 on a fish with
            // odds 20 gives 20. Without a fish, the fish fields are 0 and the -1 defaults also
            // become 0.
            DieFishData _DieFish = new DieFishData();
            if (dieFish != null)
            {
                _DieFish.Sid = dieFish.sid;
                _DieFish.Pos = dieFish.transform.position;
                _DieFish.Kind = (int)dieFish.kind;
                _DieFish.Type = (int)dieFish.type;
                _DieFish.SubType = (int)dieFish.SubType;
                _DieFish.Odds = (Odds == -1 ? dieFish.odds : Odds);
                _DieFish.Wins = (Wins == -1 ? dieFish.FishWin : Wins);
                _DieFish.WinType = Wintype;
                _DieFish.ShowAwardsTime = ShowAwardTime;
                _DieFish.DelayAwardsTime = DelayTime;
                _DieFish.CrabID = CrabID;
            }
            else
            {
                _DieFish.Sid = 0;
                _DieFish.Pos = Vector3.zero;
                _DieFish.Kind = 0;
                _DieFish.Type = 0;
                _DieFish.SubType = 0;
                _DieFish.Odds = (Odds == -1 ? 0 : Odds);
                _DieFish.Wins = (Wins == -1 ? 0 : Wins);
                _DieFish.WinType = Wintype;
                _DieFish.ShowAwardsTime = ShowAwardTime;
                _DieFish.DelayAwardsTime = DelayTime;
                _DieFish.CrabID = CrabID;
            }


            return _DieFish;
        }

        protected void SetGetCoin(double coin)
        {
            // Adds to the running total, whereas SetTotalCoin replaces it.
            m_CurrentCountCoin += coin;
        }

        protected void SetTotalCoin(double coin)
        {
            m_CurrentCountCoin = coin;
        }

        private void OnPKEndEvent(int _seat)
        {
            // Only the matching seat reacts. It unsubscribes, and one second later, if a board
            // exists, it tells the SkillSystem that the seat left, marks the board's coin as given
            // and kills the board.
            if (this.SeatID == _seat)
            {
                GameClient.Instance.getPKGameSystem().Event_GameEnd -= OnPKEndEvent;
                DOVirtual.DelayedCall(1, () =>
                {
                    if (m_DeclaredBoard != null)
                    {
                        m_SkillSystem.OnLeaveTable(_seat);
                        m_DeclaredBoard.m_IsGivePlayerCoin = true;
                        m_DeclaredBoard.Kill();
                    }
                });
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Lightning beam skill. The beam follows the fish locked by WeaponLocked and is redrawn every
    /// frame in Update. For the local player, a coroutine sends a paid hit every m_AttackRate
    /// seconds until money runs out or the beam stops.
    /// </summary>
    public class SkillLaser : SkillModel
    {
        [SerializeField]
        GameObject m_ThunderRoot;
        [SerializeField]
        ThunderLine m_ThunderBody;
        [SerializeField]
        GameObject m_ThunderStart;
        [SerializeField]
        GameObject m_ThunderEnd;
        [SerializeField]
        GameObject m_ThunderWeapon;
        [SerializeField]
        Animator m_Animator;

        ValriZo.Player m_Player;

        WeaponLocked m_WeaponLocked;

        WeaponManager m_WeaponManager;

        /// <summary>
        /// Seconds between paid hits. SetAttackData overrides the 0.3 default.
        /// </summary>
        float m_AttackRate = 0.3f;

        /// <summary>
        /// True while the beam is drawn. The hit loop and the redraw in Update run only while it is
        /// set.
        /// </summary>
        bool m_IsUsing = false;

        /// <summary>
        /// True when no hit loop is running. SendHitFish starts a loop only then, so repeated
        /// target changes never stack loops.
        /// </summary>
        bool m_IsHitStopping = false;

        /// <summary>
        /// Set once the SkillSystem reports that no money is left to attack. From then on the
        /// target is dropped and the beam stops.
        /// </summary>
        bool m_IsNoMoney = false;

        string m_BulletID = string.Empty;

        void Start()
        {
        }

        public override void UseSkill()
        {
            // The base call registers with WeaponManager and starts the time limit before the
            // managers and player are cached here.
            base.UseSkill();

            m_WeaponManager = WeaponManager.Instance;
            m_Player = ValriZo.GameClient.Instance.getGameSystem().getPlayer(SeatID);
            m_WeaponLocked = m_WeaponManager.m_WeaponLocked;

            SetThunderUsing(false);

            m_ThunderWeapon.SetActive(false);

            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);
                // For the local player the weapon is rented and held: no turning, no firing and no
                // auto-shoot while the beam works. UnuseSkill restores turning and firing; Destroy
                // resumes auto-shoot and ends the rent.
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bLockSkill = true;
                m_WeaponManager.m_bCanTurnWeapon = false;
                m_WeaponManager.m_bEnableFire = false;
                m_WeaponManager.m_bPauseAutoShoot = true;

                m_IsHitStopping = true;
                // The bullet id is the skill type number followed by the seat, as text: type 3 on
                // seat 2 gives "32".
                m_BulletID = ((int)SkillType).ToString() + SeatID;

                // Subscribes to target changes and applies any target already locked, so the beam
                // starts without waiting for a change.
                m_WeaponLocked.ChangeTargetCallbackEvent += OnChangeLockedFishBySelf;
                if (m_WeaponLocked.GetLockedTarget() != null)
                    OnChangeLockedFishBySelf(m_WeaponLocked.GetLockedTarget());
            }
        }

        public override void UnuseSkill()
        {
            m_IsUsing = false;

            if (null != AudioManager.Instance)
            {
                AudioManager.Instance.StopSound("skill_lightning");
            }

            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUnuseOnMe(SkillType);
				m_ThunderWeapon.transform.parent = this.transform;
                m_WeaponManager.m_bLockSkill = false;
                m_WeaponManager.m_bCanTurnWeapon = true;
                m_WeaponManager.m_bEnableFire = true;
            }

            // Stops the hit loop and the base time limit before base.UnuseSkill despawns the
            // object.
            StopAllCoroutines();

            base.UnuseSkill();
        }

        public override void Destroy()
        {
            // Only the local player's model changed the weapon state and subscribed to target
            // changes, so only that model undoes them.
            if (m_IsPlayerSelf)
            {
                if (m_WeaponManager != null)
                {
                    m_WeaponManager.m_bPauseAutoShoot = false;
                    m_WeaponManager.RentWeaponManager(false);
                }
               
                if (m_WeaponLocked != null)
                {
                    m_WeaponLocked.ChangeTargetCallbackEvent -= OnChangeLockedFishBySelf;
                }
            }
            base.Destroy();
        }

        public void SetAttackData(float Speed)
        {
            m_AttackRate = Speed;
        }

        public void OnChangeLockedFish(GameObject Fish)
        {
            LockFish = Fish;
            SetThunderUsing(LockFish != null);
            SetThunder();
        }

        public void OnChangeLockedFishBySelf(GameObject Fish)
        {
            // Once money has run out, a new target is dropped without drawing the beam.
            if(!m_IsNoMoney)
                OnChangeLockedFish(Fish);
            else
                LockFish = null;


            // Each new target gets one immediate hit message. SendHitFish then starts the timed
            // paid hits if none are running.
            if (LockFish != null)
            {
                var _FishSid = LockFish.GetComponentInParent<Fish2D>();
                if (_FishSid != null)
                {
                    m_SkillSystem.SendHit(SkillType, _FishSid.sid);
                }

                SendHitFish();
            }

        }

        private GameObject LockFish;

        void SetThunderUsing(bool IsUsing = true)
        {
            m_ThunderBody.SetActive(IsUsing);
            m_ThunderEnd.SetActive(IsUsing);
            m_IsUsing = IsUsing;

            // The beam root moves to the seat's bullet spawn each time, so m_WeaponManager must
            // already have been cached by UseSkill.
            m_ThunderRoot.transform.position = m_WeaponManager.GetBulletRespawns(SeatID).transform.position;
        }

        void SendHitFish()
        {
            if (m_IsHitStopping)
            {
                StartCoroutine(DoSendHitFish());
            }
            m_IsHitStopping = false;
        }

        IEnumerator DoSendHitFish()
        {
            // Waits first, so the first paid hit comes m_AttackRate seconds after the start. Only
            // a locked fish with a positive sid is hit. A refused hit sets m_IsNoMoney when the
            // SkillSystem also reports no money left. When the beam stops, the flag lets the next
            // target start a new loop.
            while (m_IsUsing)
            {
                yield return new WaitForSeconds(m_AttackRate);
                var _Fish = m_WeaponLocked.GetLockedFish();
                if (_Fish != null && _Fish.sid > 0)
                {
                    _Fish.Hit(SeatID);
                    bool bEnoughMoney = m_SkillSystem.SendHitWithMoney(SkillType, m_BulletID, _Fish.sid);
                    if (!bEnoughMoney)
                    {
                        m_IsNoMoney = !m_SkillSystem.IsHaveMoneyToAttack;
                    }

                }
            }
                
            m_IsHitStopping = true;
        }

        void SetThunder()
        {
            // With no target, another player's skill ends at once. The local player's beam just
            // turns off, and the skill waits for its time limit or a new target.
            if (LockFish == null)
            {
                if (!m_IsPlayerSelf)
                {
                    StopAllCoroutines();
                    UnuseSkill();
                }
                    
                SetThunderUsing(false);
                return;


            }

            // The Fish2D may sit on a parent or on a child of the locked object.
            var _Fish2D = LockFish.GetComponentInParent<Fish2D>();
            if (_Fish2D == null)
                _Fish2D = LockFish.GetComponentInChildren<Fish2D>();
            var _LocckPosition = _Fish2D.GetLockPosition();

            m_WeaponManager.SetWeaponTurn(_LocckPosition, SeatID);
            m_ThunderBody.PlayThunder(m_ThunderRoot.transform.position, _LocckPosition);

            var _Rot = m_ThunderBody.RotateValue;

            // 避免旋轉的問題
            m_ThunderRoot.transform.position = m_WeaponManager.GetBulletRespawns(SeatID).transform.position;

            m_ThunderEnd.transform.position = _LocckPosition;
            // The end effect is raised 15 local units above the lock point, and both end effects
            // take the beam's rotation.
            m_ThunderEnd.transform.localPosition += new Vector3(0, 15, 0);
            m_ThunderEnd.transform.rotation = Quaternion.Euler(0, 0, _Rot);
            m_ThunderStart.transform.rotation = Quaternion.Euler(0, 0, _Rot);

            if (null != AudioManager.Instance)
            {
                // Played without overlapping, so calling this every frame keeps a single lightning
                // sound going; UnuseSkill stops it.
                AudioManager.Instance.PlaySoundNoOverlapping("skill_lightning");
            }
        }

        void Update()
        {
            // Redraws the beam every frame so it follows the fish. Once money has run out the
            // target is cleared first, so SetThunder turns the beam off.
            if (m_IsUsing)
            {
                if (m_IsNoMoney)
                    LockFish = null;
                SetThunder();
            }
        }
    }
}
