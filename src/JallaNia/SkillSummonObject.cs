/*
 * Listens for the sk_summon message and turns a successful one into a running SkillSummon. A
 * failed status returns early, with a system message only for SUMMON_MAX. A success updates the
 * seat's gem count and refreshes the main player's summon icon. It then builds the fish list and
 * adds the skill, whose callback sets the data, starts the skill and schedules the fish after
 * DelayCreateFishTime.
 */
using ValriZo;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using UnityEngine;

namespace JallaNia
{
    public class SkillSummonObject
    {
        /// <summary>
        /// LOW_VIP and SUMMON_MAX follow as 2 and 3.
        /// </summary>
        private enum ErrorCode { SUCCESS = 0, LACK_GEM = 1, LOW_VIP, SUMMON_MAX }

        /// <summary>
        /// Delay in seconds from the start of the skill to fish creation, passed to OnSummonFish; a
        /// lone fire dragon uses its own 0.5 seconds instead.
        /// </summary>
        public static float DelayCreateFishTime = 1.5f;
        private GameClient m_GameClient;
        private SkillSystem m_SkillSystem;

        public SkillSummonObject(SkillSystem SkillSys, GameClient Client)
        {
            m_GameClient = Client;
            m_SkillSystem = SkillSys;
            SetRegister();
        }

        private void SetRegister()
        {
            m_SkillSystem.Register("sk_summon", OnInfoReceive);
        }

        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnSummonReceive] Data is NULL.");
                return;
            }
            ESkillType _SkillType = ESkillType.Summon;
            JSON _Data = JsonData;
            float _Time = _Data.ToFloat("time");
            int _Sid = _Data.ToInt("seat");
            int _Gem = _Data.ToInt("gem");
            int _Status = _Data.ToInt("status");

            if (_Status != (int)ErrorCode.SUCCESS)
            {
                ErrorCode _ErrorStatus = (ErrorCode)_Status;
                switch (_ErrorStatus)
                {
                    case ErrorCode.LACK_GEM:
                        break;

                    case ErrorCode.LOW_VIP:
                        break;

                    case ErrorCode.SUMMON_MAX:
                        {
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_SUMMON_MAX", ESystemMsgType.NormaldMsg);
                        }
                        break;
                }
                return;
            }

            // Gems are updated before the seat check, even for a seat that has no player.
            PlayerUIManager.Instance.SetUIPlayerGem(_Sid, _Gem);

            if (_Sid == m_GameClient.getGameSystem().getMainPlayerSeat())
            {
                SkillIcon _Icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Summon);
                SkillIconData _IconData = GameClient.Instance.getSkillSystem().CheckSkillIconUsing(_Icon.IconIndex, _Gem);
                _Icon.SetUpData(_IconData);
            }
            else if (GameClient.Instance.getPlayerSystem().getPlayer(_Sid) == null)
            {
                return;
            }

            JSON[] _FishGroup = _Data.ToArray<JSON>("fish_data");
            List<CreateFishData> _CreateFishes = new List<CreateFishData>();
            for (int i = 0; i < _FishGroup.Length; i++)
            {
                _CreateFishes.Add(new CreateFishData(_FishGroup[i]));
            }

            // The first fish's position serves as the summon point for the whole group.
            float _x = _CreateFishes[0].PosX;
            float _y = _CreateFishes[0].PosY;

            m_SkillSystem.AddSkill(_SkillType, _Sid, _Time, 1, (SkillModel Skill) =>
            {
                SkillSummon _Skill = Skill as SkillSummon;
                _Skill.SetCreateFishData(_CreateFishes,_x,_y,_Sid);
                _Skill.UseSkill();
                _Skill.OnSummonFish(DelayCreateFishTime);
            });
        }
    }
}
