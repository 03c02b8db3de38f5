// Stand-in for the Kogarasi WebView plug-in (IWebView, IWebViewCallback, WebViewAndroid): there is no web view
// here, so the view keeps nothing, shows nothing and never loads a page (no load callback ever comes).
namespace Kogarasi.WebView
{
    public interface IWebView
    {
        void Init(string name, string closeButtonTag);
        void Term();
        void SetMargins(int left, int top, int right, int bottom);
        void SetVisibility(bool state);
        void LoadURL(string url, string onClosePressedUrl);
        void LoadData(string data);
        void EvaluateJS(string js);
        void SetBackgroundColor(string color);
    }

    public interface IWebViewCallback
    {
        void onLoadStart(string url);
        void onLoadFinish(string url);
        void onLoadFail(string url);
    }

    public class WebViewAndroid : IWebView
    {
        public void Init(string name, string closeButtonTag) { }
        public void Term() { }
        public void SetMargins(int left, int top, int right, int bottom) { }
        public void SetVisibility(bool state) { }
        public void LoadURL(string url, string onClosePressedUrl) { }
        public void LoadData(string data) { }
        public void EvaluateJS(string js) { }
        public void SetBackgroundColor(string color) { }
    }
}
