/*
 * Shows a tutorial reward panel and, on collect, plays a coin flight, reports the amount through
 * the static Event_GetReward and disables the button so a second tap does nothing.
 */
using UnityEngine;

public class FH_LobbyTutorialReward : MonoBehaviour
{
    public UILabel m_Coin;
    public GameObject m_T1TextSet;
    public GameObject m_T2TextSet;
    double i_Coin;
    public GameObject m_CoinFlyBegin;
    public UIButton m_CollectBtn;

    public void SetData(string _Coin = "", string Text = "")
    {
        i_Coin = string.IsNullOrEmpty(_Coin) ? 0 : System.Convert.ToDouble(_Coin);
        m_Coin.text = _Coin;

        // Only the exact ids T000001 or T000002 switch on a text set; other values leave both as
        // they are.
        if (Text == "T000001")
        {
            m_T1TextSet.SetActive(true);
        }
        if (Text == "T000002")
        {
            m_T2TextSet.SetActive(true);
        }
    }

    public void OnClickCollect()
    {
        PlayCoinFly(i_Coin);
        if (Event_GetReward != null)
        {
            Event_GetReward(i_Coin);
        }
        m_CollectBtn.isEnabled = false;
    }

    /// <summary>
    /// Static, so one subscriber list is shared by every panel instance.
    /// </summary>
    public static System.Action<double> Event_GetReward = null;

    public void PlayCoinFly(double m_dRewardCoin)
    {
        if (m_CoinFlyBegin == null)
        {
            return;
        }

        // Passes the panel anchor as the first point, a spot 0.03 units above it as the second,
        // and the top bar's coin symbol as the third.
        Vector2 vFlyTo = new Vector2(m_CoinFlyBegin.transform.position.x,m_CoinFlyBegin.transform.position.y);

        //小跳躍
        Vector2 vFlyOff = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);


        Vector2 vFlyBegin = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);


        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dRewardCoin), vFlyTo, vFlyOff, vFlyBegin, null);

    }
}
