/*
 * Popup that shows a third-party bind reward and animates collecting it. InitUI fills the type and
 * coin labels from a JSON and sets the top bar to the balance minus the reward. OnYesBtnClick then
 * flies coins, restores the top bar to the full balance after 1.3 s and closes the window after
 * 1.5 s. Destroying the window raises s_FinishCallback.
 */
using UnityEngine;

public class BindRewardMessage : PopUpMessageBase
{

    /// <summary>
    /// 3rd party name
    /// </summary>
    public UILabel m_3rdPartyLabel;

    /// <summary>
    /// reward coin label
    /// </summary>
    public UILabel m_RewardCoinLabel;

    /// <summary>
    /// collect button
    /// </summary>
    public UIButton m_CollectBtn;

    /// <summary>
    /// bind reward label
    /// </summary>
    public UILabel m_RewardLabel;

    /// <summary>
    /// Static event raised from OnDestroy, so subscribers hear from every instance of this popup
    /// and stay attached after it is gone.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback;


    /// <summary>
    /// Filled by InitUI and used by PlayCoinFly to size the flight; it stays 0 if InitUI was never
    /// called or threw before reaching it.
    /// </summary>
    private double m_dRewardCoin;
    //確保只按一次
    private bool m_bClick;


    /// <summary>
    /// coin fly begin
    /// </summary>
    public GameObject m_CoinFlyBegin;
    // Use this for initialization
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();

        // Shows the globally configured bind reward with "N0" grouping, e.g. 5000 becomes "5,000"
        // in a culture that uses comma separators.
        m_RewardLabel.text = ArgsCtrl.Instance.m_dBindReward.ToString("N0");
    }

    void OnDestroy()
    {
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }
    }

    /// <summary>
    /// init UI by json
    /// </summary>
    /// <param name="json"></param>
    public void InitUI(JSON json)
    {
        if (json == null)
        {
            ExtraLog.SBDebug.LogError("BindRewardMessage InitUI json is null");
            return;
        }
        try
        {
            // Shows the balance without the reward, e.g. 12,000 coins with a 2,000 reward displays
            // 8,000. UpdateCoin later raises the display to the full 12,000 with animation.
            MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum - json.ToDouble("coin_reward"), false);
            m_3rdPartyLabel.text = json.ToString("type").ToUpper();
            m_dRewardCoin = json.ToDouble("coin_reward");
            m_RewardCoinLabel.text = m_dRewardCoin.ToString("N0");
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S ||
                LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                // Simplified and traditional Chinese layouts move the coin label to a fixed local
                // position.
                m_RewardCoinLabel.gameObject.transform.localPosition = new Vector3(-267, -28, 0);
            }
        }
        catch (System.Exception vE)
        {
            // Any failure while reading the JSON or filling labels is only logged, so the labels
            // set before the failure stay as they are.
            Debug.LogError(vE.ToString());
        }
    }

    private void UpdateCoin()
    {
        Debug.Log("UserData.Instance.m_dCoinNum: " + UserData.Instance.m_dCoinNum);
        MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
    }

    /// <summary>
    /// yes button on clicked
    /// </summary>
    public void OnYesBtnClick()
    {
        // m_bClick is never reset, so only the first tap collects and later taps do nothing.
        if (m_bClick)
            return;

        m_bClick = true;
        Debug.Log("OnYesBtnClick");

        BaseFunc.SetButtonEnble(m_CollectBtn, false);

        PlayCoinFly();
        // Invoke looks methods up by name, so renaming UpdateCoin or DelayCloseWindow would
        // silently drop these delayed calls. The 1.3 s top bar update runs just before the 1.5 s
        // close.
        Invoke("UpdateCoin", 1.3f);

        Invoke("DelayCloseWindow", 1.5f);
        
    }

    public void PlayCoinFly()
    {
        Debug.Log("PlayCoinFly");
        if (m_CoinFlyBegin == null)
        {
            return;
        }

        Vector2 vBegin = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y);
        // Point 0.03 world units above the start, passed to CoinFly as the forward point.
        Vector2 vForward = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);
        Vector2 vEnd = new Vector2(
            MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x,
            MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);

		// The number of flying coins is derived from the reward amount by DragonCtrl.
		CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dRewardCoin),
                vBegin,
                vForward,
                vEnd, null, true);
    }

    private void DelayCloseWindow()
    {
        ClickXButton(null);
    }
}
