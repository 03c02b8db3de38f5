/*
 * Animates a set of curtain rectangles measured in symbol heights. Each curtain's covered count is
 * kept in m_sCurrentValue and starts at DEFAULT_CURTAIN_HIDE. Every move goes through
 * OperationCurtain, which changes the count at once and tweens the height after an optional delay.
 * OpenCurtainByAry opens curtains by the amounts in Result, while ResetAllCurtain tweens all of
 * them back to m_fOraginalHeight and makes OpenCurtainByAry wait until every tween has finished.
 * OperateCurtainInFG drives all curtains to fully covered or back to three. Start must run first
 * so that the count array exists.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G75_CurtainCtrl : MonoBehaviour
    {
        /// <summary>預設布幕隱藏值。</summary>
        public const int DEFAULT_CURTAIN_HIDE = 3;

        #region Object / 物件參數
        [SerializeField] RectTransform[] m_CurtainAry;
        [SerializeField] GameObject[] m_CurtainParticle;
        #endregion
        #region Variable / 變數參數

        [SerializeField]
        private float m_fOpenTime = 0.5f;
        [SerializeField]
        private float m_fCloseTime = 0.3f;
        [SerializeField]
        private float m_fCloseTime_FG = 0.8f;
        [SerializeField]
        private float m_fOpenTime_FG = 0.3f;
        [SerializeField]
        private float m_fIntervals = 0.1f;
        [SerializeField]
        private float m_fFGIntervals = 0.05f;
        [SerializeField]
        private float m_fSymbolHeight;
        [SerializeField]
        private float m_fOraginalHeight;

        /// <summary>
        /// The count for a fully covered curtain; OperateCurtainInFG closes curtains to this value.
        /// </summary>
        const int AllCoverValue = 6;            //描述上下輪完全蓋住的值

        private float m_fAllCloseTimeInFG;    //描述有間格時所有上下幕在FG中關閉需要的時間
        private float m_fAllOpenTimeInFG;     //描述有間格時所有上下幕在FG中開啟需要的時間

        private bool m_bResetting;
        private short m_sResetCount;

        /// <summary>
        /// One entry per curtain, where each unit is one m_fSymbolHeight of cover.
        /// </summary>
        private short[] m_sCurrentValue;        //預設布幕被隱藏3個

        /// <summary>
        /// The opening amount for each curtain used by OpenCurtainByAry; entries of zero or less
        /// are skipped.
        /// </summary>
        short[] m_sResult;
        #endregion

        #region - Property -
        /// <summary>布幕撥放設定直。</summary>
        public short[] Result
        {
            get { return m_sResult; }
            set { m_sResult = value; }
        }

        /// <summary>所有布幕在FG中全部關閉/完全覆蓋時間。</summary>
        public float AllCloseTimeInFG
        {
            get
            {
                return m_fAllCloseTimeInFG;
            }
        }

        /// <summary>所有布幕在FG中全部重開的時間。</summary>
        public float AllOpenTimeInFG
        {
            get
            {
                return m_fAllOpenTimeInFG;
            }
        }
        #endregion

        private void Start()
        {
            // The total equals the staggered start of the last curtain plus one tween; with 5
            // curtains, 0.1 s intervals and a 0.8 s close, that is 1.3 s.
            m_fAllCloseTimeInFG = m_fIntervals * m_CurtainAry.Length + m_fCloseTime_FG;
            m_fAllOpenTimeInFG = m_fIntervals * m_CurtainAry.Length + m_fOpenTime_FG;

            m_sCurrentValue = new short[m_CurtainAry.Length];
            for (int i = 0; i < m_sCurrentValue.Length; i++)
            {
                m_sCurrentValue[i] = DEFAULT_CURTAIN_HIDE;
            }
        }

        /// <summary>
        /// 描述布幕控制。
        /// </summary>
        /// <param name="_curtainIndex"></param>
        /// <param name="_operateValue"></param>
        /// <param name="_time"></param>
        /// <param name="_delayTime"></param>
        private void OperationCurtain(int _curtainIndex, int _operateValue, float _time, float _delayTime = 0)
        {
            float _currentHeight = m_CurtainAry[_curtainIndex].sizeDelta.y;
            // _currentHeight is read at call time, so a call made while an earlier move is still
            // delayed or running starts from the height at that moment.
            m_sCurrentValue[_curtainIndex] -= (short)_operateValue;
            DOVirtual.DelayedCall(_delayTime, () =>
                 {
                     // A positive value shrinks the curtain and a negative value grows it; for
                     // example, a value of 2 with a symbol height of 100 takes 500 to 300.
                     DOVirtual.Float(_currentHeight, _currentHeight - (_operateValue * m_fSymbolHeight), _time, (float value) =>
                        {
                            m_CurtainAry[_curtainIndex].sizeDelta = new Vector2(m_CurtainAry[_curtainIndex].sizeDelta.x, value);
                        });
                 });
        }

        /// <summary>
        /// 描述重置布幕。
        /// </summary>
        /// <param name="_curtainIndex"></param>
        /// <param name="_time"></param>
        private void ResetCurtain(int _curtainIndex, float _time)
        {
            float _currentHeight = m_CurtainAry[_curtainIndex].sizeDelta.y;
            DOVirtual.Float(_currentHeight, m_fOraginalHeight, _time, (float value) =>
            {
                m_CurtainAry[_curtainIndex].sizeDelta = new Vector2(m_CurtainAry[_curtainIndex].sizeDelta.x, value);
            }).OnComplete(() => 
            {
                // Counts finished reset tweens; the resetting flag clears only after the last
                // curtain finishes.
                m_sResetCount++;
                if(m_sResetCount==m_CurtainAry.Length)
                {
                    m_bResetting = false;
                }
            });
        }

        /// <summary>
        /// 描述開啟布幕。
        /// </summary>
        /// <param name="_curtainIndex"></param>
        /// <param name="_openValue"></param>
        public void OpenCurtain(int _curtainIndex, short _openValue)
        {
            // Turning the particle object off and on again re-enables it so its effect starts
            // over.
            m_CurtainParticle[_curtainIndex].SetActive(false);
            m_CurtainParticle[_curtainIndex].SetActive(true);
            OperationCurtain(_curtainIndex, _openValue, m_fOpenTime);
        }

        /// <summary>
        /// 描述依據參數開啟布幕。
        /// </summary>
        public void OpenCurtainByAry()
        {
            // Retries every 0.1 s until a running reset has finished.
            if(m_bResetting)
            {
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    OpenCurtainByAry();
                });
                return;
            }

            SlotAudioManager.Instance.PlayOnce("curtain_open");
            float _mDelayTime = 0;
            for (int i = 0; i < m_sResult.Length; i++)
            {
                if (m_sResult[i] > 0)
                {
                    // The delay grows only for curtains that open, so with Result {0,2,0,1} and
                    // 0.1 s intervals, curtain 1 starts at 0.1 s and curtain 3 at 0.2 s.
                    _mDelayTime += m_fIntervals;
                    m_CurtainParticle[i].SetActive(false);
                    m_CurtainParticle[i].SetActive(true);
                    OperationCurtain(i, m_sResult[i], m_fOpenTime, _mDelayTime);
                }
            }
        }

        /// <summary>重置所有布幕至預設值。</summary>
        public void ResetAllCurtain()
        {
            // The flag is set before the tweens start so OpenCurtainByAry waits. The counts reset
            // at once while the heights tween over m_fOpenTime.
            m_bResetting = true;
            m_sResetCount = 0;
            for (int i = 0; i < m_CurtainAry.Length; i++)
            {
                m_sCurrentValue[i] = DEFAULT_CURTAIN_HIDE;
                ResetCurtain(i, m_fOpenTime);
            }
        }

        /// <summary>描述開啟FG布幕動畫。</summary>
        /// <param name="_isOpen"></param>
        public void OperateCurtainInFG(bool _isOpen)
        {
            int _aimValue = 0;
            float _aimCloseTime = 0;

            if (_isOpen)
            {
                _aimCloseTime = m_fOpenTime_FG;
                _aimValue = 3;
            }
            else
            {
                _aimCloseTime = m_fCloseTime_FG;
                _aimValue = AllCoverValue;
            }


            for (int i = 0; i < m_CurtainAry.Length; i++)
            {
                // Moves each curtain by the difference to the target: closing from 3 to 6 passes
                // -3 and grows it by three symbol heights, and opening from 6 to 3 passes 3.
                // Curtain i starts i * m_fFGIntervals later, and its sound is scheduled for the
                // end of its tween.
                OperationCurtain(i, m_sCurrentValue[i] - _aimValue, _aimCloseTime, i * m_fFGIntervals);
                DOVirtual.DelayedCall(i * m_fFGIntervals + _aimCloseTime, () =>
                {
                    SlotAudioManager.Instance.PlayOnce("sg_curtain_sound");
                });
                // Particles restart only when the curtains open.
                if (_isOpen)
                {
                    m_CurtainParticle[i].SetActive(false);
                    m_CurtainParticle[i].SetActive(true);
                }
            }
        }
    }
}
