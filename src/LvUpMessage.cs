/*
 * Shows a level-up popup. InitUI writes the server's coin total into UserData and fills the level,
 * reward, special-bonus and max-bet labels, with before-and-after layouts when a value changed.
 * Start plays the intro. After one second the level-number animation appears, and Update switches
 * to the looping display once the animator leaves that state. The first click on share or close
 * flies coins, adds the reward to the top bar at 1.3 s and closes at 2.0 s, where the optional
 * callback runs. OnDestroy makes sure the reward reached the top bar, then hands control back to a
 * finish subscriber or the machine host.
 */
using UnityEngine;
using System;
using System.Collections;

public class LvUpMessage : PopUpMessageBase
{
    /// <summary>
    /// Raised from Start each time a level-up popup opens.
    /// </summary>
    public static event VoidEmptyCallBack s_StartCallback;
    /// <summary>
    /// Raised from OnDestroy only when MachineHostEx is not active.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback;

    public Animator m_LvUpLogoAni;
    public UILabel m_BaseLvLabel;
    public Animator m_BaseLvAni;

    public GameObject m_LvUpAniObj;
    public Animator m_LvUpAni;

    public UILabel m_OldLvLabel;
    public UILabel m_NewLvLabel;
    public UILabel m_RewardCoinLabel;

    public GameObject m_SpBonusNoUp;
    public UILabel m_SpBonusLabel;
    public GameObject m_SpBonusUp;
    public UILabel m_SpBonusOriLabel;
    public UILabel m_SpBonusRstLabel;

    public GameObject m_BetNoUp;
    public UILabel m_BetLabel;
    public GameObject m_BetUp;
    public UILabel m_BetOriLabel;
    public UILabel m_BetRstLabel;

    public UIButton m_CollectBtn;

    /// <summary>
    /// Set by InitUI and run in DelayCloseWindow after the window closes.
    /// </summary>
    private System.Action m_CallBackFunc;

    /// <summary>
    /// Captured when the component is constructed and used for the coin total and the current
    /// level.
    /// </summary>
    private UserData m_user = UserData.Instance;
    private double m_dRewardCoin;
    /// <summary>
    /// Set by the coroutine once the number animation is visible; Update waits on it before
    /// watching the animator.
    /// </summary>
    private bool m_bIsCheck;
    private bool m_bIsFinish;
    /// <summary>
    /// Makes share and close single-shot and mutually exclusive, so the reward is added and the
    /// close scheduled only once.
    /// </summary>
    private bool m_bClick;
    /// <summary>
    /// Lets OnDestroy add the reward itself if the popup is destroyed before the 1.3 s UpdateCoin
    /// invoke runs.
    /// </summary>
    private bool m_isUpdateCoin;
    private string m_sCoupongID = string.Empty;
    private string m_sCouponIcon = string.Empty;

    public GameObject m_CoinFlyBegin;

    #region UnityCallBack

    private void Awake()
    {
    }

    private void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();

        // Both intro animators enter playback mode here and leave it in PlayLoopAnimation.
        m_LvUpLogoAni.StartPlayback();
        m_BaseLvAni.StartPlayback();
        m_LvUpAniObj.SetActive(false);

        this.Invoke("PlayLvUpAnimation", 1f);
        StartCoroutine(PlayLvUpAnimation());

