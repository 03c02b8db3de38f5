/*
 * Drives one racing boat's display: a score label that counts up to a new value, a glide of the
 * boat to a new local position, and a delayed bobbing tween. SetScoreAndRun and SetPositionAndRun
 * each save a target, record where the animation starts, and restart their own coroutine. Each
 * coroutine then interpolates frame by frame over its configured duration. SetPlayerInfo stores
 * the user ID that ShowUserInfoWindow later uses to open a profile panel. Stop, also called from
 * OnDestroy, halts both running animations.
 */
namespace DragonBoatRacing
{
    using System.Collections;
    using UnityEngine;

    public class DragonBoat : MonoBehaviour
    {
        #region Properties:
        /// <summary>
        /// Returns the target score from the last SetScoreAndRun call, not the number currently
        /// shown while the label is still counting.
        /// </summary>
        public double CurrentScore
        {
            get { return m_dCurrentScore; }
        }
        #endregion

        #region Object Reference:
        [Header("Object Reference")]
        [Tooltip("分數顯示的 UI Label")]
        public UILabel      m_dScoreLabel           = null;

        [Tooltip("龍舟上下浮動的 Tween Position")]
        public TweenPosition m_TweenPosition        = null;

        [Tooltip("玩家頭像")]
        public UserFBPic    m_PlayerPic             = null;

        [Tooltip("龍船移動的緩動曲線")]
        public AnimationCurve m_MovingCurve;
        #endregion

        #region Control Variable:
        private double      m_dCurrentScore;

        private Vector3     m_vecCurrentPos;

        /// <summary>
        /// Start point of the current glide, taken from the transform's actual position when
        /// SetPositionAndRun is called.
        /// </summary>
        private Vector3     m_vecLastPos;

        /// <summary>
        /// Start value of the current count-up; it only equals the target once CountingUp has
        /// finished.
        /// </summary>
        private double      m_dLastScore;

        private float       m_accCountingTime;

        private float       m_accMovingTime;

        /// <summary>
        /// Kept so that a new score or position call can stop the run still in progress before
        /// starting another.
        /// </summary>
        private Coroutine   m_CountingCoroutine = null;

        private Coroutine   m_MovingCoroutine   = null;

        private string      m_userID;
        #endregion

        #region Parameter Setting:
        [Header("Parameter Setting")]
        [Tooltip("分數往上數的時間間隔")]
        public float        m_fCountingDuration = 1.0f;

        [Tooltip("龍船移動的時間間隔")]
        public float        m_fMovingDuration = 1.0f;

        /// <summary>
        /// Third-party picture ID loaded last; SetPlayerInfo compares against it so an unchanged ID
        /// does not reload the picture.
        /// </summary>
        private string      m_strMyThirdPartyID = string.Empty;
        #endregion

        #region Life Cycle:
        private void Start()
        {
            m_dLastScore = 0;
            // "N0" formats with group separators and no decimals, so 1234.7 shows as "1,235" in an
            // English culture.
            m_dScoreLabel.text = m_dLastScore.ToString("N0");

            m_vecLastPos = transform.localPosition;

            // Each boat waits its own random 0 to 1 second before its bob tween is enabled, so
            // several boats do not bob in step.
            StartCoroutine(DelayTweenPosition(Random.Range(0f, 1f)));
        }

        public void Stop()
        {
            if (m_MovingCoroutine != null)
                StopCoroutine(m_MovingCoroutine);

            if (m_CountingCoroutine != null)
                StopCoroutine(m_CountingCoroutine);
        }
        #endregion

        #region Set Animation Duration:
        public void SetCountingDurationTime(float _fInterval)
        {
            // A zero or negative duration is ignored, which keeps the divisor in CountingUp above
            // zero.
            if (_fInterval <= 0)
                return;

            this.m_fCountingDuration = _fInterval;
        }

        public void SetMovingDurationTime(float _fInterval)
        {
            if (_fInterval <= 0)
                return;

            this.m_fMovingDuration = _fInterval;
        }

