/*
 * A fire-storm bullet moves like a base bullet, then checks on each physics step for a fish at its
 * position. The first fish found that is not hidden from fire storm is pushed and hit, reported to
 * the skill system when the bullet belongs to the local player, and the bullet bursts and
 * despawns.
 */
using UnityEngine;
using ValriZo;
using PathologicalGames;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class BulletFireStorm : BulletModel
    {
        private string m_bulletID;
        private int m_iExplosionType;
        private int m_SeatID;
        private int m_Mask;
        private int m_ID;

        private SkillFireStorm m_Skill;

        public override void Init(string BulletID, int BulletIndex, Vector3 Direction, int SeatID, float fBulletLifeTime, float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
        {
            base.Init(BulletID, BulletIndex, Direction, SeatID, fBulletLifeTime, SetSpeed, Target, SetFeatureID);
            m_Mask = LayerMask.GetMask("FISH_ZORDER");
            m_SeatID = SeatID;
            m_iExplosionType = BulletIndex;
            // BulletID must be a numeric string, because int.Parse throws a FormatException on any
            // other input.
            m_ID = int.Parse(BulletID);
        }

        public override void Explode()
        {
            base.Explode();
            m_FishID.Clear();
        }

        /// <summary>
        /// Base movement and border bounce come first, so the hit test uses this step's new
        /// position.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            OnHitFish();
        }

        private void OnHitFish()
        {
            Fish2D fish = FishMaintainer.Instance.HitDetermine(transform.position);

            if (fish == null) return;

            if (FishRules.IsFireStormHide(fish)) return;

            fish.HitPostion(m_MoveDirection);

            fish.Hit(m_iSeatID);

            // Only the local player's bullet with ID 1 reports the hit. Explode clears m_FishID
            // afterwards, so each report carries only this hit's fish.
            if (m_iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat() && m_ID == 1)
            {
                m_FishID.Add(fish.sid);
                GameClient.Instance.getSkillSystem().SendFireStormHit(m_FishID);
                Global.Instance.m_HitCount++;
            }

            m_Skill = GameClient.Instance.getSkillSystem().FindSkill(ESkillType.FireStorm, m_iSeatID) as SkillFireStorm;
            if (m_Skill != null)
            {
                m_Skill.BulletHit();
            }

            m_BulletEffectHandler.CreateEffect(m_iExplosionType, gameObject, 1.0f, 0);

            // Each hit ends the bullet, so it strikes at most one fish.
            Explode();

            Finished();
        }
    }
}
