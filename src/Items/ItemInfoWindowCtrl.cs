/*
 * Shows one item's details in a popup. On Awake it builds a single item object from a bundle
 * resource under m_ItemParent and blanks the labels. SetData then parses JSON and starts the
 * SetItem coroutine, which fills in the item, title, info text, level background and buttons. The
 * coroutine waits until the end of the frame before hiding the loading block. The cost button
 * spends the item through GameItemManager, and its callback reloads the bag and closes the popup.
 */
using System.Collections;
using UnityEngine;

using Items;

namespace Items
{
    public class ItemInfoWindowCtrl : PopUpMessageBaseData
    {
        [Header("【Object References】")]
        public NGUISpriteChange[] m_BackgroundSprite;
        public GameObject m_ShinyLightGO;
        public MultLangBehaviour m_Title;
        public MultLangBehaviour m_Info;

        public Transform m_ItemParent;

        public UIButton m_CostButton;
        public UIButton m_GoButton;

        [HideInInspector]
        public ItemObjCtrl m_ItemObj;
        private GameObject m_ItemPrefab;

        [Space(10f)]
        [Header("【Parameters Setting】")]
        public string m_ItemPrefabName = "Item";
        /// <summary>
        /// Local position of the item object under m_ItemParent.
        /// </summary>
        public Vector3 m_ItemObjectPosition = new Vector3(0f, -57f, 0f);


        private void Awake()
        {
            CreateItemObject();
            ResetData();
        }


        private void OnDestroy()
        {
            GameObject.Destroy(m_ItemObj.gameObject);
        }


        public void UnitTestingSetData(JSON _data)
        {
            string _sDeivceLang = _data.ToString("device_lang");
            // Reloads item data for the given device language before SetData, so the static texts
            // come from that language.
            BagItemsManager.Instance.FakeSetDeviceLanguageAndReloadItemData(_sDeivceLang);

            SetData(_data);

            // Cycling enabled makes Unity run each component's OnDisable and OnEnable after the
            // reload.
            m_Title.enabled = false;
            m_Info.enabled = false;
            m_Title.enabled = true;
            m_Info.enabled = true;
        }


        public override void SetData(JSON jsonData)
        {
            string _sId = jsonData.ToString("id");
            string _sName = jsonData.ToString("name");
            int _iAmount = jsonData.ToInt("amount"); 
            string _sLevel = jsonData.ToString("level");
            string _sCategory = jsonData.ToString("category");
            bool _bIsLock = jsonData.ToBoolean("is_lock");
            bool _bIsNew = jsonData.ToBoolean("is_new");
            string[] _params = jsonData.ToArray<string>("param");

            StartCoroutine(SetItem(_sId, _sName, _iAmount, _sLevel, _sCategory, _bIsLock, _bIsNew, _params));
        }


        public void ClickCostBtn()
        {
            // Disabled at once so repeated clicks send no further cost requests while the first is
            // pending.
            m_CostButton.isEnabled = false;

            ItemInfo _ItemInfo = new ItemInfo(m_ItemObj.m_ItemInfoStatic, m_ItemObj.m_ItemInfoDynamic);

            GameItemManager.Instance.CostItem(_ItemInfo, CostItemCallback, 1);
        }


        public void CostItemCallback(JSON jsonData)
        {
            if(BagItemsManager.Instance != null) {
                BagItemsManager.Instance.ReloadBagItem();
            }

            // Closes the popup after the bag reload; the reload is requested only when the
            // BagItemsManager instance exists.
            ClickXButton(null);
        }


        private void CreateItemObject()
        {
            m_ItemPrefab = (BundleCtrl.Instance.GetResObject(m_ItemPrefabName) as GameObject);

            // When the resource is missing it logs and returns, creating no item object.
            if(m_ItemPrefab == null) {
                Debug.LogError("[ItemRow] Can not find resource : " + m_ItemPrefabName);
                return;
            }

            GameObject _obj = GameObject.Instantiate(m_ItemPrefab);
            _obj.transform.parent = m_ItemParent;
            // Setting parent keeps the world transform, so local position and scale are set
            // afterward to place the item inside m_ItemParent.
            _obj.transform.localPosition = m_ItemObjectPosition;
            _obj.transform.localScale = Vector3.one;

            m_ItemObj = _obj.GetComponent<ItemObjCtrl>();
        }


