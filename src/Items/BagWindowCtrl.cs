/*
 * Runs a bag window with two top tabs. The item tab asks BagItemsManager for the player's items
 * and splits the reply into general, fragment and slot lists for the left tabs. The skin tab asks
 * BagSkinItemsManager for skins and keeps the weapon skins. SetData registers callbacks on both
 * managers and OnDestroy removes them again. Each reply fills cached arrays. Tab presses then
 * redraw the grids from those arrays, and they only ask the server again when nothing is cached or
 * when the skin resend wait has run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Items
{
    public class BagWindowCtrl : PopUpMessageBaseData
    {
        public enum TagTpye
        {
            ALL = 0,
            SLOTS,
            OCEANKING,
            SKIN,
        }
        public enum ItemTagType
        {
            GENERAL = 0,
            FRAGMENT,
            SLOTS,
        }
        public enum SkinTagType
        {
            WEAPON = 0,
            IMAGE,
        }

        #region SERIALIZE
        [SerializeField]
        private TabButtonManager m_TopTabManager;
        public ItemGrid m_ItemGrid;
        public GameObject m_LoadingObj;
        public MultLangBehaviour m_CountAndLimit;
        public UIScrollView m_ScrollView;
        /// <summary>
        /// Left tab bar on the item side. Its indices follow ItemTagType, and GetBagItemsCallBack
        /// reads its selection to decide which list to show.
        /// </summary>
        public TabButtonManager m_TapBtnMgr;
        public BagItemInfo m_BagItemInfo;
        public QUAVATO.ParticleSystemClipper m_ParticleSystemClipper;
        public GameObject m_EmptyObj;
        #endregion

        #region PRIVATE VAR
        /// <summary>
        /// Holds the raw "items" reply at first, then is replaced by the filtered general list.
        /// Slot and fragment entries are not in it after filtering.
        /// </summary>
        private JSON[] m_ItemsAry;
        private JSON[] m_ItemsSlotsAry;
        private JSON[] m_ItemsOCAry;
        private JSON[] m_ItemsFragmentAry;

        /// <summary>
        /// Server-sent capacity. It is shown as the denominator of the count label and passed to
        /// the item grid.
        /// </summary>
        private int m_iItemUpperLimit = 0;
        /// <summary>
        /// Turns true after the first item reply, so later presses on the item tab redraw from
        /// cache instead of asking the server again.
        /// </summary>
        private bool m_bItemInit = false;
        #endregion
        #region Skin PARA
        [SerializeField]
        private GameObject m_ItemLeftTabGobj;
        [SerializeField]
        private SkinItemGrid m_SkinItemGrid;
        [SerializeField]
        private BagSkinItemInfo m_BagSkinItemInfo;
        [SerializeField]
        private GameObject m_SkinLeftTabGobj;
        /// <summary>
        /// Seconds before another skin request may be sent. Presses inside this window reuse the
        /// cached skin lists.
        /// </summary>
        [SerializeField]
        private float m_fSkinReSendInterval = 10.0f;
        [SerializeField]
        private int m_iSkinItemUpperLimit = 1000;

        /// <summary>
        /// Last chosen left skin tab. Skin replies and weapon switches redraw this tab.
        /// </summary>
        private int m_iSkinLeftTabIndex;
        
        private JSON[] m_SkinItemsAry = new JSON[0];
        private JSON[] m_SkinItemsWeaponAry = new JSON[0];
        /// <summary>
        /// Cleared when a skin request is sent and set again by ReSendSkinCmdCounter. This limits
        /// skin requests to one per interval.
        /// </summary>
        private bool m_bCanSendSkinCmd = true;
        private Coroutine m_RepeatRequestCoroutine = null;
        [SerializeField]
        private GameObject m_SyntheizeArea;
        #endregion
        #region MONO_BEHAVIOUR
        //初始
        public void Start()
        {
            // The scroll view stays off until a reply has filled the grid; both reply handlers
            // turn it back on.
            m_ScrollView.enabled = false;
            StartSound();
            ShowBlackScreenBlock(true);
            if (BaseFunc.IsPadScale){
                // On pad-scaled screens the particle clip area shrinks to 90%, for example a scale
                // of 1.0 becomes 0.9.
                m_ParticleSystemClipper.ClipScale = m_ParticleSystemClipper.ClipScale * 0.9f;
            }
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_BAG_ITEM_WINDOW, string.Empty, string.Empty);

        }
        //mono 解構子 Dispose
        public void OnDestroy()
        {
            // The BagItemsManager hooks were set by plain assignment, so they are cleared by
            // setting them to null. The skin manager hooks used +=, so they are removed with -=.
            BagItemsManager.Instance.OnGetBagItemsCallBack = null;
            BagItemsManager.Instance.OnReloadBagItem = null;
            BagItemsManager.Instance.OnCloseBag = null;
            BagSkinItemsManager.Instance.UseSkinItemCallBack -= SwitchSkinItem;
            BagSkinItemsManager.Instance.OnGetBagSkinItemsCallBack -= GetBagSkinItemsCallBack;
            BagSkinItemsManager.Instance.OnWeaponLoading -= ActiveLoadingObj;
            BagSkinItemsManager.Instance.OnCloseBag -= ClickXButton;
            // Stops the resend countdown so it cannot run on a destroyed window.
            if (m_RepeatRequestCoroutine != null)
                StopCoroutine(m_RepeatRequestCoroutine);
            // When the window closes, the reward callback registered on the manager runs, if one
            // is set.
            if (BagItemsManager.Instance.OnUseRewardCallBack != null)
                BagItemsManager.Instance.OnUseRewardCallBack();
        }
        #endregion

        #region UNIT TESTING
        public void UnitTestingGetBagItemsCallBack(JSON _data)
        {
            GetBagItemsCallBack(_data);
        }
        public void UnitTestingForWeapon(JSON _data)
        {
            GetBagSkinItemsCallBack(_data);
        }
        public void UnitTestingEquipWeapon(JSON _data)
        {
            BagSkinItemsManager.Instance.TestChangeWeapon(_data);
        }
        #endregion
        /// <summary>
        /// Must run before any reply arrives, because it wires the reply handlers. Assignment
        /// replaces any handler another window set on BagItemsManager.
        /// </summary>
        public override void SetData(JSON jsonData)
        {
            //註冊callback
            BagItemsManager.Instance.OnGetBagItemsCallBack = GetBagItemsCallBack;
            BagItemsManager.Instance.OnReloadBagItem = ReloadData;
            BagItemsManager.Instance.OnCloseBag = ClickXButton;

            //skins
            BagSkinItemsManager.Instance.UseSkinItemCallBack += SwitchSkinItem;
            BagSkinItemsManager.Instance.OnGetBagSkinItemsCallBack += GetBagSkinItemsCallBack;
            BagSkinItemsManager.Instance.OnWeaponLoading += ActiveLoadingObj;
            BagSkinItemsManager.Instance.OnCloseBag += ClickXButton;

            if (ArgsCtrl.Instance.m_isEventStart)
            {

                // The skin flag opens the skin tab right away and does not request items.
                if (jsonData.fields.ContainsKey("skin") && jsonData.ToBoolean("skin"))
                {
                    m_TopTabManager.GoIndex(3, true);
                }
                else
                {
                    //初始 tag type
                    if (jsonData.fields.ContainsKey("default_tap"))
                    {
                        var s = jsonData.ToString("default_tap");
                        // "normal" picks left tab 0 (GENERAL). Any other value picks 2 (SLOTS).
                        // For example, "slots" gives 2.
                        var index = s.Equals("normal") ? 0 : 2;
                        m_TapBtnMgr.GoIndex(index, false);
                    }

                    // The loading object stays visible until GetBagItemsCallBack hides it.
                    BagItemsManager.Instance.GetBagItems();
                    m_LoadingObj.SetActive(true);
                }
            }
            else
            {
                // Every list, including fragments, is set empty here, so a later left tab press
                // reads an empty array.
                m_ItemsAry = new JSON[0];
                // Without the event flag there is no request. The empty placeholder is shown and
                // the info panel is hidden.
                m_ItemsSlotsAry = new JSON[0];
                m_ItemsOCAry = new JSON[0];
                m_ItemsFragmentAry = new JSON[0];

                m_LoadingObj.SetActive(false);
                m_EmptyObj.SetActive(true);
                m_BagItemInfo.gameObject.SetActive(false);
                return;
            }
        }
        public void ReloadData()
        {
            // Selects the SLOTS left tab before asking again, so the reply handler shows the slot
            // list through GetNowSelect.
            m_TapBtnMgr.GoIndex(2, true);
            BagItemsManager.Instance.GetBagItems();
            m_LoadingObj.SetActive(true);
        }

        //設置右邊道具欄位資訊
        public void SetItemInfo(ItemInfo _itemInfo)
        {
            if (m_BagItemInfo != null)
                m_BagItemInfo.SetData(_itemInfo);
        }
        public void SetItemInfo(ItemObjCtrl _itemObj)
        {
            if (m_BagItemInfo != null)
            {
                // Builds the info from the grid cell's static and dynamic halves before passing it
                // to the right-hand panel.
                ItemInfo _itemInfo = new ItemInfo(_itemObj.m_ItemInfoStatic, _itemObj.m_ItemInfoDynamic);
                m_BagItemInfo.SetData(_itemInfo);
            }
        }

        //伺服器給JSON
        private void GetBagItemsCallBack(JSON _data)
        {
            // A reply always puts the window back in item mode, even if the skin tab was on
            // screen.
            SwitchUIToSkin(false);
            m_bItemInit = true;
            m_ItemGrid.ResetData();

            m_ItemsAry = _data.ToArray<JSON>("items");
            m_iItemUpperLimit = _data.ToInt("upper_limit");

            // The fishing-room level limit from the same reply is stored globally for other code.
            ArgsCtrl.Instance.m_iFishBagItemLvLimit = _data.ToInt("fh_room_lv_limit");

            // The count uses the raw reply length, before the split, so slots and fragments are
            // counted. For example, 3 Common, 2 Slots and 1 Fragment out of 50 read "6/50".
            m_CountAndLimit.SetLabelString("CountAndLimit", (string.Format("{0}/{1}", m_ItemsAry.Length, m_iItemUpperLimit)));

            List<JSON> SlotsItemList = new List<JSON>();
            List<JSON> OSItemList = new List<JSON>();
            List<JSON> FragmentItemList = new List<JSON>();
            List<JSON> ItemsAllList = new List<JSON>();

            // Sorts each entry by category. Slots and Fragment entries go only to their own list.
            // OceanKing goes to both the general list and the OceanKing list. Common, MysteryBox,
            // Monopoly, CollectionItem and unknown categories go to the general list, and unknown
            // ones are also logged.
            for (int i = 0; i < m_ItemsAry.Length; i++)
            {
                JSON _ItemsOneJSON = m_ItemsAry[i];
                string _ItemCategory = _ItemsOneJSON.ToString("category");
                if (_ItemCategory == "Slots") {
                    SlotsItemList.Add (_ItemsOneJSON);
                } else if (_ItemCategory == "OceanKing") {
                    ItemsAllList.Add (_ItemsOneJSON);
                    OSItemList.Add(_ItemsOneJSON);
                } else if (_ItemCategory == "Common") {
                    ItemsAllList.Add(_ItemsOneJSON);
                } else if (_ItemCategory == "Fragment") {
                    FragmentItemList.Add (_ItemsOneJSON);
                } else if (_ItemCategory == "MysteryBox") {
                    ItemsAllList.Add (_ItemsOneJSON);
                } else if (_ItemCategory == "Monopoly") {
                    ItemsAllList.Add(_ItemsOneJSON);
                } else if (_ItemCategory == "CollectionItem") {
                    ItemsAllList.Add (_ItemsOneJSON);
                } else {
                    ItemsAllList.Add (_ItemsOneJSON);
                    Debug.LogError (string.Format ("[BagWindowCtrl] The category \"{0}\" from server does not define in client.", _ItemCategory));
                }
            }
            m_ItemsSlotsAry = SlotsItemList.ToArray ();
        

            m_ItemsOCAry = OSItemList.ToArray ();
            m_ItemsFragmentAry = FragmentItemList.ToArray();
            // The raw array is overwritten here, so from now on the general tab sees only the
            // filtered list.
            m_ItemsAry = ItemsAllList.ToArray ();

            JSON[] _nowItemAry = null;

            // Redraws whichever left tab is selected. This lets ReloadData and default_tap keep
            // their choice.
            int selectIndex = m_TapBtnMgr.GetNowSelect();
            if (selectIndex == (int)ItemTagType.GENERAL)
            {
                _nowItemAry = m_ItemsAry;
            }
            else if (selectIndex == (int)ItemTagType.FRAGMENT)
            {
                _nowItemAry = m_ItemsFragmentAry;
            }
            else if (selectIndex == (int)ItemTagType.SLOTS)
            {
                _nowItemAry = m_ItemsSlotsAry;
            }

            // An empty list shows the placeholder instead of the info panel.
            SwitchInfoPageUI(_nowItemAry.Length, TagTpye.ALL);
            m_ItemGrid.UpdateData(this, m_iItemUpperLimit, _nowItemAry);


            m_LoadingObj.SetActive(false);
            // The count text has just changed, so the widget grids under it are resized to fit.
            ResetCountAndLimitText();
            m_ScrollView.enabled = true;
        }

        //修正countAndLimitText
        private void ResetCountAndLimitText()
        {
            // Calls InitSize on every UIWidgetGrid under the count label so the layout follows the
            // new text length.
            UIWidgetGrid[] _uiWidgets = m_CountAndLimit.GetComponentsInChildren<UIWidgetGrid>();
            for (int i = 0; i < _uiWidgets.Length; i++)
                _uiWidgets[i].InitSize();
        }

        //道具/外觀 tab 按鈕
        public void TabButtonPress(int _iSelectIndex)
        {
            var iSelect = (TagTpye)_iSelectIndex;
            switch (iSelect)
            {
                case TagTpye.ALL:
                    // If items are cached, it redraws the general list; otherwise it sends the
                    // first request and shows loading.
                    if (m_bItemInit)
                    {
                        SwitchUIToSkin(false);
                        ItemLeftButtonPress(0);
                    }
                    else
                    {
                        BagItemsManager.Instance.GetBagItems();
                        m_LoadingObj.SetActive(true);
                    }
                    break;
                case TagTpye.SKIN:
                    SwitchUIToSkin(true);
                    if (m_bCanSendSkinCmd)
                    {
                        // The send flag is cleared before the request, and a fresh countdown
                        // starts. With the default 10 s, a second press within 10 s redraws from
                        // cache instead of sending again.
                        m_bCanSendSkinCmd = false;
                        BagSkinItemsManager.Instance.GetBagSkinItems();
                        if (m_RepeatRequestCoroutine != null)
                            StopCoroutine(m_RepeatRequestCoroutine);
                        m_RepeatRequestCoroutine = StartCoroutine(ReSendSkinCmdCounter(m_fSkinReSendInterval));
                    }
                    else
                    {
                        // Inside the wait interval, it redraws the cached weapon list for the last
                        // chosen skin tab.
                        SkinLeftButtonPress(m_iSkinLeftTabIndex);
                    }
                    break;
            }
        }
        //道具 左分頁 tab 功能一般、斑、技
        public void ItemLeftButtonPress(int iItemSelectedIndex)
        {
            // The grid is cleared first so cells from the previous list do not remain.
            m_ItemGrid.ResetData();

            ItemTagType iSelect = (ItemTagType)iItemSelectedIndex;
            switch (iSelect)
            {
                case ItemTagType.GENERAL:
                    SwitchInfoPageUI(m_ItemsAry.Length, TagTpye.ALL);
                    m_ItemGrid.UpdateData(this, m_iItemUpperLimit, m_ItemsAry);
                    break;
                case ItemTagType.FRAGMENT:
                    SwitchInfoPageUI(m_ItemsFragmentAry.Length, TagTpye.ALL);
                    m_ItemGrid.UpdateData(this, m_iItemUpperLimit, m_ItemsFragmentAry);
                    break;
                case ItemTagType.SLOTS:
                    SwitchInfoPageUI(m_ItemsSlotsAry.Length, TagTpye.ALL);
                    m_ItemGrid.UpdateData(this, m_iItemUpperLimit, m_ItemsSlotsAry);
                    break;
            }
        }

        #region Skin move WeaponSkinItems from WeaponInfoCtrl

        //道具 左分頁 tab 功能武器外觀、照片外觀
        public void SkinLeftButtonPress(int iSelectedIndex)
        {
            // Leaving the weapon tab resets the skin info timer.
            if(iSelectedIndex != 0)
            {
                m_BagSkinItemInfo.ResetTimer();
            }
            // Saving the index lets later replies and weapon switches redraw the same tab.
            m_iSkinLeftTabIndex = iSelectedIndex;
            m_SkinItemGrid.ResetData();
            var index = (SkinTagType)iSelectedIndex;
            switch (index)
            {
                case SkinTagType.WEAPON:
                    SwitchInfoPageUI(m_SkinItemsWeaponAry.Length, TagTpye.SKIN);
                    m_SkinItemGrid.UpdateData(this, m_iSkinItemUpperLimit, m_SkinItemsWeaponAry);
                    break;
                case SkinTagType.IMAGE:
                    // IMAGE leaves the grid empty after the reset above, and the info panels keep
                    // their current state.
                    break;
            }
        }
        //換武器
        public void SwitchSkinItem(JSON WeaponJs)
        {
            // Runs from UseSkinItemCallBack with the new skin data. Only the weapon list is
            // rebuilt; m_SkinItemsAry keeps the earlier reply.
            SetWeaponItemJsAry(WeaponJs);
            SkinLeftButtonPress(m_iSkinLeftTabIndex);
        }
        //設置右邊道具欄位資訊
        public void SetSkinItemInfo(SkinItemInfo skItemInfo)
        {
            m_BagSkinItemInfo.SetData(skItemInfo);
        }
        //顯示 4: Loading 物件
        public void ActiveLoadingObj(bool bIsActive)
        {
            m_LoadingObj.SetActive(bIsActive);
        }
        //切換左側tab 到照片外觀
        private void SwitchUIToSkin(bool bIsSwitch)
        {
            // Leaving skin mode resets the skin info timer. The grid, left tab bar and count label
            // are then swapped in pairs.
            if (!bIsSwitch)
                m_BagSkinItemInfo.ResetTimer();
            m_ItemGrid.gameObject.SetActive(!bIsSwitch);
            m_SkinItemGrid.gameObject.SetActive(bIsSwitch);
            m_ItemLeftTabGobj.SetActive(!bIsSwitch);
            m_SkinLeftTabGobj.SetActive(bIsSwitch);
            // The count label is only shown in item mode.
            m_CountAndLimit.gameObject.SetActive(!bIsSwitch);
        }
        //更換右側UI
        private void SwitchInfoPageUI(int iDataNum, TagTpye TopTag)
        {
            // With no data, the empty placeholder is shown and both info panels and the synthesize
            // area are hidden. With data, only the panel that matches the top tab is shown.
            if (iDataNum == 0)
            {
                m_EmptyObj.SetActive(true);
                // Each SetActive call is guarded by the current state, so objects already in the
                // wanted state are left alone.
                if (m_BagItemInfo.gameObject.activeInHierarchy)
                    m_BagItemInfo.gameObject.SetActive(false);
                if (m_BagSkinItemInfo.gameObject.activeInHierarchy)
                    m_BagSkinItemInfo.gameObject.SetActive(false);
                if (m_SyntheizeArea.activeInHierarchy)
                    m_SyntheizeArea.SetActive(false);
            }
            else
            {
                m_EmptyObj.SetActive(false);
                if (TopTag == TagTpye.ALL)
                {
                    if (!m_BagItemInfo.gameObject.activeInHierarchy)
                        m_BagItemInfo.gameObject.SetActive(true);
                    if (m_BagSkinItemInfo.gameObject.activeInHierarchy)
                        m_BagSkinItemInfo.gameObject.SetActive(false);
                    // The synthesize area is hidden in every branch here.
                    if (m_SyntheizeArea.activeInHierarchy)
                        m_SyntheizeArea.SetActive(false);
                }
                else if (TopTag == TagTpye.SKIN)
                {
                    if (m_BagItemInfo.gameObject.activeInHierarchy)
                        m_BagItemInfo.gameObject.SetActive(false);
                    if (!m_BagSkinItemInfo.gameObject.activeInHierarchy)
                        m_BagSkinItemInfo.gameObject.SetActive(true);
                    if (m_SyntheizeArea.activeInHierarchy)
                        m_SyntheizeArea.SetActive(false);
                }
            }
        }

        #region Skin Move from BagWindowCtrl
        private void GetBagSkinItemsCallBack(JSON _data)
        {
            // Caches the full reply and its weapon subset, then redraws the current skin tab.
            SetSkinItemJsAry(_data);
            SkinLeftButtonPress(m_iSkinLeftTabIndex);
            m_ScrollView.enabled = true;
        }
        private void SetSkinItemJsAry(JSON DataJs)
        {
            // Only "OceanKingWeaponSkin" entries go to the weapon list; other categories stay only
            // in the full array.
            m_SkinItemsAry = DataJs.ToArray<JSON>("items");
            List<JSON> WeaponList = new List<JSON>();
            for (int i = 0; i < m_SkinItemsAry.Length; i++)
            {
                JSON _ItemsOneJSON = m_SkinItemsAry[i];
                string _ItemCategory = _ItemsOneJSON.ToString("category");
                if (_ItemCategory == "OceanKingWeaponSkin")
                {
                    WeaponList.Add(_ItemsOneJSON);
                }
            }
            m_SkinItemsWeaponAry = WeaponList.ToArray();
        }
        private void SetWeaponItemJsAry(JSON DataJs)
        {
            // Same filter as SetSkinItemJsAry, but the data comes from a weapon switch and the
            // full array is not replaced.
            JSON[] allDataJs = DataJs.ToArray<JSON>("items");
            List<JSON> WeaponList = new List<JSON>();
            for (int i = 0; i < allDataJs.Length; i++)
            {
                string _ItemCategory = allDataJs[i].ToString("category");
                if (_ItemCategory == "OceanKingWeaponSkin")
                {
                    WeaponList.Add(allDataJs[i]);
                }
            }
            m_SkinItemsWeaponAry = WeaponList.ToArray();
        }
        private IEnumerator ReSendSkinCmdCounter(double dCountTime)
        {
            // Counts down in whole seconds, so fractions round up. For example, 2.5 runs
            // 2.5→1.5→0.5→-0.5, which is 3 waits of one second each.
            while (dCountTime > 0)
            {
                yield return new WaitForSeconds(1.0f);
                dCountTime -= 1.0f;
            }
            m_bCanSendSkinCmd = true;
            yield break;
        }
        #endregion

        #endregion

        /////關於道具和裝備
       public void ClickAboutBagAndItemsBtn()
       {
            // The help URL is chosen by the current language and opened in a large web view inside
            // a news popup.
            string url_about_bag_and_items = ArgsCtrl.Instance.GetAboutBagAndItemsUrl(LanguageCtrl.Instance._LanguageType.ToString());
            var popupObj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE);
            popupObj.GetComponentInChildren<NewsWeb>().OpenWebView(url_about_bag_and_items, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
       }
    }
}
