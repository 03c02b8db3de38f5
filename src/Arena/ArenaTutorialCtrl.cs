/*
 * Shows one arena tutorial panel at a time. Start hides all the panels, and ShowToturialStage uses
 * the tutorial type's numeric value as an index into the panel array. Showing the room-info
 * tutorial writes 0 to the lobby tutorial save key. Closing through the dark background asks the
 * lobby to re-enable its scroll view before the panel is hidden.
 */
using UnityEngine;

namespace Arena
{
    public class ArenaTutorialCtrl : MonoBehaviour
    {
        private int m_iToturialStage;

        /// <summary>
        /// 各種玩法教學圖面板( 遊戲共4種玩法會有對應教學面板）
        /// </summary>
        public GameObject[] m_ArenaTutorialGobjAry = new GameObject[0];

        void Start()
        {
            CloseTutirail();
        }

        private void CloseTutirail()
        {
            for (int i = 0; i < m_ArenaTutorialGobjAry.Length; i++)
            {
                if (m_ArenaTutorialGobjAry[i] != null)
                {
                    m_ArenaTutorialGobjAry[i].SetActive(false);
                }
            }
        }

        public void ShowToturialStage(ToturialType ToturialTypeNow)
        {
            m_iToturialStage = (int)ToturialTypeNow;
            // An index past the end of the array matches no slot, so every panel ends up hidden.
            for (int i = 0; i < m_ArenaTutorialGobjAry.Length; i++)
            {
                if ( i == m_iToturialStage && m_ArenaTutorialGobjAry[i] != null)
                {
                    m_ArenaTutorialGobjAry[i ].SetActive( true );
                }
                else if( i != m_iToturialStage && m_ArenaTutorialGobjAry[i] != null)
                {
                    m_ArenaTutorialGobjAry[i].SetActive(false);
                }
                else
                {
                    // Reached only for null slots, which are logged and not touched.
                    Debug.LogError("物件Null，請檢查問題!");
                }
            }

            //如果是顯示房間資訊面板，之後就不再顯示
            if (ToturialTypeNow == ToturialType.ROOMINFO)
            {
                Local.SetInt(SaveType.ARENA_LOBBY_TUTORIAL_SHOW, 0);

            }
        }

        /// <summary>
        /// 點擊是否恢復面板旋轉
        /// </summary>
        public void OnClickDrakBg(GameObject CloseGobj)
        {
            // The lobby callback is optional. The panel is hidden even when the lobby or its
            // callback is missing.
            if (ArenaLobby.MonoRef != null && ArenaLobby.MonoRef.m_SetArenaTutorialScrollView != null)
            {
                ArenaLobby.MonoRef.m_SetArenaTutorialScrollView(true);
            }
            CloseGobj.SetActive(false);
        }
    }
}
