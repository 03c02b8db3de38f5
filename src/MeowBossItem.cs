/*
 * One product tile. SetData stores the ItemData and draws its serial, icon, reward and collected
 * state, and for the player's own products it also starts a countdown. Clicks are routed by item
 * type to ClickEventProductAction or ClickMyProductAction. They are ignored once the tile was
 * drawn as collected or its countdown has ended.
 */
using System;
using UnityEngine;

public class MeowBossItem : MonoBehaviour
{
    MeowBossCtrl.ItemData m_Data;

    [SerializeField]
    private UILabel m_SnLabel;
    [SerializeField]
    private UISprite m_ItemIconSprite;
    [SerializeField]
    private UISprite m_ItemBlackIconSprite;
    [SerializeField]
    private UILabel m_ItemRewardLabel;

    [SerializeField]
    private Transform m_CollectedTf;

    [SerializeField]
    private CountDownTimer m_CountdownTimer;

    public Action<MeowBossCtrl.ItemData> ClickEventProductAction;
    public Action<MeowBossCtrl.ItemData, double> ClickMyProductAction;

    /// <summary>
    /// Set false by a collected item in UpdateUI or by CountdownFin; no member sets it back to
    /// true.
    /// </summary>
    private bool m_isCanClick = true;


    public string GetSn
    {
        // Reads m_Data, so SetData must have been called first.
        get { return m_Data.m_BasicData.m_sSn; }
    }

    public void SetCollect(bool _isCollect)
    {
        // Writes into the shared ItemData, so other holders of the same object see the new
        // collected flag.
        m_Data.m_BasicData.m_isCollect = _isCollect;
        m_CollectedTf.gameObject.SetActive(m_Data.m_BasicData.m_isCollect);
        if (m_Data.m_BasicData.m_isCollect)
        {
            m_ItemBlackIconSprite.spriteName = GetIconSpriteName(m_Data.m_BasicData.m_iItemIconType);
            m_ItemBlackIconSprite.enabled = true;
        }
        else
        {
            m_ItemBlackIconSprite.enabled = false;
        }
    }

    public void SetData(MeowBossCtrl.ItemData _Data)
    {
        m_Data = _Data;
        UpdateUI();
    }

    void UpdateUI()
    {
        m_SnLabel.text = "No." + m_Data.m_BasicData.m_sSn;
        m_ItemIconSprite.spriteName = GetIconSpriteName(m_Data.m_BasicData.m_iItemIconType);
        m_ItemBlackIconSprite.spriteName = GetIconSpriteName(m_Data.m_BasicData.m_iItemIconType);
        m_ItemRewardLabel.text = m_Data.m_BasicData.m_dCoinReward.ToString("N0");
        m_CollectedTf.gameObject.SetActive(m_Data.m_BasicData.m_isCollect);
        if(m_Data.m_BasicData.m_isCollect)
        {
            m_ItemBlackIconSprite.spriteName = GetIconSpriteName(m_Data.m_BasicData.m_iItemIconType);
            m_ItemBlackIconSprite.enabled = true;
            m_isCanClick = false;
        }
        else
        {
            m_ItemBlackIconSprite.enabled = false;
        }

        if (m_Data.m_BasicData.m_ItemType == MeowBossCtrl.ItemType.MY_PRODUCT)
        {
            // Only MY_PRODUCT tiles count down, starting from the supplied left_time; event tiles
            // never reach CountdownFin.
            m_CountdownTimer.SetCountDownTime(m_Data.m_BasicData.m_iLeftTime, CountdownFin);
            m_CountdownTimer.StartCounting();
        }
    }

    /// <summary>
    /// Shows the black icon overlay and blocks any further clicks on this tile.
    /// </summary>
    public void CountdownFin()
    {
        m_ItemBlackIconSprite.spriteName = GetIconSpriteName(m_Data.m_BasicData.m_iItemIconType);
        m_ItemBlackIconSprite.enabled = true;
        m_isCanClick = false;   // 倒數結束 不給點選
    }

    /// <summary>
    /// Maps the ItemIconType values to sprite names; any value outside 0 to 3, such as 7, falls
    /// back to MeowBoss_Meow_01.
    /// </summary>
    public static string GetIconSpriteName(int _iIconType)
    {
        string sSpriteName = string.Empty;

        switch (_iIconType)
        {
            case (int)MeowBossCtrl.ItemIconType.WHITE:
                sSpriteName = "MeowBoss_Meow_01";
                break;
            case (int)MeowBossCtrl.ItemIconType.RED:
                sSpriteName = "MeowBoss_Meow_02";
                break;
            case (int)MeowBossCtrl.ItemIconType.PURPLE:
                sSpriteName = "MeowBoss_Meow_03";
                break;
            case (int)MeowBossCtrl.ItemIconType.YELLOW:
                sSpriteName = "MeowBoss_Meow_04";
                break;
            default:
                sSpriteName = "MeowBoss_Meow_01";
                break;
        }

        return sSpriteName;
    }

    public void Click()
    {
        if(m_isCanClick == false)
        { return; }

        if (m_Data.m_BasicData.m_ItemType == MeowBossCtrl.ItemType.EVENT_PRODUCT)
        {
            ClickEventProduct();
        }
        else if (m_Data.m_BasicData.m_ItemType == MeowBossCtrl.ItemType.MY_PRODUCT)
        {
            ClickMyProduct();
        }
    }

    void ClickEventProduct()
    {
        // Checks m_isCollect as well, because SetCollect can mark a tile collected later without
        // touching m_isCanClick.
        if (m_Data.m_BasicData.m_isCollect)
        {
            // 已經領取了 不能點選
            return;
        }

        if (ClickEventProductAction != null)
        {
            ClickEventProductAction(m_Data);
        }
    }

    void ClickMyProduct()
    {
        if (ClickMyProductAction != null)
        {
            // Passes the remaining countdown time along with the product.
            ClickMyProductAction(m_Data, m_CountdownTimer.getCountDownTime());
        }
    }
}
