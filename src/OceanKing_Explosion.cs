/*
 * Runs a pooled explosion tied to a bullet. While its 2D trigger is on, it gathers the server IDs
 * of the fish it touches and marks each one as hit. After more than three physics steps with at
 * least one fish caught, it turns the trigger off and reports the whole batch to the weapon system
 * in one call. OnEnable reads the bullet's ID and type, so Bullet must be set before the object is
 * enabled. OnDisable clears the fish list and IsEnd so the object can be reused.
 */
using System;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using UnityEngine;

public class OceanKing_Explosion : MonoBehaviour
{
    public Transform Bullet;
    public float AnimeTime = 0f;
    public bool IsEnd = false;

    private string  m_BulletId;
    private int     m_BulletType;

    private List<int>   m_FishID = new List<int>();
    /// <summary>
    /// Counts FixedUpdate steps, not seconds: it goes up by one per physics step.
    /// </summary>
    private float       m_fTriggerCountdown = 0f;
    #region Explosion Frame Event
    void OnExplosionEnd()
    {
        this.gameObject.SetActive(false);
        if (Bullet.GetComponent<OceanKing_Bullet>().Index == PlayerInfoManager.Instance.m_iSeatID)
        {
            // A trigger that is still on with no fish caught means no batch was ever sent, so the
            // bullet goes to BulletUnload instead.
            if (GetComponent<Collider2D>().enabled && m_FishID.Count <= 0)
            {
                OceanKing_WeaponSystem.Instance.BulletUnload(m_BulletId, true);
            }
            // The local seat's bullets return to one pool and every other seat's bullets to a
            // second pool.
            PathologicalGames.PoolManager.Pools["BulletPool_01"].Despawn(Bullet);
        }
        else
        {
            PathologicalGames.PoolManager.Pools["BulletPool_02"].Despawn(Bullet);
        }
    }
    #endregion

    void OnEnable()
    {
        m_BulletId      = Bullet.GetComponent<OceanKing_Bullet>().ID;
        m_BulletType    = (int)Bullet.GetComponent<OceanKing_Bullet>().Type;
        GetComponent<Collider2D>().enabled = true;
        m_fTriggerCountdown = 0f;
    }

    void FixedUpdate() 
    {
        if (IsEnd)
        {
            OnExplosionEnd();
        }

        // The counter is reset to 0 in OnEnable, so the batch is sent on the fourth step at the
        // earliest (4 > 3), which leaves time for contacts to gather.
        m_fTriggerCountdown += 1f;
        if (GetComponent<Collider2D>().enabled && 
            m_fTriggerCountdown > 3f &&
            m_FishID.Count > 0)
        {
            GetComponent<Collider2D>().enabled = false;
            OceanKing_WeaponSystem.Instance.ExplosionBullet(m_BulletId, m_BulletType, m_FishID, Bullet.GetComponent<OceanKing_Bullet>().Index);
        }
    }

    void OnTriggerEnter2D(Collider2D _Collider)
    {
        if (_Collider.tag == "Fish")
        {
            int SID = -1;
            Fish2D _fish = null;

            // The dragon's collider sits one level deeper than other fish colliders, so its Fish2D
            // is on the grandparent.
            if(_Collider.name == "DragonCollider") 
            {
                _fish = _Collider.transform.parent.parent.GetComponent<Fish2D>();
            } 
            else
            {
                _fish = _Collider.transform.parent.GetComponent<Fish2D>();
            }

            if(_fish != null) 
            {
                SID = _fish.sid;
                // A fish touched twice is stored once, but FishHitByServerID still runs on every
                // contact.
                if (!m_FishID.Contains(SID))
                {
                    m_FishID.Add(SID);
                }

                int _index = Bullet.GetComponent<OceanKing_Bullet>().Index;
                FishMaintainer.Instance.FishHitByServerID(SID, _index);
            } 
            else
            {
                Debug.LogError("Hit tag fish but no Fish Component : " + _Collider.tag + ", Name : " + _Collider.name);
            }
        }
        else
        {
            Debug.LogError("Explosion Catch Something ==> Tag : " + _Collider.tag + ", Name : " + _Collider.name);
        }
    }

    void OnDisable()
    {
        m_FishID.Clear();
        IsEnd = false;
    }
}
