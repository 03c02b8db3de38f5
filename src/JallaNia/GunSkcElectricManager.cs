/*
 * Switches m_ShootRace on or off through SetRaceActive, and does nothing when no object is
 * assigned.
 */
using UnityEngine;

namespace JallaNia
{
    public class GunSkcElectricManager : GunManager
    {
        public GameObject m_ShootRace;

        public void SetRaceActive(bool bActive)
        {
            if(m_ShootRace != null)
            {
                m_ShootRace.SetActive(bActive);
            }
        }
    }
}
