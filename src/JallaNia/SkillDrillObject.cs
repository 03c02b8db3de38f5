/*
 * Routes server messages for drill skills to per-seat SkillDrill instances and sends the client's
 * drill requests. The constructor registers handlers for the start, shoot, hit and bomb messages
 * and for skill destruction. m_Skills holds the active drills, looked up by seat; a drill is added
 * once AddSkill's callback runs and removed when the skill is destroyed. Hit results add coins and
 * odds to the drill and kill fish. Explosion results are combined with those running sums to
 * settle the drill. When a seat has no drill, the handlers credit the player's money directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using UnitySteer2D.Behaviors;
using ALLAVEX;

namespace JallaNia
{
    //鑽頭相關的處理
    public class SkillDrillObject
    {
        #region Field

        private GameSystem       m_GameSystem;
        private SkillSystem      m_SkillSystem;
        /// <summary>
        /// Every lookup finds the first drill for a seat; OnInfoReceive refuses to start a second
        /// one for the same seat.
        /// </summary>
        public DynamicList<SkillDrill> m_Skills;
        /// <summary>
        /// Scratch copies of a drill's running hit totals; they are reset on each start message and
        /// filled in OnExplosionReceive.
        /// </summary>
        private int              m_Odds;
        private double           m_Coin;

        #endregion

        #region Function

        public SkillDrillObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem  = m_Client.getGameSystem();
            m_Skills      = new DynamicList<SkillDrill>();
            SetRegister();
        }

        private void SetRegister()
        {
            m_SkillSystem.Register("sk_drill",       OnInfoReceive);
            m_SkillSystem.Register("sk_drill_shoot", OnShootReceive);
            m_SkillSystem.Register("sk_drill_hit",   OnHitReceive);
            m_SkillSystem.Register("sk_drill_bomb",  OnExplosionReceive);
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }
        
        //收到使用鑽頭
        public void OnInfoReceive(JSON JsonData)
        {
            // Cleared before the null check, so even an empty message resets the scratch totals.
            m_Odds = 0;
            m_Coin = 0;

            //空資料處理
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill Drill][Boardcast : OnInfoReceive] Data is NULL.");
                return;
            }            

            int  _KillerSeat      = JsonData.ToInt("seat");

            // Refuses to start a drill for a seat that already has one.
            SkillDrill _TempDrill = m_Skills.Find(s => s.SeatID == _KillerSeat);
            if(_TempDrill!=null)
            {
                Debug.LogError("[Skill Drill][Boardcast : OnInfoReceive] Drill is exist!");
                return;
            }            

            int  _Time            = JsonData.ToInt("time");
            int  _CrabID          = JsonData.ToInt("crab");

            // In the callback, the crab's position is read before the crab is killed. If the crab
            // is not found, the drill starts at Vector3.zero. The drill joins m_Skills only when
            // this callback runs.
            m_SkillSystem.AddSkill(ESkillType.Drill, _KillerSeat, 0, 1, (Skill) =>
            {
                Vector3 _CrabPos = Vector3.zero;
                Fish2D _CrabFish = FishMaintainer.Instance.GetFishBySID(_CrabID);
                if (_CrabFish != null)
                {
                    _CrabPos = _CrabFish.transform.position;
                    _CrabFish.Kill(_KillerSeat, true, 0, 0, 0);
                }
                else
                {
                    Debug.LogError("[Skill Drill] Crab " + _CrabID + "  is null");
                }

                SkillDrill _Drill = Skill as SkillDrill;
                _Drill.SetObject(this);
                _Drill.UseSkill(_CrabPos, _Time, _CrabID);
                m_Skills.Add(_Drill);

            });
        }

        public void SendHit(int FishID)
        {
            JSON _Data = new JSON();
            _Data["fish"] = FishID;
            m_SkillSystem.Send("sk_drill_hit", _Data);
        }

        //收到任何人打鎮頭的回應，分數加入帳戶
        private void OnHitReceive(JSON JsonData)
        {
            // The player's credit is updated from the message before the drill lookup, so it
            // applies even when no drill is found.
            int _Seat = JsonData.ToInt("seat");
            JSON _DictArg = JsonData.ToJSON("fish_dead_dict");
            double _Credit = JsonData.ToDouble("credits");

			ValriZo.Player killerplayer = m_GameSystem.getPlayer(_Seat);
			if (killerplayer != null)
			{
                killerplayer.credit = _Credit;
				if (_Seat == m_GameSystem.getMainPlayerSeat() && PopWindow_Global.Instance != null)
				{
					PopWindow_Global.Instance.UISignalPanel.SetServerCoin(_Credit, 0);
				}
			}

            SkillDrill _Skill = m_Skills.Find(s => s.SeatID == _Seat);

            // Without a drill, each fish's coin is added to the seat's UI money and player coin,
            // and then the seat's drill skill is stopped.
            if (_Skill == null)
            {
                Debug.LogError("[Skill][sk_drill_hit] SkillDrill" + _Seat + " is NULL!");
                //發金幣
                foreach (KeyValuePair<string, object> Pair in _DictArg.fields)
                {
                    JSON _DictData = (JSON)Pair.Value;
                    double _FishCoin = _DictData.ToDouble("coin");
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(_Seat, _FishCoin, false);
                    m_GameSystem.getPlayer(_Seat).coin += _FishCoin;
                }
                m_SkillSystem.StopSkill(ESkillType.Drill, _Seat);                               
                return;
            }

            //魚清單
            foreach (KeyValuePair<string, object> Pair in _DictArg.fields)
            {
                // Keys of fish_dead_dict are fish server ids written as strings; each value holds
                // that fish's odds and coin.
                int FishSID = Convert.ToInt32(Pair.Key);
				Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(FishSID);
                JSON _DictData = (JSON)Pair.Value;
                int _FishOdds = _DictData.ToInt("odds");
                double _FishCoin = _DictData.ToDouble("coin");

                //加入分數
                if (_Skill != null)
                {
                    // Totals are added before the fish is looked up, so fish that are already gone
                    // still count toward the drill's sums.
                    _Skill.AddCoins(_FishCoin);
                    _Skill.AddOdds(_FishOdds);
                }

                //魚死掉了(例如自己攻擊時給鎮頭，其他人魚已經死掉)
                if (_Fish == null)        
                {
                    // Coin drop point: seats 0 and 2 use x -1200, others x 1200; y is 320 when the
                    // main player sits in seat 2 or higher, otherwise -320. For seat 3 seen from
                    // seat 0 this gives (1200, -320).
                    Vector3 DropPos = new Vector3(_Seat == 0 || _Seat == 2 ? -1200 : 1200, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0);
                    DropItemManager.Instance.DropCoins(_FishOdds, _FishCoin, (int)_Skill.SkillType, _Seat, DropPos,-1,-1,0,0,-1);
                    continue;
                }
                _Skill.SetDrillScore(_Fish, _FishCoin, _FishOdds);
            }
		}

        //發射鎮頭
        public void SendShoot(int Seat, float x, float y)
        {
            JSON _Data = new JSON();
            _Data["x"] = x;
            _Data["y"] = y;
            _Data["seat"] = Seat;

            m_SkillSystem.Send("sk_drill_shoot", _Data);
        }
        //有人發射鎮頭
        //自己判斷對應的寶石人在不在
        //存在 --> 發射
        //不存在 --> 移除
        private void OnShootReceive(JSON JsonData)
        {
            int _Seat = JsonData.ToInt("seat");

            // The main player's own shot was already played in PlayerShoot, so its echo is
            // skipped.
            if (_Seat == m_GameSystem.getMainPlayerSeat()) return;

            float _x = JsonData.ToFloat("x");
            float _y = JsonData.ToFloat("y");
            SkillDrill _Skill = m_Skills.Find(s => s.SeatID == _Seat);

            // A shot for a seat with no drill stops that seat's drill skill instead of firing.
            if (_Skill == null)
            {
                Debug.LogError("[Skill][sk_drill_ex] SkillDrill" + _Seat + " is NULL!");
                m_SkillSystem.StopSkill(ESkillType.Drill, _Seat);               
                return;
            }
            _Skill.StopOtherSkill();
            _Skill.SetOtherShoot(new Vector3(_x, _y,0), _Seat);
        }

        //發送爆炸狀況
        public void SendExplosion(int[] FishIDs)
        {
            JSON _Data = new JSON();
            _Data["fish"] = FishIDs;

            m_SkillSystem.Send("sk_drill_bomb", _Data);
        }

        //收到爆炸過後的結算
        private void OnExplosionReceive(JSON JsonData)
        {
            // An empty settlement message is ignored.
            if (JsonData.fields.Count == 0)
                return;

            int _Seat = JsonData.ToInt("seat");
            int[] FishIDs = JsonData.ToArray<int>("fish");
            int[] FishOdds = JsonData.ToArray<int>("odds");
            double Win = JsonData.ToDouble("total_win");
            int TotalOdds = JsonData.ToInt("total_odds");
            int bet = JsonData.ToInt("bet");
            double _Credit = JsonData.ToDouble("credits");

			ValriZo.Player killerplayer = m_GameSystem.getPlayer(_Seat);
			if (killerplayer != null)
			{
                killerplayer.credit = _Credit;
				if (_Seat == m_GameSystem.getMainPlayerSeat() && PopWindow_Global.Instance != null)
				{
					PopWindow_Global.Instance.UISignalPanel.SetServerCoin(_Credit, 0);
				}
			}

			SkillDrill _Skill = m_Skills.Find(s => s.SeatID == _Seat);
            // Falls back to the skill system's own lookup when m_Skills has no drill for the seat.
            if(_Skill==null )
            {
                _Skill  = m_SkillSystem.FindSkill(ESkillType.Drill, _Seat) as SkillDrill;
            }

			if (_Skill == null)
            {
                Debug.LogWarning("[Skill][sk_drill_bomb] SkillDrill" + _Seat + " is NULL!");                
                //不發射直接給錢
                PlayerUIManager.Instance.UpdateUIPlayerMoney(_Seat, Win, false);
                m_GameSystem.getPlayer(_Seat).coin += Win;
                return;
            }
            m_Odds = _Skill.GetOdds();
            m_Coin = _Skill.GetCoin();

            // For the main player, the money list gets the explosion win plus the coins already
            // gathered from hits.
            if (_Seat == m_GameSystem.getMainPlayerSeat())
                m_GameSystem.AddMoneyToList(Win + m_Coin, false, CreditType.None, _Credit, ItemType.Coin);
            // The fish and odds arrays are read in parallel, bounded by the odds array. Each fish
            // wins odds × bet; odds 20 at bet 5 gives 100.
            for (int I = 0; I < FishOdds.Length; I++)
            {
                int _FishID   = FishIDs[I];
                int _FishOdds = FishOdds[I];

                Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(_FishID);

                //魚死掉了(例如自己攻擊時給鎮頭，其他人魚已經死掉)
                if (_Fish == null)
                {
                    Vector3 DropPos = new Vector3(_Seat == 0 || _Seat == 2 ? -1200 : 1200, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0);
                    DropItemManager.Instance.DropCoins(50, bet * _FishOdds, (int)_Skill.SkillType, _Seat, DropPos, -1, -1, 0, 1.5f, _Skill.GetCrabID());
                    continue;
                }
                else
                { 
                    _Skill.SetDrillScore(_Fish, _FishOdds * bet, _FishOdds);
                }                
            }
            // Any listed fish triggers the longer award delay in DoPlaySpecialAward.
            if(FishIDs.Length>0)
            {
                _Skill.SetExplosionGetDeadFishes();
            }
            // Final totals combine the explosion with the hits, for example a win of 500 and hit
            // coins of 120 giving 620.
            _Skill.SetDrillScoreWithExplosion(_Credit, Win + m_Coin, TotalOdds + m_Odds, Win);
        }        

        #endregion

        #region Event
        private void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            RemoveDrill(Skill);
        }


        //移除鎮頭
        public void RemoveDrill(SkillModel Skill)
        {
            // The destroy event fires for every skill type, so anything other than a drill is
            // ignored.
            if (Skill.SkillType != ESkillType.Drill)
                return;
            SkillDrill _Remove = Skill as SkillDrill;
            if (_Remove != null)
            {
                m_Skills.Remove(_Remove);
            }
        }

        //找指定的玩家鎮頭
        public bool CheckSeatUseDrill(int SeatID)
        {
            // True when any drill in the list belongs to the seat.
            int _Index = m_Skills.FindIndex(s => s.SeatID == SeatID);
            return _Index > -1;
        }
        #endregion
    }
}
