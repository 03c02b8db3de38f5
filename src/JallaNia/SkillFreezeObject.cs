/*
 * Handles the server's "sk_freeze" broadcast and starts a SkillFreeze for the seat it names.
 * Running freezes are tracked per seat in m_Skills and removed on the SkillSystem destroy event. A
 * non-zero status aborts the message. Otherwise the seat's gem count is shown, any running freeze
 * for the seat is stopped, the local player's freeze icon is refreshed, and the AddSkill callback
 * runs UseSkill, ShowSign and FrozenFish and then tracks the new freeze.
 */
using System.Collections.Generic;
using ValriZo;
using ALLAVEX;

namespace JallaNia
{

    public class SkillFreezeObject
    {
        GameClient m_GameClient;
        SkillSystem m_SkillSystem;

        public DynamicList<SkillFreeze> m_Skills;

        public SkillFreezeObject(SkillSystem SkillSys, GameClient Client)
        {
            m_GameClient   = Client;
            m_SkillSystem   = SkillSys;
            m_Skills        = new DynamicList<SkillFreeze>();
            SetRegister();
        }
        void SetRegister()
        {
            m_SkillSystem.Register("sk_freeze" ,OnInfoReceive);
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }
        
        /// <summary>
        /// Receives destroy events for every skill type; only Freeze skills are removed from
        /// m_Skills.
        /// </summary>
        void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            if (Skill.SkillType != ESkillType.Freeze)
                return;
            
            SkillFreeze _Skill = Skill as SkillFreeze;

            if (_Skill != null)
            m_Skills.Remove(_Skill);
        }
        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                    UnityEngine.Debug.LogWarning("[Skill][Boardcast : OnFreezeReceive] Data is NULL.");
                    return;
            }
            ESkillType _Skilltype = ESkillType.Freeze;
            float _Time     = JsonData.ToFloat("freeze_time");
            int _Sid        = JsonData.ToInt("seat");
            int _Gem        = JsonData.ToInt("gem");
            // A status of 0 means success; any other value stops before the gems, the icon or the
            // skill are touched.
            int _Status     = JsonData.ToInt("status");

            if (_Status != 0)
            {
                UnityEngine.Debug.LogError("[Skill][Boardcast : OnFreezeReceive] Server say Status is unsuccessful");
                return;
            }
            // Update Gem
            PlayerUIManager.Instance.SetUIPlayerGem(_Sid, _Gem);

            // If the skill has been used by current player then stop skill first, then add skill
            SkillFreeze _FreezeCurrent = m_Skills.Find(s => { return s.SeatID == _Sid; });
            // A second freeze for the same seat stops the running one first; the new one is added
            // to m_Skills only in the callback below.
            if (_FreezeCurrent != null)
            {
                m_SkillSystem.StopSkill(ESkillType.Freeze, _Sid);
            }
            
            // Only the local player's freeze icon is refreshed with the new gem count.
            if (_Sid == m_GameClient.getGameSystem().getMainPlayerSeat())
            {
                SkillIcon _SkillIcon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Freeze);
                SkillIconData _SkillIconData = ValriZo.GameClient.Instance.getSkillSystem().CheckSkillIconUsing(_SkillIcon.IconIndex, _Gem);
                _SkillIcon.SetUpData(_SkillIconData);
            }
 
            // The frozen fish sids are read now and captured by the callback, which passes them to
            // FrozenFish.
            int[] _Fishs = JsonData.ToArray<int>("fishes");
            m_SkillSystem.AddSkill(_Skilltype, _Sid, 
            _Time,1,
            (SkillModel Skill) => 
            {
                SkillFreeze _Freeze = Skill as SkillFreeze;
                _Freeze.UseSkill();
                _Freeze.ShowSign(1, true);
                _Freeze.FrozenFish(_Fishs);
                m_Skills.Add(_Freeze);
            });
            
        }
    }
}
