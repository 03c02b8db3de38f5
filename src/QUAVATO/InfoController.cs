/*
 * Drives the info board popup. Init hides the board and, when
 * CustomSettingData.s_GameInfoSettingData exists, applies its atlas and panel depth; SetOddsDic
 * subscribes to the board's close click and passes the odds table on. Show drops the board from
 * 2000 units above its rest position into place in 0.2 seconds. Hide raises SlotGDK's
 * info-page-closed event, tweens the board back up and deactivates it when done. m_IsShowing
 * blocks Show until a hide finishes, and m_IsPrepareClosing ignores close clicks while a hide
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class InfoController : GameInfoControllerBase
    {
        [SerializeField]
        private GameInfoBoard m_InfoBoard;
        [SerializeField]
        private SwitchAtlasTool m_SwitchAtlasTool;
        [SerializeField]
        private PanelRedepthTool m_PanelRedepthTool;
        private bool m_IsShowing;
        private bool m_IsPrepareClosing;
        private Vector3 m_StartPosition;
        private Vector3 m_EndPosition;
        private const float c_AppearTime = 0.2f;
        private const string c_BoardTweenKey = "InfoBoardTween";

        void OnDestroy()
        {
            // Show and Hide share this one ID, so this stops whichever slide is running.
            if (DOTween.IsTweening(c_BoardTweenKey))
                DOTween.Kill(c_BoardTweenKey);
            if (m_InfoBoard == null)
                return;

            m_InfoBoard.Event_CloseClick -= OnInfoCloseClicked;
        }

        public override void Init()
        {
            if (m_InfoBoard == null)
                return;
            m_IsShowing = false;
            // The rest position is the local origin, and Show derives the off-screen start from
            // it.
            m_StartPosition = new Vector3(0, 0);
            m_EndPosition = new Vector3(0, 0);
            m_InfoBoard.gameObject.SetActive(false);

            // 根據是否有 GameInfoSettingData（通常是DCC版）做額外設定
            var SettingTable = CustomSettingData.s_GameInfoSettingData;
            if (SettingTable != null)
            {
                if (SettingTable.m_InfoUIAltas != null)
                    SetAtlas(SettingTable.m_InfoUIAltas);
                SetPanelDepth(SettingTable.m_iPanelDepth);
            }
        }

        public override void SetOddsDic(Dictionary<int, int[]> OddsDic)
        {
            if (m_InfoBoard == null)
                return;
            m_InfoBoard.Event_CloseClick += OnInfoCloseClicked;
            m_InfoBoard.Init(OddsDic);
        }

        private void SetAtlas(UIAtlas PlatformStyleAtlas)
        {
            m_SwitchAtlasTool.SwitchAtlas(PlatformStyleAtlas);
        }

        private void SetPanelDepth(int NewPanelDepth)
        {
            m_PanelRedepthTool.ReDepth(NewPanelDepth);
        }

        public override void Show()
        {
            if (m_IsShowing)
                return;

            m_IsShowing = true;
            m_IsPrepareClosing = false;
            m_StartPosition = new Vector3(m_EndPosition.x, m_EndPosition.y + 2000, m_EndPosition.z);
            m_InfoBoard.transform.localPosition = m_StartPosition;
            m_InfoBoard.Show();
            m_InfoBoard.transform
                .DOLocalMove(m_EndPosition, c_AppearTime)
                .SetEase(Ease.OutCirc)
                .SetId(c_BoardTweenKey);
        }

        public override void Hide()
        {
            // Set before the event and tween so OnInfoCloseClicked ignores further clicks during
            // the slide-out.
            m_IsPrepareClosing = true;

            // 事件：info page 關閉時觸發
            if (SlotGDK.Instance.Event_InfoPageClosed != null)
                SlotGDK.Instance.Event_InfoPageClosed();

            m_InfoBoard.transform
                .DOLocalMove(m_StartPosition, c_AppearTime)
                .SetEase(Ease.OutCirc)
                .OnComplete(() =>
                {
                    // Only when the slide-out completes can Show run again, and only then is the
                    // board deactivated.
                    m_IsShowing = false;
                    m_IsPrepareClosing = false;
                    m_InfoBoard.gameObject.SetActive(false);
                })
                .SetId(c_BoardTweenKey);
        }

        private void OnInfoCloseClicked()
        {
            if (m_IsPrepareClosing)
                return;
            Hide();
        }
    }
}
