/*
 * Drives a scatter symbol's animation. A stop animation plays first, and when it finishes a loop
 * animation takes over. The loop's start frame is taken from the first scatter that
 * G97_SymbolShowCtrl has remembered, so several scatters loop in step. Disabling the object resets
 * the loop back to frame 0.
 */
using UnityEngine;

#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]Scatter Ctrl
    /// </summary>
    public class G97_ScatterCtrl : MonoBehaviour {
#region Parameters
        [SerializeField]
        private UGUI_Sprite_Animation m_StopAnim;
        [SerializeField]
        private UGUI_Sprite_Animation m_LoopAnim;
        private bool m_IsPlayLoopAnim;
#endregion

#region BuiltIn-Function
        /// <summary>
        /// Awake
        /// </summary>
        void Awake() {
            //Init
            m_IsPlayLoopAnim = false;
            // Hooks the stop animation's finish, which is the only place where the loop starts.
            m_StopAnim.m_OnFinish += OnStopAnimComplete;
        }
        /// <summary>
        /// On destroy
        /// </summary>
        void OnDestroy() {
            m_StopAnim.m_OnFinish -= OnStopAnimComplete;
        }
        /// <summary>
        /// On disable
        /// </summary>
        void OnDisable() {
            // Clears the loop state so a reused instance starts fresh from frame 0.
            m_IsPlayLoopAnim = false;
            m_LoopAnim.m_iStartIndex = 0;
            m_LoopAnim.Stop(0);
        }
#endregion
#region Function
        /// <summary>
        /// 取得播放中的動畫Frame
        /// </summary>
        /// <returns></returns>
        public int GetLoopAnimFrameIndex() {
            if(m_IsPlayLoopAnim) {
                // Reports a frame only while the loop is running. Before that it returns 0, so
                // scatters that sync to it start at the beginning.
                return m_LoopAnim.GetFrameIndex;
            }
            return 0;
        }
        /// <summary>
        /// On Stop Anim Complete
        /// </summary>
        private void OnStopAnimComplete() {
            m_IsPlayLoopAnim = true;
            // Starts this loop at the first scatter's current frame. If no first scatter is set,
            // it starts at 0.
            m_LoopAnim.m_iStartIndex = G97_GameManager.Instance.SymbolShowCtrl.GetFirstScatterLoopTime();
            m_LoopAnim.Play();
        }
#endregion
    }
}
#endregion
