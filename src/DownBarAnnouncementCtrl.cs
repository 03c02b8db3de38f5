/*
 * Requests the bottom-bar announcement list for the current scene and turns the reply into an
 * array of PageData plus a carousel interval. SendGetDownBarAnnounceData picks a scene from
 * DragonCtrl.State and sends the command, with GetDownBarAnnounceDataCallback as the reply
 * handler. The callback fills DataAry and CarouseTime and then raises OnGetData. Listeners should
 * read DataAry only after OnGetData fires, because it stays null until a reply with at least one
 * entry arrives. SetGameCenterAnnouncement fills the same two members from bundled textures and
 * raises the same event.
 */
using System;
using UnityEngine;
using Ark;

public class DownBarAnnouncementCtrl
{
    #region Delegate / Event



    /// <summary>
    /// OnGetData's callback takes no arguments, so listeners read results from DataAry and
    /// CarouseTime.
    /// </summary>
    public delegate void GetData();

    /// <summary>
    /// 抓到Server給的資料
    /// </summary>
    public GetData OnGetData;

    #endregion


    private NetCnct m_NetCnct = NetCnct.Instance;

    private DownBarAnnouncementWindow.PageData[] m_DataAry;
    /// <summary>
    /// Carousel period in seconds; it is -1 until a server reply or SetGameCenterAnnouncement sets
    /// it.
    /// </summary>
    private int m_CarouselTime = -1;

    /// <summary>
    /// Bundle resource name prefixes; SetGameCenterAnnouncement appends "_" and a language tag,
    /// e.g. "SuperSeven_JP".
    /// </summary>
    private const string DOWNBAR_BANNER_SUPER_SEVEN_NAME = "SuperSeven";
    private const string DOWNBAR_BANNER_GEMS_WONDERLAND_NAME = "GemsWonderland";
    private const string DOWNBAR_BANNER_SPIN_RICH_NAME = "SpinForRich";

    public DownBarAnnouncementWindow.PageData[] DataAry
    {
        get { return m_DataAry; }
    }

    public int CarouseTime
    {
        get { return m_CarouselTime; }
    }

    /// <summary>
    /// 送得到資料的CMD
    /// </summary>
    public void SendGetDownBarAnnounceData()
    {
        JSON sendData = new JSON();

        string sReqScene = string.Empty;
        // Lobby and rich lobby share the "lobby" scene, and any state not listed leaves sReqScene
        // as the empty string it started with.
        switch (DragonCtrl.State)
        {
            case DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY:
                {
                    sReqScene = "scratch_lottery";
                }
                break;
            case DragonCtrl.DragonState.LOBBY:
            case DragonCtrl.DragonState.RICH_LOBBY:
                {
                    sReqScene = "lobby";
                }
                break;
            case DragonCtrl.DragonState.GAME_CENTER:
                {
                    sReqScene = "game_center";
                }
                break;
            case DragonCtrl.DragonState.CENTER_LOBBY:
                {
                    sReqScene = "tournament";
                }
                break;
        }
        sendData["scene"] = sReqScene;
        sendData["lang"] = LanguageCtrl.Instance.GetAnnounceLangCodeForServer();

        m_NetCnct.SendCmd(CMD.GET_ACT_BOARD_INFO, sendData, GetDownBarAnnounceDataCallback, CmdData.LEVEL.NOMRAL);
    }

    /// <summary>
    /// 得到封面資料的Callback
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    public void GetDownBarAnnounceDataCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // On a failed request the error is logged, and DataAry and OnGetData are left untouched.
        if (Ark.ArkClient.ResultStatus.OK != status)
        {
            Ark.ArkDebug.LogError("GetDownBarAnnounceDataCallback callback: sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
            return;
        }
        
        try
        {
            JSON nowData = (JSON)cmdData["data"];
            if (null == nowData) return;
            // The interval is stored before the list is checked, so a missing or empty act_board
            // still updates CarouseTime but raises no event.
            m_CarouselTime = nowData.ToInt("carousel_time");

            JSON[] AnnouncementAry = nowData.ToArray<JSON>("act_board");
            if (null == AnnouncementAry) return;

            if (AnnouncementAry.Length == 0) return;

            {
                // A new array replaces the old one only when the reply has entries, so an earlier
                // list survives an empty reply.
                m_DataAry = new DownBarAnnouncementWindow.PageData[AnnouncementAry.Length];
                DownBarAnnouncementWindow.PageData pageData = null;
                for (int i = 0; i < AnnouncementAry.Length; i++)
                {
                    pageData = new DownBarAnnouncementWindow.PageData();

                    // Only URLs are set here; m_Texture stays null until the window downloads
                    // pic_url.
                    pageData.m_sPicUrl = AnnouncementAry[i].ToString("pic_url");
                    pageData.m_sWebURL = AnnouncementAry[i].ToString("content_url");

                    m_DataAry[i] = pageData;
                }

                // This is raised inside the try, so an exception thrown by a listener is caught
                // and logged below.
                if (OnGetData != null) OnGetData();
            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }



    private void SetGameCenterAnnouncement()
    {
        // Uses a fixed five-second interval and exactly two pages, both textures loaded from
        // bundles rather than downloaded.
        m_CarouselTime = 5;
        m_DataAry = new DownBarAnnouncementWindow.PageData[2];

        string langString = string.Empty;
        // Traditional Chinese, simplified Chinese and Japanese each get their own tag; every other
        // language falls back to "EN".
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
        {
            langString = "CHT";
        }
        else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
        {
            langString = "CHS";
        }
        else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
        {
            langString = "JP";
        }
        else
        {
            langString = "EN";
        }

        {
            DownBarAnnouncementWindow.PageData pageData = new DownBarAnnouncementWindow.PageData();
            pageData.m_Texture = BundleCtrl.Instance.GetResObject(DOWNBAR_BANNER_SUPER_SEVEN_NAME + "_" + langString) as Texture;
            m_DataAry[0] = pageData;
        }

        {
            DownBarAnnouncementWindow.PageData pageData = new DownBarAnnouncementWindow.PageData();
            pageData.m_Texture = BundleCtrl.Instance.GetResObject(DOWNBAR_BANNER_GEMS_WONDERLAND_NAME + "_" + langString) as Texture;
            m_DataAry[1] = pageData;
        }

        if (OnGetData != null) OnGetData();
    }

}
