/*
 * Handles the lucky cat skill's network messages: the constructor registers three handlers with
 * the skill system, and two Send methods post requests under two of those same names. An init
 * message stores the fish id and seat in fields and starts a 60-second skill. Later army replies
 * and outgoing requests reuse those stored fields, so they depend on an init having arrived first.
 * Bomb results update the seat's credit and turn the kill lists into fish and odds lists. They
 * then either feed a running skill found in m_Skills or start a new one.
 */
using ValriZo;
using ALLAVEX;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using UnityEngine;

namespace JallaNia
{
    public class SkillLuckyCatObject
    {
        private GameSystem m_GameSystem;
        private SkillSystem m_SkillSystem;

        /// <summary>
        /// Running skills, searched by seat and target fish; within this class the list changes
        /// only through OnLuckyCatUsed and OnLuckyCatFinished.
        /// </summary>
        public DynamicList<SkillLuckyCat> m_Skills;
        /// <summary>
        /// Fish id and seat from the latest init message; both stay 0 until one arrives.
        /// </summary>
        private int m_FishId;
        private int m_KillSeat;

        public SkillLuckyCatObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();
            m_Skills = new DynamicList<SkillLuckyCat>();

            SetRegister();
        }

        private void SetRegister()
        {
            // Handlers are keyed by message name; sk_lucky_cat_bomb and sk_lucky_cat_get_army are
            // also the names the Send methods use.
            m_SkillSystem.Register("sk_lucky_cat_init", OnSkillLuckyCat);
            m_SkillSystem.Register("sk_lucky_cat_bomb", OnInfoReceive);
            m_SkillSystem.Register("sk_lucky_cat_get_army", OnGetLuckyCatArmy);
        }

        public void OnLuckyCatUsed(SkillLuckyCat luckyCat)
        {
            m_Skills.Add(luckyCat);
        }

        public void OnLuckyCatFinished(SkillLuckyCat luckyCat)
        {
            m_Skills.Remove(luckyCat);
        }

        public void OnSkillLuckyCat(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogError("[Skill][Boardcast : OnSkillLuckyCat] Data is NULL.");
                return;
            }

            int KillerSeat = JsonData.ToInt("seat");
            int FishID = JsonData.ToInt("fish_id");
            int _FinalState = JsonData.ToInt("level");
            string _ARMY = JsonData.ToString("army");
            int _ARMYID = JsonData.ToInt("army_id");
            int _Player_id = JsonData.ToInt("player_id");

            // Overwrites the stored fish and seat, so a second init changes the target of later
            // sends and army lookups.
            m_FishId = FishID;
            m_KillSeat = KillerSeat;

            Fish2D _LuckyCat = FishMaintainer.Instance.GetFishBySID(FishID);
            if (_LuckyCat == null)
            {
                Debug.LogError(this.GetType().Name + "OnSkillLuckyCat Fish ID:" + FishID + " not exist!");
                return;
            }

