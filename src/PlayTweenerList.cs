/*
 * Plays the UITweener components on this object one at a time, in the order GetComponents returns
 * them. Awake collects them and starts the first through OnPlay. Each later OnPlayNext call starts
 * the next one and advances m_iIndex. OnPlay restarts from the first.
 */
using UnityEngine;

public class PlayTweenerList : MonoBehaviour
{
    UITweener[] m_TweenScaleAry = null;
    int m_iIndex = 0;

    private void Awake()
    {
        m_TweenScaleAry = gameObject.GetComponents<UITweener>();

        if (m_TweenScaleAry == null)
        {
            Debug.LogError("ERROR");
        }
        else
        {
            OnPlay();
        }
    }

    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }

    public void OnPlay()
    {
        m_iIndex = 0;
        OnPlayNext();
    }

    public void OnPlayNext()
    {
        if (m_TweenScaleAry == null)
        {
            return;
        }

        if (m_iIndex < m_TweenScaleAry.Length)
        {
            if (m_TweenScaleAry[m_iIndex] != null)
            {
                m_TweenScaleAry[m_iIndex].enabled = true;
                m_TweenScaleAry[m_iIndex].Play();
                Debug.LogError("m_Tween[" + m_iIndex + "]: " + m_TweenScaleAry[m_iIndex].gameObject.name + " Active");
                // The index moves only after a successful play, so calls past the end of the array
                // do nothing.
                m_iIndex++;
            }
            else
            {
                Debug.LogError("ERROR");
            }
        }
    }

    public void OnButtonX()
    {
        gameObject.SetActive(false);
    }
}
