/*
 * Holds a skin's data in two parts. SkinItemInfoStatic is the display data read from a skin table
 * JSON row, and SkinItemInfoDynamic is the owned copy's rank, category, equip flag, parameters and
 * expiry, taken from a server reply or from explicit values. SkinItemInfo joins the two by name,
 * taking the static part from BagSkinItemsManager and falling back to its unknown entry, so
 * m_StaticData is never null after construction. Both data classes parse strings into enums
 * case-insensitively and use a fixed default for anything unrecognised.
 */
using UnityEngine;

namespace Items
{
    /// <summary>
    /// Pairs the display data found for sItemName with the given owned-item data.
    /// </summary>
    public class SkinItemInfo
    {
        #region public parameter
        public string m_sItemName;
        public SkinItemInfoStatic m_StaticData;
        public SkinItemInfoDynamic m_DynamicData;
        #endregion

        public SkinItemInfo(string sItemName, SkinItemInfoDynamic DynamicData)
        {
            this.m_sItemName = sItemName;
            // A name that is null or missing from the loaded table yields null here, and the
            // shared unknown entry, with "???" as title and info, replaces it.
            this.m_StaticData = BagSkinItemsManager.Instance.GetItemInfo(this.m_sItemName);
            if (this.m_StaticData == null)
                this.m_StaticData = BagSkinItemsManager.Instance.UnknownStaticData;

            // The dynamic object is stored by reference, so later changes to it, such as Equip,
            // are seen here.
            this.m_DynamicData = DynamicData;
        }
    }

    /// <summary>
    /// Display data for one kind of skin; only SetData writes its fields.
    /// </summary>
    public class SkinItemInfoStatic
    {
        #region private parameter
        // 石頭怪物、公主、王女等英文ID名稱
        private string m_sName = null;
        // 底板皮膚上顯示的名稱
        private string m_sTitle = null;
        // 大圖右方的詳細說明文字
        private string m_sInfo = null;
        // 是否為預設的皮膚
        private bool m_bIsDefault = false;
        // 外框UV貼圖名稱
        private string m_sIconTextureName = null;
        // 外框貼圖對應的圖片名稱
        private string m_sIconSpriteName = null;
        // 大圖右下角的貼圖名稱
        private string m_sInfoTextureName = null;
        // 大圖右方對應的圖片名稱
        private string m_sInfoSpriteName = null;
        private SkinEffect m_EffectType = SkinEffect.NON;
        #endregion

        public SkinItemInfoStatic() { }
        /// <summary>
        /// A null row leaves every field at its default.
        /// </summary>
        public SkinItemInfoStatic(JSON JsData)
        {
            SetData(JsData);
        }

        #region Getter & Setter
        public string Name
        {
            get { return this.m_sName; }
        }
        public string Title
        {
            get { return this.m_sTitle; }
        }
        public string Info
        {
            get { return this.m_sInfo; }
        }
        public SkinEffect EffectType
        {
            get { return this.m_EffectType; }
        }
        public bool Default
        {
            get { return this.m_bIsDefault; }
        }
        public string IconTextureName
        {
            get { return this.m_sIconTextureName; }
        }
        public string IconSpriteName
        {
            get { return this.m_sIconSpriteName; }
        }
        public string InfoTextureName
        {
            get { return this.m_sInfoTextureName; }
        }
        public string InfoSpriteName
        {
            get { return this.m_sInfoSpriteName; }
        }
        #endregion

        public void SetData(JSON JsData)
        {
            if (JsData == null)
                return;

            this.m_sName = JsData.ToString("item_name");
            this.m_sTitle = JsData.ToString("item_title");
            this.m_sInfo = JsData.ToString("item_info");

            // Only the row named "default_fish_weapon" is marked default, and BagSkinItemInfo
            // shows such a skin without a countdown.
            if (this.m_sName == "default_fish_weapon")
            {
                this.m_bIsDefault = true;
            }
            else
            {
                this.m_bIsDefault = false;
            }

            SetEffectTypeByString(JsData.ToString("effect"));
            this.m_sIconTextureName = JsData.ToString("texture_name");
            this.m_sIconSpriteName = JsData.ToString("sprite_name");
            this.m_sInfoTextureName = JsData.ToString("info_texture_name");
            this.m_sInfoSpriteName = JsData.ToString("info_sprite_name");
        }

        /// <summary>
        /// The text is upper-cased and compared with the enum names, so "speed_up" and "SPEED_UP"
        /// both give SPEED_UP; anything else gives NON.
        /// </summary>
        private void SetEffectTypeByString(string sEffectType)
        {
            sEffectType = sEffectType.ToUpper();

            if (sEffectType == SkinEffect.SPEED_UP.ToString())
            {
                this.m_EffectType = SkinEffect.SPEED_UP;
            }
            else if (sEffectType == SkinEffect.LOCK_UP.ToString())
            {
                this.m_EffectType = SkinEffect.LOCK_UP;
            }
            else if (sEffectType == SkinEffect.VIOLENT_UP.ToString())
            {
                this.m_EffectType = SkinEffect.VIOLENT_UP;
            }
            else if (sEffectType == SkinEffect.FREEZE_UP.ToString())
            {
                this.m_EffectType = SkinEffect.FREEZE_UP;
            }
            else if (sEffectType == SkinEffect.SUMMON_UP.ToString())
            {
                this.m_EffectType = SkinEffect.SUMMON_UP;
            }
            else
            {
                this.m_EffectType = SkinEffect.NON;
            }
        }
    }