        public void SetPlayerInfo(string _userID, UserFBPic.ThirdPartyPicInfo _data)
        {
            this.m_userID = _userID;

            // The picture is only reset and requested again when the ID differs from the one
            // already shown; the default picture stays visible until then.
            if (this.m_strMyThirdPartyID != _data.m_sID)
            {
                this.m_PlayerPic.SetUserPictureVisible(false);
                this.m_PlayerPic.SetDefaultPictureVisible(true);
                this.m_PlayerPic.SetUserPic(_data);
                this.m_strMyThirdPartyID = _data.m_sID;
            }
        }
        #endregion

        #region Score
        public void SetScoreAndRun(double _score, bool isEasing = true)
        {
            m_dCurrentScore = _score;
            double temp;

            // Starts the new count from whatever the label shows, so a count interrupted halfway
            // resumes from the visible number instead of jumping back.
            if (double.TryParse(m_dScoreLabel.text, out temp))
                m_dLastScore = temp;

            if (m_CountingCoroutine != null)
                StopCoroutine(m_CountingCoroutine);

            m_CountingCoroutine = StartCoroutine(CountingUp(isEasing));
        }

        private IEnumerator CountingUp(bool isEasing)
        {
            if (!isEasing)
            {
                // With no easing the ratio is already 1, so the loop is skipped and the label
                // jumps straight to the final value.
                m_accCountingTime = m_fCountingDuration;
            }
            else
            {
                m_accCountingTime = 0;
            }


            while (m_accCountingTime / m_fCountingDuration < 1)
            {
                m_accCountingTime += Time.deltaTime;

                // Example: last 100, target 300, duration 1 s, 0.25 s elapsed gives Lerp at 0.25,
                // which is 150; Mathf.Lerp clamps the ratio, so the last frame cannot overshoot.
                var _curScore = Mathf.Lerp((float)m_dLastScore, (float)m_dCurrentScore, m_accCountingTime / m_fCountingDuration);

                m_dScoreLabel.text = _curScore.ToString("N0");

                yield return new WaitForEndOfFrame();
            }

            m_dLastScore = m_dCurrentScore;
            m_dScoreLabel.text = m_dLastScore.ToString("N0");
        }
        #endregion

        #region Position
        public void SetPositionAndRun(Vector3 _pos, bool isEasing = true)
        {
            m_vecCurrentPos = _pos;
            // Starting from the live position means a move called mid-glide continues smoothly
            // from where the boat is now.
            m_vecLastPos = transform.localPosition;

            if (m_MovingCoroutine != null)
                StopCoroutine(m_MovingCoroutine);

            m_MovingCoroutine = StartCoroutine(MovingForward(isEasing));
        }

        private IEnumerator MovingForward(bool isEasing)
        {
            if (!isEasing)
            {
                // With no easing the first frame already gives a ratio above 1, so the boat snaps
                // to the target in one step.
                m_accMovingTime = m_fMovingDuration;
            }
            else
            {
                m_accMovingTime = 0;
            }

            while (true)
            {
                yield return new WaitForEndOfFrame();

                m_accMovingTime += Time.deltaTime;

                var _t = m_accMovingTime / m_fMovingDuration;

                // The curve reshapes linear time into eased progress; its shape decides whether
                // the boat accelerates, slows or overshoots.
                var _easeT = m_MovingCurve.Evaluate(_t);

                var _curPos = Vector3.Lerp(m_vecLastPos, m_vecCurrentPos, _easeT);

                transform.localPosition = _curPos;

                if (_t >= 1.0f)
                {
                    _t = 1;

                    // The loop never exits by itself; it ends by stopping its own stored coroutine
                    // once progress reaches 1.
                    StopCoroutine(m_MovingCoroutine);
                }
            }
        }

        private IEnumerator DelayTweenPosition(float _fDelay)
        {
            yield return new WaitForSeconds(_fDelay);

            this.m_TweenPosition.enabled = true;
        }
        #endregion

        #region Callback Function:
        public void ShowUserInfoWindow()
        {
            // Check Data
            FriendData _FriendData = new FriendData();
            // No profile is opened when no user ID has been assigned as an empty string.
            if (this.m_userID == string.Empty)
            {                
                return;
            }
            _FriendData.m_sFriendCode = this.m_userID;            
            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _FriendData, true);
        }
        #endregion

        #region Destroy:
        private void OnDestroy()
        {
            // Stops both animations when the boat is destroyed.
            Stop();
        }
        #endregion
    }
}