            float m_LimitTime = 60.0f;
            // The skill is set up inside the callback passed to AddSkill, with a 60-second limit;
            // the first army goes in at index 0 before UseSkill runs.
            this.m_SkillSystem.AddSkill(ESkillType.LuckyCat, KillerSeat, m_LimitTime, 1, (Skill) =>
            {
                SkillLuckyCat luckySkill = Skill as SkillLuckyCat;
                luckySkill.SetFirstArmy(_ARMY, _ARMYID, 0);
                luckySkill.UseSkill(_LuckyCat, this, _FinalState, _Player_id);
            });
        }

        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogError("[Skill][Boardcast : OnLuckyCatReceive] Data is NULL.");
                return;
            }

            int _FishID = JsonData.ToInt("id");
            int _KillerSeat = JsonData.ToInt("seat");
            int[] _killList = JsonData.ToArray<int>("fish");
            int[] _OddsArray = JsonData.ToArray<int>("odds");
            double _TotalWin = (double)JsonData.ToDouble("total_win");
            int _TotalOdds = JsonData.ToInt("total_odds");
            int _Bet = JsonData.ToInt("bet");
            double _Credits = (double)JsonData.ToDouble("credits");
            int _FinalState = JsonData.ToInt("FinalState");
            int _Player_id = JsonData.ToInt("player_id");

            Player _player = m_GameSystem.getPlayer(_KillerSeat);
            // Credit is set before any of the early returns below, so it changes even when nothing
            // is shown.
            if (_player != null) _player.credit = _Credits;

            List<Fish2D> _FishList;
            List<int> _OddsList;
            // StartIndex 0 maps every killed id; the odds array must be at least as long as the
            // kill list.
            ProccessData(ref _killList, ref _OddsArray, out _FishList, out _OddsList, 0);



            // A skill matches only when both its seat and its target fish match the message.
            SkillLuckyCat _Skill = this.m_Skills.Find((LuckyCat) => { return LuckyCat.SeatID == _KillerSeat && LuckyCat.IsTarget(_FishID); });
            if (_Skill == null)
            {
                Fish2D _LuckyCat = FishMaintainer.Instance.GetFishBySID(_FishID);
                Player localPlayer = GameClient.Instance.getGameSystem().getPlayer(_KillerSeat);
                // With no fish and no running skill the win is only added to the local player's
                // coin and money display, and no animation plays. With no fish and an empty seat
                // there is nothing to show or pay.
                if (_LuckyCat == null && localPlayer == null)
                {
                    return;
                }
                // A missing fish pays out directly only when player_id matches the seat's player;
                // otherwise a new skill still starts, with a null fish.
                if (_LuckyCat == null && _Player_id == localPlayer.id)
                {
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(_KillerSeat, _TotalWin, false);
                    m_GameSystem.getPlayer(_KillerSeat).coin += _TotalWin;
                    return;
                }
                float m_LimitTime = 60f;
                // Starts a fresh skill and passes the range data into it, so the win is shown even
                // when no skill was running.
                this.m_SkillSystem.AddSkill(ESkillType.LuckyCat, _KillerSeat, m_LimitTime, 1, (Skill) =>
                {
                    SkillLuckyCat luckySkill = Skill as SkillLuckyCat;
                    luckySkill.UseSkill(_LuckyCat, this, _FinalState, _Player_id);
                    luckySkill.OnReceiveRangeData(_FishList, _OddsList, _TotalOdds, _TotalWin, _Player_id, _Bet);
                });
            }
            else
            {
                _Skill.OnReceiveRangeData(_FishList, _OddsList, _TotalOdds, _TotalWin, _Player_id, _Bet);
            }

            // Only the main player's seat records the win and refreshes the server coin, and the
            // coin only when the global pop window exists.
            if (_KillerSeat == this.m_GameSystem.getMainPlayerSeat())
            {
                this.m_GameSystem.AddMoneyToList(_TotalWin);
                if (PopWindow_Global.Instance != null)
                {
                    PopWindow_Global.Instance.UISignalPanel.SetServerCoin((double)_Credits);
                }
            }
            return;
        }

        public void SendGetLuckyCatArmy(int Level)
        {
            Debug.LogError("SendGetLuckyCatArmy " + Level);
            JSON _msg = new JSON();
            // Uses the fish id stored by the last init message, not one passed in.
            _msg["fish_id"] = m_FishId;
            _msg["level"] = Level;
            this.m_SkillSystem.Send("sk_lucky_cat_get_army", _msg);
        }

        public void OnGetLuckyCatArmy(JSON JsonData)
        {
            int _FishID = JsonData.ToInt("fish_id");
            int _Level = JsonData.ToInt("level");
            string _ARMY = JsonData.ToString("army");
            int _ARMYID = JsonData.ToInt("army_id");
            int[] _ARMY_DragonID = JsonData.ToArray<int>("dragon_id_list");
            int _Player_id = JsonData.ToInt("player_id");

            Fish2D _LuckyCat = FishMaintainer.Instance.GetFishBySID(_FishID);
            if (_LuckyCat == null)
            {
                Debug.LogError(this.GetType().Name + "OnSkillLuckyCat Fish ID:" + _FishID + " not exist!");
                return;
            }

            // Matches on the seat stored at init, because the reply's own seat is not read.
            SkillLuckyCat _Skill = this.m_Skills.Find((LuckyCat) => { return LuckyCat.SeatID == m_KillSeat && LuckyCat.IsTarget(_FishID); });
            if (_Skill == null)
            {
                Debug.LogError(this.GetType().Name + "OnGetLuckyCatArmy skill for Fish ID:" + _FishID + " not exist!");
                return;
            }
            // Dragon ids are applied only when the list is non-empty, and before the army is set.
            if (_ARMY_DragonID.Length > 0)
            {
                _Skill.SetDragon(_ARMY_DragonID);
            }
            // Level becomes a zero-based index: level 2 gives index 1, following the index 0 used
            // for the first army at init.
            _Skill.SetArmy(_ARMY, _ARMYID, _Level - 1);
        }

        public void SendBombRangeFishes(List<int> FishIDList)
        {
            Debug.LogError("SendBombRangeFishes");
            JSON _msg = new JSON();
            _msg["fish_id"] = m_FishId;
            // Sent under the same message name that OnInfoReceive is registered for.
            _msg["fish_list"] = FishIDList;
            this.m_SkillSystem.Send("sk_lucky_cat_bomb", _msg);
        }

        /// <summary>
        /// Builds parallel lists from StartIndex onward: ids [5,9] with odds [10,20] give two fish
        /// entries and odds [10,20]. An id with no live fish still adds a null entry, which keeps
        /// both lists aligned. Fish that are found lose their frozen and paralysis states first.
        /// </summary>
        private void ProccessData(ref int[] FishID, ref int[] Odds, out List<Fish2D> FishList, out List<int> OddsList, int StartIndex)
        {
            FishList = new List<Fish2D>();
            OddsList = new List<int>();

            for (int i = StartIndex; i < FishID.Length; i++)
            {
                int ID = FishID[i];
                Fish2D _Fish2D = FishMaintainer.Instance.GetFishBySID(ID);
                if (_Fish2D != null)
                {
                    _Fish2D.RemoveFrozenState();
                    _Fish2D.RemoveParalysisState();
                }
                FishList.Add(_Fish2D);
                OddsList.Add(Odds[i]);
            }
        }
    }
}
