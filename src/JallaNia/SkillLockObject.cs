/*
 * Handles "sk_lock" broadcasts from the skill system. A non-zero status means the request was
 * refused: the main player's seat sees a message for codes 1 to 3, and nothing else happens for
 * any seat. On status 0, it updates the seat's gem display and refreshes the lock icon for the
 * main player. It then adds a lock skill whose callback starts the skill and shows its sign.
 */
using UnityEngine;

namespace JallaNia
{
    public class SkillLockObject
    {
        #region PRIVATEFIELD
        ValriZo.GameClient m_GameClient = null;
        SkillSystem m_SkillSystem = null;
        #endregion

        #region PUBLICMETHOD
        public SkillLockObject(SkillSystem SkillSys,ValriZo.GameClient Client)
        {
            m_GameClient = Client;
            m_SkillSystem = SkillSys;
            SetRegister();
        }

        #endregion


        #region PRIVATEMETHOD
        private void SetRegister()
        {
            m_SkillSystem.Register("sk_lock",OnInfoReceive);
        }
        #endregion

        #region CALLBACK
        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnLockReceive] Data is NULL.");
                return;
            }

            ESkillType Type = ESkillType.Lock;
            int Status = JsonData.ToInt("status");
            float LimitTime = JsonData.ToFloat("time");
            int Seat = JsonData.ToInt("seat");
            int LostGems = JsonData.ToInt("gem");

            // A refused request returns before any gem, icon or skill change.
            if(Status != 0)
            {
                if (Seat == m_GameClient.getGameSystem().getMainPlayerSeat())
                {
                    // Codes other than 1, 2 and 3 show no message.
                    switch (Status)
                    {
                        case 1://金幣不足.
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_GEM_NOT_ENOUGH", ESystemMsgType.NormaldMsg);
                            break;
                        case 2://Vip不夠.
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_VIP_NOTREACHED", ESystemMsgType.NormaldMsg);
                            break;
                        case 3://電腦拒絕.
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_REJECT", ESystemMsgType.NormaldMsg);
                            break;
                    }
                }
                return;
            }

            PlayerUIManager.Instance.SetUIPlayerGem(Seat, LostGems);

            // Only the main player's icon is refreshed; other seats just get the gem update and
            // the skill.
            if (Seat == m_GameClient.getGameSystem().getMainPlayerSeat())
            {
                //1.取得Icon.
                SkillIcon Icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Lock);
                //2.設定.
                SkillIconData IconData = ValriZo.GameClient.Instance.getSkillSystem().CheckSkillIconUsing(Icon.IconIndex, LostGems);
                Icon.SetUpData(IconData);
            }

            //--------------------------- Add Skill ---------------------------
            m_SkillSystem.AddSkill(Type, Seat, LimitTime, 1, (Skill) =>
            {
                SkillLock Sk_Lock = Skill as SkillLock;
                // UseSkill runs before ShowSign, so the language sprite and weapon state are set
                // before the sign appears.
                Sk_Lock.UseSkill();
                Sk_Lock.ShowSign(1, true);
            });
        }
        #endregion
    }
}
