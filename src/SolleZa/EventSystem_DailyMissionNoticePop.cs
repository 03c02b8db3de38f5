/*
 * Shows a brief daily mission notice placed over the top bar's event symbol. Start hides it at
 * zero scale, positions it and begins the base class fade schedule. It then reveals it at full
 * scale after 0.1 seconds. Clicking cancels the scheduled ShowFinished and closes the notice at
 * once.
 */
namespace SolleZa
{
    using UnityEngine;

    /// <summary>
    /// Event - 每日任務 - 浮提示
    /// </summary>
    public class EventSystem_DailyMissionNoticePop : PopupNoticeBase
    {
        #region Private Methods:
        // Use this for initialization
        private void Start () {
            // 延遲 0.1秒, 更新正確的Active
            Invoke("InvokeShow", 0.1f);
            transform.localScale = Vector3.zero;

            this.SetPosition();
            StartShowAndSetSchedule(m_fFadeInDurationTime, m_fShowDurationTime, m_fFadeOutDurationTime);
        }

        private void SetPosition()
        {
            // Set Position
            if (TopBarMainRoot.MonoRef != null)
            {
                // If the top bar is absent, the notice keeps its prefab position.
                transform.position = TopBarMainRoot.MonoRef.GetEventSymbolTransform().position;
            }
        }
        private void InvokeShow()
        {
            transform.localScale = Vector3.one;
        }

        // ClickEvent
        public void OnClick()
        {
            // 如果點擊到的話, 取消排成執行 ShowFinished()
            CancelInvoke("ShowFinished");
            this.Close();
        }

        private void ShowFinished()
        {
            // Closes the notice when its scheduled show time ends.
            this.Close();
        }
        #endregion
    }
}
