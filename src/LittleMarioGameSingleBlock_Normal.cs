/*
 * Renders one prize cell of the normal variant. SetUI resets the cell to unlit and unhit,
 * activates the sub-object for the prize type, and writes the value to the normal, light and hit
 * labels. Lighting and the tail effect move m_LightTf between the origin and a far offset, while
 * the hit state toggles m_HitTf's active flag.
 */
using UnityEngine;

/// <summary>
/// class LittleMarioGameSingleBlock_Normal.
/// 單項小瑪莉獎項
/// </summary>
public class LittleMarioGameSingleBlock_Normal : LittleMarioGameSingleBlockBase
{
    #region Variables
    [SerializeField]
    private Transform m_FreeSpinTf = null;
    [SerializeField]
    private Transform m_LightTf = null;
    [SerializeField]
    private UIWidget m_LightWidget = null;
    [SerializeField]
    private Transform m_NormalTf = null;
    [SerializeField]
    private Transform m_HitTf = null;
    [SerializeField]
    private Transform m_BagItemTf = null;
    [SerializeField]
    private UILabel m_NormalPrizeLabel = null;
    [SerializeField]
    private UILabel m_LightPrizeLabel = null;
    [SerializeField]
    private UILabel m_HitPrizeLabel = null;

    [SerializeField]
    private UILabel m_FreeSpinValueLabel = null;
    [SerializeField]
    private UILabel m_FreeSpinLabel = null;

    private LittleMarioGameCtrlV2.TablePrizeData m_Data;

    private Vector3 m_MoveOutV3 = new Vector3(15000, 15000, 0);
    private Vector3 m_MoveInV3 = new Vector3(0, 0, 0);
    #endregion Variables

    #region Functions
    /// <summary>
    /// Keeps the light object active so that later lighting works through position alone, then
    /// starts the cell unlit and unhit.
    /// </summary>
    private void Start()
    {
        SetActive(m_LightTf, true);
        SetLight(false);
        SetHit(false);
    }

    public override void SetUI(LittleMarioGameCtrlV2.TablePrizeData _Data)
    {
        m_Data = _Data;
        // Activating m_HitTf and then calling SetHit(false) leaves it inactive, so the net result
        // is an unlit, unhit cell.
        SetActive(m_LightTf, true);
        SetActive(m_HitTf, true);
        SetLight(false);
        SetHit(false);

        string _sText = string.Empty;
        // Jackpot and bag_item cells activate nothing here and clear the labels. Only free_spin
        // and plain value cells enable a sub-object.
        if (_Data.sType.Equals("jackpot"))
        {
            _sText = string.Empty;
        }
        else if (_Data.sType.Equals("free_spin"))
        {
            SetActive(m_FreeSpinTf, true);
            m_FreeSpinValueLabel.text = _Data.dValue.ToString();
            SetFreeSpinMultLanLabel(_Data.dValue);
            _sText = string.Empty;
        }
        else if (_Data.sType.Equals("bag_item"))
        {
            _sText = string.Empty;
        }
        else
        {
            SetActive(m_NormalTf, true);
            // Shows the full value with grouping, so 1500000 becomes "1,500,000"; there is no K
            // form here, unlike the gold cell.
            _sText = _Data.dValue.ToString("N0");
        }
        SetPrizeLabel(_sText);
    }

    private void SetPrizeLabel(string _sText)
    {
        m_NormalPrizeLabel.text = _sText;
        m_LightPrizeLabel.text = _sText;
        m_HitPrizeLabel.text = _sText;
    }

    /// <summary>
    /// Values above 1 use common text 134; values of 1 or less, including 0, use text 133.
    /// </summary>
    private void SetFreeSpinMultLanLabel(double _dFreeSpinTime)
    {
        string _sText = string.Empty;
        if (_dFreeSpinTime > 1)
        {
            _sText = MultLang.GetText(MultLangSet.Comm, 134);
        }
        else
        {
            _sText = MultLang.GetText(MultLangSet.Comm, 133);
        }
        m_FreeSpinLabel.text = _sText;
    }

    public override void SetLight(bool _isLight)
    {
        if (_isLight)
        {
            m_LightTf.localPosition = m_MoveInV3;
        }
        else
        {
            m_LightTf.localPosition = m_MoveOutV3;
        }
    }

    /// <summary>
    /// Turning the tail off also resets alpha to 1, so a later SetLight(true) shows the light at
    /// full opacity.
    /// </summary>
    public override void SetTail(bool _isEnable, float _fAlpha)
    {
        if (_isEnable)
        {
            m_LightTf.localPosition = m_MoveInV3;
            m_LightWidget.alpha = _fAlpha;
        }
        else
        {
            m_LightTf.localPosition = m_MoveOutV3;
            m_LightWidget.alpha = 1;
        }
    }

    public override void SetHit(bool _isHit)
    {
        if (_isHit)
        {
            SetActive(m_HitTf, true);
        }
        else
        {
            SetActive(m_HitTf, false);
        }
    }

    public override string GetRewardType()
    {
        return m_Data.sType;
    }
    #endregion Functions
}
