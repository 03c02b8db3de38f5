/*
 * Holds the notification on/off switch in a shared instance. Setting it notifies a listener,
 * updates the value and saves it locally.
 */
using UnityEngine;

public class NotificationCtrl {
    private static NotificationCtrl _Instance = new NotificationCtrl();
    
    private bool m_SoundSwitch = true;

    /// <summary>
    /// 當切換是否開啟通知時呼叫，參數代表是否開啟
    /// </summary>
    /// <param name="_isOn">If set to <c>true</c> is on.</param>
    public delegate void NotificationSwitchCtelDelegate(bool _isOn);
    public NotificationSwitchCtelDelegate OnNotificationSwitchCtelDelegate;

    private NotificationCtrl()
    {
    }

    public static NotificationCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    public bool SoundSwitch
    {
        get
        {
            return m_SoundSwitch;
        }
        set
        {
            // The listener runs before the field changes, so reading SoundSwitch inside it returns
            // the old value.
            if (OnNotificationSwitchCtelDelegate != null)
                OnNotificationSwitchCtelDelegate(value);
            m_SoundSwitch = value;
            // Saved as 1 for on and 0 for off.
            Local.SetInt(SaveType.NOTIFY_SET, System.Convert.ToInt16(m_SoundSwitch));
        }
    }
}
