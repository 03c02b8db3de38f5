/*
 * Per-fish state and setup for a 2D fish game, as one part of a partial MonoBehaviour:
 * identifiers, type and kind data read from the FishType and FishKind tables, timers, lock-target
 * colliders and cached child components. Awake must run first: it caches the rigid body, steering
 * and child handlers, sets the idle state and creates a native handle that Dispose later frees.
 * Init then reads those caches to reset counters, apply per-type scale, rotation and sorting, pick
 * BackSwimCount, enable colliders and register the fish with FishMaintainer, and finally
 * recomputes transparency. Lock targeting asks FishColliderHandler for a RadiusChecker, preferring
 * a configured one when the fish allows choosing.
 */
using System;
using UnityEngine;

using UnitySteer2D.Behaviors;
using UnitySteer2D;
using JallaNia;
using DG.Tweening;

namespace UnitySteer2D.Behaviors
{
    using AudioManager = JallaNia.AudioManager; // the fish sounds are JallaNia's, not the global slot AudioManager
    using FishRbDll_Wrapper = global::FishRbDLL; // managed stand-in for the native library (stubs/FishRbDll)
    public partial class Fish2D : MonoBehaviour
    {
        /// <summary>
        /// Native handle created in Awake; Dispose releases it and then zeroes it, so a second
        /// Dispose, for example from OnDestroy after an explicit call, skips the release.
        /// </summary>
        private IntPtr _pNativeObject;
        /// <summary>
        /// Release forwards to this behavior and then clears the reference.
        /// </summary>
        private FishMoveBehavior m_behavior;

        public int id { get; set; }             // 客户端 ID
        public int sid { get; set; }            // 服务器用的ID
        /// <summary>
        /// Awake sets Idle and Init sets Moving; IsInSpecialState tests for Locked or Geting, and
        /// CheckTransparent leaves fish in the Catching state out of its bomb-skill checks.
        /// </summary>
        public enumFishState state { get; set; }


        /// <summary>
        /// Init copies kind and rate from the FishType row indexed by the enum value, and odds from
        /// the FishKind row indexed by this kind.
        /// </summary>
        public enumFishKind kind { get; private set; }
        public enumFishType type { get; private set; }          // 鱼种
        public int group { get; private set; }


        public enumFishSubType SubType { get; private set; }        // 特殊类型标志
        public float rate { get; private set; }
        /// <summary>
        /// Init reads ThrustForce and SteerForce from the FishType table, and ThrustForce is also
        /// what InitCraft receives.
        /// </summary>
        public float ThrustForce { get; private set; }
        public float SteerForce { get; private set; }
        public float SeparationDis { get; private set; }        // 分离判断距离
        /// <summary>
        /// Init zeroes tick, TickUint and lifeTick; TotalTick is not touched by Init.
        /// </summary>
        public float tick { get; private set; }                 // 时间计数器 (秒)
        public float TotalTick { get; private set; }            // 总时间计数器 (秒)
        public float TickUint { get; private set; }             // 单位时间计数器 (秒)
        public float lifeTick { get; private set; }             // 生存时间计数器 (秒)
        /// <summary>
        /// Both prepare and init times are set back to 0 on every Init.
        /// </summary>
        public float fPrepareTime { get; set; }
        public float fInitTime { get; set; }

        public float syncTime { get; set; }  //是否已经同步
        public float catchTime { get; set; }  //被捕鱼的时间

        //一些普通旋转数据
        public float th { get; set; }
        /// <summary>
        /// th, rx and ry are zeroed together in Init.
        /// </summary>
        public float rx { get; set; }
        public float ry { get; set; }

        
        public Vector3 vNowPos { get; set; }
        
        public int MotionState { get; private set; }
        /// <summary>
        /// Reset to 0 in Init along with the float tick counters.
        /// </summary>
        public int iTick { get; private set; }
        /// <summary>
        /// Init sets this to the MinOdds of the fish's kind.
        /// </summary>
        public int odds { get; private set; }

        public Vector3 ChasePosition { get; set; }              // 追踪使用组目标，最后一个目标
        public float enableEdgeCheckTime { get; set; }         //边缘踩踏时间

        /// <summary>
        /// Init sets this from IsWinningsFish(), then forces it to false whenever groupType is
        /// non-zero.
        /// </summary>
        public bool isLargeOddFish
        {
            get; set;
        }

        public int PlayerSeatID {get; set;}
        public int KillPlayerSeatID { get; set; }
        public int FishWin { get; set; }  // 鱼实际最终得分，用于同屏曲线

        /// <summary>
        /// Init resets it to false; Init itself never sets it true.
        /// </summary>
        public bool isInView { get; private set; }
        /// <summary>
        /// Passed to Init with a default of 0; any non-zero value turns off isLargeOddFish for this
        /// spawn.
        /// </summary>
        public int groupType { get; private set; }              // 组类型号，个位数isSpecialPath相同!
        public bool isSpecialLeave { get; set; }               // 特殊鱼离去(AI状态优化)
        public bool isPause { get; private set; }

