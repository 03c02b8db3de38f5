/*
 * Keeps one drill skill per seat in step with server messages. Each Send method writes a JSON
 * request under a message name, and the handler registered under that same name applies the
 * server's reply. Switch replies create, reuse or close a seat's drill. Shoot, hit and explosion
 * replies then feed odds, coins and fish scores into that seat's drill. Drills are tracked in
 * EquipDrillList by seat, and also in m_Skills, which the skill-destroy event prunes.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class Skc_SkillDrillObject
    {
        private ValriZo.GameSystem m_GameSystem;
        private SkillSystem m_SkillSystem;
        /// <summary>
        /// List of drills searched by seat in CheckSeatUseDrill; RemoveDrill takes entries out of
        /// it when the skill system destroys a drill.
        /// </summary>
        public ALLAVEX.DynamicList<Skc_SkillDrill> m_Skills;
        /// <summary>
        /// Maps seat number to that seat's active drill. Entries are added by switch replies and
        /// removed only by ClosePlayerShoot, so at most one drill exists per seat.
        /// </summary>
        public Dictionary<int, Skc_SkillDrill> EquipDrillList;

        /// <summary>
        /// Totals copied from the seat's drill when an explosion settles; every switch reply resets
        /// them to zero.
        /// </summary>
        private int m_Odds = 0;
        private double m_Coin = 0;


        /// <summary>
        /// Handlers are registered inside the constructor, so replies can be handled as soon as the
        /// object exists.
        /// </summary>
        public Skc_SkillDrillObject(SkillSystem SkillSys, ValriZo.GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();
            EquipDrillList = new Dictionary<int, Skc_SkillDrill>();

            SetRegister();
        }

        #region Network Register
        void SetRegister()
        {
            // Each name here matches the name its Send method uses, which pairs every request with
            // its reply handler.
            m_SkillSystem.Register("skc_drill_switch", OnInfoReceive);
            m_SkillSystem.Register("skc_drill_shoot", OnShootReceive);
            m_SkillSystem.Register("skc_drill_hit", OnHitReceive);
            m_SkillSystem.Register("skc_drill_bomb", OnExplosionReceive);

            m_SkillSystem.Event_SkillDestroy += OnDestroySkill; //-- 同步內部刪除鑽頭
        }
        #endregion

        #region Network Action

        /// <summary>
        /// The server answers with a skc_drill_switch message, handled by OnInfoReceive.
        /// </summary>
        public void SendSwitchWeapon(string Skc_Leavel, int Switch, int Use = 0)
        {
            JSON Json = new JSON();
            Json["level"] = Skc_Leavel;
            Json["switch"] = Switch;
            Json["use"] = Use;
            m_SkillSystem.Send("skc_drill_switch", Json);
        }

        /// <summary>
        /// Applies a switch reply: it closes the seat's drill, or opens a drill for the seat or
        /// reuses the one it has.
        /// </summary>
        public void OnInfoReceive(JSON JsonData)
        {
            // The totals are reset before the null check, so even an empty reply clears them.
            m_Odds = 0;
            m_Coin = 0;
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill Drill][Boardcast : OnInfoReceive] Data is NULL.");
                return;
            }
            int Status = JsonData.ToInt("status");
            int seat = JsonData.ToInt("seat");
            int SwitchFlag = JsonData.ToInt("switch");
            string SkillLevel = JsonData.ToString("level");
            int UseQTY = JsonData.ToInt("use");
            double BaseScore = JsonData.ToDouble("base_score");
            float WaitTime = JsonData.ToFloat("wait_time");

            // On a failed status the seat's drill is closed. If the seat had none, the card UI is
            // closed directly instead, and the main player first gets CountDownEnd.
            if (Status != (int)ServerReturnStatus.Succeeded)
            {
                Debug.LogError("[Skc] Error Status : "+ Status);
                if (ClosePlayerShoot(seat) == false)
                {
                    PlayerUICtrl mUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(seat);
                    if (mUICtrl != null)
                    {
                        if(seat == m_GameSystem.getMainPlayerSeat())
                        {
                            mUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CountDownEnd);
                        }
                        // The reply itself is passed to the UI with this flag set, so the close is
                        // handled as an error close.
                        JsonData["bIsErrorclose"] = true;
                        mUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CloseUI, JsonData);
                    }
                }
                return;
            }
            // Only the CloseDrill value closes the drill. Any other switch value opens a drill or
            // reuses one.
            if (SwitchFlag == (int)DrillSwitch.CloseDrill)
            {
                ClosePlayerShoot(seat);
            }
            else
            {
                Skc_SkillDrill mSkillDrill = null;
                if (EquipDrillList.ContainsKey(seat))
                {
                    mSkillDrill = EquipDrillList[seat];
                    // The seat key exists but holds null, so a new skill is created. Its callback
                    // stores it and also reuses the skill card, as the reuse branch below does.
                    if (mSkillDrill == null)
                    {
                        Debug.LogError("skcDrill is null, create new object.");
                        m_SkillSystem.AddSkill(ESkillType.Ts_skc_drill, seat, 0, 1, (SkillModel Skill) =>
                        {
                            mSkillDrill = Skill as Skc_SkillDrill;
                            mSkillDrill.SetObject(this);
                            mSkillDrill.UseSkill(seat, SkillLevel, BaseScore, WaitTime, UseQTY);

                            EquipDrillList[seat] = mSkillDrill;
                            m_SkillSystem.ReuseSkillCard(ESkillType.Ts_skc_drill, seat, SkillLevel, UseQTY);
                        });
                    }
                    else
                    {
                        // An existing drill is refreshed with the new level, score, wait time and
                        // use count instead of being recreated.
                        mSkillDrill.ReuseSkill(seat, SkillLevel, BaseScore, WaitTime, UseQTY);
                        m_SkillSystem.ReuseSkillCard(ESkillType.Ts_skc_drill, seat, SkillLevel, UseQTY);
                    }
                }
                else
                {
                    // The drill is stored only when the AddSkill callback runs. Dictionary.Add
                    // throws if the seat was added before then.
                    m_SkillSystem.AddSkill(ESkillType.Ts_skc_drill, seat, 0, 1, (SkillModel Skill) =>
                    {
                        mSkillDrill = Skill as Skc_SkillDrill;
                        mSkillDrill.SetObject(this);
                        mSkillDrill.UseSkill(seat, SkillLevel, BaseScore, WaitTime, UseQTY);

                        EquipDrillList.Add(seat, mSkillDrill);
                    });
                }
            }
        }

        /// <summary>
        /// The reply arrives as skc_drill_hit and is handled by OnHitReceive.
        /// </summary>
        public void SendHit(int FishID)
        {
            JSON Data = new JSON();
            Data["fish"] = FishID;
            m_SkillSystem.Send("skc_drill_hit", Data);
        }
        /// <summary>
        /// Applies the fish a drill killed. fish_dead_dict is keyed by fish ID as a string, and
        /// each value carries that fish's odds and coin.
        /// </summary>
        void OnHitReceive(JSON JsonData)
        {
            int Status = JsonData.ToInt("status");
            int seat = JsonData.ToInt("seat");
            JSON fish_dead_dict = JsonData.ToJSON("fish_dead_dict");
            double credits = JsonData.ToDouble("credits");

            ValriZo.Player mPlayer = m_GameSystem.getPlayer(seat);
            if (mPlayer != null)
            {
                // The server's credit value overwrites the player's credit before any coins are
                // shown, and the main player's panel shows the same figure.
                mPlayer.credit = credits;
                if (seat == m_GameSystem.getMainPlayerSeat() && PopWindow_Global.Instance != null)
                {
                    PopWindow_Global.Instance.UISignalPanel.SetServerCoin(credits);
                }
            }
            Skc_SkillDrill mSkillDrill = null;
            EquipDrillList.TryGetValue(seat, out mSkillDrill);

            // With no drill for the seat, each fish's coin is added straight to the player and the
            // UI, and then the skill is stopped.
            if (mSkillDrill == null) //Can't find Drill Object
            {
                Debug.LogError("[Skill][sk_drill_hit] SkillDrill" + seat + " is NULL!");
                foreach (KeyValuePair<string, System.Object> fish_data in fish_dead_dict.fields)
                {
                    JSON MyData = (JSON)fish_data.Value;
                    int Score = MyData.ToInt("coin");
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(seat, Score);
                    m_GameSystem.getPlayer(seat).coin += Score;
                }
                m_SkillSystem.StopSkill(ESkillType.Ts_skc_drill, seat);
            }
            else
            {
                foreach (KeyValuePair<string, System.Object> fish_data in fish_dead_dict.fields)
                {
                    // Convert.ToInt32 throws a FormatException if a key is not numeric.
                    int _FishID = Convert.ToInt32(fish_data.Key);
                    Fish2D mFish = FishMaintainer.Instance.GetFishBySID(_FishID);
                    JSON MyData = (JSON)fish_data.Value;
                    int Odds = MyData.ToInt("odds");
                    double Score = MyData.ToDouble("coin");

                    if (mSkillDrill != null)
                    {
                        // These running totals are read back by GetCoin and GetOdds when the
                        // explosion settles.
                        mSkillDrill.AddCoins(Score);
                        mSkillDrill.AddOdds(Odds);
                    }
                    if (mFish == null)
                    {
                        // A fish that is no longer on screen drops its coins at a corner. Seats 0
                        // and 2 use x = -1200 and other seats use 1200. y is 320 when the main
                        // player's seat is above 1, otherwise -320. For example, seat 3 with main
                        // seat 2 gives (1200, 320).
                        Vector3 fDropPos = new Vector3((seat == 0 || seat == 2) ? -1200 : 1200, (m_GameSystem.getMainPlayerSeat() > 1) ? 320 : -320, 0);
                        DropItemManager.Instance.DropCoins(Odds, Score, (int)mSkillDrill.SkillType, seat, fDropPos);
                    }
                    else
                    {
                        mSkillDrill.SetDrillScore(mFish, Score, Odds);

                    }
                }



            }

        }
        /// <summary>
        /// Returns true only if the seat had a drill, which is then closed and removed.
        /// OnInfoReceive uses a false result to close the card UI itself.
        /// </summary>
        public bool ClosePlayerShoot(int _seat)
        {
            if (EquipDrillList.ContainsKey(_seat))
            {
                EquipDrillList[_seat].ClosePlayerShoot(_seat);
                EquipDrillList.Remove(_seat);
                return true;
            }
            else
            {
                Debug.LogError("[SkillCard][Boardcast : OnElectricReceive] Unable to remove Electric card ! ElectricList can not find it.");
                return false;
            }
        }

        /// <summary>
        /// The reply arrives as skc_drill_shoot and is handled by OnShootReceive.
        /// </summary>
        public void SendShoot(string level, int use, float x, float y)
        {
            JSON Json = new JSON();
            Json["x"] = x;
            Json["y"] = y;
            Json["use"] = use;
            Json["level"] = level;
            m_SkillSystem.Send("skc_drill_shoot", Json);
        }
        /// <summary>
        /// Applies a shot. For the main player it only consumes qty skill cards. For other seats it
        /// replays the shot on that seat's drill.
        /// </summary>
        void OnShootReceive(JSON JsonData)
        {
            float status = JsonData.ToFloat("status");
            int qty = JsonData.ToInt("qty");

            String level = JsonData.ToString("level");
            int bet = JsonData.ToInt("bet");
            int use = JsonData.ToInt("use");

            int base_odds = JsonData.ToInt("base_odds");

            // _y holds the message's x and _z holds its y. Together they become the x and y of the
            // shot vector below.
            float _y = JsonData.ToFloat("x");
            float _z = JsonData.ToFloat("y");
            int seat = JsonData.ToInt("seat");

            // A failed shot closes the seat's drill and ignores the rest of the reply.
            if (status != (float)ServerReturnStatus.Succeeded) // Not shoot Corrent
            {
                ClosePlayerShoot(seat);
                Debug.LogError("[Skill Card Electric]Not corrent status: "+ status);
                return;
            }
            if (seat == m_GameSystem.getMainPlayerSeat())
            {
                m_SkillSystem.UseSkillCard(qty);
                return;
            }
            Skc_SkillDrill mSkillDrill = null;
            EquipDrillList.TryGetValue(seat, out mSkillDrill);
            if (mSkillDrill == null)
            {
                Debug.LogError("[Skill][sk_drill_ex] SkillDrill" + seat + " is NULL!");
                // A seat with no drill has its skill stopped, so the shot is not replayed.
                m_SkillSystem.StopSkill(ESkillType.Ts_skc_drill, seat);
                return;
            }
            mSkillDrill.UpdateBaseAward(use);
            mSkillDrill.StopOtherSkill();
            mSkillDrill.SetOtherShoot(new Vector3(_y, _z), seat);

        }

        /// <summary>
        /// The reply arrives as skc_drill_bomb and is handled by OnExplosionReceive.
        /// </summary>
        public void SendExplosion(int[] FishIDs)
        {
            JSON Data = new JSON();
            Data["fish"] = FishIDs;
            m_SkillSystem.Send("skc_drill_bomb", Data);
        }

        /// <summary>
        /// Settles a drill's explosion. It updates credits, scores each fish in the blast and hands
        /// the totals to the drill's final settlement.
        /// </summary>
        void OnExplosionReceive(JSON JsonData)
        {
            // A message with no fields is ignored before anything is read.
            if (JsonData.fields.Count == 0)
            {
                return;
            }
            int Status = JsonData.ToInt("status");
            String SkillLevel = JsonData.ToString("level");
            int seat = JsonData.ToInt("seat");
            int[] FishIDs = JsonData.ToArray<int>("fish");
            int[] Odds = JsonData.ToArray<int>("odds");
            double total_win = JsonData.ToDouble("total_win");
            int fish_odds = JsonData.ToInt("fish_odds");

            int bet = JsonData.ToInt("bet");
            int use = JsonData.ToInt("use");
            // A use of 0 is treated as 1, so per-fish cost is never zeroed by a missing field.
            if (use == 0)
            {
                use = 1;
            }
            double credits = JsonData.ToDouble("credits");
            float vip_rate = JsonData.ToFloat("vip_rate");
            int base_odds = JsonData.ToInt("base_odds");
            double _total_win = JsonData.ToDouble("total_win");

            double all_cost = base_odds * bet * use;
            // For example, total_win 120 and vip_rate 1.2 give server_money 100. This is
            // floating-point division, so a vip_rate of 0 gives infinity or NaN rather than an
            // exception.
            double server_money = _total_win / vip_rate;


            if (Status != (int)ServerReturnStatus.Succeeded)
            {
                ClosePlayerShoot(seat);
                Debug.LogError("[Skill Card Electric]Not corrent status: "+ Status);
                return;
            }

            ValriZo.Player mPlayer = m_GameSystem.getPlayer(seat);
            if (mPlayer != null)
            {
                mPlayer.credit = credits;
                if (seat == m_GameSystem.getMainPlayerSeat() && PopWindow_Global.Instance != null)
                {
                    PopWindow_Global.Instance.UISignalPanel.SetServerCoin(credits);
                }
            }

            Skc_SkillDrill mSkillDrill = null;
            EquipDrillList.TryGetValue(seat, out mSkillDrill);

            // If ClosePlayerShoot has already removed the seat's entry, the drill is looked up
            // through the skill system instead.
            if (mSkillDrill == null)
            {
                mSkillDrill = m_SkillSystem.FindSkill(ESkillType.Ts_skc_drill, seat) as Skc_SkillDrill;
            }


            // With no drill found anywhere, the whole total_win is credited straight to the player
            // and the UI.
            if (mSkillDrill == null) //Can't find Drill Object
            {
                Debug.LogWarning("[Skill][sk_drill_bomb] SkillDrill" + seat + " is NULL!");
                PlayerUIManager.Instance.UpdateUIPlayerMoney(seat, total_win);
                m_GameSystem.getPlayer(seat).coin += total_win;
            }
            else
            {
                // Snapshot of the odds and coins the drill gathered from earlier hits, taken
                // before settlement.
                m_Odds = mSkillDrill.GetOdds();
                m_Coin = mSkillDrill.GetCoin();
                if (seat == m_GameSystem.getMainPlayerSeat())
                {
                    m_GameSystem.AddMoneyToList(total_win, false, ValriZo.CreditType.None, credits, ItemType.Coin);
                }

                // ------ 取得爆炸範圍內的魚 ------ 
                for (int i = 0; i < Odds.Length; i++)
                {
                    int _FishID = FishIDs[i];
                    int fishOdds = Odds[i];
                    Fish2D mFish = FishMaintainer.Instance.GetFishBySID(_FishID);
                    // For example, bet 10 and use 2 give a cost of 20. With fishOdds 5, that fish
                    // scores 100.
                    double bullet_cost = (double)(bet) * use;
                    if (mFish == null)
                    {
                        Vector3 fDropPos = new Vector3((seat == 0 || seat == 2) ? -1200 : 1200, (m_GameSystem.getMainPlayerSeat() > 1) ? 320 : -320, 0);
                        DropItemManager.Instance.DropCoins(50, bullet_cost * fishOdds, (int)mSkillDrill.SkillType, seat, fDropPos);
                    }
                    else
                    {
                        mSkillDrill.SetDrillScore(mFish, fishOdds * bullet_cost, fishOdds);

                    }
                }

                //Skill Event
                if (FishIDs.Length > 0)
                {
                    mSkillDrill.SetExplosionGetDeadFishes();
                }

                mSkillDrill.SetFinallyMoney(-1.0f, _total_win, vip_rate);
                // The odds passed here are base_odds plus fish_odds. For example, 20 and 15 give
                // 35.
                mSkillDrill.SetDrillScoreWithExplosion(credits, server_money, base_odds + fish_odds, total_win);
            }
        }

        #endregion
        /// <summary>
        /// Subscribed to Event_SkillDestroy in SetRegister. The seat argument is not used.
        /// </summary>
        void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            RemoveDrill(Skill);
        }
        public void RemoveDrill(SkillModel Skill)
        {
            // Only skills of the drill-card type are removed here. Any other skill type returns without
            // change.
            if (Skill.SkillType != ESkillType.Ts_skc_drill)
            {
                return;
            }
            // The as cast yields null for any other class, and that case skips removal. Only
            // m_Skills changes; EquipDrillList keeps its entry.
            Skc_SkillDrill mSkillDrill = Skill as Skc_SkillDrill;
            if (mSkillDrill != null)
            {
                m_Skills.Remove(mSkillDrill);
            }
        }

        /// <summary>
        /// Checks m_Skills, not EquipDrillList. FindIndex returns -1 when no drill has this seat,
        /// which gives false.
        /// </summary>
        public bool CheckSeatUseDrill(int SeatID)
        {
            int Idx = m_Skills.FindIndex((Skc_SkillDrill s) =>
            {
                return s.SeatID == SeatID;
            });

            return Idx > -1;
        }
    }

}
