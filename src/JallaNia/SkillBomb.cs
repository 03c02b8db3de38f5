/*
 * Drives one bomb-crab skill for one seat, from the trigger to the explosion. UseSkill starts a
 * timed sequence: the declaration board, effects and sounds, an army spawned after 1.4 s, and the
 * range marker after 1.5 s. For the local player only, it also sends a request at 3.3 s listing
 * the fish inside the blast radius. The server's answer arrives through OnReceiveRangeData, and
 * Update fires the explosion only once the 3.5 s stay has passed and that answer is in.
 * OnExplosionStart pays out and kills the listed fish, and one second later OnExplosionEnd ends
 * the skill through UnuseSkill.
 */
using ValriZo;
using DG.Tweening;
using EntityLibrary;
using JallaNia;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillBomb : SkillModel
    {

        /// <summary>
        /// The crab this skill is attached to; it is set to null once the crab is killed, after
        /// which IsTarget returns false.
        /// </summary>
        private Fish2D m_BombCarb;

        [SerializeField]
        GameObject m_ExplosionRoot;

        [SerializeField]
        GameObject m_RangeRoot;

        [SerializeField]
        SpriteRenderer m_RangeSprite;

        /// <summary>
        /// Parallel to m_OddsList: entry i of each list belongs to the same fish, and an entry here
        /// is null when that fish was not found on this client.
        /// </summary>
        private List<Fish2D> m_DieFishes;
        private List<int> m_OddsList;
        private double m_TotalWin = 0;
        private SkillBombObject m_BombSystem;
        /// <summary>
        /// Set by OnReceiveRangeData; Update will not explode before it is true, however long the
        /// stay time has passed.
        /// </summary>
        private bool m_ExplodReady = false;
        private Camera m_CanvasCamera;
        private int m_ArmyID;
        private Camera m_MainCamera;
        /// <summary>
        /// Scale written to every transform of the spawned explosion effect in ShowExplode.
        /// </summary>
        private Vector3 rangeSize = new Vector3(1.5f, 1.5f, 1.5f);
        private string m_Army = String.Empty;

        /// <summary>
        /// Seconds from UseSkill until the explosion may fire; the local range request goes out 0.2
        /// s earlier.
        /// </summary>
        private float m_StayTime = 3.5f;

        private int m_TotalOdds = 1;
        /// <summary>
        /// A negative value means no bet was supplied, and OnReceiveRangeData then derives one.
        /// </summary>
        private double m_Bet = -1;

        /// <summary>
        /// Absolute Time.time at which the explosion is due, or -1 when none is pending; resetting
        /// it to -1 keeps Update from firing twice.
        /// </summary>
        private float m_ExploedTime = -1;

        /// <summary>
        /// Sid captured in UseSkill; it is compared with m_BombCarb.sid before killing the crab and
        /// is passed along with coin drops and award data.
        /// </summary>
        private int m_CrabSid = -1;

        /// <summary>
        /// Upper bound passed to GetRangeAttackableID when listing the fish inside the blast
        /// radius.
        /// </summary>
        public int numOfchosenFishes = 60; //產生爆炸範圍內的魚數

        /// <summary>
        /// Must be called before UseSkill for an army to spawn; GenerateArmy uses the value once
        /// and then clears it.
        /// </summary>
        public void SetArmy(string army, int army_id)
        {
            m_Army = army;
            m_ArmyID = army_id;
        }

        public void UseSkill(Fish2D Crab, SkillBombObject BombSystem)
        {
            m_BombSystem = BombSystem;

            // The local player alone gets the coin burst, the camera shake, the range marker and
            // the range request to the server.
            bool _IsOtherPlayer = SeatID != GameClient.Instance.getGameSystem().getMainPlayerSeat();

            m_BombCarb = Crab;
            m_CrabSid = m_BombCarb.sid; //移動前拿魚的sid

            ShowDeclaredBoard(5, "SpecialDeclare_Bomb", "17_bomba_title", 0.0f, -1, 0, 0.0f, 0, () =>
            {
                //設定id
                m_DeclaredBoard.id = m_CrabSid;

                // The local player's board refresh waits 1.25 s, while for other seats it happens
                // at once.
                if (!_IsOtherPlayer)//如果是自己
                {
                    DOVirtual.DelayedCall(1.25f, () =>
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10);
                        m_DeclaredBoard.isIntial = true;
                    });
                }
                else
                {
                    ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10);
                    m_DeclaredBoard.isIntial = true;
                }
            });

            // Looked up once by tag and reused by ShowExplode to map the explosion into overlay
            // coordinates.
            if (m_CanvasCamera == null)
            {
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }

            if (!_IsOtherPlayer)
            {
                // 只有自己的時候才釋放CD
                if (GameLogic_Lobby.Instance != null
                    && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)
                    FishMaintainer.Instance.TransparentAssignationFish(Fish2D.enumFishType.enumType_BombCrab, true, Crab.sid);


                // The coin burst at the crab is despawned after 2 s, and a 0.4 s shake of the main
                // camera runs that resets the camera's XY position when it completes.
                SourceManager.Instance.SpawnEffect("burst_coin_small", m_BombCarb.gameObject.transform.position, transform.rotation, burst =>
                {
                    SourceManager.Instance.EffectDespawn(burst, 2f, false);

                    Vector3 _Strength = new Vector3(15.0f, 15f);
                    if (m_MainCamera == null)
                    {
                        m_MainCamera = Camera.main;
                    }
                    (m_MainCamera).DOShakePosition(0.4f, _Strength, 22, 90.0f, false).SetEase(Ease.InOutQuart).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                });

                AudioManager.Instance.PlaySound("18_bomba_main", false);
            }
            else
            {
                AudioManager.Instance.PlaySound("18_bomba_main_other", false, 0.8f);
            }

            m_BombCarb.ReadyToBlowUp();

            // For example, a Time.time of 100 makes the explosion due at 103.5, provided the range
            // data has arrived by then.
            m_ExploedTime = Time.time + m_StayTime;
            UseSkill();
            // Registering here lets SkillBombObject.OnInfoReceive find this bomb by its seat and
            // crab sid.
            m_BombSystem.OnBombUsed(this);
            // 使用後Transform的Scale被改變了，這裡改成會轉換的Scale
            FitRangeSprite(TableManager.GetParameterData().BombCrabRange);
            // The range marker stays hidden until the 1.5 s delay below shows it, and it is shown
            // only for the local player.
            m_RangeRoot.SetActive(false);

            // The army spawns at the crab's position at that moment, not at its position when the
            // skill started.
            DOVirtual.DelayedCall(1.4f, () =>
            {
                GenerateArmy();
            });

            // 爆炸範圍延遲
            DOVirtual.DelayedCall(1.5f, () =>
            {
                m_ExplosionRoot.transform.position = m_BombCarb.transform.position;

                if (!_IsOtherPlayer)
                {
                    m_RangeRoot.SetActive(true);
                    m_RangeRoot.transform.localScale = new Vector3(0.9f, 0.9f);
                    // Pulses between scale 0.9 and 1 with no end; the tween id is the root object,
                    // so OnExplosionStart can stop it with DOTween.Kill.
                    m_RangeRoot.transform.DOScale(Vector3.one, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetId(m_RangeRoot);
                }
            });

            if (!_IsOtherPlayer)
            {
                // 3.5 − 0.2 gives 3.3 s, so the fish list reaches the server just before the
                // earliest possible explosion time.
                float _AttackTime = m_StayTime - 0.2F;
                Debug.Log("TableManager.GetParameterData().BombCrabRange " + TableManager.GetParameterData().BombCrabRange, Debug.PrintLevel.all);
                DOVirtual.DelayedCall(_AttackTime, () =>
                {
                    //要送出去炸彈爆炸半徑內的魚給後端
                    List<int> _Fish2DList = FishMaintainer.Instance.GetRangeAttackableID(m_BombCarb.transform.position, TableManager.GetParameterData().BombCrabRange, numOfchosenFishes, true);//此方法回傳目前魚缸裡，爆炸範圍內的魚
                    // The reply returns through SkillBombObject.OnInfoReceive into
                    // OnReceiveRangeData.
                    m_BombSystem.SendBombRangeFishes(_Fish2DList);
                });
            }

        }

        protected override void Update()
        {
            base.Update();

            // 長爆時間到爆
            if (m_ExploedTime > 0 && m_ExploedTime < Time.time && m_ExplodReady)
            {
                // Cleared before exploding so the explosion fires once even though Update keeps
                // running.
                m_ExploedTime = -1;
                ShowExplode();
            }
        }

        /// <summary>
        /// Spawns the army given to SetArmy at the crab's current position and then clears it, so a
        /// second call only logs a warning.
        /// </summary>
        public void GenerateArmy()
        {
            if (m_Army == String.Empty)
            {
                Debug.LogWarning("[MultiBomb]No ArmyType to Generate!");
                return;
            }
            FishMaintainer.Instance.FishArmyActive(m_Army, m_BombCarb.transform.position.x, m_BombCarb.transform.position.y, 0.0f, 0.0f, m_ArmyID, null);
            m_Army = String.Empty;
        }

        /// <summary>
        /// 收到Server說死哪幾隻魚了
        /// </summary>
        /// <param name="FishList"></param>
        public void OnReceiveRangeData(List<Fish2D> FishList, List<int> OddsList, int TotalOdds, double WinScore, int Bet = -1)
        {
            m_DieFishes = FishList;
            m_OddsList = OddsList;
            m_TotalWin = WinScore;
            m_TotalOdds = TotalOdds;
            // When Bet keeps its default of -1, the bet is recovered as the total win over the
            // total odds; for example, a win of 600 at total odds 30 gives a bet of 20.
            m_Bet = Bet;

            // 避免GameClient計算後反回來時沒有Bet到的問題
            if (m_Bet < 0)
                m_Bet = m_TotalWin / m_TotalOdds;

            // If the data arrives after the stay time, the explosion fires on the next Update
            // after arrival.
            if (!m_ExplodReady)
            {
                m_ExplodReady = true;
            }

            SetTotalCoin(m_TotalWin);
        }

        /// <summary>
        /// Cancels any pending explosion, removes this bomb from the active list and empties the
        /// death list before the base cleanup runs.
        /// </summary>
        public override void UnuseSkill()
        {
            m_ExploedTime = -1;
            m_BombSystem.OnBombFinished(this);

            if (m_DieFishes != null)
            {
                m_DieFishes.Clear();
            }

            if (m_BombCarb != null)
            {
                // A crab object that now carries a different sid from the one captured in UseSkill
                // is left alive.
                if (m_BombCarb.sid == m_CrabSid)
                {
                    m_BombCarb.KillImmediately();
                }
                m_BombCarb = null;
            }

            //釋放技能,現在只有自己用時才會取消限制
            if (m_IsPlayerSelf)
                FishMaintainer.Instance.TransparentAssignationFish(Fish2D.enumFishType.enumType_BombCrab, false, -1);

            base.UnuseSkill();
        }

        void ShowExplode()
        {
            SourceManager.Instance.SpawnEffect("BombCrab_Exp", (_BombCrabExp) =>
            {
                if (_BombCrabExp != null)
                {
                    // GetComponentsInChildren includes the root object itself, so the root gets
                    // the same scale as its children.
                    Transform[] _BombCrabExps = _BombCrabExp.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < _BombCrabExps.Length; i++)
                    {
                        _BombCrabExps[i].localScale = new Vector3(rangeSize.x, rangeSize.y, rangeSize.z);
                    }
                    _BombCrabExp.transform.SetParent(GameObject.Find("CanvasText").transform);
                    // Converts this skill object's world position into overlay coordinates through
                    // the canvas camera.
                    _BombCrabExp.transform.position = UnityExtensionMethods.WorldToOverlayPosition(gameObject.transform.position, m_CanvasCamera);

                    Destroy(_BombCrabExp, 3f);
                }
                else
                    Debug.LogError("[MultiBombCrab] BombCrabExp is NULL!!!!!!!!!");
            });
            OnExplosionStart();
            // The skill ends 1 s after the explosion starts.
            DOVirtual.DelayedCall(1f, () =>
            {
                OnExplosionEnd();
            });
        }

        public void OnExplosionStart()
        {
            if (m_IsPlayerSelf)
            {
                AudioManager.Instance.StopSound("18_bomba_main");
                AudioManager.Instance.PlayOneShot("19_bomba_main", 2);

            }
            else
            {
                AudioManager.Instance.StopSound("18_bomba_main_other");
                AudioManager.Instance.PlayOneShot("19_bomba_main", 1.6f);
            }
            // Kill爆炸範圍
            DOTween.Kill(m_RangeRoot);
            m_RangeSprite.gameObject.SetActive(false);

            if (m_BombCarb != null)
            {
                if (m_BombCarb.sid == m_CrabSid)
                {
                    m_BombCarb.KillImmediately();
                }
                m_BombCarb = null;
            }

            #region 管線開關
            // Each fish sets at most one flag, because the checks run in the order dragon, boss,
            // double.
            bool _IsExistBossFish = false;
            bool _IskindFish = false;
            bool _IsDoubleFish = false;

            float _TimeAdditional = FishMaintainer.Instance.GetAdditionalStayTime();

            for (int i = 0; i < m_DieFishes.Count; i++)
            {
                Fish2D _TempFish = m_DieFishes[i];
                if (_TempFish != null)
                {
                    if (FishRules.IsDragonFish(_TempFish.kind))
                    {
                        _IskindFish = true;
                    }
                    else if (FishRules.IsBossFish(_TempFish.kind))
                    {
                        _IsExistBossFish = true;
                    }
                    else if (FishRules.IsDoubleFish(_TempFish.kind))
                    {
                        _IsDoubleFish = true;
                    }
                }
            }
            #endregion

            for (int i = 0; i < m_DieFishes.Count; i++)
            {
                Fish2D _DieFish = m_DieFishes[i];
                Vector3 Position;
                if (_DieFish == null)
                {
                    // For a fish missing on this client, coins worth bet × odds for that entry
                    // drop from a corner chosen by seat. x is -1200 for seats 0 and 2 and 1200
                    // otherwise; y is 320 when the main player's seat is above 1 and -320
                    // otherwise.
                    Position = new Vector3(SeatID == 0 || SeatID == 2 ? -1200.0F : 1200.0F, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0.0f);
                    DropItemManager.Instance.DropCoins(50, m_Bet * m_OddsList[i], (int)SkillType, SeatID, Position, -1, -1, 0, 1.5f, m_CrabSid);
                    continue;
                }

                AddFishIDToDeclared(_DieFish.sid);
                m_SkillSystem.CreateDieFishBurneffect(_DieFish);

                /* 要Dead的這個方法也會判斷  IsDragonFish, 所以注意Add 或Remove Dragon,Boss... */
                float _Ret = 0.0f;
                float _FlyScoreDelayTime = 0.0f;
                bool _IsPullBackFish = false;
                _Ret = FishMaintainer.Instance.GetFeatureFishStayTime((int)m_DieFishes[i].kind, false, FishRules.IsWinningsFish(m_DieFishes[i].kind), m_OddsList[i], out _FlyScoreDelayTime, _IskindFish, _IsExistBossFish, _IsDoubleFish);

                // Double and winnings fish are pulled back only when a dragon or boss died in the
                // same blast, and otherwise take the queued stay time; a boss fish is pulled back
                // only alongside a dragon.
                if (FishRules.IsDoubleFish(m_DieFishes[i].kind) || FishRules.IsWinningsFish(m_DieFishes[i].kind))
                {
                    _IsPullBackFish = true;
                    if (!_IskindFish && !_IsExistBossFish)
                    {
                        _IsPullBackFish = false;
                        _Ret = GetQueueStayTime(_Ret);
                    }
                }
                else if (FishRules.IsBossFish(m_DieFishes[i].kind))
                {
                    if (_IskindFish)
                        _IsPullBackFish = true;
                }

                // The award is odds × bet; for example, odds 15 at a bet of 20 gives 300.
                DieFishData _Data = GetDieFishData(_DieFish, m_OddsList[i] * m_Bet, m_OddsList[i], (int)SkillType, _Ret, 0f, m_CrabSid);
                if (_Data.Wins < 0)
                {
                    Debug.LogError("_Data.Wins < 0 ! , : " + _Data.Wins + ", " + _Data.Odds + ", " + m_Bet);
                }
                m_SkillSystem.SendShowFishAward(SeatID, _Data, false, ValriZo.CreditType.None, _FlyScoreDelayTime, _IsPullBackFish);
                _DieFish.Kill(SeatID, true, _Ret, _TimeAdditional, (int)SkillType);
            }

            // The board shows the server's total, not a sum of the per-fish awards above.
            SetDeclaredFinalMoney(m_TotalWin, m_TotalOdds);
        }

        /// <summary>
        /// SkillModel的完成回呼
        /// </summary>
        public void OnExplosionEnd()
        {
            UnuseSkill();
        }



        /// <summary>
        /// 修正RangeSprite的Scale，使他Fit技能範圍
        /// 可以確保有Attack Range可看
        /// </summary>
        /// <param name="Range"></param>
        void FitRangeSprite(float Range)
        {
            // Ranges below 1 are ignored, and the sprite keeps its current scale.
            if (m_RangeSprite == null || Range < 1.0F)
                return;

            float _RangeDiameter = Range * 2;
            // Resetting to unit scale first makes bounds measure the unscaled width; for example,
            // a range of 3 gives a diameter of 6, and a sprite width of 2 then gives a scale of 3.
            m_RangeSprite.transform.localScale = Vector3.one;
            float _ScaleRatio = _RangeDiameter / m_RangeSprite.bounds.size.x;
            m_RangeSprite.transform.localScale = new Vector3(_ScaleRatio, _ScaleRatio, 1.0F);
        }

        public bool IsTarget(int FishID)
        {
            if (m_BombCarb == null)
                return false;

            // Matches on the sid of the crab still attached, so once the crab has been cleared no
            // sid matches.
            return m_BombCarb.sid == FishID;
        }

        private bool DieFishHasPullBackFish()
        {
            // Returns true as soon as any listed fish is a double or winnings kind.
            for (int i = 0; i < m_DieFishes.Count; i++)
            {
                if (FishRules.IsDoubleFish(m_DieFishes[i].kind) || FishRules.IsWinningsFish(m_DieFishes[i].kind))
                    return true;
            }

            return false;
        }
    }
}
