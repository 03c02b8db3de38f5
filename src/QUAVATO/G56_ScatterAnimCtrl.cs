/*
 * Plays a sprite animation in two stages: a one-shot stop animation from one atlas, then a looping
 * one from another. OnEnable resets to the stop stage and subscribes to the finish callback. When
 * the callback fires, the handler unsubscribes itself and switches atlas, first sprite, frame rate
 * and name prefix to the loop stage. If SetPreAnim supplied another animation, the loop starts one
 * frame past that animation's current frame.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G56_ScatterAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        private UISprite m_Sprite;
        [SerializeField]
        private UISpriteAnimation m_Anim;
        [SerializeField]
        private UIAtlas m_StopAnimAtlas;
        [SerializeField]
        private UIAtlas m_LoopAnimAtlas;
        [SerializeField]
        private string m_StopAnimName;
        [SerializeField]
        private string m_LoopAnimName;
        [SerializeField]
        private int m_StopAnimFps;
        [SerializeField]
        private int m_LoopAnimFps;
        
        /// <summary>
        /// Cleared by ResetAnim on every enable, so SetPreAnim has effect only if it is called
        /// after the object is enabled for that cycle.
        /// </summary>
        private UISpriteAnimation m_LastAnim;


        public void SetPreAnim(UISpriteAnimation m_anim)
        {
            m_LastAnim = m_anim;
        }

        private void OnDestroy()
        {
            m_Anim.m_OnFinish -= OnStopAnimFinish;
        }

        private void OnEnable()
        {
            ResetAnim();
            m_Anim.m_OnFinish += OnStopAnimFinish;
        }

        private void OnStopAnimFinish()
        {
            m_Anim.m_OnFinish -= OnStopAnimFinish;
            m_Anim.loop = true;
            m_Sprite.atlas = m_LoopAnimAtlas;
            // The sprite is set to the first frame name (prefix plus "01") and resized before the
            // animation rebuilds its frame list from the new prefix.
            m_Sprite.spriteName = m_LoopAnimName + "01";
            m_Sprite.MakePixelPerfect();
            m_Sprite.enabled = false;
            m_Sprite.enabled = true;
            m_Anim.framesPerSecond = m_LoopAnimFps;
            m_Anim.namePrefix = m_LoopAnimName;
            m_Anim.RebuildSpriteList();
            m_Anim.ResetToBeginning();
            if (m_LastAnim != null)
            {
                m_Anim.FrameIndex = m_LastAnim.FrameIndex + 1;
            }
        }

        private void ResetAnim()
        {
            m_LastAnim = null;
            m_Anim.loop = false;
            m_Sprite.atlas = m_StopAnimAtlas;
            m_Sprite.spriteName = m_StopAnimName + "01";
            m_Sprite.MakePixelPerfect();
            m_Anim.framesPerSecond = m_StopAnimFps;
            m_Anim.namePrefix = m_StopAnimName;
            m_Anim.RebuildSpriteList();
            m_Anim.ResetToBeginning();
        }

    }
}
