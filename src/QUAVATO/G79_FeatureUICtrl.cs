/*
 * Drives per-wheel UI animators that mark how many rabbit gates the current total bet has reached,
 * and exposes that count to the feature controller. ChangeBet finds the last gate index whose
 * threshold the bet meets, plays the enter or exit animations for each index crossed, and stores
 * the new index.
 */
using UnityEngine;
namespace QUAVATO
{
    public class G79_FeatureUICtrl : MonoBehaviour
    {
        /// <summary>
        /// 轉輪UI動畫
        /// </summary>
        [SerializeField]
        private Animator[] m_UIAnimeAry;

        /// <summary>
        /// 兔子功能說明中點
        /// </summary>
        private double[] m_dBetGateAry;

        /// <summary>
        /// 提撈器(數字變動)
        /// </summary>
        private AudioSource m_BetUpAudioSource;

        /// <summary>
        /// 提撈器(數字變動)
        /// </summary>
        private AudioSource m_BetDownAudioSource;

        /// <summary>
        /// 現在置於的轉輪UI
        /// </summary>
        private int m_iCurrentIndex = -1;

        /// <summary>
        /// Is -1 until a gate is reached; the controller uses it to choose which wheels keep the
        /// rabbit strips.
        /// </summary>
        public int NowOpenRabbitWheelMax { get { return m_iCurrentIndex; } }

        public void Init(double[] _gate)
        {
            m_dBetGateAry = _gate;
        }

        /// <summary>
        /// Plays the spin-out effect on the animator for wheel _index (animator _index-1), and only
        /// while its base layer is idle, so repeated stops do not restart it.
        /// </summary>
        public void SpinRabbitEffect(int _index)
        {
            if (m_UIAnimeAry[_index - 1].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                m_UIAnimeAry[_index - 1].Play("SpinOut", 0);
            }
        }

        public void ChangeBet(double _currentTotalBet)
        {
            // For example, with gates [1, 5, 10] and a bet of 6, indices 0 and 1 pass, so the
            // result is 1; a bet below every gate leaves -1.
            int oCurrentShow = -1;
            {
                int i;
                for (i = 0; i < m_dBetGateAry.Length; i++)
                {
                    if (_currentTotalBet >= m_dBetGateAry[i])
                    {
                        oCurrentShow = i;
                    }
                }

            }
            // Each newly reached index switches on the effect layer and plays Trigger. Each new
            // bet_up sound stops the previous one if it is still playing, so only one plays at a
            // time.
            if (oCurrentShow > m_iCurrentIndex)
            {
                int i;
                for (i = m_iCurrentIndex + 1; i <= oCurrentShow; i++)
                {
                    m_UIAnimeAry[i].SetLayerWeight(1, 1f);
                    m_UIAnimeAry[i].Play("WheelEffect", 1);
                    m_UIAnimeAry[i].Play("Trigger", 0);
                    {
                        if (m_BetUpAudioSource != null && m_BetUpAudioSource.isPlaying)
                        {
                            SlotAudioManager.Instance.Stop(m_BetUpAudioSource);
                            m_BetUpAudioSource = null;
                        }
                        m_BetUpAudioSource = SlotAudioManager.Instance.PlayOnce("bet_up", null, false);
                    }
                }

            }
            else
            {
                // Indices above the new level are walked down, with the effect layer turned off
                // and Exit played, again replacing any playing bet_down sound.
                if (oCurrentShow < m_iCurrentIndex)
                {
                    int i;
                    for (i = m_iCurrentIndex; i > oCurrentShow; i--)
                    {
                        m_UIAnimeAry[i].SetLayerWeight(1, 0f);
                        m_UIAnimeAry[i].Play("Exit", 0);
                        {
                            if (m_BetDownAudioSource != null && m_BetDownAudioSource.isPlaying)
                            {
                                SlotAudioManager.Instance.Stop(m_BetDownAudioSource);
                                m_BetDownAudioSource = null;
                            }
                            m_BetDownAudioSource = SlotAudioManager.Instance.PlayOnce("bet_down", null, false);
                        }
                    }
                }
            }
            m_iCurrentIndex = oCurrentShow;
        }
    }
}
