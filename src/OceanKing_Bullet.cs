using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using UnityEngine;

/// <summary>
/// A bullet of the OceanKing table: flies along its up axis at Speed, bounces off the screen edges,
/// and on touching a fish stops and opens its explosion, which reports the fish it catches.
/// </summary>
public class OceanKing_Bullet : MonoBehaviour
{
    public OceanKing.BulletType Type;
    public float Speed = 600f;
    public string ID;
    /// <summary>Gun (seat) index of the shooter.</summary>
    public int Index;
    public int Bet;

    // Screen edges the bullet bounces off, as for the lock beam.
    protected float m_Left = -500 - 110;
    protected float m_Right = 500 + 110;
    protected float m_Up = 370 + 40;
    protected float m_Down = -375 - 35;
    protected bool m_IsFlying;

    public void Init(Vector3 initPos, int gunIndex, string id, int bet)
    {
        ID = id;
        Index = gunIndex;
        Bet = bet;
        m_IsFlying = true;
        OceanKing_Explosion explosion = GetComponentInChildren<OceanKing_Explosion>(true);
        if (explosion != null)
        {
            explosion.gameObject.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if (m_IsFlying)
        {
            Fly(Time.deltaTime);
        }
    }

    /// <summary>Moves along up and mirrors the heading at an edge; true when it bounced.</summary>
    protected bool Fly(float dt)
    {
        Vector3 p = transform.localPosition + transform.up * Speed * dt;
        Vector3 angles = transform.localEulerAngles;
        bool bounced = false;
        if (p.x < m_Left || p.x > m_Right)
        {
            angles.z = -angles.z;
            p.x = Mathf.Clamp(p.x, m_Left, m_Right);
            bounced = true;
        }
        if (p.y < m_Down || p.y > m_Up)
        {
            angles.z = 180f - angles.z;
            p.y = Mathf.Clamp(p.y, m_Down, m_Up);
            bounced = true;
        }
        transform.localPosition = p;
        if (bounced)
        {
            transform.localEulerAngles = angles;
        }
        return bounced;
    }

    protected static Fish2D FishOf(Collider2D collider)
    {
        if (collider.tag != "Fish")
        {
            return null;
        }
        Transform owner = collider.name == "DragonCollider" ? collider.transform.parent.parent : collider.transform.parent;
        return owner != null ? owner.GetComponent<Fish2D>() : null;
    }

    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        if (!m_IsFlying || FishOf(collider) == null)
        {
            return;
        }
        m_IsFlying = false;
        OceanKing_Explosion explosion = GetComponentInChildren<OceanKing_Explosion>(true);
        if (explosion != null)
        {
            explosion.Bullet = transform;
            explosion.IsEnd = false;
            explosion.gameObject.SetActive(true);
        }
    }
}

/// <summary>
/// The electric gun's beam of a feature: passes through every fish it touches and, when it leaves
/// the screen, reports them all at once for the feature, then goes back to its pool.
/// </summary>
public class OceanKing_EletricBullet : OceanKing_Bullet
{
    public string FeatureID;
    readonly List<int> m_FishID = new List<int>();

    public void Init(string id, int gunIndex, string featureID)
    {
        Init(Vector3.zero, gunIndex, id, 0);
        FeatureID = featureID;
        m_FishID.Clear();
    }

    protected override void Update()
    {
        if (!m_IsFlying)
        {
            return;
        }
        Vector3 p = transform.localPosition + transform.up * Speed * Time.deltaTime;
        transform.localPosition = p;
        if (p.x < m_Left || p.x > m_Right || p.y < m_Down || p.y > m_Up)
        {
            m_IsFlying = false;
            OceanKing_WeaponSystem.Instance.ExplosionFeatureBullet(ID, (int)OceanKing.BulletType.ELETRIC, new List<int>(m_FishID), Index, FeatureID);
            Unload();
        }
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        Fish2D fish = FishOf(collider);
        if (m_IsFlying && fish != null && !m_FishID.Contains(fish.sid))
        {
            m_FishID.Add(fish.sid);
            FishMaintainer.Instance.FishHitByServerID(fish.sid, Index);
        }
    }

    protected void Unload()
    {
        string pool = Index == PlayerInfoManager.Instance.m_iSeatID ? "BulletPool_01" : "BulletPool_02";
        PathologicalGames.SpawnPool spawnPool;
        if (PathologicalGames.PoolManager.Pools.TryGetValue(pool, out spawnPool) && spawnPool.IsSpawned(transform))
        {
            spawnPool.Despawn(transform);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

/// <summary>
/// The drill of a drill-crab feature: bounces around the screen for Bounces bounces, collecting the
/// fish it drills through, then reports them for the feature (stage 0) and goes back to its pool.
/// </summary>
public class OceanKing_DrillBullet : OceanKing_EletricBullet
{
    public int Bounces = 5;
    int m_BouncesLeft;
    readonly List<int> m_Drilled = new List<int>();

    public void Init(Vector3 initPos, int gunIndex, string id, int bet, string featureID)
    {
        Init(initPos, gunIndex, id, bet);
        FeatureID = featureID;
        m_BouncesLeft = Bounces;
        m_Drilled.Clear();
    }

    protected override void Update()
    {
        if (!m_IsFlying)
        {
            return;
        }
        if (Fly(Time.deltaTime) && --m_BouncesLeft <= 0)
        {
            m_IsFlying = false;
            OceanKing_WeaponSystem.Instance.ExplosionFeatureBullet(ID, (int)Type, new List<int>(m_Drilled), Index, FeatureID);
            Unload();
        }
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        Fish2D fish = FishOf(collider);
        if (m_IsFlying && fish != null && !m_Drilled.Contains(fish.sid))
        {
            m_Drilled.Add(fish.sid);
            FishMaintainer.Instance.FishHitByServerID(fish.sid, Index);
        }
    }
}