        private void ResetData()
        {
            m_ItemObj.ResetItem();

            m_Title.SetLabelString("Title", "-");
            m_Info.SetLabelString("Info", "-");
        }


        private IEnumerator SetItem(string _sID, string _sName, int _iAmount, string _sLevel, string _sCategory, bool _bIsLock, bool _bIsNew, params string[] _params)
        {
            m_ItemObj.SetItem(_sName, new ItemInfoDynamic(_sID, _iAmount, _sLevel, _sCategory, _bIsLock, _bIsNew, _params), ItemObjCtrl.ClickEvent.DoNothing);

            UILabel _tileLabel = m_Title.FindLabel("Title");
            // The level letter fills the {0} placeholder of the static title. For example, a title
            // "Pearl {0}" at SLevel becomes "Pearl S", and Level.None gives an empty letter.
            string _sLevelChar = GetLevelCharByLevel(m_ItemObj.m_ItemInfoDynamic.Level);
            _tileLabel.text = string.Format(m_ItemObj.m_ItemInfoStatic.Title, _sLevelChar);

            UILabel _infoLabel = m_Info.FindLabel("Info");
            // Only the first parameter is formatted into the info text; with no parameters the
            // static text is shown unformatted.
            if(m_ItemObj.m_ItemInfoDynamic.ParamAry.Length > 0)
            {
                _infoLabel.text = string.Format(m_ItemObj.m_ItemInfoStatic.Info, m_ItemObj.m_ItemInfoDynamic.ParamAry[0]);
            }
            else
            {
                _infoLabel.text = m_ItemObj.m_ItemInfoStatic.Info;
            }

            SetBackgroundAndShiny(m_ItemObj.m_ItemInfoDynamic.Level);

            // OceanKing items show the go button instead of the cost button.
            if(m_ItemObj.m_ItemInfoDynamic.Category == Category.OceanKing) {
                m_GoButton.gameObject.SetActive(true);
                m_CostButton.gameObject.SetActive(false);
            }
            else {
                m_GoButton.gameObject.SetActive(false);
                m_CostButton.gameObject.SetActive(true);

                // is unknown item
                bool isUnknowItem = (m_ItemObj.m_ItemInfoStatic.Name == BagItemsManager.Instance.UnknownStaticData.Name);
                // An item whose static name equals the unknown item's name cannot be spent.
                m_CostButton.isEnabled = !isUnknowItem;
            }

            // Hiding the loading block waits until this frame's rendering ends, after the labels
            // and sprites above have changed.
            yield return new WaitForEndOfFrame();
            ShowLoadingScreenBlock(false);
        }


        private string GetLevelCharByLevel(Level _level)
        {
            string _strChar = string.Empty;

            switch(_level)
            {
                case Level.SSLevel :
                {
                    _strChar = "SS";
                    break;
                }

                case Level.SLevel :
                {
                    _strChar = "S";
                    break;
                }

                case Level.ALevel :
                {
                    _strChar = "A";
                    break;
                }

                case Level.BLevel :
                {
                    _strChar = "B";
                    break;
                }

                case Level.CLevel :
                {
                    _strChar = "C";
                    break;
                }

                default:
                    // Level.None
                {
                    _strChar = string.Empty;
                    break;
                }
            }

            return _strChar;
        }


        private void SetBackgroundAndShiny(Level _itemLevel)
        {
            for(int i = 0; i < m_BackgroundSprite.Length; i++)
            {
                // Each background takes the sprite indexed by the level's integer value.
                m_BackgroundSprite[i].ChangeSprite((int)_itemLevel);
            }

            // The shine shows only at SLevel, not at SSLevel or any other level.
            m_ShinyLightGO.SetActive(_itemLevel == Level.SLevel);
        }
    }
}
