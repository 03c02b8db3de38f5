/*
 * Runs a three-ring roulette bonus for one seat. UseSkill locks weapons and other skills, fills
 * the ring labels from WheelCrabData and, after the declare board, moves the wheel panel beside
 * the player. Each StartFirst/Second/ThirdRound call picks a target angle and arms a FixedUpdate
 * state machine. That machine accelerates, cruises, decelerates in five stages and stops on the
 * target, writing each angle through the SpinWheel delegate. SpinEnd then calls CheckNextWheel,
 * which either moves the animator to the next ring or reveals the award and runs WheelAll to fly
 * the score to the declare board and pay out. A big-win display steps through Maxs via
 * OnBigWinShow, OnJumpOdds and ChangeOddsText, and UnuseSkill tears everything down, including on
 * the 90-second timeout.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class SkillWheel : SkillModel
    {
        /// <summary>
        /// Lifetime in seconds; UseSkill copies it into m_TotalExistTimer, and Update ends the
        /// skill once the timer passes it.
        /// </summary>
        private const float m_TOTAL_EXIST_TIME = 90f;
        private Timer m_Timer;
        private float m_TotalExistTimer;
        /// <summary>
        /// While true, Update never ends the skill on timeout; UseSkill resets it to false.
        /// </summary>
        private bool m_ReceiveExplosion;

        //2019/2/25 新轉輪
        #region NewWheel
        private int[] FIRST_ODDS = new int[] { 0, 2, 4, 6 };
        /// <summary>
        /// First ring: 8 slots of FIRST_ANGLE degrees each. Even slots (FIRST_ODDS) hold the four
        /// First odds and odd slots hold arrows that lead to the next ring.
        /// </summary>
        private int[] FIRST_ARROW = new int[] { 1, 3, 5, 7 };
        private const float FIRST_ANGLE = 45f;
        /// <summary>
        /// Half a slot, so a first-ring target lands on a slot's centre: slot 3 is 3*45+22.5 =
        /// 157.5 degrees.
        /// </summary>
        private const float FIRST_MARGIN = 22.5f;

        private int[] SECOND_ODDS = new int[] { 1, 2, 4, 5 };
        /// <summary>
        /// Second ring: 6 slots of 60 degrees, with odds on slots 1, 2, 4 and 5 and arrows on 0 and
        /// 3; its targets use (slot+1)*60, so slot 5 maps to 360 % 360 = 0.
        /// </summary>
        private int[] SECOND_ARROW = new int[] { 0, 3 };
        private const float SECOND_ANGLE = 60f;

        private int[] THIRD_ODDS = new int[] { 0, 1 };
        /// <summary>
        /// Third ring: 3 slots of 120 degrees; odds on slots 0 and 1, an arrow on slot 2, targets
        /// slot*120 with no margin.
        /// </summary>
        private int[] THIRD_ARROW = new int[] { 2 };
        private const float THIRD_ANGLE = 120f;

        /// <summary>
        /// Tween id put on the score and big-win fly-to-board moves, so UnuseSkill can kill them by
        /// id if the skill ends mid-flight.
        /// </summary>
        private string WHEEL_MOVE_KEY = "fishhunter_wheel_move";
        /// <summary>
        /// Suffix for the "Roulette_Ingots" sound. Init resets it to 0, OnJumpOdds raises it by one
        /// per step, and it is capped at 7.
        /// </summary>
        private int m_OddSoundIndex = 1;
        [SerializeField]
        private float m_fDelayShowEffect = 1.65f;
        #region 外部輪子
        private SkillWheelObject m_Object;
        #endregion

        private Sequence m_Seq;
        private WheelCrabData m_WheelData;
        private WeaponManager m_WeaponManager;
        private PlayerUIManager m_PlayerUI;
        /// <summary>
        /// Which ring is active (0, 1 or 2). It picks the SpinWheel target, the m_SlowAngle entry,
        /// the mask and the win-element arrays.
        /// </summary>
        private int m_WheelIndex;
        /// <summary>
        /// Slot index the active ring stops on; CheckNextWheel and AwakeShow use it to pick the
        /// highlighted element.
        /// </summary>
        private int m_Index;
        /// <summary>
        /// True when the active ring stops on an arrow, so CheckNextWheel goes to the next ring
        /// instead of ending.
        /// </summary>
        private bool m_bArrow;

        /// <summary>
        /// Cruise speed in degrees per second. Each Start*Round overwrites it (400, 450, 480), and
        /// SpinLow lowers it stage by stage, so it must be reset before every spin.
        /// </summary>
        private float m_MaxSpeed = 250;
        /// <summary>
        /// Seconds to reach cruise speed; m_AddSpeed = m_MaxSpeed / 0.3, e.g. 400 / 0.3 ≈ 1333
        /// deg/s².
        /// </summary>
        private float m_AddSpeedTime = 0.3f;
        private float m_AddSpeed;
        /// <summary>
        /// Minimum cruise time before CheckWheelRange starts testing whether deceleration can
        /// begin.
        /// </summary>
        private const float m_MaxSpinTime = 0.1f;
        private float m_SpiningTime;

        private GameObject m_AwardElement;

        private Coroutine m_WheelAllCoroutine;
        #region 轉輪主面板
        [SerializeField]
        private Animator m_MainAnimator;
        [SerializeField]
        private Animator m_BaseFirstAnimator;
        [SerializeField]
        private Animator m_BaseSecondAnimator;
        [SerializeField]
        private Animator m_BaseThirdAnimator;
        [SerializeField]
        private Animator m_TopFirstAnimator;
        [SerializeField]
        private Animator m_TopSecondAnimator;
        [SerializeField]
        private Animator m_TopThirdAnimator;
        [SerializeField]
        private Text m_MaxText;
        [SerializeField]
        private Text[] m_FirstTexts;
        [SerializeField]
        private Text[] m_SecondTexts;
        [SerializeField]
        private Text[] m_ThirdTexts;
        [SerializeField]
        private Text[] m_FirstTextsLight;
        [SerializeField]
        private Text[] m_SecondTextsLight;
        [SerializeField]
        private Text[] m_ThirdTextsLight;
        [SerializeField]
        private Text m_ScoreWord;
        [SerializeField]
        private Text m_BigWinWord;
        [SerializeField]
        private GameObject[] m_FirstWheel;
        [SerializeField]
        private GameObject[] m_SecondWheel;
        [SerializeField]
        private GameObject[] m_ThirdWheel;
        [SerializeField]
        private GameObject[] m_FirstWinElements;
        [SerializeField]
        private GameObject[] m_SecondWinElements;
        [SerializeField]
        private GameObject[] m_ThirdWinElements;
        [SerializeField]
        private Image[] m_MaskWheels;
        [SerializeField]
        private GameObject m_SecondEffect;
        [SerializeField]
        private GameObject[] m_AwardEffect;
        [SerializeField]
        private GameObject m_JoinEffect;
        #endregion

        #region BigWin
        [SerializeField]
        private Canvas m_canvas;
        [SerializeField]
        private GameObject m_BigWin;
        [SerializeField]
        private Animator m_BigWinAnimtor;
        [SerializeField]
        private GameObject m_BigWinEffect;
        [SerializeField]
        private GameObject m_BigWinIngotsEffect;
        #endregion

        #region Wheel
        [SerializeField]
        private GameObject m_WheelObj;
        [SerializeField]
        private GameObject m_WinScore;
        [SerializeField]
        private GameObject m_WinScoreTextObj;
        [SerializeField]
        private Animator m_WinScoreAnimtor;
        #endregion

        #endregion

        #region 中間漩渦輪子移動

        /// <summary>
        /// Spin phases run by UpdateStates. READYTOSPIN accelerates, RUNNING cruises until the
        /// angle window matches, SLOW decelerates in stages, and END stops and schedules
        /// CheckNextWheel. NONE is idle.
        /// </summary>
        enum WheelState : int
        {
            NONE,
            READYTOSPIN,
            RUNNING,
            SLOW,
            END,
        
        }
        private WheelState m_WheelState;
        /// <summary>
        /// Writes an angle to the active ring's pieces; each Start*Round points it at
        /// SetWheelFirst, SetWheelSecond or SetWheelThird. RotateWheel invokes it whenever the
        /// state is not NONE, so it must be set before leaving NONE.
        /// </summary>
        private System.Action<float> SpinWheel;
        /// <summary>
        /// Target rest angle in [0, 360) for the active ring, chosen in Start*Round.
        /// </summary>
        private float m_WheelAngle;
        /// <summary>
        /// Accumulated rotation. It starts at 0 and only decreases while spinning, so it is
        /// negative during a spin, and SpinEnd resets it.
        /// </summary>
        private float m_RunAngle;
        private float m_Speed;
        /// <summary>
        /// Per-ring angle that deceleration is expected to cover. CheckWheelRange subtracts it so
        /// slowing starts early enough to stop near m_WheelAngle.
        /// </summary>
        [SerializeField]
        private float[] m_SlowAngle;
        //240 120 60 20 0
        private float[] m_SlowDownSpeed = new float[] { 240f, 120f, 60f,20f, 0f };
        /// <summary>
        /// Five deceleration stages paired by index with m_SlowDownSpeed. Stage n ramps linearly
        /// from the previous stage's speed (or cruise for stage 0) to m_SlowDownSpeed[n] over
        /// m_SlowDownTime[n] seconds, e.g. 400→240 in 0.5 s, then 240→120 in 0.45 s, down to 20→0
        /// in 1 s.
        /// </summary>
        private float[] m_SlowDownTime = new float[] { 0.5f, 0.45f, 0.4f, 0.35f,1f };

        /// <summary>
        /// Current index into the two deceleration arrays; reaching their length ends the spin.
        /// </summary>
        private int m_SlowDownState;
        /// <summary>
        /// Seconds left in the current deceleration stage.
        /// </summary>
        private float m_SlowDowning;
        private float m_NowAngle;

        /// <summary>
        /// Half-width in degrees of the window in which CheckWheelRange lets deceleration start:
        /// 15, 20 or 40 per ring.
        /// </summary>
        private float m_DiffAngle;
        /// <summary>
        /// Random offset within a fraction of m_DiffAngle, so the ring does not stop at exactly the
        /// same point each time.
        /// </summary>
        private float m_RandDiff;

        #endregion

        //---一些數值
        #region
        private int m_MaxIndex = -1;
        private float m_OddsSpeed = 1f;
        /// <summary>
        /// Animator speed for each big-win step, indexed by m_MaxIndex before it is incremented;
        /// steps past the end reuse the last value.
        /// </summary>
        private float[] m_OddsSpeeds = { 0.85f, 1.0f, 1.4918f, 1.8221f, 2.2255f, 2.7183f };
        private float m_TotalShowTime;

        /// <summary>
        /// Delays: SpinEnd waits m_fCheckNextTime before CheckNextWheel, an arrow waits
        /// m_fGoToNextTime before the next animator state, and WheelAll waits m_fWheelAllDelayTime
        /// before the award sequence.
        /// </summary>
        [Header("Go to next layer delay time")]
        [SerializeField]
        private float m_fCheckNextTime = 0.5f;
        [SerializeField]
        private float m_fGoToNextTime = 1f;
        [SerializeField]
        private float m_fWheelAllDelayTime = 1.5f;
        #endregion
        /// <summary>
        /// Two language-dependent images; Init fills them from m_LangDatas, where entries 0-2 feed
        /// the first image and 3-5 the second, in CHT/CHS/EN order.
        /// </summary>
        [SerializeField]
        private Image[] m_LangImage;
        [SerializeField]
        private Sprite[] m_LangDatas;

        /// <summary>
        /// Lifetime check: once the timer passes m_TotalExistTimer and no explosion was received,
        /// the timer is cleared before UnuseSkill so this branch runs only once.
        /// </summary>
        protected override void Update()
        {
            //--- 存在時間
            base.Update();
            bool IsTime =
                m_Timer != null &&
                m_Timer.IsAbove(m_TotalExistTimer) &&
                !m_ReceiveExplosion;

            if (IsTime == true)
            {
                m_Timer = null;
                HideDeclaredBoard(false);
                UnuseSkill();
            }
        }

        /// <summary>
        /// Spin physics run here so that Time.fixedDeltaTime matches each step. The state is
        /// advanced before the angle is applied, so a ring shows the angle computed in the same
        /// step.
        /// </summary>
        private void FixedUpdate()
        {
            UpdateStates();
            RotateWheel();
        }

        private void UpdateStates()
        {
            switch (m_WheelState)
            {
                case WheelState.NONE:
                    break;

                case WheelState.READYTOSPIN:
                    ReadySpin();
                    break;

                case WheelState.RUNNING:
                    SpinRun();
                    break;

                case WheelState.SLOW:
                    SpinLow();
                    break;

                case WheelState.END:
                    SpinEnd();
                    break;
            }
        }

        private void RotateWheel()
        {
            // In NONE, SpinWheel may still be unassigned, which is one reason the idle state skips
            // the invoke.
            if (m_WheelState!= WheelState.NONE)
            {
                SpinWheel.Invoke(m_RunAngle);
            }
        }

        /// <summary>
        /// Acceleration phase: speed grows by m_AddSpeed each second until capped at m_MaxSpeed,
        /// then RUNNING takes over. The angle still moves on the same step.
        /// </summary>
        private void ReadySpin()
        {
            m_Speed += Time.fixedDeltaTime * m_AddSpeed;

            if (m_Speed>= m_MaxSpeed)
            {
                m_Speed = m_MaxSpeed;
                m_WheelState = WheelState.RUNNING;
            }
            m_RunAngle -= Time.fixedDeltaTime * m_Speed;
        }

        /// <summary>
        /// Cruises at constant speed; after m_SpiningTime runs out, every step tests whether the
        /// ring is in the stopping window.
        /// </summary>
        private void SpinRun()
        {
            m_SpiningTime -= Time.fixedDeltaTime;
            m_RunAngle -= Time.fixedDeltaTime * m_Speed;
            if (m_SpiningTime<= 0)
            {
                CheckWheelRange();
            }
        }

        /// <summary>
        /// C#'s % keeps the sign of a negative dividend, so with m_RunAngle negative the sum falls
        /// in (-360, 0] and +360 brings it to (0, 360]. Example: m_RunAngle -1000, m_SlowAngle 300,
        /// m_RandDiff 5 gives -1295 % 360 = -215, then 145. With a target of 157.5 and a window of
        /// 15, the gap is 12.5, so SLOW starts.
        /// </summary>
        private void CheckWheelRange()
        {
            //計算角度和目標角度差距
            float EndAngle = (m_RunAngle - m_SlowAngle[m_WheelIndex] +m_RandDiff) % 360 + 360;
            if (System.Math.Abs(EndAngle - m_WheelAngle) < m_DiffAngle)
            {
                //進入降速
                m_WheelState = WheelState.SLOW;
                m_SlowDownState = 0;
                // Stage 0 starts with its full duration; m_MaxSpeed still holds the cruise speed,
                // which is the start of the first ramp.
                m_SlowDowning = m_SlowDownTime[m_SlowDownState];
                m_NowAngle = m_RunAngle;
            }
        }

        private void SpinLow()
        {
            // The slope is the stage's speed drop over its duration, e.g. stage 0 in round one is
            // (400-240)/0.5 = 320 deg/s². The clamp below keeps speed from undershooting the stage
            // target.
            m_Speed -= Time.fixedDeltaTime* (m_MaxSpeed- m_SlowDownSpeed[m_SlowDownState]) / m_SlowDownTime[m_SlowDownState];

            if (m_Speed<m_SlowDownSpeed[m_SlowDownState])
            {
                m_Speed = m_SlowDownSpeed[m_SlowDownState];
            }
            m_RunAngle -= Time.fixedDeltaTime * m_Speed;

            m_SlowDowning -= Time.fixedDeltaTime;
            if (m_SlowDowning<=0)
            {
                m_SlowDownState++;
                if (m_SlowDownState< m_SlowDownTime.Length)
                {
                    // The finished stage's target becomes the next ramp's start speed. This is why
                    // m_MaxSpeed is overwritten and must be reset by the next Start*Round.
                    m_MaxSpeed = m_SlowDownSpeed[m_SlowDownState - 1] ;
                    m_SlowDowning = m_SlowDownTime[m_SlowDownState];
                }
                else
                {
                    m_WheelState = WheelState.END;
                }
            }
        }

        //結束
        private void SpinEnd()
        {
            // State becomes NONE before the final angle is written. RotateWheel will skip this
            // step, so the explicit invoke applies the last angle here.
            m_WheelState = WheelState.NONE;
            SpinWheel.Invoke(m_RunAngle);
            //顯示&關閉
            m_Speed = 0;
            // Zeroing the run angle only affects the next spin; the stopped ring keeps its last
            // written angle because the next round points SpinWheel at a different ring.
            m_RunAngle = 0;
            DOVirtual.DelayedCall(m_fCheckNextTime, () => CheckNextWheel());
        }

        #region API

        /// <summary>
        /// Starts the skill. The base class must run first, then the timer, bet lock, data and
        /// labels are set. After a 2-second delay, the declare board and wheel panel appear, unless
        /// the skill already ended in those 2 seconds. In that case only the HUD coin for TotalWin
        /// is shown.
        /// </summary>
        public void UseSkill(WheelCrabData Data)
        {
            //base must be call frist
            base.UseSkill();
            m_TotalExistTimer = m_TOTAL_EXIST_TIME;
            m_Timer = new Timer();
            m_Timer.Reset();
            m_ReceiveExplosion = false;
            m_SecondEffect.SetActive(false);

            m_WeaponManager = WeaponManager.Instance;
            m_PlayerUI = PlayerUIManager.Instance;
            // Bet changes stay locked for this seat until UnLock runs after the award.
            m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = true;

            // Only the local player's weapons, skill UI and other skills are locked here; other
            // seats only lose their normal gun display later.
            if (m_IsPlayerSelf == true)
            {
                //關閉其它金錢魚技能
                StopOtherSkill();
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bEnableFire = false;
                m_SkillSystem.SetLockUIClick();
                m_SkillSystem.MoveSkill(true);
            }
            //---設定轉輪格子分數, 迴旋拔模型累加
            m_WheelData = Data;
            
            
            SetWheelData();
            m_canvas.sortingOrder = 3;
            Init();
            DOVirtual.DelayedCall(2f, () =>
            {
                //超過時間秒數, 終止技能
                if (m_Timer == null)
                {
                    PlayerUIManager.Instance.DoDelayHUDCoin(m_WheelData.TotalWin, SeatID, 0.5f);
                    return;
                }
                //宣告板
                if (m_IsPlayerSelf)
                {
                    // For the local player, weapon and skill locks are applied again one second
                    // after the board appears, just before the wheel shows.
                    ShowDeclaredBoard(10, "SpecialDeclare_Wheel", "Roulette_Declare", 1,-1, 0, 0, 0, DeclaredBoardCB);
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        m_WeaponManager.RentWeaponManager(true);
                        m_WeaponManager.m_bPauseAutoShoot = true;
                        m_WeaponManager.m_bEnableFire = false;
                        StopOtherSkill();
                        ShowWheelMainObj();
                        PlayerAudio("Roulette_Chang");
                        m_WeaponManager.m_WeaponUIManager[SeatID].SetActiveNormalGun(SeatID,false);
                    });
                }
                else
                {
                    StopOtherSkill();
                    ShowDeclaredBoard(10, "SpecialDeclare_Wheel", "Roulette_Chang", 0, -1, 0, 0, 0, DeclaredBoardCB);
                    ShowWheelMainObj();
                    m_WeaponManager.m_WeaponUIManager[SeatID].SetActiveNormalGun(SeatID, false);
                }
            });
        }
        /// <summary>
        /// Reparents the panel under the seat's UI without keeping world position. After 1 s it
        /// raises the sort order and slides the panel 1 s toward the bet board, offset 130 below
        /// for a top seat or 140 above otherwise. The "Start" trigger then begins the wheel
        /// animation.
        /// </summary>
        private void ShowWheelMainObj()
        {
            //顯示轉輪
            m_WheelObj.SetActive(true);
            PlayerUICtrl m_PlayerUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(SeatID);
            this.transform.SetParent(m_PlayerUICtrl.gameObject.transform, false);
            m_Seq = DOTween.Sequence();
            m_Seq.AppendInterval(1f);
            m_Seq.AppendCallback(() =>
            {
                m_canvas.sortingOrder = 7;
            });
            m_Seq.Append(this.transform.DOLocalMove(m_PlayerUICtrl.GetPlayerBetBoardLocalPos() + new Vector3(0, m_PlayerUICtrl.GetPlayerIsTop() ? -130 : 140, 0), 1f, false).SetEase(Ease.OutCubic));
            m_Seq.AppendCallback(() =>
            {
                m_MainAnimator.SetTrigger("Start");
            });
            if (m_IsPlayerSelf)
            {
                //顯示特效after給中獎框框時間
                DOVirtual.DelayedCall(m_fDelayShowEffect, () =>
                {
                    m_JoinEffect.SetActive(true);
                });
            }
        }

        /// <summary>
        /// Called by the declare board. It sets the displayed final money and subscribes
        /// HideSpecialDeclare, which removes itself when the board finishes hiding.
        /// </summary>
        private void DeclaredBoardCB()
        {
            SetDeclaredFinalMoney(m_WheelData.TotalWin, m_WheelData.Prize);
            m_DeclaredBoard.Event_HideFinished += HideSpecialDeclare;
        }

        /// <summary>
        /// Ends whichever result display is showing: the big-win animator if m_BigWin is active,
        /// otherwise the plain score animator.
        /// </summary>
        public void HideSpecialDeclare(PlayerDeclaredBoard Board)
        {
            m_DeclaredBoard.Event_HideFinished -= HideSpecialDeclare;
            if (m_BigWin.activeInHierarchy == true)
            {
                m_BigWinAnimtor.SetTrigger("end");
            }
            else
            {
                m_WinScoreAnimtor.SetTrigger("end");
            }
        }

        /// <summary>
        /// Resets per-use counters and language art before the wheel shows. Languages other than
        /// CHT, CHS and EN keep the sprites already assigned. Masks are moved to the front and made
        /// fully transparent so CheckNextWheel can fade them in.
        /// </summary>
        private void Init()
        {
            m_MaxIndex = -1;
            m_OddSoundIndex = 0;
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT": m_LangImage[0].sprite = m_LangDatas[0];
                    m_LangImage[1].sprite = m_LangDatas[3]; break;
                case "CHS": m_LangImage[0].sprite = m_LangDatas[1];
                    m_LangImage[1].sprite = m_LangDatas[4]; break;
                case "EN": m_LangImage[0].sprite = m_LangDatas[2];
                    m_LangImage[1].sprite = m_LangDatas[5]; break;
            }
            m_LangImage[0].SetNativeSize();
            m_LangImage[1].SetNativeSize();
            for (int i = 0; i < m_MaskWheels.Length; i++)
            {
                m_MaskWheels[i].transform.SetAsLastSibling();
                m_MaskWheels[i].color = new Color(0, 0.07f, 0f, 0f);
                m_MaskWheels[m_WheelIndex].gameObject.SetActive(false);
            }
            m_MainAnimator.SetBool("PointLoop", false);
        }

        /// <summary>
        /// Tears down the skill: stops the timer, state machine, coroutine and fly-to-board tweens,
        /// then disables animators, drops the board subscription and hides every display object. It
        /// resets the big-win scale that OnJumpOdds grew. The base class must run last.
        /// </summary>
        public override void UnuseSkill()
        {
            //---計時
            m_Timer = null;
            m_WheelState = WheelState.NONE;
            if (m_WheelAllCoroutine != null)
                StopCoroutine(m_WheelAllCoroutine);
            if (DOTween.IsTweening(WHEEL_MOVE_KEY))
                DOTween.Kill(WHEEL_MOVE_KEY);
            m_MainAnimator.enabled = false;
            m_BigWinAnimtor.enabled = false;
            m_WinScoreAnimtor.enabled = false;
            if (m_DeclaredBoard != null)
                m_DeclaredBoard.Event_HideFinished -= HideSpecialDeclare;
            
            //--- 關閉Obj避免開啟GUN造成穿模重現技能
            m_WheelObj.SetActive(false);
            m_BigWin.SetActive(false);
            m_BigWinEffect.SetActive(false);
            m_WinScore.SetActive(false);
            m_WinScoreTextObj.SetActive(false);
            m_SecondEffect.SetActive(false);
            m_BigWinIngotsEffect.SetActive(false);
            m_JoinEffect.SetActive(false);
            m_WheelAllCoroutine = null;
            CloseWheelEffect();
            m_BigWinAnimtor.gameObject.transform.localScale = Vector3.one;
            //--- base must be call last
            base.UnuseSkill();
        }

        public void SetObject(SkillWheelObject _obj)
        {
            m_Object = _obj;
        }

        public void OpenEffect()
        {
            //關閉轉輪時開啟特效
            m_SecondEffect.SetActive(true);
        }

        /// <summary>
        /// Labels each ring slot as "*" plus its odds; the text arrays must be at least as long as
        /// First, Second and Third. MaxOdds uses N0 grouping, so 12345 shows as "12,345" in a
        /// comma-grouping culture.
        /// </summary>
        private void SetWheelData()
        {
            //設定轉輪Btn的數字
            m_MaxText.text = m_WheelData.MaxOdds.ToString("N0");
            for (int i = 0; i < m_WheelData.First.Length; i++)
            {
                var t = m_FirstTexts[i];
                string s = "*" + m_WheelData.First[i];
                m_FirstTextsLight[i].text = s;
                t.text = s;
            }
            for (int i = 0; i < m_WheelData.Second.Length; i++)
            {
                var t = m_SecondTexts[i];

                string s = "*" + m_WheelData.Second[i];
                m_SecondTextsLight[i].text = s;
                t.text = s;
            }
            for (int i = 0; i < m_WheelData.Third.Length; i++)
            {
                var t = m_ThirdTexts[i];
                string s = "*" + m_WheelData.Third[i];
                m_ThirdTextsLight[i].text = s;
                t.text = s;
            }
        }
        #region 轉輪
        /// <summary>
        /// Runs after a ring stops. An arrow highlights that slot's frame and, after
        /// m_fGoToNextTime, fires the animator trigger for the next stage ("Second", "Third", or
        /// "Final" after the third ring). A prize slot plays the end sound and starts the award
        /// reveal. Either way, the ring's mask fades to alpha 0.39 over 0.5 s.
        /// </summary>
        private void CheckNextWheel()
        {
            string _animatorKey = string.Empty;
            float diaphaneity = 0.39f;
            if (m_bArrow == true)
            {
                PlayerAudio("Roulette_Select");
                //去下一格
                if (m_WheelIndex == 0)
                {
                    //顯示第二步元素框框
                    m_FirstWinElements[m_Index].transform.SetAsLastSibling();
                    m_FirstWinElements[m_Index].transform.Find("Base01").gameObject.SetActive(true);
                    m_FirstWinElements[m_Index].transform.Find("mask").gameObject.SetActive(true);
                    m_BaseFirstAnimator.SetTrigger("show");
                    _animatorKey = "Second";
                }
                else if (m_WheelIndex == 1)
                {
                    m_SecondWinElements[m_Index].transform.SetAsLastSibling();
                    m_SecondWinElements[m_Index].transform.Find("Base01").gameObject.SetActive(true);
                    m_SecondWinElements[m_Index].transform.Find("mask").gameObject.SetActive(true);
                    m_BaseSecondAnimator.SetTrigger("show");
                    _animatorKey = "Third";
                }
                else
                {
                    m_ThirdWinElements[m_Index].transform.SetAsLastSibling();
                    m_ThirdWinElements[m_Index].transform.Find("Base01").gameObject.SetActive(true);
                    m_ThirdWinElements[m_Index].transform.Find("mask").gameObject.SetActive(true);
                    m_BaseThirdAnimator.SetTrigger("show");
                    _animatorKey = "Final";
                }
                DOVirtual.DelayedCall(m_fGoToNextTime, () =>
                {
                    m_MainAnimator.SetBool("PointLoop", false);
                   m_MainAnimator.SetTrigger(_animatorKey);
                }); 
            }
            else
            {
                PlayerAudio("wheel_end");
                AwakeShow();
            }
            //顯示該盤顯示跑的框框
            m_MaskWheels[m_WheelIndex].gameObject.SetActive(true);
            m_MaskWheels[m_WheelIndex].DOColor(new Color(0,0.07f,0f,diaphaneity), 0.5f);

        }
        //全部結束後awake要顯示內容用
        private void AwakeShow()
        {
            if (m_WheelIndex == 0)
            {
                m_AwardElement = m_FirstWinElements[m_Index];
                m_FirstWinElements[m_Index].transform.SetAsLastSibling();
                m_FirstWinElements[m_Index].SetActive(true);
                m_TopFirstAnimator.SetTrigger("show");
            }
            else if (m_WheelIndex == 1)
            {
                m_AwardElement = m_SecondWinElements[m_Index];
                m_SecondWinElements[m_Index].transform.SetAsLastSibling();
                m_SecondWinElements[m_Index].SetActive(true);
                m_TopSecondAnimator.SetTrigger("show");
            }
            else
            {
                m_AwardElement = m_ThirdWinElements[m_Index];
                m_ThirdWinElements[m_Index].transform.SetAsLastSibling();
                m_ThirdWinElements[m_Index].SetActive(true);
                m_TopThirdAnimator.SetTrigger("show");
            }
            m_WheelAllCoroutine = StartCoroutine(WheelAll());
        }

        /// <summary>
        /// Level 0 means the first ring lands on the prize; any other Level sends it to a random
        /// arrow. Prize must equal one of the First values; IndexOf returns -1 otherwise, which is
        /// out of range for FIRST_ODDS. Example: Prize == First[2] picks slot FIRST_ODDS[2] = 4,
        /// giving 4*45+22.5 = 202.5 degrees.
        /// </summary>
        public void StartFirstRound()
        {
            m_MainAnimator.SetBool("PointLoop",true);
            m_SecondEffect.SetActive(true);
            m_DiffAngle = 15;
            // Random.Range with floats includes both ends: here ±11.25 degrees inside a 15-degree
            // window.
            m_RandDiff = Random.Range(-m_DiffAngle * 0.75f,  m_DiffAngle*0.75f);
            m_MaxSpeed = 400f;
            m_AddSpeed = m_MaxSpeed / m_AddSpeedTime;
            m_SpiningTime = m_MaxSpinTime;
            if (m_WheelData.Level!=0)
            {                
                //隨機箭頭
                int i = Random.Range(0, FIRST_ARROW.Length);
                m_WheelAngle = (FIRST_ARROW[i] * FIRST_ANGLE + FIRST_MARGIN) % 360f;
                m_Index = FIRST_ARROW[i];
                m_bArrow = true;
            }
            else
            {
                //轉倍率
                int i = System.Array.IndexOf(m_WheelData.First, m_WheelData.Prize);
                m_WheelAngle = (FIRST_ODDS[i] * FIRST_ANGLE + FIRST_MARGIN) % 360f;
                m_Index = FIRST_ODDS[i];
                m_bArrow = false;
            }
            if (m_WheelAngle < 0)
            {
                m_WheelAngle += 360;
            }
            SpinWheel = SetWheelFirst;
            m_WheelIndex = 0;
            m_WheelState = WheelState.READYTOSPIN;
            PlayerAudio("Roulette_Turn");
        }

        /// <summary>
        /// Same as the first round, but Level 1 lands the prize on this ring and any other Level
        /// sends it to an arrow. Example: slot 0 (an arrow) targets (0+1)*60 = 60 degrees. Prize
        /// must be in Second.
        /// </summary>
        public void StartSecondRound()
        {
            m_MainAnimator.SetBool("PointLoop", true);
            m_DiffAngle = 20;
            m_RandDiff = Random.Range(-m_DiffAngle * 0.85f, m_DiffAngle * 0.85f);
            m_MaxSpeed = 450f;
            m_AddSpeed = m_MaxSpeed / m_AddSpeedTime;
            m_SpiningTime = m_MaxSpinTime;
            if (m_WheelData.Level != 1)
            {
                //隨機箭頭
                int i = Random.Range(0, SECOND_ARROW.Length);
                m_WheelAngle = ((SECOND_ARROW[i]+1) * SECOND_ANGLE) % 360f;
                m_Index = SECOND_ARROW[i];
                m_bArrow = true;
            }
            else
            {
                int i = System.Array.IndexOf(m_WheelData.Second, m_WheelData.Prize);
                m_WheelAngle = ((SECOND_ODDS[i]+1) * SECOND_ANGLE) % 360f;
                m_Index = SECOND_ODDS[i];
                m_bArrow = false;
            }
            if (m_WheelAngle < 0)
            {
                m_WheelAngle += 360;
            }
            SpinWheel = SetWheelSecond;
            m_WheelIndex = 1;
            m_WheelState = WheelState.READYTOSPIN;
            PlayerAudio("Roulette_Turn");
        }

        /// <summary>
        /// Level 2 lands the prize on the third ring; any other Level sends it to slot 2, the only
        /// arrow, which leads to the "Final" trigger. Prize must be in Third. Example: prize slot 1
        /// targets 120 degrees.
        /// </summary>
        public void StartThirdRound()
        {
            m_MainAnimator.SetBool("PointLoop", true);
            m_DiffAngle = 40;
            m_RandDiff = Random.Range(-m_DiffAngle * 0.5f, m_DiffAngle * 0.5f);
            m_MaxSpeed = 480f;
            m_AddSpeed = m_MaxSpeed / m_AddSpeedTime;
            m_SpiningTime = m_MaxSpinTime;
            if (m_WheelData.Level != 2)
            {
                //隨機箭頭
                int i = Random.Range(0, THIRD_ARROW.Length);
                m_WheelAngle = THIRD_ARROW[i] * THIRD_ANGLE % 360f;
                m_Index = THIRD_ARROW[i];
                m_bArrow = true;
            }
            else
            {
                int i = System.Array.IndexOf(m_WheelData.Third, m_WheelData.Prize);
                m_WheelAngle = THIRD_ODDS[i] * THIRD_ANGLE % 360f;
                m_Index = THIRD_ODDS[i];
                m_bArrow = false;
            }
            if (m_WheelAngle < 0)
            {
                m_WheelAngle += 360;
            }
            SpinWheel = SetWheelThird;
            m_WheelIndex = 2;
            m_WheelState = WheelState.READYTOSPIN;
            PlayerAudio("Roulette_Turn");
        }
        #endregion

        #region 旋轉角度
        /// <summary>
        /// Spins every first-ring piece by _angle over 5 s linearly, starting from the first
        /// piece's current z. On completion each piece is set to _angle as an absolute angle (720
        /// in WheelAll, the same pose as 0°).
        /// </summary>
        private void WheelFirstAngle(float _angle)
        {
            DOTween.To(() => m_FirstWheel[0].transform.localEulerAngles.z,
            SetWheelFirst, m_FirstWheel[0].transform.localEulerAngles.z+ _angle, 5).SetEase(Ease.Linear).OnComplete(() =>
            {
                for (int i = 0; i < m_FirstWheel.Length; i++)
                {
                    m_FirstWheel[i].transform.localEulerAngles = new Vector3(0f, 0f, _angle);
                }
            });
        }
        /// <summary>
        /// All pieces of the ring share one z angle so layered parts (base, lights, texts) turn
        /// together.
        /// </summary>
        private void SetWheelFirst(float _angle)
        {
            for (int i = 0; i < m_FirstWheel.Length; i++)
            {
                m_FirstWheel[i].transform.localEulerAngles = new Vector3(0f, 0f, _angle);
            }
        }
        /// <summary>
        /// Second-ring version of WheelFirstAngle; WheelAll passes a negative delta so this ring
        /// turns the other way.
        /// </summary>
        private void WheelSecondAngle(float _angle)
        {
            DOTween.To(() => m_SecondWheel[0].transform.localEulerAngles.z,
            SetWheelSecond, m_SecondWheel[0].transform.localEulerAngles.z + _angle, 5).SetEase(Ease.Linear).OnComplete(() =>
            {
                for (int i = 0; i < m_SecondWheel.Length; i++)
                {
                    m_SecondWheel[i].transform.localEulerAngles = new Vector3(0f, 0f, _angle);
                }
            });
        }
        private void SetWheelSecond(float _angle)
        {
            for (int i = 0; i < m_SecondWheel.Length; i++)
            {
                m_SecondWheel[i].transform.localEulerAngles = new Vector3(0f, 0f, _angle);
            }
        }

        private void WheelThirdAngle(float _angle)
        {
            DOTween.To(() => m_ThirdWheel[0].transform.localEulerAngles.z,
            SetWheelThird, m_ThirdWheel[0].transform.localEulerAngles.z + _angle, 5).SetEase(Ease.Linear).OnComplete(() =>
            {
                for (int i = 0; i < m_ThirdWheel.Length; i++)
                {
                    m_ThirdWheel[i].transform.localEulerAngles = new Vector3(0f, 0f, _angle);
                }
            });
        }
        private void SetWheelThird(float _angle)
        {
            for (int i = 0; i < m_ThirdWheel.Length; i++)
            {
                m_ThirdWheel[i].transform.localEulerAngles = new Vector3(0f, 0f, _angle);
            }
        }
        #endregion

        #endregion

        #region 轉輪控制技能
        //關閉其它輪盤魚技能
        public void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Thunder, SeatID);
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo, SeatID);
        }

        /// <summary>
        /// Undoes the UseSkill locks. Weapons, skill UI and skill icons are unlocked only for the
        /// local player, while the bet lock and normal gun display are restored for any seat.
        /// </summary>
        private void UnLock()
        {
            if (m_IsPlayerSelf == true)
            {
                m_WeaponManager.RentWeaponManager(false);
                m_WeaponManager.m_bPauseAutoShoot = false;
                m_WeaponManager.m_bEnableFire = true;
                m_SkillSystem.SetUnLockUIClick();
                m_SkillSystem.MoveSkill(false);
                UnlockSkill();
            }
            if (m_PlayerUI != null)
            {
                m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = false;
            }
            m_WeaponManager.m_WeaponUIManager[SeatID].SetActiveNormalGun(SeatID, true);
        }

        //為了要解除技能圖示上面的鎖
        private void UnlockSkill()
        {
            if (DropItemManager.Instance.m_SkillUIManager == null)
            {
                return;
            }
            SkillIcon _skillIcon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Lock);
            if (_skillIcon != null)
            {
                _skillIcon.IsLockSkill = false;
            }
            _skillIcon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Violent);
            if (_skillIcon != null)
            {
                _skillIcon.IsLockSkill = false;
            }
            _skillIcon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Thunder);
            if (_skillIcon != null)
            {
                _skillIcon.IsLockSkill = false;
            }
            _skillIcon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.ThunderTwo);
            if (_skillIcon != null)
            {
                _skillIcon.IsLockSkill = false;
            }
        }
        
        /// <summary>
        /// Payout sequence after a prize stop. It waits, lights award effects, spins the rings 720°
        /// (the second in reverse) and shows "*Prize". Two seconds later it unlocks the seat and
        /// flies the score text to the declare anchor. After m_SIGN_SHOW_TIME it adds TotalWin to
        /// the money display, and it ends the score animation after 15 s if it is still showing.
        /// </summary>
        private IEnumerator  WheelAll()
        {
            WaitForSeconds scd = new WaitForSeconds(m_fWheelAllDelayTime);
            yield return scd;
            for (int i = 0; i < m_AwardEffect.Length; i++)
            {
                m_AwardEffect[i].SetActive(true);
            }
            WheelFirstAngle(360 * 2);
            WheelSecondAngle(-360 * 2);
            WheelThirdAngle(360 * 2);
            m_MainAnimator.SetTrigger("End");
            m_ScoreWord.text = "*" + m_WheelData.Prize;
            Vector3 pos = PlayerUIManager.Instance.GetPlayerUICtrl(SeatID).SpecialDeclaredAnchor.transform.position;
            // Other seats use -5, which moves the target 5 units closer to the anchor: top seats
            // get -75+5 = -70, bottom seats 100-5 = 95. Multiplying by the canvas root scale turns
            // these canvas units into world units for DOMove.
            int _isSelfMove = m_IsPlayerSelf ? 0 : -5;
            pos += (PlayerUIManager.Instance.GetPlayerUICtrl(SeatID).GetPlayerIsTop() ? new Vector3(-15, -75-_isSelfMove, 0) : new Vector3(-15, 100+ _isSelfMove, 0)) * PlayerUIManager.Instance.m_CanvasRoot.localScale.x;
            m_WinScoreTextObj.SetActive(true);
            scd = new WaitForSeconds(2f);
            yield return scd;
            UnLock();
            m_WinScoreTextObj.transform.DOMove(pos, 0.8f).OnComplete(() =>
            {
                PlayerAudio("move_end");
                if (m_IsPlayerSelf)
                {
                    // The coin effect is spawned only for the local player, placed next to the
                    // score, parented to this object and despawned after 2 s.
                    SourceManager.Instance.SpawnEffect("KingCrabcoinPrefab", (_Prefab) =>
                    {
                        _Prefab.transform.position = m_WinScoreTextObj.transform.position + new Vector3(13,5,0);
                        _Prefab.transform.SetParent(transform);
                        SourceManager.Instance.EffectDespawn(_Prefab, 2f);
                    });
                }
                ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID,0);
                // The score object is handed to ShowAwardsManager 1 s after landing, and the board
                // is then marked initialised.
                DOVirtual.DelayedCall(1,()=> {
                    ShowAwardsManager.Instance.AddToDeclaredInfoList(new DeclaredInfo(m_WinScoreTextObj, SeatID));
                    m_DeclaredBoard.isIntial = true;
                });
                SetDeclareActive();
            }).SetId(WHEEL_MOVE_KEY);
            scd = new WaitForSeconds(m_SIGN_SHOW_TIME);
            yield return scd;
            AddUpdateMoney(m_WheelData.TotalWin, 0, 0.1f, 3.5f);
            DOVirtual.DelayedCall(15,()=> {
                if (m_WinScore.activeInHierarchy == true)
                {
                    m_WinScoreAnimtor.SetTrigger("end");
                }
            });
        }

        /// <summary>
        /// Shows the score panel and hides the spinning-phase effect.
        /// </summary>
        public void WinScoreCloseWheel()
        {
            
            PlayerAudio("25_bonus_result2");
            m_WinScore.SetActive(true);
            m_SecondEffect.SetActive(false);
        }

        public void CloseWheelEffect()
        {
            for (int i = 0; i < m_AwardEffect.Length; i++)
            {
                m_AwardEffect[i].SetActive(false);
            }
        }

        /// <summary>
        /// Big-win counterpart of WheelAll's fly-to-board step, using offsets (-5,-90) for a top
        /// seat and (-5,140) otherwise, with the same 5-unit shift for other seats. After landing,
        /// both the big-win object and the score text go to ShowAwardsManager. Unlike WheelAll, the
        /// seat is unlocked as soon as the move starts.
        /// </summary>
        public void OnBigWinMove()
        {
            
            Vector3 pos = PlayerUIManager.Instance.GetPlayerUICtrl(SeatID).SpecialDeclaredAnchor.transform.position;
            int _isSelfMove = m_IsPlayerSelf ? 0 : -5;
            pos += (PlayerUIManager.Instance.GetPlayerUICtrl(SeatID).GetPlayerIsTop() ? new Vector3(-5, -90 - _isSelfMove, 0):new Vector3(-5, 140+ _isSelfMove,0)) * PlayerUIManager.Instance.m_CanvasRoot.localScale.x;
            m_BigWin.transform.DOMove(pos, 0.8f).OnComplete(() =>
            {
                ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 0f);
                DOVirtual.DelayedCall(1.5f, () =>
                {
                    ShowAwardsManager.Instance.AddToDeclaredInfoList(new DeclaredInfo(m_BigWin, SeatID));
                    ShowAwardsManager.Instance.AddToDeclaredInfoList(new DeclaredInfo(m_WinScoreTextObj, SeatID));
                    m_DeclaredBoard.isIntial = true;
                });
                SetDeclareActive();
                m_BigWinIngotsEffect.transform.position = pos;
                PlayerAudio("move_end");
            }).SetId(WHEEL_MOVE_KEY);
            UnLock();
        }

        public void OnWinBigIngotsShow()
        {
            PlayerAudio("spray_Ingots");
            if (m_IsPlayerSelf == true)
            {
                m_BigWinIngotsEffect.SetActive(true);
            }
        }

        /// <summary>
        /// Starts the big-win counter at Maxs[0] with normal animator speed and the even-parity
        /// "Index" state, then shows the panel.
        /// </summary>
        public void OnBigWinShow()
        {
            //---大獎出現第一個數字
            PlayerAudio("25_bonus_result2");
            m_SecondEffect.SetActive(false);
            m_MaxIndex = 0;
            m_OddsSpeed = 1;
            m_BigWinAnimtor.speed = m_OddsSpeed;
            m_BigWinAnimtor.SetInteger("Index", m_MaxIndex % 2);
            m_BigWinWord.text = "*" + m_WheelData.Maxs[m_MaxIndex].ToString("N0");
            m_BigWin.gameObject.SetActive(true);
        }

        /// <summary>
        /// Advances the big-win counter one step, up to m_WheelData.MaxIndex. Each step speeds up
        /// the animator, alternates "Index" parity and grows the panel by 0.03. The step landing on
        /// MaxIndex fires "last" with the big effect and a 0.05 growth. A call made once at
        /// MaxIndex loops, pays out and ends after 15 s. Example with MaxIndex 3: speeds 0.85, 1.0,
        /// then "last" on 2→3.
        /// </summary>
        public void OnJumpOdds()
        {
            if (m_MaxIndex < m_WheelData.MaxIndex)
            {
                //倒數第二個時，下一個變成最後
                if (m_MaxIndex + 1 == m_WheelData.MaxIndex)
                {
                    m_BigWinAnimtor.speed = 1f;
                    m_BigWinAnimtor.SetTrigger("last");
                    m_OddSoundIndex = 7;
                    m_BigWinEffect.SetActive(true);
                    m_BigWinAnimtor.gameObject.transform.localScale += Vector3.one * 0.05f;
                    m_MaxIndex++;
                }
                else
                {
                    if (m_MaxIndex< m_OddsSpeeds.Length)
                    {
                        m_OddsSpeed = m_OddsSpeeds[m_MaxIndex];
                    }
                    else
                    {
                        m_OddsSpeed = m_OddsSpeeds[m_OddsSpeeds.Length - 1];
                    }
                    
                    m_BigWinAnimtor.speed = m_OddsSpeed;
                    m_BigWinAnimtor.SetInteger("Index", m_MaxIndex % 2);
                    m_MaxIndex++;
                    m_OddSoundIndex++;
                    if (m_OddSoundIndex > 7)
                    {
                        m_OddSoundIndex = 7;
                    }
                    m_BigWinAnimtor.gameObject.transform.localScale += Vector3.one * 0.03f;
                }
            }
            else
            {
                //走到最後一個
                m_BigWinAnimtor.speed = 1f;
                m_BigWinAnimtor.SetTrigger("loop");
                AddUpdateMoney(m_WheelData.TotalWin, 0, 0.1f, 3.5f);
                DOVirtual.DelayedCall(15,()=> {
                    if (m_BigWinAnimtor.gameObject.activeInHierarchy == true)
                    {
                        m_BigWinAnimtor.SetTrigger("end");
                    }
                });
            }
        }

        //播完第一次自動跳下一個
        public void ChangeOddsText()
        {
                m_BigWinWord.text = "*" + m_WheelData.Maxs[m_MaxIndex].ToString("N0");
        }

        /// <summary>
        /// Sounds play only for the local player's wheel and only when an AudioManager exists.
        /// </summary>
        public void PlayerAudio(string _audio)
        {
            if (m_IsPlayerSelf == false)
            {
                return;
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySound(_audio, false, 1f);
            }
        }

        /// <summary>
        /// Plays the ingot sound variant for the current step, suffix 0 to 7 as kept by Init and
        /// OnJumpOdds.
        /// </summary>
        public void JumpOtherSoundOdds()
        {

            PlayerAudio("Roulette_Ingots" + m_OddSoundIndex);
        }

        #endregion
    }
}
