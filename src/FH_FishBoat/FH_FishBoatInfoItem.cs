/*
 * Fills one row of the boat info list. A title row shows the header object that matches a
 * LabelType. A content row shows an item name plus an amount or amount range. SetSprite picks the
 * row icon by the same LabelType index, so the enum order must match both the sprite indices and
 * the order of m_TitleAry.
 */
using System;
using UnityEngine;
using Items;

namespace FH_FishBoat
{
    public class FH_FishBoatInfoItem : MonoBehaviour
    {

        /// <summary>
        /// Groups the serialized widgets of a row; any of them may be left unset, and every setter
        /// skips a missing one.
        /// </summary>
        [Serializable]
        public class LabelData
        {
            public UILabel m_Label;
            public UILabel m_NumLabel;
            public NGUISpriteChange m_SpriteChange;
        }

        [SerializeField]
        private LabelData m_InfoItem;
        [SerializeField]
        private GameObject[] m_TitleAry;

        public void SetSprite(LabelType _Type)
        {
            if (m_InfoItem.m_SpriteChange != null)
            {
                m_InfoItem.m_SpriteChange.ChangeSprite((int)_Type);
            }
        }

        public void SetTitle(LabelType _Type)
        {
            if (m_TitleAry != null && m_TitleAry.Length > 0)
            {
                for (int i = 0; i < m_TitleAry.Length; ++i)
                {
                    // Only the entry whose index equals the enum value stays active; a type past
                    // the array end leaves every title hidden.
                    if (i == (int)_Type)
                        m_TitleAry[i].SetActive(true);
                    else
                        m_TitleAry[i].SetActive(false);
                }
            }
        }

        public void SetContentText(JSON _JsData, double _dMin, double _dMax)
        {
            ItemInfo m_Info = new ItemInfo(_JsData.ToString("named"), new ItemInfoDynamic(_JsData));
            string _sString = string. Empty;
            // Coin, Gem and Ticket show a localized currency name instead of the item's static
            // title.
            if (m_Info.m_sItemName == "Coin" || m_Info.m_sItemName == "Gem" || m_Info.m_sItemName == "Ticket")
            {
                string _sCurrency = string.Empty;
                switch (m_Info.m_sItemName)
                {
                    case "Coin":
                        _sCurrency = MultLang.GetText(MultLangSet.Comm, Txt.COIN);
                        break;
                    case "Gem":
                        _sCurrency = MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_GEMS);
                        break;
                    case "Ticket":
                        _sCurrency = MultLang.GetText(MultLangSet.Comm, Txt.TICKET);
                        break;
                }
                _sString = _sCurrency;
            }
            else if (m_Info != null)
            {
                // The static title is used as a format string with the level letter as {0}. For
                // example, a title "Rod {0}" at SLevel becomes "Rod S". Line breaks are then
                // stripped so the name stays on one line.
                _sString = string.Format(m_Info.m_StaticData.Title, GetLevelCharByLevel(m_Info.m_DynamicData.Level));
                _sString = _sString.Replace("\n", string.Empty);
            }
            else
            {
                _sString = BagItemsManager.Instance.UnknownStaticData.Title;
            }

            if (m_InfoItem.m_Label != null)
            {
                m_InfoItem.m_Label.text = _sString;
            }

            if (m_InfoItem.m_NumLabel != null)
            {              
                // Amounts 10 and 50 show "10~50"; equal amounts show a single "10".
                if (_dMax != _dMin)
                {                  
                    m_InfoItem.m_NumLabel.text = _dMin + "~" + _dMax;
                }
                else
                {
                    
                    m_InfoItem.m_NumLabel.text = _dMin.ToString();
                }
            }
        }

        public void SetWeaponContent(double _dMin, double _dMax)
        {      
            if (m_InfoItem.m_Label != null)
            {
                // The localized cannon-days text gets 1 as {0} and the minimum amount as {1}; the
                // number label also shows only the minimum.
                m_InfoItem.m_Label.text = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_CANNON_DAYS), 1, _dMin);
            }

            if (m_InfoItem.m_NumLabel != null)
            {                
                m_InfoItem.m_NumLabel.text = _dMin.ToString();                
            }
        }

        /// <summary>
        /// Gives a one-letter grade for the title format; any other level yields an empty string,
        /// leaving that slot blank.
        /// </summary>
        private string GetLevelCharByLevel(Level _level)
        {
            switch (_level)
            {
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
}
