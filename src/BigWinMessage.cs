/*
 * Shows a big-win or jackpot popup built from server JSON. It displays the amount, a matching
 * sprite, the current machine's icon and an optional Facebook-post checkbox. Awake creates the
 * icon before InitUI fills it. InitUI also reads coupon data and the default tick state. The share
 * or close buttons send the coupon share once, may start a Facebook post, raise s_FinishCallback
 * and close the window. OnDestroy raises the callback only if no close path already did so or left
 * it to PostEnd, then advances the machine host and reports the win type to the room socket.
 */
using UnityEngine;

public class BigWinMessage : PopUpMessageBase
{
    /// <summary>
    /// Raised only while s_isShowsGameReview is true; being static, its subscribers outlive any one
    /// popup instance.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback;

    /// <summary>
    /// Sprite indices into m_JackpotWinSp, picked by ChangeJpWinTypeSprite for each jackpot tier.
    /// </summary>
    private const int JACKPOT = 0;
    private const int GRAND = 1;
    private const int MAJOR = 2;
    private const int MINOR = 3;

    public UILabel m_TitleLabel;
    public UILabel m_WinCoinLabel;
    public Transform m_GameIconRoot;
    public NGUISpriteChange m_BigWinSp;
    public NGUISpriteChange m_JackpotWinSp;
    public GameObject m_CheckObj;
    public UISprite m_CheckSp;

    private BigWinType m_BigWinType = BigWinType.Default;
    private MachineIcon_M_Pic m_GameIconSp;
    private string m_sCouponID = string.Empty;
    private string m_sCouponIcon = string.Empty;
    private double m_dWinAmonut;
    /// <summary>
    /// Set when a close path has already raised s_FinishCallback, so OnDestroy does not raise it a
    /// second time.
    /// </summary>
    private bool m_bIsCallBack;
    /// <summary>
    /// True once a Facebook post has started; the finish callback is then left to PostEnd instead
    /// of OnDestroy.
    /// </summary>
    private bool m_bIsPost;
    /// <summary>
    /// Ensures the coupon share command is sent at most once, whichever of share or close runs
    /// first.
    /// </summary>
    private bool m_bIsShareFinish;
    private bool m_bCheckToPost = true;

    /// <summary>
    /// Static so the static PostEnd can read it; the most recent InitUI call sets it for all
    /// instances.
    /// </summary>
    private static bool s_isShowsGameReview = false;

    #region UnityCallBack

    private void Awake()
    {
        // Runs in Awake so m_GameIconSp exists before InitUI uses it; InitUI logs an error if the
        // prefab has no MachineIcon_M_Pic.
        GameObject tmpObj = (GameObject)GameObject.Instantiate(BundleCtrl.Instance.GetResObject("SHARE_WIN_MESSAGE_ICON_M_Prefab"));
        tmpObj.transform.parent = this.m_GameIconRoot.transform;
        tmpObj.transform.localScale = new Vector3(1, 1, 1);
        tmpObj.transform.localPosition = new Vector3(0f, 0f, 0f);

        this.m_GameIconSp = tmpObj.GetComponent<MachineIcon_M_Pic>();
    }

