/*
 * Draws one item tile. SetItem by name looks the name up in BagItemsManager and sends the unknown
 * name, or a name that is not found, to SetUnknown; otherwise SetItemDetail fills in the icon,
 * level, frame, amount, lock, bet text, new tag, click handling and bet-up mark. SetUnknown calls
 * the SetItem overload that takes static data, which leads back to SetItemDetail; m_bIsSetUnknown
 * keeps that loop to one pass. ResetItem blanks the tile and clears both flags, and SetItemDetail
 * sets m_bIsReady last. Presses play the hint tweens, and SetPopUpInfoHint fills and sizes the
 * hint half a second after the tile is set.
 */
using System;
using System.Collections;
using UnityEngine;

using Items;

namespace Items
{
    /// <summary>
    /// One item tile; the box collider is what NGUI routes OnClick and OnPress through, so it is
    /// toggled to turn clicks on or off.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class ItemObjCtrl : MonoBehaviour
    {
        /// <summary>
        /// DoNothing makes SetItemDetail disable the collider. ShowPopUpHint makes presses play the
        /// hint tweens and starts the hint text setup. Any value other than DoNothing enables the
        /// collider.
        /// </summary>
        public enum ClickEvent
        {
            DoNothing = 0,
            ShowSideInfo,
            ShowPopUpHint
        }


        /// <summary>
        /// A font size and horizontal spacing pair that SetLabelType applies to m_BetLabel.
        /// </summary>
        public struct LabelType
        {
            public int m_iFontSize;
            public int m_iSpacingX;

            public LabelType(int _iFontSize, int _iSpacingX)
            {
                this.m_iFontSize = _iFontSize;
                this.m_iSpacingX = _iSpacingX;
            }
        }


        /// <summary>
        /// Currency kinds that SetSpecialItem maps to a fixed item name and icon sprite.
        /// </summary>
        public enum SpecialItemType
        {
            Coin,
            Gem,
            Ticket
        }


        /// <summary>
        /// Root of the tile's visuals; SetEnable shows or hides it as a whole.
        /// </summary>
        [Header("【Object References】")]
        [SerializeField]
        public GameObject m_AllObject;
        [SerializeField]
        public UISprite m_IconSprite;
        [SerializeField]
        public NGUISpriteChange m_FrameSpriteChange;
        [SerializeField]
        public NGUISpriteChange m_LevelIconSpriteChange;
        [SerializeField]
        public GameObject m_LockGO;
        /// <summary>
        /// Shows the bet percentage or the first parameter text, in the style SetBet picks.
        /// </summary>
        [SerializeField]
        public UILabel m_BetLabel;
        [SerializeField]
        public UILabel m_AmountLabel;
        [SerializeField]
        public UISprite m_AmountBG;
        /// <summary>
        /// Optional; SetItemDetail checks it for null and uses it only for Coin, Gem and Ticket
        /// tiles.
        /// </summary>
        [SerializeField]
        public UILabel m_SpAmountLabel;
        [SerializeField]
        public GameObject m_NewTag;
        [SerializeField]
        public GameObject m_InfoHint;
        [SerializeField]
        public GameObject m_SSCardEffect;
        [SerializeField]
        public GameObject m_SelectedEffect;
        /// <summary>
        /// Optional bet-up mark, checked for null before the name test in SetItemDetail.
        /// </summary>
        [SerializeField]
        public GameObject m_BetUpGO;

        /// <summary>
        /// Data of the item last drawn, assigned in SetItemDetail; ResetItem does not clear it, so
        /// it can outlive the blanked tile.
        /// </summary>
        [HideInInspector]
        public ItemInfoStatic m_ItemInfoStatic;
        public ItemInfoDynamic m_ItemInfoDynamic;

        /// <summary>
        /// Gates OnClick: true only after a completed SetItemDetail, and false again after
        /// ResetItem.
        /// </summary>
        private bool m_bIsReady = false;
        /// <summary>
        /// True once the tile has fallen back to the unknown item; IsUnknowItem reports it.
        /// </summary>
        private bool m_bIsSetUnknown = false;
        private UIAtlas m_UIAtlas;
        private BoxCollider m_BoxCollider;
        /// <summary>
        /// Stored only for non-simple tiles; OnPress and the hint setup read it.
        /// </summary>
        private ClickEvent m_ClickEvent;

        /// <summary>
        /// The hint tweens, label and background are taken from m_InfoHint once in Awake and reused
        /// by the press and layout code.
        /// </summary>
        private TweenPosition m_tpInfo;
        private TweenScale m_tsInfo;
        private MultLangBehaviour m_InfoMultLang;
        private UISprite m_BackgroundSprite;

        /// <summary>
        /// Called with this tile from OnClick; each SetItem call replaces it.
        /// </summary>
        private BagItemsManager.SelectedItemFunc m_SelectedFunc = null;

        /// <summary>
        /// Bet label sizes: normal percentage text, and the smaller size used for the "-DAY" text
        /// of weapon skins.
        /// </summary>
        private LabelType m_BetLabelType = new LabelType(32, -18);
        private LabelType m_DataLabelType = new LabelType(28, -15);


        /// <summary>
        /// The first UISprite found under m_InfoHint is used as the hint background, so the hint
        /// hierarchy must put it first.
        /// </summary>
        private void Awake()
        {
            m_tpInfo = m_InfoHint.GetComponent<TweenPosition>();
            m_tsInfo = m_InfoHint.GetComponent<TweenScale>();
            m_InfoMultLang = m_InfoHint.GetComponentInChildren<MultLangBehaviour>();
            m_BackgroundSprite = m_InfoHint.GetComponentInChildren<UISprite>();
            
            // Tweens start at their beginning so the hint pop-up is hidden until a press plays it
            // forward.
            m_tpInfo.ResetToBeginning(false);
            m_tsInfo.ResetToBeginning(false);

            m_BoxCollider = GetComponent<BoxCollider>();

            // Starts the tile blank, hidden and not ready until SetItem fills it.
            ResetItem();

            // During the tutorial, dragging the tile must not scroll the list away from the
            // tutorial target.
            if(NewTutorialMono.MonoRef != null && NewTutorialMono.MonoRef.IsTutorialProcess 
                && GetComponent<UIDragScrollView>() != null) {
                GetComponent<UIDragScrollView>().enabled = false;
            }
        }


        /// <summary>
        /// Drops the data and atlas references held by this tile.
        /// </summary>
        private void OnDestroy()
        {
            m_ItemInfoStatic = null;
            m_ItemInfoDynamic = null;
            m_UIAtlas = null;
        }


        /// <summary>
        /// Reloads item data for the given language, then builds the dynamic data and the item name
        /// from the same JSON. Only the exact texts "ShowPopUpHint" and "ShowSideInfo" select those
        /// events; any other text gives DoNothing.
        /// </summary>
        public void UnitTestingSetItem(JSON _data)
        {
            string _sDeviceLang = _data.ToString("device_lang");
            BagItemsManager.Instance.FakeSetDeviceLanguageAndReloadItemData(_sDeviceLang);

            ItemInfoDynamic _itemInfoDynamic = new ItemInfoDynamic(_data);
            string _sItemName = _data.ToString("name");
            
            string _sClickEvent = _data.ToString("click_event");
            ClickEvent _clickEvent = ClickEvent.DoNothing;

            if(_sClickEvent == "ShowPopUpHint") {
                _clickEvent = ClickEvent.ShowPopUpHint;
            }
            else if(_sClickEvent == "ShowSideInfo") {
                _clickEvent = ClickEvent.ShowSideInfo;
            }

            bool _bIsSelected = _data.ToBoolean("is_selected");
            SetItem(_sItemName, _itemInfoDynamic, _clickEvent, _bIsSelected);
        }


        /// <summary>
        /// The JSON argument is ignored; this only blanks the tile.
        /// </summary>
        public void UnitTestingResetItem(JSON _data)
        {
            ResetItem();
        }


        /// <summary>
        /// Always draws a Ticket with amount 80, whatever the JSON holds.
        /// </summary>
        public void UnitTestSetSPItem(JSON _data)
        {
            SetSpecialItem(SpecialItemType.Ticket, 80);
        }


        /// <summary>
        /// The icon is cleared, the frame goes to sprite index 0 and the amount shows "-".
        /// SetEnable(false) hides the tile, and clearing m_bIsReady makes OnClick ignore clicks.
        /// </summary>
        public void ResetItem()
        {
            m_IconSprite.atlas = null;
            m_IconSprite.spriteName = string.Empty;
            m_LevelIconSpriteChange.gameObject.SetActive(false);
            m_FrameSpriteChange.ChangeSprite(0);

            m_AmountLabel.text = "-";

            SetLock(false);
            SetEnable(false);
            SetBet(false, string.Empty);

            m_bIsSetUnknown = false;
            m_bIsReady = false;
        }


        /// <summary>
        /// _isSimple hides the amount and new tag and disables clicks; Coin, Gem and Ticket names
        /// force it on inside SetItemDetail.
        /// </summary>
        public void SetItem(string _itemName, ItemInfoDynamic _itemInfoDynamic, 
            ClickEvent _clickEvent = ClickEvent.DoNothing, 
            bool _isSelected = false, BagItemsManager.SelectedItemFunc _selectedFunc = null, 
            bool _isSimple = false)
        {   
            // Both overloads replace the select callback, so a null argument clears any earlier
            // one.
            m_SelectedFunc = _selectedFunc;
            bool _bIsUnknown = false;

            // The lookup runs first, so a name that is not found gives null and takes the unknown
            // path below.
            ItemInfoStatic _itemInfoStatic = BagItemsManager.Instance.GetItemInfo(_itemName);
            
            //  Unknown
            if(_itemName == BagItemsManager.Instance.UnknownStaticData.Name) {
                _bIsUnknown = true;
            }
            else if(_itemInfoStatic == null) {
                _bIsUnknown = true;
            }

            //  Unknown
            if(!_bIsUnknown) {
                SetItemDetail(_itemInfoStatic, _itemInfoDynamic, _clickEvent, _isSelected, _isSimple);
            }
            else {
                SetUnknown(_itemInfoDynamic, _clickEvent);
            }
        }


        /// <summary>
        /// Skips the name lookup; SetUnknown uses this overload, and a null static record falls
        /// back to the unknown item.
        /// </summary>
        public void SetItem(ItemInfoStatic _itemInfoStatic, ItemInfoDynamic _itemInfoDynamic, 
            ClickEvent _clickEvent = ClickEvent.DoNothing, 
            bool _isSelected = false, BagItemsManager.SelectedItemFunc _selectedFunc = null, 
            bool _isSimple = false)
        {   
            m_SelectedFunc = _selectedFunc;

            //  Unknown
            if(_itemInfoStatic != null) {
                SetItemDetail(_itemInfoStatic, _itemInfoDynamic, _clickEvent, _isSelected, _isSimple);
            }
            else {
                SetUnknown(_itemInfoDynamic, _clickEvent);
            }
        }


        /// <summary>
        /// Hides the overlays but keeps the icon, m_AllObject, the collider and m_bIsReady as they
        /// are.
        /// </summary>
        public void CloseAllDetailUI()
        {
            m_FrameSpriteChange.gameObject.SetActive(false);
            m_LevelIconSpriteChange.gameObject.SetActive(false);
            m_LockGO.SetActive(false);
            m_BetLabel.enabled = false;
            m_AmountLabel.enabled = false;
            m_AmountBG.enabled = false;
            m_SpAmountLabel.enabled = false;
            m_NewTag.SetActive(false);
            m_SSCardEffect.SetActive(false);
            m_SelectedEffect.SetActive(false);
            m_BetUpGO.SetActive(false);
        }


        /// <summary>
        /// Bypasses SetItem, so m_SelectedFunc keeps whatever an earlier SetItem call left there.
        /// </summary>
        public void SetSpecialItem(SpecialItemType _spType, int _amount)
        {
            JSON _itemInfoJson = new JSON();
            _itemInfoJson["item_title"] = "---";
            _itemInfoJson["item_info"] = "---";
            // Special items are built from a local JSON using a fixed atlas, then drawn through
            // the normal detail path.
            _itemInfoJson["texture_name"] = "Atlas_Items_System_01";

            switch(_spType)
            {
                case SpecialItemType.Coin:
                _itemInfoJson["item_name"] = "Coin";
                _itemInfoJson["sprite_name"] = "BAG_ICON_UI_COINS";
                break;

                case SpecialItemType.Gem:
                _itemInfoJson["item_name"] = "Gem";
                _itemInfoJson["sprite_name"] = "BAG_ICON_UI_GEM";
                break;

                case SpecialItemType.Ticket:
                _itemInfoJson["item_name"] = "Ticket";
                _itemInfoJson["sprite_name"] = "BAG_ICON_UI_TICKET";
                break;
            }
            
            // The keys item_title, item_info, texture_name, item_name and sprite_name filled above
            // make up the static record.
            ItemInfoStatic _itemInfoStatic = new ItemInfoStatic(_itemInfoJson);

            // Level "A" and category "Common" are fixed here; the Coin, Gem and Ticket names later
            // switch the tile to simple display.
            ItemInfoDynamic _itemInfoDynamic = new ItemInfoDynamic(_itemInfoJson.ToString("item_name"), _amount, "A", "Common", false, false, new string[0]);

            // The Coin, Gem and Ticket names make SetItemDetail treat the tile as simple, so it
            // shows a grouped amount and takes no clicks.
            SetItemDetail(_itemInfoStatic, _itemInfoDynamic, ClickEvent.DoNothing, false, false);
        }


        /// <summary>
        /// Called through NGUI on the tile's collider, so it only fires while SetItemDetail has
        /// left the collider enabled.
        /// </summary>
        public void OnClick()
        {
            // Clicks are ignored until SetItemDetail has finished, and again after ResetItem.
            if(!m_bIsReady) {
                return;
            }

            if(m_SelectedFunc != null) {
                m_SelectedFunc.Invoke(this);
            }
        }


        /// <summary>
        /// A press plays both hint tweens forward and a release plays them back; other click events
        /// do nothing here.
        /// </summary>
        public void OnPress(bool _isPress)
        {
            // Hint tweens only play while the event flag is set.
            if(!ArgsCtrl.Instance.m_isEventStart) {
                return;
            }

            if(m_ClickEvent == ClickEvent.ShowPopUpHint)
            {
                if(_isPress) {
                    m_tpInfo.PlayForward();
                    m_tsInfo.PlayForward();
                }
                else {
                    m_tpInfo.PlayReverse();
                    m_tsInfo.PlayReverse();
                }
            }
        }


        public void SetSelectedEffect(bool _isSelected)
        {
            m_SelectedEffect.SetActive(_isSelected);
        }


        public bool IsUnknowItem()
        {
            return m_bIsSetUnknown;
        }


        /// <summary>
        /// Changes the amount text size and refits its background.
        /// </summary>
        public void SetSpecialFontSize(int iFontSize)
        {
            m_AmountLabel.fontSize = iFontSize;
            // The background is kept 12 units wider than the amount text, matching SetAmount.
            m_AmountBG.width = m_AmountLabel.width + 12;
        }


        /// <summary>
        /// The static record's icon texture name is the key for the atlas lookup in BundleCtrl.
        /// </summary>
        private string GetAtlasPath()
        {
            string _sPath = string.Empty;

            _sPath = m_ItemInfoStatic.IconTextureName;

            return _sPath;
        }


        /// <summary>
        /// The item data is stored first because the atlas lookup and most of the later steps read
        /// the fields, not the parameters.
        /// </summary>
        private void SetItemDetail(ItemInfoStatic _itemInfoStatic, ItemInfoDynamic _itemInfoDynamic, ClickEvent _clickEvent, bool _isSelected, bool _isSimple)
        {
            m_ItemInfoStatic = _itemInfoStatic;
            m_ItemInfoDynamic = _itemInfoDynamic;

            // The atlas name comes from the static data, so m_ItemInfoStatic must be assigned
            // before this.
            string _sAtlasPath = GetAtlasPath();
            m_UIAtlas = (BundleCtrl.Instance.GetUIAtlas(_sAtlasPath));
            
            if(m_UIAtlas != null) {
                m_IconSprite.atlas = m_UIAtlas;
                m_IconSprite.spriteName = m_ItemInfoStatic.IconSpriteName;
            }
            else {  //  資料不相符或有缺失，一律改成未知道具
                // The nested SetItem call redraws the tile as unknown, so this call stops here. If
                // the unknown item also has no atlas, SetUnknown only logs and the tile stays not
                // ready.
                SetUnknown(_itemInfoDynamic, _clickEvent);
                return;
            }

            //  貨幣型道具是無等級，所以無需顯示
            if(_itemInfoDynamic.Level == Level.None
                || _itemInfoDynamic.Category == Category.SpecialCoin
                || _itemInfoDynamic.Category == Category.ActivityCoin
                || _itemInfoDynamic.Category == Category.Monopoly)
            {
                // Level None and the currency and Monopoly categories draw no level icon.
                m_LevelIconSpriteChange.gameObject.SetActive(false);
            }
            else
            {
                m_LevelIconSpriteChange.gameObject.SetActive(true);
                // The level enum value is the sprite index, so the level icon sprites must follow
                // the enum order.
                m_LevelIconSpriteChange.ChangeSprite((int)m_ItemInfoDynamic.Level);
            }

            // The frame sprite is picked by the FrameType enum value in the same way.
            m_FrameSpriteChange.ChangeSprite((int)m_ItemInfoDynamic.FrameType);

            if(m_SpAmountLabel != null)
            {
                // Currency tiles show only a plain grouped number, e.g. 12345 as "12,345", and
                // hide the level icon set above.
                if(_itemInfoStatic.Name == "Coin"|| _itemInfoStatic.Name == "Gem"
                || _itemInfoStatic.Name == "Ticket")
                {
                    // Forcing simple here also hides the normal amount, the new tag and click
                    // handling below.
                    _isSimple = true;

                    m_SpAmountLabel.gameObject.SetActive(true);
                    m_SpAmountLabel.text = string.Format("{0:N0}",m_ItemInfoDynamic.Amount);

                    m_LevelIconSpriteChange.gameObject.SetActive(false);
                }
                else
                {
                    m_SpAmountLabel.gameObject.SetActive(false);
                }
            }

            // 簡易顯示ui
            if(_isSimple) {
                // Simple tiles hide the count and its background instead of calling SetAmount.
                m_AmountLabel.gameObject.SetActive(false);
                m_AmountBG.gameObject.SetActive(false);
            }
            else {
                SetAmount(m_ItemInfoDynamic.Amount);
            }

            SetLock(m_ItemInfoDynamic.IsLock);

            //  SB
            if(m_ItemInfoStatic.Name == "SB_Double") {
                // The name checks come first, so these two items always show fixed percentages.
                // Fragments never show bet text, and other items show their first parameter when
                // they have one.
                SetBet(true, "200%");
            }
            else if(m_ItemInfoStatic.Name == "SB_SpeedUp") {
                SetBet(true, "50%");
            }
            else if(m_ItemInfoDynamic.Category == Category.Fragment) {   //  魚卡碎片
                SetBet(false, string.Empty);
            }
            else if(m_ItemInfoDynamic.ParamAry.Length > 0) {
                // Any parameters after the first are not shown on the tile.
                SetBet(true, m_ItemInfoDynamic.ParamAry[0]);
            }
            else {
                SetBet(false, string.Empty);
            }

            // 簡易顯示ui
            if(_isSimple) {
                m_NewTag.SetActive(false);
            }
            else {
                // The new tag follows the dynamic IsNew flag only on non-simple tiles.
                m_NewTag.SetActive(m_ItemInfoDynamic.IsNew);
            }

            if(_isSimple) {
                // Simple tiles never take clicks, and m_ClickEvent keeps its previous value in
                // that case.
                m_BoxCollider.enabled = false;
            }
            else {
                m_ClickEvent = _clickEvent;

                // The collider is switched only when it was found in Awake.
                if(m_BoxCollider != null) {
                    if(m_ClickEvent == ClickEvent.DoNothing) {
                        m_BoxCollider.enabled = false;
                    }
                    else {
                        m_BoxCollider.enabled = true;
                    }
                }
            }

            // Tests the stored m_ClickEvent, which for simple tiles can still hold the value of an
            // earlier call.
            if(m_ClickEvent == ClickEvent.ShowPopUpHint) {
                StartCoroutine(SetPopUpInfoHint());
            }


            if(m_BetUpGO != null)
            {
                // The part after the last underscore decides the bet-up mark, e.g. "Cannon_BetUp"
                // gives "BetUp"; the check ignores case.
                string[] _sSplitAry = _itemInfoStatic.Name.Split(new char[] { '_' });
                // Split returns at least one element, so a name without an underscore is compared
                // whole.
                string _sBetUpJudge = _sSplitAry[_sSplitAry.Length - 1];

                if(_sBetUpJudge.ToLower() == "betup") {
                    m_BetUpGO.SetActive(true);
                }
                else {
                    m_BetUpGO.SetActive(false);
                }
            }


            // The selection highlight only reflects the argument; the earlier state is not kept.
            SetSelectedEffect(_isSelected);

            // Set last so a click cannot act on a half-filled tile.
            m_bIsReady = true;

            // Shows the tile, and any tutorial step on it, once every part is set.
            SetEnable(true);
        }


        private void SetLock(bool _isLock)
        {
            m_LockGO.SetActive(_isLock);
        }


        /// <summary>
        /// A NewTutorialStepBase on the same object is enabled and disabled together with the
        /// visuals.
        /// </summary>
        private void SetEnable(bool _bIsActive)
        {
            m_AllObject.SetActive(_bIsActive);

            NewTutorialStepBase _component = gameObject.GetComponent<NewTutorialStepBase>();
            if(_component != null) {
                _component.enabled = _bIsActive;
            }
        }


        /// <summary>
        /// The amount label and its background are always switched back on here, since simple tiles
        /// may have hidden them.
        /// </summary>
        private void SetAmount(int _iAmount)
        {
            m_AmountLabel.gameObject.SetActive(true);
            m_AmountBG.gameObject.SetActive(true);

            // Counter-like categories cap at 999,999 with grouping, e.g. 1234 as "X1,234"; other
            // items cap at 999, e.g. 1500 as "999+".
            if(m_ItemInfoDynamic.Category == Category.SpecialCoin
                || m_ItemInfoDynamic.Category == Category.ActivityCoin
                || m_ItemInfoDynamic.Category == Category.Fragment
                || m_ItemInfoDynamic.Category == Category.Monopoly
                || m_ItemInfoDynamic.Category == Category.CollectionItem
            ) {
                // Values up to 999,999 get grouping, e.g. 999999 as "X999,999", and larger ones
                // the capped text.
                if(_iAmount > 999999) {
                    m_AmountLabel.text = "999,999+";
                }
                else {
                    m_AmountLabel.text = string.Format("X{0}", _iAmount.ToString("N0"));
                }
            }
            // 一般UI
            else if(_iAmount > 999) {
                // The cap is exclusive: 999 shows "X999" and 1000 shows "999+".
                m_AmountLabel.text = "999+";
            }
            else {
                m_AmountLabel.text = string.Format("X{0}", _iAmount.ToString());
            }

            //字格寬要比文字大 12
            m_AmountBG.width = m_AmountLabel.width + 12;
        }


        /// <summary>
        /// Reads m_ItemInfoDynamic, so the dynamic data must be assigned before this is called with
        /// _isShow true.
        /// </summary>
        private void SetBet(bool _isShow, string _betText = "")
        {
            m_BetLabel.gameObject.SetActive(_isShow);

            if(_isShow)
            {
                // Weapon skins show the parameter as a day count, e.g. "7" becomes "7-DAY", in the
                // smaller label style.
                if(m_ItemInfoDynamic.Category == Category.OceanKingWeaponSkin) {
                    m_BetLabel.text = _betText + "-DAY";
                    SetLabelType(m_DataLabelType);
                }
                else {
                    m_BetLabel.text = _betText;
                    SetLabelType(m_BetLabelType);
                }
            }
            else
            {
                // A hidden label is also emptied, so its old text cannot show when the label is
                // turned on again.
                m_BetLabel.text = string.Empty;
            }
        }


        /// <summary>
        /// Draws the unknown placeholder while keeping the caller's dynamic data and click event.
        /// </summary>
        private void SetUnknown(ItemInfoDynamic _itemInfoDynamic, ClickEvent _clickEvent)
        {
            // The flag stops an endless loop when the unknown item itself fails to load its atlas;
            // it is cleared only by ResetItem.
            if(m_bIsSetUnknown) {
                Debug.LogError("SetUnknown Recursive Error");
                return;
            }

            // Set before the nested SetItem call, so a second fallback during that call stops at
            // the check above.
            m_bIsSetUnknown = true;
            // Prefers the loaded data for the unknown item name, else the built-in unknown data.
            ItemInfoStatic _itemInfoStatic = BagItemsManager.Instance.GetItemInfo(BagItemsManager.Instance.UnknownStaticData.Name);
            if(_itemInfoStatic == null) {
                _itemInfoStatic = BagItemsManager.Instance.UnknownStaticData;
            }

            // Passes m_SelectedFunc back in because this SetItem overload replaces it; the
            // selection highlight is forced off.
            SetItem(_itemInfoStatic, _itemInfoDynamic, _clickEvent, false, m_SelectedFunc, false);
        }


        /// <summary>
        /// Packs the current static and dynamic data into ItemInfo JSON and opens the item info
        /// pop-up with it.
        /// </summary>
        private void CreateInfoWindow()
        {
            ItemInfo _ItemInfo = new ItemInfo(m_ItemInfoStatic, m_ItemInfoDynamic);
            JSON _data = _ItemInfo.GetJsonData();
            GameObject infoWindow = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.ITEM_INFO_MESSAGE, _data, true, true, false);
        }


