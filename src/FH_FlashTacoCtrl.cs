/*
 * Decides whether a rewarded-video offer for the taco can be shown, and opens its sale popup when
 * the player UI asks for it. Start registers OnTacoFlashSale with the player UI manager,
 * subscribes to the reward-ad info and purchase callbacks, and requests the taco ad info. The info
 * reply stores the enable flag and reward, then CheckEnable sets m_bCanShowTaco, polling until an
 * ad is loaded if it has to. Purchases other than the taco event, and the popup's callback,
 * request the info again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ark;

public class FH_FlashTacoCtrl : MonoBehaviour
{
    private bool m_bCanShowTaco = false;
    private RewardAdIconMaker.RewardAdData m_RewardAdData;
    private Coroutine m_CheckVideoEnable;

    void Start()
    {
        JallaNia.PlayerUIManager.Instance.RegisterFlashTacoEvent(OnTacoFlashSale);
        RewardAdCtrl.Instance.m_GetRewardAdInfoEvent += GetRewardAdInfoCallback;
        BuyCtrl.s_BuyProductCallback += BuyComplete;
        RewardAdCtrl.Instance.SendGetRewardAdInfoCmd(AdBanner.UnitKind.FH_Taco);
    }

    void OnDestroy()
    {
        BuyCtrl.s_BuyProductCallback -= BuyComplete;
        RewardAdCtrl.Instance.m_GetRewardAdInfoEvent -= GetRewardAdInfoCallback;
    }

    private void BuyComplete(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        // Cancelled or failed third-party purchases leave the ad info as it is.
        if (status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError)
        {
            return;
        }

        if (arkData != null && arkData.fields.Count > 0)
        {
            JSON wData = arkData.ToJSON("data");
            JSON gameData = wData.ToJSON("game");

            if (gameData != null)
            {
                string mEvent = gameData.ToString("event");
                // A purchase whose game event is the taco ad itself does not trigger a refresh;
                // any other purchase asks the server for fresh taco ad info.
                if (mEvent != "fish_hunter_ad_taco")
                {
                    RewardAdCtrl.Instance.SendGetRewardAdInfoCmd(AdBanner.UnitKind.FH_Taco);
                }
            }
        }
    }

    #region GetReward Info
    private void GetRewardAdInfoCallback(JSON cmdData)
    {
        // Replies without a fish_taco entry are ignored, so the earlier data and the current flag
        // stay in place.
        if (cmdData.fields.ContainsKey("fish_taco"))
        {
            JSON jFishTaco = cmdData.ToJSON("fish_taco");

            m_RewardAdData = new RewardAdIconMaker.RewardAdData();
            m_RewardAdData.m_bEnable = jFishTaco.ToBoolean("ad_enable");
            m_RewardAdData.m_dReward = jFishTaco.ToDouble("reward_coin");
            CheckEnable();
        }
    }
    #endregion

    #region check enable
    private void CheckEnable()
    {
        if (m_RewardAdData != null && AdBanner.Instance != null)
        {
            if (!AdBanner.Instance.IsAdLoaded())
            {
                // Stopping the previous poll first ensures only one RepeatCheckVideo runs; while
                // it polls, m_bCanShowTaco keeps whatever value it had.
                if (m_CheckVideoEnable != null)
                {
                    StopCoroutine(m_CheckVideoEnable);
                    m_CheckVideoEnable = null;
                }
                m_CheckVideoEnable = StartCoroutine(RepeatCheckVideo());
            }
            else
            {
                if (m_RewardAdData.m_bEnable)
                {
                    m_bCanShowTaco = true;
                }
                else
                {
                    m_bCanShowTaco = false;
                }
            }
        }
        else
        {
            m_bCanShowTaco = false;
        }
    }

    private IEnumerator RepeatCheckVideo()
    {
        // One WaitForSeconds instance is reused for every 2-second wait; once the ad loads,
        // CheckEnable runs again and now takes the loaded branch.
        WaitForSeconds WaitSecond = new WaitForSeconds(2);
        bool bRepeat = true;

        while (bRepeat)
        {
            yield return WaitSecond;
            if (AdBanner.Instance.IsAdLoaded())
            {
                bRepeat = false;
            }
        }
        CheckEnable();
    }
    #endregion

    private void ReSendAdInfo()
    {
        // Clears the flag first so the taco cannot be offered again until a new info reply and ad
        // check set it.
        m_bCanShowTaco = false;
        RewardAdCtrl.Instance.SendGetRewardAdInfoCmd(AdBanner.UnitKind.FH_Taco);
    }

    private bool OnTacoFlashSale()
    {
        // Rechecks that an ad is loaded at click time; returning false tells the caller the offer
        // was not shown.
        if (m_bCanShowTaco && AdBanner.Instance.IsAdLoaded())
        {
            GameObject objMsg = PopUpMessageCtrl.ShowMessage(
                PopUpMessageCtrl.SocialPanelMessageType.FH_TACO_SALE_MESSAGE_V2);
            if (objMsg != null)
            {
                FH_FlashTacoSalePage FlashTacoPage = objMsg.GetComponent<FH_FlashTacoSalePage>();
                FlashTacoPage.InitSet(m_RewardAdData.m_dReward, ReSendAdInfo);
            }
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_ICON_CLICK_FH_TACO);

            return true;
        }
        else
        {
            return false;
        }

    }
}
