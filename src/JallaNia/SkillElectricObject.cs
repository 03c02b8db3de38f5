/*
 * Connects the electric skill's server messages to per-seat SkillElectric instances held in
 * m_Skills. The constructor registers handlers for three message names and for the skill system's
 * destroy event. An info message kills the target crab and starts a skill for that seat. Shoot
 * messages from other seats steer that seat's skill, and hit messages update credits before
 * passing the results to the skill. Entries are looked up by SeatID and removed when the skill
 * system reports a destroyed electric skill.
 */
using ValriZo;
using ALLAVEX;
using UnitySteer2D.Behaviors;
using UnityEngine;

namespace JallaNia
{
    public class SkillElectricObject
    {
        GameSystem m_GameSystem;
        SkillSystem m_SkillSystem;

        /// <summary>
        /// Searched by SeatID in every handler; OnInfoReceive refuses a new skill for a seat that
        /// already has an entry here.
        /// </summary>
        public DynamicList<SkillElectric> m_Skills;


        public SkillElectricObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();
            m_Skills = new DynamicList<SkillElectric>();
            // Registration uses m_SkillSystem, so it must run after that field is assigned above.
            SetRegister();
        }
        private void SetRegister() 
        {
            m_SkillSystem.Register("sk_electric", new BaseSystem.Callback(OnInfoReceive));
            m_SkillSystem.Register("sk_electric_use", new BaseSystem.Callback(OnShootReceive));
            m_SkillSystem.Register("sk_electric_hit", new BaseSystem.Callback(OnHitReceive));
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }

        public void OnInfoReceive(JSON JsonData) 
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnElectricReceive] Data is NULL.");
                return;
            }

            int _seat = JsonData.ToInt("seat");
            int _CrabID = JsonData.ToInt("crab");

            SkillElectric v_skill = m_Skills.Find(s => s.SeatID == _seat);
            // A seat that already has an electric skill in the list gets no second one.
            if (v_skill)
            {
                Debug.LogError("[Skill Drill][Boardcast : OnInfoReceive] SkillElectric is exist!");
                return;
            }

            // Create each skill Model.
            m_SkillSystem.AddSkill(ESkillType.Electric, _seat, 0, 1, (SkillModel Skill) =>
            {
                // Stays at the origin when the crab is not found, and the skill is still started
                // there.
                Vector3 FishPos = Vector3.zero;
                Fish2D CrabTarget = FishMaintainer.Instance.GetFishBySID(_CrabID);
                if (CrabTarget != null)
                {
                    FishPos = CrabTarget.transform.position;
                    CrabTarget.Kill(_seat);
                }
                else
                {
                    Debug.LogError("[Skill Electric] Crab "+_CrabID + "  is null");
                }

                SkillElectric electric = Skill as SkillElectric;
                electric.SetObject(this);
                electric.UseSkill(_seat, FishPos, _CrabID);
                // The skill is listed only once this callback runs, so the duplicate check above
                // cannot see it before then.
                m_Skills.Add(electric);
            });
        }
        public void SendShoot(int Seat, float X, float Y) 
        {
            JSON _sendata = new JSON();
            _sendata["seat"] = Seat;
            _sendata["x"] = X;
            _sendata["y"] = Y;
            m_SkillSystem.Send("sk_electric_use", _sendata);
        }
        public void SendFishesHit(int Seat, int[] Hitfish)
        {
            JSON _sendata = new JSON();
            _sendata["fish"] = Hitfish;
            m_SkillSystem.Send("sk_electric_hit", _sendata);
        }

        void OnShootReceive(JSON JsonData) 
        {
            int _Seat = JsonData.ToInt("seat");
            // Shoot messages for the local player's own seat are dropped, so only other seats'
            // shots are replayed through SetOtherShoot.
            if (_Seat == m_GameSystem.getMainPlayerSeat())
                return;

            float _x = JsonData.ToFloat("x");
            float _y = JsonData.ToFloat("y");

            SkillElectric v_SkillElectric = m_Skills.Find(s => s.SeatID == _Seat);
            if (v_SkillElectric == null)
            {
                Debug.LogError("[Skill][Electric_OnHitReceive] SkillElectric" + _Seat + " is NULL!");
                // With no listed skill for the seat, the skill system is told to stop its electric
                // skill for that seat.
                m_SkillSystem.StopSkill(ESkillType.Electric, _Seat);
                return;
            }
            v_SkillElectric.SetOtherShoot(_x, _y);
        }

        void OnHitReceive(JSON JsonData)
        {
            int _Seat = JsonData.ToInt("seat");
            int[] _Fishes = JsonData.ToArray<int>("fish");
            int[] _Odds = JsonData.ToArray<int>("odds");
            double _Win = JsonData.ToDouble("total_win");
            int _TotalOdds = JsonData.ToInt("total_odds");
            int _bet = JsonData.ToInt("bet");
            double _credits = JsonData.ToDouble("credits");

            ValriZo.Player v_player = m_GameSystem.getPlayer(_Seat);
            if (v_player != null)
            {
                // The credit balance is applied before the skill lookup, so it is kept even when
                // no skill is found.
                v_player.credit = _credits;

                if (_Seat == m_GameSystem.getMainPlayerSeat() && PopWindow_Global.Instance != null)
                {
                    PopWindow_Global.Instance.UISignalPanel.SetServerCoin(_credits);
                }
                
            }   

            SkillElectric v_SkillElectric = m_Skills.Find(s => s.SeatID == _Seat);
            if (v_SkillElectric == null)
            {
                // Falls back to the skill system's own record when the skill is not in m_Skills.
                v_SkillElectric = m_SkillSystem.FindSkill(ESkillType.Electric, _Seat) as SkillElectric;
            }
            
            if (v_SkillElectric == null) 
            {
                Debug.LogError("[Skill][Electric_OnHitReceive] SkillElectric" + _Seat + " is NULL!");
                // Without a skill, the win is added straight to the seat's UI and coin, and no
                // fish death is shown.
                PlayerUIManager.Instance.UpdateUIPlayerMoney(_Seat, _Win);
                m_GameSystem.getPlayer(_Seat).coin += _Win;
                return;
            }

            if (_Seat == m_GameSystem.getMainPlayerSeat())
            {
                // Only the local player's win is queued through AddMoneyToList; other seats' wins
                // go only to SetFishesDead.
                m_GameSystem.AddMoneyToList(_Win, false, ValriZo.CreditType.None, _credits, ItemType.Coin);
            }
            v_SkillElectric.SetFishesDead(_Fishes, _Win,_TotalOdds,_Odds, _credits, _bet);
        }

        

        void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            RemoveElectric(Skill);
        }



        public void RemoveElectric(SkillModel Skill) 
        {
            // The destroy event is raised for skills of any type, so anything other than Electric
            // is ignored here.
            if (Skill.SkillType != ESkillType.Electric)
                return;

            SkillElectric v_SkillElectric = Skill as SkillElectric;
            if (v_SkillElectric)
            {
                m_Skills.Remove(v_SkillElectric);
            }
        }
    }
}
