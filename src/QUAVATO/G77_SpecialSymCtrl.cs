/*
 * Plays the Into, Loop and Bingo animations of a special symbol on a Unity Animator, a Spine
 * SkeletonAnimation, or both, using the same state names for either. The end of Into and of Bingo
 * is reported through two Actions. The report comes either from Spine's Complete event or from
 * OnAnimationIntoComplete and OnAnimationBingoComplete being called externally. GetLoopTime
 * returns the loop position in seconds, the unit PlayLoop accepts, so another instance can join a
 * loop at the same point. Spine state is created on demand before every use.
 */
namespace QUAVATO
{
    using System;
    using UnityEngine;
    using Spine;
    using Spine.Unity;

    /// <summary>
    /// G77-掃把 入口表演控制器
    /// </summary>
    public class G77_SpecialSymCtrl : MonoBehaviour
    {
        #region === Public Event ===        
        public Action<G77_SpecialSymCtrl> Event_PlayIntoFinished;
        public Action<G77_SpecialSymCtrl> Event_PlayBingoFinished;
        #endregion

        #region === Private Var ===
        [SerializeField] private Animator m_Animator;
        [SerializeField] private SkeletonAnimation m_SpineObj;

        /// <summary>
        /// Each name is used both as the Animator state and as the Spine animation, and
        /// OnCompleteEvent matches completions against these names.
        /// </summary>
        [Header("Animation Name")]
        [SerializeField] private string m_IntoName = "Into";
        [SerializeField] private string m_LoopName = "Loop";
        [SerializeField] private string m_BingoName = "Bingo";
        #endregion

        #region === Private Function ===
        private void Awake()
        {
            // Awake already runs Init, and every Init call adds one more Complete handler.
            Init();
        }

        private void OnDestroy()
        {
            if (m_SpineObj != null && m_SpineObj.state != null)
            {
                m_SpineObj.state.Complete -= OnCompleteEvent;
            }
        }
        #endregion

        #region === Public Function ===
        public void Init()
        {
            if (m_SpineObj != null)
            {
                CheckSpineInitialized();
                m_SpineObj.state.Complete += OnCompleteEvent;
            }
        }

        public void SetOrder(int OrderIndex)
        {
            if (m_SpineObj != null)
            {
                // Uses the sorting order of the Spine mesh renderer so callers can place this
                // symbol at the depth of the reel symbol it covers.
                m_SpineObj.GetComponent<MeshRenderer>().sortingOrder = OrderIndex;
            }
        }

        public void PlayInto()
        {
            if (m_Animator != null) { m_Animator.Play(m_IntoName, 0, 0); }
            if (m_SpineObj != null)
            {
                CheckSpineInitialized();
                m_SpineObj.state.SetAnimation(0, m_IntoName, false);
            }
        }

        /// <summary>
        /// 播放Loop
        /// </summary>
        /// <param name="PlayTime"></param>
        public void PlayLoop(float PlayTime = 0f)
        {
            // Both branches take seconds: PlayInFixedTime uses fixed time and Spine TrackTime is
            // in seconds. So PlayLoop(0.8) starts 0.8 s into the loop.
            if (m_Animator != null) { m_Animator.PlayInFixedTime(m_LoopName, 0, PlayTime); }
            if (m_SpineObj != null)
            {
                CheckSpineInitialized();
                TrackEntry entry = m_SpineObj.state.SetAnimation(0, m_LoopName, true);
                entry.TrackTime = PlayTime;
            }
        }

        public void PlayBingo()
        {
            if (m_Animator != null) { m_Animator.Play(m_BingoName, 0, 0f); }
            if (m_SpineObj != null)
            {
                CheckSpineInitialized();
                m_SpineObj.state.SetAnimation(0, m_BingoName, false);
            }
        }

        
        public float GetLoopTime()
        {
            // The Animator wins when both are assigned.
            if (m_Animator != null)
            {
                AnimatorStateInfo animatorInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
                // Assumes layer 0 has at least one clip playing.
                AnimatorClipInfo[] currClipInfo = m_Animator.GetCurrentAnimatorClipInfo(0);

                // Example: normalizedTime 2.3 on a 1.5 s clip keeps the fraction 0.3, giving 0.45
                // s into the current pass.
                float playTime = animatorInfo.normalizedTime - (float)Math.Truncate(animatorInfo.normalizedTime);//自动取余
                //乘以动画总秒数得到动画当前播放的秒数
                float playSeconds = currClipInfo[0].clip.length * playTime;
                return  playSeconds;
            }
            if (m_SpineObj != null)
            {
                return m_SpineObj.state.GetCurrent(0).TrackTime;
            }
            return 0f;
        }

        private void CheckSpineInitialized()
        {
            // Builds the Spine state only if it is still null, so calls made before Awake do not
            // hit a null state.
            if (m_SpineObj.state == null)
            {
                m_SpineObj.Initialize(false);
            }
        }
		#endregion

		#region === Event Function ===        
		public void OnAnimationIntoComplete()
		{
			if (Event_PlayIntoFinished != null)
			{
                Event_PlayIntoFinished(this);
			}
		}
		
		public void OnAnimationBingoComplete()
		{
			if(Event_PlayBingoFinished != null)
			{
				Event_PlayBingoFinished(this);
			}
		}		
        
		private void OnCompleteEvent(TrackEntry trackEntry)
        {
            // Only Into and Bingo are reported. Loop completions, which Spine raises on every
            // repeat, fall through.
            if (trackEntry.Animation.Name == m_IntoName)
            {
                if (Event_PlayIntoFinished != null)
                {
                    Event_PlayIntoFinished(this);
                }
            }
            else if (trackEntry.Animation.Name == m_BingoName)
            {
                if (Event_PlayBingoFinished != null)
                {
                    Event_PlayBingoFinished(this);
                }
            }
        }
        #endregion
    }
}
