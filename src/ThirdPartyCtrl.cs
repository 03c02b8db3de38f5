/// <summary>
/// The game's door to the third-party social services (sign-in, sharing). No such service is
/// reachable here: the player is never signed in to one, so a post is refused and only logged.
/// </summary>
public class ThirdPartyCtrl
{
    private static ThirdPartyCtrl s_Instance = new ThirdPartyCtrl();
    public static ThirdPartyCtrl Instance { get { return s_Instance; } }

    private bool m_bIsInited = false;

    /// <summary>No third-party service signs the player in here.</summary>
    private const bool IS_SIGNED_IN = false;

    public void Init()
    {
        if (m_bIsInited)
        {
            return;
        }
        m_bIsInited = true;
        Debug.Log("ThirdPartyCtrl: no third-party service; the player stays signed out.", Debug.PrintLevel.all);
    }

    /// <summary>Shares a post (text, link, title, caption, picture and the button's action name).</summary>
    public void PostMessage(string sContent, string sURL, string sTitle, string sCaption, string sPictureURL, string sActionName)
    {
        if (!IS_SIGNED_IN)
        {
            Debug.LogWarning("ThirdPartyCtrl: not signed in, nothing posted: " + sTitle + " " + sURL);
        }
    }
}