    /// <summary>
    /// One owned skin; m_bIsDataReady becomes true once either SetData overload has run.
    /// </summary>
    public class SkinItemInfoDynamic
    {
        #region private parameter
        // 石頭怪物、公主、王女等英文ID名稱
        private string m_IDName = null;
        // 稀有度
        private SkinFrameType m_FrameType = SkinFrameType.BRONZE;
        // 種類
        private SkinCatagory m_Category = SkinCatagory.NON;
        // 是否有佩帶
        private bool m_bIsEquip = false;
        // 特殊參數列（可無）
        private string[] m_ParamAry = null;
        // 到期時間
        private double m_dEffectivePeriod = 0;
        #endregion

        #region public parameter
        /// <summary>
        /// Set by both SetData overloads and never cleared in this class.
        /// </summary>
        public bool m_bIsDataReady = false;
        #endregion

        public SkinItemInfoDynamic() { }
        public SkinItemInfoDynamic(JSON JsData)
        {
            SetData(JsData);
        }
        /// <summary>
        /// Builds the object from values already read out of a reply, as SkinItemGrid does; sParams
        /// becomes ParamAry.
        /// </summary>
        public SkinItemInfoDynamic(string sDynamicID, string sLevel, bool bIsEquip, double dEffectivePeriod, string sCategory, params string[] sParams)
        {
            SetData(sDynamicID, sLevel, bIsEquip, dEffectivePeriod, sCategory, sParams);
        }

        #region Getter & Setter
        public string IDName
        {
            get { return this.m_IDName; }
        }

        /// <summary>
        /// Raw value of "expired_timestamp", which BagSkinItemInfo treats as seconds since the Unix
        /// epoch.
        /// </summary>
        public double EffectivePeriod
        {
            get { return this.m_dEffectivePeriod; }
        }

        /// <summary>
        /// The only settable property, so the equip state can change after parsing.
        /// </summary>
        public bool Equip
        {
            get { return this.m_bIsEquip; }
            set { this.m_bIsEquip = value; }
        }

        public SkinFrameType FrameType
        {
            get { return this.m_FrameType; }
        }

        public SkinCatagory Category
        {
            get { return this.m_Category; }
        }

        public string[] ParamAry
        {
            get { return this.m_ParamAry; }
        }
        #endregion



        /// <summary>
        /// Reads the same keys SkinItemGrid reads one by one: name, equiped, level, category, param
        /// and expired_timestamp; a null JSON leaves the object unchanged and not ready.
        /// </summary>
        public void SetData(JSON JsData)
        {
            if (JsData == null)
                return;

            this.m_IDName = JsData.ToString("name");
            this.m_bIsEquip = JsData.ToBoolean("equiped");
            SetFrameByString(JsData.ToString("level"));
            SetCategoryByString(JsData.ToString("category"));
            this.m_ParamAry = JsData.ToArray<string>("param");
            this.m_dEffectivePeriod = JsData.ToDouble("expired_timestamp");

            m_bIsDataReady = true;
        }

        public void SetData(string sDynamicIDName, string sLevel, bool bIsEquip, double dEffectivePeriod, string sCategory, params string[] sParams)
        {
            this.m_IDName = sDynamicIDName;
            this.m_bIsEquip = bIsEquip;
            SetFrameByString(sLevel);
            this.m_dEffectivePeriod = dEffectivePeriod;
            SetCategoryByString(sCategory);
            // The array is kept by reference; an empty one makes BagSkinItemInfo show the info
            // text unformatted.
            this.m_ParamAry = sParams;

            m_bIsDataReady = true;
        }

        /// <summary>
        /// Maps rank letters case-insensitively: "ss" or "SS" gives CYAN, "S" VIOLET, "A" GOLDEN,
        /// "B" SILVER and "C" BRONZE; any other text also gives BRONZE.
        /// </summary>
        private void SetFrameByString(string sFrameType)
        {
            sFrameType = sFrameType.ToUpper();

            if (sFrameType == "SS")
            {
                this.m_FrameType = SkinFrameType.CYAN;
            }
            else if (sFrameType == "S")
            {
                this.m_FrameType = SkinFrameType.VIOLET;
            }
            else if (sFrameType == "A")
            {
                this.m_FrameType = SkinFrameType.GOLDEN;
            }
            else if (sFrameType == "B")
            {
                this.m_FrameType = SkinFrameType.SILVER;
            }
            else if (sFrameType == "C")
            {
                this.m_FrameType = SkinFrameType.BRONZE;
            }
            else
            {
                this.m_FrameType = SkinFrameType.BRONZE;
            }
        }

        /// <summary>
        /// Uses the same upper-case match against enum names as the effect parsing; unmatched text
        /// gives NON, the category whose skins BagSkinItemInfo removes on expiry.
        /// </summary>
        private void SetCategoryByString(string sCategory)
        {
            sCategory = sCategory.ToUpper();

            if (sCategory == SkinCatagory.OCEANKINGWEAPONSKIN.ToString())
            {
                this.m_Category = SkinCatagory.OCEANKINGWEAPONSKIN;
            }
            else if (sCategory == SkinCatagory.IMAGE.ToString())
            {
                this.m_Category = SkinCatagory.IMAGE;
            }
            else if (sCategory == SkinCatagory.FRAME.ToString())
            {
                this.m_Category = SkinCatagory.FRAME;
            }
            else
            {
                this.m_Category = SkinCatagory.NON;
            }
        }
    }
}
