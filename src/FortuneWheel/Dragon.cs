/*
 * Animates a dragon made of a front and a back Spine skeleton, plus a fire Animator. Both
 * skeletons get matching animations on track 0, so the two layers stay in step. Awake disables the
 * fire Animator and starts the idle loop. Fire plays a one-shot spin on both layers, queues the
 * loop after it, and enables and restarts the fire.
 */
using UnityEngine;
namespace FortuneWheel
{

    public class Dragon : MonoBehaviour
    {
        [SerializeField]
        private Spine.Unity.SkeletonAnimation m_TargetSpineFront;
        [SerializeField]
        private Spine.Unity.SkeletonAnimation m_TargetSpineBack;
        [SerializeField]
        private Animator m_DragonFire;

        void Awake()
        {
            m_DragonFire.enabled = false;
            Idle();
        }

        void InitAnimation()
        {
            m_TargetSpineFront.timeScale = 1;
            if (m_TargetSpineFront.state == null)
            {
                m_TargetSpineFront.Initialize(false);
            }
            m_TargetSpineBack.timeScale = 1;
            if (m_TargetSpineBack.state == null)
            {
                m_TargetSpineBack.Initialize(false);
            }
        }

        public void Idle()
        {
            InitAnimation();
            m_TargetSpineFront.state.SetAnimation(0, "Loop_front", true);
            m_TargetSpineBack.state.SetAnimation(0, "Loop_back", true);
            // Updating at zero time applies the new pose at once rather than on the next frame.
            m_TargetSpineFront.Update(0);
            m_TargetSpineBack.Update(0);
        }

        public void Fire()
        {
            InitAnimation();
            m_TargetSpineFront.state.SetAnimation(0, "Spin_front", false);
            m_TargetSpineBack.state.SetAnimation(0, "Spin_back", false);
            m_TargetSpineFront.Update(0);
            m_TargetSpineBack.Update(0);
            // With a delay of 0, the queued loop starts when the one-shot spin ends, so the dragon
            // returns to idle by itself.
            m_TargetSpineFront.state.AddAnimation(0, "Loop_front", true, 0f);
            m_TargetSpineBack.state.AddAnimation(0, "Loop_back", true, 0f);
            m_DragonFire.enabled = true;
            m_DragonFire.Play(0);
        }

    }
}
