/*
 * Handles a locked lightning shot. Init records the target fish and the gun, reports one explosion
 * for that fish's server ID at once, and marks the fish as hit. On every physics step after that,
 * the script closes the gun's lock weapon once the thunder end point leaves a fixed rectangle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;


public class OceanKing_LockBullet : MonoBehaviour 
{
    public GameObject ThunderStart;
    public GameObject ThunderEnd;
    public GameObject ThunderBody;
    public GameObject BodySprite;
    public OceanKing.BulletType Type;

    public string ID;
    public int GunIndex;

	private Transform 		m_FishTrans;
	private Transform 		m_GunTrans;
	
	private float 			m_fLastTime;

    private Animator            m_Animator;
    private List<int>           m_FishID = new List<int>();

    /// <summary>
    /// Bounds in world units: x runs from -610 to 610 and y from -410 to 410.
    /// </summary>
    private int m_Left = -500 - 110;
    private int m_Right = 500 + 110;
    private int m_Up = 370 + 40;
    private int m_Down = -375 - 35;

    private float m_fDelay = -1f;

    public void Init(GameObject _Fish, Transform _GunTrans, string _BulletId, int _index)
    {
        ID = _BulletId;
        m_fLastTime     = Time.time;
        m_fDelay = 1f;
        m_FishTrans     = _Fish.transform;
        m_GunTrans      = _GunTrans;
        // The Fish2D is on the parent of the passed object; OnDisable clears this list, so a
        // reused bullet reports only its new target.
        m_FishID.Add(m_FishTrans.parent.GetComponent<Fish2D>().sid);
        OceanKing_WeaponSystem.Instance.ExplosionBullet(ID, (int)Type, m_FishID, _index);
        FishMaintainer.Instance.FishHitByServerID(m_FishTrans.parent.GetComponent<Fish2D>().sid, _index);
    }

    void Awake()
    {
        m_Animator = this.gameObject.GetComponent<Animator>();
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {
        m_FishID.Clear();
    }

    void FixedUpdate()
    {
        if (ThunderEnd.transform.position.x > m_Right ||
            ThunderEnd.transform.position.x < m_Left  ||
            ThunderEnd.transform.position.y > m_Up    ||
            ThunderEnd.transform.position.y < m_Down)
        {
            // Uses GunIndex, not the index passed to Init, and keeps calling on every step while
            // the end point stays outside the bounds.
            OceanKing_WeaponSystem.Instance.CloseLockWeapon(GunIndex);
        }
        
    }
}
