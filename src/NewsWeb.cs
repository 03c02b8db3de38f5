using UnityEngine;

/// <summary>
/// The web page panel of the news and terms windows: opens the page in the device's web view
/// (AndroidStub), full screen or in this window's frame.
/// </summary>
public class NewsWeb : MonoBehaviour
{
    public enum NEWS_WEB_STYLE
    {
        BIG_WINDOW,
        TERMS_OF_SERVICE,
        PRODUCT_INFO,
    }

    /// <summary>The big frame (else the small one) when not full screen.</summary>
    public bool BigWindow = true;
    public NEWS_WEB_STYLE m_Style = NEWS_WEB_STYLE.BIG_WINDOW;
    private string m_sUrl = string.Empty;

    public void OpenWebView(string sUrl, bool bIsFullScreen = false, NEWS_WEB_STYLE style = NEWS_WEB_STYLE.BIG_WINDOW)
    {
        m_Style = style;
        m_sUrl = sUrl ?? string.Empty;
        NewsMessage message = GetComponentInParent<NewsMessage>();
        if (message != null)
        {
            message.SetStyle(style);
        }
        if (string.IsNullOrEmpty(m_sUrl) || AndroidStub.MonoRef == null)
        {
            return;
        }
        if (bIsFullScreen)
        {
            AndroidStub.MonoRef.ShowWebView(m_sUrl, gameObject.name, string.Empty, UserData.Instance.m_sArkID, true);
        }
        else
        {
            float fScale = BigWindow ? 0.9f : 0.7f;
            int iWidth = (int)(Screen.width * fScale);
            int iHeight = (int)(Screen.height * fScale);
            AndroidStub.MonoRef.ShowWebViewX((Screen.width - iWidth) / 2, (Screen.height - iHeight) / 2, iWidth, iHeight, m_sUrl, UserData.Instance.m_sArkID, true, false, gameObject.name, string.Empty);
        }
    }

    void OnDestroy()
    {
        if (AndroidStub.MonoRef != null && !string.IsNullOrEmpty(m_sUrl))
        {
            AndroidStub.MonoRef.CloseWebViewX();
        }
    }
}
