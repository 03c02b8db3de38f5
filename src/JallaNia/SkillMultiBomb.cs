/*
 * Drives one bomb-crab skill from launch to payout. UseSkill spawns the orbiting icon and shows
 * the declare board. The board's callback starts DoBomb. Each round, ReadyToBlowUp flies the crab
 * to the next point in m_BombExploedPosList and calls Bomb. Bomb shows the pulsing range ring and
 * later sends the fish in range to the bomb system. OnReceiveRangeData stores the result, KillFish
 * pays it out, and ChangePosition advances to the next point. ShowExplode ends a round and, once
 * isEnd is set, calls Finish and UnuseSkill. Update moves the icon and runs a 30-second stall
 * timeout, then a 10-second forced close.
 */
using DG.Tweening;
using ValriZo;
using UnitySteer2D.Behaviors;
using EntityLibrary;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace JallaNia
{
    public class SkillMultiBomb : SkillModel
    {
        #region ********** 欄位與屬性 **********
        /// <summary>
        /// The crab fish this skill acts on; set in UseSkill and cleared in Finish or UnuseSkill,
        /// which also makes IsTarget return false.
        /// </summary>
        private UnitySteer2D.Behaviors.Fish2D m_MultiBombCarb;
        /// <summary>
        /// Cached transform of the crab, used for every move, scale and rotate tween and for
        /// placing the icon in Update.
        /// </summary>
        private Transform multiBombCrab;
        /// <summary>
        /// Owning bomb system; it is told when the bomb starts and finishes, receives the chosen
        /// fish IDs and is sent the end request on timeout.
        /// </summary>
        SkillMultiBombObject m_MultiBombSystem;
        [SerializeField]
        private GameObject m_ExplosionRoot;
        [SerializeField]
        private GameObject m_RangeRoot;
        [SerializeField]
        Transform m_CrabIcon;
        [SerializeField]
        private Text m_CrabText;
        List<Fish2D> m_DieFishes;
        List<int> m_OddsList;

        [SerializeField]
        private SpriteRenderer m_RangeSprite;

        /// <summary>
        /// Reset to 1 in UseSkill and overwritten by OnReceiveRangeData; OnReceiveRangeData divides
        /// by it when no bet is supplied.
        /// </summary>
        private int m_TotalOdds = 1;

        private double m_TotalWin = 0;
        private float m_StayTime = 3f;
        private bool m_ExplodReady = false;

        /// <summary>
        /// A negative value means no bet was supplied, so OnReceiveRangeData derives the bet from
        /// win divided by odds.
        /// </summary>
        private int m_Bet = -1;

        float m_ExploedTime = -1f;
        public int m_CrabSid = -1;
        string m_Army = string.Empty;

        /// <summary>
        /// Count of rounds already played; 0 selects the first-bomb path in ReadyToBlowUp and Bomb,
        /// and the icon text shows this value plus one.
        /// </summary>
        int m_CurrentBombTime = 0;

        /// <summary>
        /// Index into m_BombExploedPosList; it is 0 only for the first round, then cycles 1 to 4
        /// through ChangePosition.
        /// </summary>
        int m_Position = 0;

        int m_ArmyID = 0;
        /// <summary>
        /// Seconds from the range ring appearing to ChooseFishes on the first round; otherBombTime
        /// is used for later rounds.
        /// </summary>
        float firstBombTime = 2.5f;
        float otherBombTime = 2f;

        /// <summary>
        /// Icon pulse factor: with iconScale 0.5 the icon yoyos between 0.5 and 0.75.
        /// </summary>
        float iconRangeRate = 1.5f;
        float crabScaleValue = 1.2f;

        // ---- 核心動畫參數 ----
        float flyTime = 0.5f;  // 飛行動畫時間
        float dropTime = 0.5f;  // 落下動畫時間
        Vector2 iconScale = new Vector2(0.5f, 0.5f);  // 選框比例
        float iconFrequency = 0.35f;  // 轉動/縮放週期
        float rangeFrequency = 0.35f;  // 範圍收縮週期
        Vector3 rangeSize = new Vector3(1.3f, 1.3f, 1.3f);  // 範圍最大倍率
        Vector3 target = new Vector3(1, 1);  // 範圍起始縮放
        /// <summary>
        /// When true, Update sets the icon scale to half of the crab's scale; ShowExplode turns it
        /// on and each landing turns it off.
        /// </summary>
        private bool iconFollow;
        /// <summary>
        /// World radius for this bomb, taken from the table value times rangeRate; ChooseFishes
        /// searches only 80 percent of it.
        /// </summary>
        private float range;
        public float rangeRate = 1;
        /// <summary>
        /// Maximum number of fish IDs requested from FishMaintainer per explosion.
        /// </summary>
        public int numOfchosenFishes = 60;
        /// <summary>
        /// Landing points: the origin for the first round, then four fixed offsets that later
        /// rounds cycle through.
        /// </summary>
        Vector3[] m_BombExploedPosList = { Vector3.zero, new Vector3(-350, 200), new Vector3(325, -150), new Vector3(350, 200), new Vector3(-325, -150) };
        /// <summary>
        /// Stall timeout in seconds; m_ErrorTime and m_KillTime hold absolute Time.time deadlines,
        /// and -1 means disarmed.
        /// </summary>
        float errorTime = 30f;
        float m_ErrorTime = -1f;
        float m_KillTime = -1f;
        /// <summary>
        /// Re-arms the stall timeout 30 seconds from now; it is called each time the crab finishes
        /// landing.
        /// </summary>
        public void ResetErrorTime()
        {
            m_ErrorTime = Time.time + errorTime;
        }
        /// <summary>
        /// Public end flag. In this class it is only read: by OnExplosionStart, OnExplosionEnd and
        /// the forced-close check in Update.
        /// </summary>
        public bool isEnd = false;
        /// <summary>
        /// Entry point. The icon spawn is asynchronous, and the board callback at the end uses
        /// m_CrabIcon, so it depends on the icon callback having run first.
        /// </summary>
        public void UseSkill(Fish2D crab, SkillMultiBombObject BombSystem)
        {
            iconFollow = false;
            // The icon is parented under CanvasText, so Update has to convert the crab's world
            // position into overlay space every frame.
            SourceManager.Instance.SpawnEffect("CrabBombIcon", _CrabBombIcon =>
            {
                if (_CrabBombIcon != null)    // 確認特效有正常產生
                {
                    _CrabBombIcon.name = "CrabBombIcon" + SeatID;
                    m_CrabIcon = _CrabBombIcon.transform;
                    m_CrabIcon.position = crab.gameObject.transform.position;
                    //  生產出來的圖示放到CanvasText中去 
                    m_CrabIcon.SetParent(GameObject.Find("CanvasText").transform);

                    m_CrabText = m_CrabIcon.Find("Text").GetComponent<UnityEngine.UI.Text>();
                    m_BombCrabIconAnimator = m_CrabIcon.GetComponent<Animator>();
                }
                else
                {
                    Debug.LogError("[MultiBombCrab] CrabBombIcon is NULL!!!!!!!!!");
                }

            });
            // 將炸彈蟹設成可抵禦特效, GameLogic_Lobby為真正打的人, 其餘人自動跟砲台連動
            if (m_IsPlayerSelf && GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)
            {
                // Only the local shooter outside PK mode marks the crab as effect-resistant;
                // UnuseSkill clears this under the m_IsPlayerSelf check.
                FishMaintainer.Instance.TransparentAssignationFish(Fish2D.enumFishType.enumType_MultiBombCrab, true, crab.sid);
            }
            if (m_CanvasCamera == null)
            {
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }
            m_TotalWin = 0;
            m_TotalOdds = 1;
            // True when this seat is not the main player's. It gates the effects, the camera
            // shake, the range ring and fish selection, so only the local seat picks targets.
            _IsOtherPlayer = (SeatID != GameClient.Instance.getGameSystem().getMainPlayerSeat());
            //  根據爆炸圈範圍的參數來設定爆炸的範圍
            range = TableManager.GetParameterData().BombCrabRange * rangeRate;
            // 讀取暴炸魚的SID，讓所有動作設在他的身上
            m_CrabSid = crab.sid;
            m_MultiBombCarb = crab;
            // 讀取暴炸魚的Transform
            multiBombCrab = m_MultiBombCarb.gameObject.transform;
            m_MultiBombSystem = BombSystem;
            // Everything after the board appears runs in this callback: timer setup, effects,
            // base.UseSkill, notifying the bomb system and the first DoBomb.
            ShowDeclaredBoard(5, "SpecialDeclare_MultBomb", "17_bomba_title", 0.8f, 0, 0, 0, 0, () =>
            {
                // fish2D在這個時間點是Die的，所以要設定較久的時間
                m_LimitTime = 240f;
                m_DeclaredBoard.SetExistTime(m_LimitTime);
                m_DeclaredBoard.id = m_CrabSid;

                if (!_IsOtherPlayer)
                {
                    // Local player only: a coin burst despawned after one second plus a 0.4-second
                    // camera shake, after which the camera XY is reset.
                    SourceManager.Instance.SpawnEffect("burst_coin_small", m_MultiBombCarb.gameObject.transform.position,
                    this.transform.rotation, _BurstGold =>
                    {
                        SourceManager.Instance.EffectDespawn(_BurstGold, 1f);
                        Vector3 mvector = new Vector3(15f, 15f, 0f);
                        if (m_MainCamera == null)
                        {
                            m_MainCamera = Camera.main;
                        }
                        m_MainCamera.DOShakePosition(0.4f, mvector, 22, 90, false).SetEase(Ease.InOutQuart)
                        .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                    });
                    AudioManager.Instance.PlaySound("18_bomba_main", false);
                    // For the local player the board refresh waits 1.25 seconds; for other seats
                    // it happens at once.
                    DOVirtual.DelayedCall(1.25f, () =>
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10);
                        m_DeclaredBoard.isIntial = true;        // 公告板顯示結束後，炸彈出現的結算才會正確顯示

                    });
                }
                else
                {
                    AudioManager.Instance.PlaySound("18_bomba_main_other", false, 0.8f);
                    ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10);
                    m_DeclaredBoard.isIntial = true;        // 公告板顯示結束後，炸彈出現的結算才會正確顯示
                }

                // Base activation must happen before the bomb system is notified and the first
                // round starts.
                base.UseSkill();

                // 設定砲台射出的炸彈蟹物件
                m_MultiBombSystem.OnBombUsed(this);

                m_CrabIcon.gameObject.SetActive(true);
                // Starts round 0 at position 0, the origin.
                DoBomb();
            });
        }
        #endregion
        #region ********** 主要遊戲流程 **********
        #region ---- 公告板建立 ----
        /// <summary>
        /// Reports whether a declare board exists; Finish sets it to null, so this turns false
        /// after payout.
        /// </summary>
        public bool IsDeclaredBoard()
        {
            if (m_DeclaredBoard == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #region ---- 炸彈蟹爆炸與行為流程 ----
        /// <summary>
        /// Hides the range ring before a new flight; Bomb shows it again on landing.
        /// </summary>
        public void InitialBomb()
        {
            m_RangeRoot.SetActive(false);
        }
        /// <summary>
        /// Public form that plays the current round at the current position.
        /// </summary>
        public void ReadyToBlowUp()
        {
            ReadyToBlowUp(m_CurrentBombTime, m_BombExploedPosList[m_Position], this);
        }
        /// <summary>
        /// Plans one round. The timings make GenerateArmy fire 0.1 seconds before landing, at 0.9
        /// seconds in both branches. Bomb then starts the ring and the delayed fish selection.
        /// </summary>
        private void ReadyToBlowUp(int Times, Vector3 Pos, SkillMultiBomb skill)
        {
            float totalFlyTime = flyTime + dropTime;
            if (Times == 0)
            {
                // The first flight lasts 1 second instead of flyTime plus dropTime; it happens to
                // be equal, but this branch sets it on its own.
                totalFlyTime = 1;
                // The crab stops being a normal fish: physics cancelled, catching state, top sort
                // layer and no collider, so shots no longer hit it.
                m_MultiBombCarb.CancelPhysicalState();
                m_MultiBombCarb.state = Fish2D.enumFishState.enumFishCatching;
                m_MultiBombCarb.SetAnimationState(EFishAnimaitonState.CATCH);
                m_MultiBombCarb.SetSpriteSortLayerName("Feature_top");
                m_MultiBombCarb.EnableCollider(false);
                DOVirtual.DelayedCall(totalFlyTime - 0.1f, () =>
                {
                    GenerateArmy();
                });

                multiBombCrab.DOScale(Vector2.one * 2f, 0.3f).SetEase(Ease.OutCirc).OnComplete(() =>
                {
                    multiBombCrab.DOScale(1, 0.2f).SetEase(Ease.Linear);
                });

                multiBombCrab.DOMove(Pos, totalFlyTime).SetEase(Ease.OutCubic)
            .OnComplete(() =>
            {
                Bomb();
                ResetErrorTime();
            });


                iconFollow = false;
                m_CrabIcon.localScale = iconScale;
                // Icon tweens are tagged with the icon's GameObject so later rounds, timeout and
                // Finish can kill them with DOTween.Kill.
                m_CrabIcon.DOScale(iconScale * iconRangeRate, iconFrequency).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(m_CrabIcon.gameObject);
                // Spins two full turns over 2.5 + 3 × 0.35 = 3.55 seconds, covering the wait
                // before fish selection.
                multiBombCrab.DORotate(new Vector3(0f, 0f, 720), firstBombTime + 3f * rangeFrequency, RotateMode.FastBeyond360);
            }
            else
            {
                m_MultiBombCarb.SetAnimationState(EFishAnimaitonState.LEAVE);
                // The icon animator is paused during the hop and turned back on when the move
                // completes.
                m_BombCrabIconAnimator.enabled = false;
                multiBombCrab.DOMove(Pos, totalFlyTime)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {

                    m_BombCrabIconAnimator.enabled = true;
                    iconFollow = false;
                    m_CrabIcon.localScale = iconScale;
                    m_CrabIcon.DOScale(iconScale * iconRangeRate, iconFrequency).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(m_CrabIcon.gameObject);
                });
                // Stops the looping icon pulse and eases it back to base scale while the crab is
                // moving.
                DOTween.Kill(m_CrabIcon.gameObject);
                m_CrabIcon.DOScale(iconScale, iconFrequency);
                // Hop effect: the crab grows to 2× over flyTime, then after flyTime shrinks to
                // 0.75 over dropTime and lands.
                multiBombCrab.DOScale(Vector2.one * 2f, flyTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_MultiBombCarb.SetAnimationState(EFishAnimaitonState.CATCH);
                });
                DOVirtual.DelayedCall(dropTime + flyTime - 0.1f, () =>
                {
                    GenerateArmy();
                });
                DOVirtual.DelayedCall(flyTime, () =>
                {
                    multiBombCrab.DOScale(0.75f, dropTime).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        Bomb();
                        if (!_IsOtherPlayer)
                        {
                            if (m_MainCamera == null)
                                m_MainCamera = Camera.main;
                            m_MainCamera.DOShakePosition(0.2f, new Vector3(15f, 15f, 0f), 10, 90, true).SetEase(Ease.OutExpo)
                            .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

                        }

                        // One full turn over 2 + 1.05 = 3.05 seconds; ResetErrorTime runs only
                        // after the rebound to scale 1.
                        multiBombCrab.DORotate(new Vector3(0f, 0f, 360), otherBombTime + 3f * rangeFrequency, RotateMode.FastBeyond360);
                        multiBombCrab.DOScale(1, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            ResetErrorTime();
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Every seat calls this on landing, but only the local player shows the ring and schedules
        /// ChooseFishes.
        /// </summary>
        public void Bomb()
        {
            // 之所以拆成不同function並用flag控制，是為了不影響砲台打的人也要呼叫相同工作的function
            if (!_IsOtherPlayer)
            {
                m_RangeRoot.SetActive(true);
                m_RangeRoot.transform.position = m_BombExploedPosList[m_Position];
                // At the origin the ring yoyos between 1× and 1.3× rangeRate. At other points it
                // first grows from 0.1 to 1.3× in 0.5 seconds, then yoyos back toward 1×.
                if (m_Position == 0)
                {
                    m_RangeRoot.transform.localScale = target * rangeRate;
                    m_RangeRoot.transform.DOScale(rangeSize * rangeRate, rangeFrequency).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetId(m_RangeRoot);
                }
                else
                {
                    m_RangeRoot.transform.localScale = new Vector3(0.1f, 0.1f);
                    m_RangeRoot.transform.DOScale(rangeSize * rangeRate, 0.5f).OnComplete(() =>
                    {
                        m_RangeRoot.transform.localScale = rangeSize * rangeRate;
                        m_RangeRoot.transform.DOScale(target * rangeRate, rangeFrequency).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InCirc).SetId(m_RangeRoot);
                    });
                }

                // Example: round 0 chooses fish 2.5 seconds after landing, and later rounds after
                // 2 seconds.
                float bombTime;
                if (m_CurrentBombTime == 0)
                {
                    bombTime = firstBombTime;
                }
                else
                {
                    bombTime = otherBombTime;
                }

                DOVirtual.DelayedCall(bombTime, () =>
                {
                    ChooseFishes();
                });
            }
        }

        private Animator m_BombCrabIconAnimator;
        #endregion
        #region ---- 魚列表對應的RAID數組填充 ----
        /// <summary>
        /// Stores a pending army; GenerateArmy uses it once.
        /// </summary>
        public void SetArmy(string army, int army_id)
        {
            m_Army = army;
            m_ArmyID = army_id;
        }
        /// <summary>
        /// Spawns the pending army at the current landing point, then clears it, so a second call
        /// without a new SetArmy only logs a warning.
        /// </summary>
        public void GenerateArmy()
        {
            if (m_Army == string.Empty)
            {
                Debug.LogWarning("[MultiBomb]No ArmyType to Generate!");
                return;
            }
            FishMaintainer.Instance.FishArmyActive(m_Army,
            m_BombExploedPosList[m_Position].x,
            m_BombExploedPosList[m_Position].y,
            0f, 0f, m_ArmyID
            , null
            );
            m_Army = string.Empty;
            m_ArmyID = 0;
        }
        /// <summary>
        /// Local player only: collects up to 60 attackable IDs within 0.8 × range of the crab and
        /// hands them to the bomb system.
        /// </summary>
        public void ChooseFishes()
        {
            if (!_IsOtherPlayer)
            {
                List<int> _fishIDList = FishMaintainer.Instance.GetRangeAttackableID(m_MultiBombCarb.transform.position, range * 0.8f, numOfchosenFishes,true);
                m_MultiBombSystem.SendBombRangeFishes(_fishIDList);
            }
        }
        #endregion
        /// <summary>
        /// Orbits the icon on a 10-unit circle around the crab's overlay position at 5 rad/s, which
        /// is about one turn every 1.26 seconds.
        /// </summary>
        protected override void Update()
        {
            if (m_CrabIcon != null)
            {
                Vector3 OverlayPos = multiBombCrab.position.WorldToOverlayPosition(m_CanvasCamera);
                float t = Time.time * 5;
                m_CrabIcon.position = new Vector2(OverlayPos.x + 10f * Mathf.Cos(t), OverlayPos.y + 10f * Mathf.Sin(t));
                if (iconFollow)
                {
                    m_CrabIcon.localScale = multiBombCrab.localScale * 0.5f;
                }
            }
            base.Update();
            // Stall timeout: explode, hide the crab, destroy the icon and request the end after
            // one second. It also arms a 10-second forced close in case the end never arrives.
            if (m_ErrorTime > 0 && m_ErrorTime < Time.time)
            {
                m_ErrorTime = -1;
                m_KillTime = Time.time + 10f;
                Debug.LogError($"[MultiBomb]TimeOut");
                ShowExplode();
                HideCrab();
                DOTween.Kill(m_CrabIcon.gameObject);
                m_CrabIcon.gameObject.SetActive(false);
                // After DestroyImmediate, Unity's null check on m_CrabIcon is true, so the icon
                // block at the top of Update is skipped from then on.
                DestroyImmediate(m_CrabIcon.gameObject);
                DOTween.Kill(this);
                m_DeclaredBoard.SetExistTime(Time.time + 10f);
                DOVirtual.DelayedCall(1, () =>
                {
                    m_MultiBombSystem.SendEnd();
                });
            }
            // Forced close: if isEnd is still false 10 seconds after the timeout, pay whatever
            // totals are stored, clamped to non-negative, and tear the skill down.
            if (m_KillTime > 0 && m_KillTime < Time.time)
            {
                if (!isEnd)
                {
                    Debug.LogError($"[MultiBomb]Force To Close");
                    m_KillTime = -1;
                    if (m_TotalWin < 0) { m_TotalWin = 0; } // 確保一開始的設定為正
                    if (m_TotalOdds < 0) { m_TotalOdds = 0; } // 確保一開始的設定為正
                    SetDeclaredFinalMoney(m_TotalWin, m_TotalOdds);
                    m_DeclaredBoard.Kill();
                    UnuseSkill();
                }
            }
        }
        #region ********** 射中的炸彈蟹汁狀計算行為 **********
        /// <summary>
        /// Stores the server result for the current round. FishList and OddsList are read by index
        /// together in KillFish, so they must stay aligned.
        /// </summary>
        public void OnReceiveRangeData(List<Fish2D> FishList,List<int> OddsList, int TotalOdds, double WinScore, int Bet = -1, string army = "", int army_id = 0)
        {
            m_Army = army;
            m_ArmyID = army_id;
            m_DieFishes = FishList;
            m_OddsList = OddsList;
            m_TotalWin = WinScore;
            m_TotalOdds = TotalOdds;
            m_Bet = Bet;
            // Example: WinScore 5000 and TotalOdds 50 with no bet give m_Bet = 100.
            if (m_Bet < 0)
            {
                m_Bet = (int)(m_TotalWin / m_TotalOdds);
            }
        }
        /// <summary>
        /// Hides the crab; the timeout path calls this.
        /// </summary>
        public void HideCrab()
        {
            m_MultiBombCarb.Dispear();
        }
        #endregion
        /// <summary>
        /// The parameters shadow the fields with the same names, so the values passed in are the
        /// ones paid. The declare board is then dropped, and the crab is killed only if it still
        /// carries this skill's sid.
        /// </summary>
        public void Finish(double m_TotalWin, int m_TotalOdds)
        {
            DOTween.Kill(m_CrabIcon.gameObject);
            m_CrabIcon.gameObject.SetActive(false);
            DestroyImmediate(m_CrabIcon.gameObject);
            DOTween.Kill(this);
            m_LimitTime = 10f;
            m_DeclaredBoard.SetExistTime(Time.time + 10f);
            SetDeclaredFinalMoney(m_TotalWin, m_TotalOdds);
            m_DeclaredBoard = null;
            if (m_MultiBombCarb != null)
            {
                // 如果還沒飛去點選地的時候你就消滅了一切，那你需要進行死亡條件以免被怪物追殺
                if (m_MultiBombCarb.sid == m_CrabSid)
                {
                    m_MultiBombCarb.KillImmediately();
                }
                m_MultiBombCarb = null;
            }
            // m_CrabIcon was destroyed above, so UnuseSkill's null check skips destroying it a
            // second time.
            UnuseSkill();
        }
        /// <summary>
        /// Starts a round: the label shows the 1-based round number, the ring is hidden, and the
        /// crab flies to the current position.
        /// </summary>
        public void DoBomb()
        {
            m_CrabText.text = (m_CurrentBombTime + 1).ToString();
            InitialBomb();
            ReadyToBlowUp(m_CurrentBombTime, m_BombExploedPosList[m_Position], this);
        }
        /// <summary>
        /// Stops the looping main sound that UseSkill started for this seat's view and plays the
        /// explosion one-shot; the local version passes 3f and others pass 2.4f.
        /// </summary>
        public void PlayBombSound()
        {
            if (m_IsPlayerSelf)
            {
                AudioManager.Instance.StopSound("18_bomba_main");
                AudioManager.Instance.PlayOneShot("19_bomba_main", 3f);
            }
            else
            {
                AudioManager.Instance.StopSound("18_bomba_main_other");
                AudioManager.Instance.PlayOneShot("19_bomba_main", 2.4f);
            }
        }
        #region ********** 死魚行為 **********
        /// <summary>
        /// Advances to the next round. Positions go 0, 1, 2, 3, 4, then back to 1, because the
        /// origin is used only once.
        /// </summary>
        public void ChangePosition()
        {
            m_CurrentBombTime += 1;
            m_Position++;
            if (m_Position > 4)
            {
                m_Position = 1;
            }
        }
        /// <summary>
        /// Pays each fish from the stored result, pairing m_DieFishes[i] with m_OddsList[i]; the
        /// win for each fish is odds times m_Bet.
        /// </summary>
        public void KillFish() {
            for (int i = 0; i < m_DieFishes.Count; i++) {
                Fish2D _fish = m_DieFishes[i];
                if (_fish == null)
                {
                    // 如果魚被擊殺但是小於0.1秒的緩衝時間，在這裡會檢查不到物件是很正常的
                    // 因此視為佈線問題，直接給分並且結束此函式為佳
                    Vector3 pos2 = new Vector3((SeatID == 0 || SeatID == 2 ? -1200 : 1200), (m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320), 0);
                    DropItemManager.Instance.DropCoins(50, m_Bet * m_OddsList[i], (int)SkillType, SeatID, pos2, -1, -1, 0, 1.5f, m_CrabSid);
                    continue;
                }
                // 需要判斷是否為PULL，還是WINNINGS。
                AddFishIDToDeclared(_fish.sid);
                m_SkillSystem.CreateDieFishBurneffect(_fish);
                float spawnStayTime = 0;
                // Only double and winnings fish get a stay time, queued after earlier ones, so
                // their award shows before the fish leaves; other fish use 0.
                if (FishRules.IsDoubleFish(m_DieFishes[i].kind) || FishRules.IsWinningsFish(m_DieFishes[i].kind))
                {
                    spawnStayTime = FishMaintainer.Instance.GetFishStayTime((int)m_DieFishes[i].kind, false, FishRules.IsWinningsFish(m_DieFishes[i].kind),m_OddsList[i]);
                    spawnStayTime = GetQueueStayTime(spawnStayTime);
                }

                DieFishData _Data = GetDieFishData(_fish, m_OddsList[i] * m_Bet, m_OddsList[i] , (int)SkillType, spawnStayTime, 0f, m_CrabSid);
                if (_Data.Wins < 0)
                {
                    Debug.LogError("_Data.Wins < 0 ! , : "+ _Data.Wins + ", "+ _Data.Odds +", " + m_Bet);
                }
                m_SkillSystem.SendShowFishAward(SeatID, _Data, false, CreditType.skMultiBomb, 0, false);

                // 要停一段時間啊 ww，因為怪物離開螢幕畫面是有時間限制的哦
                m_DieFishes[i].Kill(SeatID, true, spawnStayTime, 3, (int)SkillType);
            }
        }
        #endregion
        /// <summary>
        /// Shared teardown: notifies the bomb system, clears the dead-fish list, kills the crab if
        /// it still has this skill's sid, and removes the resistance flag for the local player.
        /// </summary>
        public override void UnuseSkill()
        {
            if (m_CrabIcon != null)
            {
                DestroyImmediate(m_CrabIcon.gameObject);
            }
            m_MultiBombSystem.OnBombFinished(this);
            m_DieFishes?.Clear();
            if (m_MultiBombCarb != null)
            {
                // 如果還沒飛去點選地的時候你就消滅了一切，那你需要進行死亡條件以免被怪物追殺
                if (m_MultiBombCarb.sid == m_CrabSid)
                {
                    m_MultiBombCarb.KillImmediately();
                }
                m_MultiBombCarb = null;
            }
            if (m_IsPlayerSelf)
            {
                FishMaintainer.Instance.TransparentAssignationFish(Fish2D.enumFishType.enumType_MultiBombCrab, false, -1);
            }
            base.UnuseSkill();
        }

        /// <summary>
        /// Plays the explosion effect at the current landing point, converted to overlay space,
        /// scaled to the maximum ring size and destroyed after 3 seconds. OnExplosionEnd follows
        /// one second later.
        /// </summary>
        public void ShowExplode()
        {
            Vector2 pos = m_BombExploedPosList[m_Position];
            SourceManager.Instance.SpawnEffect("BombCrab_Exp", _BombCrabExp =>
            {
                if (_BombCrabExp != null)    // 確認特效有正常產生
                {
                    Transform[] parts = _BombCrabExp.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < parts.Length; i++)
                    {
                        parts[i].localScale = rangeSize;
                    }
                    //  生產出來的爆炸特效放到CanvasText中去 
                    _BombCrabExp.transform.SetParent(GameObject.Find("CanvasText").transform);
                    // 設置爆炸特效的在螢幕上的位置
                    _BombCrabExp.transform.position = ((Vector3)pos).WorldToOverlayPosition(m_CanvasCamera);

                    GameObject.Destroy(_BombCrabExp, 3);
                }
                else
                {
                    Debug.LogError("[MultiBombCrab] BombCrabExp is NULL!!!!!!!!!");
                }

            });
            // From here the icon tracks the crab's scale until the next landing turns it off.
            iconFollow = true;
            PlayBombSound();
            OnExplosionStart();
            DOVirtual.DelayedCall(1f, () =>
            {
                OnExplosionEnd();
            });
        }
        /// <summary>
        /// Stops the ring's looping tween (tagged with m_RangeRoot) and hides the ring. It hides
        /// the icon too if this was the last round.
        /// </summary>
        public void OnExplosionStart()
        {
            if (!_IsOtherPlayer)
            {
                if (m_MainCamera == null)
                    m_MainCamera = Camera.main;
                m_MainCamera.DOShakePosition(0.2f, new Vector3(30, 30f, 0f), 10, 90, true).SetEase(Ease.OutExpo)
            .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            }
            DOTween.Kill(m_RangeRoot);
            if (isEnd)
            {
                m_CrabIcon.gameObject.SetActive(false);
            }
            m_RangeRoot.SetActive(false);
        }
        /// <summary>
        /// Only the last explosion, with isEnd set, leads to payout and teardown; earlier rounds
        /// end here.
        /// </summary>
        public void OnExplosionEnd()
        {
            if (isEnd)
            {
                Finish(m_TotalWin, m_TotalOdds);
            }
        }
        private Camera m_CanvasCamera;
        private Camera m_MainCamera;
        #region ---- 爆炸範圍圖 ----
        /// <summary>
        /// Scales the range sprite uniformly by rangeRate in X and Y, keeping Z at 1.
        /// </summary>
        private void FitRangeSprite()
        {
            m_RangeSprite.transform.localScale = new Vector3(rangeRate, rangeRate, 1);
        }
        #endregion
        #region ---- 取得目標Fish狀態 ----
        /// <summary>
        /// 是否有找到對應的目標魚
        /// </summary>
        public bool IsTarget(int FishID)
        {
            // Matching fails once the crab reference is cleared, even if the sid still matches.
            if (m_MultiBombCarb == null) { return false; }
            return m_CrabSid == FishID;
        }
        #endregion
        private bool _IsOtherPlayer = false;
        #region HELPER
        /// <summary>
        /// True if any stored dead fish is a double or winnings kind, the same test KillFish uses
        /// to give a stay time.
        /// </summary>
        private bool DieFishHasPullBackFish()
        {
            for (int i = 0; i < m_DieFishes.Count; i++)
            {
                if (FishRules.IsDoubleFish(m_DieFishes[i].kind) || FishRules.IsWinningsFish(m_DieFishes[i].kind))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #endregion
    }
}
