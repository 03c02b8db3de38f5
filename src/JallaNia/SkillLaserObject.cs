/*
 * Handles the laser skill's network messages and keeps a list of the laser skills in play. The
 * constructor registers handlers for "sk_laser", "sk_shoot" and "sk_hit" with the skill system and
 * subscribes to its skill-destroy event. A laser broadcast updates the seat's gem display and adds
 * a laser skill; its callback configures the skill, starts it and stores it in m_Skills. Shoot
 * broadcasts from other seats look up that seat's laser in m_Skills and retarget it, and hit
 * broadcasts go to the weapon system. SendHit and SendShoot build the outgoing payloads, and
 * lasers leave the list through the destroy event or RemoveLaser.
 */
using System.Collections.Generic;
using ValriZo;
using UnityEngine;

namespace JallaNia
{
    public class SkillLaserObject
    {
        #region SERIALIZEFIELD
        #endregion

        #region PRIVATEFIELD
        private GameClient m_GameClient;
        private GameSystem m_GameSystem;
        private SkillSystem m_SkillSystem;
        /// <summary>
        /// Used only as a source of JSON key names for the hit payload in SendHit.
        /// </summary>
        private WeaponData m_WeaponData = new WeaponData();
        #endregion

        #region PUBLICPROPETRY
        /// <summary>
        /// Filled by the AddSkill callback in OnInfoReceive and emptied by OnDestroySkill and
        /// RemoveLaser; DoSkillWhenShoot searches it by seat.
        /// </summary>
        public ALLAVEX.DynamicList<SkillLaser> m_Skills;
        #endregion

        #region PUBLICMETHOD
        public SkillLaserObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_GameClient = m_Client;
            m_SkillSystem = SkillSys;
            // Fetched once so OnGetShootReceive can compare seats with the main player's seat.
            m_GameSystem = m_GameClient.getGameSystem();

            m_Skills = new ALLAVEX.DynamicList<SkillLaser>();
            // The handlers read m_Skills and m_GameSystem, so both are set before registering.
            SetRegister();
        }

        #endregion


        #region PRIVATEMETHOD
        private void SetRegister()
        {
            m_SkillSystem.Register("sk_laser", OnInfoReceive);
            m_SkillSystem.Register("sk_shoot", OnGetShootReceive);
            m_SkillSystem.Register("sk_hit", OnFishHitReceive);

            // Without this subscription, lasers the skill system ends would stay in m_Skills and
            // could be found by later shoot broadcasts.
            m_SkillSystem.Event_SkillDestroy += OnDestroySkill;
        }
        #endregion

        #region CALLBACK
        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnLaserReceive] Data is NULL.");
                return;
            }

            ESkillType SkillType = ESkillType.Laser;
            float LimitTime = JsonData.ToFloat("time");
            int Seat = JsonData.ToInt("seat");
            float speed = JsonData.ToFloat("speed");
            float fShootGap = WeaponManager.Instance.m_fShootGap;
            // The attack value is the shoot gap divided by the broadcast speed; for example, a gap
            // of 0.2 and a speed of 2 give 0.1.
            float _Speed = fShootGap / speed;
            int LostGems = JsonData.ToInt("gem");

            PlayerUIManager.Instance.SetUIPlayerGem(Seat, LostGems);

            //--------------------------- Add Skill ---------------------------
            m_SkillSystem.AddSkill(SkillType, Seat, LimitTime, 1, (Skill) =>
            {
                SkillLaser LaserSkill = Skill as SkillLaser;
                LaserSkill.ShowSign(1, true);
                LaserSkill.SetAttackData(_Speed);
                LaserSkill.UseSkill();
                // Adding it here lets later "sk_shoot" broadcasts for this seat find the laser.
                m_Skills.Add(LaserSkill);
            });
        }
        
        public void SendHit(int SeatID, string BulletID, List<int> FishIDs)
        {           
            JSON JsonData = new JSON();
            // Keys come from m_WeaponData here, while SendShoot uses literal keys.
            JsonData[m_WeaponData.id] = BulletID;// 子弹ID。
            JsonData[m_WeaponData.seat] = SeatID;
            JsonData[m_WeaponData.fish_id_list] = FishIDs;
            m_SkillSystem.Send("sk_hit", JsonData);
        }

        public void SendShoot(int SeatID, int[] FishIDs )
        {            
            JSON JsonData = new JSON();
            JsonData["seat"] = SeatID;
            // "seat" and "fish_id" are the same keys that OnGetShootReceive reads back.
            JsonData["fish_id"] = FishIDs;
            m_SkillSystem.Send("sk_shoot", JsonData);
        }
        
        public void OnGetShootReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnGetShootReceive] Data is NULL.");
                return;
            }
            
            int Seat = JsonData.ToInt("seat");
            int[] FishIDs = JsonData.ToArray<int>("fish_id");
            // Shots from the main player's own seat are ignored, so only other seats' lasers are
            // retargeted from broadcasts.
            if(Seat!= m_GameSystem.getMainPlayerSeat())
                DoSkillWhenShoot(Seat, FishIDs);
        }

        private void DoSkillWhenShoot(int SeatID, int[] FishIDs)
        {
            // Takes the first laser registered for the seat; if there is none, the error is logged
            // and the shot is dropped.
            SkillLaser Laser = m_Skills.Find(s => s.SeatID == SeatID);
            if (Laser == null)
            {
                Debug.LogError("[Skill][sk_shoot] SkillLaser" + SeatID + " is NULL!");
                return;
            }
            // Only the first fish ID in the broadcast is used as the target.
            int FishID = FishIDs[0];
            GameObject Fish = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishObjectBySID(FishID);
            if(Fish == null)
            {
                Debug.LogWarning("[Skill][sk_shoot]SkillLaser" + SeatID + " doesn't find Fish " + FishID + " !");
                // If the fish is not found, the code falls back to a targetable odds fish; if
                // there is none, Fish stays null and OnChangeLockedFish receives null.
                UnitySteer2D.Behaviors.Fish2D OddsFish = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetTargetableOddsFish();
                // 如果有話費者魚，就以這個為主
                if (OddsFish != null)
                {
                    Fish = OddsFish.gameObject;
                }
            }

            Laser.OnChangeLockedFish(Fish);
        }

        public void OnFishHitReceive(JSON data)
        {
            // The hit payload is passed unchanged to the system registered as "weapon".
            WeaponSystem weaponSystem = ((WeaponSystem)m_GameClient.getSystem("weapon"));
            weaponSystem.onBlast(data);
        }
        
        private void OnDestroySkill(SkillModel Skill, int SeatID)
        {
            SkillLaser LaserSkill = Skill as SkillLaser;
            if(LaserSkill == null)
            {
                return;
            }

            // Any SkillModel that is not a SkillLaser is ignored by the cast check above.
            m_Skills.Remove(LaserSkill);
        }

        public void RemoveLaser(SkillModel Skill)
        {
            SkillLaser LaserSkill = Skill as SkillLaser;
            if (LaserSkill == null)
            {
                return;
            }

            // Does the same removal as OnDestroySkill but is called directly instead of through
            // the event.
            m_Skills.Remove(LaserSkill);
        }
        #endregion
    }
}
