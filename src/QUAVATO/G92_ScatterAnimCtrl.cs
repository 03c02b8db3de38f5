/*
 * Scatter animation symbol with a sprite-frame loop: its sprite is reset to opaque white whenever
 * it is enabled or disabled, and after each finished clip the loop restarts at the index that
 * G92_GameManager's SymbolShowCtrl returns from GetFirstScatterLoopIndex.
 */
namespace QUAVATO
{
    using UnityEngine;

    // Scatter Animation Symbol 控制
    public class G92_ScatterAnimCtrl : G92_AnimSymCtrl
    {
        // Loop 動畫控制
        [SerializeField]
        private UGUI_Sprite_Animation m_LoopAnimCtrl;

        private void OnEnable()
        {
            // Opaque white leaves the sprite's own colours as drawn, so a tint from earlier use
            // does not carry over.
            if (m_Sprite != null)
            {
                m_Sprite.color = new Color(1, 1, 1, 1);
            }
        }

        private void OnDisable()
        {
            if (m_Sprite != null)
            {
                m_Sprite.color = new Color(1, 1, 1, 1);
            }
        }

        /// <summary>
        /// 依照 LoopStart 播放 LoopAni
        /// </summary>
        public override void PlayLoop(int LoopStartIndex)
        {
            base.PlayLoop(LoopStartIndex);

            // Set before Play so this loop starts at LoopStartIndex rather than a previous start.
            m_LoopAnimCtrl.m_iStartIndex = LoopStartIndex;
            m_LoopAnimCtrl.Play();
        }

        /// <summary>
        /// 取得當前 Loop 次數
        /// </summary>
        public override int GetLoopTime()
        {
            if (m_LoopAnimCtrl != null)
            {
                // This is the loop's current frame index; without a loop controller the result is
                // 0.
                return m_LoopAnimCtrl.GetFrameIndex;
            }

            return 0;
        }

        /// <summary>
        /// 動畫跳轉及重播
        /// </summary>
        protected override void OnAnimComplete()
        {
            // Set before the base call, so the base handling already sees the clip as ended.
            m_IsAnimEnd = true;

            base.OnAnimComplete();

            // 曾經播過次數
            PlayLoop(G92_GameManager.Instance.SymbolShowCtrl.GetFirstScatterLoopIndex());
        }
    }
}
