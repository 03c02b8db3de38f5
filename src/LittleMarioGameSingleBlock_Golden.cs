/*
 * Renders one prize cell of the gold variant. SetUI chooses a layout from the prize type (jackpot,
 * free spins, item, or plain coin value), then applies gold/silver colouring and writes the value
 * text. Lighting works by moving the light and dark transforms between the origin and a far offset
 * rather than deactivating them, and the star tweener follows the light. After SetHit(true),
 * SetLight, DemoLight and SetTail return early until the hit is cleared. Language suffixes match
 * the gold/silver guess UI.
 */
using UnityEngine;
using Items;

/// <summary>
/// class LittleMarioGameSingleBlock_Golden.
/// </summary>
public class LittleMarioGameSingleBlock_Golden : LittleMarioGameSingleBlockBase
{
    #region Variables
    [SerializeField]
    private Transform m_DarkTf = null;
    [SerializeField]
    private Transform m_ItemRootTf = null;
    [SerializeField]
    private Transform m_FreeSpinMainTf = null;
    [SerializeField]
    private Transform m_FreeSpinNormalTf = null;
    [SerializeField]
    private Transform m_FreeSpinLightTf = null;
    [SerializeField]
    private Transform m_PrizeMainTf = null;
    [SerializeField]
    private Transform m_PrizeNormalTf = null;
    [SerializeField]
    private Transform m_PrizeLightTf = null;
    [SerializeField]
    private UITweener m_StarTweener = null;
    [SerializeField]
    private UILabel[] m_PrizeValueLabelAry = null;

    [SerializeField]
    private UIWidget m_NormalLightWidget = null;
    [SerializeField]
    private UIWidget m_SpecialLightWidget = null;
    UIWidget m_LightWidget;
    [SerializeField]
    private UISprite m_NormalMultLangSprite = null;
    [SerializeField]
    private UISprite m_LightMultLangSprite = null;

    [SerializeField]
    private UITweener[] m_HitTweenerAry = null;
    [SerializeField]
    private UISprite m_PrizeNormalSp = null;
    [SerializeField]
    private UISprite m_PrizeLightSp = null;

    /// <summary>
    /// Stored by SetUI. SetBiggestBg, the gold/silver check and GetRewardType all read it, so SetUI
    /// must run before them.
    /// </summary>
    LittleMarioGameCtrlV2.TablePrizeData m_Data;
    private readonly string GoldenNormalSpriteName = "GoldenMario(N)_Bg_D_01";
    private readonly string GoldenLightSpriteName = "GoldenMario_Bg_Light_01";
    private readonly string SilverNormalSpriteName = "GoldenMario(N)_Bg_F_01";
    private readonly string SilverLightSpriteName = "GoldenMario_Bg_Light_02_B";
    private bool m_isHit;
    #endregion Variables

    /// <summary>
    /// Gold/silver cells keep their own background; every other cell switches to the larger
    /// background sprites. Null sprite references are skipped.
    /// </summary>
    public override void SetBiggestBg()
    {
        if (IsGoldOrSilver()) return;

        if (m_PrizeNormalSp != null)
        {
            m_PrizeNormalSp.spriteName = "GoldenMario_Bg_F_01";
        }
        if (m_PrizeLightSp != null)
        {
            m_PrizeLightSp.spriteName = "GoldenMario_Bg_Light_02_B";
        }
    }

    #region Functions
    public override void SetUI(LittleMarioGameCtrlV2.TablePrizeData _Data)
    {
        // Turns the light off before rebuilding, unless the cell is still hit, in which case
        // SetLight returns early.
        SetLight(false);
        m_Data = _Data;
        string _sText = string.Empty;
        // Branch order matters. Jackpot and free_spin are tested first. After that, any type goes
        // to the item layout whenever m_ItemRootTf is assigned, so only cells without an item root
        // reach the plain value branch.
        if (_Data.sType.Equals("jackpot"))
        {
            SetActive(m_PrizeLightTf, true);
            _sText = string.Empty;
            m_LightWidget = m_SpecialLightWidget;
            SetJackpot();
        }
        else if (_Data.sType.Equals("free_spin"))
        {
            SetActive(m_FreeSpinMainTf, true);
            SetActive(m_PrizeMainTf, false);
            SetActive(m_FreeSpinLightTf, true);
            // Uses plain ToString, so 10 free spins shows as "10" with no grouping.
            _sText = _Data.dValue.ToString();
            m_LightWidget = m_SpecialLightWidget;
            SetFreeBonus();
        }
        else if (_Data.sType.Equals("bag_item") || m_ItemRootTf != null)
        {
            SetActive(m_PrizeLightTf, true);
            _sText = string.Empty;
            m_LightWidget = m_SpecialLightWidget;
            SetItem();
        }
        else
        {
            SetActive(m_PrizeLightTf, true);
            SetActive(m_FreeSpinMainTf, false);
            SetActive(m_PrizeMainTf, true);
            // In a culture that groups with commas, values under one million show in full, so
            // 250000 shows as "250,000". Larger values show in thousands: 2000000 gives 2000 and
            // "2,000K", while 1234500 gives 1234.5 and, through N1, "1,234.5K".
            if (_Data.dValue < 1000000)
            {
                _sText = _Data.dValue.ToString("N0");
            }
            else
            {
                if (_Data.dValue % 1000 == 0)
                {
                    _sText = (_Data.dValue / 1000).ToString("N0") + "K";
                }
                else
                {
                    _sText = (_Data.dValue / 1000).ToString("N1") + "K";
                }
            }
            m_LightWidget = m_NormalLightWidget;
        }
        // Colour and text are applied after every branch. Jackpot and item cells pass empty text,
        // which clears the labels.
        SetColor();
        SetPrize(_sText);
    }

