/*
 * Drives web views built into the Android activity. The constructor fetches the current Unity
 * activity through the Java bridge, and each public method forwards its arguments to a method of
 * that activity by name. The Java side does the showing, closing and configuring; this class only
 * records the last URL it passed on.
 */
using UnityEngine;

public class NativeWebView
{
    AndroidJavaClass jc;
    AndroidJavaObject jo;
    string _CallBackMethodName;
    string _URL;

    public NativeWebView()
    {
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    void _UnityBridge_ShowWebView(string url, string targetName, string MethodName, string userID)
    {
    }

    void _UnityBridge_ShowWebViewX(float oriX, float oriY, float width, float height, string url)
    {

    }

    void _UnityBridge_ShowWebViewXByHtml(float oriX, float oriY, float width, float height, string url)
    {

    }

    void _UnityBridge_CloseWebViewX()
    {

    }

    public void ShowWebView(string url)
    {
        _URL = url;
        jo.Call("ShowWebView", new object[] { url });
    }

    /// <summary>
    /// 顯示webView
    /// </summary>
    /// <param name="url">URL位置</param>
    /// <param name="targetName">提交目標</param>
    /// <param name="methodName">提交方法名稱</param>
    /// <param name="userID">使用者ID</param>
    public void ShowWebView(string url, string targetName, string methodName, string userID)
    {
        _URL = url;
        // The string array converts to object[] by array covariance, so the Java method receives
        // four separate string arguments.
        object[] param = new string[] { url, targetName, methodName, userID };
        jo.Call("ShowWebView", param);
    }

    public void CloseWebViewX()
    {
        jo.Call("CloseWebViewX");
    }

    public void ShowWebViewX()
    {
        jo.Call("ShowWebViewX");
    }

    public void ShowWebViewX(int left, int top, int width, int height, string url, string userID = "")
    {
        _URL = url;
        // Position and size go across as ints, and userID is sent as an empty string when the
        // caller leaves it out.
        jo.Call("ShowWebViewX", new object[] { left, top, width, height, url, userID });
    }

    public void ShowWebViewXByHtml(int left, int top, int width, int height, string url, string userID = "")
    {
        _URL = url;
        // The Java method called here has a different name from this C# method.
        jo.Call("ShowWebViewByHtmlContent", new object[] { left, top, width, height, url, userID });
    }

    //開啟或關閉Javascript功能
    public void SetEnableJavaScripts_View0(bool enable)
    {
        // The flag crosses the bridge as an int, 1 for true and 0 for false.
        jo.Call("SetWebView0_EnableJavaScripts", new object[] { enable == true ? 1 : 0 });
    }
    public void SetEnableJavaScripts_View1(bool enable)
    {
        jo.Call("SetWebView1_EnableJavaScripts", new object[] { enable == true ? 1 : 0 });
    }
}
