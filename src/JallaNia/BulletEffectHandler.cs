using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The net (explosion) a bullet opens where it hits: the gun's explosion prefab from the gun table
    /// (by the bullet's gun id), scaled to the net size, turned with the bullet when rotateType is 1,
    /// and returned to the effect pool after LifeTime seconds.
    /// </summary>
    public class BulletEffectHandler
    {
        static BulletEffectHandler m_Instance;
        public static BulletEffectHandler Instance { get { return m_Instance ?? (m_Instance = new BulletEffectHandler()); } }

        public float LifeTime = 1f;

        public void CreateEffect(int explosionType, GameObject bullet, float netSize, int rotateType)
        {
            if (SourceManager.Instance == null || bullet == null)
            {
                return;
            }
            EntityLibrary.GunTemplate gun = EntityLibrary.TableManager.GetGunTemplate((uint)explosionType);
            string name = gun != null && !string.IsNullOrEmpty(gun.ExplosionPrefabName) ? gun.ExplosionPrefabName : "Explosion" + explosionType;
            Quaternion rotation = rotateType == 1 ? bullet.transform.rotation : Quaternion.identity;
            SourceManager.Instance.SpawnEffect(name, bullet.transform.position, rotation, effect =>
            {
                if (effect == null)
                {
                    return;
                }
                effect.transform.localScale = Vector3.one * netSize;
                SourceManager.Instance.EffectDespawn(effect, LifeTime, true);
            });
        }
    }
}
