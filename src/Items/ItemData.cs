/*
 * Item data model. ItemInfoStatic holds the display names and icon and buff sprite names for an
 * item type. ItemInfoDynamic holds one owned item's id, amount, lock and new flags, level, frame
 * colour, category and parameters, filled from JSON or from arguments. ItemInfo pairs the two; it
 * can find the static part by name through the bag managers and turn the pair back into JSON.
 */
using UnityEngine;
using Ark;

namespace Items
{
    public class ItemInfoStatic
    {
        public ItemInfoStatic()
        {
            //Do nothing.
        }
        /// <summary>
        /// Filling from JSON happens through SetData, so a null argument leaves every field null.
        /// </summary>
        public ItemInfoStatic(JSON _jsData)
        {
            SetData(_jsData);
        }

        private string m_sName;
        private string m_sTitle;
        private string m_sInfo;

        private string m_sIconTextureName;
        private string m_sIconSpriteName;
        private string m_sBuffTextureName;
        private string m_sBuffSpriteName;

        public string IconTextureName { get { return m_sIconTextureName; } }
        public string IconSpriteName { get { return m_sIconSpriteName; } }
        public string BuffTextureName { get { return m_sBuffTextureName; } }
        public string BuffSpriteName { get { return m_sBuffSpriteName; } }
        public string Name { get { return m_sName; } }
        public string Title { get { return m_sTitle; } }
        public string Info { get { return m_sInfo; } }

        public void SetData(JSON _jsData)
        {
            // A null argument is ignored and leaves the previous values in place.
            if (_jsData == null) return;

            m_sName = _jsData.ToString("item_name");
            m_sTitle = _jsData.ToString("item_title");
            m_sInfo = _jsData.ToString("item_info");

            m_sIconTextureName = _jsData.ToString("texture_name");
            m_sIconSpriteName = _jsData.ToString("sprite_name");

            // The test searches the serialized JSON text for the key, and the buff names are only
            // overwritten when it is found.
            if (_jsData.serialized.Contains("buff_texture_name"))
            {
                m_sBuffTextureName = _jsData.ToString("buff_texture_name");
            }

            if (_jsData.serialized.Contains("buff_sprite_name"))
            {
                m_sBuffSpriteName = _jsData.ToString("buff_sprite_name");
            }

        }

        /// <summary>
        /// Copies names, info and icon names from skin data; the buff names are left as they were.
        /// </summary>
        public void SetSkinData(SkinItemInfoStatic _SkinItemInfo)
        {
            if (_SkinItemInfo == null) return;
            m_sName = _SkinItemInfo.Name;
            m_sTitle = _SkinItemInfo.Title;
            m_sInfo = _SkinItemInfo.Info;

            m_sIconTextureName = _SkinItemInfo.IconTextureName;
            m_sIconSpriteName = _SkinItemInfo.IconSpriteName;

        }
    }

    public class ItemInfoDynamic
    {

        public ItemInfoDynamic()
        {
            //Do nothing.
        }
        public ItemInfoDynamic(JSON _jsData)
        {
            SetData(_jsData);
        }
        /// <summary>
        /// Arguments are stored through the second SetData overload, which also derives level,
        /// frame and category.
        /// </summary>
        public ItemInfoDynamic(string _dynamicID, int _amount, string _level, string _category, bool _isLock, bool _isNew, params string[] _params)
        {
            SetData(_dynamicID, _amount, _level, _category, _isLock, _isNew, _params);
        }

        private string m_sID;
        private int m_iAmount;
        private bool m_bIsLock; //This is used in Golden Dragon's weapon.
        private bool m_bIsNew; //This is used to show red dot.
        private Level m_Level; //This is use to get item frame border.
        private FrameType m_FrameType;
        private Category m_Category;
        private string[] m_ParamAry;
        /// <summary>
        /// Set by either SetData overload; GetJsonData refuses to build JSON while it is false.
        /// </summary>
        public bool m_isDataReady = false; //This is use to check is data correct. 

        public string ID { get { return m_sID; } }
        public int Amount { get { return m_iAmount; } }
        public bool IsLock { get { return m_bIsLock; } }
        public bool IsNew { get { return m_bIsNew; } }
        public Level Level { get { return m_Level; } }
        public FrameType FrameType { get { return m_FrameType; } }
        public Category Category { get { return m_Category; } }
        public string[] ParamAry { get { return m_ParamAry; } }

        public void SetData(JSON _jsData)
        {
            if (_jsData == null) return;

            m_sID = _jsData.ToString("id");
            m_iAmount = _jsData.ToInt("amount");
            m_bIsNew = _jsData.ToBoolean("is_new");
            m_bIsLock = _jsData.ToBoolean("is_lock");

            // With no "level" text in the JSON, the item gets Level.None and therefore a cyan
            // frame.
            if (_jsData.serialized.Contains("level"))
            {
                string _level = _jsData.ToString("level");
                m_Level = GetLevelByString(_level);
                SetFrame(m_Level);
            }
            else
            {
                m_Level = Level.None;
                SetFrame(m_Level);
            }

            string _category = _jsData.ToString("category");
            m_Category = GetCategoryByString(_category);
            // Parsing ends by marking the data ready, so a partly filled object is never reported
            // ready.
            m_ParamAry = _jsData.ToArray<string>("param");
            m_isDataReady = true;
        }

