/*
 * Popup that offers a rewarded video and pays out its coins. Init closes at once if no video is
 * loaded; otherwise it asks the server for the reward info, and GetRewardAdInfoCallback either
 * shows the amount or closes. The watch button plays the video. The ad event handlers only set
 * flags, which the WatchVideoCallback coroutine checks once per second. A rewarded flag asks the
 * server for the reward, and a closed flag requests the next video. When the server reply has a
 * positive amount, the popup switches to the collect state. Collecting plays a coin fly, credits
 * the coins and closes. OnDestroy unsubscribes every handler, credits any reward not yet collected
 * and fires m_CloseUIEvent.
 */
using System.Collections;
using UnityEngine;

public class RewardAdMsgCtrl : PopUpMessageBase
{
    /// <summary>
    /// Invoked from OnDestroy, after any pending coins are credited.
    /// </summary>
    public System.Action m_CloseUIEvent;

    [SerializeField]
    private GameObject m_Root;
    [SerializeField]
    private UILabel m_RewardLabel;
    [SerializeField]
    private GameObject m_WatchBtn;
    [SerializeField]
    private GameObject m_BlockWatchBtn;
    [SerializeField]
    private GameObject m_CollectBtn;
    [SerializeField]
    private GameObject m_CloseBtn;
    [SerializeField]
    private GameObject m_LoadingCircle;

    [SerializeField]
    private AudioSource m_CollectRewardAudio;

    /// <summary> true if click collect btn</summary>
    private bool m_bClickCollectBtn = false;

    /// <summary> true if temp coin got from message button</summary>
    private bool m_bCanCollectCoin = false;
    /// <summary> store temp reward amount got from server</summary>
    private double m_dRewardAmt = 0;
    private double m_dUserBalance = 0;


    private RewardAdCtrl m_Ctrl = RewardAdCtrl.Instance;
    /// <summary>
    /// Set from ad_enable in the reward reply.
    /// </summary>
    private bool m_bIsAdEnable = true;
    public enum State
    {
        WatchVideo,
        CollectReward
    }
    /// <summary>
    /// Store current message box state
    /// </summary>
    State m_NowState;

    public enum Type
    {
        Normal
    }

    Type m_Type;

    /// <summary>
    /// Chooses which reward command to send and which log event to record.
    /// </summary>
    AdBanner.UnitKind m_UnitKind = AdBanner.UnitKind.Normal;

    /// <summary>
    /// Subscribes to the ad and server events before showing the watch state. OnDestroy removes the
    /// same four handlers.
    /// </summary>
    void Start()
    {
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdClosed += this.HandleRewardBasedVideoClosed;

        m_Ctrl.m_GetRewardAdInfoEvent += GetRewardAdInfoCallback;
        m_Ctrl.m_GetRewardAdRewardEvent += GetRewardAdRewardCallback;

        UpdateState(State.WatchVideo);
    }

    /// <summary>
    /// Stops coroutines before crediting, so a pending HandleCollectReward cannot credit the reward
    /// a second time.
    /// </summary>
    void OnDestroy()
    {
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdClosed -= this.HandleRewardBasedVideoClosed;

        m_Ctrl.m_GetRewardAdRewardEvent -= GetRewardAdRewardCallback;
        m_Ctrl.m_GetRewardAdInfoEvent -= GetRewardAdInfoCallback;
        StopAllCoroutines();
        if (m_bCanCollectCoin)
        {
            UpdateCoin();
        }
        if (m_CloseUIEvent != null)
        {
            m_CloseUIEvent();
        }
    }

