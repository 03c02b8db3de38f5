/*
 * Reward pop-up. For a coin reward, collect flies coins to the top bar, credits them after 1.3
 * seconds and closes at 1.5 seconds; any other reward closes at once. Flags record whether the
 * coins were credited and the next reward was queued, so OnDestroy can finish whatever the timed
 * path did not do.
 */
using UnityEngine;

public class PopUpRewardMessageBase : PopUpMessageBase {

    public UIButton m_CollectBtn;

    public bool m_bIsUpdateCoin = false;
    public bool m_bIsShowNextReward = false;

    public bool m_bIsVIPUp = false;
    public VIPInfo m_nowVIP;
    public VIPInfo m_nextVIP;

    private double m_dReward;
    public double Reward { set { m_dReward = value; } }

    private RewardMessageCtrl m_RewardCtrl = RewardMessageCtrl.Instance;

    public RewardPackage.RewardType m_type;

    public GameObject m_CoinFlyBegin;

    public PopUpRewardMessageBase(): base() {
    }

    protected void SetVIPUp(RewardInfoData vData) {
        this.m_bIsVIPUp = vData.m_bIsVIPUp;
        this.m_nowVIP = vData.m_nowVIP;
        this.m_nextVIP = vData.m_nextVIP;
    }

    /// <summary>
    /// Invoke finds methods by their string names, so renaming UpdateCoin or DelayCloseWindow
    /// silently breaks these timers.
    /// </summary>
    public void ClickCollectButton() {
       LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_REWARDING_WINDOW, string.Empty, string.Empty, false);

        if(m_CollectBtn != null)
        {
            BaseFunc.SetButtonEnble(m_CollectBtn, false);
        }

        if (m_type == RewardPackage.RewardType.COIN)
        {
            PlayCoinFly();
            Invoke("UpdateCoin", 1.3f);
            Invoke("DelayCloseWindow", 1.5f);
        }
        else
        {
            DelayCloseWindow();
        }
    }
    protected void UpdateCoin()
    {
        Debug.Log("m_dReward: " + m_dReward, Debug.PrintLevel.all);
        UserData.Instance.m_dCoinNum += m_dReward;

        if (MonoSingleton<TopBarMainRoot>.Instance != null)
        {
            MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(m_dReward, true);
        }

        m_bIsUpdateCoin = true;
    }

    public void PlayCoinFly()
    {
        Debug.Log("PlayCoinFly", Debug.PrintLevel.all);
        if (m_CoinFlyBegin == null || MonoSingleton<TopBarMainRoot>.Instance == null)
        {
            return;
        }

        Vector2 start = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y);
        // The control point sits 0.03 world units above the start, and the number of coins comes
        // from DragonCtrl.GetFlyCoinNumByReward.
        Vector2 control = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);
        Vector2 end = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);

        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dReward), start, control, end, null, true);
    }

    /// <summary>
    /// Closes through the base ClickXButton. When no VIP upgrade is pending, it also asks
    /// RewardMessageCtrl for the next reward and sets the flag that stops OnDestroy from asking
    /// again.
    /// </summary>
    private void DelayCloseWindow()
    {
        base.ClickXButton();

        if (!m_bIsVIPUp)
        {
            m_RewardCtrl.ShowNextReward();
            m_bIsShowNextReward = true;
        }
    }

    /// <summary>
    /// Runs however the window goes away. It credits the reward if UpdateCoin has not run, whatever
    /// m_type is. With a VIP upgrade, it opens the upgrade window with the current level first and
    /// the next level second.
    /// </summary>
    private void OnDestroy()
    {
        if (!m_bIsUpdateCoin)
        {
            UpdateCoin();
        }

        if (!m_bIsVIPUp && !m_bIsShowNextReward)
        {
            m_RewardCtrl.ShowNextReward();
        }

        if (m_bIsVIPUp)
        {
            VIPInfo[] vipArray = new VIPInfo[2];
            vipArray[0] = m_nowVIP;
            vipArray[1] = m_nextVIP;

            VipUpgradeMessageWindow.TYPE type = VipUpgradeMessageWindow.TYPE.REWARD;

            PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, vipArray, type, null, true);
        }
    }
}
