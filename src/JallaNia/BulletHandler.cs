/*
 * Spawns bullet prefabs from the pool and sets them up for a seat. At Start it builds an array of
 * prefab names from the gun template table. Each CreateBullet variant maps the bullet type to an
 * index into that array, asks SourceManager to spawn the matching prefab, and in the callback
 * calls the fitting BulletModel.Init. It then places the bullet at the seat's respawn point, or at
 * a given position for drill bullets, and turns it to face the shot direction.
 */
using EntityLibrary;
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{

    public class BulletHandler : MonoBehaviour
    {
        public List<GameObject> BulletPrefabs = new List<GameObject>();

        private int PlayerID = -1;

        protected WeaponManager m_WeaponManager;

        /// <summary>
        /// Filled in table iteration order by InitBulletName, and null until then, so Start must
        /// have run before any CreateBullet call.
        /// </summary>
        private string[] BulletPrefabsName;

        // Use this for initialization
        public virtual void Start()
        {
            if (m_WeaponManager == null)
            {
                m_WeaponManager = WeaponManager.Instance;
            }
            InitBulletName();
        }

        /// <summary>
        /// Array slot i holds the prefab name of the i-th gun returned by the table's Values
        /// enumeration; GetBulletIndex relies on that same order.
        /// </summary>
        public void InitBulletName()
        {
            GenericTable<GunTemplate> _mGunTemplateTable = TableManager.GetGunTemplateTable();
            BulletPrefabsName = new string[_mGunTemplateTable.Count];
            int _index = 0;
            
            foreach (GunTemplate gun in _mGunTemplateTable.Values)
            {
                BulletPrefabsName[_index] = gun.BulletPrefabName;
                ++_index;
            }
        }

        public void Init(GameObject obj)
        {
            PlayerID = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();
        }

        /// <summary>
        /// Init runs before the position and rotation are set, so values that a bullet reads from
        /// its transform inside Init come from before the move.
        /// </summary>
        public void CreateBullet(Vector3 vShootDirection, int iSeatID, string sBulletID, int iBulletType, float fBulletLifeTime, string sFeatureID = "", GameObject Target = null)
        {
            int _BulletIndex = GetBulletIndex(iBulletType);
            
            SourceManager.Instance.SpawnBullet(BulletPrefabsName[_BulletIndex], (GameObject bulletObj) =>
            {
                BulletModel bullet = bulletObj.GetComponent<BulletModel>();

                if (bullet != null)
                {
                    if (Target!=null)
                    {
                        bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime, 17.7f, Target);
                    }
                    else
                    {
                        bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime);
                    }                
                }
                else
                {
                    Debug.LogError("BulletModel = null");
                }

                float _fAngle = 0;
                // Example: a direction of (1, 1) gives atan2(1, 1) = 45°, stored as -45 so that +y
                // is 0° and rightward angles are negative.
                _fAngle = (Mathf.Atan2(vShootDirection.x, vShootDirection.y) * Mathf.Rad2Deg);
                bulletObj.transform.position = m_WeaponManager.GetBulletRespawns(iSeatID).transform.position;
                bulletObj.transform.localRotation = Quaternion.Euler(0, 0, _fAngle * -1);
            });
        }

        /// <summary>
        /// Same as the first overload, but it uses the Init overload that takes responder.
        /// </summary>
        public void CreateBullet(Vector3 vShootDirection, int iSeatID, string sBulletID, int iBulletType, float fBulletLifeTime, System.Action responder, string sFeatureID = "", GameObject Target = null)
        {
            int _BulletIndex = GetBulletIndex(iBulletType);
            
            SourceManager.Instance.SpawnBullet(BulletPrefabsName[_BulletIndex], (GameObject bulletObj) =>
            {
                BulletModel bullet = bulletObj.GetComponent<BulletModel>();

                if (bullet != null)
                {
                    if (Target != null)
                    {
                        bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime, responder, 17.7f, Target);
                    }
                    else
                    {
                        bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime, responder);
                    }
                }
                else
                {
                    Debug.LogError("BulletModel = null");
                }

                float _fAngle = 0;
                _fAngle = (Mathf.Atan2(vShootDirection.x, vShootDirection.y) * Mathf.Rad2Deg);
                bulletObj.transform.position = m_WeaponManager.GetBulletRespawns(iSeatID).transform.position;
                bulletObj.transform.localRotation = Quaternion.Euler(0, 0, _fAngle * -1);
            });
        }
        /// <summary>
        /// Passes the ID list to the List&lt;string&gt; Init overload, which is the one that fills
        /// BulletModel.IDs.
        /// </summary>
        public void CreateBullet(Vector3 vShootDirection, int iSeatID, List<string> sBulletID, int iBulletType, float fBulletLifeTime, string sFeatureID = "", GameObject Target = null)
        {
            int _BulletIndex = GetBulletIndex(iBulletType);
            
            SourceManager.Instance.SpawnBullet(BulletPrefabsName[_BulletIndex], (GameObject bulletObj) =>
            {
                BulletModel bullet = bulletObj.GetComponent<BulletModel>();

                if (bullet != null)
                {
                    if (Target!=null)
                    {
                        bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime, 17.7f, Target);
                    }
                    else
                    {
                        bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime);
                    }
                }
                else
                {
                    Debug.LogError("BulletModel = null");
                }

                float _fAngle = 0;
                _fAngle = (Mathf.Atan2(vShootDirection.x, vShootDirection.y) * Mathf.Rad2Deg);
                bulletObj.transform.position = m_WeaponManager.GetBulletRespawns(iSeatID).transform.position;
                bulletObj.transform.localRotation = Quaternion.Euler(0, 0, _fAngle * -1);
            });
        }

        /// <summary>
        /// Spawns at fFirePos instead of the seat's respawn point and never locks a target.
        /// </summary>
        public void CreateSerialDrillBullet(Vector3 vShootDirection, int iSeatID, string sBulletID, int iBulletType, float fBulletLifeTime, Vector3 fFirePos)
        {
            int _BulletIndex = GetBulletIndex(iBulletType);
            
            SourceManager.Instance.SpawnBullet(BulletPrefabsName[_BulletIndex], (GameObject bulletObj) =>
            {
                BulletModel bullet = bulletObj.GetComponent<BulletModel>();

                if (bullet != null)
                {
                    bullet.Init(sBulletID, _BulletIndex, vShootDirection, iSeatID, fBulletLifeTime);
                }
                else
                {
                    Debug.LogError("BulletModel = null");
                }

                float _fAngle = 0;
                _fAngle = (Mathf.Atan2(vShootDirection.x, vShootDirection.y) * Mathf.Rad2Deg);
                bulletObj.transform.position = fFirePos;
                bulletObj.transform.localRotation = Quaternion.Euler(0, 0, _fAngle * -1);
            });
        }

        /// <summary>
        /// A type below the array length is used directly as the index. A larger type is taken as a
        /// gun Level and mapped to that gun's position in the table. Example: with 5 guns and type
        /// 30, the scan returns 2 if the third gun has Level 30.
        /// </summary>
        private int GetBulletIndex(int iBulletType)
        {
            int _BulletIndex = iBulletType;

            if (iBulletType >= BulletPrefabsName.Length)
            {
                _BulletIndex = 0;
                GenericTable<GunTemplate> _mGunTemplateTable = TableManager.GetGunTemplateTable();

                foreach (GunTemplate gun in _mGunTemplateTable.Values)
                {
                    if (iBulletType == gun.Level)
                    {
                        return _BulletIndex;
                    }

                    ++_BulletIndex;
                }
            }

            return _BulletIndex;
        }
    }
}
