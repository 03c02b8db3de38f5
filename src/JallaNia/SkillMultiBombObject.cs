/*
 * Handles the server messages for a multi-bomb skill and sends its requests back through the same
 * SkillSystem. A start message looks up the bomb fish and adds a timed skill whose setup callback
 * arms the bomb and starts it with this object. OnBombUsed and OnBombFinished add and remove bombs
 * in m_Skills. The range and end handlers search that list by seat and target fish id. A range
 * message either chains another blast or ends the bomb. When no bomb matches, the win is applied
 * straight to the seat's UI money and coins.
 */
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnitySteer2D.Behaviors;
using ALLAVEX;

namespace JallaNia
{
    public class SkillMultiBombObject
    {
        private GameSystem m_GameSystem;
        private SkillSystem m_SkillSystem;

        /// <summary>
        /// Bombs currently in play, searched by seat and target fish id. A bomb that was never
        /// added through OnBombUsed receives no range or end data, so its win goes through the
        /// fallback path instead.
        /// </summary>
        public DynamicList<SkillMultiBomb> m_Skills;

        public SkillMultiBombObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();
            m_Skills = new DynamicList<SkillMultiBomb>();

            // Registration uses m_SkillSystem, so it has to run after that field is assigned
            // above.
            SetRegister();
        }

        /// <summary>
        /// 登錄消息響應
        /// </summary>
        private void SetRegister()
        {
            // Each message name is bound to one handler here; range and end replies arrive under
            // the same names that SendBombRangeFishes and SendEnd send.
            m_SkillSystem.Register("sk_multi_bomb", OnSkillMultiBomb);
            m_SkillSystem.Register("sk_multi_bomb_range", OnInfoReceive);
            m_SkillSystem.Register("sk_multi_bomb_end", OnEndReceive);
        }

        public void OnBombUsed(SkillMultiBomb Bomb)
        {
            m_Skills.Add(Bomb);
        }

        public void OnBombFinished(SkillMultiBomb Bomb)
        {
            m_Skills.Remove(Bomb);
        }

