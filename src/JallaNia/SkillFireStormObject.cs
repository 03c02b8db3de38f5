/*
 * Runs the client side of the fire-storm skill. It registers four server messages with the
 * SkillSystem, keeps one SkillFireStorm per seat in m_Skills and sends each message to the storm
 * of the seat the message names. A start message asks AddSkill to create the storm; the creation
 * callback kills the source fish, starts the storm and only then adds it to m_Skills, where later
 * shot, hit and recovery messages look it up by seat. Storms leave m_Skills only through the
 * SkillSystem destroy event. SendShoot and SendHit report the local player's actions, and
 * SetFireStormStatus rebuilds a storm already running for a seat without touching any fish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using ALLAVEX;
using UnitySteer2D.Behaviors;
using DG.Tweening;

namespace JallaNia
{
    public class SkillFireStormObject
    {
        /// <summary>
        /// Every handler and sender uses this one instance to get the JSON key names it reads and
        /// writes, so incoming and outgoing field names come from a single place.
        /// </summary>
        FireStormData m_FireStormData = new FireStormData();
        GameSystem      m_GameSystem = null;
        SkillSystem     m_SkillSystem = null;
        /// <summary>
        /// Holds at most one storm per seat, because OnInfoReceive and SetFireStormStatus refuse to
        /// add another for a seat that already has one here.
        /// </summary>
        public DynamicList<SkillFireStorm> m_Skills;
        public float    m_time;
        public int      m_Bet;
        public Action<FishDieEventArgs> FishDieEvent;

        /// <summary>
        /// Handlers are registered during construction, so SkillSys must be ready to accept
        /// registrations when this object is created; the client is used only to get the
        /// GameSystem.
        /// </summary>
        public SkillFireStormObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem   = SkillSys;
            m_GameSystem    = m_Client.getGameSystem();
            m_Skills        = new DynamicList<SkillFireStorm>();
            SetRegister();
        }
        void SetRegister()
        {
            // "sk_storm_shot" and "sk_storm_hit" are registered as incoming names and are also the
            // names SendShoot and SendHit send with.
            m_SkillSystem.Register("sk_storm_start" ,      OnInfoReceive);      
            m_SkillSystem.Register("sk_storm_shot" ,       OnShootReceive);
            m_SkillSystem.Register("sk_storm_hit" ,        OnHitReceive);
            m_SkillSystem.Register("sk_storm_recovery" ,   OnExplosionReceive);

            // This subscription is the only way storms leave m_Skills; without it a finished storm
            // would keep blocking the next start message for the same seat.
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }
        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill FireStorm][Boardcast : OnInfoReceive] Data is NULL.");
                return;
            }
            // The seat in the start message is the seat that owns the new storm and is credited
            // with the kill of the source fish.
            int _KillerSeat = JsonData.ToInt(m_FireStormData.seat);

            // If a storm is already tracked for this seat, the message is logged and dropped, and
            // the running storm keeps its own time and bet.
            SkillFireStorm _Drill = m_Skills.Find(s => { return s.SeatID == _KillerSeat;});
            if(_Drill != null)
            {
                Debug.LogError("[Skill FireStorm][Boardcast : OnInfoReceive] Drill is exist!");
                return;
            }
            // m_time and m_Bet are fields shared by every seat, so the latest start message
            // overwrites them; the AddSkill callback uses copies taken when this message arrived.
            m_time = JsonData.ToFloat(m_FireStormData.time_left);
            m_Bet = JsonData.ToInt(m_FireStormData.bet);
            float _StartTime = m_time;
            int _StartBet = m_Bet;
            int _FishID = JsonData.ToInt(m_FireStormData.fish_id);
            
            // bullet_limit is read when the message arrives and captured by the callback, like the
            // time and bet copies above it.
            int m_bulletLimit = JsonData.ToInt(m_FireStormData.bullet_limit);
            // The storm is added to m_Skills only inside this callback, so shot, hit or recovery
            // messages for this seat find nothing until the callback has run.
            m_SkillSystem.AddSkill(ESkillType.FireStorm , _KillerSeat ,0  ,1 ,(SkillModel Skill)=>
            {
                Vector3 _Position = Vector3.zero;
                // The fish is looked up when the callback runs, not when the message arrived; if
                // it is gone by then, an error is logged and the storm starts at Vector3.zero.
                Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(_FishID);
                if(_Fish != null)
                {   
                    _Position = _Fish.transform.position;
                    // Attachments are switched off and the fire-storm movement starts before Kill,
                    // so the fish leaves through that movement with the storm's seat as its
                    // killer.
                    _Fish.EnableAttachment(false);
                    _Fish.FireStormMove();
                    _Fish.Kill(_KillerSeat, true, 0, 2);
				}
                else
                {
                    Debug.LogError("[Skill FireStorm] Fish " + _FishID + "  is null");
                }
                SkillFireStorm _FireStorm = Skill as SkillFireStorm;
                // SetObject gives the storm a reference to this object, which provides SendShoot
                // and SendHit.
                _FireStorm.SetObject(this);
                _FireStorm.UseSkill(_Position ,_StartTime ,_StartBet , _KillerSeat,m_bulletLimit);
                m_Skills.Add(_FireStorm);
            });
            
        }
        /// <summary>
        /// Shots from the main player's own seat are ignored, so only other seats' shots are
        /// replayed through OtherShoot.
        /// </summary>
        void OnShootReceive(JSON JsonData)
        {
            int _Seat = JsonData.ToInt(m_FireStormData.seat);
            if(_Seat == m_GameSystem.getMainPlayerSeat())
            {
                return;
            }
            float _X = JsonData.ToFloat(m_FireStormData.x);
            float _Y = JsonData.ToFloat(m_FireStormData.y);
            SkillFireStorm _Drill = m_Skills.Find(s => { return s.SeatID == _Seat;});
            // A shot for a seat with no tracked storm also stops any FireStorm skill the
            // SkillSystem holds for that seat.
            if(_Drill == null)
            {
                Debug.LogError("[Skill][sk_fireStorm_shoot] SkillFireStorm" + _Seat + " is NULL!");
                m_SkillSystem.StopSkill(ESkillType.FireStorm , _Seat);
                return;
            }
            _Drill.OtherShoot(_Seat, _X, _Y);
        }
        void OnHitReceive(JSON JsonData)
        {
            float _Time = JsonData.ToFloat(m_FireStormData.time);
            int _Multiple = JsonData.ToInt(m_FireStormData.multiple);
            int _Seat = JsonData.ToInt(m_FireStormData.seat);
            int _Bet = JsonData.ToInt(m_FireStormData.bet);
            JSON _DieFishes = JsonData.ToJSON(m_FireStormData.fish_dead_dict);
            // A message for a seat with no tracked storm is logged and skipped here and in
            // OnExplosionReceive; each key in fish_dead_dict is a fish sid as text, parsed with
            // Convert.ToInt32.
            SkillFireStorm _Drill = m_Skills.Find(s => { return s.SeatID == _Seat;});
            if(_Drill == null)
            {
                Debug.LogError("[Skill][sk_storm_hit] SkillFireStorm" + _Seat + " is NULL!");
                return;
            }
            // Each dead fish gets its own SetFireStormScore call with the message's shared time,
            // multiple, seat and bet; for example, the keys "12" and "30" produce two calls, with
            // fish sids 12 and 30 and each fish's own odds and win score.
            foreach (KeyValuePair<string, object> kp in _DieFishes.fields)
            {
                int _FishSid = Convert.ToInt32(kp.Key);
                JSON data = (JSON)kp.Value;
                int odds = data.ToInt(m_FireStormData.odds);
                double winscore = data.ToDouble(m_FireStormData.win_score);
                _Drill.SetFireStormScore(_Time,_Multiple,_Seat,_FishSid,winscore,odds,_Bet);
            }
        
        }

        /// <summary>
        /// Handles the recovery message: it reads the storm's final totals and passes the seat,
        /// score, multiple_all and odds_all to the seat's storm as the closing explosion.
        /// </summary>
        void OnExplosionReceive(JSON JsonData)
        {
            int _Seat = JsonData.ToInt(m_FireStormData.seat);
            int _Bet = JsonData.ToInt(m_FireStormData.bet);
            Double _Score = JsonData.ToDouble(m_FireStormData.score);
            Double _Credits = JsonData.ToDouble(m_FireStormData.credits);
            int _Multiple_all = JsonData.ToInt(m_FireStormData.multiple_all);
            int _Odds_All = JsonData.ToInt(m_FireStormData.odds_all);

            
            SkillFireStorm _Drill = m_Skills.Find(s => { return s.SeatID == _Seat;});
            if(_Drill == null)
            {
                Debug.LogError("[Skill][sk_storm_recovery] SkillFireStorm" + _Seat + " is NULL!");
                return;
            }
            _Drill.SetFireStormScoreWithExplosion(_Seat,_Score,_Multiple_all,_Odds_All);
        }    


        /// <summary>
        /// Sends one local shot position with its seat and increments the global shot counter once
        /// for each shot sent.
        /// </summary>
        public void SendShoot(int Seat, float x, float y) 
        {
            JSON Data = new JSON();
            Data[m_FireStormData.x]         = x;
            Data[m_FireStormData.y]         = y;
            Data[m_FireStormData.seat]      = Seat;
            m_SkillSystem.Send("sk_storm_shot", Data);
            Global.Instance.m_ShootCount++;
        }
         /// <summary>
         /// The payload holds only the list of hit fish sids under the fish_id key; unlike
         /// SendShoot, it carries no seat.
         /// </summary>
         public void SendHit(List<int> FishID) 
        {
            JSON Data = new JSON();
            Data[m_FireStormData.fish_id] = FishID;
            m_SkillSystem.Send("sk_storm_hit", Data);
        }

        /// <summary>
        /// Receives destroy events for every skill type; anything that is not a FireStorm is
        /// ignored.
        /// </summary>
        void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            if (Skill.SkillType != ESkillType.FireStorm)
                return;
            
            SkillFireStorm _Skill = Skill as SkillFireStorm;
            if (_Skill != null)
                m_Skills.Remove(_Skill);
        }
        #region Visitor
        /// <summary>
        /// Recreates a storm that is already running for a seat from a status snapshot; unlike
        /// OnInfoReceive, it kills no fish and passes the values to SetSynFireStormStatus instead
        /// of UseSkill.
        /// </summary>
        public void SetFireStormStatus(int mult, float time, double score, int seat, int bet)
        {
            SkillFireStorm _Drill = m_Skills.Find(s => { return s.SeatID == seat;});
            // A seat that already has a tracked storm is skipped; the log text is the same one
            // OnInfoReceive uses.
            if(_Drill != null)
            {
                Debug.LogError("[Skill FireStorm][Boardcast : OnInfoReceive] Drill is exist!");
                return;
            }
            m_SkillSystem.AddSkill(ESkillType.FireStorm , seat ,0  ,1 ,(SkillModel Skill)=>
            {
                Vector3 _Position = Vector3.zero;
                SkillFireStorm _FireStorm = Skill as SkillFireStorm;
                _FireStorm.SetObject(this);
                _FireStorm.SetSynFireStormStatus(mult, time, score, seat, bet);
                m_Skills.Add(_FireStorm);
            });
        }
#endregion
    }
}
