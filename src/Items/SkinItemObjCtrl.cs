//----------------------------------------------------
// Description: 背包Item用 
//----------------------------------------------------
using UnityEngine;

namespace Items
{
    public class SkinItemObjCtrl : MonoBehaviour
    {
        #region Private Variable

        /// <summary>
        /// Root object of the visible item. ResetItem deactivates it and SetItemDetail activates
        /// it, and SwitchEquipment ignores calls while it is inactive in the hierarchy.
        /// </summary>
        [Header("Reference")][SerializeField] GameObject      m_ItemRoot           = null;  // item root
        [SerializeField] UISprite                             m_IconSprite         = null;  // Icon sprite
        [SerializeField] GameObject                           m_UsingIcon          = null;  // 使用中的icon;
        [SerializeField] NGUISpriteChange                     m_FrameSpriteChange  = null;  // 框
        [SerializeField] NGUISpriteChange                     m_EffectSpriteChange = null;  // 特效sprite
        [SerializeField] GameObject                           m_SelectedEffect     = null;  // 選中效果;
        /// <summary>
        /// Static data chosen in SetItemDetail, either the looked-up entry or the unknown
        /// placeholder. GetAtlasPath reads it for the texture name.
        /// </summary>
        public SkinItemInfoStatic                             m_SkinItemInfoStatic;         // 資料檔
        public SkinItemInfoDynamic                            m_SkinItemInfoDynamic;        // 物品資料
        /// <summary>
        /// Set true only at the end of a successful SetItemDetail and cleared by ResetItem. OnClick
        /// and SwitchEquipment do nothing while it is false.
        /// </summary>
        bool                                                  m_bIsReady           = false; // 是否已setItem
        /// <summary>
        /// Set by the first SetUnknown call and cleared only by ResetItem. A second SetUnknown
        /// before a reset logs an error and returns, which stops the SetUnknown and SetItemDetail
        /// loop when the unknown placeholder's atlas is also missing. While set, the effect sprite
        /// stays hidden.
        /// </summary>
        bool                                                  m_bIsSetUnknown      = false; // 是否設定為unknown
        UIAtlas                                               m_UIAtlas            = null;  // UIAtlas;
        /// <summary>
        /// Callback given to SetItem. OnClick invokes it with this item.
        /// </summary>
        BagSkinItemsManager.SelectedItemFunc             m_SelectedFunc       = null;
        [HideInInspector]public string                        m_ItemName           = string.Empty;
        #endregion

        #region unity function

        /// <summary>
        /// Every instance starts hidden and not ready, so the serialized references must already be
        /// assigned in the prefab when Awake runs.
        /// </summary>
        void Awake() 
        {
            ResetItem();
        }
        void OnDestroy()
        {
            m_UIAtlas = null;
        }
        #endregion

        #region Public Function
        /// <summary>
        /// Builds the item from one JSON object. device_lang reloads the manager's item data first,
        /// so the name lookup in SetItem sees that language. The same JSON feeds the dynamic info.
        /// No selection callback is passed, so OnClick has no effect on an item set this way.
        /// </summary>
        public void UnitTestingSetItem(JSON _data)
        {
            string sDeviceLanguage = _data.ToString("device_lang");

            BagSkinItemsManager.Instance.FakeSetDeviceLanguageAndReloadItemData(sDeviceLanguage);

            SkinItemInfoDynamic sDyData = new SkinItemInfoDynamic(_data);
            string sItemName            = _data.ToString("name");
            bool bIsSelected            = _data.ToBoolean("is_selected");

            SetItem(sItemName, sDyData, bIsSelected , null);
        }

        /// <summary>
        /// reset this item;
        /// </summary>
        public void ResetItem()
        {
            m_IconSprite.atlas = null;
            m_IconSprite.spriteName = string.Empty;
            // Frame index 0 is the reset state. SetItemDetail later picks the frame from the
            // dynamic data's FrameType.
            m_FrameSpriteChange.ChangeSprite(0);
            SetEnable(false);
            SetEquip(false);
          m_bIsSetUnknown = false;
            m_bIsReady = false;
        }
        /// <summary>
        /// Switch the equipment;
        /// </summary>
        public void SwitchEquipment(string sEquipedIDName)
        {
            // Items that were reset, or whose root is hidden, keep their equipped icon unchanged.
            if (!m_bIsReady   || 
                !m_ItemRoot.activeInHierarchy)
                return;

            // The item counts as equipped when its dynamic IDName equals the given name. Any other
            // value clears the icon.
            if (m_SkinItemInfoDynamic.IDName == sEquipedIDName)
            {
                SetEquip(true);
            }
            else
            {
                SetEquip(false);
            }
        }
        public void SetSelect(bool bIsSelected)
        {
            m_SelectedEffect.SetActive(bIsSelected);
        }
        public void SetEquip(bool bIsUsing)
        {
            m_UsingIcon.SetActive(bIsUsing);
        }
        public void OnClick()
        {
            if (!m_bIsReady)
                return;
    
                if (m_SelectedFunc != null)
                {
                    m_SelectedFunc(this);
                }
        }
        /// <summary>
        /// set sData
        /// </summary>
        public void SetItem(string             sItemName          ,
                            SkinItemInfoDynamic skItemInfoDynamic,
                            bool                bIsSelected        = false, 
                            BagSkinItemsManager.SelectedItemFunc   SelectedFunc = null)
        {
            m_SelectedFunc = SelectedFunc;
            bool bIsNotFindItem = false;

            m_ItemName = sItemName;
            SkinItemInfoStatic skItemInfoStatic = BagSkinItemsManager.Instance.GetItemInfo(sItemName);

            // The unknown display is used both when the name is the placeholder's own name and
            // when the manager has no static entry for it. The callback was already stored above,
            // so it is replaced even when the item ends up unknown.
            if (sItemName == BagSkinItemsManager.Instance.UnknownStaticData.Name)
            {
                bIsNotFindItem = true;
            }
            else if (skItemInfoStatic == null)        //---- if skItemInfoStatic is null ,is mean not found item;
            {
                bIsNotFindItem = true;
            }
            if (bIsNotFindItem == false)
            {
                SetItemDetail(skItemInfoStatic, skItemInfoDynamic, bIsSelected);
            }
            else
            {
                SetUnknown(skItemInfoDynamic, bIsSelected ); 
          
            }
        }
        #endregion

