/*
 * Upgrade prompt for the league that plays number animations to the Master and ELITE prize
 * amounts, and formats the upgrade text with the level threshold from LGCtrl. The upgrade button
 * logs an event, closes the prompt and triggers the top bar coin button, and the about button
 * opens a web view.
 */
using League;
using UnityEngine;

public class LeagueUpgradeMsg : PopUpMessageBase
{
    #region property

    [SerializeField]
    private NumberAnimationCurve m_MasterPrizeAnimation;

    [SerializeField]
    private NumberAnimationCurve m_ElitePrizeAnimation;

    [SerializeField]
    private UILabel m_UpgradeLabel;

    #endregion

    #region public function

    // Use this for initialization
    private void Start()
    {
        SortPanelDepth();
        StartSound();
        ShowBlackScreenBlock(true);

        // Both steps read LGCtrl.s_monoRef, so it must exist before this popup starts.
        SetPrize();
        SetLabel();
    }

    private void SetPrize()
    {
        // Prize array indexed by the LGLevel enum values.
        m_MasterPrizeAnimation.Play(LGCtrl.s_monoRef.LevelPrizeAry[(int)LGLevel.Master]);
        m_ElitePrizeAnimation.Play(LGCtrl.s_monoRef.LevelPrizeAry[(int)LGLevel.ELITE]);
    }

    private void SetLabel()
    {
        m_UpgradeLabel.text = string.Format(MultLang.GetText(Txt.LEAGUE_UPGRADE_TEXT), LGCtrl.s_monoRef.LGLevelThreshold.ToString("N0"));
    }

    public void ClickUpgradeBtn()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LG_CLICK_UPGRADE_TO_PURCHASE_PAGE, string.Empty, string.Empty, false);

        // The prompt closes before the coin button is triggered.
        ClickCancelButton(null);

        if (TopBarMainRoot.MonoRef != null)
        {
            TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
        }
    }

    public void ClickAboutBtn()
    {
        // An empty URL is logged and nothing opens.
        string url = ArgsCtrl.Instance.GetAboutZalneLinLeagueUrl(LanguageCtrl.Instance._LanguageType.ToString());
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("OnClickAbout no url");
            return;
        }
        GameObject aWindow = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
        NewsWeb webScript = aWindow.GetComponentInChildren<NewsWeb>();
        webScript.OpenWebView(url, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);       
    }
    #endregion
}
