/*
 * Shows a coin reward and keeps the player's new coin total. On confirm it passes that total and
 * the coin-fly start transform to the callback, then resets its state and hides.
 */
using System;
using UnityEngine;

public class MeowBossRewardMsgWindow : MonoBehaviour
{
    [SerializeField] private UILabel m_RewardLabel;
    [SerializeField] private UIWidgetGrid m_Grid;
    [SerializeField] private Transform m_CoinFlyStartTf;

    private Action<double, Transform> m_Callback;
    private double m_dUserCoin = 0;

    public void ShowAndUpdateUI(double _dReward, double _dUserCoin, Action<double, Transform> _Callback)
    {
        m_RewardLabel.text = _dReward.ToString("N0");
        // The grid is resized after the label text changes, so the layout fits the new number.
        m_Grid.InitSize();
        m_Callback = _Callback;
        m_dUserCoin = _dUserCoin;
        gameObject.SetActive(true);
    }

    public void ClickConfirm()
    {
        if (m_Callback != null)
        {
            m_Callback(m_dUserCoin, m_CoinFlyStartTf);
        }
        m_dUserCoin = 0;
        m_Callback = null;
        gameObject.SetActive(false);
    }
}