        /// <summary>
        /// 監聽螃蟹技能爆炸
        /// </summary>
        /// <param name="JsonData"></param>
        public void OnSkillMultiBomb(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnBombCrabReceive] Data is NULL.");
                return;
            }

            // "crab" carries the server id of the fish that acts as the bomb, resolved just below.
            int KillerSeat = JsonData.ToInt("seat");
            int BombCarbID = JsonData.ToInt("crab");
            string BulletArmy = JsonData.ToString("army");
            int BulletArmyID = JsonData.ToInt("army_id");
            Fish2D BombCarb = FishMaintainer.Instance.GetFishBySID(BombCarbID);

            // Without the bomb fish no skill is added, so nothing ends up in m_Skills for this
            // seat.
            if (BombCarb == null)
            {
                Debug.LogWarning(this.GetType().Name + "OnSkillMultiBomb Fish ID:" + BombCarbID + " not exist!");
                return;
            }

            float ExistTime = 20.0f;
            // The setup callback captures the army values and the crab fish, and casts the created
            // SkillModel to SkillMultiBomb before arming it with this object as owner.
            m_SkillSystem.AddSkill(ESkillType.MultiBomb, KillerSeat, ExistTime, 1, delegate (SkillModel Skill)
            {
                SkillMultiBomb Bomb = Skill as SkillMultiBomb;
                Bomb.SetArmy(BulletArmy, BulletArmyID);
                Bomb.UseSkill(BombCarb, this);
            });
        }

        /// <summary>
        /// 技能範圍內魚數據
        /// </summary>
        /// <param name="JsonData"></param>
        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnBombCrabReceive] Data is NULL.");
                return;
            }

            int FishID = JsonData.ToInt("id");
            int KillerSeat = JsonData.ToInt("seat");
            int[] TotalFishs = JsonData.ToArray<int>("fish");
            int[] FishOdds = JsonData.ToArray<int>("odds");
            double TotalWin = JsonData.ToDouble("total_win");
            int TotalOdds = JsonData.ToInt("total_odds");
            int BetBase = JsonData.ToInt("bet");
            double PlayerCredits = JsonData.ToDouble("credits");

            // 玩家信用值
            Player player = m_GameSystem.getPlayer(KillerSeat);
            if (player != null)
            {
                // The server's credit value replaces the local one rather than being added to it.
                player.credit = PlayerCredits;
            }

            // True means another blast follows, so the bomb moves and bombs again. False means
            // this is the last blast, so the bomb is hidden and the win is paid out.
            bool NeedCheck = JsonData.ToBoolean("check_next_bomb");

            string BulletArmy = JsonData.ToString("army");
            int BulletArmyID = JsonData.ToInt("army_id");

            // 處理數據
            List<Fish2D> TotalFishList = null;
            List<int> TotalOddsList = null;
            // Starting at index 0 converts every id; the two lists come back parallel, one odds
            // value per fish slot.
            ProccessData(ref TotalFishs, ref FishOdds, out TotalFishList, out TotalOddsList, 0);

            // Only the local player's seat queues the win and refreshes the server coin display,
            // and only on the last blast.
            if (KillerSeat == m_GameSystem.getMainPlayerSeat() && !NeedCheck)
            {
                m_GameSystem.AddMoneyToList(TotalWin, false, CreditType.None, 0, ItemType.Coin);
                if (PopWindow_Global.Instance != null)
                {
                    PopWindow_Global.Instance.UISignalPanel.SetServerCoin(PlayerCredits, 0);
                }
            }

            // 工具
            SkillMultiBomb MultiBomb = m_Skills.Find(delegate (SkillMultiBomb Bomb)
            {
                return Bomb.SeatID == KillerSeat && Bomb.IsTarget(FishID);
            });

            // 沒找到螃蟹
            if (MultiBomb == null)
            {
                Fish2D Fish = FishMaintainer.Instance.GetFishBySID(FishID);

                // Without a matching bomb, intermediate blasts change nothing and only the final
                // one pays out. This path updates the seat's UI money and coins directly instead
                // of queueing the win.
                if (!NeedCheck)
                {
                    // 加分
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(KillerSeat, TotalWin, false);
                    // As with the credit update above, a seat with no player is skipped.
                    if (player != null)
                    {
                        player.coin += TotalWin;
                    }
                }

                return;
            }

            // isEnd is set before the range data is handed over, so the bomb already knows whether
            // this is its last blast.
            MultiBomb.isEnd = !NeedCheck;
            MultiBomb.OnReceiveRangeData(TotalFishList, TotalOddsList, TotalOdds, TotalWin, BetBase, BulletArmy, BulletArmyID);
            // The explosion is shown before the fish are killed. After that the bomb either
            // repositions and fires again or hides.
            MultiBomb.ShowExplode();
            MultiBomb.KillFish();
            if (NeedCheck)
            {
                MultiBomb.ChangePosition();
                MultiBomb.DoBomb();
            }
            else
            {
                MultiBomb.HideCrab();
            }
        }

        /// <summary>
        /// 發送結束計算
        /// </summary>
        public void SendEnd()
        {
            JSON JsonObj = new JSON();
            // The end request carries an empty JSON body, and the reply is handled by
            // OnEndReceive.
            m_SkillSystem.Send("sk_multi_bomb_end", JsonObj);
        }

        /// <summary>
        /// 計算該局螃蟹獲得
        /// </summary>
        /// <param name="JsonData"></param>
        public void OnEndReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnBombCrabReceive] Data is NULL.");
                return;
            }

            int FishID = JsonData.ToInt("id");
            int KillerSeat = JsonData.ToInt("seat");
            int TotalWin = JsonData.ToInt("total_win");
            int TotalOdds = JsonData.ToInt("total_odds");

            int BetBase = JsonData.ToInt("bet");
            double PlayerCredits = JsonData.ToDouble("credits");

            // 玩家信用值
            Player player = m_GameSystem.getPlayer(KillerSeat);

            // 工具
            SkillMultiBomb MultiBomb = m_Skills.Find(delegate (SkillMultiBomb Bomb)
            {
                return Bomb.SeatID == KillerSeat && Bomb.IsTarget(FishID);
            });

            // On the end message a matched bomb settles through Finish with the totals; otherwise
            // the win goes straight to the seat's UI money and coins.
            if (MultiBomb)
            {
                // For a found bomb the win is queued only for the local player's seat, and Finish
                // receives the totals to settle the skill.
                if (KillerSeat == m_GameSystem.getMainPlayerSeat())
                {
                    m_GameSystem.AddMoneyToList(TotalWin, false, CreditType.None, 0, ItemType.Coin);
                }
                MultiBomb.Finish(TotalWin, TotalOdds);
            }
            else
            {
                // 加分
                PlayerUIManager.Instance.UpdateUIPlayerMoney(KillerSeat, TotalWin, false);
                if (player != null)
                {
                    player.coin += TotalWin;
                }
            }
        }

        /// <summary>
        /// 發送爆炸範圍內的魚
        /// </summary>
        /// <param name="FishIDList"></param>
        public void SendBombRangeFishes(List<int> FishIDList)
        {
            JSON JsonObj = new JSON();
            // The fish ids go under the "fish" key, the same key OnInfoReceive reads from the
            // reply.
            JsonObj["fish"] = FishIDList;
            m_SkillSystem.Send("sk_multi_bomb_range", JsonObj);
        }

        /// <summary>
        /// Builds parallel fish and odds lists from StartIndex on. Ids with no live fish still add
        /// a null entry so the positions stay aligned. For example, ids [5, 9] with odds [10, 20]
        /// where fish 9 is gone give [fish5, null] and [10, 20]. Odds must be at least as long as
        /// FishID, or indexing it throws.
        /// </summary>
        private void ProccessData(ref int[] FishID, ref int[] Odds, out List<Fish2D> FishList, out List<int> OddsList, int StartIndex)
        {
            FishList = new List<Fish2D>();
            OddsList = new List<int>();
            for (int i = StartIndex; i < FishID.Length; i++)
            {
                int id = FishID[i];
                Fish2D Fish = FishMaintainer.Instance.GetFishBySID(id);
                if (Fish != null)
                {
                    // Frozen and paralysis states are cleared on every fish that is found, before
                    // the bomb handles the fish.
                    Fish.RemoveFrozenState();
                    Fish.RemoveParalysisState();
                }
                FishList.Add(Fish);
                OddsList.Add(Odds[i]);
            }
        }
    }
}
