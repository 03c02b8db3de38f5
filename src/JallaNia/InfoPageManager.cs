/*
 * Runs a paged help panel where only one page object is active at a time, changed by buttons, by
 * index or by a horizontal swipe, with a "current/total" counter and previous/next buttons kept in
 * step. Start localizes the tab labels and builds, once, a list of fish odds entries and a map
 * from fish name to a two-digit image id, both read from the FishInfoOdds table. GetOddsFishImg
 * reads that map and builds it first if Start has not run yet. Opening with OnlyFirstPage pins the
 * panel to page one and turns off navigation and swiping, and closing it then notifies
 * PlayerUIManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace JallaNia
{
    public class InfoPageManager : MonoBehaviour
    {
        #region Variable
        [Header("Page")]

        [SerializeField]
        List<GameObject> Page_ObjList;

        [SerializeField]
        GameObject LastPageBtn;
        [SerializeField]
        GameObject NextPageBtn;
        [SerializeField]
        GameObject DonotDisplayNextTimeIcon;
        [SerializeField]
        GameObject DonotDisplayObject;
        [SerializeField]
        Image BackgroundImg;
        [SerializeField]
        Text PageCount;

        [Header("Text")]
        [SerializeField]
        FH_TutorialUI.TextContent[] m_TextContentAry;
        List<string> m_TextContextList = new List<string>();

        [Header("Other")]
        [SerializeField]
        GameObject OddsItemPrefab;
        [SerializeField]
        Camera UICamera;
        [SerializeField]
        GameObject GrayImg;

        List<InfoFishOddsData> m_FishOddsDataList = new List<InfoFishOddsData>();
        public List<InfoFishOddsData> FishOddsDataList { get { return m_FishOddsDataList; } }

        /// <summary>
        /// Keyed by the table Name and valued by the zero-padded Img_ID; it is filled for every
        /// row, including rows that are not Enable and VIP rows left out of the odds list.
        /// </summary>
        Dictionary<string, string> m_FishNameToImge = new Dictionary<string, string>();

        /// <summary>
        /// Set by OnOpenInfoPage; while true, touches are ignored and closing reports back to
        /// PlayerUIManager.
        /// </summary>
        bool m_OnlyFirstPage = false;

      
        int m_CurrentPageIndex = 0;

        /// <summary>
        /// 是否开启下次继续显示
        /// </summary>
        [HideInInspector]
        public bool m_DisplayNextTime = true;

        SpritesBundle m_SpritesBundle;
      

        /// <summary>
        /// Swipe state: the pointer position at press, whether a press is in progress, and whether
        /// this press has already turned a page, so one drag turns at most one page.
        /// </summary>
        Vector3 m_TouchInitPos = Vector2.zero;
        bool m_IsTouching = false;
        bool m_IsChangePage = false;

        /// <summary>
        /// Horizontal pointer travel, in screen pixels, that a drag must exceed before it turns a
        /// page.
        /// </summary>
        private const float ChangePageMoveDistance = 40f;
        #endregion
        void Awake()
        {
            // Shows only the page at m_CurrentPageIndex (0 here) and hides both navigation buttons
            // until a page switch sets them; the icon is visible when the panel is set not to show
            // next time.
            for (int i = 0; i < Page_ObjList.Count; i++)
            {
                Page_ObjList[i].SetActive(i == m_CurrentPageIndex);
            }

            LastPageBtn.SetActive(false);
            NextPageBtn.SetActive(false);
            DonotDisplayNextTimeIcon.SetActive(!m_DisplayNextTime);
            m_SpritesBundle = GetComponentInChildren<SpritesBundle>();
        }

        void Start()
        {
            InitFishOddsDataList();
            InitTextContextList();
        }

        void OnDestroy()
        {
            m_SpritesBundle = null;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_OnlyFirstPage == true)
            { 
                return;
            }
        }

        //设置页签文字
        void InitTextContextList()
        {
            // Labels stay unchanged when there is no LanguageManager instance or no configured
            // entries, and entries whose m_Text is null are skipped.
            if (LanguageManager.Instance != null && m_TextContentAry != null && m_TextContentAry.Length > 0)
            {
                FH_TutorialUI.TextContent textContent;
                for (int i = 0; i < m_TextContentAry.Length; ++i)
                {
                    textContent = m_TextContentAry[i];
                    if (textContent.m_Text!=null)
                    {
                        textContent.m_Text.text = LanguageManager.Instance.GetStaticString(textContent.m_ContentKey);
                    }
                }
            }
        }

        /// <summary>
        /// Guards InitFishOddsDataList so the odds list is built once; it is set only after the
        /// whole table has been read.
        /// </summary>
        bool isInit = false;

        public void InitFishOddsDataList()
        {
            if (isInit)
                return;

            EntityLibrary.GenericTable<EntityLibrary.FishInfoOdds> FishTable = EntityLibrary.TableManager.GetFishInfoOddsTable();
            // The map is cleared before it is refilled, and Dictionary.Add throws if two rows
            // share a Name.
            m_FishNameToImge.Clear();
            foreach (var fish in FishTable.Values)
            {
                // Pads the image id to at least two characters: "7" becomes "07", while "12" or
                // "123" stay as they are.
                string id = fish.Img_ID.PadLeft(2,'0');
                m_FishNameToImge.Add(fish.Name, id);
                if (!fish.Enable)
                    continue;

                // Enabled rows go into the odds list, except that VIP rows are left out while the
                // lobby is at newbie or rookie level; with no lobby instance, every enabled row is
                // added.
                if (GameLogic_Lobby.Instance != null)
                {
                    if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.newbie || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
                    {
                        if (fish.VIP == false)
                        {
                            m_FishOddsDataList.Add(new InfoFishOddsData(id, fish.MinOdds, fish.MaxOdds));
                        }    
                    }
                    else
                    {
                        m_FishOddsDataList.Add(new InfoFishOddsData(id, fish.MinOdds, fish.MaxOdds));
                    }     
                }
                else
                {
                    m_FishOddsDataList.Add(new InfoFishOddsData(id, fish.MinOdds, fish.MaxOdds));
                }
            }
            isInit = true;
        }

        public void TouchImageDown()
        {
            if (m_OnlyFirstPage == true)
            {
                return;
            }
            m_IsTouching = true;
            m_TouchInitPos = Input.mousePosition;
        }

        public void TouchImageIng()
        {
            // A drag to the left of the start point (negative x) moves to the next page and a drag
            // to the right moves back; e.g. going from x=500 to x=450 gives -50, which is past 40,
            // so SwitchPage(true) runs. The flag then blocks further turns until TouchImageUp.
            if (m_IsTouching == true && m_IsChangePage == false)
            {
                Vector3 mDistance = Input.mousePosition - m_TouchInitPos;
                if (Mathf.Abs(mDistance.x) > ChangePageMoveDistance)
                {
                    SwitchPage(mDistance.x < 0);
                    m_IsChangePage = true;
                }
            }
        }

        public void TouchImageUp()
        {
            if (m_IsTouching == true)
            {
                m_IsTouching = false;
                m_IsChangePage = false;
            }
        }
        
        /// <summary>
        /// 开启页码界面
        /// </summary>
        /// <param name="OnlyFirstPage">是否为新手引导开启</param>
        public void OnOpenInfoPage(bool OnlyFirstPage = false)
        {
            // Reopening a panel that is already active is ignored, so its page and mode are not
            // reset.
            if (this.gameObject.activeSelf == true)
            {
                return;
            }
            m_OnlyFirstPage = OnlyFirstPage;
            this.gameObject.SetActive(true);
            GrayImg.SetActive(true);
            m_CurrentPageIndex = 0;
            for (int i = 0; i < Page_ObjList.Count; i++)
            {
                Page_ObjList[i].SetActive(i == m_CurrentPageIndex);
            }
            DonotDisplayObject.SetActive(OnlyFirstPage);
            if (OnlyFirstPage == false)
            {
                // Calls the int overload with 0, which sets the counter to "1/N" and shows only
                // the next button when there is more than one page.
                SwitchPage(m_CurrentPageIndex);
                PageCount.enabled = true;
            }
            else
            {
                LastPageBtn.SetActive(false);
                NextPageBtn.SetActive(false);
                PageCount.enabled = false;
            }
        }
        
        public void OnClickClose()
        {
            this.gameObject.SetActive(false);
            GrayImg.SetActive(false);
            // Only an open in first-page-only mode reports its close to PlayerUIManager.
            if (m_OnlyFirstPage == true)
            {  
               PlayerUIManager.Instance.onInfoPageClose();
            }
        }
        public void OnClickDonotDisplayNextTime()
        {
            // Toggles the preference and saves it under the "OpenInfoPage" key as the string
            // "true" or "false"; the icon shows when display is turned off.
            m_DisplayNextTime = !m_DisplayNextTime;
            DonotDisplayNextTimeIcon.SetActive(!m_DisplayNextTime);
            PlayerPrefs.SetString("OpenInfoPage", m_DisplayNextTime == true ? "true" : "false");
        }

        //切换页码
        public void SwitchPage(bool NextPage)
        {
            // Steps one page and clamps the index to the list bounds, so at either end the same
            // page is shown again; e.g. with 3 pages at index 2, next clamps back to 2. The
            // counter is 1-based, and the buttons hide at the first and last page.
            Page_ObjList[m_CurrentPageIndex].SetActive(false);
            m_CurrentPageIndex = NextPage == true ? m_CurrentPageIndex + 1 : m_CurrentPageIndex - 1;
            m_CurrentPageIndex = Mathf.Clamp(m_CurrentPageIndex, 0, Page_ObjList.Count-1);
            Page_ObjList[m_CurrentPageIndex].SetActive(true);
            if (PageCount != null)
            {
                PageCount.text = (m_CurrentPageIndex + 1) + "/" + Page_ObjList.Count;
            }
            LastPageBtn.SetActive(m_CurrentPageIndex != 0);
            NextPageBtn.SetActive(m_CurrentPageIndex != Page_ObjList.Count-1);
        }
        //切换页码
        public void SwitchPage( int NextPageIndex)
        {
            // Jumps to any index, clamped into range (e.g. 9 with 3 pages becomes 2), and unlike
            // the bool overload it sets the active state of every page, not only the old and new
            // ones.
            m_CurrentPageIndex = NextPageIndex;
            m_CurrentPageIndex = Mathf.Clamp(m_CurrentPageIndex, 0, Page_ObjList.Count - 1);
            for (int i = 0; i < Page_ObjList.Count; i++)
            {
                Page_ObjList[i].SetActive(i == m_CurrentPageIndex);
            }
            if (PageCount != null)
            {
                PageCount.text = (m_CurrentPageIndex + 1) + "/" + Page_ObjList.Count;
            }    
            LastPageBtn.SetActive(m_CurrentPageIndex != 0);
            NextPageBtn.SetActive(m_CurrentPageIndex != Page_ObjList.Count - 1);
        }

        public string GetOddsFishImg(string name)
        {
            // Builds the map on demand so this can be called before Start; an unknown name is
            // logged and returns an empty string.
            if (isInit == false)
                InitFishOddsDataList();

            if (m_FishNameToImge.ContainsKey(name))
                return m_FishNameToImge[name];
            else
            {
                Debug.LogError("[InfoPageManager][GetOddsFishImg] Error No FishName " + name);
                return string.Empty;
            }
        }

    }
}
