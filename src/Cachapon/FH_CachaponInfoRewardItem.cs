/*
 * Fills one row of the reward info list. It builds the reward text from the item info, shows the
 * chance string as given, and then reports the taller of the two label heights to the callback so
 * the caller can size and place rows.
 */
using UnityEngine;
using Items;
using System;

namespace Cachapon
{
    public class FH_CachaponInfoRewardItem : MonoBehaviour
    {
        [SerializeField]
        private ItemObjCtrl m_ItemObjCtrl;

        [SerializeField]
        private UILabel m_ProbabilityLabel;

        [SerializeField]
        private UILabel m_RewardContentLabel;


        //============================
        //Set Reward Item
        //============================
        public void SetRewardItem(ItemInfo _ItemInfo, string _sChance, Action<float> _FinishCallBack)
        {
            
            // Currency rewards are recognised by item name and show the amount with group
            // separators plus localized text; for example an amount of 12345 gives "12,345"
            // followed by the coin text, with the separator depending on the current culture.
            if(_ItemInfo.m_sItemName == "Coin" || _ItemInfo.m_sItemName == "Gem" || _ItemInfo.m_sItemName == "Ticket")
            {
                string _sMultLangText = string.Empty;
                switch (_ItemInfo.m_sItemName)
                {
                    case "Coin":
                        _sMultLangText = MultLang.GetText(MultLangSet.Comm, Txt.COIN);
                        break;
                    case "Gem":
                        _sMultLangText = MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_GEMS);
                        break;
                    case "Ticket":
                        _sMultLangText = MultLang.GetText(MultLangSet.Comm, Txt.TICKET);
                        break;
                }

                m_RewardContentLabel.text = _ItemInfo.m_DynamicData.Amount.ToString("N0") + " " + _sMultLangText;
            }
            else if (_ItemInfo.m_StaticData.Name == "Unknown" || string.IsNullOrEmpty(_ItemInfo.m_StaticData.Name))
            {
                // Items whose static name is missing or "Unknown" fall back to the localized
                // "others" text when the dynamic ID is "others", and otherwise to the static Info
                // text.
                if (_ItemInfo.m_DynamicData.ID == "others")
                {
                    m_RewardContentLabel.text = MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_OTHERS);
                }
                else
                    m_RewardContentLabel.text = _ItemInfo.m_StaticData.Info;
            }
            else
            {
                string _sStaticStaticName = string.Empty;
                // The static Title is used as a format string whose first placeholder receives the
                // level letter; for example a Title of "Sword {0}" at SLevel gives "Sword S".
                _sStaticStaticName = string.Format(_ItemInfo.m_StaticData.Title, GetLevelCharByLevel(_ItemInfo.m_DynamicData.Level));
                // Line breaks in the title are removed so the name stays on one line.
                _sStaticStaticName = _sStaticStaticName.Replace("\n", string.Empty);
                if (_ItemInfo.m_DynamicData.Category.ToString() == "OceanKingWeaponSkin")
                {
                    // Weapon skins add the first dynamic parameter and the localized day word; for
                    // example a parameter of 7 appends " 7" plus that word.
                    _sStaticStaticName += " " + _ItemInfo.m_DynamicData.ParamAry[0] + MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_DAY);
                }
                // The amount follows " X", so the example above with an amount of 3 reads "Sword S
                // X3".
                m_RewardContentLabel.text = _sStaticStaticName + " X" + _ItemInfo.m_DynamicData.Amount;
            }

            m_ProbabilityLabel.text = _sChance;

            if(_FinishCallBack != null)
            {
                // Heights are read after both texts have been set, and the larger one is reported;
                // on a tie the probability label's height is sent.
                if (m_RewardContentLabel.height > m_ProbabilityLabel.height)
                    _FinishCallBack((float)m_RewardContentLabel.height);
                else
                    _FinishCallBack((float)m_ProbabilityLabel.height);
            }
        }

        /// <summary>
        /// Levels other than S, A, B and C yield an empty string, which leaves the title's
        /// placeholder blank.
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