    private void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
    }

    private void OnDestroy()
    {
        if (!this.m_bIsCallBack && !this.m_bIsPost)
        {
            if (s_FinishCallback != null && s_isShowsGameReview)
            {
                s_FinishCallback();
            }
        }

        // Runs on every destroy, whichever button closed the popup, so the machine flow always
        // continues.
        if (MachineHostEx.isMachineHostEx)
        {
            MachineHostEx.Instance.GoNextState();
        }
        else if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.ContinueProcess();
        }

        if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
        {
            InGameCommunity.InGameRoomSystem.Instance.SendNoticeUserStatusToSocket(UserData.Instance.m_sArkID, m_BigWinType.ToString());
        }
    }

    #endregion

    #region InitData
    /// <summary>InitUI 初始化數據</summary>
    /// <param name="dataStatus">大獎資訊，在該物件底下應有 big_win_info 欄位</param>
    /// <param name="_isShowsGameReview">是否需要在子視窗關閉時執行Callback，True 為會執行 s_FinishCallback Callback，GeneralMachine則會顯示GameReview</param>
    public void InitUI(JSON json, bool _isShowsGameReview)
    {
        // Any exception, such as a missing key or an unknown type string, is logged and the rest
        // of setup is skipped, leaving the labels partly filled.
        try
        {
            s_isShowsGameReview = _isShowsGameReview;

            bool isJkPot = false;
            JSON bigWinInfo = json.ToJSON("big_win_info");
            this.m_dWinAmonut = bigWinInfo.ToDouble("big_win");
            this.m_WinCoinLabel.text = this.m_dWinAmonut.ToString("N0");

            // Enum.Parse matches member names exactly, so a type such as "megawin" must be spelled
            // as in BigWinType or it throws into the catch below.
            this.m_BigWinType = (BigWinType)System.Enum.Parse(typeof(BigWinType), bigWinInfo.ToString("type"));

            int gameIndex = DragonCtrl.s_iMachineIDIndex;
            // A type outside both groups, such as Default, leaves both sprites as the prefab set
            // them.
            switch (this.m_BigWinType)
            {
            case BigWinType.bigwin:
            case BigWinType.megawin:
            case BigWinType.superwin:
                this.m_TitleLabel.text = MultLang.GetText(MultLangSet.Comm, Txt.GAME_SCENE_SHARE_TITLE_FANTASTIC);
                isJkPot = false;
                gameIndex = DragonCtrl.s_iMachineIDIndex;

                this.m_BigWinSp.gameObject.SetActive(true);
                // The sprite index is the enum's numeric value, so the order of BigWinType members
                // decides which sprite each win type gets.
                this.m_BigWinSp.ChangeSprite((int)this.m_BigWinType);
                this.m_JackpotWinSp.gameObject.SetActive(false);
                break;
            case BigWinType.grand:
            case BigWinType.major:
            case BigWinType.minor:
            case BigWinType.jackpot:
                this.m_TitleLabel.text = MultLang.GetText(MultLangSet.Comm, Txt.GAME_SCENE_SHARE_TITLE_FANTASTIC);
                isJkPot = true;
                gameIndex = DragonCtrl.s_iMachineIDIndex;

                this.m_JackpotWinSp.gameObject.SetActive(true);
                this.m_BigWinSp.gameObject.SetActive(false);

                ChangeJpWinTypeSprite(this.m_BigWinType);
                break;
            }

            if (this.m_GameIconSp != null)
            {
                this.m_GameIconSp.InitUI(gameIndex);
            }
            else
            {
                Debug.LogError("no m_GameIconSp");
            }

            this.m_sCouponID = bigWinInfo.ToString("coupon_id");

            bool isShow = false;
            // Without coupon_icon_url the checkbox stays hidden and posting is disabled.
            if (bigWinInfo.fields.ContainsKey("coupon_icon_url"))
            {
                this.m_sCouponIcon = bigWinInfo.ToString("coupon_icon_url");
                Debug.Log("m_sCouponIcon: " + m_sCouponIcon);

                // The checkbox is shown only for a Facebook login that has a non-empty coupon
                // icon.
                isShow = (UserData.Instance.m_ThirdPartyType == Ark.ArkClient.LoginType.Facebook) && !string.IsNullOrEmpty(this.m_sCouponIcon);

                /// Default check tick setting by FBPostDefaultSet
                switch (ArgsCtrl.Instance.m_FBPostDefaultTick) {
                    case ArgsCtrl.FBPostDefaultTick.ALLTRUE:
                        this.m_bCheckToPost = true;
                        break;
                    case ArgsCtrl.FBPostDefaultTick.ALLFALSE:
                        this.m_bCheckToPost = false;
                        break;
                    case ArgsCtrl.FBPostDefaultTick.ALLRECORD:
                        // With no saved record the tick defaults to on; otherwise a saved 1 means
                        // on and a saved 0 means off.
                        this.m_bCheckToPost = !Local.HasKey(SaveType.RECORD_FB_POST_DEFAULT) || Local.GetInt(SaveType.RECORD_FB_POST_DEFAULT) == 1;  ///< 預設有紀錄or為記錄=1=true
                        break;
                }
            }
            else
            {
                this.m_sCouponIcon = string.Empty;
                this.m_bCheckToPost = false;
            }
            this.m_CheckObj.SetActive(isShow);
            this.m_CheckSp.gameObject.SetActive(this.m_bCheckToPost);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// Maps the four jackpot tiers to their sprite constants; any other type leaves the sprite
    /// unchanged.
    /// </summary>
    private void ChangeJpWinTypeSprite(BigWinType _Type)
    {
        if (_Type == BigWinType.jackpot)
        {
            this.m_JackpotWinSp.ChangeSprite(JACKPOT);
        }
        else if (_Type == BigWinType.grand)
        {
            this.m_JackpotWinSp.ChangeSprite(GRAND);
        }
        else if (_Type == BigWinType.major)
        {
            this.m_JackpotWinSp.ChangeSprite(MAJOR);
        }
        else if (_Type == BigWinType.minor)
        {
            this.m_JackpotWinSp.ChangeSprite(MINOR);
        }
    }

    #endregion

    /// <summary>
    /// Flips the tick and stores it as 1 or 0, so the ALLRECORD default in InitUI picks it up for
    /// the next popup.
    /// </summary>
    public void ClickFBPostCheck()
    {
        /// Opposite current tick state
        this.m_bCheckToPost = !this.m_bCheckToPost;
        this.m_CheckSp.gameObject.SetActive(this.m_bCheckToPost);
        /// Record the last tick state
        Local.SetInt(SaveType.RECORD_FB_POST_DEFAULT, m_bCheckToPost ? 1 : 0);
    }

    /// <summary>
    /// Turns posting off, then runs the normal share path, which still shares the coupon and
    /// closes.
    /// </summary>
    public void ShareNoPostFB()
    {
        this.m_bCheckToPost = false;
        OnShareBtnClick();
    }

    public void OnShareBtnClick()
    {
        Debug.Log("OnShareBtnClick");

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SHARE_THE_BONUS, "", "", false);

        /// 優惠券分享
        if (!m_bIsShareFinish)
        {
            m_bIsShareFinish = true;
            JSON data = new JSON();
            data["coupon_id"] = this.m_sCouponID;
            // Sent with no response handler, at the IGNORE_BUT_RETRY level.
            NetCnct.Instance.SendCmd(CMD.SHARE_COUPON, data, null, CmdData.LEVEL.IGNORE_BUT_RETRY);
        }

        // Reset so the post branch below alone decides whether the finish callback is deferred.
        m_bIsPost = false;

        // Posts only when all four hold: a coupon icon, a configured post URL, the tick is on, and
        // the player logged in with Facebook.
        if (!string.IsNullOrEmpty(m_sCouponIcon) && !string.IsNullOrEmpty(ArgsCtrl.Instance.m_sPostUrl) && m_bCheckToPost
            && UserData.Instance.m_ThirdPartyType == Ark.ArkClient.LoginType.Facebook)
        {
            // Both Chinese variants use the m_sPostUrltc link; every other language uses
            // m_sPostUrl.
            string sURL = (MultLang.NowLangType == MultLang.LangType.zh_Hans ||
                           MultLang.NowLangType == MultLang.LangType.zh_Hant) ? ArgsCtrl.Instance.m_sPostUrltc : ArgsCtrl.Instance.m_sPostUrl;
            string sTitle = MultLang.GetText(MultLangSet.Comm, Txt.POST_TITLE);

            string sContent = ArgsCtrl.Instance.m_sFBPostMessage;
            if (string.IsNullOrEmpty(sContent))
            {
                sContent = MultLang.GetText(MultLangSet.Comm, Txt.POST_CONTENT);
            }

            // The localized caption is formatted with the win amount and the machine's localized
            // game name as its first and second arguments.
            string sCaption = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.POST_CAPTION),
                                            m_dWinAmonut,
                                            MultLang.GetText(MultLangSet.Game, DragonCtrl.s_iMachineIDIndex));

            string sPictureURL = this.m_sCouponIcon.Replace("http://", "https://");

            Debug.Log("sURL: " + sPictureURL + ", sContent: " + sContent + ", sLink: " + sURL +
                      ", sTitle: " + sTitle + ", sCaption: " + sCaption);

            ThirdPartyCtrl.Instance.PostMessage(sContent, sURL, sTitle, sCaption, sPictureURL, "Play");
            // Marks the post as started so the callback below is skipped; PostEnd raises it once
            // the asynchronous post completes.
            this.m_bIsPost = true;

            base.ClickXButton(null);
        }

        // With no post started, the callback fires now, and m_bIsCallBack stops OnDestroy from
        // firing it again.
        if (!m_bIsPost)
        {
            this.m_bIsCallBack = true;
            if (s_FinishCallback != null && s_isShowsGameReview)
            {
                s_FinishCallback();
            }
        }

        base.ClickXButton(null);
    }

    /// <summary>當嘗試寫入寫入權限失敗才會執行的CallBack</summary>
    private void FBPublishPermissionsCallback(Facebook.Unity.IResult result)
    {
        JSON json = new JSON();

        try
        {
            json.serialized = result.RawResult;
            Debug.Log("FBPublishPermissionsCallback: " + json.serialized);
            string grant_permissions = json.ToString("permissions");

            UserData.Instance.m_bPublishPermission = grant_permissions.Contains("publish_actions");
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Facebook parse login data error: " + ex.ToString());
            return;
        }

        Debug.Log("UserData.Instance.m_bPublishPermission: " + UserData.Instance.m_bPublishPermission);

        string sURL = (MultLang.NowLangType == MultLang.LangType.zh_Hans ||
                       MultLang.NowLangType == MultLang.LangType.zh_Hant) ? ArgsCtrl.Instance.m_sPostUrltc : ArgsCtrl.Instance.m_sPostUrl;
        string sTitle = MultLang.GetText(MultLangSet.Comm, Txt.POST_TITLE);
        string sContent = ArgsCtrl.Instance.m_sFBPostMessage;
        string sCaption = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.POST_CAPTION),
                                        m_dWinAmonut,
                                        MultLang.GetText(MultLangSet.Comm, DragonCtrl.GetMachineMultLangIndex));

        string sPictureURL = this.m_sCouponIcon.Replace("http://", "https://");

        Debug.Log("sURL: " + sPictureURL + ", sContent: " + sContent + ", sLink: " + sURL +
                  ", sTitle: " + sTitle + ", sCaption: " + sCaption);
        ThirdPartyCtrl.Instance.PostMessage(sContent, sURL, sTitle, sCaption, sPictureURL, "Play");

        this.m_bIsPost = true;
    }

    /// <summary> 如果Post到FB完成了，還會跑最後才跑這段code </summary>
    public static void PostEnd()
    {
        // Static so it can run after this popup is gone; it relies only on the static flag set by
        // the latest InitUI.
        Debug.Log("PostEnd");
        // 因為 PostMessage = Async，所以原先寫在 AnalyseData 的 Callback Function，改放 Static Method。
        if (s_FinishCallback != null && s_isShowsGameReview)
        {
            s_FinishCallback();
        }
    }

    /// <summary>
    /// Closes without posting, but still sends the coupon share if not yet sent and raises the
    /// finish callback at once.
    /// </summary>
    public void OnClickXButton()
    {
        Debug.Log("OnClickXButton");

        /// 優惠券分享
        if (!m_bIsShareFinish)
        {
            m_bIsShareFinish = true;
            JSON data = new JSON();
            data["coupon_id"] = this.m_sCouponID;
            NetCnct.Instance.SendCmd(CMD.SHARE_COUPON, data, null, CmdData.LEVEL.IGNORE_BUT_RETRY);
        }

        this.m_bIsCallBack = true;
        if (s_FinishCallback != null && s_isShowsGameReview)
        {
            s_FinishCallback();
        }
        base.ClickXButton(null);
    }
}
