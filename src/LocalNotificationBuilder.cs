using System;
using System.Collections.Generic;

/// <summary>
/// Schedules the device's local notifications by key (a key scheduled again replaces the old one).
/// There is no notification service here: the schedule is kept and logged, and nothing is shown.
/// </summary>
public class LocalNotificationBuilder
{
    private static LocalNotificationBuilder s_Ctrl = new LocalNotificationBuilder();
    public static LocalNotificationBuilder Ctrl { get { return s_Ctrl; } }

    private const string BEGINNER_GUIDE_KEY = "BeginnerGuide";
    /// <summary>The beginner-guide reminder comes a day after the player chose a guide.</summary>
    private const int BEGINNER_GUIDE_DELAY_SEC = 24 * 60 * 60;

    private class Notification
    {
        public string m_sTitle;
        public string m_sContent;
        public string m_sSmallIcon;
        public string m_sLargeIcon;
        public DateTime m_FireTime;
        public int m_iChannel;
    }

    private readonly Dictionary<string, Notification> m_Scheduled = new Dictionary<string, Notification>();

    /// <summary>Shows a notification iSeconds from now (icons may be null for the app's own).</summary>
    public void SetNotificationOnSchedule(string sKey, string sTitle, string sContent, string sSmallIcon, string sLargeIcon, int iSeconds, int iChannel)
    {
        if (!NotificationCtrl.Instance.SoundSwitch)
        {
            return;
        }
        m_Scheduled[sKey] = new Notification
        {
            m_sTitle = sTitle,
            m_sContent = sContent,
            m_sSmallIcon = sSmallIcon,
            m_sLargeIcon = sLargeIcon,
            m_FireTime = DateTime.Now.AddSeconds(iSeconds),
            m_iChannel = iChannel,
        };
        Debug.Log("LocalNotificationBuilder: " + sKey + " at " + m_Scheduled[sKey].m_FireTime + ": " + sTitle, Debug.PrintLevel.all);
    }

    public void CancleNotificationOnSchedule(string sKey, int iChannel)
    {
        m_Scheduled.Remove(sKey);
    }

    public void SetBeginnerGuideNotification()
    {
        if (!ArgsCtrl.Instance.m_isUsingLocalNotification)
        {
            return;
        }
        SetNotificationOnSchedule(BEGINNER_GUIDE_KEY, MultLang.GetText(MultLangSet.Comm, Txt.APP_NOTIFY_TITLE),
            MultLang.GetText(MultLangSet.Comm, Txt.APP_NOTIFY_CONTENT), null, null, BEGINNER_GUIDE_DELAY_SEC, 0);
    }
}
