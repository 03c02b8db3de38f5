/*
 * Shows dice fragment progress: a "count/needed" label for the partial roll and a "RollTimes"
 * label with the number of full rolls available. Init stores the FragmentInfo and sets both
 * labels. ConsumeHintShow overwrites the stored counts after a roll, redraws the labels and
 * replays the roll label's scale pulse. FragmentInfo keeps the counts as doubles, filled from JSON
 * or set directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Monopoly.UI
{
    public class DiceFragment : MonoBehaviour
    {
        public UILabel m_DiceFragmentCountLabel;
        public MultLangBehaviour m_RollTimesMLB;
        public TweenScale m_RollTimesTS;

        [Header("擲骰顯示扣除金幣表演時間長")]
        public float m_ConsumeHintDuration;

        /// <summary>
        /// Format template read from the RollTimes label in Awake. Awake then hides the label until
        /// Init gives it text.
        /// </summary>
        private string m_RollTimesStr = string.Empty;
        private FragmentInfo m_FragmentInfo;
        


        public bool CanRollNextRound
        {
            // True when at least one full roll's worth of fragments is held; Init must have run
            // first.
            get{ return m_FragmentInfo.fragmentCount >= m_FragmentInfo.fragmentConsume; }
        }


        public void UITesting_InitFragment(JSON _data)
        {
            FragmentInfo _passStartFragmentInfo = new FragmentInfo();
            _passStartFragmentInfo.JsonToPassStartFragmentInfoParser(_data);
            Init(_passStartFragmentInfo);
        }

        public void UITesting_ConsumeHintShow(JSON _data)
        {
            StartCoroutine(ConsumeHintShow(_data.ToInt("current_fragment_count"), _data.ToInt("fragment_consume")));
        }

        public void Awake()
        {
            m_RollTimesStr = m_RollTimesMLB.FindLabel("RollTimes").text;
            m_RollTimesMLB.FindLabel("RollTimes").alpha = 0.0f;
        }

        public void Init(FragmentInfo _fragmentInfo)
        {
            m_FragmentInfo = _fragmentInfo;

            // Shows the remainder toward the next roll; with 7 fragments at 3 per roll this reads
            // 1/3.
            m_DiceFragmentCountLabel.text = string.Format("{0}/{1}",
                                                          (m_FragmentInfo.fragmentCount % m_FragmentInfo.fragmentConsume),
                                                          m_FragmentInfo.fragmentConsume);
            // Full rolls are the floored quotient, so 7 at 3 per roll gives 2.
            m_RollTimesMLB.FindLabel("RollTimes").text = string.Format(m_RollTimesStr, Mathf.FloorToInt((float)(m_FragmentInfo.fragmentCount / m_FragmentInfo.fragmentConsume)).ToString());

            m_RollTimesMLB.FindLabel("RollTimes").alpha = 1.0f;
        }
        /// <summary>
        /// _FragmentConsume must be non-zero, because the integer remainder and division throw on
        /// zero. The shared FragmentInfo is updated in place, so CanRollNextRound reflects the new
        /// counts, and the coroutine ends after one frame.
        /// </summary>
        public IEnumerator ConsumeHintShow(int _currentFragmentCount, int _FragmentConsume)
        {
            //1.Update FragmentInfo
            m_FragmentInfo.SetFragmentData(_currentFragmentCount, _FragmentConsume);

            //2.Update UI Hint
            m_DiceFragmentCountLabel.text = string.Format("{0}/{1}",
                                                          (_currentFragmentCount % _FragmentConsume),
                                                          _FragmentConsume);
            m_RollTimesMLB.FindLabel("RollTimes").text = string.Format(m_RollTimesStr, Mathf.FloorToInt((float)(_currentFragmentCount / _FragmentConsume)).ToString());

            m_RollTimesMLB.FindLabel("RollTimes").alpha = 1.0f;

            if (m_RollTimesTS != null)
            {
                // Rewinding lets the pulse replay on every consume.
                m_RollTimesTS.ResetToBeginning();
                m_RollTimesTS.PlayForward();
            }



            yield return null;
        }

        public void OnCountDownOverCallback()
        {
            Debug.Log("Run OnCountDownOverCallback", Debug.PrintLevel.all);
        }
    }

    public class FragmentInfo
    {
        /// <summary>
        /// Stored as doubles though parsed from ints, so Init's division can give a fraction, which
        /// it floors.
        /// </summary>
        private double m_fragmentCount;
        private double m_fragmentConsume;

        public double fragmentCount { get { return m_fragmentCount;} }
        public double fragmentConsume { get { return m_fragmentConsume;} }

        public void SetFragmentData(double _count, double _consume)
        {
            m_fragmentCount = _count;
            m_fragmentConsume = _consume;
        }

        public void JsonToPassStartFragmentInfoParser(JSON _jsonData)
        {
            // Each key is read only when present. A missing key keeps the previous value, which is
            // zero on a new instance.
            if (_jsonData.fields.ContainsKey("dice_fragment_amount"))
            {
                m_fragmentCount = _jsonData.ToInt("dice_fragment_amount");
            }

            if (_jsonData.fields.ContainsKey("dice_fragment_per_roll"))
            {
                m_fragmentConsume = _jsonData.ToInt("dice_fragment_per_roll");
            }
        }

    }
}