        public bool isArmyWashStay // 外部传入是否洗掉群鱼（留下内部5只）
        {
            get; set;
        }
        public int extraType { get; set; }

        /// <summary>
        /// True only for the Locked and Geting states, derived on each read rather than stored.
        /// </summary>
        public bool IsInSpecialState
        {
            get { return state == enumFishState.enumFishLocked || state == enumFishState.enumFishGeting; }
        }

        /// <summary>
        /// Returns the world position of the handler's targetable RadiusChecker. It falls back to
        /// the fish's own transform when there is no collider handler or TargetableCollider reports
        /// false.
        /// </summary>
        public Vector3 GetLockPosition()
        {
            RadiusChecker radiusChecker;
            if(m_ColliderHandler != null && m_ColliderHandler.TargetableCollider(out radiusChecker))
            {
                return radiusChecker.transform.position;
            }

            return transform.position;
        }

        public FishColliderHandler ColliderHandler
        {
            get { return m_ColliderHandler; }
        }

        /// <summary>
        /// When isCanChooseLockTarget is set, a passed checker replaces targetRadiusChecker and is
        /// kept for later calls. The stored checker is returned only while the handler still
        /// contains it. Otherwise, or when choosing is off and the argument is ignored, the
        /// handler's targetable collider is returned, and null if there is none.
        /// </summary>
        public RadiusChecker GetLockableCollider(RadiusChecker radiusChecker = null)
        {
            if (m_ColliderHandler == null)
            {
                // Only logged; execution continues to the handler calls below.
                Debug.LogError("Collider Handler is null FishType:" + type.ToString());
            }

            if (isCanChooseLockTarget)
            {
                if (radiusChecker != null)
                {
                    targetRadiusChecker = radiusChecker;
                }
                if (targetRadiusChecker != null && m_ColliderHandler.CheckConainsCollider(targetRadiusChecker))
                {
                    return targetRadiusChecker;
                }
            }

            RadiusChecker lockableChecker;
            if (m_ColliderHandler.TargetableCollider(out lockableChecker))
            {
                return lockableChecker;
            }

            return null;
        }

