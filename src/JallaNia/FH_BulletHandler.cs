/*
 * Spawns gun bullets through SourceManager and aims them. InitBulletName copies each gun
 * template's bullet prefab name into an array sized to the template table. CreateBullet requests a
 * "Bullet_Gun001" object, and its callback initialises the BulletModel at speed 17.7 and rotates
 * the object to face the shot direction.
 */
using System.Collections.Generic;
using UnityEngine;
using ValriZo;

namespace JallaNia
{
    public class FH_BulletHandler : MonoBehaviour
    {
        public List<GameObject> BulletPrefabs = new List<GameObject>();
        string[] BulletPrefabsName;

        public void InitBulletName()
        {
            EntityLibrary.GenericTable<EntityLibrary.GunTemplate> table = EntityLibrary.TableManager.GetGunTemplateTable();
            // The array length matches the table count, so the index used in the foreach below
            // stays in range.
            BulletPrefabsName = new string[table.Count];

            int i = 0;
            foreach (EntityLibrary.GunTemplate entity in table.Values)
            {
                BulletPrefabsName[i] = entity.BulletPrefabName;
                i++;
            }
        }
        public void CreateBullet(Vector3 vShootDirection, int iSeatID, string sBulletID, int iBulletType, float fBulletLifeTime, string sFeatureID = "", GameObject Target = null)
        {
            int index = 0;

            SourceManager.Instance.SpawnBullet("Bullet_Gun001", (bulletObj) =>
            {

                BulletModel bulletModel = bulletObj.GetComponent<BulletModel>();
                if (bulletModel != null)
                {
                    if (Target != null)
                    {
                        bulletModel.Init(sBulletID, index, vShootDirection, iSeatID, fBulletLifeTime, 17.7f, Target);
                    }
                    else
                    {

                        bulletModel.Init(sBulletID, index, vShootDirection, iSeatID, fBulletLifeTime, 17.7f, null);
                    }
                }
                else
                {
                    Debug.LogError("BulletModel = null");
                }

				float rotate = 0;
                // Atan2(x, y) measures the angle clockwise from the +Y axis. For direction (1, 0)
                // it gives 90 degrees, and negating it gives a -90 Z rotation, so a sprite drawn
                // pointing up ends up pointing right.
                rotate = Mathf.Atan2(vShootDirection.x, vShootDirection.y) * 180 / 3.14159265f;
                bulletObj.transform.localRotation = Quaternion.Euler(0, 0, rotate * -1);
            });
        }
    }
}
