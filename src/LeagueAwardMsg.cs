/*
 * Popup that shows a league round result or a league point rank reward, depending on whether the
 * JSON has "rank_name". Init parses the JSON, fills the top player slots, picks the labels for the
 * current language and records the reward and points. ClickGetCoin credits the reward and flies
 * coins, then chains on to a point rank popup or a deal check and closes. A generic machine host
 * has game operation blocked from Init until OnDestroy. In point rank mode, destruction asks
 * RewardMessageCtrl for the next reward.
 */
using League;
using System.Collections.Generic;
using UnityEngine;

public class LeagueAwardMsg : PopUpMessageBase
{
    #region property
    [SerializeField]
    public List<UserMonoOfLeagueAward> m_UserMonoList;
    [SerializeField]
    public List<UILabel> m_WonPlaceLabelList;
    [SerializeField]
    public List<UILabel> m_CoinLabelList;
    [SerializeField]
    public List<UILabel> m_PlusPtsLabelList;
    [SerializeField]
    public List<UILabel> m_LimitVIPLabelList;
    [SerializeField]
    public List<UIWidgetGrid> m_CoinWidgetList;
    [SerializeField]
    public List<GameObject> m_PlusPtsObjList;
    [SerializeField]
    public GameObject m_CoinFlyBegin;
    [SerializeField]
    public NGUISpriteChange m_TitleSp;
    [SerializeField]
    public UILabel m_LGNameLable;

    /// <summary>
    /// Coin prize recorded by Init; ClickGetCoin branches on whether it is above zero.
    /// </summary>
    private double m_dReward;
    private double m_dPoint;
    /// <summary>
    /// Follow-up point rank data, set only for round results that carry "lg_point_rank_data";
    /// otherwise null.
    /// </summary>
    private JSON m_LGPointRankJS;
    /// <summary>
    /// Guard that makes ClickGetCoin run once per popup.
    /// </summary>
    private bool m_Clicked;
    /// <summary>
    /// True when the source JSON has "rank_name"; this picks the point rank layout in Init and the
    /// ShowNextReward call in OnDestroy.
    /// </summary>
    private bool m_bIsLeaguePointRank;
    #endregion

    #region static function
    /// <summary>
    /// Static event raised with true on enable and false on disable.
    /// </summary>
    public static event VoidBoolCallBack s_ShowCallback;
    #endregion

