/*
 * Holds one preset string, int, float and bool. When OnTrigger is called, it passes each of them
 * to the matching delegate if one is set, so a UI button can report a fixed value to code that has
 * subscribed.
 */
using UnityEngine;

public class ButtonEventSender : MonoBehaviour {


    public TriggerString OnTriggerString;
    public TriggerInt OnTriggerInt;
    public TriggerFloat OnTriggerFloat;
    public TriggerBool OnTriggerBool;

    public int m_iInt;
    public float m_fFloat;
    public bool m_isBool;

    public string m_sString = string.Empty;

    public void OnTrigger() {
        SendEvent();
    }

    /// <summary>
    /// Fires in the fixed order string, int, float, bool, and skips any delegate that is null.
    /// </summary>
    private void SendEvent() {
        if (OnTriggerString != null) {
            OnTriggerString(m_sString);
        }

        if (OnTriggerInt != null) {
            OnTriggerInt(m_iInt);
        }

        if (OnTriggerFloat != null) {
            OnTriggerFloat(m_fFloat);
        }

        if (OnTriggerBool != null) {
            OnTriggerBool(m_isBool);
        }
    }

    public delegate void TriggerString(string _sString);

    public delegate void TriggerInt(int _iInt);

    public delegate void TriggerFloat(float _fFloat);

    public delegate void TriggerBool(bool _isBool);
}
