/*
 * Hides each listed GameObject and disables each listed Animator whenever this component is
 * enabled. It then starts one coroutine per entry that turns that item back on after its own delay
 * in seconds. Entries whose reference is null are skipped.
 */
using UnityEngine;
using System.Collections;

/*
 * 讓一個物件隔幾秒做隱藏和顯示的動作
 * 但是第一幀先做物件的隱藏
 */

public class DelayActiveObj : MonoBehaviour
{
    [SerializeField]
    public GameObjectOption[] m_GameObjectOptionAry;
    [SerializeField]
    public AnimatorOption[] m_AnimatorOptionAry;
    [System.Serializable]
    public class GameObjectOption
    {
        public GameObject m_Gobj;
        public float m_fDelayTime;
    }
    [System.Serializable]
    public class AnimatorOption
    {
        public Animator m_Animator;
        public float m_fDelayTime;
    }
    // Use this for initialization
    void Start ()
    {
    }
	void OnEnable ()
    {
        for (int i = 0; i < m_GameObjectOptionAry.Length; i++)
        {
            if (m_GameObjectOptionAry[i].m_Gobj != null)
            {
                m_GameObjectOptionAry[i].m_Gobj.SetActive(false);
                // WaitForSeconds runs on scaled time. If this GameObject is deactivated before the
                // delay ends, the coroutine stops and the item stays off until the next OnEnable.
                StartCoroutine(DelayActive(m_GameObjectOptionAry[i].m_Gobj, m_GameObjectOptionAry[i].m_fDelayTime));
            }
        }
        for (int i = 0; i < m_AnimatorOptionAry.Length; i++)
        {
            if (m_AnimatorOptionAry[i].m_Animator != null)
            {
                m_AnimatorOptionAry[i].m_Animator.enabled = false;
                StartCoroutine(DelayActive(m_AnimatorOptionAry[i].m_Animator, m_AnimatorOptionAry[i].m_fDelayTime));
            }
        }
    }
    IEnumerator DelayActive(object m_Obj, float m_fDelayTime)
    {
        yield return new WaitForSeconds(m_fDelayTime);
        // The item's exact runtime type picks which switch to flip, so one coroutine serves both
        // option lists.
        if(m_Obj.GetType() == typeof(GameObject))
        {
            var Gobj = (GameObject)m_Obj;
            Gobj.SetActive(true);
        }
        if (m_Obj.GetType() == typeof(Animator))
        {
            var Anima = (Animator)m_Obj;
            Anima.enabled = true;
        }
    }
}
