/*
 * Fetches a tournament ranking over the network and shows the top entries and a countdown to the
 * round's end. Start subscribes to the net object's ReceiveTourRank and sends the first request
 * after a short delay: 0.2 s when the IP country string contains "cn", otherwise 0.1 s. A response
 * that is not an FH_TourData schedules a retry after 3 seconds. A valid response fills the rank
 * items, restarts the countdown and schedules another request after m_fCurrentUpdateTime seconds.
 * Update drives the countdown, and when the round runs out a retry loop requests the next round.
 */
using System;
using System.Collections;
using UnityEngine;

public class FH_VIPTourRankControl : MonoBehaviour {

    FH_TourData FH_VIPTourRankData;
    #region - 切換loading 介面 - 
    public GameObject m_LoadingCircle;
    #endregion

    #region - 指定字眼-
    public UILabel m_NoDataLabel;
    #endregion
 
    #region - 玩家資料跟版本號碼-
    [SerializeField]
    GameObject m_TopItemRoot;
    [SerializeField]
    FH_VIPTourItem[] m_TopRankItem;
    /// <summary>
    /// Placeholder profile passed to rank slots that have no matching entry in the received list.
    /// </summary>
    PlayerProfile m_NoData = new PlayerProfile();

    FH_VIPTourNet m_SystemNet;

    [SerializeField]
    TweenScale m_RankRootTween;
    #endregion

    #region - 時間更新-
    bool b_IsUpdate=false;

    [SerializeField]
    float m_fCurrentUpdateTime = 60f;

    bool m_bFirstUpdateData = true;

    /// <summary>
    /// Seconds left in the round. It is recomputed every frame from m_dTimeDt and also decides
    /// whether the periodic refresh still sends a request.
    /// </summary>
    double m_dTimeLeft;
    double m_dTimeTotal;

    public GameObject m_TimeRootGobj;
    public UISprite m_TimeEffectLife;
    /// <summary>
    /// Local moment at which the round ends, set once per response as now plus time_left.
    /// </summary>
    System.DateTime m_dTimeDt;
    public UILabel m_LeftTimeTitle;
    public UILabel m_TimeLeftLabel;
    bool m_StarTimeLeft;
    #endregion

    public UISprite m_VipTournament;

    #region - 排行榜資料更新-
    PlayerProfile[] m_ProfileData = new PlayerProfile[0];
    Coroutine m_UpdateRankCo;
    #endregion

    private void Start()
    {
        m_SystemNet = new FH_VIPTourNet();
        m_SystemNet.ReceiveTourRank += _OnGetFHVIPTourRank;
        if (UserData.Instance.m_sIPCountry.ToLower().Contains("cn"))
        {
            StartCoroutine(InitRankData(0.2f));
        }
        else
        {
            StartCoroutine(InitRankData(0.1f));
        }
    }

    private void Update()
    {
        if (m_StarTimeLeft)
        {
            _UpdateLeftTimeText();
        }
    }

    IEnumerator InitRankData(float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        RankDataUpdate();
    }

    void RankDataUpdate()
    {
        m_SystemNet.SendGetFHVIPTourRank();
    }

    void _OnGetFHVIPTourRank(System.EventArgs Args)
    {
        // The `as` cast yields null for any other EventArgs type, so a null or wrong-typed
        // response is handled the same way as a failure.
        FH_VIPTourRankData = Args as FH_TourData;

        if (FH_VIPTourRankData == null)
        {
            StartCoroutine(ReTransMission());
            return;
        }

        if (m_LoadingCircle != null && m_LoadingCircle.activeInHierarchy)
        {
            StartCoroutine(CloseLoadingEvent());
        }


        // Each valid response schedules one follow-up request, which chains refreshes for as long
        // as responses keep arriving.
        StartCoroutine(RegularlyUpdated());

        if (m_TimeRootGobj != null && !m_TimeRootGobj.activeInHierarchy)
        {
            m_TimeRootGobj.SetActive(true);
        }


        m_dTimeLeft = FH_VIPTourRankData.time_left;
        // For example, time_left 90 received at 12:00:00 gives an end of 12:01:30. Each later
        // response recomputes this end moment from the server's value.
        m_dTimeDt = System.DateTime.Now.AddSeconds(FH_VIPTourRankData.time_left);
        m_StarTimeLeft = true;
        SetRankData();
    }

