/*
 * Turns method calls, such as those fired by Animator animation events, into invocations of the
 * matching public Action fields, so other components can react by subscribing. Each relay does
 * nothing when no listener is attached. Two methods act directly: one deactivates this GameObject,
 * and the other plays the "board_close" sound once.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G110_AnimationEvent : MonoBehaviour
    {
        #region variable
        public Action<int> Event_PlayLevelUp;
        public Action Event_ChangeLevelNumber;
        public Action Event_ChangeBG;
        public Action Event_ChangeTargetBG;
        public Action Event_StartLevelUp;
        public Action Event_AnimeStartLoop;
        public Action Event_AnimeEnd;
        #endregion variable

        /// <summary>
        /// 播放JP升等表演
        /// </summary>
        /// <param name="_index"></param>
        public void PlayJpAwardLevelUp(int _index)
        {
            // Passes the caller's index through unchanged to the level-up listener.
            Event_PlayLevelUp?.Invoke(_index);
        }

        /// <summary>
        /// 切換Level上層數字
        /// </summary>
        public void ChangeLevelNumber()
        {
            Event_ChangeLevelNumber?.Invoke();
        }

        /// <summary>
        /// 切換BackGround
        /// </summary>
        public void ChangeBG()
        {
            Event_ChangeBG?.Invoke();
        }
        /// <summary>
        /// 切換BackGround
        /// </summary>
        public void ChangeTargetBG()
        {
            Event_ChangeTargetBG?.Invoke();
        }

        /// <summary>
        /// 動畫結束強制關閉自己
        /// </summary>
        public void AnimeEndCloseSelf()
        {
            // Deactivating this GameObject also stops its Animator, so events placed later in the
            // same clip won't run.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 開始升級事件
        /// </summary>
        public void AnimeStartLoop()
        {
            Event_AnimeStartLoop?.Invoke();
        }

        /// <summary>
        /// 結束動畫事件
        /// </summary>
        public void AnimeEnd()
        {
            Event_AnimeEnd?.Invoke();
        }

        /// <summary>
        /// 開始升級事件_送到外部執行Callback
        /// </summary>
        public void StartLevelUp()
        {
            // Lets outside code run its level-up callback at the frame the animation marks.
            Event_StartLevelUp?.Invoke();
        }

        public void PlayBoardOutSound() {
            SlotAudioManager.Instance.PlayOnce("board_close");
        }
    }
}
