/*
 * Switches this gun's race object and its skill-card effect objects on and off. ChangeGunEffect
 * hides every effect and shows only the one chosen by a level string, and CloseGunEffect hides
 * them all. Both index m_SkcGunEffect directly, so the array must hold at least five non-null
 * objects.
 */
using UnityEngine;

namespace JallaNia
{
    public class GunElectricManager : GunManager
    {
        public GameObject m_ShootRace;
        [Header("Skill Card Effects")]
        [SerializeField]
        private GameObject[] m_SkcGunEffect = null;

        public void SetRaceActive(bool bActive)
        {
            if(m_ShootRace != null)
            {
                m_ShootRace.SetActive(bActive);
            }
        }

        public void ChangeGunEffect(string level)
        {
            for(int i=0; i<m_SkcGunEffect.Length; i++)
            {
                m_SkcGunEffect[i].SetActive(false);
            }

            // Levels SS, S, A, B and C select elements 0 to 4, and any other string, or null,
            // falls back to element 0. For example, "A" shows element 2.
            switch (level)
            {
                case "SS":
                    { m_SkcGunEffect[0].SetActive(true); } break;
                case "S":
                    { m_SkcGunEffect[1].SetActive(true); } break;
                case "A":
                    { m_SkcGunEffect[2].SetActive(true); } break;
                case "B":
                    { m_SkcGunEffect[3].SetActive(true); } break;
                case "C":
                    { m_SkcGunEffect[4].SetActive(true); } break;
                default:
                    { m_SkcGunEffect[0].SetActive(true); } break;
            }
        }

        public void CloseGunEffect()
        {
            for (int i = 0; i < m_SkcGunEffect.Length; i++)
            {
                m_SkcGunEffect[i].SetActive(false);
            }
        }
    }
}