        public void SetData(string _dynamicID, int _amount, string _level, string _category, bool _isLock, bool _isNew, params string[] _params)
        {
            m_sID = _dynamicID;
            m_iAmount = _amount;
            // The level string is parsed before SetFrame runs, because the frame is derived from
            // the parsed level.
            m_Level = GetLevelByString(_level);
            m_Category = GetCategoryByString(_category);
            SetFrame(m_Level);
            m_bIsLock = _isLock;
            m_bIsNew = _isNew;
            m_ParamAry = _params;
            m_isDataReady = true;
        }

        /// <summary>
        /// Maps level to frame colour: None is cyan, S violet, A golden, B silver and C bronze; any
        /// other level, SSLevel included, falls to bronze.
        /// </summary>
        private void SetFrame(Level _level)
        {
            switch (_level)
            {
                case Level.None:
                    m_FrameType = FrameType.Cyan;
                    break;
                case Level.SLevel:
                    m_FrameType = FrameType.Violet;
                    break;
                case Level.ALevel:
                    m_FrameType = FrameType.Golden;
                    break;
                case Level.BLevel:
                    m_FrameType = FrameType.Silver;
                    break;
                case Level.CLevel:
                    m_FrameType = FrameType.Bronze;
                    break;
                default:
                    m_FrameType = FrameType.Bronze;
                    break;
            }
        }

        /// <summary>
        /// Compares the text with each enum member's name exactly and case-sensitively; a string
        /// that matches none gives Category.NONE.
        /// </summary>
        public Category GetCategoryByString(string _category)
        {
            if (_category == Category.Common.ToString())
            {
                return Category.Common;
            }

            if (_category == Category.Slots.ToString())
            {
                return Category.Slots;
            }

            if (_category == Category.OceanKing.ToString())
            {
                return Category.OceanKing;
            }

            if (_category == Category.OceanKingWeaponSkin.ToString())
            {
                return Category.OceanKingWeaponSkin;
            }

            if (_category == Category.SpecialCoin.ToString())
            {
                return Category.SpecialCoin;
            }

            if (_category == Category.ActivityCoin.ToString())
            {
                return Category.ActivityCoin;
            }
            if(_category == Category.Fragment.ToString())
            {
                return Category.Fragment;
            }

            if (_category == Category.Monopoly.ToString()) 
            {
                return Category.Monopoly;
            }

            if (_category == Category.MysteryBox.ToString()) 
            {
                return Category.MysteryBox;
            }


            if (_category == Category.CollectionItem.ToString()) 
            {
                return Category.CollectionItem;
            }

            return Category.NONE;
        }

        /// <summary>
        /// Accepts either the short letter or the enum name, so "A" and "ALevel" both give ALevel;
        /// anything else gives Level.None.
        /// </summary>
        public Level GetLevelByString(string _level)
        {
            if (_level == "SS" || _level == Level.SSLevel.ToString())
            {
                return Level.SSLevel;
            }

            if (_level == "S" || _level == Level.SLevel.ToString())
            {
                return Level.SLevel;
            }

            if (_level == "A" || _level == Level.ALevel.ToString())
            {
                return Level.ALevel;
            }

            if (_level == "B" || _level == Level.BLevel.ToString())
            {
                return Level.BLevel;
            }

            if (_level == "C" || _level == Level.CLevel.ToString())
            {
                return Level.CLevel;
            }

            return Level.None;
        }
    }

    public class ItemInfo
    {
        public string m_sItemName;
        public ItemInfoStatic m_StaticData;
        public ItemInfoDynamic m_DynamicData;

        /// <summary>
        /// Finds the static part by item name: weapon skin items go through the skin manager, and
        /// all other items go through the bag manager.
        /// </summary>
        public ItemInfo(string _sItemName, ItemInfoDynamic _dData)
        {
            m_sItemName = _sItemName;

            if (_dData.Category == Category.OceanKingWeaponSkin)
            {
                m_StaticData = BagSkinItemsManager.Instance.ChangeStaticSkinToItem(m_sItemName);
            }
            else
            {
                m_StaticData = BagItemsManager.Instance.GetItemInfo(m_sItemName);
            }

            // An item whose name is not found gets the bag manager's unknown-item data, so
            // m_StaticData is set either way.
            if (m_StaticData == null)
            {
                m_StaticData = BagItemsManager.Instance.UnknownStaticData;
            }

            m_DynamicData = _dData;
        }

        public ItemInfo(ItemInfoStatic _sData, ItemInfoDynamic _dData)
        {
            m_StaticData = _sData;
            m_DynamicData = _dData;
            // The item name is taken from the static data here, not passed in.
            m_sItemName = _sData.Name;
        }

        public JSON GetJsonData()
        {
            // Logs an error and returns null when the dynamic data was never filled by SetData.
            if (!m_DynamicData.m_isDataReady) {
                Debug.LogError("[ItemDefine] Json data is not ready, please set before you get.");
                return null;
            }
            JSON tmpJson = new JSON();
            tmpJson["id"] = m_DynamicData.ID;
            tmpJson["name"] = m_StaticData.Name;
            tmpJson["amount"] = m_DynamicData.Amount;
            // Level and category are stored as enum values, not the strings the parsers read.
            tmpJson["level"] = m_DynamicData.Level;
            tmpJson["is_lock"] = m_DynamicData.IsLock;
            tmpJson["is_new"] = m_DynamicData.IsNew;
            tmpJson["category"] = m_DynamicData.Category;
            // "param" is written only when the array has at least one entry.
            if (m_DynamicData.ParamAry.Length != 0)
            {
                tmpJson["param"] = m_DynamicData.ParamAry;
            }
            return tmpJson;
        }
    }

}