    void SetRankData()
    {
        if (FH_VIPTourRankData.current_rank_list != null)
        {
            // The tween restarts only when the item root is already visible at this point.
            if (m_TopItemRoot.activeInHierarchy && m_RankRootTween!=null)
            {
                m_RankRootTween.ResetToBeginning(true);
                m_RankRootTween.enabled = true;
            }

            if (m_NoDataLabel != null && m_NoDataLabel.gameObject.activeInHierarchy)
            {
                m_NoDataLabel.gameObject.SetActive(false);
            }

            if (m_TopItemRoot != null && !m_TopItemRoot.activeInHierarchy)
            {
                m_TopItemRoot.SetActive(true);
            }


            // Slots past the end of the received list get m_NoData. For example, 5 slots and 3
            // entries fill slots 3 and 4 with the placeholder. Entries beyond the slot count are
            // not shown.
            for (int iIndex = 0; iIndex < m_TopRankItem.Length; iIndex++)
            {
                if (iIndex < FH_VIPTourRankData.current_rank_list.Length)
                {
                    m_TopRankItem[iIndex].OnSetData(FH_VIPTourRankData.current_rank_list[iIndex]);
                }
                else
                {
                    m_TopRankItem[iIndex].OnSetData(m_NoData);
                }
            }
        }
        else
        {
            // A null list hides the item root and shows the no-data label instead.
            if (m_TopItemRoot != null && m_TopItemRoot.activeInHierarchy)
            {
                m_TopItemRoot.SetActive(false);
            }

            if (m_NoDataLabel != null && !m_NoDataLabel.gameObject.activeInHierarchy)
            {
                m_NoDataLabel.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Recomputes the remaining seconds and shows them; once it reaches zero every coroutine is stopped,
    /// pending refresh included, and a retry loop fetches the next round.
    /// </summary>
    void _UpdateLeftTimeText()
    {
        if (m_dTimeLeft > 0)
        {
            // The remaining time is measured against the fixed end moment, so it can drop below
            // zero. The next frame then takes the else branch.
            TimeSpan ts = m_dTimeDt.Subtract(System.DateTime.Now);
            m_dTimeLeft = ts.TotalSeconds;
            m_TimeLeftLabel.text = BaseFunc.GetTimeCountFormat(m_dTimeDt);
        }
        else
        {
            StopAllCoroutines();
            // ReTransMission clears m_StarTimeLeft, so this branch runs once per expiry rather
            // than on every frame.
            StartCoroutine(ReTransMission());
        }
    }

    /// <summary>
    /// Hides the loading indicator 0.8 seconds after a valid response.
    /// </summary>
    IEnumerator CloseLoadingEvent()
    {
        yield return new WaitForSeconds(0.8f);
        if (m_LoadingCircle != null)
        {
            m_LoadingCircle.SetActive(false);
        }

    }

    /// <summary>
    /// Stops the countdown updates, shows the loading indicator and requests again after 3 seconds.
    /// Another failed response repeats this, so retries come every 3 seconds until data arrives.
    /// </summary>
    IEnumerator ReTransMission()
    {
        m_StarTimeLeft = false;
        if (m_LoadingCircle != null)
        {
            m_LoadingCircle.SetActive(true);
        }
        yield return new WaitForSeconds(3f);
        RankDataUpdate();
    }

    IEnumerator RegularlyUpdated()
    {

        yield return new WaitForSeconds(m_fCurrentUpdateTime);
        // When 3 seconds or less remain, no request is sent here. The expiry path in
        // _UpdateLeftTimeText fetches the next round instead.
        if (m_dTimeLeft > 3)
        {
            RankDataUpdate();
        }
    }

    void StopUpdateRankData()
    {
        if (m_UpdateRankCo != null)
        {
            StopCoroutine(m_UpdateRankCo);
            m_UpdateRankCo = null;
        }
    }

    public void ClickAboutLeaderBoard()
    {
        // The URL is chosen by the name of the current language type. A null or empty result logs
        // an error and opens no popup.
        string sUrl = ArgsCtrl.Instance.GetAboutFishLeagueUrl(LanguageCtrl.Instance._LanguageType.ToString());
        if (string.IsNullOrEmpty(sUrl))
        {
            Debug.LogError("Click About FH_LeaderBoard that isn't url");
            return;
        }

        GameObject currWindowGameObject = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE);
        NewsWeb _newsWeb = currWindowGameObject.GetComponentInChildren<NewsWeb>();
        _newsWeb.OpenWebView(sUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
    }



    private void OnDestroy()
    {
        // Unsubscribes so the net object no longer calls back into this destroyed component.
        m_SystemNet.ReceiveTourRank -= _OnGetFHVIPTourRank;
    }

}