        /// <summary>
        /// Marks a collider as the one the handler treats as contained and moves the lock marker
        /// onto it. A null argument falls back to KingTacoFirstRadiusChecker.
        /// </summary>
        public void TacoSetLockableCollider(RadiusChecker nowCollider = null)
        {
            if (m_ColliderHandler == null)
            {
                Debug.LogError("Collider Handler is null FishType:" + type.ToString());
            }

            if (nowCollider == null)
            {
                nowCollider = KingTacoFirstRadiusChecker;
            }

            m_ColliderHandler.SetContainsCollider(nowCollider);
            // SetParent keeps the marker's world position by default, so the tween below slides it
            // from where it was to local (1,1,1) over 0.5 seconds.
            TacoLockObj.transform.SetParent(nowCollider.gameObject.transform);
            TacoLockObj.transform.DOLocalMove(Vector3.one, 0.5f);
            // Scale is set at once, not tweened, because the new parent's scale would otherwise
            // change the marker's apparent size.
            TacoLockObj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Fetched in Awake; the setThrustForce, setProjectArea and setDisableDragForce setters
        /// write straight into it, so they need Awake to have run.
        /// </summary>
        public FishRigidBody2D craft { get; private set; }

        /// <summary>
        /// Assigned in Init only for FlashShark, adding the component when the object does not
        /// already carry one.
        /// </summary>
        public SkillFlashRange m_skillFlashRange { get; private set; }

        public float DieSteerForce
        {
            get;
            set;
        }

        public float DieStayTime
        {
            get;
            set;
        }
        /// <summary>
        /// Zeroed at the start of Init and then set by the subtype and type chain near its end.
        /// </summary>
        public int BackSwimCount { get;  set; }

        public bool isBurn { get; private set; }

        public enumFishUpdateType m_enumFishUpdateType;
        public Vector3 vMove;
        /// <summary>
        /// Cleared in Init so that a new spawn starts alive.
        /// </summary>
        public bool isKilled;
        int m_dragonTurtleWalkState = 0;
        /// <summary>
        /// Reset to false in every Init.
        /// </summary>
        public bool isDragonDead = false;
        bool isLeftShake = false;
        public bool isImmortal = false;//无琐定效果
        public bool m_bIsTransparent = false;

        public int min_bet = 0;//最低下注额 副炮最小金额
        public bool isOverMinBet;

       
        /// <summary>
        /// Gates the configured-collider branch of GetLockableCollider; Init sets it true for
        /// CHTanabataFish.
        /// </summary>
        public bool isCanChooseLockTarget = false;//是否能选择锁定
        /// <summary>
        /// Remembered across calls to GetLockableCollider once a checker is passed in while
        /// choosing is allowed.
        /// </summary>
        public RadiusChecker targetRadiusChecker = null;//配置的碰撞器

        bool IsSpitFireEnd = false;
        public SteerForOceanKing2D m_SteerForOceanKing2D;
        public GameObject FishGO;
        /// <summary>
        /// Reset to 1 on each Init.
        /// </summary>
        public float leavingAcceRatio;
        /// <summary>
        /// Set to Idle in Init only when the type is ZombieFish.
        /// </summary>
        private enumZombieState m_ZombieState;//僵尸状态

        private float m_CrabDistance;//边界到实际坐标的差值
        [NonSerialized]
        public GameObject m_FlashRadar;
        private string FeatureID;
        private bool IsButterflyRotationInit = false;



        #region Component Cache
        [SerializeField]
        private GameObject m_Attachment;//附件，蝴蝶，金蟾
        [SerializeField]
        private GameObject[] m_Effects;//0吃线特效 1吃线文字特效

        /// <summary>
        /// Pool reference from the PathologicalGames pooling library.
        /// </summary>
        private PathologicalGames.SpawnPool m_SpawnPool;
        private FishColliderHandler m_ColliderHandler;
        private SpriteFlicker[] m_SpriteFlickers;
        private FishAnimatorHandler m_AnimatorHandler;
        private SpriteLayerHandler m_SpriteLayerHandler;
        private SpriteFollower[] m_Shadows;
        private FishMaskStatusHandler m_MaskStatusHandler;//透明特效   
        private FishDialogue m_FishDialogue;
        private Coroutine m_TreasureHitCoroutine;
        private MultiSpriteFlicker m_MultiSpriteFlicker;
        private TacoLock m_TacoLock;
        private MatryoshkaFishCtrl m_MatryoshkaFishCtrl;
        private ZalneLinFishCtrl m_ZalneLinFishCtrl;
        private Thunder2BonusChoose m_Thunder2BonusChoose;
        private SerialDrillCrabCtrl m_SerialDrillCrabCtrl;
        private bool m_IsZalneLinFishInit = false;
        #endregion
        /// <summary>
        /// Init loads m_FishSoundTimer with this delay for FlashShark and GoldenToad.
        /// </summary>
        private const float m_FlashFishPlaySoundTime = 2.113f;//闪电鲨进入可视范围播放音效时间
        private const float m_FlashFishSoundIntervalTime = 1f;//进入可视范围的音效间隔
        /// <summary>
        /// Init loads the timer from the FlashShark or Zalnelin delay and clears m_FishIsPlaySound
        /// for those types and GoldenToad.
        /// </summary>
        private float m_FishSoundTimer = 0f;//鱼声音计时器
        private bool m_FishIsPlaySound = false;//进入可视范围播放音效是否初始化

        /// <summary>
        /// Public delegate fields that other code can assign to receive path events and path
        /// initialisation.
        /// </summary>
        public PathEventDelegate DoPathEventDelegate;
        public PathInitDelegate DoPathInitDelegate;

        /// <summary>
        /// King taco flags; Init clears the leave, stage and fade flags only for king taco types.
        /// </summary>
        private bool m_IsKingTacoLeave;
        private bool m_IsStageNotReady;
        private bool m_IsKingTacoFadeOut;
        private bool m_IsKingTacoLeaving;
        /// <summary>
        /// Default collider for TacoSetLockableCollider; Init applies it for king taco types when
        /// it is assigned.
        /// </summary>
        public RadiusChecker KingTacoFirstRadiusChecker;
        /// <summary>
        /// Marker that TacoSetLockableCollider reparents onto the chosen collider.
        /// </summary>
        public GameObject TacoLockObj;
        private Camera m_MainCamera;
        private LuckyCatCtrl m_LuckyCatCtrl;
        [SerializeField]
        private GameObject m_CHTanabataFishParticle;
        [SerializeField]
        private GameObject m_PixieFishParticleStar;
        [SerializeField]
        private GameObject m_PixieFishParticleMagic;
        private bool m_GoldenToadIsInto;

        private void HideAttachment()
        {
        }

        private int FlatRotate = -1;//take what direction 
        private int PixieUpDown = 1;//did the Pixie fly up or down
        private int rotateBack = 100;

        private float VORTEX_SIZE = 2f;
        /// <summary>
        /// Dispatches on an exact string match; unknown event names fall through and do nothing.
        /// "CATCH" switches the animation with a 1.5 argument and "Physical" hands the fish over to
        /// physical movement.
        /// </summary>
        public void PathEvent(string eventName)
        {
            switch (eventName)
            {
                case "CATCH":
                    DoAnimateChange("CATCH", 1.5f);
                    break;
                case "Physical":
                    ChangePathToPhysical();
                    break;
                case "TWIST_HIDE":
                    HideAttachment();
                    break;
            }
        }

        /// <summary>
        /// Paths the init call back.
        /// when finish to init path,it called By Fish
        /// </summary>
        public void PathInitCallBack()
        {

        }
        /// <summary>
        /// Caches every child handler once, so a component added to the hierarchy later is not
        /// picked up. A missing SteerForOceanKing2D is only logged, although Init writes to it
        /// directly.
        /// </summary>
        protected virtual void Awake()
        {
            craft = GetComponent<FishRigidBody2D>();
            m_SteerForOceanKing2D = GetComponent<SteerForOceanKing2D>();

            if (m_SteerForOceanKing2D == null)
            {
                // type still holds its default value here, because Init has not run yet.
                Debug.LogError("FishActive SpawnFish SteerForOceanKing2D is null! Type:" + type.ToString());
            }

            m_ColliderHandler = GetComponentInChildren<FishColliderHandler>();
            m_SpriteFlickers = GetComponentsInChildren<SpriteFlicker>();
            m_AnimatorHandler = GetComponentInChildren<FishAnimatorHandler>();
            m_SpriteLayerHandler = GetComponentInChildren<SpriteLayerHandler>();
            m_Shadows = GetComponentsInChildren<SpriteFollower>();
            m_MaskStatusHandler = GetComponentInChildren<FishMaskStatusHandler>();
            m_FishDialogue = GetComponentInChildren<FishDialogue>();
            m_MultiSpriteFlicker = GetComponentInChildren<MultiSpriteFlicker>();
            m_TacoLock = GetComponentInChildren<TacoLock>();
            m_ZalneLinFishCtrl = GetComponentInChildren<ZalneLinFishCtrl>();
            m_LuckyCatCtrl = this.GetComponentInChildren<LuckyCatCtrl>();
            m_MatryoshkaFishCtrl = this.GetComponentInChildren<MatryoshkaFishCtrl>();
            m_Thunder2BonusChoose = GetComponentInChildren<Thunder2BonusChoose>();
            m_SerialDrillCrabCtrl = GetComponentInChildren<SerialDrillCrabCtrl>();
            FeatureID = string.Empty;

            state = enumFishState.enumFishIdle;
            // One native instance per fish, paired with the release in Dispose.
            _pNativeObject = FishRbDll_Wrapper.CreateInstance();
        }


        /// <summary>
        /// Unity destroy hook; routes into Dispose so the native handle is released with the
        /// GameObject.
        /// </summary>
        void OnDestroy()
        {
            Dispose();
        }


        
        
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Frees the native handle only when it is non-zero and zeroes it afterwards, so repeated
        /// calls are harmless. Called with true, it also tells the GC to skip finalisation of this
        /// object.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (_pNativeObject != IntPtr.Zero)
            {
                FishRbDll_Wrapper.DisposeInstance(_pNativeObject);
                _pNativeObject = IntPtr.Zero;
            }

            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

       
       

        /// <summary>
        /// Hands cleanup to the movement behavior and drops the reference.
        /// </summary>
        public void Release()
        {   
            m_behavior.Release();
            m_behavior = null;
        }


        /// <summary>
        /// Changes only type; kind, rate, forces and odds keep the values from the last Init.
        /// </summary>
        public void SetType(Fish2D.enumFishType type)
        {
            this.type = type;
        }

        /// <summary>
        /// Forwards to the rigid body; the ThrustForce property above is not updated.
        /// </summary>
        public void setThrustForce(float thrustForce)
        {
            craft.ThrustForce = thrustForce;
        }

        public void setProjectArea(float projectArea)
        {
            craft.ProjectedArea = projectArea;
        }

        public void setDisableDragForce(bool disableDragForce_)
        {
            craft.dragForceFlag = disableDragForce_;
        }

        //层级关系通过实际项目资源体现，是否不在框架定。框架提供设置FishType设置，资源目录客户端及服务端约定使用的FishType;不去操作资源
        public void Init(enumFishType type, Vector3 vPosition, float fOrientation, enumFishSubType SubType = enumFishSubType.SpecialFish_None, int groupType = 0)
        {

            // Cleared first so a value from an earlier spawn cannot survive when no later branch
            // assigns one.
            BackSwimCount = 0;

            // Moving is set before any early return, so a king taco without a pop point still
            // leaves Init in this state.
            state = enumFishState.enumFishMoving;


            //重置子对象位置
            transform.GetChild(0).localPosition = Vector3.zero;
            // Clears the last hit point stored from a previous spawn.
            lastHitPostion = Vector3.zero;


            // Re-enables steering for this spawn and clears the leaving state further down.
            m_SteerForOceanKing2D.isAction = true;
            m_TreasureHitCoroutine = null;
            m_IsZalneLinFishInit = false;

            // The king spider crab starts at a tenth of its size and roars; the per-type switch
            // below has no case for it, so this scale stays.
            if (type == enumFishType.enumType_KingSpiderCrab)
            {
                this.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                AudioManager.Instance.PlayOneShot("03_Kingcrab_Roar", 1f);
            }

            // Both tables are indexed by the enum's integer value, so the enum order must match
            // the table rows.
            kind = FishType[(int)type].kind;        // 鱼类型指定赔率倍数
            rate = FishType[(int)type].rate;            // 通过配置或客户端调整赔率
            this.type = type;
            group = 0;
            this.groupType = groupType;
            this.SubType = SubType;
            isKilled = false;


            isInView = false;

            isSpecialLeave = false;
            isLargeOddFish = IsWinningsFish();
            // Fish that belong to a group are never treated as large-odds fish, even when
            // IsWinningsFish returns true.
            if (this.groupType != 0)
                isLargeOddFish = false; //进厂保险箱鱼不做大奖鱼处理

            // King taco fish are parented to a fixed pop point from FishMaintainer. With no point,
            // Init ends the fish and returns early, skipping colliders, the spawn registration and
            // CheckTransparent.
            if (IsKingTaco())
            {
                //渐现道具初始化标识
                m_IsStageNotReady = false;
                m_IsKingTacoFadeOut = false;
                m_IsKingTacoLeaving = false;

                //只有时光塔可以设置初始化方位
                Transform tacoParent = FishMaintainer.Instance.GetTacoPoint(type);
                if (tacoParent == null)
                {
                    Debug.LogError("Init KingTaco Pop Point is null ! Type:" + type.ToString());
                    End();
                    return;
                }
                m_IsKingTacoLeave = false;
                this.transform.parent = tacoParent;
                // Zero local position and identity rotation place the fish exactly on the pop
                // point.
                this.transform.localPosition = Vector3.zero;
                this.transform.localRotation = Quaternion.identity;
                // Art-set scale per taco variant; z is set to 0. Example: KingTaco_03 gets 1.4 on
                // x and y.
                switch (type)//时光塔不同类型不同倍大小设置 美术规定
                {
                    case enumFishType.enumType_KingTaco_01:
                    case enumFishType.enumType_KingTaco_02:
                    case enumFishType.enumType_KingTaco_04:
                        this.transform.localScale = new Vector3(1.8f, 1.8f, 0);
                        break;
                    case enumFishType.enumType_KingTaco_03:
                    case enumFishType.enumType_KingTaco_05:
                        this.transform.localScale = new Vector3(1.4f, 1.4f, 0);
                        break;
                    case enumFishType.enumType_KingTaco_06:
                        this.transform.localScale = new Vector3(1.1f, 1.1f, 0);
                        break;
                }

                if (KingTacoFirstRadiusChecker != null)
                {
                    TacoSetLockableCollider(KingTacoFirstRadiusChecker);
                }

            }

            // Order in layer is sort basis + priority × 500 + 170. Example: basis 1000 and
            // priority 3 give 1000 + 1500 + 170 = 2670.
            if (type == enumFishType.enumType_ZalnelinFish)
            {
                if (m_ZalneLinFishCtrl != null)
                {
                    m_ZalneLinFishCtrl.ZalneLinFishInit();
                    int sortBasisRound = m_SpriteLayerHandler.GetSortBasis();
                    m_ZalneLinFishCtrl.SetOrderInLayer(sortBasisRound + (FishType[(int)type].priority * 500) + 170);
                }
            }
            else if (type == enumFishType.enumType_ZombieFish)
            {
                // The zombie fish's own state machine restarts at Idle.
                m_ZombieState = enumZombieState.Idle;
            }
            else if (type == enumFishType.enumType_LuckyCat)
            {
                if (m_LuckyCatCtrl != null)
                {
                    // The LuckyCat number canvas uses the same formula with +10, so it sorts just
                    // above the fish's base order.
                    int sortBasisRound = m_SpriteLayerHandler.GetSortBasis();
                    m_LuckyCatCtrl.SetParticleActive(false);
                    // Collider slot 1 gets radius 70 and is switched on for LuckyCat.
                    ColliderHandler.SetCollierRadius(1, 70);
                    ColliderHandler.OpenCollider(1);
                    m_LuckyCatCtrl.SetChildObjectLayer(18);
                    m_LuckyCatCtrl.SetNumberCanvas(sortBasisRound + (FishType[(int)type].priority * 500) + 10);
                    // The skin index and position are reset so no earlier look carries into this
                    // spawn.
                    m_LuckyCatCtrl.ResetPos();
                    m_LuckyCatCtrl.SetSkin(1);
                }
            }

            //漩涡鱼移动初始化
            if (m_SteerForOceanKing2D != null)
            {
                // Vortex movement state: the leaving flag and its timer are reset for the new
                // spawn.
                m_SteerForOceanKing2D.isFishLeaving = false;
                m_SteerForOceanKing2D.fishLeavingTime = 0;
            }

            //默认恐龙吐火动画结束回调注册,吐火平移完毕，后退动画结束
            FishAnimationEventListener animState = this.GetComponentInChildren<FishAnimationEventListener>();
            if (animState != null)
            {
                // Each listener is removed before being added, so repeated Init calls on the same
                // object never register the same handler twice.
                animState.SpitFireEnd.RemoveListener(OnSpitFireEnd);
                animState.SpitFireEnd.AddListener(OnSpitFireEnd);

                animState.CowerEnd.RemoveListener(OnCowerEnd);
                animState.CowerEnd.AddListener(OnCowerEnd);

                animState.MoveFoward.RemoveListener(OnMoveForward);
                animState.MoveFoward.AddListener(OnMoveForward);

            }
            isDragonDead = false;

            odds = FishKind[(int)kind].MinOdds;

            ThrustForce = FishType[(int)type].fSpeedForce;
            SteerForce = FishType[(int)type].SteerForce;


            // Setting every axis to 99999 makes InitCraft start the fish far off-screen;
            // CHTanabataFish below uses the same position.
            if (type == Fish2D.enumFishType.enumType_FireDragon)
            {
                vPosition = Vector3.one * 99999f;//说明一进场有一个动画淡入效果，先隐藏
            }
            if (this.type == Fish2D.enumFishType.enumType_CHTanabataFish)
            {
                m_CHTanabataFishParticle.SetActive(true);
                vPosition = Vector3.one * 99999f;
                this.isCanChooseLockTarget = true;
            }
            if (this.type == Fish2D.enumFishType.enumType_Pixie)
            {
                m_PixieFishParticleStar.SetActive(true);
                m_PixieFishParticleMagic.SetActive(false);
            }
            // Receives the position after the off-screen overrides, along with the table thrust.
            InitCraft(vPosition, fOrientation, ThrustForce);

            // Counters are cleared after InitCraft, so nothing InitCraft does depends on the
            // previous spawn's ticks.
            tick = 0;
            TickUint = 0;
            iTick = 0;
            lifeTick = 0;
            fPrepareTime = 0;
            fInitTime = 0;

            //中心初始化
            th = 0;
            rx = 0;
            ry = 0;
            //恢复摇头行为
            MotionState = 0;


            leavingAcceRatio = 1;
            
            // Init Animation

            gameObject.SetActive(true);
          

            // Enable Effect / Attachment
            EnableEffect(0, false,true);

            // Runs after the GameObject is activated, since animators on an inactive object are
            // not updated.
            InitSetAnimation();

            if (m_SpriteLayerHandler != null)
            {
                // Sprite sort order comes from the FishType priority within the "Fish" layer.
                m_SpriteLayerHandler.SetSpriteSort("Fish", FishType[(int)type].priority);
            }


            //处理组鱼
            if (IsCombineFish())
            {
                // Combined fish show no shadows.
                EnableShadow(false);
            }

            if (SubType == enumFishSubType.SpecialFish_Wind)
            {
                //飞天放到最高层
                if (m_SpriteLayerHandler != null)
                {
                    // The Wind subtype is drawn on top of the other fish layers.
                    m_SpriteLayerHandler.MoveToSpaceTop();
                }
            }
            // Per-type orientation. Seats 2 and up are the top side, so several types flip scale
            // or rotate the child to face that player. Example: a DragonBoat with fOrientation 270
            // keeps scale (1,1,1) for seat 0 but gets (-1,1,1) for seat 3.
            switch (type)
            {
                //闪电鲨初始化
                case Fish2D.enumFishType.enumType_FlashShark:
                    // GetComponent is tried first so the component is added at most once per
                    // object.
                    m_skillFlashRange = this.GetComponent<SkillFlashRange>();
                    if (m_skillFlashRange == null)
                        m_skillFlashRange = this.gameObject.AddComponent<SkillFlashRange>();
                    if (AudioManager.Instance != null)
                    {
                        //闪电鲨计数添加
                        AudioManager.Instance.m_FlashFishCount++;
                        // The count in AudioManager goes up by one for each FlashShark spawn.
                        m_FishIsPlaySound = false;
                        m_FishSoundTimer = m_FlashFishPlaySoundTime;
                    }
                    break;
                case Fish2D.enumFishType.enumType_GoldenToad:
                    m_FishIsPlaySound = false;
                    m_FishSoundTimer = m_FlashFishPlaySoundTime;
                    break;
                case Fish2D.enumFishType.enumType_MoonRabbit:
                    // For top seats the child is turned to 270 degrees and y is mirrored; bottom
                    // seats only get their scale reset.
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)//玩家位置上方
                    {
                        this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 270);
                        this.transform.localScale = new Vector3(1, -1, 1);
                    }
                    else
                    {
                        this.transform.localScale = new Vector3(1, 1, 1);
                    }
                    break;
                case Fish2D.enumFishType.enumType_ZalnelinFish:
                    m_FishIsPlaySound = false;
                    m_FishSoundTimer = m_ZalneLinFishSoundPlaySoundTime;
                    this.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    break;
                case Fish2D.enumFishType.enumType_Fish2019:
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)//玩家位置上方
                    {
                        // Negating both x and y at 0.75 scale mirrors the fish through its center,
                        // which is the same as a 180 degree turn for top seats.
                        this.transform.localScale = new Vector3(-0.75f, -0.75f, 1);
                    }
                    else
                    {
                        this.transform.localScale = new Vector3(0.75f, 0.75f, 1);
                    }
                    break;
                case Fish2D.enumFishType.enumType_JackOLantern:
                case Fish2D.enumFishType.enumType_ChristmasFish:
                case Fish2D.enumFishType.enumType_KangarooFish:
                    // Rotation and scale are reset first, so bottom seats keep identity values and
                    // only top seats get the 180 degree turn and y flip.
                    this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 0);
                    this.transform.localScale = new Vector3(1, 1, 1);
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)//玩家位置上方
                    {
                        this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 180);
                        this.transform.localScale = new Vector3(1, -1, 1);
                    }
                    break;
                case Fish2D.enumFishType.enumType_DragonBoat:
                case Fish2D.enumFishType.enumType_VietnamGirl:
                    this.transform.localScale = new Vector3(1, 1, 1);
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat < 2)//玩家位置下方
                    {
                        // The threshold here is 255, while GemFish, VampireDuke and Pixie below
                        // switch at 180.
                        if (fOrientation >= 255)
                        {
                            this.transform.localScale = new Vector3(1, 1, 1);
                        }
                        else
                        {
                            this.transform.localScale = new Vector3(-1, 1, 1);
                        }
                    }
                    else//玩家位置上方 y中线一下为下方
                    {
                        if (fOrientation >= 255)//方向右 
                        {
                            this.transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            this.transform.localScale = new Vector3(1, 1, 1);
                        }
                    }
                 
                    break;
                case Fish2D.enumFishType.enumType_SaintPatrick:
                    this.transform.localScale = new Vector3(1, 1, 1);
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)//玩家位置上方
                    {
                        this.transform.localScale = new Vector3(-1, 1, 1);
                    }
                    break;
                case Fish2D.enumFishType.enumType_GemFish:
                case Fish2D.enumFishType.enumType_VampireDuke:
                case Fish2D.enumFishType.enumType_Pixie:
                    this.transform.localScale = new Vector3(1, 1, 1);
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat < 2)//玩家位置下方
                    {
                        // Example: seat 1 with fOrientation 200 gives child rotation 90 and scale
                        // (1,-1,1); seat 2 with the same orientation gives 270 and (1,1,1).
                        if (fOrientation >= 180)//左
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
                            this.transform.localScale = new Vector3(1, -1, 1);
                        }
                        else
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 270);
                            this.transform.localScale = new Vector3(1, 1, 1);
                        }
                    }
                    else//玩家位置上方 y中线一下为下方
                    {
                        if (fOrientation >= 180)//左 
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 270);
                            this.transform.localScale = new Vector3(1, 1, 1);
                        }
                        else
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
                            this.transform.localScale = new Vector3(1, -1, 1);
                        }
                    }
                    break;
                case Fish2D.enumFishType.enumType_TurkeyFeast:
                    this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 0);
                    this.transform.localScale = new Vector3(1, 1, 1);
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat < 2)//玩家位置下方
                    {
                        // TurkeyFeast only rotates the child: 270 or 90 depending on seat and
                        // orientation, with scale left at (1,1,1).
                        if (fOrientation >= 255)//下方向左
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 270);
                        }
                        else
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
                        }
                    }
                    else//玩家位置上方 y中线一下为下方
                    {
                        if (fOrientation >= 255)//右
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
                        }
                        else
                        {
                            this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 270);
                        }
                    }
                    break;
                case Fish2D.enumFishType.enumType_CHTanabataFish:      
                    if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat < 2)//玩家位置下方
                    {
                        // Only the child's rotation depends on the seat; CHTanabataFish scale is
                        // left as it was.
                        this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 270);
                    }
                    else//玩家位置上方 y中线一下为下方
                    {
                        this.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
                    }
                    break;
                case Fish2D.enumFishType.enumType_MatryoshkaFish:
                    // extraType must already be set when Init runs, since it is read here.
                    m_MatryoshkaFishCtrl.Init(extraType);
                    break;
                case Fish2D.enumFishType.enumType_SerialDrillCrab:
                    // The SerialDrillCrab's paralysis state is switched off at spawn.
                    m_SerialDrillCrabCtrl.SetMalfunctionParalysisActivte(false);
                    break;
            }
            // The first matching branch wins. The treasure subtype is checked before any type, so
            // a treasure LuckyCat gets 5, not 4; a FireStorm fish gets 1 only when the lobby level
            // is vip.
            if(FishRules.IsTreasureFish(SubType))//藏宝鱼触发直线游动
            {
                BackSwimCount = 5;
            }
            else if(type == enumFishType.enumType_FifaFish)//1019 随机倒3次球
            {
                BackSwimCount = 7;
            }
            else if (type == enumFishType.enumType_LuckyCat)//前进游动
            {
                BackSwimCount = 4;
            }
            else if (type == enumFishType.enumType_MatryoshkaFish || type == enumFishType.enumType_GoldenToad)
            {
                BackSwimCount = 3;
            }
            // 火海蟹巡游  体验场火海蟹直游，不会炸
            else if (SubType == enumFishSubType.SpecialFish_FireStorm && GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.vip)
            {
                BackSwimCount = 1;
            }
            else if (type == enumFishType.enumType_TurkeyFeast || type == enumFishType.enumType_EasterFish || type == enumFishType.enumType_ZalnelinFish || type == enumFishType.enumType_ZombieFish)
            {
                BackSwimCount = 1;
            }
            // Colliders and attachments are enabled before registering with FishMaintainer, so the
            // fish is fully active when it is announced.
            EnableCollider(true);
            EnableAttachment(true);
            FishMaintainer.Instance.OnFishSpawned(this);

            // Transparency needs the final type, state and subtype, so it runs last.
            CheckTransparent();
           
        }

        /// <summary>
        /// Recomputes transparency from the main player's active skills. Later checks override
        /// earlier ones: with a bomb skill active, a fish the fire-storm rule hid becomes visible
        /// unless it is a BombCrab. Nothing is applied when GameClient.Instance is null.
        /// </summary>
        public void CheckTransparent()
        {
            bool isTransparent = false;
            if (ValriZo.GameClient.Instance != null)
            {
                //群鱼鬼火儿稍微有点特殊
                if (ValriZo.GameClient.Instance.getSkillSystem().IsFireStorm(ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()))
                {
                    isTransparent = FishRules.IsFireStormHide(this);
                }
                else if(ValriZo.GameClient.Instance.getSkillSystem().IsEquipSkillTurrent(ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()))
                {
                    isTransparent = FishRules.IsSpecialHide(this);
                }

                // In the pk level the bomb-skill checks are skipped, and the fire-storm or turret
                // result stands.
                if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)//体验场不加这个透明反而没问题。
                {
                    if (ValriZo.GameClient.Instance.getSkillSystem().IsMultiBombSkill(ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()) 
                        && state != enumFishState.enumFishCatching) //投弹处理 
                    {
                        isTransparent = type == enumFishType.enumType_MultiBombCrab;
                    }
                    if (ValriZo.GameClient.Instance.getSkillSystem().IsBombSkill(ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()) 
                        && state != enumFishState.enumFishCatching) //投弹处理 
                    {
                        // Each check assigns rather than combines, so if both the multi-bomb and
                        // bomb skills are active, the BombCrab test decides.
                        isTransparent = type == enumFishType.enumType_BombCrab;
                    }
                    if (ValriZo.GameClient.Instance.getSkillSystem().IsSerialDrillSkill(ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()) 
                        && state != enumFishState.enumFishCatching) //投弹处理 
                    {
                        isTransparent = type == enumFishType.enumType_SerialDrillCrab;
                    }
                }

                Transparent(isTransparent);
            }
        }

        /// <summary>
        /// Currently it only re-runs CheckTransparent.
        /// </summary>
        public void CheckMinBet()
        {
            CheckTransparent();
        }

        #region Private
       
        /// <summary>
        /// Cleared to zero in each Init.
        /// </summary>
        private Vector3 lastHitPostion = Vector3.zero;

        /// <summary>
        /// Delay that Init copies into m_FishSoundTimer for ZalnelinFish.
        /// </summary>
        private float m_ZalneLinFishSoundPlaySoundTime = 2.113f;//海耶鱼进入可视范围播放音效时间
        private float m_ZalneLinFishSoundIntervalTime = 1f;//进入可视范围的音效间隔
        /// <summary>
        /// Three rotation values, all starting at zero.
        /// </summary>
        private float[] rotateV = new float[3] { 0, 0, 0 };
        [SerializeField]
        private float m_fTimeTick = 0.5f;
        [SerializeField]
        private int m_fSpeed = 50;
        [SerializeField]
        private float m_fShakeTime = 6f;
        [SerializeField]
        private const float m_GoldenToadPlaySoundTime = 2.113f;
        [SerializeField]
        private const float m_GoldenToadSoundIntervalTime = 1f;

        #endregion
      
        #region Private
        /// <summary>
        /// Public but excluded from Unity serialization, so it always starts false on a new
        /// instance.
        /// </summary>
        [NonSerialized] public bool m_bIsReadyToShot = false;//主要用于时间调度 并不适合作为条件判断
        [NonSerialized] public bool m_bIsHaveNextShot = false;//主要用于时间调度 并不适合作为条件判断

        /// <summary>
        /// Stored rotation kept between frames.
        /// </summary>
        private Quaternion Pre_rotation;
      
        /// <summary>
        /// Public flag alongside BackSwimCount for backward swimming.
        /// </summary>
        public bool isBackSwim = false;

        #endregion

        //进入或出界计时圆周旋转
        private bool isRotationOverCircle = false;
      
        /// <summary>
        /// Angle value that starts at 0.
        /// </summary>
        private float randAngle = 0;

      
        //将确定的角度保留
        private Quaternion Border_rotation;

        //大鱼倒退间隔计数
        private float BackSwimDelayTime = 0;

        /// <summary>
        /// Working vectors kept as fields so they are not allocated anew.
        /// </summary>
        private Vector3 vTmp = Vector3.zero;
        private Vector3 d = Vector3.zero;
        private bool bOtherWhale = false;

        /// <summary>
        /// Static, so each callback is shared by every Fish2D instance rather than held per fish.
        /// </summary>
        private static TweenCallback cjx = null;
        private static TweenCallback cjy = null;
        private static TweenCallback cjz = null;
   
        /// <summary>
        /// Stored position vector kept on the instance.
        /// </summary>
        private Vector3 pos;
    }

}
