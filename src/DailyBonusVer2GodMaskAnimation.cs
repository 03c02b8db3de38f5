/*
 * Switches the legacy mask animation to match the Animator's current layer-0 state, cross-fading
 * with zero time so the change is instant. States not listed leave the mask as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusVer2GodMaskAnimation : MonoBehaviour {

    // ---------- Property ----------
    public Animator m_GODAnimator;                  // 神Animator(Spine)
    public Animation m_GodMaskAnimation;

    // ---------- Function ----------
    public void GODAnimationMaskChange()
    {
        // Four states (SHAKE, PUSH, REACH and RESULT) share the run-dice mask clip.
        if (m_GODAnimator.GetCurrentAnimatorStateInfo(0).IsName("DEFAULT"))
        {
            m_GodMaskAnimation.CrossFade("GOD_IdleT", 0f);
        }
        else if (m_GODAnimator.GetCurrentAnimatorStateInfo(0).IsName("SHAKE") ||
                 m_GODAnimator.GetCurrentAnimatorStateInfo(0).IsName("PUSH") ||
                 m_GODAnimator.GetCurrentAnimatorStateInfo(0).IsName("REACH") ||
                 m_GODAnimator.GetCurrentAnimatorStateInfo(0).IsName("RESULT"))
        {
            m_GodMaskAnimation.CrossFade("GOD_RundiceT", 0f);
        }
        else if (m_GODAnimator.GetCurrentAnimatorStateInfo(0).IsName("HAPPY"))
        {
            m_GodMaskAnimation.CrossFade("GOD_happyT", 0f);
        }
    }

    void Update()
    {
    }

}
