/*
 * Shows one reward as an icon plus a formatted amount. The reward type picks the icon sprite, the
 * label and the icon size, and then the whole item is shifted horizontally by the label's and the
 * icon's half widths. Coin, ticket and gem share the coin label, while VP uses its own label. An
 * unknown type hides the item.
 */
using UnityEngine;

public class RewardItem : MonoBehaviour
{
    public NGUISpriteChange m_ItemIconSpritChange;
    public UILabel m_CoinAmountLabel;
    public UILabel m_VpAmountLabel;

    //元素之間的間距
    private float m_fBetweenValue = 10f;


    public void InitUI(RewardPackage _Data)
    {
        float nWidgetPosX = 0;
        float nIconWidgetPosX = 0;

        // The icon's UISprite is resized per type, and its width later feeds the position shift.
        var uiSprite = m_ItemIconSpritChange.gameObject.GetComponent<UISprite>();

        if (_Data.m_type == RewardPackage.RewardType.COIN)
        {
            gameObject.SetActive(true);
            m_ItemIconSpritChange.ChangeSprite(0);
            // N0 groups thousands and rounds away decimals, e.g. 1234567.8 becomes 1,234,568 under
            // an English-style culture.
            m_CoinAmountLabel.text = _Data.m_dRewardAmount.ToString("N0");
            SetObjActive(m_CoinAmountLabel, true);
            SetObjActive(m_VpAmountLabel, false);

            nWidgetPosX = m_CoinAmountLabel.printedSize.x / 2f;
            // The label is placed left-aligned at m_fBetweenValue from the icon after the icon is
            // resized, so the spacing uses the icon's new size.
            uiSprite.width = 78;
            uiSprite.height = 78;
            BaseFunc.ResetWidgetPosition(UIWidget.Pivot.Left, m_fBetweenValue, uiSprite, m_CoinAmountLabel);
        }
        else if (_Data.m_type == RewardPackage.RewardType.VP)
        {
            gameObject.SetActive(true);
            m_ItemIconSpritChange.ChangeSprite(1);
            m_VpAmountLabel.text = _Data.m_dRewardAmount.ToString("N0");
            SetObjActive(m_CoinAmountLabel, false);
            SetObjActive(m_VpAmountLabel, true);

            // VP leaves the icon at its current size, so its width is whatever an earlier call or
            // the prefab set.
            nWidgetPosX = m_VpAmountLabel.printedSize.x / 2f;
            BaseFunc.ResetWidgetPosition(UIWidget.Pivot.Left, m_fBetweenValue, uiSprite, m_VpAmountLabel);
        }
        else if (_Data.m_type == RewardPackage.RewardType.TICKET)
        {
            gameObject.SetActive(true);
            m_ItemIconSpritChange.ChangeSprite(2);
            m_CoinAmountLabel.text = _Data.m_dRewardAmount.ToString("N0");
            SetObjActive(m_CoinAmountLabel, true);
            SetObjActive(m_VpAmountLabel, false);

            nWidgetPosX = m_CoinAmountLabel.printedSize.x / 2f;
            uiSprite.width = 124;
            uiSprite.height = 62;
            BaseFunc.ResetWidgetPosition(UIWidget.Pivot.Left, m_fBetweenValue, uiSprite, m_CoinAmountLabel);

        }
        else if (_Data.m_type == RewardPackage.RewardType.GEM)
        {
            gameObject.SetActive(true);
            m_CoinAmountLabel.text = _Data.m_dRewardAmount.ToString("N0");
            m_ItemIconSpritChange.ChangeSprite(3);
            SetObjActive(m_CoinAmountLabel, true);
            SetObjActive(m_VpAmountLabel, false);

            nWidgetPosX = m_CoinAmountLabel.printedSize.x / 2f;
            uiSprite.width = 101;
            uiSprite.height = 84;
            BaseFunc.ResetWidgetPosition(UIWidget.Pivot.Left, m_fBetweenValue, uiSprite, m_CoinAmountLabel);
        }
        else
        {
            gameObject.SetActive(false);
        }

        // The width is an int, so this halves with integer division: 101 gives 50.
        nIconWidgetPosX = uiSprite.width / 2;

        Vector3 pos = gameObject.transform.localPosition;
        // The shift is applied to the current local position, not a stored origin, so each InitUI
        // call adds another offset. Example: a label printed width of 60 and a coin icon of 78
        // give x + (-30 + 39) = x + 9.
        gameObject.transform.localPosition = new Vector3(pos.x - nWidgetPosX + nIconWidgetPosX, pos.y, pos.z);
    }

    // 設定UI  active
    private void SetObjActive(UIWidget _Obj, bool _isActive)
    {
        // Activation is only changed when the state differs, comparing against activeSelf.
        if (_Obj != null && _Obj.gameObject.activeSelf != _isActive)
            _Obj.gameObject.SetActive(_isActive);
    }

    void Coin(RewardPackage _Data)
    {
    }

    void VP(RewardPackage _Data)
    {
    }

    void Ticket(RewardPackage _Data)
    {
    }

    void Gem(RewardPackage _Data)
    {
    }
}
