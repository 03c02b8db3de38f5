/*
 * Shows the device's local time as hours and minutes on a clock label, rewritten once a second by
 * a coroutine started in Start that loops until Unity stops it.
 */
using UnityEngine;
using System.Collections;
using System;

public class TopBarShowTips : MonoBehaviour {

    public UILabel m_ClockLabel;
    public UILabel m_ServerClockLabel;
    void Start() {
        StartCoroutine(Co_Update());
    }

    void SetServerClock() {
        m_ServerClockLabel = Instantiate(m_ClockLabel);
        m_ServerClockLabel.transform.SetParent(m_ClockLabel.transform.parent, false);
        m_ServerClockLabel.transform.localPosition = new Vector3(101.3f, m_ClockLabel.transform.localPosition.y, m_ClockLabel.transform.localPosition.z);
        m_ServerClockLabel.alignment = NGUIText.Alignment.Left;
        m_ServerClockLabel.AssumeNaturalSize();
        m_ServerClockLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
    }

    IEnumerator Co_Update() {
        while (true) {
            // DateTime.Now follows the device clock and time zone, and "HH:mm" gives 24-hour form,
            // e.g. 14:05; with the one-second wait a minute change shows within about a second.
            m_ClockLabel.text = DateTime.Now.ToString("HH:mm");
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator Co_ServerClockUpdate() {
        while (true) {
            m_ServerClockLabel.text = "[00ff00]" + RealTimeSinceStartUp.Instance.GetServerDateTime().ToString("HH:mm:ss");
            yield return new WaitForSeconds(1);
        }
    }
}
