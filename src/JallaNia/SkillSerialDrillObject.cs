/*
 * Drives the client side of the serial drill skill. It registers handlers for the drill's server
 * messages and creates one SkillSerialDrill for a seat when a setup message arrives. Later hit,
 * army and bomb messages go to the drill tracked for that seat in m_Skills. Hits add coins and
 * odds to the drill as they arrive; the bomb message reads those sums back into m_Odds and m_Coin
 * and adds them to the bomb's own totals for the final score. The Send methods post requests under
 * the same message names the handlers listen on, and the skill-destroy event removes a drill from
 * tracking.
 */
using ValriZo;
using ALLAVEX;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia 
{
    #region Main Drill Object
    public class SkillSerialDrillObject 
    {
        private GameSystem m_GameSystem;
        private SkillSystem m_SkillSystem;
        /// <summary>
        /// Drills currently tracked by seat; a lookup here decides whether a message belongs to a
        /// running drill, and entries leave only through RemoveDrill.
        /// </summary>
        public DynamicList<SkillSerialDrill> m_Skills;
        /// <summary>
        /// Hit totals copied from the drill when its bomb resolves; OnInfoReceive zeroes both on
        /// every setup message, even a null one.
        /// </summary>
        private int m_Odds = 0;
        private double m_Coin = 0.0;

        /// <summary>
        /// Registers the handlers at once, so the SkillSystem passed in must already accept
        /// registrations.
        /// </summary>
        public SkillSerialDrillObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();
            m_Skills = new DynamicList<SkillSerialDrill>();
            SetRegister();
        }

        #region Register
        /// <summary>
        /// The outgoing requests in SendHit, SendExplosion and SendExplosionArmy use the same names
        /// as the hit, bomb and bomb_army handlers registered here.
        /// </summary>
        private void SetRegister()
        {
            //Setup
            m_SkillSystem.Register("sk_serial_drill", OnInfoReceive);
            //Mainly use
            m_SkillSystem.Register("sk_serial_drill_hit", OnHitReceive);
            m_SkillSystem.Register("sk_serial_drill_bomb", OnExplosionReceive);
            //Bomb Army
            m_SkillSystem.Register("sk_serial_drill_bomb_army", OnSendExplosionArmy);
            //Event - Release
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }
        #endregion

        #region Listen Data
        public void OnInfoReceive(JSON JsonData)
        {
            m_Odds = 0;
            m_Coin = 0.0;
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill Drill][Boardcast : OnInfoReceive] Data is NULL.");
                return;
            }
            int _KillerSeat = JsonData.ToInt("seat");
            int _Time = JsonData.ToInt("time");
            int _CrabID = JsonData.ToInt("crab");
            int _DrillAmount = JsonData.ToInt("drill_amount");
            string _ARMY = JsonData.ToString("army");
            int _ARMYID = JsonData.ToInt("army_id");

            JSON[] _FishGroup = JsonData.ToArray<JSON>("fish_data");
            // A setup for a seat that already has a tracked drill is ignored after its fish data
            // is parsed.
            SkillSerialDrill _IsSelfSkill = m_Skills.Find(s => s.SeatID == _KillerSeat);
            List<CreateFishData> _CreateFishes = new List<CreateFishData>();
            for (int i = 0; i < _FishGroup.Length; i++)
            {
                _CreateFishes.Add(new CreateFishData(_FishGroup[i]));
            }
            if (_IsSelfSkill != null)
            {
                return;
            }
            ///Deal with Skill
            Fish2D _Crab = FishMaintainer.Instance.GetFishBySID(_CrabID);
            // If the crab is not on screen, no skill is created.
            if (_Crab == null)
            {
                return;
            }
            // In the callback the army must be set before UseSkill runs, and the drill is tracked
            // only once the callback has run.
            m_SkillSystem.AddSkill(ESkillType.SerialDrill, _KillerSeat, 0.0f, 1, (SkillModel Skill) => 
            {
                SkillSerialDrill _Skill = Skill as SkillSerialDrill;
                _Skill.SetArmy(_ARMY, _ARMYID);

                _Skill.UseSkill(_Time, _CrabID, _Crab, _DrillAmount, _FishGroup, this);
                m_Skills.Add(_Skill);
            });
        }

        #endregion

        #region Hit Data
        public void SendHit(int FishID, string BulletID)
        {
            JSON _JsonData = new JSON();
            _JsonData["fish"] = FishID;
            // BulletID must be a decimal integer string, since int.Parse throws on anything else.
            _JsonData["drill_id"] = int.Parse(BulletID);
            m_SkillSystem.Send("sk_serial_drill_hit", _JsonData);
        }

        private void OnHitReceive(JSON JsonData)
        {
            ///Get Drill - Hit
            int _Seat = JsonData.ToInt("seat");
            JSON _ScoreDict = JsonData.ToJSON("fish_dead_dict");
            double _wCredits = JsonData.ToDouble("credits");

            Player _Player = m_GameSystem.getPlayer(_Seat);
            //Get Self
            SkillSerialDrill _IsSelfSkill = m_Skills.Find(s => s.SeatID == _Seat);
            // With no tracked drill for the seat, each fish's coin goes straight to the player's
            // money and UI, and the drill skill for that seat is then stopped.
            if (_IsSelfSkill == null)
            {

                foreach (var _fish in _ScoreDict.fields)
                {
                    JSON _SingleJSON = (JSON)(_fish.Value);
                    double _Coin = _SingleJSON.ToDouble("coin");                
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(_Seat, _Coin);   
                    m_GameSystem.getPlayer(_Seat).coin += _Coin;
                }

                m_SkillSystem.StopSkill(ESkillType.SerialDrill, _Seat);
                return;
            }

            foreach (var _fish in _ScoreDict.fields)
            {
                // Keys of fish_dead_dict are fish IDs as text.
                int _FishID = Convert.ToInt32(_fish.Key);
                //Fish Check
                Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(_FishID);
                JSON _SingleJSON = (JSON)(_fish.Value);
                int _Odds = _SingleJSON.ToInt("odds");
                double _Coin = _SingleJSON.ToDouble("coin");

                if (_IsSelfSkill != null)
                {
                    // These running sums are what OnExplosionReceive reads back through GetCoin
                    // and GetOdds.
                    _IsSelfSkill.AddCoins(_Coin);
                    _IsSelfSkill.AddOdds(_Odds);
                }

                if (_Fish == null)
                {
                    // A fish no longer on screen pays out from a corner. x is -1200 for seats 0
                    // and 2 and 1200 otherwise, and y is 320 when the main player sits in seat 2
                    // or above. For seat 1 seen from main seat 0, the drop starts at (1200, -320,
                    // 0).
                    Vector3 _DropPos = new Vector3(_Seat == 0 || _Seat == 2 ? -1200 : 1200, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0);
                    DropItemManager.Instance.DropCoins(_Odds, _Coin, (int)_IsSelfSkill.SkillType, _Seat, _DropPos, -1, -1, 0);
                    continue;
                }
                _IsSelfSkill.SetDrillScore(_Fish, _Coin, _Odds, 0.0f);
            }
        }
        #endregion

        #region Army Explosion
        public void SendExplosionArmy()
        {
            JSON _JsonData = new JSON();
            m_SkillSystem.Send("sk_serial_drill_bomb_army", _JsonData);
        }

        private void OnSendExplosionArmy(JSON JsonData)
        {
            string _ARMY = JsonData.ToString("army");
            int _ARMYID = JsonData.ToInt("army_id");
            int _KillerSeat = JsonData.ToInt("seat");
            SkillSerialDrill _IsSelfSkill = m_Skills.Find(s => s.SeatID == _KillerSeat);
            // Ignored if no drill is tracked for this seat.
            if (_IsSelfSkill == null)
                return;
            _IsSelfSkill.SetExplosiotnArmy(_ARMY, _ARMYID);
        }
        #endregion

        #region Last Data
        public void SendExplosion(int[] FishIDs)
        {
            JSON _JsonData = new JSON();
            _JsonData["fish"] = FishIDs;
            m_SkillSystem.Send("sk_serial_drill_bomb", _JsonData);
        }

        private void OnExplosionReceive(JSON JsonData)
        {
            // An empty message is ignored.
            if (JsonData.fields.Count == 0)
                return;
        	
            int _Seat = JsonData.ToInt("seat");
            int[] _Fishs = JsonData.ToArray<int>("fish");
            int[] _Oddses = JsonData.ToArray<int>("odds");
            double _Coins = JsonData.ToDouble("total_win");
            int _Odds = JsonData.ToInt("total_odds");
            int _wBet = JsonData.ToInt("bet");
            double _wCreadit = JsonData.ToDouble("credits");
            Player _Player = m_GameSystem.getPlayer(_Seat);

            if(_Player != null)
            {
                // Credits are applied before the drill lookup so they stay current even when no
                // drill is found; the signal panel is updated again below with the win total.
                _Player.credit = _wCreadit;
                if (_Seat == m_GameSystem.getMainPlayerSeat())
                {
                    if (PopWindow_Global.Instance != null)
                        PopWindow_Global.Instance.UISignalPanel.SetServerCoin(_wCreadit);
                }
            }

            SkillSerialDrill _IsSelfSkill = m_Skills.Find(s => s.SeatID == _Seat);
            if (_IsSelfSkill == null)
            {
                // Falls back to the skill system when the drill is no longer in m_Skills.
                _IsSelfSkill = m_SkillSystem.FindSkill(ESkillType.SerialDrill, _Seat) as SkillSerialDrill;
            }
            if (_IsSelfSkill == null)
            {
                // Without any drill, only the bomb's total_win is credited, without the hit sums.
                Debug.LogWarning("[Skill][sk_serial_drill_bomb] SkillSerialDrill" + _Seat + " is NULL!");
                PlayerUIManager.Instance.UpdateUIPlayerMoney(_Seat, _Coins);
                m_GameSystem.getPlayer(_Seat).coin += _Coins;
                return;
            }
            _IsSelfSkill.ShowExplode();
            // These are the hit sums collected in OnHitReceive; with total_win 500 and 200 from
            // hits, the main player is credited 700.
            m_Odds = _IsSelfSkill.GetOdds();
            m_Coin = _IsSelfSkill.GetCoin();

            if (_Player != null)
            {
                _Player.credit = _wCreadit;
                if (_Seat == m_GameSystem.getMainPlayerSeat())
                {
                    if (PopWindow_Global.Instance != null)
                        PopWindow_Global.Instance.UISignalPanel.SetServerCoin(_wCreadit, _Coins + m_Coin);
                }
            }
            if (_Seat == m_GameSystem.getMainPlayerSeat())
                m_GameSystem.AddMoneyToList(_Coins + m_Coin, false, CreditType.None, _wCreadit, ItemType.Coin);
            //Add Fish Scores
            for (int i = 0; i < _Oddses.Length; i++)
            {
                // fish and odds are parallel arrays, and the loop runs by the length of odds.
                int _FishID = _Fishs[i];
                int _Odd = _Oddses[i];
                //Fish Check
                Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(_FishID);
                if (_Fish == null)
                {
                    Vector3 _DropPos = new Vector3(_Seat == 0 || _Seat == 2 ? -1200 : 1200, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0);
                    // A fish that is off screen drops coins worth bet times its odds at the seat's
                    // corner; for example, bet 10 and odds 30 give 300.
                    DropItemManager.Instance.DropCoins(50, _wBet * _Odd, (int)_IsSelfSkill.SkillType, _Seat, _DropPos, -1, -1, 0, 1.5f, _IsSelfSkill.GetCrabID());
                    continue;
                }
                _IsSelfSkill.SetDrillScore(_Fish, _Odd * _wBet, _Odd);
            }
            //Drop Cois if necessary
            if (_Fishs.Length > 0)
                _IsSelfSkill.SetExplosionGetDeadFishes();
            // The final score adds the hit sums to the bomb totals for both coins and odds, and
            // the bomb's own total_win is passed separately as the last argument.
            _IsSelfSkill.SetDrillScoreWithExplosion(_wCreadit, _Coins + m_Coin, _Odds + m_Odds, _Coins);
        }
        #endregion

        #region Release Skill Crab
        private void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            RemoveDrill(Skill);
        }

        /// <summary>
        /// Reacts only to serial drill skills; removing the entry frees the seat, so
        /// CheckSeatUseDrill turns false and a new setup for it is accepted.
        /// </summary>
        public void RemoveDrill(SkillModel Skill)
        {
            if (Skill.SkillType != ESkillType.SerialDrill)
            {
                return;
            }

            SkillSerialDrill _Target = Skill as SkillSerialDrill;
            if (_Target != null)
            {
                m_Skills.Remove(_Target);
            }
        }
        #endregion

        #region GetPlayerDrill State 
        /// <summary>
        /// True when m_Skills holds a drill for the seat.
        /// </summary>
        public bool CheckSeatUseDrill(int SeatID)
        {
            //Get Self
            int _TargetData = m_Skills.FindIndex(s => s.SeatID == SeatID);
            if (_TargetData > -1)
                return true;
            return false;
        }
        #endregion
    }
    #endregion
}
