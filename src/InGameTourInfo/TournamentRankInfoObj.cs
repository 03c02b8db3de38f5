/*
 * Fills a tournament rank-info panel with localized text and hides it on close. SetMultLang pairs
 * each Text in TextList with a key by index, so the order of TextList in the Inspector decides
 * which line shows which key.
 */
using System.Collections.Generic;
using JallaNia;
using UnityEngine;
using UnityEngine.UI;

namespace InGameTourInfo
{
    public class TournamentRankInfoObj : MonoBehaviour
    {
        [SerializeField]
        private GameObject CloseBtn;

        [Header("Text")]
        [SerializeField]
        private List<Text> TextList;
        private List<string> m_TextContextList = new List<string>();

        /// <summary>
        /// Each call appends the six keys again, and the loop reads only indexes 0 to
        /// TextList.Count - 1, so TextList must hold at most six entries.
        /// </summary>
        public void SetMultLang()
        {
            InitTextContextList();
            for (int i = 0; i < TextList.Count; i++)
            {
                TextList[i].text = LanguageManager.Instance.GetStaticString(m_TextContextList[i]);
            }
        }

        private void InitTextContextList()
        {
            m_TextContextList.Add("TOUR_INFO_First");
            m_TextContextList.Add("TOUR_INFO_Second");
            m_TextContextList.Add("TOUR_INFO_Third");
            m_TextContextList.Add("TOUR_INFO_Fourth");
            m_TextContextList.Add("TOUR_INFO_Fifth");
            m_TextContextList.Add("TOUR_INFO_Sixth");
        }

        private void OnDestroy()
        {
            m_TextContextList.Clear();
            m_TextContextList = null;
        }

        public void OnClickCloseBtn()
        {
            // The panel is moved far off-screen before it is deactivated.
            this.gameObject.transform.localPosition = new Vector3(0, 10000, 0);
            this.gameObject.SetActive(false);
        }
    }
}