        if (s_StartCallback != null)
        {
            s_StartCallback();
        }
    }

    private void OnDestroy()
    {
        if (!this.m_isUpdateCoin)    ///< 如果忘記讀取關閉訊號
        {
            UpdateCoin();
        }

        // A finish subscriber takes priority unless MachineHostEx is active; the generic host
        // continues only when neither applies.
        if (s_FinishCallback != null && !MachineHostEx.isMachineHostEx)
        {
            s_FinishCallback();
        }
        else if (MachineHostEx.isMachineHostEx)
        {
            MachineHostEx.Instance.GoNextState();
        }
        else if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.ContinueProcess();
        }

        // Runs on every destroy so level-up deal popups can be checked after this window.
        SuperDealCtrl.Instance.CheckPopwindowStatus(new string[] { ProductInfo.EventKind.game_level_up.ToString() }, false, true);
    }

    #endregion

    public IEnumerator PlayLvUpAnimation()
    {
        // After one second the number animation is shown; the base label is hidden one frame
        // later, after the animated number has appeared.
        yield return new WaitForSeconds(1);
        this.m_LvUpAniObj.SetActive(true);
        m_bIsCheck = true;
        yield return new WaitForEndOfFrame();
        this.m_BaseLvLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called once from Update; restores the static label with the level from UserData and ends
    /// animator playback.
    /// </summary>
    public void PlayLoopAnimation()
    {
        this.m_LvUpAniObj.SetActive(false);
        this.m_BaseLvLabel.gameObject.SetActive(true);
        this.m_BaseLvLabel.text = m_user.m_iLv.ToString();
        this.m_LvUpLogoAni.StopPlayback();
        this.m_BaseLvAni.StopPlayback();
    }

    #region InitData
    public void InitUI(JSON dataData, System.Action _callback = null)
    {
        try
        {
            // A null callback keeps any previously set one.
            if (_callback != null)
            {
                this.m_CallBackFunc = _callback;
            }

            JSON userStatus = dataData.ToJSON("user_status");
            // Overwrites the coin total from the server before the reward is animated into the top
            // bar.
            m_user.m_dCoinNum = userStatus.ToDouble("coin");

            JSON levelInfo = dataData.ToJSON("game_level_info");
            JSON reward = levelInfo.ToJSON("level_reward");
            this.m_dRewardCoin = reward.ToDouble("coin");

            this.m_BaseLvLabel.text = levelInfo.ToString("before_game_level");
            this.m_OldLvLabel.text = levelInfo.ToString("before_game_level");
            // The new level comes from UserData, not the JSON, so UserData must already hold the
            // raised level.
            this.m_NewLvLabel.text = m_user.m_iLv.ToString();
            this.m_RewardCoinLabel.text = m_dRewardCoin.ToString("N0");

            // Compares the N0-formatted strings, e.g. "1,000" vs "1,200" shows the arrow layout
            // with both values, while equal strings show one value.
            if (levelInfo["before_special_bonus"] != null)
            {
                string oriStr = levelInfo.ToInt("before_special_bonus").ToString("N0");
                string outStr = levelInfo.ToInt("special_bonus").ToString("N0");

                if (oriStr != outStr)
                {
                    this.m_SpBonusNoUp.SetActive(false);
                    this.m_SpBonusUp.SetActive(true);
                    this.m_SpBonusOriLabel.text = BaseFunc.ToThousandth(oriStr);
                    this.m_SpBonusRstLabel.text = BaseFunc.ToThousandth(outStr);
                }
                else
                {
                    this.m_SpBonusUp.SetActive(false);
                    this.m_SpBonusNoUp.SetActive(true);
                    this.m_SpBonusLabel.text = levelInfo.ToInt("special_bonus").ToString("N0");
                }
            }
            else
            {
                this.m_SpBonusUp.SetActive(false);
                this.m_SpBonusNoUp.SetActive(true);
                this.m_SpBonusLabel.text = levelInfo.ToInt("special_bonus").ToString("N0");
            }

            if (levelInfo["before_max_bet_value"] != null)
            {
                string oriStr = levelInfo.ToInt("before_max_bet_value").ToString("N0");
                string outStr = levelInfo.ToInt("max_bet_value").ToString("N0");

                if (oriStr != outStr)
                {
                    this.m_BetNoUp.SetActive(false);
                    this.m_BetUp.SetActive(true);
                    this.m_BetOriLabel.text = BaseFunc.ToThousandth(oriStr);
                    this.m_BetRstLabel.text = BaseFunc.ToThousandth(outStr);
                }
                else
                {
                    this.m_BetUp.SetActive(false);
                    this.m_BetNoUp.SetActive(true);
                    this.m_BetLabel.text = outStr;
                }
            }
            else
            {
                this.m_BetUp.SetActive(false);
                this.m_BetNoUp.SetActive(true);
                this.m_BetLabel.text = levelInfo.ToString("max_bet_value");
            }

            this.m_sCoupongID = levelInfo.ToString("coupon_id");
            // The icon is optional; without the key it stays empty.
            if (levelInfo.fields.ContainsKey("coupon_icon"))
            {
                this.m_sCouponIcon = levelInfo.ToString("coupon_icon");
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    #endregion

    private void Update()
    {
        if (m_bIsCheck && !m_bIsFinish)
        {
            // Fires once the animator's base layer is no longer in LevelNumAni_Animation;
            // m_bIsFinish keeps it to one call.
            if (!m_LvUpAni.GetCurrentAnimatorStateInfo(0).IsName("LevelNumAni_Animation"))
            {
                m_bIsFinish = true;
                PlayLoopAnimation();
            }
        }
    }

    public void OnShareBtnClick()
    {
        if (m_bClick)
        {
            return;
        }

        m_bClick = true;

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SHARE_BONUS_PLAYER_LEVEL_UP, "", "", false);

        JSON data = new JSON();
        data["coupon_id"] = this.m_sCoupongID;
        // The coupon share is sent once, guarded by m_bClick, with no response handler.
        NetCnct.Instance.SendCmd(CMD.SHARE_COUPON, data, null, CmdData.LEVEL.NOMRAL);

        //// 關閉確認鍵、顯示金幣飛
        PlayCoinFly();
        BaseFunc.SetButtonEnble(this.m_CollectBtn, false);

        //// 更新頂部金幣
        this.Invoke("UpdateCoin", 1.3f);
        this.Invoke("DelayCloseWindow", 2.0f);
    }

    public void OnClickXButton()
    {
        if (m_bClick)
        {
            return;
        }

        m_bClick = true;

        Debug.Log("OnClickXButton");

        //// 關閉確認鍵、顯示金幣飛
        PlayCoinFly();
        BaseFunc.SetButtonEnble(this.m_CollectBtn, false);

        //// 更新頂部金幣
        this.Invoke("UpdateCoin", 1.3f);
        this.Invoke("DelayCloseWindow", 2.0f);
    }

    private void UpdateCoin()
    {
        //// 更新頂部金幣 
        this.m_isUpdateCoin = true;
        if (TopBarManager.MonoRef != null)
        {
            TopBarManager.MonoRef.UpdateCoinAdd(this.m_dRewardCoin, true);
        }
    }

    public void PlayCoinFly()
    {
        Debug.Log("PlayCoinFly");
        // Without a start anchor no coins fly, but the scheduled coin update and close still run.
        if ((null == this.m_CoinFlyBegin))
        {
            return;
        }

        Vector2 start_pos = new Vector2(this.m_CoinFlyBegin.transform.position.x, this.m_CoinFlyBegin.transform.position.y);
        // A second start point 0.03 world units above the first.
        Vector2 start_pos2 = new Vector2(this.m_CoinFlyBegin.transform.position.x, this.m_CoinFlyBegin.transform.position.y + 0.03f);
        Vector2 end_pos = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x,
                                      MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);
        
        // The number of flying coins is derived from the reward amount.
        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dRewardCoin), start_pos, start_pos2, end_pos, null, true);
    }

    /// <summary>
    /// Closes first, then reports the current level to the partner analytics, then runs the InitUI
    /// callback.
    /// </summary>
    private void DelayCloseWindow()
    {
        base.ClickXButton(null);

        LogCtrl.Instance.SendEventToPartner(LogCtrl.PARTNER_EVENT_ID.AchievedLevel, "Level", m_user.m_iLv);

        if (this.m_CallBackFunc != null)
        {
            this.m_CallBackFunc();
        }
    }
}
