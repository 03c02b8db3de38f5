/*
 * Finds and loads drill gun assets for a seat. SetDrillWeapon looks up the drill gun's level in
 * the gun template table and passes the seat's existing gun object for that level to the callback.
 * WaitForData and SetDrillWeaponPrefab check each frame until the asynchronous weapon and bullet
 * loads have filled m_DrillWeapon and m_DrillBullet. SetDrillWeaponPrefab then instantiates the
 * weapon under the seat's weapon parent.
 */
using System.Collections;
using System.Collections.Generic;
using EntityLibrary;
using UnityEngine;

namespace JallaNia
{

    public class WeaponDrill : MonoBehaviour
    {
        WeaponManager m_WeaponManager;
        GameObject m_DrillWeapon;
        GameObject m_DrillBullet;


        // Use this for initialization
        void Start()
        {

        }
        /// <summary>
        /// Must be called before SetDrillWeapon or SetDrillWeaponPrefab, because both use
        /// m_WeaponManager.
        /// </summary>
        public void Init(WeaponManager weapon)
        {
            m_WeaponManager = weapon;
        }

        public void SetDrillWeapon(int iSeatID, System.Action<GameObject, GameObject> OnSetDrillWeapon)
        {
            m_DrillWeapon = null;
            m_DrillBullet = null;
            int level = -1;
            GenericTable<GunTemplate> _T = TableManager.GetGunTemplateTable();
            // If several templates use the GunDrill prefab, the last one enumerated sets the
            // level.
            foreach (GunTemplate item in _T.Values)
            {
                if (item.PrefabName == "GunDrill")
                {
                    level = (int)item.Level;
                }
            }
            // With no drill template, the callback is never invoked.
            if (level == -1)
            {
                Debug.LogError("Get drill weapon fail");
                return;
            }
            if (OnSetDrillWeapon != null)
            {
                // The second argument, the bullet, is always passed as null here.
                OnSetDrillWeapon(m_WeaponManager.m_WeaponUIManager[iSeatID].GetGunObject(level), null);

            }
        }

        private IEnumerator SetDrillWeaponPrefab(int iSeatID, System.Action<GameObject, GameObject> OnSetDrillWeapon)
        {
            // Only waits. The loads must already have been started by GetDrillWeapon and
            // GetDrillBullet, as WaitForData does.
            while (m_DrillWeapon == null || m_DrillBullet == null)
            {
                yield return null;
            }

            //create Drill weapon 
            GameObject DrillWeapon = GameObject.Instantiate(m_DrillWeapon) as GameObject;
            DrillWeapon.transform.parent = m_WeaponManager.GetWeaponParent(iSeatID).transform;
            DrillWeapon.transform.localScale = Vector3.one;
            DrillWeapon.transform.localPosition = Vector3.zero;
            DrillWeapon.transform.rotation = new Quaternion(0, 0, 0, 0);
            DrillWeapon.SetActive(true);
            // Hides the seat's weapon skins once the drill weapon is active.
            m_WeaponManager.DisableAllWeaponSkin(iSeatID);

            if (OnSetDrillWeapon != null)
            {
                OnSetDrillWeapon(DrillWeapon, null);
            }
        }

        private IEnumerator WaitForData()
        {
            int count = 0;
            GetDrillWeapon();
            GetDrillBullet();
            while (m_DrillWeapon == null || m_DrillBullet == null)
            {
                count++;
                yield return null;
            }
            Debug.Log("Wait for " + count + " frames to get drill data", Debug.PrintLevel.all);
        }

        private void GetDrillWeapon()
        {
            SourceManager.Instance.LoadWeapon("Gun_Drill", (obj) =>
            {
                m_DrillWeapon = obj;
            });
        }

        private void GetDrillBullet()
        {
            SourceManager.Instance.LoadWeapon("Bullet_Drill", (obj) =>
            {
                m_DrillBullet = obj;
            });
        }
    }
}
