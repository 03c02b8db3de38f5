/*
 * Holds test values for the Android bridge and sizes a web view rectangle from the device
 * resolution. initSetting reads the resolution from the AndroidStub singleton and places a box of
 * fixed aspect ratio, centered horizontally, at the bottom of the screen. setWebviewCallback
 * records the callback and hides newsObj.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidTestGUI : MonoBehaviour
{

    ulong storageSpace = 0;
    private bool snInit = false;
    private bool couponStrInit = false;
    private bool startFlurrySession = false;
    private bool isNetConnect = false;
    private bool isWifiConnect = false;
    private bool isInstallToSDCard = false;
    private bool isStartSession = false;
    private bool isChange = false;

    private AndroidStub androidStub = null;

    private string email = "null";
    private List<int> resolutions = new List<int>(new int[2]);
    private string country = "null";
    private string language = "null";
    private string androidVer = "null";
    private string deviceModel = "null";

    private string snID = "null";
    private string couponStr = "null";

    private List<bool> connectInfo = new List<bool>(new bool[2]);
    private string macAddress = "null";

    public GameObject newsObj;

    bool isWebviewCallback = false;

    string url = "https://portal.example/ThreeInOnePage?lang=tw&platform=googlePlay";

    int left = 32;
    int top = 48;
    int width = 432;
    int height = 256;
    int enableWebviewBtn = 1;

    int viewLeft = 430;
    int viewTop = 280;
    int viewWidth = 1048;
    int viewHeight = 670;

    Rect screenRect = new Rect(50, 50, 1070, 746);
    bool showScreenRect = false;

    /// <summary>
    /// Needs MonoRef set and a two-entry resolution list, which getResolution gives only when the
    /// activity answers. For 1920x1080, height is 864, scale is 864/615, width is
    /// (int)(920*1.4049)=1292, left is 314 and top is 216. The local viewHeight and viewWidth hide
    /// the fields of the same name.
    /// </summary>
    void initSetting()
    {
        androidStub = AndroidStub.MonoRef;
        resolutions = androidStub.getResolution();

        int resolution_height = resolutions[1];
        int resolution_width = resolutions[0];

        int viewHeight = (int)(resolution_height * 0.8f);
        int viewWidth = 615, viewHeight2 = 920;

        float scale = (float)viewHeight / viewWidth;

        int viewWidth2 = (int)(viewHeight2 * scale);

        this.width = viewWidth2;
        this.height = viewHeight;
        this.left = (resolution_width - viewWidth2) / 2;
        this.top = resolution_height - viewHeight;
    }

    public void setWebviewCallback()
    {
        Debug.Log("setWebviewCallback:" + isWebviewCallback, Debug.PrintLevel.all);
        isWebviewCallback = true;
        // newsObj must be assigned before this runs.
        newsObj.SetActive(false);
    }
}