        #region Private Function
        void SetUnknown(SkinItemInfoDynamic skItemInfoDynamic, bool bIsSelected)
        {
            if( m_bIsSetUnknown)
            {
                Debug.LogError("SetUnknown Recursive Error");
                return;
            }
            m_bIsSetUnknown = true;
            // Prefers the manager's entry under the unknown name, and uses UnknownStaticData
            // itself only when that lookup returns null.
            SkinItemInfoStatic skItemInfoStatic = BagSkinItemsManager.Instance.GetItemInfo(BagSkinItemsManager.Instance.UnknownStaticData.Name);
            if (skItemInfoStatic == null)
            {
                skItemInfoStatic = BagSkinItemsManager.Instance.UnknownStaticData;
            }

            SetItemDetail(skItemInfoStatic, skItemInfoDynamic, bIsSelected);
        }

        void SetItemDetail(SkinItemInfoStatic skItemInfoStatic,
                           SkinItemInfoDynamic skItemInfoDynamic,
                           bool bIsSelected)
        {
            // Both are stored before the atlas lookup because GetAtlasPath reads
            // m_SkinItemInfoStatic.
            m_SkinItemInfoStatic  = skItemInfoStatic ;
            m_SkinItemInfoDynamic = skItemInfoDynamic;

            // get atlas path ;
            string sAtlasPath = GetAtlasPath();

            // get atlas;
            m_UIAtlas = BundleCtrl.Instance.GetUIAtlas(sAtlasPath);

            // Without an atlas the item is redrawn as unknown, and this call returns before frame,
            // effect, selection, equip and ready are set. If the unknown data's atlas is missing
            // too, the recursion guard stops it and the item stays not ready.
            if (m_UIAtlas != null)
            {
                m_IconSprite.atlas = m_UIAtlas;
                m_IconSprite.spriteName = skItemInfoStatic.IconSpriteName;
            }
            else
            {
                Debug.LogError("[SkinItemObjCtrl] Item : " + "\"" + skItemInfoStatic.Name + "\"" + " can not find texture : " + skItemInfoStatic.IconTextureName + ". Please check the config data.");
                SetUnknown(skItemInfoDynamic, bIsSelected);
                return;
            }
            

            m_FrameSpriteChange.ChangeSprite((int)skItemInfoDynamic.FrameType);   //--change frame;

            if (m_bIsSetUnknown) // unkown 不顯示特效;
            {
                m_EffectSpriteChange.gameObject.SetActive(false);
            }
            else if ((int)skItemInfoStatic.EffectType < m_EffectSpriteChange.SpriteTotalNum)
            {
                m_EffectSpriteChange.ChangeSprite((int)skItemInfoStatic.EffectType);
                m_EffectSpriteChange.gameObject.SetActive(true);
            }
            else
            {
                m_EffectSpriteChange.gameObject.SetActive(false);
            }
            SetSelect(bIsSelected);
            SetEquip(skItemInfoDynamic.Equip);
            // set ready ;
            m_bIsReady = true;
            SetEnable(true);
        }
        /// <summary>
        /// Get altas path;
        /// </summary>
        string GetAtlasPath()
        {
            // Returns the static data's IconTextureName, which BundleCtrl uses as the atlas name.
            string sAtlasPath = string.Empty;

            sAtlasPath = m_SkinItemInfoStatic.IconTextureName;
            return sAtlasPath;
        }
        /// <summary>
        /// Set obj enable
        /// </summary>
        /// <param name="enable"></param>
        void SetEnable(bool enable)
        {
            m_ItemRoot.SetActive(enable);
        }
        #endregion
    }
}
