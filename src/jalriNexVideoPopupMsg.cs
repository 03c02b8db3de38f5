/*
 * Reward popup for a red envelope, which can be collected directly or, after watching a rewarded
 * video ad, at a bonus rate. Start subscribes to the ad's rewarded and closed events and OnDestroy
 * unsubscribes; the handlers only set flags, which the WatchVideoCallback coroutine polls once a
 * second to rearrange the buttons. Collecting sends the base value and whether a video was watched
 * to InGameRoomSystem. The reply sets the coin amount, which is flown to the top bar and added to
 * the balance before the popup closes. InitData must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ark;
using InGameCommunity;

public class jalriNexVideoPopupMsg : PopUpMessageBase
{
    [SerializeField]private Transform m_CollectBtn;
    [SerializeField]private Transform m_WatchBtn;
    /// <summary>
    /// Set by the ad event handlers and cleared by OnClickWatch before each show, so only events
    /// from the current viewing are acted on.
    /// </summary>
    bool m_bIsVideoRewardedCallback = false;
    bool m_bIsVideoClosedCallback = false;
    private double m_dRewardValue;
    private int m_iBonusValue;
    private double m_dRewardCoin;
    [SerializeField]private Transform m_CoinLabel;
    [SerializeField]private Transform m_CoinSymbol;
    [SerializeField]private Transform m_CoinFlyTrans;
    public MultLangBehaviour m_BonusRateMultLangBehaviour;

    bool m_bIsAdAvalible;
    Coroutine m_WatchVideoCallback = null;
    /// <summary>
    /// Becomes true once any video has rewarded, and is passed to CollectRedEnvelopeReward on
    /// collect.
    /// </summary>
    bool m_bWatchVideo = false;
	// Use this for initialization
	void Start ()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);

        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardBasedVideoClosed;
    }

    void OnDestroy()
    {
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdClosed -= HandleRewardBasedVideoClosed;
    }

    public void InitData(JSON jsonData)
    {
        m_dRewardValue = jsonData.ToDouble("value");
        m_CoinLabel.GetComponent<UILabel>().text = m_dRewardValue.ToString("N0");
        m_iBonusValue = jsonData.ToInt("ad_bonus");
        m_BonusRateMultLangBehaviour.SetLabelStringFormat("ad_bonus", m_iBonusValue.ToString());

        m_bIsAdAvalible = jsonData.ToBoolean("ad_avalible");
        // The Watch button is offered only when the server allows an ad and both the banner and
        // the rewarded video report loaded; otherwise Collect becomes the only button, blue and
        // centred.
        if (!m_bIsAdAvalible || !AdBanner.Instance.IsAdLoaded() || !GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
        {
            m_WatchBtn.GetComponent<UIButton>().enabled = false;
            m_WatchBtn.gameObject.SetActive(false);
            m_CollectBtn.GetComponent<UIButton>().enabled = true;
            m_CollectBtn.GetComponent<UIButton>().normalSprite = "CommonNew_BlueBtn";
            m_CollectBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn";
            m_CollectBtn.transform.localPosition = new Vector3(0, m_CollectBtn.transform.localPosition.y);
        }
    }

    private void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("[RewardAdMsgCtrl] HandleRewardBasedVideoRewarded --> type = " + type + " amount = " + amount, Debug.PrintLevel.all);
        m_bIsVideoRewardedCallback = true;
        // m_bWatchVideo is never reset in this class, so a later collect still reports the watch.
        m_bWatchVideo = true;
    }

    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        Debug.Log("[RewardAdMsgCtrl] HandleRewardBasedVideoClosed", Debug.PrintLevel.all);
        m_bIsVideoClosedCallback = true;
        if (InGameRoomSystem.Instance != null)
        {
            // LoadRedEnvelopeAD(true) is requested on every close, whether or not a reward was
            // granted.
            InGameRoomSystem.Instance.LoadRedEnvelopeAD(true);
        }
    }

    IEnumerator Co_Update()
    {
        yield return null;

        m_CollectBtn.gameObject.SetActive(true);
        while (!AdBanner.Instance.IsAdLoaded())
        {
            yield return new WaitForSeconds(1);
        }
        if (m_bIsAdAvalible)
        {
            m_WatchBtn.gameObject.SetActive(true);
        }
    }

    public void OnClickCollect()
    {
        // Both buttons are disabled so the request is sent once; if the reply fails or reports an
        // error, they are not enabled again here.
        m_CollectBtn.GetComponent<UIButton>().enabled = false;
        if (m_bIsAdAvalible)
        {
            m_WatchBtn.GetComponent<UIButton>().enabled = false;
        }
        InGameRoomSystem.Instance.CollectRedEnvelopeReward(m_bWatchVideo, m_dRewardValue, GetFreeRedEnvelopeCallback);
    }

    public void GetFreeRedEnvelopeCallback(string arkType, ArkClient.ResultStatus arkStatus, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (arkStatus == ArkClient.ResultStatus.SUCCESS)
        {
            if (arkData != null)
            {
                JSON status = arkData.ToJSON("status");
                if (status != null)
                {
                    // A positive status id is a server error: it is logged, and the popup stays
                    // open without any coins being added.
                    if (status.ToInt("id") > 0)
                    {
                        Debug.LogError("[InGameRoomSystem]GetFreeRedEnvelopeCallback error id:" + status.ToInt("id") + " msg:" + status.ToString("msg"));
                        return;
                    }
                }
                JSON status_data = arkData.ToJSON("data");
                // The coin amount comes from the reply, not from the value shown locally, so
                // CloseSelf adds what the server granted.
                m_dRewardCoin = status_data.ToDouble("value");
                
                if(m_dRewardCoin > 0 && MonoSingleton<TopBarMainRoot>.Instance != null && MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform() != null)
                {
                    Vector2 vecCoinCollectStartPos = new Vector2(m_CoinFlyTrans.position.x, m_CoinFlyTrans.position.y);
                    // The coins rise 0.03 world units above the start point before flying to the
                    // top bar's coin symbol.
                    Vector2 vecCoinCollectPos = new Vector2(m_CoinFlyTrans.position.x, m_CoinFlyTrans.position.y + 0.03f);
                    Vector2 vecCoinSymbolPos = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);
                    CoinFly.Begin(DragonCtrl.GetFlyCoinNumByBuy(m_dRewardCoin), vecCoinCollectStartPos, vecCoinCollectPos, vecCoinSymbolPos, null, true);

                    // The 1.3 s delay lets the coin flight play before CloseSelf credits the coins
                    // and closes. Invoke finds the method by name, so renaming CloseSelf breaks
                    // this call.
                    Invoke("CloseSelf", 1.3f);
                }
                else
                {
                    // With zero coins or no top bar, the popup closes at once and CloseSelf adds
                    // nothing.
                    CloseSelf();
                }
            }
            else
            {
                Debug.Log("[GetFreeRedEnvelopeCallback]  arkData is null", Debug.PrintLevel.all);
            }
        }
    }

    private void CloseSelf()
    {
        if (m_dRewardCoin > 0)
        {
            TopBarManager.MonoRef.UpdateCoinAdd(m_dRewardCoin, true);
            // The top bar display and the cached UserData balance both get the same amount.
            UserData.Instance.m_dCoinNum += m_dRewardCoin;
        }
        ClickXButton();
    }

    public void OnClickWatch()
    {
        m_CollectBtn.GetComponent<UIButton>().enabled = false;
        if (m_bIsAdAvalible)
        {
            m_WatchBtn.GetComponent<UIButton>().enabled = false;
            m_WatchBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn_d";
        }
        // The loaded state is checked again at click time, because it may have changed since
        // InitData.
        if (AdBanner.Instance.IsAdLoaded() && GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
        {
            Debug.Log("[RewardAdMsgCtrl] OnOKBtnClick --> Reward video is loaded", Debug.PrintLevel.all);
            m_bIsVideoRewardedCallback = false;
            m_bIsVideoClosedCallback = false;
            // A poll still running from an earlier attempt is stopped, so only one coroutine
            // watches the flags.
            if(m_WatchVideoCallback != null)
            {
                StopCoroutine(m_WatchVideoCallback);
            }
            m_WatchVideoCallback = StartCoroutine(WatchVideoCallback());
            GoogleMobileAds.Api.RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            // When no ad is ready the user can still collect, and Watch stays greyed out.
            m_CollectBtn.GetComponent<UIButton>().enabled = true;
            m_CollectBtn.GetComponent<UIButton>().normalSprite = "CommonNew_BlueBtn";
            m_CollectBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn";
            if (m_bIsAdAvalible)
            {
                m_WatchBtn.GetComponent<UIButton>().enabled = false;
                m_WatchBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn_d";
            }
        }
    }

    IEnumerator WatchVideoCallback()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            // Rewarded is checked first, so if both events arrive within the same second, the
            // reward wins.
            if(m_bIsVideoRewardedCallback)
            {
                if (m_bIsAdAvalible)
                {
                    m_WatchBtn.GetComponent<UIButton>().enabled = false;
                    m_WatchBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn_d";
                    m_WatchBtn.gameObject.SetActive(false);
                }
                m_CollectBtn.GetComponent<UIButton>().enabled = true;
                m_CollectBtn.GetComponent<UIButton>().normalSprite = "CommonNew_BlueBtn";
                m_CollectBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn";
                m_CollectBtn.transform.localPosition = new Vector3(0, m_CollectBtn.transform.localPosition.y);
                if (m_iBonusValue > 0)
                {
                    // With a bonus the label shows the multiplied value: 1000 at bonus 3 shows
                    // 3,000. A bonus of 0 keeps the base value.
                    m_CoinLabel.GetComponent<UILabel>().text = (m_dRewardValue * m_iBonusValue).ToString("N0");
                }
                break;
            }
            else if(m_bIsVideoClosedCallback)
            {
                m_bIsVideoClosedCallback = false;
                if (!m_bIsVideoRewardedCallback)
                {
                    m_CollectBtn.GetComponent<UIButton>().enabled = true;
                    m_CollectBtn.GetComponent<UIButton>().normalSprite = "CommonNew_BlueBtn";
                    m_CollectBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "CommonNew_BlueBtn";
                }
                break;
            }
        }
    }

    private void CloseBtn()
    {
    }
}
