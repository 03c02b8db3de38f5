/*
 * Shows progress toward the next feature level as a bar 22.4 units wide per collected item, up to
 * 15 items, with a count label and a level-specific character animation. Recovery sets the width
 * and label directly. Collect stores the new count and plays the collect animation, while
 * ChangeBarValue and ResetBarValue tween the width and update the label at the end. CheckLevelUp
 * reports a full bar and zeroes the count, and MoveBarHeight moves the whole bar on its own
 * animator layer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G94_FeatureLevelBarCtrl : MonoBehaviour
    {
        #region Public Member
        #endregion

        #region Const

        private const float CollectBarUnit = 22.4f;
        /// <summary>
        /// 15 × 22.4 = 336, the width of a full bar. It may be declared before CountMax because
        /// both are constants.
        /// </summary>
        private const float CollectBarFull = CollectBarUnit * CountMax;
        private const int CountMax = 15;

        private const int MainAnimeLayer = 0;
        private const int MoveAllLayer = 1;
        #endregion

        #region Private Member

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private Image m_CollectBar;

        [SerializeField]
        private Text m_CollectText;

        [SerializeField]
        private float m_fSodaChangeTime = 0.5f;

        /// <summary>
        /// Items collected toward the current level. The label and bar read it, and CheckLevelUp
        /// clears it.
        /// </summary>
        private int m_iCount = 0;

        #endregion
        #region Public Function
        /// <summary>
        /// Shows the label as the current count over 15 and sets the bar to zero width; the count
        /// itself is not changed.
        /// </summary>
        public void Init()
        {
            m_CollectText.text = m_iCount.ToString() + "/" + CountMax.ToString();
            Vector2 _vec2 = m_CollectBar.rectTransform.sizeDelta;
            _vec2.x = 0.0f;
            m_CollectBar.rectTransform.sizeDelta = _vec2;
        }

        /// <summary>
        /// Sets the bar at once: count 5 gives width 5 × 22.4 = 112. An unknown level returns
        /// before the bar or label change, although the count is already stored.
        /// </summary>
        public void Recovery(int _count , int _level)
        {
            m_iCount = _count;

            string _sAnimeName = string.Empty;
            switch (_level)
            {
                case 1:
                    {
                        _sAnimeName = "Lolly_Idle";
                        break;
                    }
                case 2:
                    {
                        _sAnimeName = "Doughnut_Idle";
                        break;
                    }
                case 3:
                    {
                        _sAnimeName = "CupCake_Idle";
                        break;
                    }
                default:
                    return;
            }
            m_CollectText.text = m_iCount.ToString() + "/" + CountMax.ToString();
            Vector2 _vec2 = m_CollectBar.rectTransform.sizeDelta;
            _vec2.x = m_iCount * CollectBarUnit;
            m_CollectBar.rectTransform.sizeDelta = _vec2;
            m_Animator.Play(_sAnimeName, MainAnimeLayer);
        }

        /// <summary>
        /// Only records the count and starts the animation; the width and label change in
        /// ChangeBarValue.
        /// </summary>
        public void Collect(int _count , int _level)
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("collect_in");
            m_iCount = _count;
            string _sAnimeName = string.Empty;
            switch (_level)
            {
                case 1:
                    {
                        _sAnimeName = "Lolly_Collect";
                        break;
                    }
                case 2:
                    {
                        _sAnimeName = "Doughnut_Collect";
                        break;
                    }
                case 3:
                    {
                        _sAnimeName = "CupCake_Collect";
                        break;
                    }
                default:
                    return;
            }
            m_Animator.Play(_sAnimeName, MainAnimeLayer);
        }

        /// <summary>
        /// Returns true when the count has reached 15; the count is then zeroed and the upgrade
        /// animation for the level plays. For a level outside 1 to 3 the count is still zeroed, but
        /// false is returned.
        /// </summary>
        public bool CheckLevelUp(int _level)
        {
            bool _bCheck = m_iCount >= CountMax;
            if (_bCheck)
            {
                string _sAnimeName = string.Empty;
                m_iCount = 0;
                switch (_level)
                {
                    case 1:
                        {
                            _sAnimeName = "Lolly_Upgrade";
                            break;
                        }
                    case 2:
                        {
                            _sAnimeName = "Doughnut_Upgrade";
                            break;
                        }
                    case 3:
                        {
                            _sAnimeName = "CupCake_Upgrade";
                            break;
                        }
                    default:
                       return false;
                }
                m_Animator.Play(_sAnimeName, MainAnimeLayer);
            }

            return _bCheck;
        }
        #endregion

        #region Private Function

        /// <summary>
        /// Tweens from the current width to the width for the count. For example, width 112 with
        /// count 7 gives a delta of 156.8 − 112 = 44.8. The label changes only when the tween ends.
        /// </summary>
        public void ChangeBarValue()
        {
            Vector2 _vec2 = new Vector2(m_CollectBar.rectTransform.sizeDelta.x, m_CollectBar.rectTransform.sizeDelta.y);
            float _deltaValue = 0.0f;
            if (m_iCount < CountMax)
            {
                _deltaValue = m_iCount * CollectBarUnit - _vec2.x;
            }
            else
            {
                // A count of 15 or more stops at the full width of 336.
                _deltaValue = CollectBarFull - _vec2.x;
            }
            DOVirtual.Float(0.0f, 1.0f, m_fSodaChangeTime, (float value) =>
            {
                m_CollectBar.rectTransform.sizeDelta = new Vector2(_vec2.x + _deltaValue * value , _vec2.y);
            }).OnComplete(delegate ()
            {
                m_CollectText.text = m_iCount.ToString() + "/" + CountMax.ToString();
            });
        }

        public void ResetBarValue()
        {
            Vector2 _vec2 = new Vector2(m_CollectBar.rectTransform.sizeDelta.x, m_CollectBar.rectTransform.sizeDelta.y);
            // Always starts from the full width, whatever the current width, and drains to zero.
            // The label then shows the count, which CheckLevelUp has set to 0.
            DOVirtual.Float(CollectBarFull, 0.0f, m_fSodaChangeTime, (float value) =>
            {
                _vec2.x = value;
                m_CollectBar.rectTransform.sizeDelta = _vec2;
            }).OnComplete(delegate ()
            {
                m_CollectText.text = m_iCount.ToString() + "/" + CountMax.ToString();
            });
        }

        /// <summary>
        /// With _rightNew the bar jumps straight to its up or down pose; otherwise it plays the
        /// move animation.
        /// </summary>
        public void MoveBarHeight(bool _up , bool _rightNew)
        {
            if(_up)
            {
                if(_rightNew)
                {
                    m_Animator.Play("UpIdle"  , MoveAllLayer);
                }
                else
                {
                    m_Animator.Play("MoveUp", MoveAllLayer);
                }
            }
            else
            {
                if(_rightNew)
                {
                    m_Animator.Play("DownIdle", MoveAllLayer);
                }
                else
                {
                    m_Animator.Play("MoveDown", MoveAllLayer);
                }
            }
        }
        #endregion
    }
}
