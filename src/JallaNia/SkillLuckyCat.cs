/*
 * Runs one lucky-cat skill from start to finish. It grows the cat through numbered states, summons
 * fish armies and dragons, and then explodes to pay out the fish the server reports. UseSkill
 * enters state 1. Each state-1 wait lasts until SetArmy delivers an army or WaitForArmy times out,
 * and the cat then either grows through state 3 or, once m_NowState reaches m_FinalState, goes to
 * state 4. In state 4 the owning seat sends the fish in range. OnReceiveRangeData stores the reply
 * and sets m_ExplodReady, and Update then fires ShowExplode, which pays out the fish and ends the
 * skill five seconds later through UnuseSkill.
 */
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using DG.Tweening;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillLuckyCat : SkillModel
    {
        /// <summary>
        /// The cat fish that runs this skill; UnuseSkill sets it to null when it kills the cat, and
        /// IsTarget then returns false.
        /// </summary>
        Fish2D m_LuckyCat;

        [SerializeField] GameObject m_ExplosionRoot;
        [SerializeField] GameObject m_RangeRoot;

        /// <summary>
        /// Filled by OnReceiveRangeData and read by index next to m_OddsList, so that list must
        /// have at least as many entries.
        /// </summary>
        List<Fish2D> m_DieFishes = null; //死亡魚類

        /// <summary>
        /// Indexed by state minus one: m_NowState 1 reads slot 0 and state 3 reads slot 2.
        /// </summary>
        [SerializeField]
        bool[] m_GetArmyFlag = new bool[3] { false, false, false }; //召喚部隊　有無

        /// <summary>
        /// Holds the running WaitForArmy coroutine so SetArmy can stop it early; it is null
        /// whenever no wait is pending.
        /// </summary>
        Coroutine m_WaitForArmy; //部隊等待協程

        /// <summary>
        /// Delay between UseSkill and the earliest explosion, and also the base for the 0.8-second
        /// delay before the range query in LuckyCatExplode.
        /// </summary>
        float m_StayTime = 1; //爆炸停止時間
        List<int> m_OddsList;

        [SerializeField] SpriteRenderer m_RangeSprite;

        double m_TotalWin = 0.0;

        int m_TotalOdds = 1;
        double m_Bet = -1.0;

        SkillLuckyCatObject m_LuckyCatSystem;

        /// <summary>
        /// Time after which Update may explode; -1 disables it, and it is reset after the one
        /// explosion and in UnuseSkill.
        /// </summary>
        float m_ExploedTime = -1f;
        /// <summary>
        /// Set only after range data arrives, so it gates Update, and UnuseSkill reads it to tell
        /// whether the explosion ever happened.
        /// </summary>
        bool m_ExplodReady = false;

        bool m_FirstState = true;
        /// <summary>
        /// The cat's sid captured at UseSkill, compared later so the cat is killed only if the
        /// object still carries the same sid.
        /// </summary>
        int m_CrabSid = -1;

        /// <summary>
        /// Applied to every transform in the explosion effect, including its root.
        /// </summary>
        Vector3 rangeSize = new Vector3(1.5f, 1.5f, 1.5f);

        Camera m_CanvasCamera;

        [SerializeField]
        string[] m_Army = new string[3];

        [SerializeField]
        int[] m_ArmyID = new int[3];

        [SerializeField]
        int[] m_DragonID;

        /// <summary>
        /// Largest number of fish IDs requested from the range query.
        /// </summary>
        int numOfchosenFishes = 60;

        Camera m_MainCamera;

        [SerializeField]
        Vector3 CameraShakeStrengh = new Vector3(15f, 15f, 0);

        float ClipSpacingTime = 0.45f;

        LuckyCatCtrl m_LuckyCatCtrl;

        /// <summary>
        /// Number of the last growth stage; when m_NowState equals it, state 2 moves to the
        /// explosion instead of growing again.
        /// </summary>
        [SerializeField]
        int m_FinalState;
        [SerializeField]
        int m_NowState;

        [System.Serializable]
        public class SummonEffect
        {
            public Transform m_SummonEffectRoot;
            public GameObject m_SummonEffect;
        }
        public SummonEffect[] m_SummonEffect;

        /// <summary>
        /// Target positions for the summon effects, matched to m_SummonEffect by index, so at most
        /// four effects can be placed.
        /// </summary>
        public Vector3[] SummonPos = new Vector3[4] { new Vector3(-350, 200), new Vector3(325, -150), new Vector3(350, 200), new Vector3(-325, -150) };

        float m_fMagicMoveTime = 0.5f;

        /// <summary>
        /// Records an army for a state without touching any pending wait, unlike SetArmy.
        /// </summary>
        public void SetFirstArmy(string army, int army_id, int State)
        {
            m_Army[State] = army;
            m_ArmyID[State] = army_id;
            m_GetArmyFlag[State] = true;
        }

        /// <summary>
        /// Stores the army, and if WaitForArmy is still pending it cancels the timeout and
        /// re-enters state 1 at once. When no wait is running, the flag is simply picked up by the
        /// next state-1 pass.
        /// </summary>
        public void SetArmy(string army, int army_id, int State)
        {
            m_Army[State] = army;
            m_ArmyID[State] = army_id;
            m_GetArmyFlag[State] = true;
            if (m_WaitForArmy != null)
            {
                StopCoroutine(m_WaitForArmy);
                m_WaitForArmy = null;
                ShowingState(1);
            }
        }

        /// <summary>
        /// Replaces the dragon IDs and spawns them at once; GenerateDragon zeroes each ID after
        /// use.
        /// </summary>
        public void SetDragon(int[] Dragon_id)
        {
            m_DragonID = Dragon_id;
            GenerateDragon();
        }


        /// <summary>
        /// Starts the skill. It captures the cat, its controller and its sid, plays the opening
        /// burst with a camera shake, and arms m_ExploedTime one second ahead. It registers with
        /// the lucky-cat system, sizes the range sprite and hides it until state 2, then enters
        /// state 1.
        /// </summary>
        public void UseSkill(Fish2D Crab, SkillLuckyCatObject LuckyCatSystem, int FinalState, int PlayerId)
        {
            Debug.LogError("SkillLuckyCat UseSkill Crab " + Crab);

            m_LuckyCatSystem = LuckyCatSystem;
            m_FinalState = FinalState;

            m_NowState = 1;
            bool IsSelf = (SeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat());
            m_LuckyCat = Crab;
            m_CrabSid = m_LuckyCat.sid;
            m_LuckyCat.Transparent(false);
            m_LuckyCatCtrl = m_LuckyCat.GetLuckyCatCtrl();
            m_LuckyCatCtrl.SetPlayerID(PlayerId);
            m_LuckyCatCtrl.SetParticleActive(false);
            if (m_CanvasCamera == null)
            {
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }

            SourceManager.Instance.SpawnEffect("burst_coin_small", m_LuckyCat.gameObject.transform.position, transform.rotation, (effect) =>
            {
                SourceManager.Instance.EffectDespawn(effect, 2, false);

                Vector3 shakeStrength = new Vector3(15, 15f, 0);
                if (m_MainCamera == null)
                    m_MainCamera = Camera.main;
                m_MainCamera.DOShakePosition(0.4f, shakeStrength, 22, 90, false).SetEase(Ease.OutQuint).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

            });


            AudioManager.Instance.PlayOneShot("04_Bell_Enlarge", 1f);
            AudioManager.Instance.StopSound("01_FortuneCat_Move");
            AudioManager.Instance.StopSound("02_FortuneCat_Shrink");
            AudioManager.Instance.StopSound("03_Bell_Move");

            m_LuckyCat.LuckyCatMove();
            m_ExploedTime = Time.time + m_StayTime;
            base.UseSkill();

            m_LuckyCatSystem.OnLuckyCatUsed(this);

            // The range sprite is scaled to the same BombCrabRange that LuckyCatExplode uses for
            // its query.
            FitRangeSprite(EntityLibrary.TableManager.GetParameterData().BombCrabRange);
            m_RangeRoot.SetActive(false);
            AudioManager.Instance.StopSound("18_bomba_main");

            ShowingState(1);

        }

        protected override void Update()
        {
            base.Update();

            // All three conditions are needed. The time is set in UseSkill, but m_ExplodReady
            // turns true only after range data arrives, so in practice the explosion waits for the
            // data.
            if (m_ExploedTime > 0.0f && m_ExploedTime < Time.time && m_ExplodReady)
            {
                // Resetting to -1 first makes ShowExplode run only once per use.
                m_ExploedTime = -1.0f;
                ShowExplode();
            }
        }

        /// <summary>
        /// Spawns the stored army for a zero-based state. It then clears the entry, so a second
        /// call for the same state logs and returns.
        /// </summary>
        public void GenerateArmy(int state)
        {
            if (m_Army[state] == string.Empty)
            {
                Debug.LogError("[LUCKYCAT]No ArmyType to Generate!");
                return;
            }
            FishMaintainer.Instance.FishArmyActive(m_Army[state], 0f, 0f, 0f, 0f, m_ArmyID[state]);
            m_Army[state] = string.Empty;
        }

        public void GenerateDragon()
        {
            if (m_DragonID == null || m_DragonID.Length <= 0)
            {
                Debug.LogError("[LUCKYCAT]No Dragon to Generate!");
                return;
            }
            for (int i = 0; i < m_DragonID.Length; i++)
            {
                // The fifth argument is i*180+135, which gives 135 for the first dragon and 315
                // for the second.
                FishMaintainer.Instance.FishActive(Fish2D.enumFishType.enumType_FireDragon, 0, 0, i * 180 + 135, null, 0, m_DragonID[i], -1);
                m_DragonID[i] = 0;
            }
        }

        //開始
        public void OnReceiveRangeData(List<Fish2D> FishList, List<int> OddsList, int TotalOdds, double WinScore, int PlayerID, int Bet = -1)
        {
            m_DieFishes = FishList;
            m_OddsList = OddsList;
            m_TotalWin = WinScore;
            m_TotalOdds = TotalOdds;
            m_Bet = Bet;

            m_LuckyCatCtrl.SetFinalAward(m_TotalWin, m_TotalOdds);
            m_LuckyCatCtrl.SetPlayerID(PlayerID);


            if (m_FinalState == 3 || m_FinalState == 2)
            {
                DOVirtual.DelayedCall(0.4f, () => {
                    ShowLuckyCatMoney(m_FinalState);
                });
                DOVirtual.DelayedCall(0.1f, () => {
                    m_LuckyCat.SetAnimationState(EFishAnimaitonState.UP, 1f, false);
                    DOVirtual.DelayedCall(0.6f, () => {
                        AudioManager.Instance.PlayOneShot("11_FortuneCat_Bounce", 1f);
                    });
                });

                DOVirtual.DelayedCall(0.585f, () => {
                    m_ExplodReady = true;
                });
            }
            else
            {
                m_LuckyCat.SetAnimationState(EFishAnimaitonState.UP, 1f, false);
                DOVirtual.DelayedCall(0.6f, () => {
                    AudioManager.Instance.PlayOneShot("11_FortuneCat_Bounce", 1f);
                });

                DOVirtual.DelayedCall(0.485f, () => {
                    m_ExplodReady = true;
                });
            }

        }

        /// <summary>
        /// Ends the skill. If no range data ever arrived, it also stops the looping sounds and
        /// kills the cat itself, but only when the cat's sid still matches m_CrabSid.
        /// </summary>
        public override void UnuseSkill()
        {
            m_ExploedTime = -1f;
            m_LuckyCatSystem.OnLuckyCatFinished(this);

            if (m_DieFishes != null)
            {
                // The list is the caller's own object, so clearing it also empties the caller's
                // copy.
                m_DieFishes.Clear();
            }

            if (!m_ExplodReady)
            {
                Debug.LogError(GetType().Name + " None Receive Range Data FishID:" + m_LuckyCat.sid);
                CloseAudio();
                if (m_LuckyCat != null)
                {
                    if (m_LuckyCat.sid == m_CrabSid)
                    {
                        m_LuckyCat.KillImmediately();
                    }
                    m_LuckyCat = null;
                }
            }

            base.UnuseSkill();
        }


        /// <summary>
        /// The state machine for the cat. State 1 waits, summons and spawns the army for the
        /// current stage, and moves to state 2 after 4 s. State 2 claps and pulses the range for 3
        /// s. From there it goes to state 3, which grows the cat, or to state 4, which explodes.
        /// </summary>
        private void ShowingState(int state = 0)
        {

            float LuckyCatNextScale;
            switch (state)
            {

                case 1:
                    //展示等待狀態　
                    AudioManager.Instance.PlaySound("06_FortuneCat_Wave", true, 1);
                    if (m_FirstState)
                    {
                        m_LuckyCat.SetAnimationState(EFishAnimaitonState.SWIM, 1f, true);
                        m_FirstState = false;
                    }

                    DOVirtual.DelayedCall(1.4f, () =>
                    {
                        // m_NowState is 1-based, so the army flag and slot are read at m_NowState
                        // - 1.
                        if (m_GetArmyFlag[m_NowState - 1])
                        {
                            GenerateArmy(m_NowState - 1);
                        }

                    });
                    DOVirtual.DelayedCall(0.5f, () => {
                        SetSummon();
                    });

                    StartCoroutine(ChangeState(2, 4f));
                    break;

                case 2:
                    AudioManager.Instance.StopSound("06_FortuneCat_Wave");
                    m_LuckyCat.SetAnimationState(EFishAnimaitonState.CLAP, 1f, true);

                    m_ExplosionRoot.transform.position = m_LuckyCat.transform.position;
                    m_RangeRoot.SetActive(true);

                    AudioManager.Instance.PlaySound("18_bomba_main", true, 0.2f);
                    m_RangeRoot.transform.localScale = new Vector3(0.9f, 0.9f);
                    // The pulse loops forever and is tagged with m_RangeRoot as its id, so
                    // OnExplosionStart can stop it with DOTween.Kill(m_RangeRoot).
                    m_RangeRoot.transform.DOScale(Vector3.one, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(m_RangeRoot);
                    // Tweens the animation speed from 1 to 2 through ClipSpeedUp over the base
                    // class's sign-show time.
                    DOTween.To(() => 1f, ClipSpeedUp, 2f, m_SIGN_SHOW_TIME).SetEase(Ease.InCubic);
                    // When m_NowState is already above m_FinalState, neither branch runs and no
                    // further state is scheduled.
                    if (m_NowState == m_FinalState)
                    {
                        StartCoroutine(ChangeState(4, 3));
                    }
                    else if (m_NowState < m_FinalState)
                    {
                        StartCoroutine(ChangeState(3, 3));
                    }
                    break;

                case 3:
                    m_RangeRoot.SetActive(false);
                    AudioManager.Instance.StopSound("18_bomba_main");
                    m_LuckyCatCtrl.SetLightParticleScale(m_NowState);
                    // The target scale grows by 0.9 per state: state 1 gives 1.9 and state 2 gives
                    // 2.8.
                    LuckyCatNextScale = 1 + (m_NowState * 0.9f);

                    if (m_NowState == 1)
                    {
                        AudioManager.Instance.PlayOneShot("04_Bell_Enlarge", 1f);
                    }
                    else if (m_NowState == 2)
                    {
                        AudioManager.Instance.PlayOneShot("04_Bell_Enlarge", 1f);
                    }

                    m_LuckyCat.SetAnimationState(EFishAnimaitonState.UP, 1f, false);
                    DOVirtual.DelayedCall(0.6f, () => {
                        AudioManager.Instance.PlayOneShot("11_FortuneCat_Bounce", 1f);
                    });
                    DOVirtual.DelayedCall(0, () =>
                    {
                        m_LuckyCat.transform.DOScale(LuckyCatNextScale, 0.5f).SetEase(Ease.OutBack)
                        .OnComplete(
                            () =>
                            {
                                // The state advances only after the grow tween finishes. The new
                                // skin then matches the new state, and 0.6 s later the next army
                                // wait begins.
                                m_NowState++;
                                m_LuckyCatCtrl.SetSkin(m_NowState);

                                StartCoroutine(ChangeState(1, 0.6f));

                                if (m_MainCamera == null)
                                    m_MainCamera = Camera.main;
                                m_MainCamera.DOShakePosition(0.4f, CameraShakeStrengh, 22, 90, false).SetEase(Ease.OutQuint).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

                            });
                    });
                    break;

                case 4:
                    LuckyCatExplode();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Hides each summon effect, starts it at the cat, moves it to its SummonPos slot in 0.5 s
        /// and shows it on arrival.
        /// </summary>
        void SetSummon()
        {
            AudioManager.Instance.PlaySound("skill_Summon",false,1);
            int id = 0;
            foreach (SummonEffect SE in m_SummonEffect)
            {
                SE.m_SummonEffect.SetActive(false);
                SE.m_SummonEffectRoot.position = m_LuckyCat.transform.position;
                SE.m_SummonEffectRoot.DOMove(new Vector3(SummonPos[id].x, SummonPos[id].y, 0), m_fMagicMoveTime).OnComplete(() => { SE.m_SummonEffect.SetActive(true); });
                id++;
            }
        }
        /// <summary>
        /// Shows the money effect with its animator State set to the given state number, centred
        /// under the ShowAwardUI object, and despawns it after 4 s.
        /// </summary>
        void ShowLuckyCatMoney(int state)
        {
            SourceManager.Instance.SpawnEffect("LuckyCat_Money", m_LuckyCat.gameObject.transform.position, transform.rotation, (MoneyShow) =>
            {
                Animator _Animator = null;
                _Animator = MoneyShow.GetComponent<Animator>();
                _Animator.SetInteger("State", state);
                MoneyShow.transform.SetParent(GameObject.Find("ShowAwardUI").transform);
                MoneyShow.transform.localPosition = new Vector3(0, 0);
                MoneyShow.transform.localScale = new Vector3(1f, 1f, 1f);
                AudioManager.Instance.PlayOneShot("10_Coins_In", 1f);
                DOVirtual.DelayedCall(1f, () => {
                    AudioManager.Instance.PlayOneShot("9_Fortunecat_mallet_hit", 1f);
                });
                SourceManager.Instance.EffectDespawn(MoneyShow, 4);

                if (m_MainCamera == null)
                    m_MainCamera = Camera.main;
                m_MainCamera.DOShakePosition(0.4f, CameraShakeStrengh, 22, 90, false).SetEase(Ease.OutQuint).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            });
        }

        /// <summary>
        /// Setter for the speed tween in state 2. ClipSpacingTime is divided by the current speed
        /// on every update, so the division compounds across frames.
        /// </summary>
        void ClipSpeedUp(float Speed)
        {
            m_LuckyCat.SetAnimationSpeed(Speed);
            ClipSpacingTime = ClipSpacingTime / Speed;
        }

        /// <summary>
        /// Waits, then either starts the army wait, for state 1, or calls ShowingState directly.
        /// Keeping the army wait in m_WaitForArmy lets SetArmy cancel it.
        /// </summary>
        IEnumerator ChangeState(int state, float time)
        {
            yield return new WaitForSeconds(time);
            if (state == 1)
            {
                m_WaitForArmy = StartCoroutine(WaitForArmy(3));
            }
            else
            {
                ShowingState(state);
            }
        }

        /// <summary>
        /// Puts the cat back into its swim animation, asks the system for this stage's army, and
        /// after the timeout re-enters state 1 even if no army arrived.
        /// </summary>
        IEnumerator WaitForArmy(float time)
        {
            if (m_LuckyCat.GetNowSpineAnimeName() != EFishAnimaitonState.SWIM.ToString())
            {
                m_LuckyCat.SetAnimationState(EFishAnimaitonState.SWIM, 1f, true);
            }
            m_LuckyCatSystem.SendGetLuckyCatArmy(m_NowState);
            yield return new WaitForSeconds(time);
            Debug.LogError("WaitForArmy time out ");
            m_WaitForArmy = null;
            ShowingState(1);
        }

        /// <summary>
        /// Only the seat that owns the skill sends the range query, 0.8 s after state 4 with the
        /// default one-second stay time. The query is centred on the world origin, not on the cat.
        /// </summary>
        void LuckyCatExplode()
        {
            bool IsSelf = (SeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat());

            if (IsSelf)
            {
                float FishListDelay = m_StayTime - 0.2f;
                DOVirtual.DelayedCall(FishListDelay, () =>
                {
                    List<int> iList = FishMaintainer.Instance.GetRangeAttackableID(Vector3.zero, EntityLibrary.TableManager.GetParameterData().BombCrabRange, numOfchosenFishes,true);
                    m_LuckyCatSystem.SendBombRangeFishes(iList);
                });
            }
        }

        /// <summary>
        /// Plays the explosion at the origin under FishPool, tells the controller who killed the
        /// cat, and pays out the fish at once. It starts the money counter after 4 s and ends the
        /// skill after 5 s.
        /// </summary>
        void ShowExplode()
        {
            m_RangeRoot.SetActive(false);
            AudioManager.Instance.StopSound("18_bomba_main");

            SourceManager.Instance.SpawnEffect("LuckyCat_Exp", (_BombCrabExp) =>
            {
                if (_BombCrabExp != null)
                {
                    foreach (Transform CrabExp in _BombCrabExp.GetComponentsInChildren<Transform>())
                    {
                        CrabExp.localScale = rangeSize;
                    }

                    //　クラブ爆発の座標を　０に設定
                    _BombCrabExp.transform.SetParent(GameObject.Find("FishPool").transform);
                    _BombCrabExp.transform.position = Vector3.zero;
                    // The effect is destroyed rather than returned to SourceManager.
                    Destroy(_BombCrabExp, 3);

                    if (m_MainCamera == null)
                        m_MainCamera = Camera.main;
                    m_MainCamera.DOShakePosition(0.4f, CameraShakeStrengh, 22, 90, false).SetEase(Ease.OutQuint).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                }
                else
                {
                    Debug.LogError("[MultiBombCrab] BombCrabExp is NULL!!!!!!!!!");
                }
            });

            m_LuckyCatCtrl.SetKillerSeat(SeatID, m_CrabSid);

            DOVirtual.DelayedCall(4, () =>
            {
                m_LuckyCatCtrl.InitMoneyText(0, m_NowState);
                m_LuckyCatCtrl.StartCounting();
            });

            OnExplosionStart();
            DOVirtual.DelayedCall(5, () => {
                OnExplosionEnd();
            });
        }

        //爆炸start
        public void OnExplosionStart()
        {
            AudioManager.Instance.PlayOneShot("04_Bell_Enlarge", 1f);
            AudioManager.Instance.StopSound("18_bomba_main");
            AudioManager.Instance.PlayOneShot("19_bomba_main", 2f);

            DOTween.Kill(m_RangeRoot);
            m_RangeSprite.gameObject.SetActive(false);

            bool zero = false, two = false, triple = false;
            // クリスタルの処理時間
            float fWaitTime = FishMaintainer.Instance.GetAdditionalStayTime();
            // Sorts the dying fish into the dragon, boss and double flags; null entries are
            // skipped.
            for (int i = 0, iLen = m_DieFishes.Count; i < iLen; i++)
            {
                Fish2D TargetFish = m_DieFishes[i];
                if (TargetFish != null)
                {
                    // ドラゴン
                    if (FishRules.IsDragonFish(TargetFish.kind))
                    {
                        two = true;
                    }
                    // ボス
                    else if (FishRules.IsBossFish(TargetFish.kind))
                    {
                        zero = true;
                    }
                    // 分身系
                    else if (FishRules.IsDoubleFish(TargetFish.kind))
                    {
                        triple = true;
                    }
                }
            }


            for (int i = 0, iLen = m_DieFishes.Count; i < iLen; ++i)
            {
                Fish2D TargetFish = m_DieFishes[i];
                // A null entry means the fish is not present locally, so its win is paid as a drop
                // of 50 coins toward the seat's side instead.
                if (TargetFish == null)
                {
                    
                    // Example: seat 0 or 2 gives x = -1200, any other seat gives 1200; y is 320
                    // when the main player's seat is above 1 and -320 otherwise.
                    Vector3 pos = new Vector3((SeatID == 0 || SeatID == 2) ? -1200 : 1200, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0);
                    DropItemManager.Instance.DropCoins(50, m_Bet * m_OddsList[i], (int)SkillType, SeatID, pos, -1, -1, 0, 1.5f,m_CrabSid);

                }
                else
                {
                    m_SkillSystem.CreateDieFishBurneffect(TargetFish);

                    //使用技能得分新效果
                    float fWaitOffset = 0.1f;

                    bool PlayCoinAudio = false;
                    float SpeedRate = 0;
                    fWaitOffset = 0.1f;


                    // The win is this fish's odds times the bet; for example, odds 30 and bet 2.0
                    // give 60.
                    DieFishData _Data = GetDieFishData(TargetFish, m_OddsList[i] * m_Bet, m_OddsList[i], (int)SkillType, fWaitOffset, 0, m_CrabSid);

                    if (_Data.Wins < 0)
                    {
                        Debug.LogError("_Data.Wins < 0 ! , : " + _Data.Wins + ", " + _Data.Odds + ", " + m_Bet);
                    }

                    m_SkillSystem.SendShowFishAward(SeatID, _Data, false, CreditType.luckyCat, SpeedRate, PlayCoinAudio);
                    // The kill uses the same 0.1 s offset as the award data, so the award and the
                    // kill start together.
                    TargetFish.Kill(SeatID, true, fWaitOffset, 1.0f, (int)SkillType);
                }
            }
        }

        //結束
        public void OnExplosionEnd()
        {
            UnuseSkill();
        }

        //配合爆炸範圍調整爆炸圖片大小
        void FitRangeSprite(float Range)
        {
            // A missing sprite or a range under 1 leaves the scale unchanged.
            if (m_RangeSprite == null || Range < 1.0f)
            {
                return;
            }

            float SpriteSize = Range * 2.0f;
            // The scale is reset first, so bounds measure the sprite's width at scale 1.
            m_RangeSprite.transform.localScale = Vector3.one;
            float _Rate = SpriteSize / m_RangeSprite.bounds.size.x;
            m_RangeSprite.transform.localScale = new Vector3(_Rate, _Rate, 1);
        }

        //判断是target
        public bool IsTarget(int FishID)
        {
            if (m_LuckyCat == null)
            {
                return false;
            }

            return (m_LuckyCat.sid == FishID);
        }

        /// <summary>
        /// Stops the looping sounds of states 1 and 2 for the path where no explosion happened.
        /// </summary>
        void CloseAudio()
        {
            AudioManager.Instance.StopSound("18_bomba_main");
            AudioManager.Instance.StopSound("06_FortuneCat_Wave");
            AudioManager.Instance.StopSound("PlaySound");
        }
    }
}
