/*
 * Shows the coin total through a NumberAnimation and raises s_PlayFinishCallback once each
 * animated update ends. Update polls the animation, and only animated updates set the flag it
 * watches.
 */
using UnityEngine;

public class TopBarCoinBank : MonoBehaviour
{
    public NumberAnimation m_CoinNumber;

    #region call back
    public static event VoidEmptyCallBack s_PlayFinishCallback;
    #endregion

    #region private val
    private bool m_bIsSetting;
    #endregion

    public void UpdateCoin( double _dTarget, bool _isAnimation)
    {
        if (_isAnimation)
        {
            m_CoinNumber.SetTargetNumberWithAnumation( _dTarget );
            m_bIsSetting = true;
        }
        else
        {
            m_CoinNumber.SetNowNumber( _dTarget );
        }
    }
    /// <summary>
    /// (玩家贏的金額)
    /// </summary>
    /// <param name="_dAddCoin"></param>
    /// <param name="_isAnimation"></param>
    public void UpdateCoinAdd(double _dAddCoin, bool _isAnimation)
    {
        // Adds to the animation's target, not the shown number, so additions during a running
        // animation stack: a target of 1000 plus 500 gives 1500.
        double dAddThenCoin = m_CoinNumber.dTargetNumber + _dAddCoin;
        UpdateCoin(dAddThenCoin, _isAnimation);
    }

    public bool IsPlaying()
    {
        return m_CoinNumber.IsPlaying;
    }

    private void Update()
    {
        if (m_bIsSetting && !m_CoinNumber.IsPlaying)
        {
            m_bIsSetting = false;
            if (null != s_PlayFinishCallback)
            {
                s_PlayFinishCallback.Invoke();
            }
        }
    }
}
