/*
 * Row in the synthesis result list. It fills an ItemObjCtrl with either a full item or a coin, gem
 * or ticket, and writes a label made of a localized prefix, the item title in gold and the count
 * in white.
 */
using UnityEngine;
using Items;

public class FragmentSynthsizeItem : MonoBehaviour {

    [SerializeField]
    private ItemObjCtrl m_Item;
    [SerializeField]
    private UILabel m_Lable;

    // Init.
    public void SetItemInfo(Items.ItemInfo _itemObj, int amount)
    {
        // The item's title is used as a format string with the level letter as its first argument,
        // so a title "Sword {0}" at ALevel reads "Sword A".
        string levelChar = GetLevelCharByLevel(_itemObj.m_DynamicData.Level);
        string tmpTitle = string.Format(_itemObj.m_StaticData.Title, levelChar);
        this.gameObject.SetActive(true);
        m_Item.SetItem(_itemObj.m_StaticData , _itemObj.m_DynamicData, ItemObjCtrl.ClickEvent.ShowSideInfo);
        // The bracketed hex codes switch the label color, gold for the title and white for the
        // count.
        m_Lable.text = MultLang.GetText(MultLangSet.Comm, Txt.ITEM_GONE) + " [ffc015]" + tmpTitle + "[ffffff](" + amount + ")";
    }

    public void SetSpecialItemInfo(ItemObjCtrl.SpecialItemType _spType, int _amount, int _value)
    {
        this.gameObject.SetActive(true);
        // The item control gets the value, while the label shows the amount.
        m_Item.SetSpecialItem(_spType, _value);
        if (_spType == ItemObjCtrl.SpecialItemType.Coin)
        {
            // Each special type has its own localized name; any type other than these three leaves
            // the label unchanged.
            m_Lable.text = MultLang.GetText(MultLangSet.Comm, Txt.ITEM_GONE) + " [ffc015]" + MultLang.GetText(MultLangSet.Comm, Txt.COIN) + " [ffffff](" + _amount + ")";
        }
        else if (_spType == ItemObjCtrl.SpecialItemType.Gem)
        {
            m_Lable.text = MultLang.GetText(MultLangSet.Comm, Txt.ITEM_GONE) + " [ffc015]" + MultLang.GetText(MultLangSet.Comm, Txt.GEM) + " [ffffff](" + _amount + ")";
        }
        else if (_spType == ItemObjCtrl.SpecialItemType.Ticket)
        {
            m_Lable.text = MultLang.GetText(MultLangSet.Comm, Txt.ITEM_GONE) + " [ffc015]" + MultLang.GetText(MultLangSet.Comm, Txt.TICKET) + " [ffffff](" + _amount + ")";
        }
    }

    /// <summary>
    /// Maps a level to its display letters; Level.None and any unlisted level give an empty string.
    /// </summary>
    private string GetLevelCharByLevel(Level _level)
    {
        switch (_level)
        {
            case Level.SSLevel:
                return "SS";
            case Level.SLevel:
                return "S";
            case Level.ALevel:
                return "A";
            case Level.BLevel:
                return "B";
            case Level.CLevel:
                return "C";
            default:
                return string.Empty;
        }
    }
}
