/*
 * Keeps the scroll decoration's front and back Spine skeletons playing looping idle animations
 * from Awake onward.
 */
using UnityEngine;
using Spine.Unity;

namespace FortuneWheel
{
    public class Scroll : MonoBehaviour 
    {
        [SerializeField]
        SkeletonAnimation m_TargetSpineFront;
        [SerializeField]
        SkeletonAnimation m_TargetSpineBack;

        void Awake()
        {
            Idle();
        }

        void InitAnimation()
        {
            m_TargetSpineFront.timeScale = 1f;
            // Initialize runs only when a skeleton has no animation state yet, so that state is
            // usable in Idle.
            if (m_TargetSpineFront.state == null)
            {
                m_TargetSpineFront.Initialize(false);
            }

            m_TargetSpineBack.timeScale = 1f;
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
            // Update(0) applies the new animation's pose right away without advancing time.
            m_TargetSpineFront.Update(0);
            m_TargetSpineBack.Update(0);
        }
    }
}
