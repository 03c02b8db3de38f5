using System.Collections.Generic;
using ValriZo;

namespace JallaNia
{
    /// <summary>
    /// Wires the violent (rapid-fire) skill to the server's "sk_violent" broadcast, and sends the
    /// violent bullets' hits as weapon blasts.
    /// </summary>
    public class SkillViolentObject
    {
        GameClient m_GameClient;
        SkillSystem m_SkillSystem;

        public SkillViolentObject(SkillSystem SkillSys, GameClient Client)
        {
            m_GameClient = Client;
            m_SkillSystem = SkillSys;
            m_SkillSystem.Register("sk_violent", OnInfoReceive);
        }

        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnViolentReceive] Data is NULL.");
                return;
            }
            int Status = JsonData.ToInt("status");
            float LimitTime = JsonData.ToFloat("time");
            int Seat = JsonData.ToInt("seat");
            int Gem = JsonData.ToInt("gem");
            bool IsMine = Seat == m_GameClient.getGameSystem().getMainPlayerSeat();

            // A refused request shows its reason to the requesting player only.
            if (Status != (int)FSStatus.Success)
            {
                if (IsMine)
                {
                    switch (Status)
                    {
                        case (int)FSStatus.LackGem:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_GEM_NOT_ENOUGH", ESystemMsgType.NormaldMsg);
                            break;
                        case (int)FSStatus.LackVIP:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_VIP_NOTREACHED", ESystemMsgType.NormaldMsg);
                            break;
                        case (int)FSStatus.KingRefuse:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_REJECT", ESystemMsgType.NormaldMsg);
                            break;
                    }
                }
                return;
            }

            PlayerUIManager.Instance.SetUIPlayerGem(Seat, Gem);
            if (IsMine)
            {
                SkillIcon Icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Violent);
                Icon.SetUpData(m_SkillSystem.CheckSkillIconUsing(Icon.IconIndex, Gem));
            }
            m_SkillSystem.AddSkill(ESkillType.Violent, Seat, LimitTime, 1, (Skill) =>
            {
                Skill.UseSkill();
                Skill.ShowSign(1, true);
            });
        }

        /// <summary>Violent bullets ("1": bullet ids) hit fish ("7": fish ids): each bullet is blasted on them.</summary>
        public void ViolentBlast(JSON JsonData)
        {
            string[] BulletIDs = JsonData.ToArray<string>("1");
            List<int> FishIDs = new List<int>(JsonData.ToArray<int>("7"));
            foreach (string BulletID in BulletIDs)
            {
                m_GameClient.getWeaponSystem().Blast(BulletID, FishIDs);
            }
        }
    }

    /// <summary>
    /// Wires the wind (twister) fish to the server's "sk_wind" broadcast: the seat's wind sweeps up
    /// the fish it won.
    /// </summary>
    public class SkillWindObject
    {
        GameClient m_GameClient;
        SkillSystem m_SkillSystem;

        public SkillWindObject(SkillSystem SkillSys, GameClient Client)
        {
            m_GameClient = Client;
            m_SkillSystem = SkillSys;
            m_SkillSystem.Register("sk_wind", OnInfoReceive);
        }

        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnWindReceive] Data is NULL.");
                return;
            }
            int Seat = JsonData.ToInt("seat");
            double Win = JsonData.ToDouble("win");
            int Odds = JsonData.ToInt("odds");
            int[] Fishes = JsonData.ToArray<int>("fish_id");
            if (Fishes.Length == 0 || Odds == 0)
            {
                return;
            }
            m_SkillSystem.AddSkill(ESkillType.Wind, Seat, 0f, 1, (Skill) =>
            {
                (Skill as SkillWind).UseSkill(Win, Odds, Fishes);
            });
        }
    }

    /// <summary>Answer to a skill request: used, or refused for lack of gems or VIP level, or by the king.</summary>
    public enum FSStatus
    {
        Success = 0,
        LackGem = 1,
        LackVIP = 2,
        KingRefuse = 3,
    }
}
