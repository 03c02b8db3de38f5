/// <summary>
/// The "rate our app" prompt: whether the player has already been sent to review the game (kept on
/// the device, so the prompt comes once), and where the review page is (from the remote config).
/// </summary>
public class GameReviewCtrl
{
    private static GameReviewCtrl s_Instance = new GameReviewCtrl();
    public static GameReviewCtrl Instance { get { return s_Instance; } }

    public bool HasGameReview { get { return Local.GetInt(SaveType.HAS_GAME_REVIEW) == 1; } }

    public void SetHasGameReview(bool bHasReview)
    {
        Local.SetInt(SaveType.HAS_GAME_REVIEW, bHasReview ? 1 : 0);
    }

    /// <summary>The review page, or null when the config names none.</summary>
    public string ReviewWebSiteUrl
    {
        get
        {
            string sUrl = ArgsCtrl.Instance.m_sFBGameReviewUrl;
            return string.IsNullOrEmpty(sUrl) ? null : sUrl;
        }
    }
}
