/*
 * Drives the combo meter shown during a special game. A set of fill images grows by a fixed
 * fraction per combo step, and an Animator with four layers plays the entry, background loop,
 * shine and tier animations. SGStart or SGRecovery opens the meter, Collect advances it and
 * reports when a tier threshold is hit exactly, ResetCount clears it and SGEnd closes it. The
 * current step count is the only state, and all of these methods share it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G94_FGComboCtrl : MonoBehaviour
    {
        #region Public Member
        #endregion

        #region Private Member

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private Image[] m_BarImage;

        /// <summary>
        /// Thresholds per tier. Index 0 is never read, and indices 1, 2 and 3 select the x2, x3 and
        /// x5 animations.
        /// </summary>
        [SerializeField]
        private int[] m_LevelMatchCount;

        [SerializeField]
        private int m_iBarCountMax = 7;

        /// <summary>
        /// Fill fraction per step; with the defaults, 7 steps give 7 × 0.14 = 0.98.
        /// </summary>
        [SerializeField]
        private float m_fBarUnit = 0.14f;

        [SerializeField]
        private float m_fBarAddTime = 0.3f;

        [SerializeField]
        private float m_fBarResetTime = 1.0f;

        /// <summary>
        /// Steps currently shown on the bar. Every public method writes it, and Collect and
        /// ResetCount read it as the start value of their tween.
        /// </summary>
        private int m_iCurrentBarCount;

        #endregion

        #region Public Function

        public void SGStart()
        {
            m_iCurrentBarCount = 0;
            ChangeBarWidth(m_iCurrentBarCount);
            m_Animator.Play("Into", MainLayer);
            m_Animator.Play("Loop", BgLoopLayer);
        }

        /// <summary>
        /// Restores the meter without the entry animation. It sets the fill directly, then picks
        /// the highest tier whose threshold the count has reached.
        /// </summary>
        public void SGRecovery(int _count)
        {
            m_iCurrentBarCount = _count;
            ChangeBarWidth(_count);
            m_Animator.Play("Show", MainLayer);
            m_Animator.Play("Loop", BgLoopLayer);
            m_Animator.Play("Idle", UpandLoopLayer);
            // Scans from the top tier down, so the first match is the highest. For example,
            // thresholds {0,2,4,6} with count 5 stop at i=2 and play x3_Loop. A count below every
            // threshold leaves the Idle state set just above.
            for (int i = m_LevelMatchCount.Length - 1; i >= 1; i--)
            {
                if (m_iCurrentBarCount >= m_LevelMatchCount[i])
                {
                    switch (i)
                    {
                        case 1:
                            {
                                m_Animator.Play("x2_Loop", UpandLoopLayer);
                                break;
                            }
                        case 2:
                            {
                                m_Animator.Play("x3_Loop", UpandLoopLayer);
                                break;
                            }
                        case 3:
                            {
                                m_Animator.Play("x5_Loop", UpandLoopLayer);
                                break;
                            }
                        default:
                            break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true only when the new count equals a tier threshold, so the caller reacts once
        /// per tier. A count above m_iBarCountMax is ignored and leaves the bar and the stored
        /// count unchanged.
        /// </summary>
        public bool Collect(int _count)
        {
            if (_count > m_iBarCountMax)
                return false;
            int _preCount = m_iCurrentBarCount;
            m_iCurrentBarCount = _count;
            TweenBar(_preCount, m_iCurrentBarCount, m_fBarAddTime);
            m_Animator.Play("Shiny", BarShinyLayer);

            // Uses exact equality, so a count that jumps past a threshold plays no tier animation.
            for (int i = 1; i < m_LevelMatchCount.Length; i++)
            {
                if (m_LevelMatchCount[i] == m_iCurrentBarCount)
                {
                    switch (i)
                    {
                        case 1:
                            {
                                m_Animator.Play("x2_Full", UpandLoopLayer);
                                if (SlotAudioManager.Instance != null)
                                {
                                    SlotAudioManager.Instance.PlayOnce("sg_x2");
                                }
                                return true;
                            }
                        case 2:
                            {
                                m_Animator.Play("x3_Full", UpandLoopLayer);
                                if (SlotAudioManager.Instance != null)
                                {
                                    SlotAudioManager.Instance.PlayOnce("sg_x3");
                                }
                                return true;
                            }
                        case 3:
                            {
                                m_Animator.Play("x5_Full", UpandLoopLayer);
                                if (SlotAudioManager.Instance != null)
                                {
                                    SlotAudioManager.Instance.PlayOnce("sg_x5");
                                }
                                return true;
                            }
                        // An index above 3 has no tier animation and falls back to Idle.
                        default:
                            m_Animator.Play("Idle", UpandLoopLayer);
                            return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With _rightNow the fill snaps to zero; otherwise it drains over m_fBarResetTime.
        /// </summary>
        public void ResetCount(bool _rightNow = false)
        {
            if(_rightNow)
            {
                m_iCurrentBarCount = 0;
                ChangeBarWidth(m_iCurrentBarCount);
            }
            else
            {
                int _preCount = m_iCurrentBarCount;
                m_iCurrentBarCount = 0;
                TweenBar(_preCount, m_iCurrentBarCount, m_fBarResetTime);
            }
            m_Animator.Play("Idle", UpandLoopLayer);
        }

        public void SGEnd()
        {
            // Snaps to zero instead of tweening, because the meter plays its Out animation right
            // after.
            ResetCount(true);
            m_Animator.Play("Idle", BgLoopLayer);
            m_Animator.Play("Idle", BarShinyLayer);
            m_Animator.Play("Out", MainLayer);
        }
        #endregion

        #region Private Function

        /// <summary>
        /// Every image gets the same fill value, count times m_fBarUnit.
        /// </summary>
        private void ChangeBarWidth(int _count)
        {
            for (int i = 0; i < m_BarImage.Length; i++)
            {
                m_BarImage[i].fillAmount = _count * m_fBarUnit;
            }
        }

        /// <summary>
        /// Tweens the fill between the values of the two counts. The tween is not kept, so a second
        /// call starts another tween on the same images.
        /// </summary>
        private void TweenBar(int _fromCount, int _toCount , float _time)
        {
            DOVirtual.Float(_fromCount * m_fBarUnit, _toCount * m_fBarUnit, _time, (float value) =>
            {
                for(int i = 0; i < m_BarImage.Length; i++)
                {
                    m_BarImage[i].fillAmount = value;
                }
            });
        }
        #endregion

        #region Const

        /// <summary>
        /// Animator layer indices used by the Play calls above.
        /// </summary>
        private const int MainLayer = 0;
        private const int UpandLoopLayer = 1;
        private const int BarShinyLayer = 2;
        private const int BgLoopLayer = 3;
        #endregion
    }
}
