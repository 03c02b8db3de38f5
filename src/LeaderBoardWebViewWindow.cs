/*
 * Shows a ranking web page in a native web view placed over part of the leaderboard, and closes it
 * again. OpenRankWebView goes through the Android path. That path logs an open event, computes a
 * screen rectangle from fixed layout numbers and the screen scale, and puts the device language
 * code into the URL. It then asks AndroidStub to show the page, full size in portrait and at that
 * rectangle otherwise. CloseWebview closes the view, and OnDisable calls CloseWebview.
 */
using UnityEngine;
using Ark;


public class LeaderBoardWebViewWindow : MonoBehaviour
{
	NativeWebView _webViewCS = new NativeWebView();

    

    int m_iX = 110;
    int m_iY = 189;
    int m_iW = 1440;
    int m_iH = 805;
	Rect m_Rect = new Rect();

    public void OpenRankWebView(string _sUrl) {
        OpenWebview_Android(_sUrl);
    }

    void OpenWebview_Android(string _sUrl)
    {
        // A null or empty URL returns before any event is logged.
        if (string.IsNullOrEmpty(_sUrl))
        {
            Debug.LogError("No URL");
            return;
        }
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_WEB_VIEW);

        // The base rectangle is 0, 135, 1452, 845 in 1920x1080 layout units, scaled by
        // s_f1920x1080ScaleSize. With a scale of 1 and a resize rate of 2, it becomes 0, 270,
        // 2904, 1690.
        Rect _uiRect = new Rect((float)0, (float)135 * BaseFunc.s_f1920x1080ScaleSize, (float)1452 * BaseFunc.s_f1920x1080ScaleSize, (float)845 * BaseFunc.s_f1920x1080ScaleSize);

        float fScaleRate = BaseFunc.GetResizeRate(1.5f);

        if (fScaleRate != 1)
        {
            _uiRect.x = _uiRect.x * fScaleRate;
            _uiRect.y = _uiRect.y * fScaleRate;
            _uiRect.width = _uiRect.width * fScaleRate;
            _uiRect.height = _uiRect.height * fScaleRate;
        }

        // Converted to screen coordinates and kept in m_Rect. The int casts below drop the
        // fractions.
        Rect _rect_iOS = BaseFunc.ConvertViewportToCenterScreenPoint(_uiRect);
        m_Rect = _rect_iOS;

        int _iX = (int)_rect_iOS.x;     //螢幕??標??（以左??為原點（0,0）向右下方延伸的x座標，單位是像素）
        int _iY = (int)_rect_iOS.y;   //螢幕??標??（以左??為原點（0,0）向右下方延伸的y座標，單位是像素）
        int _iWidth = (int)_rect_iOS.width;    //螢幕寬度（單位是像素）
        int _iHeight = (int)_rect_iOS.height;  //螢幕高度（單位是像素）

        // The language code fills a {0} placeholder; a URL without one is passed through
        // unchanged.
        string sUrl = string.Format(_sUrl, LanguageCtrl.Instance.GetDeviceLangCodeForServer("_"));
        Debug.LogError("webRank url:" + sUrl);
        if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
        {
            // Portrait uses the call without a rectangle. The method name, together with this
            // GameObject's name, is passed to the native side as the callback target.
            AndroidStub.MonoRef.ShowWebView(sUrl, this.gameObject.name, "setWebviewCallback"
                                         , UserData.Instance.GetUserDataHashString(), true);
        }
        else
        {
            AndroidStub.MonoRef.ShowWebViewX(_iX, _iY, _iWidth, _iHeight, sUrl
                                             , UserData.Instance.GetUserDataHashString(), true, false, this.gameObject.name, "setWebviewCallback");
        }
    }

    void OpenWebview_iOS(string _sUrl)
    {
        if (string.IsNullOrEmpty(_sUrl))
        {
            Debug.LogError("No URL");
            return;
        }
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_WEB_VIEW);

        int _iClickableLeft, _iClickableTop, _iClickableRight, _iClickableBottom;

        Rect _uiRect = new Rect((float)0, (float)135 * BaseFunc.s_f1920x1080ScaleSize, (float)1452 * BaseFunc.s_f1920x1080ScaleSize, (float)845 * BaseFunc.s_f1920x1080ScaleSize);

        float fScaleRate = BaseFunc.GetResizeRate(1.5f);

        if (fScaleRate != 1)
        {
            _uiRect.x = _uiRect.x * fScaleRate;
            _uiRect.y = _uiRect.y * fScaleRate;
            _uiRect.width = _uiRect.width * fScaleRate;
            _uiRect.height = _uiRect.height * fScaleRate;
        }

        Rect _rect_iOS = BaseFunc.ConvertViewportToCenterScreenPoint(_uiRect);

        m_Rect = _rect_iOS;

        int _iX = (int)_rect_iOS.x;     //螢幕??標??（以左??為原點（0,0）向右下方延伸的x座標，單位是像素）
        int _iY = (int)_rect_iOS.y;   //螢幕??標??（以左??為原點（0,0）向右下方延伸的y座標，單位是像素）
        int _iWidth = (int)_rect_iOS.width;    //螢幕寬度（單位是像素）
        int _iHeight = (int)_rect_iOS.height;  //螢幕高度（單位是像素）

        string sUrl = string.Format(_sUrl, LanguageCtrl.Instance.GetDeviceLangCodeForServer("_"));
        Debug.LogWarning("webRank url:" + sUrl);
    }


    void setWebviewCallback()
    {
        Debug.Log(this.gameObject.name + " webview callback", Debug.PrintLevel.all);
    }

    public void CloseWebview()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_WEB_VIEW);
        // The close event is logged even when no stub exists; the actual close call needs the
        // stub.
        if (AndroidStub.MonoRef)
        {
            AndroidStub.MonoRef.CloseWebViewX();
        }
    }

    void OnDisable()
    {
        this.CloseWebview();
    }
}
