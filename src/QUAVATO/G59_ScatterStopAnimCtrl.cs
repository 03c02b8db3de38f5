/*
 * Shows a scatter symbol's stop animation first. When that animation's finish event fires, it
 * switches to the looping animation and can copy the frame index of another loop animation so the
 * scatters loop in step. OnEnable shows the stop object again, subscribes the handler and clears
 * the reference. SetRefLoopAnim therefore only counts when it is called after enabling.
 */
using QUAVATO;
using UnityEngine;

namespace QUAVATO {
    /// <summary>
    /// Scatter停輪動畫控制器
    /// </summary>
    public class G59_ScatterStopAnimCtrl : MonoBehaviour {
        [SerializeField]
        private GameObject m_StopAnimObj;

        [SerializeField]
        private GameObject m_LoopAnimObj;

        private UIMultiAtlasAnimation m_StopAnim;
        private UISpriteAnimation m_LoopAnim;
        private UISpriteAnimation m_RefLoopAnim;

        private void Awake() {
            m_StopAnim = m_StopAnimObj.GetComponent<UIMultiAtlasAnimation>();
            m_LoopAnim = m_LoopAnimObj.GetComponent<UISpriteAnimation>();
        }

        private void OnEnable() {
            m_StopAnimObj.SetActive(true);
            m_LoopAnimObj.SetActive(false);

            // Removed again inside OnStopAnimEnd once it runs, and in OnDestroy.
            m_StopAnim.Event_PlayFinished += OnStopAnimEnd;

            m_RefLoopAnim = null;
        }

        public void SetRefLoopAnim(UISpriteAnimation _anim) {
            m_RefLoopAnim = _anim;
        }

        public UISpriteAnimation GetLoopAnim() {
            return m_LoopAnim;
        }

        public void SetSpriteDepth(int _depth) {
            m_LoopAnimObj.GetComponent<UISprite>().depth = _depth;
            m_StopAnimObj.GetComponent<UISprite>().depth = _depth;
        }

        private void OnStopAnimEnd(UIMultiAtlasAnimation _anim) {
            m_StopAnim.Event_PlayFinished -= OnStopAnimEnd;

            m_StopAnimObj.SetActive(false);
            m_LoopAnimObj.SetActive(true);

            // With a reference, this loop starts on the earlier scatter's current frame; without
            // one it keeps its own frame.
            if (null != m_RefLoopAnim)
                m_LoopAnim.FrameIndex = m_RefLoopAnim.FrameIndex;
        }

        private void OnDestroy() {
            m_StopAnim.Event_PlayFinished -= OnStopAnimEnd;
        }
    }
}
