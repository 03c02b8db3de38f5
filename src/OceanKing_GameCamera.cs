/*
 * Holds the game camera, reached through a singleton that is found by scene path on first use. A
 * shock call starts a timer that Update clears once the given number of seconds has passed. The
 * player's view is set by rotating this object.
 */
using UnityEngine;

public class OceanKing_GameCamera : MonoBehaviour {
	public Animator	    m_Animator;
    public Transform    m_Trans;

    private float       m_fLastTime;
    private bool        m_bDrillShock;

    /// <summary>
    /// A value of -1 means no timer is running; Update only acts on positive values.
    /// </summary>
    private float       m_fDelayTime = -1f;

    private static OceanKing_GameCamera _instance = null;
    public static OceanKing_GameCamera Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("/GameRoot/CameraTrans/").GetComponent<OceanKing_GameCamera>();
            }
            return _instance;
        }
    }

	// Use this for initialization
	void Start () 
    {
        _instance = this;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_fDelayTime > 0f)
        {
            // Once the time since the shock passes the delay, the timer is disarmed and the drill
            // flag is reset; the animator's EffectStage is not changed here.
            if (Time.time - m_fLastTime > m_fDelayTime)
            {
                m_fDelayTime = -1f;
                m_bDrillShock = false;
            }
        }
	}

    public void ShockCamera(float sTime)
    {
        m_fDelayTime    = sTime;
        m_fLastTime     = Time.time;
        m_Animator.SetInteger("EffectStage", 1);
    }

    public void ShockCameraPath(float x, float y, float sTime)
    {
        // x and y are not read; only the flag and the timer are set.
        m_bDrillShock = true;
        m_fDelayTime = sTime;
        m_fLastTime = Time.time;
    }

    public void SetPlayerCamera(Vector3 vPosition)
    {
        // The vector is used as Euler angles in degrees, not as a position.
        this.transform.localRotation = Quaternion.Euler(vPosition);
    }
}
