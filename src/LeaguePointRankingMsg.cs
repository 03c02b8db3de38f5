/*
 * Shows a league point rank result. LeaguePointRankingMsg blocks generic machine game operation,
 * loads the JSON into LeaguePointRankData and hands it to LeaguePointRankingInsideMono. That
 * component formats the point and rank labels with NGUI color tags, sets the rank arrow and
 * resizes both grids. Disabling the popup raises s_ShowCallback(false) and requests the league
 * winner deal popup check.
 */
using League;
using UnityEngine;

public class LeaguePointRankingInsideMono : MonoBehaviour
{
    [SerializeField]
    public UILabel m_PointLabel;
    [SerializeField]
    public UILabel m_RankLabelPrefix;
    [SerializeField]
    public UILabel m_RankLabelSuffix;
    [SerializeField]
    public NGUISpriteChange m_ArrowSp;
    [SerializeField]
    public UIWidgetGrid m_LGPointGrid;
    [SerializeField]
    public UIWidgetGrid m_RankGrid;

    public void Init(LeaguePointRankData vLGPointRankData)
    {
        // Example: 12000 points with a delta of 300 renders ": 12,000 ( [00ff00]+300 [ffffff])",
        // with the delta in green.
        m_PointLabel.text = string.Format(": {0:N0} ( [00ff00]+{1:N0} [ffffff])", vLGPointRankData.m_dLGPoint, vLGPointRankData.m_dLGPointDelta);
        // Absolute value of the rank change, used for display, e.g. -3 becomes 3; the sign is
        // still passed to SetArrow.
        int aRankDelta = vLGPointRankData.m_iRankDelta >= 0 ? vLGPointRankData.m_iRankDelta : vLGPointRankData.m_iRankDelta * -1;
        // An unchanged rank shows only the rank and a closing bracket, with no number after the
        // arrow.
        if (aRankDelta == 0)
        {
            m_RankLabelPrefix.text = string.Format(": {0:N0} ( ", vLGPointRankData.m_iRank);
            m_RankLabelSuffix.text = " )";
        }
        else
        {
            m_RankLabelPrefix.text = string.Format(": {0:N0} ( ", vLGPointRankData.m_iRank);
            m_RankLabelSuffix.text = string.Format(" [00ff00]{0:N0} [ffffff])", aRankDelta);
        }

        // Arrow rule: a positive delta shows a green UP arrow, zero a white DOWN arrow and a
        // negative delta a red DOWN arrow.
        SetArrow(vLGPointRankData.m_iRank, vLGPointRankData.m_iRankDelta);

        // Grids are resized after the text changes so that their layout fits the new label widths.
        m_LGPointGrid.InitSize();
        m_RankGrid.InitSize();
    }

    private void SetArrow(int m_iRank, int iRankDelta)
    {
        if (iRankDelta > 0)
        {
            m_ArrowSp.ChangeSprite((int)LGPointRankArrowSp.UP);

            UISprite aArrowSp = m_ArrowSp.GetComponent<UISprite>();
            if(aArrowSp != null)
            {
                // The color is set on the UISprite only if one exists on the arrow object.
                aArrowSp.color = new Color(0f, 1f, 0f);
            }
        }
        else if (iRankDelta == 0)
        {
            m_ArrowSp.ChangeSprite((int)LGPointRankArrowSp.DOWN);

            UISprite aArrowSp = m_ArrowSp.GetComponent<UISprite>();
            if (aArrowSp != null)
            {
                aArrowSp.color = new Color(1f, 1f, 1f);
            }
        }
        else
        {
            m_ArrowSp.ChangeSprite((int)LGPointRankArrowSp.DOWN);
            UISprite aArrowSp = m_ArrowSp.GetComponent<UISprite>();
            if (aArrowSp != null)
            {
                aArrowSp.color = new Color(1f, 0f, 0f);
            }
        }
    }
}

public class LeaguePointRankingMsg : PopUpMessageBase
{
    [SerializeField]
    LeaguePointRankingInsideMono m_InsideMono;

    LeaguePointRankData m_LeaguePointRankData = new LeaguePointRankData();

    /// <summary>
    /// Static event raised with true on enable and false on disable.
    /// </summary>
    public static event VoidBoolCallBack s_ShowCallback;

    // Use this for initialization
    private void OnEnable()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    private void OnDisable()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(false);
        }

        // Runs on every disable, so the league winner deal check follows each time this popup is
        // hidden.
        SuperDealCtrl.Instance.CheckPopwindowStatus(new string[]{
                ProductInfo.EventKind.elite_league_winner.ToString(),
                ProductInfo.EventKind.master_league_winner.ToString()},
                true, false);
    }

    private void OnDestroy()
    {
        if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            // Releases the block taken in Init.
            MachineHostGeneric.Instance.BlockGameOperation(false);
        }
    }

    public void Init(JSON vLGPointRankData)
    {
        if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.BlockGameOperation(true);
        }

        // The data object is created with the popup and filled in place before it is shown.
        m_LeaguePointRankData.Init(vLGPointRankData);
        m_InsideMono.Init(m_LeaguePointRankData);
    }

    public void OnClickAbout()
    {
        string url = ArgsCtrl.Instance.GetAboutLeaguePointUrl(LanguageCtrl.Instance._LanguageType.ToString());
        // An empty URL is logged and opens nothing.
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("OnClickAbout no url");
            return;
        }
        // Opens a news tool popup and loads the URL in its big-window web view.
        GameObject aWindow = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
        NewsWeb webScript = aWindow.GetComponentInChildren<NewsWeb>();
        webScript.OpenWebView(url, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
    }
}
