namespace QUAVATO
{
    using UnityEngine;
    using UnityEngine.UI;

    // 92 Prewin 控制
    public class G92_PrewinCtrl : MonoBehaviour
    {
        [SerializeField]
        private WheelblockCtrlExBase m_WheelController;

        [SerializeField]
        private Animator[] m_PrewinObjectAry;
        private int m_PrewinObjCount;

        private AudioSource m_PlayingAudio;
        private AudioSource m_ScatterPlayingAudio;

        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;

            m_PrewinObjCount = m_PrewinObjectAry.Length;
        }

        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
            // Stops both loops here so they do not outlive this controller.
            StopPlayPrewinAudio();
            StopScatterAudio();
        }

        protected void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            PlayPrewin(CtrlIndex, WheelIndex);
        }

        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            StopPlayPrewinAudio();

            // Only the wheel with index 4 ends the scatter loop; earlier wheels stop just the
            // prewin sound.
            if (WheelIndex == 4)
            {
                StopScatterAudio();
            }
        }

        protected void PlayPrewin(int CtrlIndex, int WheelIndex)
        {
            // A new prewin replaces the previous wheel's loop, so at most one prewin sound plays
            // at a time.
            if (m_PlayingAudio != null)
            {
                StopPlayPrewinAudio();
            }

            m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");

            // Scatter 聲音
            if (m_ScatterPlayingAudio == null)
            {
                // Started only when none is playing, so successive prewin wheels share one scatter
                // loop instead of stacking copies.
                m_ScatterPlayingAudio = SlotAudioManager.Instance.PlayLoop("92_Scatter_Loop");
            }


            // 播轉軸動畫
            if (WheelIndex < m_PrewinObjCount && m_PrewinObjectAry[WheelIndex] != null)
            {
                // The clip name is built from the open frame count for this wheel, so each count
                // needs a matching state on the Animator; playing from normalized time 0 restarts
                // it even if it is already running.
                m_PrewinObjectAry[WheelIndex].Play("Laterns_prewinx" + G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(WheelIndex), 0, 0);
            }
        }

        private void StopPlayPrewinAudio()
        {
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }

            m_PlayingAudio = null;
        }

        private void StopScatterAudio()
        {
            if (m_ScatterPlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_ScatterPlayingAudio);
            }

            m_ScatterPlayingAudio = null;
        }
    }

    // Scatter Animation Symbol 控制
    public class G92_ScatterAnimCtrl : G92_AnimSymCtrl
    {
        // Loop 動畫控制
        [SerializeField]
        private UGUI_Sprite_Animation m_LoopAnimCtrl;

        private void OnEnable()
        {
            // Colour is reset to opaque white on both enable and disable, so a reused symbol never
            // keeps a tint.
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
                // Returns the loop animation's frame index; without a loop controller this is 0.
                return m_LoopAnimCtrl.GetFrameIndex;
            }

            return 0;
        }

        /// <summary>
        /// 動畫跳轉及重播
        /// </summary>
        protected override void OnAnimComplete()
        {
            // Set before the base call so the base completion logic sees the animation as ended.
            m_IsAnimEnd = true;

            base.OnAnimComplete();

            // 曾經播過次數
            PlayLoop(G92_GameManager.Instance.SymbolShowCtrl.GetFirstScatterLoopIndex());
        }
    }
}