    #region public function
    // Use this for initialization
    private void OnEnable()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    private void OnDisable()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(false);
        }
    }

    private void OnDestroy()
    {
        // Releases the game operation block that Init set on a generic machine host.
        if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.BlockGameOperation(false);
        }

        // Continues the reward queue only for point rank popups; round result popups do not call
        // ShowNextReward.
        if (m_bIsLeaguePointRank)
        {
            RewardMessageCtrl.Instance.ShowNextReward();
        }
    }

    public void Init(JSON vRacingResultJS)
    {
        RacingResultData aLGRacingResultData = new RacingResultData();
        AudioCtrlManager vCtrlManager = gameObject.GetComponent<AudioCtrlManager>();
        // The presence of "rank_name" alone selects the format; its value is never read.
        m_bIsLeaguePointRank = vRacingResultJS.fields.ContainsKey("rank_name");

        if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.BlockGameOperation(true);
        }

        if (m_bIsLeaguePointRank)
        {
            aLGRacingResultData.m_iRank = vRacingResultJS.ToInt("rank");
            aLGRacingResultData.m_dCoinPrize = vRacingResultJS.ToDouble("reward");
            m_LGPointRankJS = null;
            // Point rank JSON lists its top players under "leader", and round results list them
            // under "top_list".
            JSON[] aTopPlayerJSONAry = vRacingResultJS.ToArray<JSON>("leader");
            for (int i = 0; i < aTopPlayerJSONAry.Length; i++)
            {
                RacingPlayerData aLGPlayerData = new RacingPlayerData(aTopPlayerJSONAry[i]);
                aLGRacingResultData.m_TopPlayerList.Add(aLGPlayerData);
            }
        }
        else
        {
            aLGRacingResultData.m_sLGSN = vRacingResultJS.ToString("lg_sn");
            aLGRacingResultData.m_sLGName = vRacingResultJS.ToString("lg_name");
            int aLevelRaw = vRacingResultJS.ToInt("player_lg_level");
            // Only raw levels below 2 are cast; larger values leave m_LGLevel at its default from
            // RacingResultData.
            if (aLevelRaw < 2)
            {
                aLGRacingResultData.m_LGLevel = (LGLevel)aLevelRaw;
            }
            aLGRacingResultData.m_iRank = vRacingResultJS.ToInt("rank");
            aLGRacingResultData.m_dCoinPrize = vRacingResultJS.ToDouble("coin_prize");
            aLGRacingResultData.m_dLGPoint = vRacingResultJS.ToDouble("lg_point");

            // A missing key is stored as null so that ClickGetCoin and DelayCloseWindow fall back
            // to the deal check.
            if (vRacingResultJS.fields.ContainsKey("lg_point_rank_data"))
            {
                m_LGPointRankJS = vRacingResultJS.ToJSON("lg_point_rank_data");
            }
            else
            {
                m_LGPointRankJS = null;
            }

            JSON[] vTopListJSON = vRacingResultJS.ToArray<JSON>("top_list");
            for (int i = 0; i < vTopListJSON.Length; i++)
            {
                RacingPlayerData aLGPlayerData = new RacingPlayerData(vTopListJSON[i]);
                aLGRacingResultData.m_TopPlayerList.Add(aLGPlayerData);
            }
        }

        List<RacingPlayerData> aPlayerList = aLGRacingResultData.m_TopPlayerList;
        // Fills slots only while both a slot and a player exist, e.g. 3 slots and 5 players fill
        // 3, and 3 slots and 1 player fill only the first.
        for (int i = 0; i < m_UserMonoList.Count && i < aPlayerList.Count; i++)
        {
            m_UserMonoList[i].Init(aPlayerList[i].m_sPlayerNickName,
                                aPlayerList[i].m_iRank,
                                aPlayerList[i].m_sThirdPartyID,
                                aPlayerList[i].m_ThirdPartyType,
                                aPlayerList[i].m_sThirdPartyPicUrl,
                                aPlayerList[i].m_sFriendCode
                                );
        }

        //語言設定
        int aLangIndex;

        // ID and VN share the lists at index 0; every other language indexes the per-language
        // lists by its enum value. Each list access below checks for a null list, a short list or
        // a null entry and skips it.
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ID || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            aLangIndex = 0;
        else
            aLangIndex = (int)LanguageCtrl.Instance._LanguageType;

        if (m_CoinLabelList != null && aLangIndex < m_CoinLabelList.Count && m_CoinLabelList[aLangIndex] != null)
        {
            m_CoinLabelList[aLangIndex].text = aLGRacingResultData.m_dCoinPrize.ToString("N0");
        }

        // Point rank layout: the won-place text uses the point award string, the points row is
        // hidden and the coin widget is shown.
        if (m_bIsLeaguePointRank)
        {
            if (m_WonPlaceLabelList != null && aLangIndex < m_WonPlaceLabelList.Count && m_WonPlaceLabelList[aLangIndex] != null)
            {
                m_WonPlaceLabelList[aLangIndex].text = string.Format(MultLang.GetText(Txt.LEAGUE_POINT_AWARD_WON_PLEACE), aLGRacingResultData.m_iRank);
            }
            if(m_PlusPtsLabelList != null && aLangIndex < m_PlusPtsLabelList.Count && m_PlusPtsLabelList[aLangIndex] != null)
            {
                m_PlusPtsLabelList[aLangIndex].gameObject.SetActive(false);
            }
            if (m_CoinWidgetList != null && aLangIndex < m_CoinWidgetList.Count && m_CoinWidgetList[aLangIndex] != null)
            {
                m_CoinWidgetList[aLangIndex].gameObject.SetActive(true);
                m_CoinWidgetList[aLangIndex].InitSize();
            }
            if (m_PlusPtsObjList != null && aLangIndex < m_PlusPtsObjList.Count && m_PlusPtsObjList[aLangIndex] != null)
            {
                m_PlusPtsObjList[aLangIndex].gameObject.SetActive(false);
            }
            // Point rank popups always use the POINT title sprite.
            m_TitleSp.ChangeSprite((int)PRIZE_TYPE.POINT);

            if (vCtrlManager != null)
            {
                vCtrlManager.PlaySound("LG_POINT_WIN", true, false);
            }

            // 聯盟積分獎勵時不顯示戰隊名稱
            if (m_LGNameLable != null)
            {
                m_LGNameLable.gameObject.SetActive(false);
            }
        }
        else
        {
            // Round result with a prize shows coins and "+ N Pts"; without a prize it hides both
            // and uses the no-prize text.
            if (aLGRacingResultData.m_dCoinPrize > 0)
            {
                if (m_WonPlaceLabelList != null && aLangIndex < m_WonPlaceLabelList.Count && m_WonPlaceLabelList[aLangIndex] != null)
                {
                    m_WonPlaceLabelList[aLangIndex].text = string.Format(MultLang.GetText(Txt.LEAGUE_AWARD_WON_PLEACE), aLGRacingResultData.m_iRank);
                }
                if (m_PlusPtsLabelList != null && aLangIndex < m_PlusPtsLabelList.Count && m_PlusPtsLabelList[aLangIndex] != null)
                {
                    // Example: 1500 league points give "+ 1,500 Pts".
                    m_PlusPtsLabelList[aLangIndex].text = "+ " + aLGRacingResultData.m_dLGPoint.ToString("N0") + " Pts";
                }
                if (m_CoinWidgetList != null && aLangIndex < m_CoinWidgetList.Count && m_CoinWidgetList[aLangIndex] != null)
                {
                    m_CoinWidgetList[aLangIndex].gameObject.SetActive(true);
                    m_CoinWidgetList[aLangIndex].InitSize();
                }
                if (m_PlusPtsObjList != null && aLangIndex < m_PlusPtsObjList.Count && m_PlusPtsObjList[aLangIndex] != null)
                {
                    m_PlusPtsObjList[aLangIndex].gameObject.SetActive(true);
                }

                if (vCtrlManager != null)
                {
                    vCtrlManager.PlaySound("LG_ROUND_WIN", true, false);
                }
            }
            else
            {
                if (m_WonPlaceLabelList != null && aLangIndex < m_WonPlaceLabelList.Count && m_WonPlaceLabelList[aLangIndex] != null)
                {
                    m_WonPlaceLabelList[aLangIndex].text = string.Format(MultLang.GetText(Txt.LEAGUE_AWARD_WON_PLEACE_WITH_NO_PRIZE), aLGRacingResultData.m_iRank);
                }
                if (m_CoinWidgetList != null && aLangIndex < m_CoinWidgetList.Count && m_CoinWidgetList[aLangIndex] != null)
                {
                    m_CoinWidgetList[aLangIndex].gameObject.SetActive(false);
                }
                if (m_PlusPtsObjList != null && aLangIndex < m_PlusPtsObjList.Count && m_PlusPtsObjList[aLangIndex] != null)
                {
                    m_PlusPtsObjList[aLangIndex].gameObject.SetActive(false);
                }

                if (vCtrlManager != null)
                {
                    vCtrlManager.PlaySound("LG_ROUND_NO_WIN", true, false);
                }
            }

            // VIP limit text only applies at Master level; other levels blank the label.
            if (m_LimitVIPLabelList != null && aLangIndex < m_LimitVIPLabelList.Count && m_LimitVIPLabelList[aLangIndex] != null)
            {
                if (aLGRacingResultData.m_LGLevel == LGLevel.Master)
                {
                    // The label's current text is used as the format string, and the VIP label for
                    // the master prize limit is inserted into it.
                    m_LimitVIPLabelList[aLangIndex].text = string.Format(m_LimitVIPLabelList[aLangIndex].text, MultLang.GetText(VIPInfoMono.GetVipLabel(LGCtrl.s_monoRef.MasterGetPrizeVIPLimit)));
                }
                else
                {
                    m_LimitVIPLabelList[aLangIndex].text = string.Empty;
                }
            }

            // Master and ELITE get their own title sprites; any other level uses POINT.
            if (aLGRacingResultData.m_LGLevel == LGLevel.Master)
            {
                m_TitleSp.ChangeSprite((int)PRIZE_TYPE.MASTER);
            }
            else if (aLGRacingResultData.m_LGLevel == LGLevel.ELITE)
            {
                m_TitleSp.ChangeSprite((int)PRIZE_TYPE.ELITE);
            }
            else
            {
                m_TitleSp.ChangeSprite((int)PRIZE_TYPE.POINT);
            }

            if (m_LGNameLable != null)
            {
                m_LGNameLable.text = aLGRacingResultData.m_sLGName;
            }

            // At Master level the first top player is passed to the winner HUD.
            if (aLGRacingResultData.m_LGLevel == LGLevel.Master && LGCtrl.s_monoRef != null)
            {
                LGCtrl.s_monoRef.ShowWinnerHUD(aPlayerList[0], "LG_MASTER_TOP1");
            }
        }

        // Stored for ClickGetCoin and GetReward; m_dPoint stays 0 for point rank popups because
        // that path never sets m_dLGPoint.
        m_dReward = aLGRacingResultData.m_dCoinPrize;
        m_dPoint = aLGRacingResultData.m_dLGPoint;

	}

    public double GetReward()
    {
        return m_dReward;
    }

    // 點領取獎勵
    public void ClickGetCoin()
    {
        if (m_Clicked)
        {
            return;
        }
        m_Clicked = true;

        // With a reward, the coins are credited at once, but the top bar catches up after 1.3 s
        // and the window closes after 2 s through DelayCloseWindow.
        if (m_dReward > 0)
        {
            // The balance is credited here, before any animation, so UpdateCoin later shows the
            // new total.
            UserData.Instance.m_dCoinNum += m_dReward;
            // Without the top bar there is no coin flight or display update, but the balance is
            // still credited and the window still closes.
            if (TopBarMainRoot.MonoRef != null)
            {
                PlayCoinFly();
                Invoke("UpdateCoin", 1.3f);
            }
            Invoke("DelayCloseWindow", 2f);
        }
        else
        {
            // Without a reward, the same follow-up as DelayCloseWindow runs immediately: the point
            // rank popup if data exists, otherwise the deal popup check.
            if(m_LGPointRankJS != null)
            {
                ShowPointRankMsg();
            }
            else
            {
                SuperDealCtrl.Instance.CheckPopwindowStatus(new string[]{
                ProductInfo.EventKind.elite_league_winner.ToString(),
                ProductInfo.EventKind.master_league_winner.ToString()},
                true, false);
            }
            ClickXButton(null);
        }
    }

    private void ShowPointRankMsg()
    {
        try
        {
            if (m_LGPointRankJS != null)
            {
                // The rank popup is shown only if both "point" and "rank" exist and are positive;
                // e.g. rank 0 falls back to the deal check.
                if(m_LGPointRankJS.fields.ContainsKey("point") && m_LGPointRankJS.ToDouble("point") > 0
                    && m_LGPointRankJS.fields.ContainsKey("rank") && m_LGPointRankJS.ToInt("rank") > 0)
                {
                    PopUpMessageCtrl.ShowLeagueResultMessage(PopUpMessageCtrl.SocialPanelMessageType.LEAGUE_POINT_RANK_MESSAGE, m_LGPointRankJS, true);
                }
                else
                {
                    SuperDealCtrl.Instance.CheckPopwindowStatus(new string[]{
                    ProductInfo.EventKind.elite_league_winner.ToString(),
                    ProductInfo.EventKind.master_league_winner.ToString()},
                    true, false);
                }
            }
        }
        catch (System.Exception vE)
        {
            // Parsing failures are logged and skip both follow-ups.
            Debug.LogError(vE.ToString());
        }

    }

    private void UpdateCoin()
    {
        // This update goes through TopBarManager, while PlayCoinFly targets the TopBarMainRoot
        // coin symbol.
        if (TopBarManager.MonoRef != null)
        {
            TopBarManager.MonoRef.UpdateCoin(UserData.Instance.m_dCoinNum, true);
        }
    }

    private void DelayCloseWindow()
    {
        if (m_LGPointRankJS != null)
        {
            ShowPointRankMsg();
        }
        else
        {
            SuperDealCtrl.Instance.CheckPopwindowStatus(new string[]{
            ProductInfo.EventKind.elite_league_winner.ToString(),
            ProductInfo.EventKind.master_league_winner.ToString()},
            true, false);
        }

        // Closes after the follow-up popup or deal check has been requested.
        ClickXButton(null);
    }
    #endregion

    #region private function
    private void PlayCoinFly()
    {
        if (m_CoinFlyBegin == null)
        {
            return;
        }

        Vector2 vBegin = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y);
        // Point 0.03 world units above the start, passed to CoinFly as the forward point; the end
        // point is the top bar coin symbol.
        Vector2 vForward = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);
        Vector2 vEnd = new Vector2(
            MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x,
            MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);

        // The number of flying coins is derived from m_dReward by DragonCtrl.
        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dReward),
                vBegin,
                vForward,
                vEnd, null, true);
    }
    #endregion

}
