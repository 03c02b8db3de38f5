/*
 * Drives one Spine-animated bomb symbol: a Wait loop, a looping or one-shot Respin, and an
 * appear-complete event. SetDepth records the first sorting order it receives after each enable
 * and applies the order it is given to the Spine mesh. PlayBingo and PlayRespin reapply that
 * recorded order, while the Wait, appear and respin-complete paths use order 1. OnDisable clears
 * the record and re-enables the Animator.
 */
using System;
using QUAVATO;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    public class G103_BombSingleSymCtrl : G103_BombSymCtrl
    {
        public Action<G103_BombSingleSymCtrl> Event_AppearComplete;

        [SerializeField] private SpineAnimationCtrl m_SpineCtrl;
        private MeshRenderer m_MeshRenderer;
        /// <summary>
        /// -1 means no depth has been recorded since the last disable.
        /// </summary>
        private int m_Depth = -1;

        /// <summary>
        /// 設定圖示深度
        /// </summary>
        /// <param name="depth"></param>
        public override void SetDepth(int depth)
        {
            // Only the first call after a reset is recorded; later calls change the renderer but
            // not m_Depth. If PlayBingo runs before any SetDepth, -1 is both recorded and applied.
            if (m_Depth == -1)
            {
                m_Depth = depth;
            }

            if (m_MeshRenderer == null)
            {
                // The renderer is fetched once from the Spine object and cached.
                m_MeshRenderer = m_SpineCtrl.GetSpineAnime.GetComponent<MeshRenderer>();
            }
            m_MeshRenderer.sortingOrder = depth;
        }

        private void OnDisable()
        {
            if(m_MainAnimator!=null)
            {
                m_MainAnimator.enabled = true;
            }
            // Reset so the next activation records a fresh depth.
            m_Depth = -1;
        }

        /// <summary>
        /// 顯示重連中獎動畫
        /// </summary>
        public void PlayRecoveryBingo()
        {
            if (m_MainAnimator != null)
            {
                // The Animator stays off for the looping Respin until OnDisable turns it back on.
                m_MainAnimator.enabled = false;
            }
            PlayBingo();
        }

        /// <summary>
        /// 顯示中輪動畫
        /// </summary>
        public void PlayBingo()
        {
            SetDepth(m_Depth);
            m_SpineCtrl.m_sAnimationName = "Respin";
            m_SpineCtrl.IsLoop = true;
            m_SpineCtrl.ResetSpineAnima(-1f);
        }

        /// <summary>
        /// 播放Respin動畫
        /// </summary>
        public void PlayRespin()
        {
            SetDepth(m_Depth);
            m_SpineCtrl.m_sAnimationName = "Respin";
            m_SpineCtrl.IsLoop = false;
            // The completion handler is registered so the one-shot Respin can drop back to order 1
            // when it ends.
            m_SpineCtrl.SetCompleteEvent(SpineRespinAnimComplete);
            m_SpineCtrl.ResetSpineAnima(-1f);
        }

        public void PlaySingleWaitAnim(float StartTime)
        {
            SetDepth(1);
            m_SpineCtrl.m_sAnimationName = "Wait";
            m_SpineCtrl.IsLoop = true;
            m_SpineCtrl.ResetSpineAnima(StartTime);
        }

        public override void ShowPrewin()
        {
        }

        /// <summary>
        /// 等待同步動畫用
        /// </summary>
        public override void StopFrameLoop()
        {
            if (m_MainAnimator != null)
            {
                m_MainAnimator.SetTrigger("FrameStop");
            }
        }

        /// <summary>
        /// 顯示長條發光
        /// </summary>
        public override void ShowWait(float NormalizeTime)
        {
            PlaySingleWaitAnim(NormalizeTime);
        }

        public override float GetWaitNormalizeTime()
        {
            // Returns 0 unless Wait is the current animation; otherwise it returns the Spine
            // controller's current animation time.
            return m_SpineCtrl.m_sAnimationName != "Wait" ? 0 : m_SpineCtrl.GetAnimationTime();
        }
        
        /// <summary>
        /// 顯示出獎動畫，如果不是輪盤則不會調用
        /// </summary>
        protected override void ShowReelAwardAnim()
        {
        }

        public override void CallAnimWithApeearComplete()
        {
            SetDepth(1);
            // Order 1 is applied before listeners run, and the event passes this instance.
            Event_AppearComplete?.Invoke(this);
        }

        #region - SpineEvents - 

        private void SpineRespinAnimComplete(string animationName)
        {
            // The handler unregisters itself so later animations do not trigger it, then drops to
            // order 1.
            m_SpineCtrl.SetCompleteEvent(null);
            SetDepth(1);
        }

        #endregion
    }
}