    /// <summary>
    /// When no video is loaded, closes without contacting the server. bIsAutoPop only controls
    /// whether the loading circle may appear.
    /// </summary>
    public void Init(bool bIsAutoPop, Type type, AdBanner.UnitKind _UnitKind = AdBanner.UnitKind.Normal)
    {
        m_UnitKind = _UnitKind;
        m_Type = type;
        if (!GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
        {
            ClickXButton();
            return;
        }
        else
        {
            SendGetRewardAdInfoCmd(bIsAutoPop);
        }
    }

    public void OnCloseBtnClick()
    {
        ClickXButton();
    }

    public void OnWatchBtnClick()
    {
        if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
        {
            Debug.Log("[RewardAdMsgCtrl] OnOKBtnClick --> Reward video is loaded", Debug.PrintLevel.all);
            // Clears the flags so events left over from an earlier video are not acted on.
            m_bIsVideoRewardedCallback = false;
            m_bIsVideoClosedCallback = false;
            // Keeps a single polling loop per popup.
            if (m_WatchVideoCallback != null)
            {
                StopCoroutine(m_WatchVideoCallback);
            }
            m_WatchVideoCallback = StartCoroutine(WatchVideoCallback());
            GoogleMobileAds.Api.RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            Debug.Log("[RewardAdMsgCtrl] OnOKBtnClick --> Reward video not loaded", Debug.PrintLevel.all);
        }
    }

    bool m_bIsVideoRewardedCallback = false;
    bool m_bIsVideoClosedCallback = false;


    Coroutine m_WatchVideoCallback;
    /// <summary>
    /// Checks the flags every second until a StopAllCoroutines call in a server callback or in
    /// OnDestroy ends it.
    /// </summary>
    IEnumerator WatchVideoCallback()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (m_bIsVideoRewardedCallback)
            {
                m_bIsVideoRewardedCallback = false;
                // The reward is requested from the server; the client does not credit the ad's own
                // amount.
                SendGetRewardAdRewardCmd();
            }
            if (m_bIsVideoClosedCallback)
            {
                m_bIsVideoClosedCallback = false;
                // Loads the next Normal video and keeps the watch button blocked until it is
                // ready.
                AdBanner.Instance.RequestRewardBasedVideo(AdBanner.UnitKind.Normal);
                StartCoroutine(CheckVideoReadyRepeat());
            }
        }
    }
    /// <summary>
    /// collect reward btn callback
    /// </summary>
    public void OnCollectBtnClick()
    {
        // avoid repeat click
        if (m_bClickCollectBtn)
        {
            return;
        }
        // Set before the coroutine starts so a second tap during the 1.5 second delay is ignored.
        m_bClickCollectBtn = true;
        StartCoroutine(HandleCollectReward());
    }

    /// <summary>
    /// handle collect reward ealerly.
    /// Allow player early in: run coin fly effect first, then update coin,
    /// after that, close message
    /// </summary>
    /// <returns></returns>
    IEnumerator HandleCollectReward()
    {
        // The coin fly plays first, and the balance changes 1.5 seconds later when the coins
        // arrive.
        PlayCoinFly();
        yield return new WaitForSeconds(1.5f);
        if (m_bCanCollectCoin)
        {
            //update coin
            UpdateCoin();
        }
        PlayCollectRewardSound();

        // Each branch closes the popup through base.ClickXButton, which skips this class's own
        // close handling.
        if (!m_bIsAdEnable)
        {
            base.ClickXButton();
        }
        else
        {
            switch (m_Type)
            {
                case Type.Normal:
                    base.ClickXButton();
                    yield break;
                default:
                    break;
            }
            base.ClickXButton();
        }
    }

    /// <summary>
    /// run coin fly effect by btn position
    /// </summary>
    public void PlayCoinFly()
    {
        if (m_CollectBtn.gameObject == null)
        {
            return;
        }
        Vector2 v2CollectBtnPosition = new Vector2(m_CollectBtn.transform.position.x, m_CollectBtn.transform.position.y);
        var v2CoinFlyStartPos = new Vector2(m_CollectBtn.transform.position.x, m_CollectBtn.transform.position.y + 0.03f);
        var v2CoinFlyEndPos = new Vector2(TopBarMainRoot.Instance.GetCoinSymbolTransform().position.x, TopBarMainRoot.Instance.GetCoinSymbolTransform().position.y);
        // The number of flying coins comes from the reward amount; the balance itself changes in
        // UpdateCoin.
        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dRewardAmt), v2CollectBtnPosition, v2CoinFlyStartPos, v2CoinFlyEndPos, null);
    }


    /// <summary>
    /// update coin without animaiton
    /// </summary>
    void UpdateCoin()
    {
        // Cleared before crediting so a later OnDestroy does not pay the same reward again.
        m_bCanCollectCoin = false;
        // If the top bar is missing, nothing is credited, but the flag is still cleared.
        if (TopBarMainRoot.MonoRef != null)
        {
            //update coin without animation.
            TopBarMainRoot.MonoRef.UpdateCoinBankWithPlusValue(m_dRewardAmt, true);
            // Updates both the displayed bank and the stored balance by the same amount.
            UserData.Instance.m_dCoinNum += m_dRewardAmt;
        }
    }

    /// <summary>
    /// close UI cotinue time
    /// </summary>
    /// <returns></returns>
    IEnumerator CloseUIDelay()
    {
        // Hides the content first, then closes 1.5 seconds later.
        m_Root.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        ClickXButton();
    }

    /// <summary>
    /// play collect reward sound
    /// </summary>
    void PlayCollectRewardSound()
    {
        if (SoundCtrl.Instance.SoundSwitch)
        {
            m_CollectRewardAudio.Play();
        }
    }
    /// <summary>
    /// Check video is ready repeated.
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckVideoReadyRepeat()
    {
        // Re-checks once per second by starting a new run, and keeps the button blocked until the
        // video is loaded.
        LockWatchBtn();
        yield return new WaitForSeconds(1);
        if (!GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
        {
            LockWatchBtn();
            StopCoroutine(CheckVideoReadyRepeat());
            StartCoroutine(CheckVideoReadyRepeat());
        }
        else
        {
            UnlockWatchBtn();
        }
    }

    void LockWatchBtn()
    {
        m_BlockWatchBtn.SetActive(true);
    }

    void UnlockWatchBtn()
    {
        m_BlockWatchBtn.SetActive(false);
    }

    /// <summary>
    /// Update message state
    /// </summary>
    /// <param name="state"></param>
    void UpdateState(State state)
    {
        m_NowState = state;
        switch (m_NowState)
        {
            case State.WatchVideo:
                m_WatchBtn.SetActive(true);
                m_CollectBtn.SetActive(false);
                m_CloseBtn.SetActive(true);
                break;
            case State.CollectReward:
                m_WatchBtn.SetActive(false);
                m_CollectBtn.SetActive(true);
                m_CloseBtn.SetActive(false);
                // Entering the collect state arms the payout that UpdateCoin or OnDestroy will
                // make.
                m_bCanCollectCoin = true;
                break;
            default:
                break;
        }
    }


    #region For Google Reward Video

    private void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("[RewardAdMsgCtrl] HandleRewardBasedVideoRewarded --> type = " + type + " amount = " + amount, Debug.PrintLevel.all);
        m_bIsVideoRewardedCallback = true;
    }

    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        Debug.Log("[RewardAdMsgCtrl] HandleRewardBasedVideoClosed", Debug.PrintLevel.all);
        m_bIsVideoClosedCallback = true;
    }
    #endregion
    #region For Web Client Command
    /************************************************ Web Client Command ************************************************/
    private void SendGetRewardAdRewardCmd()
    {
        // The circle appears only if the reply takes more than 2 seconds; the callback's
        // StopAllCoroutines cancels it.
        StartCoroutine(ShowLoadingCircleCor());
        m_Ctrl.SendGetRewardAdRewardCmd(m_UnitKind);
    }
    void GetRewardAdRewardCallback(JSON cmdData)
    {
        // Also ends the polling loop and the video readiness check, because this stops every
        // coroutine on the popup.
        StopAllCoroutines();
        m_LoadingCircle.SetActive(false);
        var videoData = cmdData.ToJSON("video");
        if (videoData != null)
        {
            m_bIsAdEnable = videoData.ToBoolean("ad_enable");
            m_dRewardAmt = videoData.ToDouble("reward_coin");
            double dUserBalance = videoData.ToDouble("user_balance");

            // A zero or negative amount leaves the popup in the watch state, so nothing can be
            // collected.
            if (m_dRewardAmt <= 0)
            {
                Debug.LogError("Reward Amount Insufficient");
            }
            else
            {
                UpdateState(State.CollectReward);
            }
        }
        // Logs one rewarded event per unit kind; any other kind is not logged.
        if (m_UnitKind == AdBanner.UnitKind.Normal)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_REWARDED_LOBBY, string.Empty, string.Empty);
        }
        else if (m_UnitKind == AdBanner.UnitKind.Taco)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_REWARDED_TACO, string.Empty, string.Empty);
        }
    }

    IEnumerator ShowLoadingCircleCor()
    {
        yield return new WaitForSeconds(2);
        m_LoadingCircle.SetActive(true);
    }

    void SendGetRewardAdInfoCmd(bool IsAutoPop)
    {
        m_Ctrl.SendGetRewardAdInfoCmd(AdBanner.UnitKind.Normal);
        // An auto-popped popup never shows the loading circle for the info request.
        if (!IsAutoPop)
        {
            StartCoroutine(ShowLoadingCircleCor());
        }
    }

    void GetRewardAdInfoCallback(JSON cmdData)
    {
        StopAllCoroutines();
        m_LoadingCircle.SetActive(false);
        var videoData = cmdData.ToJSON("video");
        if (videoData != null)
        {
            // When the server disables ads, the popup closes before anything is shown.
            if (!videoData.ToBoolean("ad_enable"))
            {
                ClickXButton();
                return;
            }
            m_dRewardAmt = videoData.ToDouble("reward_coin");
            // Formats with group separators and no decimals, for example 12500 as "12,500" in an
            // English culture.
            m_RewardLabel.text = m_dRewardAmt.ToString("N0");

            // The content appears only after the info reply arrives. A reply without video data
            // closes the popup instead.
            m_Root.SetActive(true);
        }
        else
        {
            ClickXButton();
        }
    }
    #endregion
}
