/*
 * Asks the player to confirm removing a product. Every gem label shows the item's gem cost, and
 * the grids are resized to fit. The callback is held until confirm, runs once, then is cleared;
 * cancel only hides the window.
 */
using UnityEngine;

public class MeowBossRemoveProductConfirmWindow : MonoBehaviour
{
    [SerializeField] private UILabel[] m_GemValueLabelAry;
    [SerializeField] private UIWidgetGrid[] m_UIWidgetGridAry;

    private System.Action OnClickConfirmBtn;

    public void ShowAndUpdateUI(MeowBossCtrl.ItemData _ItemData, System.Action _Callback)
    {
        OnClickConfirmBtn = _Callback;
        UpdateUI(_ItemData);
        gameObject.SetActive(true);
    }

    private void UpdateUI(MeowBossCtrl.ItemData _Item)
    {
        for (int i = 0; i < m_GemValueLabelAry.Length; i++)
        {
            m_GemValueLabelAry[i].text = _Item.m_BasicData.m_iGemCost.ToString("N0");
        }

        for (int i = 0; i < m_UIWidgetGridAry.Length; i++)
        {
            m_UIWidgetGridAry[i].InitSize();
        }
    }

    /// <summary>
    /// Hides without calling; the stored callback stays until the next ShowAndUpdateUI replaces it.
    /// </summary>
    public void ClickCancleBtn()
    {
        gameObject.SetActive(false);
    }

    public void ClickConfirmBtn()
    {
        if (OnClickConfirmBtn != null)
        {
            OnClickConfirmBtn();
        }
        gameObject.SetActive(false);
        OnClickConfirmBtn = null;
    }
}