    /// <summary>
    /// Only GOLD and SILVER change anything. Each swaps both background sprites and, when there are
    /// at least two value labels, sets the first label's effect colour to yellow or white. NONE and
    /// DOUBLE keep the layout set by SetUI.
    /// </summary>
    private void SetColor()
    {
        switch (m_Data.GetColor)
        {
            case LittleMarioGameCtrlV2.TablePrizeData.ColorType.NONE:
                break;
            case LittleMarioGameCtrlV2.TablePrizeData.ColorType.GOLD:
                if (m_PrizeNormalSp != null)
                {
                    m_PrizeNormalSp.spriteName = GoldenNormalSpriteName;
                }
                if (m_PrizeLightSp != null)
                {
                    m_PrizeLightSp.spriteName = GoldenLightSpriteName;
                }
                if (m_PrizeValueLabelAry != null && m_PrizeValueLabelAry.Length > 1)
                {
                    if (m_PrizeValueLabelAry[0] != null)
                    {
                        m_PrizeValueLabelAry[0].effectColor = Color.yellow;
                    }
                }
                break;
            case LittleMarioGameCtrlV2.TablePrizeData.ColorType.SILVER:
                if (m_PrizeNormalSp != null)
                {
                    m_PrizeNormalSp.spriteName = SilverNormalSpriteName;
                }
                if (m_PrizeLightSp != null)
                {
                    m_PrizeLightSp.spriteName = SilverLightSpriteName;
                }
                if (m_PrizeValueLabelAry != null && m_PrizeValueLabelAry.Length > 1)
                {
                    if (m_PrizeValueLabelAry[0] != null)
                    {
                        m_PrizeValueLabelAry[0].effectColor = Color.white;
                    }
                }
                break;
            case LittleMarioGameCtrlV2.TablePrizeData.ColorType.DOUBLE:
                break;
        }
    }
    private void SetJackpot()
    {
        string _sLanguage = GetMultLang;
        m_NormalMultLangSprite.spriteName = "GoldenMario_Jackpot" + _sLanguage;
        m_LightMultLangSprite.spriteName = "GoldenMario_Jackpot_Light" + _sLanguage;
    }

