/*
 * Extends UGUI_Sprite_Animation so that a sequence can start or stay stopped on enable, rewinds to
 * the first frame on disable, and can have its sprite list swapped at runtime.
 */
using System.Collections.Generic;
using UnityEngine;


#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]Sprite Animation
    /// </summary>
    public class G97_SpriteAnim : UGUI_Sprite_Animation {
        [SerializeField]
        protected bool m_IsPlayOnEnable = true;
        /// <summary>
        /// Awake
        /// </summary>
        private void Awake() {
            // Stops on creation so nothing plays before OnEnable decides.
            Stop();
        }
        /// <summary>
        /// On Enable
        /// </summary>
        private void OnEnable() {
            if(m_IsPlayOnEnable) {
                Play();
            } else {
                Stop();
            }
        }
        /// <summary>
        /// On Disable
        /// </summary>
        void OnDisable() {
            Stop();
            // Rewinds the frame index and elapsed time, so the next enable plays from the first
            // frame.
            mIndex = 0;
            mDelta = 0f;
        }
        public void ResetSpriteList(Sprite[] ary) {
            // Replaces the whole list rather than appending, so no frames from an earlier digit
            // remain.
            mSpriteNames.Clear();
            mSpriteNames.AddRange(ary);
        }
    }
}
#endregion
