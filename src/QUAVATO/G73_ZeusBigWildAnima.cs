/*
 * Drives one big Zeus wild through Animator states for moving, bingo, ending bingo and
 * disappearing, and resets or stops a Spine animation alongside the bingo state. Move, Bingo and
 * Disappear each first check whether the move state is current. If it is, the object is shifted
 * 155 units left, the same step as the manager's m_fWheelGap, before the next state plays from its
 * start. The manager calls these methods on the wild it keeps for each wheel.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 天神的動畫功能
    /// </summary>
    public class G73_ZeusBigWildAnima : MonoBehaviour
    {
        [SerializeField]
        private Animator m_Animator = default; //動畫物件

        [SerializeField]
        private SpineAnimationCtrl m_ZeusSpineAnimation = default;

        [SerializeField]
        private AnimationClip m_AppearAnimaClip = default;

        private Coroutine m_AppearAfterPlayBingoCoroutine;

        private void OnDisable()
        {
            StopBingoSound();
        }

        /// <summary>
        /// Wild移動
        /// </summary>
        public void Move()
        {
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Zeus_Wild_move"))
            {
                // Example: a wild at x 155 whose move state is still current is placed at x 0
                // before the move restarts.
                transform.localPosition = new Vector3(transform.localPosition.x - 155f, transform.localPosition.y, transform.localPosition.z);
            }
            m_Animator.Play("Zeus_Wild_move", 0, 0);
        }

        /// <summary>
        /// 小獎動畫撥放
        /// </summary>
        public void Bingo()
        {
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Zeus_Wild_move"))
            {
                transform.localPosition = new Vector3(transform.localPosition.x - 155f, transform.localPosition.y, transform.localPosition.z);
            }
            StopBingoSound();
            m_Animator.Play("Zeus_Wild_bingo", 0, 0);
            m_ZeusSpineAnimation.ResetSpineAnima(-1f);
        }

        /// <summary>
        /// 停止小獎動畫撥放
        /// </summary>
        public void StopBingo()
        {
            StopBingoSound();
            // Jumping the bingo state to normalised time 1 shows its end pose; a wild still in its
            // appear state is left playing that state.
            if (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Zeus_Wild_appear"))
            {
                m_Animator.Play("Zeus_Wild_bingo", 0, 1);
            }
            m_ZeusSpineAnimation.StopSpineAnima();
        }

        /// <summary>
        /// 消失動畫撥放
        /// </summary>
        public void Disappear()
        {
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Zeus_Wild_move"))
            {
                transform.localPosition = new Vector3(transform.localPosition.x - 155f, transform.localPosition.y, transform.localPosition.z);
            }
            m_Animator.Play("Zeus_Wild_over", 0, 0);
        }

        /// <summary>
        /// 讓Bingo語音停止
        /// </summary>
        private void StopBingoSound()
        {

        }
    }
}
