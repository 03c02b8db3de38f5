/*
 * Slides a game info board down into place and back up with DOTween, playing a sound each way.
 * Init hides the board and zeroes both positions, and SetOddsDic passes odds data to the board.
 * Show and Hide ignore repeated calls through two flags, which reset only when the hide tween
 * completes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class GG_InfoController : MonoBehaviour
    {
        [SerializeField]
        private UGUI_GameInfoBoard m_InfoBoard;
        private bool m_IsShowing;
        private bool m_IsPrepareClosing; //關閉UI時,等待OnComplete的判斷
        private Vector3 m_StartPosition;
        private Vector3 m_EndPosition;

        private const float c_AppearTime = 0.2f;
        private const string c_BoardTweenKey = "InfoBoardTween";

        private void OnDestroy()
        {
            // Kills the board tween by its id so that no tween or OnComplete runs after this
            // object is gone.
            if (DOTween.IsTweening(c_BoardTweenKey) == true)
            {
                DOTween.Kill(c_BoardTweenKey);
            }

            if (m_InfoBoard == null)
            {
                return;
            }
        }
        /// <summary>
        /// 元件初始化
        /// </summary>
        public void Init()
        {
            if (m_InfoBoard == null)
            {
                return;
            }

            m_IsShowing = false;
            m_StartPosition = new Vector3(0, 0);
            m_EndPosition = new Vector3(0, 0);
            m_InfoBoard.gameObject.SetActive(false);
        }
        /// <summary>
        /// 使用資料初始化
        /// </summary>
        /// <param name="OddsDic"></param>
        public void SetOddsDic(Dictionary<int, float[]> OddsDic)
        {
            if (m_InfoBoard == null)
            {
                return;
            }

            m_InfoBoard.Init(OddsDic);
        }

        /// <summary>
        /// 開啟Info
        /// </summary>
        public void Show()
        {
            // m_IsShowing stays true until the hide tween finishes, so a Show during a closing
            // slide is ignored.
            if (m_IsShowing)
            {
                return;
            }

            SlotAudioManager.Instance.PlayOnce("open_info");
            m_IsShowing = true;
            m_IsPrepareClosing = false;

            // The start is the end raised by 2000 local units; with the end at the origin, the
            // board moves from y = 2000 to 0 in 0.2 seconds.
            m_StartPosition = new Vector3(m_EndPosition.x, m_EndPosition.y + 2000, m_EndPosition.z);
            m_InfoBoard.transform.localPosition = m_StartPosition;
            m_InfoBoard.Show();
            m_InfoBoard.transform.DOLocalMove(m_EndPosition, c_AppearTime)
                .SetEase(Ease.Linear)
                .SetId(c_BoardTweenKey);
        }

        /// <summary>
        /// 關閉Info
        /// </summary>
        public void Hide()
        {
            // Blocks a second hide tween while one is running; both flags reset only in
            // OnComplete, which also deactivates the board.
            if (m_IsPrepareClosing)
            {
                return;
            }

            m_IsPrepareClosing = true;

            SlotAudioManager.Instance.PlayOnce("close_ui");
            m_InfoBoard.transform.DOLocalMove(m_StartPosition, c_AppearTime)
                .SetEase(Ease.Linear)
                .OnComplete(()=>
                {
                    m_IsShowing = false;
                    m_IsPrepareClosing = false;
                    m_InfoBoard.gameObject.SetActive(false);
                })
                .SetId(c_BoardTweenKey);
        }
    }
}
