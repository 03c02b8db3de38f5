/*
 * Cycles loading tips through a multi-language label. Start takes the tips from the controller's
 * server list when it has any, else from the client text IDs, else logs and stops. It then starts
 * at a random tip, and a coroutine shows one tip per interval, wrapping round at the end. A click
 * can restart the cycle early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    public class FHPK_CarouselTips : MonoBehaviour
    {
        public MultLangBehaviour m_CarouselTipsMultiLang;
        public List<int> m_MultiLangTextIDList;
        public string m_strPrefix;

        /// <summary>
        /// The inspector keeps the interval between 1 and 60 seconds.
        /// </summary>
        [Range(1.0f, 60.0f)]
        public float m_fIntervalTime = 3.0f;

        public bool m_isClickToNext = true;

        private int m_iIndex;
        private Coroutine m_coroutine;
        private List<string> m_CarouselTipsList;

        public void Start()
        {
            // With no label assigned, no tips are loaded and no coroutine starts.
            if (m_CarouselTipsMultiLang != null)
            {
                // get carousel tips list from server
                if (FHPKTourCtrl.Instance.GetLoadingTipList().Count != 0)
                {
                    m_CarouselTipsList = FHPKTourCtrl.Instance.GetLoadingTipList();
                }
                // get carousel tips from client
                else if(m_MultiLangTextIDList.Count != 0)
                {
                    m_CarouselTipsList = new List<string>();
                    for(int i=0; i< m_MultiLangTextIDList.Count;i++)
                    {
                        string strText = MultLang.GetText(MultLangSet.Comm, m_MultiLangTextIDList[i]);
                        m_CarouselTipsList.Add(strText);
                    }
                }
                else
                {
                    Debug.Log("[Loading Tip] There is no loading tips in client and server.", Debug.PrintLevel.all);
                    return;
                }

                // The integer overload excludes its upper bound, so the start index is 0 to
                // Count-1.
                m_iIndex = UnityEngine.Random.Range(0, m_CarouselTipsList.Count);
                m_coroutine = StartCoroutine(CarouselPlay());
            }
        }

        private IEnumerator CarouselPlay()
        {
            while (true)
            {
                m_CarouselTipsMultiLang.SetLabelString("Tip", m_CarouselTipsList[m_iIndex]);
                // The index advances after showing and wraps; e.g. with 3 tips, index 2 becomes 0.
                m_iIndex = (m_iIndex + 1) % m_CarouselTipsList.Count;

                yield return new WaitForSeconds(m_fIntervalTime);
            }
        }

        public void ClickTipEvent()
        {
            if (m_isClickToNext)
            {
                if (m_coroutine != null)
                    StopCoroutine(m_coroutine);

                // The index already points past the shown tip, so restarting shows the next tip at
                // once and restarts the wait from zero.
                m_coroutine = StartCoroutine(CarouselPlay());
            }
        }
    }
}

public class FHPK_LoadingPage : MonoBehaviour
{
    #region [   Loading Bar ]
    //読み込みバー
    public UISprite Loadingbar;
    public UISprite Loadingbar_one;
    public UILabel LoadingName;
    #endregion

    #region [   Timing  ]
    public GameObject[] HideOnFinishLoadingObj;
    public GameObject[] ShowOnFinishLoadingObj;

    public string TargetScene;
    #endregion

    #region [   Effect  ]
    public GameObject TextMsg;
    #endregion

    #region [   Error Msg   ]
    public UILabel ErrorText;
    public GameObject ErrorMsg;
    public UILabel ErrorMsgText;
    #endregion

    public JallaNia.SceneLoading m_SceneLoading;
    
    /// <summary>
    /// Forwards the back button to the scene loader with a null argument, and does nothing when no
    /// loader is assigned.
    /// </summary>
    public void OnClickGoBack()
    {
        if (m_SceneLoading != null)
            m_SceneLoading.OnGoBack(null);
    }
}
