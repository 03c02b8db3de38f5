/*
 * Keeps a scatter symbol's loop animation in step with the first scatter shown. When this
 * scatter's stop animation finishes, its loop starts at the frame the first scatter's loop is on,
 * or at 0 if there is no first scatter.
 */
using UnityEngine;

namespace QUAVATO {
    public class G98_ScatterCtrl : MonoBehaviour {
        [SerializeField] private UGUI_Sprite_Animation m_StopAnim;
        [SerializeField] private UGUI_Sprite_Animation m_LoopAnim;

        private bool m_IsPlayLoopAnim;

        private void Awake()
        {
            m_IsPlayLoopAnim = false;
            m_StopAnim.m_OnFinish += OnStopAnimComplete;
        }

        private void OnEnable()
        {
            m_LoopAnim.Stop();
        }

        private void OnDestroy()
        {
            m_StopAnim.m_OnFinish -= OnStopAnimComplete;
        }

        private void OnDisable()
        {
            // Resets so that a later enable starts from frame 0, and GetLoopAnimFrameIndex reports
            // 0 until the loop runs again.
            m_IsPlayLoopAnim = false;
            m_LoopAnim.m_iStartIndex = 0;
            m_LoopAnim.Stop(0);
        }

        public int GetLoopAnimFrameIndex()
        {
            if (m_IsPlayLoopAnim) {
                return m_LoopAnim.GetFrameIndex;
            }

            return 0;
        }

        private void OnStopAnimComplete()
        {
            m_IsPlayLoopAnim = true;
            m_LoopAnim.m_iStartIndex = G98_GameManager.Instance.SymbolShowCtrl.GetFirstScatterLoopTime();
            m_LoopAnim.Play();
        }
    }
}
