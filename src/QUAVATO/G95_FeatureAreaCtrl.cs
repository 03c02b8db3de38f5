/*
 * Shows a feature value as abbreviated text in a normal and a light copy. SetTextWithAnima also
 * restarts the Animator's Collect state, while SetText only updates the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G95_FeatureAreaCtrl : MonoBehaviour {
        [SerializeField]
        private Animator m_Animator = null;
        [SerializeField]
        private Text m_NormalText = null;
        [SerializeField]
        private Text m_LightText = null;

        public void SetTextWithAnima(double Value) {
            m_NormalText.text = SlotBaseFunc.ScoreAbbr(Value, 1);
            m_LightText.text = m_NormalText.text;
            m_Animator.Play("Collect", 0, 0.0f);
        }

        public void SetText(double Value) {
            m_NormalText.text = SlotBaseFunc.ScoreAbbr(Value, 1);
            m_LightText.text = m_NormalText.text;
        }

        public Vector3 GetTextPos() {
            return m_NormalText.transform.position;
        }

        /// <summary>
        /// Returns the formatted string, not the number that was passed in.
        /// </summary>
        public string GetText() {
            return m_NormalText.text;
        }
    }
}
