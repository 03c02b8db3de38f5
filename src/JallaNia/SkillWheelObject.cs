/*
 * Turns server "sk_wheel" messages into wheel skills and keeps the running SkillWheel of each seat
 * in m_Skills. The constructor registers the handler and a skill-destroy listener. OnWheel checks
 * the seat's player, then asks SkillSystem to add the skill; in the add callback it kills the
 * target crab and starts the wheel. OnDestroySkill drops a wheel from the list when the skill
 * system destroys it.
 */
using ValriZo;
using ALLAVEX;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillWheelObject
    {
        private GameSystem m_GameSystem;

        private SkillSystem m_SkillSystem;

        /// <summary>
        /// Holds the active wheels; OnWheel looks them up by seat, so one wheel per seat is
        /// expected.
        /// </summary>
        public DynamicList<SkillWheel> m_Skills;

        public SkillWheelObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();
            m_Skills = new DynamicList<SkillWheel>();
            SetRegister();
        }

        void SetRegister()
        {
            m_SkillSystem.Register("sk_wheel", OnWheel);
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }

        void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            if (Skill.SkillType != ESkillType.Wheel)
                return;

            SkillWheel wheel = Skill as SkillWheel;
            if (wheel != null)
            {
                m_Skills.Remove(wheel);
            }
        }

        void OnWheel(JSON JsonData)
        {
            var UID = JsonData.ToInt("id");
            var SeatID = JsonData.ToInt("seat");
            var FishID = JsonData.ToInt("crab");
            // A wheel already running on this seat is logged as an error and stopped before the
            // new one is set up.
            var Find = m_Skills.Find(s => s.SeatID == SeatID);
            if (Find != null)
            {
                Debug.LogError("[Skill Wheel][OnWheel] Wheel is exist!");
                m_SkillSystem.StopSkill(ESkillType.Wheel, SeatID);
            }

            Player _Player = m_GameSystem.getPlayer(SeatID);
            if (_Player == null)
            {
                Debug.LogError("[Skill Wheel][OnWheel] Player is Null!");
                return;
            }

            // The message's id must match the player in that seat, otherwise no wheel starts.
            if (_Player.id != UID)
            {
                Debug.LogError("[Skill Wheel][OnWheel] PlayerID is Fail!");
                return;
            }

            // Built before AddSkill so the callback captures the parsed data rather than the JSON.
            var WheelCrabData = new WheelCrabData(JsonData.ToJSON("wheel_data"), JsonData.ToInt("total_win"));

            m_SkillSystem.AddSkill(ESkillType.Wheel, SeatID, 0.0f, 1, (Skill) =>
            {
                Fish2D Crab = FishMaintainer.Instance.GetFishBySID(FishID);
                if (Crab != null)
                {
                    Crab.EnableAttachment(false);
                    Crab.FireStormMove();
                    Crab.Kill(SeatID, true);
                }
                else
                {
                    Debug.LogError("[Skill FireStorm] Fish " + FishID + "  is null");
                }
                // The cast result is used without a null check, so the skill created for
                // ESkillType.Wheel must be a SkillWheel.
                SkillWheel wheel = Skill as SkillWheel;
                wheel.SetObject(this);
                wheel.UseSkill(WheelCrabData);
                m_Skills.Add(wheel);
            });
        }
    }
}
