using System;
using UnityEngine;

/// <summary>
/// Watches the app going to the background and back: on return it tells every listener how many
/// seconds the app was away (timers catch up with it). It also keeps the reminders the game asks
/// for (special bonus ready, pass card) until the app leaves; there is no notification service
/// here, so they are logged when the app is paused.
/// </summary>
public class AppActiveStatus : MonoBehaviour
{
    private static AppActiveStatus s_monoRef = null;
    public static AppActiveStatus MonoRef { get { return s_monoRef; } }

    /// <summary>Seconds the app was in the background, told on return.</summary>
    public static VoidFloatCallBack s_DurationCallback;

    public string m_sBuildDate = string.Empty;

    private DateTime m_PauseTime;
    private bool m_bIsPaused = false;
    private DateTime m_BonusReadyTime = DateTime.MinValue;
    private bool m_bPassCardNotification = true;

    void Awake()
    {
        if (s_monoRef == null)
        {
            s_monoRef = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (s_monoRef == this)
        {
            s_monoRef = null;
        }
    }

    void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            m_bIsPaused = true;
            m_PauseTime = DateTime.UtcNow;
            if (m_BonusReadyTime > DateTime.Now)
            {
                Debug.Log("AppActiveStatus: special bonus reminder at " + m_BonusReadyTime, Debug.PrintLevel.all);
            }
            if (m_bPassCardNotification)
            {
                Debug.Log("AppActiveStatus: pass card reminder on", Debug.PrintLevel.all);
            }
        }
        else if (m_bIsPaused)
        {
            m_bIsPaused = false;
            float fDuration = (float)(DateTime.UtcNow - m_PauseTime).TotalSeconds;
            if (s_DurationCallback != null)
            {
                s_DurationCallback(fDuration);
            }
        }
    }

    /// <summary>The special bonus is ready in iSeconds.</summary>
    public void SetBonusTime(int iSeconds)
    {
        m_BonusReadyTime = DateTime.Now.AddSeconds(iSeconds);
    }

    public void SetPassCardNotification(bool bOn)
    {
        m_bPassCardNotification = bOn;
    }

    /// <summary>A copy of a loaded resource; null when the resource is no GameObject.</summary>
    public GameObject InstantiateRes(UnityEngine.Object prefab)
    {
        return prefab is GameObject ? (GameObject)Instantiate(prefab) : null;
    }
}