        /// <summary>
        /// Unknown items show their info text, and all others show the title formatted with the
        /// level letter, e.g. "{0} Card" with SLevel gives "S Card".
        /// </summary>
        private IEnumerator SetPopUpInfoHint()
        {
            string _showText = string.Empty;

            //  服務器傳來的未知道具
            if(m_ItemInfoStatic.Name == BagItemsManager.Instance.UnknownStaticData.Name) {
                _showText = m_ItemInfoStatic.Info;
            }
            else {

                string _sLevelChar = GetLevelCharByLevel(m_ItemInfoDynamic.Level);
                _showText = string.Format(m_ItemInfoStatic.Title, _sLevelChar);
            }

            m_InfoMultLang.SetLabelString("Title", _showText);

            // Waits for the label to lay out its new text before sizing the background from
            // printedSize.
            yield return new WaitForSeconds(0.5f);
            SetUILayout();
        }


        /// <summary>
        /// Matches the copy in the info window: SS, S, A, B or C, and an empty text for None or any
        /// other value.
        /// </summary>
        private string GetLevelCharByLevel(Level _level)
        {
            string _strChar = string.Empty;

            switch(_level)
            {
                case Level.SSLevel :
                _strChar = "SS";
                break;

                case Level.SLevel :
                _strChar = "S";
                break;

                case Level.ALevel :
                _strChar = "A";
                break;

                case Level.BLevel :
                _strChar = "B";
                break;

                case Level.CLevel :
                _strChar = "C";
                break;

                default:    // Level.None
                _strChar = string.Empty;
                break;
            }

            return _strChar;
        }


