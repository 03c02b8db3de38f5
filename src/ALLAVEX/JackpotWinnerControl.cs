/*
 * Standalone winner list window that builds its boxes from a JackpotHighRoller's winner list.
 * OnInit draws the list when it is available. When the list is null, OnInit shows the loading
 * circle and checks the same list again every three seconds until it appears. Each call to
 * SetWinnerList adds fresh boxes under the grid rather than reusing existing ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    public class JackpotWinnerControl : MonoBehaviour
    {
        public JackpotHighRoller m_JackpotHighRoller;
        public UIScrollView m_WinnerScrollView;
        public UIGrid m_WinnerGrid;
        public GameObject m_WinnerBoxPrefabs;
        public JackpotWinnerItem m_GoldWinnerBox;
        public UILabel m_NoWinnerLabel;
        public GameObject LoadingCircle;
        public int RedWinnerCountMax = -1;

        void Start()
        {
        }

        public void OnInit(List<JackpotWinnerData> m_WinnerData)
        {
            if (m_WinnerData != null)
            {
                LoadingCircle.SetActive(false);
                // Stopping coroutines ends any pending three-second retry before the list is
                // built.
                StopAllCoroutines();
                SetWinnerList(m_WinnerData);
            }
            else
            {
                LoadingCircle.SetActive(true);
                StartCoroutine(GetWinnerList());
            }
        }

        private IEnumerator GetWinnerList()
        {
            yield return new WaitForSeconds(3f);//特別慢的情形下等3秒鐘
            // Calls back into OnInit, so the wait repeats for as long as the list stays null.
            OnInit(m_JackpotHighRoller.WinnerData_List);
        }

        protected void SetWinnerList(List<JackpotWinnerData> JsonWinnerDataList)
        {
            var iTotalElements = JsonWinnerDataList.Count;

            // An empty list shows the no-winner label and adds no boxes.
            if (iTotalElements == 0)
            {
                m_NoWinnerLabel.gameObject.SetActive(true);
                return;
            }
            m_NoWinnerLabel.gameObject.SetActive(false);

            for (int i = 0; i < iTotalElements; i++)
            {
                JackpotWinnerData ArrayItem = JsonWinnerDataList[i];

                GameObject boxObject = null;

                boxObject = NGUITools.AddChild(m_WinnerGrid.gameObject, m_WinnerBoxPrefabs);

                boxObject.SetActive(true);
                var JackpotWinnerBox = boxObject.GetComponent<JackpotWinnerItem>();
                JackpotWinnerBox.Init(ArrayItem);
                // A picture is requested for every box right away.
                JackpotWinnerBox.ReloadUserPic();
                JackpotWinnerBox.HeadBtnClickEvent += ShowPlayerInfo;
            }
            m_WinnerGrid.Reposition();
        }

        public void ShowPlayerInfo(string UserID)
        {
            var window = UIManagerTool.s_UIManageTool.OnOpenUI(UIManager.UIList.PlayerInfo);

            if (window != null)
            {
            }

            SystemMessageControl.IsMsgShow = true;
        }

        public void OnClose()
        {
            UIManagerTool.s_UIManageTool.OnCloseUI(gameObject);
        }

        void OnDestroy()
        {
            StopAllCoroutines();
        }
    }
}
