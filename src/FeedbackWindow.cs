/*
 * Shows a feedback page in a native webview laid over a popup. Awake and OnDestroy report the
 * popup's presence through the static s_ShowCallback, first with true and then with false.
 * OnEnable opens the webview and OnDisable closes it, so the webview exists only while this object
 * is active. The page rectangle starts in fixed design coordinates and is rescaled and converted
 * to screen space before the URL is built.
 */
using UnityEngine;

public class FeedbackWindow : PopUpMessageBase
{
    bool BigWindow = true;

    public static event VoidBoolCallBack s_ShowCallback;

    /// <summary>
    /// Read from ArgsCtrl once, when the component is created, and later used as a format string.
    /// </summary>
    string m_strUrl = ArgsCtrl.Instance.m_sReportUrl;

    void Awake()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
    }

    void OnDestroy()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(false);
        }
    }

    private void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock();
        StartSound();
    }

    private void OnEnable()
    {
        OpenWebview_Android();
    }

    private void OnDisable()
    {
        CloseWebview();
    }

    public void ClickClose()
    {
        CloseWebview();
        ClickXButton();
    }

    private void OpenWebview_Android()
    {
        int _x;
        int _y; // 以左上角為原點
        int _w;
        int _h;
        string _url;

        if (BigWindow)
        {
            _x = 153;
            _y = 89;
            _w = 1485;
            _h = 899;
        }
        else
        {
            _x = 153;
            _y = 220;
            _w = 1485;
            _h = 773;
        }

        // When the factor is not 1, width and height scale and y shifts by half the height change
        // to keep the box centred: h 899 at 0.9 becomes 809, which moves y from 89 to 134.
        float _fScale = BaseFunc.GetResizeRate(1.5f);
        if (_fScale != 1.0f)
        {
            _w = (int)(_w * _fScale);
            int _temp = _h;
            _h = (int)(_h * _fScale);
            _y = _y + ((_temp - _h) / 2);
            if (!BigWindow)
            {
                _y = _y - 2;
            }
        }

        Rect _rect = BaseFunc.ConvertViewportToScreenPoint(new Rect(_x, _y, _w, _h));

        _x = (int)_rect.x;
        _y = (int)_rect.y;
        _w = (int)_rect.width;
        _h = (int)_rect.height;
        _url = m_strUrl;

        // {0} takes the ArkID and {1} the web language key, and the VIP level is then appended as
        // a path segment.
        _url = string.Format(m_strUrl, UserData.Instance.m_sArkID, BaseFunc.GetWebUseLangKey());
        _url = _url + "/" + UserData.Instance.m_iVIPLv;

        _url = DragonCtrl.GetFeedbackUrlWithParams(_url);

        Debug.LogWarning("feedback url:" + _url);
        AndroidStub.MonoRef.ShowWebViewX(_x, _y, _w, _h, _url, UserData.Instance.m_sArkID, true, false, this.gameObject.name, "setWebviewCallback");
    }

    private void setWebviewCallback()
    {
        Debug.Log(this.gameObject.name + " webview callback", Debug.PrintLevel.all);
    }

    public void CloseWebview()
    {
        AndroidStub.MonoRef.CloseWebViewX();
    }
}