        /// <summary>
        /// Applies one LabelType to m_BetLabel's font size and spacing.
        /// </summary>
        private void SetLabelType(LabelType _TargetType)
        {
            m_BetLabel.fontSize = _TargetType.m_iFontSize;
            m_BetLabel.spacingX = _TargetType.m_iSpacingX;
        }


        /// <summary>
        /// The label width is fixed first so that printedSize, read next, matches the final
        /// wrapping, and the background and tween target are then sized from it.
        /// </summary>
        private void SetUILayout()
        {
            UILabel _contentLabel = m_InfoMultLang.FindLabel("Title");
            
            SetContentLebelLayout();

            // printedSize is the size the text really takes, not the widget's set size.
            Vector2 _ContentScallV2 = new Vector2(_contentLabel.printedSize.x, _contentLabel.printedSize.y);

            SetBgWidget(_ContentScallV2);

            SetTweenPosition(_ContentScallV2);
        }


        /// <summary>
        /// Labels 450 wide or narrower keep their own settings.
        /// </summary>
        private void SetContentLebelLayout()
        {
            UILabel _contentLabel = m_InfoMultLang.FindLabel("Title");

            // Wide titles get a fixed 480 width and grow in height instead, with no line limit.
            if (_contentLabel.width > 450)
            {
                // Switching to height resizing with no line limit lets long titles wrap onto as
                // many lines as they need.
                _contentLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
                _contentLabel.maxLineCount = 0;

                _contentLabel.width = 480;
            }
        }


        private void SetBgWidget(Vector2 _ContentScallV2)
        {
            // Background pads the text by 40 in width and 10 in height, e.g. a 200 by 30 label
            // gives 240 by 40.
            m_BackgroundSprite.width = (int)_ContentScallV2.x + 40;
            m_BackgroundSprite.height = (int)_ContentScallV2.y + 10;
        }


        private void SetTweenPosition(Vector2 _ContentScallV2)
        {
            // The hint rises 50 units plus the text height, so taller text sits higher.
            m_tpInfo.to = new Vector3(0f, 50f + _ContentScallV2.y, 0f);
        }

        /// <summary>
        /// Resizes the hint text and refits only the background; the tween target set by
        /// SetTweenPosition stays as it was.
        /// </summary>
        public void SetMultiLangFontSize(int size)
        {
            UILabel _contentLabel = m_InfoMultLang.FindLabel("Title");

            m_InfoMultLang.SetLabelSize( size, UILabel.Overflow.ResizeFreely );

            // Read after SetLabelSize so that the background fits the new font size.
            Vector2 _ContentScallV2 = new Vector2(_contentLabel.printedSize.x, _contentLabel.printedSize.y);

            SetBgWidget(_ContentScallV2);
        }
    }
}
