/*
 * Fills one VIP level's labels from JSON: the points needed with group separators, and each
 * multiplier shown with an "x" prefix.
 */
using System;
using UnityEngine;

public class VipInfoLabel : MonoBehaviour
{
    public UILabel m_PointToReach ;
    public UILabel m_BuyingCoins ;
    public UILabel m_VIPPoint ;
    public UILabel m_SharePostGift ;
    public UILabel m_DailyBonus ;

    public void InitUI(JSON _DataJS)
    {
        int iTepmCoin = _DataJS.ToInt("need_vip_point");
        // "N0" adds group separators and no decimals; 12000 becomes "12,000" under an English
        // culture.
        m_PointToReach.text = iTepmCoin.ToString("N0");
        m_BuyingCoins.text = "x" + Convert.ToString(_DataJS["buy_coin_odds"]);
        m_VIPPoint.text =  "x" + Convert.ToString(_DataJS["add_point_odds"]);
        m_SharePostGift.text = "x" + Convert.ToString(_DataJS["share_post_odds"]);
        // The daily bonus multiplier key depends on the m_isDailyBounsVer2 flag.
        m_DailyBonus.text = "x" + Convert.ToString(ArgsCtrl.Instance.m_isDailyBounsVer2 ? _DataJS["daily_sicbo_odds"]:_DataJS["daily_bonus_odds"]);
    }
}
