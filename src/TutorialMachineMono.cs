/*
 * Shows a highlight object while TutorialCtrl reports that guidance is needed, and hides it when a
 * switch-off event arrives.
 */
using UnityEngine;

public class TutorialMachineMono : MonoBehaviour {
    public Transform m_TutorialObj;

    /// <summary>
    /// Not a Unity message, so other code must call it; it subscribes only when guidance is needed
    /// and otherwise just hides the object.
    /// </summary>
    public void CheckTutorial() {
        if (TutorialCtrl.Instance.IsNeedTutorialMode()) {
            DoTutorial();
        }
        else {
            if (m_TutorialObj != null) {
                 m_TutorialObj.gameObject.SetActive(false);
            }
        }
    }

    void DoTutorial() {
        // 開啟 指引用的閃光
        if (m_TutorialObj != null) {
            m_TutorialObj.gameObject.SetActive(true);
        }

        if (TutorialCtrl.Instance != null) {
            TutorialCtrl.Instance.OnTutorialSwitch += TutorialSwitch;
        }
    }

    /// <summary>
    /// Only switch-off events act; the handler then unsubscribes itself, so later switch-on events
    /// are not heard. OnDisable also unsubscribes.
    /// </summary>
    void TutorialSwitch(bool _isOn) {
        if (!_isOn) {
            if (m_TutorialObj != null) {
                m_TutorialObj.gameObject.SetActive(false);
            }

            if (TutorialCtrl.Instance != null) {
                TutorialCtrl.Instance.OnTutorialSwitch -= TutorialSwitch;
            }
        }
    }

    void OnDisable() {
        if (TutorialCtrl.Instance != null) {
            TutorialCtrl.Instance.OnTutorialSwitch -= TutorialSwitch;
        }
    }
}