    /// <summary>
    /// Loads the "Item" prefab through BundleCtrl, instantiates it under m_ItemRootTf, and resets
    /// its scale and position. bag_item uses the prize's item info. coin, gem and ticket pass
    /// dValue truncated to int, so 12.9 becomes 12. Any other type leaves the instance
    /// unconfigured. If the prefab or component is missing, setup is skipped.
    /// </summary>
    private void SetItem()
    {
        GameObject _ItemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
        if (_ItemObj != null)
        {
            ItemObjCtrl _ItemObjCtrl = Instantiate(_ItemObj, m_ItemRootTf).GetComponent<ItemObjCtrl>();
            if (_ItemObjCtrl != null)
            {
                _ItemObjCtrl.transform.localScale = Vector3.one;
                _ItemObjCtrl.transform.localPosition = Vector3.zero;
                if (m_Data.sType.Equals("bag_item"))
                {
                    _ItemObjCtrl.SetItem(m_Data.GetItemInfo.m_StaticData, m_Data.GetItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing);
                }
                else if (m_Data.sType.Equals("coin"))
                {
                    _ItemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, (int)m_Data.dValue);
                }
                else if (m_Data.sType.Equals("gem"))
                {
                    _ItemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, (int)m_Data.dValue);
                }
                else if (m_Data.sType.Equals("ticket"))
                {
                    _ItemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, (int)m_Data.dValue);
                }
            }
        }
    }

    private void SetFreeBonus()
    {
        // Gold/silver cells use the "(N)" variant. Under English this gives
        // "GoldenMario(N)_FreeSpins_EN", and otherwise "GoldenMario_FreeSpins_EN".
        string _sGolden = IsGoldOrSilver() ? "(N)" : string.Empty;
        string _sLanguage = GetMultLang;
        m_NormalMultLangSprite.spriteName = "GoldenMario" + _sGolden + "_FreeSpins" + _sLanguage;
        m_LightMultLangSprite.spriteName = "GoldenMario" + _sGolden + "_FreeSpins_Light" + _sLanguage;
    }

    /// <summary>
    /// 確認是不是金銀幣
    /// </summary>
    /// <returns></returns>
    private bool IsGoldOrSilver()
    {
        return m_Data.isGoldSilverType;
    }

    /// <summary>
    /// Writes the same text to every label; a null array does nothing.
    /// </summary>
    private void SetPrize(string _sText)
    {
        if (m_PrizeValueLabelAry == null)
        {
            return;
        }
        for (int i = 0; i < m_PrizeValueLabelAry.Length; ++i)
        {
            m_PrizeValueLabelAry[i].text = _sText;
        }
    }

    /// <summary>
    /// SetLight runs while m_isHit still has its old value. From an unhit state, SetHit(true)
    /// lights the cell and then locks it. SetHit(false) on a hit cell returns early inside
    /// SetLight, so the lit layout stays until the next SetLight call. The hit tweeners are enabled
    /// or disabled to match.
    /// </summary>
    public override void SetHit(bool _isHit)
    {
        SetLight(_isHit);
        m_isHit = _isHit;

        if (m_HitTweenerAry != null)
        {
            for (int i = 0; i < m_HitTweenerAry.Length; ++i)
            {
                m_HitTweenerAry[i].enabled = _isHit;
            }
        }
    }

    /// <summary>
    /// When lit, both light transforms move to the origin, the dark cover moves to (15000, 15000,
    /// 0), and the star tween plays forward. Unlit reverses all three. The light transforms are
    /// optional.
    /// </summary>
    public override void SetLight(bool _isLight)
    {
        if (m_isHit)
        {
            return;
        }

        if (_isLight)
        {
            if (m_PrizeLightTf != null)
            {
                m_PrizeLightTf.localPosition = Vector3.zero;
            }
            if (m_FreeSpinLightTf != null)
            {
                m_FreeSpinLightTf.localPosition = Vector3.zero;
            }
            m_DarkTf.localPosition = new Vector3(15000, 15000, 0);
            if (m_StarTweener != null)
            {
                m_StarTweener.PlayForward();
            }
        }
        else
        {
            if (m_PrizeLightTf != null)
            {
                m_PrizeLightTf.localPosition = new Vector3(15000, 15000, 0);
            }
            if (m_FreeSpinLightTf != null)
            {
                m_FreeSpinLightTf.localPosition = new Vector3(15000, 15000, 0);
            }
            m_DarkTf.localPosition = Vector3.zero;
            if (m_StarTweener != null)
            {
                m_StarTweener.PlayReverse();
            }
        }
    }
    /// <summary>
    /// Works like SetLight but moves only the dark cover and the star tween, leaving the light
    /// transforms where they are.
    /// </summary>
    public override void DemoLight(bool _isLight)
    {
        if (m_isHit)
        {
            return;
        }

        if (_isLight)
        {
            m_DarkTf.localPosition = new Vector3(15000, 15000, 0);
            if (m_StarTweener != null)
            {
                m_StarTweener.PlayForward();
            }
        }
        else
        {
            m_DarkTf.localPosition = Vector3.zero;
            if (m_StarTweener != null)
            {
                m_StarTweener.PlayReverse();
            }
        }
    }

    /// <summary>
    /// Blocked while the cell is hit. Otherwise it calls the base method, whose body is empty.
    /// </summary>
    public override void SetTail(bool _isEnable, float _fAlpha)
    {
        if (m_isHit)
        {
            return;
        }
        base.SetTail(_isEnable, _fAlpha);
    }

    public string GetMultLang
    {
        get
        {
            string _sMultLang;
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _sMultLang = "_CHS";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _sMultLang = "_CHT";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
                _sMultLang = "_JA";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            {
                _sMultLang = "_VN";
            }
            else
            {
                _sMultLang = "_EN";
            }
            return _sMultLang;
        }
    }

    /// <summary>
    /// Returns the type string stored by SetUI, such as "jackpot" or "free_spin".
    /// </summary>
    public override string GetRewardType()
    {
        return m_Data.sType;
    }

    #endregion Functions
}
