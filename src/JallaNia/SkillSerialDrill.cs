/*
 * Runs a crab special skill as a timed chain of steps. UseSkill records the crab and shows a
 * declaration board, and that board's callback starts ReadyToBlowUp. ReadyToBlowUp flies the crab
 * to the world origin and, after a wait, starts ShootDrill. ShootDrill and RotaingToShootAngle
 * then alternate, firing one drill bullet and turning by an equal share of 360 degrees until all
 * drills are fired. ReadyToExplosion then runs three escalating pulse phases before ChooseFishes
 * asks the skill system to explode the fish in range. Scores come back through SetDrillScore and
 * SetDrillScoreWithExplosion, and ShowExplode and the timeout in Update both end in Finish, which
 * removes the crab and calls UnuseSkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ValriZo;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillSerialDrill : SkillModel
    {
        /// <summary>
        /// Range indicator shown only for the local seat in explosion phase 3; ChangeExplosionState
        /// grows and pulses it, and ShowExplode hides it.
        /// </summary>
        [SerializeField]
        private GameObject m_RangeRoot;      // 爆頭鏡
        /// <summary>
        /// Zeroed in UseSkill and set from Wins in SetDrillScoreWithExplosion, where it is passed
        /// to the declaration board as the final amount.
        /// </summary>
        private double m_TotalWin;  // 總得分
        /// <summary>
        /// Set by SetExplosionGetDeadFishes; when true, DoPlaySpecialAward waits an extra 2 seconds
        /// before ending the skill.
        /// </summary>
        private bool m_IsExplosionDeads;     //此技能是否有連鎖毀滅效果
        /// <summary>
        /// Null whenever the skill is not running; Update, SetExistTimer and UnuseSkill rely on
        /// this null state to tell an active run from an ended one.
        /// </summary>
        private Timer m_Timer;      // 時間計時器
        /// <summary>
        /// Default lifetime copied into m_TotalExistTimer by UseSkill; SetExistTimer can replace it
        /// while the skill runs.
        /// </summary>
        private const float m_TOTAL_EXIST_TIME = 60f;   // 技能持續時間
        private float m_TotalExistTimer;    // 技能持續時間計時器
        private WeaponManager m_WeaponManager;      // 子彈管理器
        private PlayerUIManager m_PlayerUI;     // 玩家UI管理器
        private Camera m_MainCamera;        // 主相機
        private double m_Coin;      // 贈獎金額
        /// <summary>
        /// Overwritten by UseSkill's LiveTime and passed to every ShootSerialDrillBullet call as
        /// the bullet lifetime.
        /// </summary>
        private float m_LiveTime = 10f;     // 魚雷的生存時間
        private int m_odds;     //贈獎倍率數
        /// <summary>
        /// Holds -1 until UseSkill runs; UnuseSkill and Finish kill the held crab only while its
        /// sid still equals this value.
        /// </summary>
        private int m_CrabSid = -1;     //螃蟹ID

        /// <summary>
        /// While true, the timeout in Update does not fire, so an explosion in progress is not cut
        /// off by the lifetime limit.
        /// </summary>
        private bool m_ReceiveExplosion;

        /// <summary>
        /// Explosion radius, computed in UseSkill as BombCrabRange times rangeRate; ChooseFishes
        /// searches only 0.8 of it. For example, a BombCrabRange of 5 gives a range of 6 and a
        /// search radius of 4.8.
        /// </summary>
        private float range;
        /// <summary>
        /// Upper bound on the number of fish IDs that ChooseFishes requests.
        /// </summary>
        private int m_iNumOfchosenFishes = 60;
        /// <summary>
        /// Length in seconds of each half of the indicator's endless pulse in phase 3.
        /// </summary>
        private float rangeFrequency = 0.35f;
        private Vector3 rangeSize = new Vector3(1.3f, 1.3f, 1.3f);
        /// <summary>
        /// Scales both the gameplay range and the indicator size, so changing it changes which fish
        /// are hit as well as what is drawn.
        /// </summary>
        public float rangeRate = 1.2f;
        private Fish2D m_SerialDrillCarb;
        private Transform SerialDrillCrab;
        private SkillSerialDrillObject m_SkillSerialDrillObject;
        private SerialDrillCrabCtrl m_SerialDrillCrabCtrl;
        /// <summary>
        /// Number of shots to fire; 360 is also divided by it to get the turn between shots.
        /// </summary>
        private int m_iDrillAmount;
        /// <summary>
        /// Counts shots fired; ShootDrill increments it after each shot and stops the cycle once it
        /// reaches m_iDrillAmount.
        /// </summary>
        private int m_iDrillNowShoot;
        private float m_fShootTurnAngle;
        /// <summary>
        /// The inspector value is replaced by the icon spawned in UseSkill; its child texts show
        /// the shot count.
        /// </summary>
        [SerializeField]
        private GameObject m_CrabIcon;
        [SerializeField]
        private Text m_CrabText;
        [SerializeField]
        private Text m_CrabText2;
        [SerializeField]
        private Animator m_SerialDrillCrabIconAnimator;
        [SerializeField]
        private GameObject Shot;
        [SerializeField]
        private GameObject Shots;
        [SerializeField]
        private Vector3 m_IconOffset;

        private float flyTime = 0.5f;
        private float dropTime = 0.5f;
        // 朝機制角度轉移前等待發射子彈
        private float m_fWaitForShootTime = 3f;
        // 發射子彈為一個流程，生成預告物件後等待時間
        private float m_fWaitForReadyToExplosionTime = 2f;
        // 進入一階段的時間，一階段開始生成預告物件
        private float m_fExplosionState1Time = 1f;
        // 進入二階段時間，二階段開始放大中心物件，並且生成預告物件
        private float m_fExplosionState2Time = 1.5f;
        // 進入三階段時間，三階段開始生成預告物件
        private float m_fExplosionState3Time = 2.5f;
        // 機制角度轉移速度
        private float m_fRotateSpeed = 1f;
        // 發射子彈之間等待時間
        private float m_fFireWaitingTime = 0.4f;
        // 爆炸球一階放大大小
        private float m_fScale = 1.4f;

        // 音效
        private string m_sShotSound = "03_weapon_Laser";
        /// <summary>
        /// True when SeatID differs from the main player's seat; it gates local-only effects, the
        /// range indicator and the explosion request.
        /// </summary>
        private bool m_bIsOtherPlayer;

        #region 佈告牌使用到的參數
        private Camera m_CanvasCamera;
        #endregion

        /// <summary>
        /// Kept so that starting a new ShootDrill first stops the previous one, leaving at most one
        /// firing coroutine running.
        /// </summary>
        private Coroutine ShootDrillCoroutine;

        //=========================================//
        //         Update，用於持續事件                //
        //=========================================//
        override protected void Update()
        {
            // base.Update runs first. The timeout then ends the skill only once, because clearing
            // m_Timer keeps the condition from matching again.
            base.Update();

            // 如果時間到了，技能時間沒有被即時中斷
            if (m_Timer != null && m_Timer.IsAbove(m_TotalExistTimer, true) && !m_ReceiveExplosion)
            {
                // 清空時間
                m_Timer = null;
                // 佈告牌效果為結束
                HideDeclaredBoard(false);
                // 結束，用於技能結束
                Finish();
            }
        }

        //=========================================//
        //            以下READ ONLY用                 //
        //=========================================//

        // 取得螃蟹ID
        public int GetCrabID()
        {
            return m_CrabSid;
        }

        // 加贈獎倍率數
        public void AddOdds(int odds)
        {
            m_odds += odds;
        }

        // 加贈獎數
        public void AddCoins(double coins)
        {
            m_Coin += coins;
        }

        // 取得贈獎倍率數
        public int GetOdds()
        {
            return m_odds;
        }
        // 取得贈獎數
        public double GetCoin()
        {
            return m_Coin;
        }

        //=========================================//
        //               以下給魚用                    //
        //=========================================//

        // 重置防空物件生存時間
        public void SetExistTimer(float ExistTime)
        {
            // Does nothing before UseSkill or after the skill ends, since the timer is null then;
            // otherwise it restarts the countdown from zero with the new limit.
            if (m_Timer != null)
            {
                m_Timer.Reset();
                m_TotalExistTimer = ExistTime;
            }
        }

        // 開啟爆炸事件
        public void SetReceiveExplosion(bool received)
        {
            m_ReceiveExplosion = received;
        }

        /// <summary>
        /// Army stored by SetArmy; ReadyToBlowUp spawns it at the crab's position 0.1 seconds
        /// before the crab's flight ends.
        /// </summary>
        private string m_Army = string.Empty;
        private int m_ArmyID = 0;
        public void SetArmy(string army, int army_id)
        {
            m_Army = army;
            m_ArmyID = army_id;
        }

        /// <summary>
        /// Second army; ReadyToExplosion spawns it at the start of phase 3.
        /// </summary>
        private string m_ExplosionArmy = string.Empty;
        private int m_ExplosionArmyID = 0;
        public void SetExplosiotnArmy(string army, int army_id)
        {
            m_ExplosionArmy = army;
            m_ExplosionArmyID = army_id;
        }

        /// <summary>
        /// The parameters shadow the fields of the same names, so callers pass the stored values in
        /// explicitly. An empty name logs a warning and spawns nothing.
        /// </summary>
        public void GenerateArmy(string m_Army = "", int m_ArmyID = 0)
        {
            if (m_Army == string.Empty)
            {
                Debug.LogWarning("[SerialDrillCrab]No ArmyType to Generate!");
                return;
            }
            // Spawns at the crab transform's current x and y, so the spawn point depends on when
            // in the flight or explosion sequence this is called.
            FishMaintainer.Instance
                .FishArmyActive(
                    m_Army,
                    SerialDrillCrab.position.x,
                    SerialDrillCrab.position.y,
                    0,
                    0,
                    m_ArmyID,
                    null
                    );

            m_Army = string.Empty;
            m_ArmyID = 0;
        }

        //=========================================//
        //               以下給砲塔用                  //
        //=========================================//
        // 發動技能
        public void UseSkill(float LiveTime, int CrabId, Fish2D Crab, int DrillAmount, JSON[] FishGroup, SkillSerialDrillObject Object)
        {
            // Resets coins, odds, win, the chain flag and the timer for this run. The board
            // callback below later reads m_SerialDrillCarb, m_CrabSid and SerialDrillCrab, so
            // these must be assigned before it fires.
            base.UseSkill();

            // 先初始化贈金
            m_Coin = 0;
            // 初始化贈獎倍率數
            m_odds = 0;
            // 歸零時間
            m_Timer = new Timer();
            m_Timer.Reset();
            // 設置這個技能能存活的時間
            m_TotalExistTimer = m_TOTAL_EXIST_TIME;
            m_ReceiveExplosion = false;

            m_CrabSid = CrabId;
            m_LiveTime = LiveTime;

            // 初始化總收穫
            m_TotalWin = 0;
            // 初始化是否具有連鎖毀滅效果
            m_IsExplosionDeads = false;
            // 指定子彈管理器
            m_WeaponManager = WeaponManager.Instance;
            m_PlayerUI = PlayerUIManager.Instance;

            m_iDrillAmount = DrillAmount;
            m_SerialDrillCarb = Crab;
            // Cached transform used for every move, scale and rotation tween, and as the origin
            // for armies and the range search.
            SerialDrillCrab = m_SerialDrillCarb.gameObject.transform;
            m_SkillSerialDrillObject = Object;
            m_SerialDrillCrabCtrl = m_SerialDrillCarb.GetSerialDrillCarbCtrl();

            m_bIsOtherPlayer = SeatID != ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();

            range = EntityLibrary.TableManager.GetParameterData().BombCrabRange * rangeRate;

            // Only for the local seat, and not in the pk game level, transparency is switched on
            // for serial drill crabs, passing this crab's sid; UnuseSkill switches it off after
            // its delay.
            if (m_IsPlayerSelf && GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)
            {
                FishMaintainer.Instance.TransparentAssignationFish(Fish2D.enumFishType.enumType_SerialDrillCrab, true, Crab.sid);
            }

            if (m_CanvasCamera == null)
            {
                // Looked up once by tag and reused; ShowExplode needs it to convert a world
                // position to the overlay canvas.
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }

            ShowDeclaredBoard(
                4,
                "SpecialDeclare_SerialDrillCrab",
                string.Empty,
                0.8f,
                -1,
                0,
                0f,
                0d,
                () =>
                {
                    // The board is tagged with the crab ID. The local player then gets the coin
                    // burst, camera shake and sound, with the board refresh 1.25 seconds later,
                    // while other seats refresh at once. The crab's flight to the origin starts in
                    // both cases.
                    m_DeclaredBoard.id = m_CrabSid;
                    if (!m_bIsOtherPlayer)
                    {
                        // 生成一個聚寶盆小特效
                        SourceManager.Instance.SpawnEffect(
                            "burst_coin_small",
                            m_SerialDrillCarb.gameObject.transform.position,
                            transform.rotation,
                            (burst) => {
                                SourceManager.Instance.EffectDespawn(burst, 1f, false);

                                // 抖動相機
                                Vector3 strength = new Vector3(15, 15, 0);
                                if (m_MainCamera == null)
                                    m_MainCamera = Camera.main;
                                m_MainCamera.DOShakePosition(0.40f, strength, 22, 90, false)
                                    .SetEase(Ease.Linear)
                                    .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                            } , null);

                        // 播放火花聲
                        AudioManager.Instance.PlayOneShot("bomb", 1f);

                        // 撥放向上浮動的得獎訊息
                        DOVirtual.DelayedCall(1.25f, () => {
                            ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 50);
                            m_DeclaredBoard.isIntial = true;
                        });
                    }
                    else
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 50);
                        m_DeclaredBoard.isIntial = true;
                    }

                    ReadyToBlowUp(Vector3.zero);
                });
            // The icon spawns through a callback. It starts inactive under CanvasText at
            // m_IconOffset, and its Text, Text2, Shot and Shots children and its Animator replace
            // the serialized references. ShootDrill uses all of them on the first shot.
            SourceManager.Instance.SpawnEffect("CrabSerialDrillIcon", (_CrabSerialDrillIcon) =>
            {
                if (_CrabSerialDrillIcon != null)
                {
                    _CrabSerialDrillIcon.name = "CrabSerialDrillIcon" + SeatID;
                    m_CrabIcon = _CrabSerialDrillIcon;
                    m_CrabIcon.SetActive(false);
                    m_CrabIcon.transform.SetParent(GameObject.Find("CanvasText").transform);
                    m_CrabIcon.transform.localPosition = Vector3.zero + m_IconOffset;
                    m_CrabText = m_CrabIcon.transform.Find("Text").GetComponent<Text>();
                    m_CrabText2 = m_CrabIcon.transform.Find("Text2").GetComponent<Text>();
                    Shot = m_CrabIcon.transform.Find("Shot").gameObject;
                    Shots = m_CrabIcon.transform.Find("Shots").gameObject;
                    m_SerialDrillCrabIconAnimator = m_CrabIcon.GetComponent<Animator>();
                }
            });
        }

        // 爆炸球結束，技能結束
        public override void UnuseSkill()
        {
            // Clearing the timer first keeps Update's timeout from calling Finish during teardown.
            m_Timer = null;
            AudioManager.Instance.StopSound("drill_ready_other");
            if (m_CrabIcon != null) { DestroyImmediate(m_CrabIcon.gameObject); }
            // The crab is killed only if the held fish still carries the sid recorded by UseSkill;
            // the reference is dropped either way.
            if (m_SerialDrillCarb != null) {
                if (m_SerialDrillCarb.sid == m_CrabSid)
                {
                    m_SerialDrillCarb.KillImmediately();
                }
                m_SerialDrillCarb = null;
            }
            // base.UnuseSkill is delayed by 1 second, and the transparency reset for the local
            // player runs in the same delayed call.
            DOVirtual.DelayedCall(1f, () => {
                if (m_IsPlayerSelf)
                {
                    FishMaintainer.Instance.TransparentAssignationFish(Fish2D.enumFishType.enumType_SerialDrillCrab, false, -1);
                }
                
                base.UnuseSkill();
            });
        }

        // 破壞技能，用在死亡時
        public override void Destroy()
        {
            // 如果子彈管理器存在
            if (m_WeaponManager != null)
            {
                // 設置子彈管理器的生存能力
                m_WeaponManager.SetBulletLifeTime(0f);
            }
            // 破壞本腳本
            base.Destroy();
        }

        // 停止其他技能
        public void StopOtherSkill()
        {
            // Stops the lock, violent and both thunder skills for this seat only; skills on other
            // seats are untouched.
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);       //鎖定技
            m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);    //狂暴技
            m_SkillSystem.StopSkill(ESkillType.Thunder, SeatID);    //雷劈技一
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo, SeatID); //雷劈技二
        }

        // 設置魚的分數
        public void SetDrillScore(Fish2D Fish, double Win, int Odds, float DelayTime = 0)
        {
            // Stay time defaults to 0. Double and winnings fish get it through GetQueueStayTime,
            // while boss or dragon fish take the raw FishMaintainer value, replacing anything set
            // before. For example, a boss fish that is also a winnings fish ends up with the
            // unqueued time.
            float tFishStayTime = 0;
            if (FishRules.IsDoubleFish(Fish.kind) || FishRules.IsWinningsFish(Fish.kind))
            {
                tFishStayTime = FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
                tFishStayTime = GetQueueStayTime(tFishStayTime);
            }
            if (FishRules.IsBossFish(Fish.kind))
            {
                tFishStayTime = FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
            }
            else if (FishRules.IsDragonFish(Fish.kind))
            {
                tFishStayTime = FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
            }

            // The fish is added to the board, given the burn effect and an award message tagged
            // with m_CrabSid, and then killed with the same stay time.
            AddFishIDToDeclared(Fish.sid);

            m_SkillSystem.CreateDieFishBurneffect(Fish);
            DieFishData DieData = GetDieFishData(Fish, Win, Odds, (int)SkillType, tFishStayTime, 0, m_CrabSid);
            m_SkillSystem.SendShowFishAward(SeatID, DieData, false, CreditType.skSerialDrillHit, 0f, false);

            Fish.Kill(SeatID, true, tFishStayTime, 3, (int)SkillType);
        }
        public void SetExplosionGetDeadFishes()
        {
            m_IsExplosionDeads = true;
        }
        // 設置魚的分數和連鎖毀滅的總分
        public void SetDrillScoreWithExplosion(double Credits, double Wins, int Odds, double ExplosionWin)
        {
            // Wins becomes the board's final amount at once; ending the skill is left to
            // DoPlaySpecialAward.
            m_TotalWin = Wins;
            SetDeclaredFinalMoney(m_TotalWin, Odds);

            StartCoroutine(DoPlaySpecialAward(Odds, Credits, ExplosionWin));
        }

        private IEnumerator DoPlaySpecialAward(int Odds, double Credits, double ExplosionWin)
        {
            // 有連鎖毀滅時多等待2秒
            if (m_IsExplosionDeads)
                yield return new WaitForSeconds(2f);

            // Total delay before ending is 1.25 seconds, or 3.25 seconds after a chain
            // destruction. The board is then kept until 10 seconds past the current time while
            // UnuseSkill removes the crab.
            yield return new WaitForSeconds(1.25f);

            m_DeclaredBoard.SetExistTime(Time.time + 10f);
            // 並讓爆炸球結束
            UnuseSkill();
        }

        //=========================================//
        //                 以下是一級                  //
        //=========================================//

        //準備爆炸
        private void ReadyToBlowUp(Vector3 Pos)
        {
            // The flight always lasts 1 second, so the army spawns 0.1 seconds before the crab
            // lands.
            float realFlyTime = flyTime + dropTime;
            realFlyTime = 1.0f;

            // Takes the crab out of normal fish behaviour: physics is cancelled, its state is set
            // to catching, it moves to the Weapon sort layer and its collider is disabled.
            m_SerialDrillCarb.CancelPhysicalState();
            m_SerialDrillCarb.state = Fish2D.enumFishState.enumFishCatching;
            m_SerialDrillCarb.SetSpriteSortLayerName("Weapon");
            m_SerialDrillCarb.SetSpriteSortLayerOrderBase(1);
            m_SerialDrillCarb.EnableCollider(false);

            DOVirtual.DelayedCall(realFlyTime - 0.1f, () => {
                GenerateArmy(m_Army, m_ArmyID);
            });

            // 跳出
            SerialDrillCrab.DOScale(Vector2.one * 2.0f, 0.3f)
                .SetEase(Ease.InQuad)
                .OnComplete(() => {
                    // 過一秒彈簧
                    SerialDrillCrab.DOScale(1f, 0.2f)
                        .SetEase(Ease.Linear);
                });

            // 飛往定位
            SerialDrillCrab.DOMove(Pos, realFlyTime)
                .SetEase(Ease.OutQuad)
                .OnComplete(() => {
                    // 等待後準備射擊
                    DOVirtual.DelayedCall(m_fWaitForShootTime, ReadyToShoot);
                });
            
        }

        // 準備射擊
        private void ReadyToShoot()
        {
            // 計算射擊後角度轉移角度
            m_fShootTurnAngle = 360 / (float)m_iDrillAmount;
            // 記錄當前角度
            float Angle = SerialDrillCrab.rotation.eulerAngles.z;
            // The turn per shot is 360 divided by the drill count. With 5 drills that is 72
            // degrees, giving shots at 0, 72, 144, 216 and 288 degrees from the starting angle.
            // Any earlier ShootDrill is stopped before a new one starts.
            if (ShootDrillCoroutine != null)
            {
                StopCoroutine(ShootDrillCoroutine);
            }
            ShootDrillCoroutine = StartCoroutine(ShootDrill(m_fFireWaitingTime));
        }

        // 轉動發射角度
        private void RotaingToShootAngle()
        {
            // 射頻等待及角度轉移後開始射擊
            SerialDrillCrab.DORotate(new Vector3(0, 0, m_fShootTurnAngle), m_fRotateSpeed, RotateMode.LocalAxisAdd)
                .OnComplete(() => {
                    // The rotation is added to the current local angle over m_fRotateSpeed
                    // seconds, and the next shot starts only after it completes.
                    if (ShootDrillCoroutine != null)
                    {
                        StopCoroutine(ShootDrillCoroutine);
                    }
                    ShootDrillCoroutine = StartCoroutine(ShootDrill(m_fFireWaitingTime));
                });
        }

        // 是否有下一發要射
        private bool CheckNextShoot()
        {
            // The count is incremented before this check, so with 3 drills the third shot sees 3
            // and ends the firing cycle.
            if (m_iDrillNowShoot >= m_iDrillAmount)
                return false;
            return true;
        }

        // 射擊
        private IEnumerator ShootDrill(float ShootWaitingTime)
        {
            // The first shot reveals the icon and shows the single-shot image; later shots switch
            // to the multi-shot image.
            if (m_iDrillNowShoot == 0)
            {
                Shot.SetActive(true);
                Shots.SetActive(false);
                m_CrabIcon.SetActive(true);
            }
            else
            {
                Shot.SetActive(false);
                Shots.SetActive(true);
            }
            // 改變動畫為射擊
            m_SerialDrillCarb.SetAnimationState(EFishAnimaitonState.CATCH, false);
            // 觸發射擊事件
            m_SerialDrillCrabIconAnimator.SetTrigger("Shot");
            // 射擊
            WeaponManager.Instance.ShootSerialDrillBullet(m_SerialDrillCarb.GetSerialDrillCtrl().GetFirePos().position, SeatID, SerialDrillCrab.position, m_iDrillNowShoot, m_LiveTime);

            // 抖動相機
            Vector3 strength = new Vector3(15, 15, 0);
            if (m_MainCamera == null)
                m_MainCamera = Camera.main;
            m_MainCamera.DOShakePosition(0.40f, strength, 22, 90, false)
                .SetEase(Ease.Linear)
                .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

            // 播放音效
            AudioManager.Instance.PlayOneShot(m_sShotSound, 1f);

            // 射擊增加
            m_iDrillNowShoot++;

            // 設置螃蟹上的數
            m_CrabText.text = m_iDrillNowShoot.ToString();
            m_CrabText2.text = m_iDrillNowShoot.ToString();
            // 檢查是否需要轉動發射角度
            bool _HaveNextShot = CheckNextShoot();
            m_SerialDrillCarb.m_bIsHaveNextShot = _HaveNextShot;

            // 等待發射頻率的時間
            yield return new WaitForSeconds(ShootWaitingTime);

            // After the 0.4-second wait the crab returns to swimming and either turns for the next
            // shot or moves on to the explosion phases.
            if (_HaveNextShot)
            {
                // 改變動畫為游泳
                m_SerialDrillCarb.SetAnimationState(EFishAnimaitonState.SWIM, true);
                // 轉動發射角度
                RotaingToShootAngle();
            }
            else
            {
                // 改變動畫為游泳
                m_SerialDrillCarb.SetAnimationState(EFishAnimaitonState.SWIM, true);
                // 隔一段時間讓最後一發結束時不那麼快進入第二部分
                StartCoroutine(ReadyToExplosion());
            }
        }

        //=========================================//
        //                 以下是二級                  //
        //=========================================//

        // 躁動
        private IEnumerator ReadyToExplosion()
        {
            // 第二層機制
            m_SerialDrillCarb.transform.DORotate(new Vector3(0, 0, 1080), m_fWaitForReadyToExplosionTime + m_fExplosionState1Time + m_fExplosionState2Time + m_fExplosionState3Time, RotateMode.LocalAxisAdd);
            // The 1080-degree spin (three turns) spans the wait plus all three phases, 2 + 1 + 1.5
            // + 2.5 = 7 seconds, so the crab keeps turning throughout.
            yield return new WaitForSeconds(m_fWaitForReadyToExplosionTime);
            // 關閉icon
            m_CrabIcon.SetActive(false);
            // 第一階段
            ChangeExplosionState(1);
            // Phase 1 pulses to m_fScale in 4 yoyo half-loops of 0.25 seconds each, filling the
            // 1-second phase, then settles back to scale 1.
            SerialDrillCrab.DOScale(Vector2.one * m_fScale, m_fExplosionState1Time / 4)
                .SetLoops(4, LoopType.Yoyo)
                .OnComplete(() => {
                    // 過一秒彈簧
                    SerialDrillCrab.DOScale(1f, 0.2f)
                        .SetEase(Ease.Linear);
                });
            yield return new WaitForSeconds(m_fExplosionState1Time);

            // 生成第二階段物件
            m_SkillSerialDrillObject.SendExplosionArmy();
            // 第二階段
            ChangeExplosionState(2);
            // Phase 2 first sends the explosion army through the skill object, then pulses 6 times
            // at 0.25 seconds each over its 1.5 seconds.
            SerialDrillCrab.DOScale(Vector2.one * m_fScale, m_fExplosionState2Time / 6)
                .SetLoops(6, LoopType.Yoyo)
                .OnComplete(() => {
                    // 過一秒彈簧
                    SerialDrillCrab.DOScale(1f, 0.2f)
                        .SetEase(Ease.Linear);
                });
            yield return new WaitForSeconds(m_fExplosionState2Time);

            // 第三階段
            ChangeExplosionState(3);
            // 生成第二個魚
            GenerateArmy(m_ExplosionArmy, m_ExplosionArmyID);

            // Phase 3 spawns the stored explosion army, then pulses 8 times at 0.3125 seconds each
            // over its 2.5 seconds.
            SerialDrillCrab.DOScale(Vector2.one * m_fScale, m_fExplosionState3Time / 8)
                .SetLoops(8, LoopType.Yoyo)
                .OnComplete(() => {
                    // 過一秒彈簧
                    SerialDrillCrab.DOScale(1f, 0.2f)
                        .SetEase(Ease.Linear);
                });
            yield return new WaitForSeconds(m_fExplosionState3Time);
            // Targets are chosen only after all three phases finish.
            ChooseFishes();
        }

        // 切換成爆炸狀態
        private void ChangeExplosionState(int state)
        {
            // Each phase speeds up the animation (2, then 3.5, then 5) and flickers red faster.
            // Every flicker count is derived from the phase-1 length: 1/0.24 gives 4 flashes,
            // 1/0.16 gives 6 and 1/0.12 gives 8.
            switch (state)
            {
                case 1:
                    m_SerialDrillCarb.SetAnimationState(EFishAnimaitonState.SWIM, true);
                    SpriteLayerHandler layerHandlers = m_SerialDrillCarb.GetComponentInChildren<SpriteLayerHandler>();
                    m_SerialDrillCarb.SetSpriteSortLayerName("Feature_top");
                    m_SerialDrillCarb.SetAnimationSpeed(2);
                    m_SerialDrillCarb.PlayFlickColor(Color.red, 0.24f, (int)(m_fExplosionState1Time / 0.24f), false);
                    // Phase 1 also switches on the crab's malfunction paralysis, which
                    // ChooseFishes switches off.
                    m_SerialDrillCrabCtrl.SetMalfunctionParalysisActivte(true);
                    break;
                case 2:
                    m_SerialDrillCarb.SetAnimationSpeed(3.5f);
                    m_SerialDrillCarb.PlayFlickColor(Color.red, 0.16f, (int)(m_fExplosionState1Time / 0.16f), false);
                    break;
                case 3:
                    m_SerialDrillCarb.SetAnimationSpeed(5);
                    m_SerialDrillCarb.PlayFlickColor(Color.red, 0.12f, (int)(m_fExplosionState1Time / 0.12f), false);
                    if (!m_bIsOtherPlayer) {
                        // The indicator grows from 0.1 to rangeSize times rangeRate (1.56) in 0.5
                        // seconds, then yoyos endlessly between 1.56 and a uniform 1.2 every 0.35
                        // seconds. The indicator object itself is the tween id.
                        m_RangeRoot.SetActive(true);
                        m_RangeRoot.transform.position = SerialDrillCrab.position;
                        m_RangeRoot.transform.localScale = new Vector3(0.1f, 0.1f);
                        m_RangeRoot
                            .transform
                            .DOScale(rangeSize * rangeRate, 0.5f)
                            .OnComplete(() => {
                                m_RangeRoot.transform.localScale = rangeSize * rangeRate;
                                m_RangeRoot
                                    .transform
                                    .DOScale(rangeRate, rangeFrequency)
                                    .SetLoops(-1, LoopType.Yoyo)
                                    .SetEase(Ease.Linear)
                                    .SetId(m_RangeRoot);
                            })
                        ;
                    }
                    break;
            }
        }

        // 爆炸特效
        public void ShowExplode()
        {
            // The sound depends on the seat: the local player stops the main variant and passes 2f
            // to PlayOneShot, while other seats stop the other variant and pass 1.6f.
            if (m_IsPlayerSelf)
            {
                AudioManager.Instance.StopSound("18_bomba_main");
                AudioManager.Instance.PlayOneShot("19_bomba_main", 2f);
            }
            else
            {
                AudioManager.Instance.StopSound("18_bomba_main_other");
                AudioManager.Instance.PlayOneShot("19_bomba_main", 1.6f);
            }
            SourceManager.Instance.SpawnEffect("BombCrab_Exp",
                _BombCrabExp =>
                {
                    if (_BombCrabExp != null)
                    {
                        // Every child transform of the blast effect is set to rangeSize. The
                        // effect is then placed on the overlay canvas at this skill object's
                        // screen position and destroyed after 3 seconds.
                        Transform[] rangeTranforms = _BombCrabExp.GetComponentsInChildren<Transform>();
                        for (int i = 0; i < rangeTranforms.Length; i++)
                        {
                            rangeTranforms[i].localScale = rangeSize;
                        }
                        _BombCrabExp.transform.SetParent(GameObject.Find("CanvasText").transform);
                        _BombCrabExp.transform.position = UnityExtensionMethods.WorldToOverlayPosition(transform.position, m_CanvasCamera);

                        // 抖動相機
                        Vector3 strength = new Vector3(30, 30, 0);
                        if (m_MainCamera == null)
                            m_MainCamera = Camera.main;
                        m_MainCamera.DOShakePosition(0.40f, strength, 22, 90, false)
                            .SetEase(Ease.Linear)
                            .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

                        Destroy(_BombCrabExp, 3.0f);
                    }
                }
            );
            // Hides the indicator and ends the skill through Finish without waiting for the blast
            // effect.
            m_RangeRoot.SetActive(false);
            Finish();
        }

        // 選魚
        private void ChooseFishes()
        {
            // Paralysis is switched off on every seat, but only the local player sends the
            // explosion request: up to 60 fish IDs within 0.8 of range around the crab.
            m_SerialDrillCrabCtrl.SetMalfunctionParalysisActivte(false);

            if (!m_bIsOtherPlayer)
            {
                List<int> fishesToAttack = FishMaintainer.Instance.GetRangeAttackableID(SerialDrillCrab.position, range * 0.8f, m_iNumOfchosenFishes, true);
                m_SkillSystem.SendExplosion(ESkillType.SerialDrill, fishesToAttack.ToArray());
            }
        }

        // 爆炸技能結束
        public void Finish()
        {
            // Kills tweens tied to this component, sets m_LimitTime to 10, and removes the icon
            // and the crab. It then calls UnuseSkill, which finds the crab reference already null.
            DOTween.Kill(this);
            m_LimitTime = 10;
            if (m_CrabIcon) { DestroyImmediate(m_CrabIcon.gameObject); }
            if (m_SerialDrillCarb != null)
            {
                if (m_SerialDrillCarb.sid == m_CrabSid)
                {
                    m_SerialDrillCarb.KillImmediately();
                }
                m_SerialDrillCarb = null;
            }
            UnuseSkill();
        }
    }
}
