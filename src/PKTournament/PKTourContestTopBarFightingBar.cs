/*
 * Draws the tug-of-war bar between the player's and opponent's scores, made of two bars whose
 * widths split a shared ratio and a fireball at the boundary. SetFightingBar sets a target ratio,
 * and Update eases the current ratio toward it each frame until it is within a threshold. The bar
 * then snaps and stops. Once FinishRound(true) is called, the easing stops, and the fireball is no
 * longer shown again by movement.
 */
using UnityEngine;

namespace PKTournament
{
    /// <summary>
    /// One coloured bar. Its pixel width is the configured full width times a 0 to 1 ratio.
    /// </summary>
    [System.Serializable]
    public class FightingBar
    {
        public UISprite m_BarSprite;
        public float m_fTotalWidth;
       
        public void SetBarRatio(float _ratio)
        {
            // The width is truncated to int after adding 2: a 400-wide bar at ratio 0.75 gets 302.
            m_BarSprite.width = (int)(m_fTotalWidth * _ratio + 2f); // +2f for slash UI fix.
        }
    }

    public class PKTourContestTopBarFightingBar : MonoBehaviour
    {
        public FightingBar m_YFightingBar;
        public FightingBar m_RFightingBar;
        public GameObject m_FireBallGO;
        private Transform m_FireBallTrans;

        public GameObject m_LWinParticle;
        public GameObject m_RWinParticle;

        [Header("Parameter Settings")]
        public float m_fDuration;
        public float m_fMinPos;
        public float m_fMaxPos;

        public float m_fMovingSpeed = 0.02f;
        public float m_fMovingSensity;

        public float m_fFireSoundSensity;
        public bool m_isPlayFireSound;

        /// <summary>
        /// Share of the first score passed to SetFightingBar. The yellow bar takes this ratio and
        /// the red bar the rest.
        /// </summary>
        private float m_fCurrentRatio;//y&r use.
        private float m_fTargetRatio;

        private bool m_isCounting = false; //運算ing
        private float m_fCurTime;

        private bool m_bIsFinishRound = false;

        /// <summary>
        /// Starts balanced at 0.5 with the fireball hidden. The bars and fireball are drawn with 1
        /// minus the ratio here, which equals the ratio at 0.5.
        /// </summary>
        private void Start()
        {
            m_fCurrentRatio = 0.5f;
            m_fTargetRatio = 0f;

            m_isPlayFireSound = false;
            m_bIsFinishRound = false;

            m_FireBallTrans = m_FireBallGO.transform;

            m_YFightingBar.SetBarRatio(1f - m_fCurrentRatio);
            m_RFightingBar.SetBarRatio(m_fCurrentRatio);
            SetFireBallPosition(1f - m_fCurrentRatio);
            m_FireBallGO.SetActive(false);

            m_LWinParticle.SetActive(false);
            m_RWinParticle.SetActive(false);
        }

        public void Update()
        {
            if (!m_bIsFinishRound)
            {
                FightingBarMovingByScore();
            }
           
        }

        private void FightingBarMovingByScore()
        {
            
            
            // Each frame moves a fixed fraction of the remaining gap. With a speed of 0.02, going
            // from 0.5 toward 0.75 first moves 0.005, and steps shrink as the gap closes. Once the
            // gap is at or below m_fMovingSensity, it snaps and counting ends.
            if (m_isCounting)
            {
                if(Mathf.Abs(m_fTargetRatio - m_fCurrentRatio) > m_fMovingSensity)   //避免trigger done判定前、m_fCurrentRatio==m_fTargetRatio造成等待
                {
                    float _speed = (m_fTargetRatio - m_fCurrentRatio) * m_fMovingSpeed;
                    m_fCurrentRatio += _speed;
                    m_YFightingBar.SetBarRatio(m_fCurrentRatio);
                    m_RFightingBar.SetBarRatio(1f - m_fCurrentRatio);
                    SetFireBallPosition(m_fCurrentRatio);
                }
                else
                {
                    m_fCurrentRatio = m_fTargetRatio;
                    m_YFightingBar.SetBarRatio(m_fCurrentRatio);
                    m_RFightingBar.SetBarRatio(1 - m_fCurrentRatio);
                    SetFireBallPosition(m_fCurrentRatio);
                    m_isCounting = false;
                }
            }
        }

        /// <summary>
        /// With scores 300 and 100, the target ratio is 0.75. A zero total leaves the target and
        /// particles unchanged, which avoids dividing by zero.
        /// </summary>
        public void SetFightingBar(float _redScore, float _yellowScore)
        {
            float _total = _redScore + _yellowScore;

            if (_total == 0f)
                return;

            m_isCounting = true;
            m_isPlayFireSound = true;

            m_fTargetRatio = _redScore / _total;
            SetWinParticle(_redScore, _yellowScore);
        }

        /// <summary>
        /// Each positioning call makes the fireball visible again unless the round is finished. X
        /// is interpolated linearly, so ratio 0.5 lands midway between m_fMinPos and m_fMaxPos.
        /// </summary>
        private void SetFireBallPosition(float _ratio)
        {
            if(!m_bIsFinishRound)
            {
                SetFireVisible(true);
            }
            Vector3 _pos = m_FireBallTrans.localPosition;
            _pos.x = m_fMinPos + (m_fMaxPos - m_fMinPos) * _ratio;
            m_FireBallTrans.localPosition = _pos;
        }
        public void SetFireVisible(bool isVisible)
        {
            m_FireBallGO.SetActive(isVisible);
        }
        public void FinishRound(bool isFinish)
        {
            m_bIsFinishRound = isFinish;
        }

        /// <summary>
        /// The left particle shows when the first score leads and the right when the second leads.
        /// Both are hidden on a tie.
        /// </summary>
        private void SetWinParticle(float _myScore ,float _oppoScore)
        {
            if(_myScore > _oppoScore)
            {
                m_LWinParticle.SetActive(true);
                m_RWinParticle.SetActive(false);
            }
            else if(_myScore < _oppoScore)
            {
                m_LWinParticle.SetActive(false);
                m_RWinParticle.SetActive(true);
            }
            else
            {
                m_LWinParticle.SetActive(false);
                m_RWinParticle.SetActive(false);
            }
        }
    }
}
