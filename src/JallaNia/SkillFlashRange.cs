/*
 * Sits under a flash fish and, when SendFishes is called, collects attackable fish sids within a
 * fixed radius of its position. It sends them through SkillSystem.SendRangeFishes as the flash
 * skill's range. Awake binds it to the parent Fish2D and switches the object off if there is none.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillFlashRange : MonoBehaviour
    {
        Fish2D m_FlashFish;
        SkillSystem m_SkillSystem;
        FishMaintainer m_FishMaintainer;

        float m_SendTime = -1;
        const float SEARCH_INTERVAL = 1.0f;
        /// <summary>
        /// The most fish the range query may return, passed to GetRangeAttackableID.
        /// </summary>
        int m_MaxFishes = 10;
        /// <summary>
        /// The search radius around this object's position that is passed to the range query.
        /// </summary>
        const float COLLIDER_RADIUS = 472.8f;

        private void Awake()
        {
            m_FlashFish = GetComponentInParent<Fish2D>();
            if (m_FlashFish == null)
            {
                Debug.LogError("SkillFlashRange Fish2D is null!");
                gameObject.SetActive(false);
                return;
            }
            m_FishMaintainer = FishMaintainer.Instance;
            m_SkillSystem = ValriZo.GameClient.Instance.getSkillSystem();
        }
        
        /// <summary>
        /// Sends nothing while the flash fish cannot be attacked or when the query finds no fish.
        /// The flash fish's own sid is removed after that check, so a result that held only the
        /// flash fish is still sent, as an empty array.
        /// </summary>
        public void SendFishes()
        {
            if (!m_FlashFish.IsAttackable())
                return;
            if(m_SkillSystem != null)
            {
                List<int> _AttackableFishes = m_FishMaintainer.GetRangeAttackableID(transform.position, COLLIDER_RADIUS, m_MaxFishes, true);
                if (_AttackableFishes.Count <= 0)
                    return;
                _AttackableFishes.Remove(m_FlashFish.sid);
                m_SkillSystem.SendRangeFishes(ESkillType.Flash, m_FlashFish.sid, _AttackableFishes.ToArray());
            }
        }
    }

}
