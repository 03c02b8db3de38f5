/*
 * Shows a card number with a multiplier that is the running sum of the odds of all active pre-wins
 * on the card, blinking that multiplier between two text styles. Show removes the odds of any
 * pre-wins it cancels, then adds the new one and starts the blink once. ClosePreWin stops the
 * blink, clears the sum and the id map, and hides the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G96_PrewinCardNumCtrl : MonoBehaviour
    {
        [SerializeField]private Text m_NumberText;
        [SerializeField]private Text m_MultiplierNum_L;
        [SerializeField]private Text m_MultiplierNum_N;

        private Coroutine m_ShinyMultiply;
        private double m_dCurrentMultiply;
        /// <summary>
        /// Maps each active pre-win id to the odds it added, so a later cancel can subtract exactly
        /// that amount.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, double> m_OddsByPrewinID;

        private float m_fShinyInterval = 0.3f;

        /// <summary>
        /// Example: Show(7, 5, 1, []) gives 5; Show(7, 3, 2, [1]) subtracts id 1's 5 and adds 3,
        /// giving 3. Cancel ids not in the map are ignored.
        /// </summary>
        public void Show(int _num, double _multiply, int _prewinId, int[] _cancelId)
        {
            if (m_OddsByPrewinID == null) m_OddsByPrewinID = new System.Collections.Generic.Dictionary<int, double>();
            for (int i = 0; i < _cancelId.Length; i++)
            {
                int jj = _cancelId[i];
                if (m_OddsByPrewinID.ContainsKey(jj))
                {
                    m_dCurrentMultiply -= m_OddsByPrewinID[jj];
                    m_OddsByPrewinID.Remove(jj);
                }
            }
            m_OddsByPrewinID.Add(_prewinId, _multiply);
            m_dCurrentMultiply += _multiply;
            this.gameObject.SetActive(true);
            m_NumberText.text = _num.ToString();
            // "N0" rounds to a whole number with group separators, so fractional odds are shown
            // rounded.
            m_MultiplierNum_L.text = m_dCurrentMultiply.ToString("N0");
            m_MultiplierNum_N.text = m_dCurrentMultiply.ToString("N0");
            // The blink coroutine is started only once per open cycle; repeated Show calls just
            // update the text.
            if(m_ShinyMultiply==null)
            {
                m_ShinyMultiply = StartCoroutine(ShinyMultiplyProcess());
            }
        }

        public void ClosePreWin()
        {
            if (m_ShinyMultiply != null)
            {
                StopCoroutine(m_ShinyMultiply);
                m_ShinyMultiply = null;
            }
            m_dCurrentMultiply = 0;
            m_OddsByPrewinID = null;
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loops until stopped by ClosePreWin, alternating which multiplier text is visible every
        /// m_fShinyInterval seconds.
        /// </summary>
        private IEnumerator ShinyMultiplyProcess()
        {
            while (true)
            {
                m_MultiplierNum_L.gameObject.SetActive(true);
                m_MultiplierNum_N.gameObject.SetActive(false);
                yield return new WaitForSeconds(m_fShinyInterval);
                m_MultiplierNum_L.gameObject.SetActive(false);
                m_MultiplierNum_N.gameObject.SetActive(true);
                yield return new WaitForSeconds(m_fShinyInterval);
            }
        }
    }
}
