using System;
using System.Collections.Generic;
using Ark;
using UnityEngine;

namespace Items
{
    /// <summary>
    /// Hub of the bag: asks the server for the player's items (GET_BAG_ITEMS) and hands the reply's
    /// data to the bag window, and keeps the items' display data (title, text, icons) by item name,
    /// loaded in the game's language from the text asset "ItemInfo_&lt;language&gt;" (a JSON array of
    /// {item_name, item_title, item_info, texture_name, sprite_name, buff_texture_name,
    /// buff_sprite_name}); an unknown name gets UnknownStaticData.
    /// </summary>
    public class BagItemsManager : NetBase
    {
        public delegate void SelectedItemFunc(ItemObjCtrl _item);

        private static BagItemsManager s_Instance;
        public static BagItemsManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new BagItemsManager();
                }
                return s_Instance;
            }
        }

        public Action<JSON> OnGetBagItemsCallBack;
        public Action OnReloadBagItem;
        public Action<JSON> OnCloseBag;
        /// <summary>Called when the bag closes after an item was used from a reward window.</summary>
        public Action OnUseRewardCallBack;

        private readonly ItemInfoStatic m_UnknownStaticData;
        public ItemInfoStatic UnknownStaticData { get { return m_UnknownStaticData; } }

        private Dictionary<string, ItemInfoStatic> m_ItemInfoDic;
        private string m_sLanguage;

        private BagItemsManager()
        {
            JSON unknown = new JSON();
            unknown["item_name"] = "Unknown";
            unknown["item_title"] = "???";
            unknown["item_info"] = "???";
            m_UnknownStaticData = new ItemInfoStatic(unknown);
        }

        public void GetBagItems()
        {
            Send(CMD.GET_BAG_ITEMS, new JSON(), CmdData.LEVEL.NOMRAL, GetBagItemsCallback);
        }

        private void GetBagItemsCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.OK || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
            {
                Debug.LogError("[BagItemsManager] GET_BAG_ITEMS failed: " + status);
                return;
            }
            if (OnGetBagItemsCallBack != null)
            {
                OnGetBagItemsCallBack(cmdData.ToJSON("data"));
            }
        }

        /// <summary>The items changed (used, combined): the open bag reloads.</summary>
        public void ReloadBagItem()
        {
            if (OnReloadBagItem != null)
            {
                OnReloadBagItem();
            }
        }

        /// <summary>Display data of an item; null when the table has no such name.</summary>
        public ItemInfoStatic GetItemInfo(string _sItemName)
        {
            if (m_ItemInfoDic == null)
            {
                LoadItemData(LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty));
            }
            ItemInfoStatic info;
            return _sItemName != null && m_ItemInfoDic.TryGetValue(_sItemName, out info) ? info : null;
        }

        public void ChangeLanguageAndReloadItemData()
        {
            LoadItemData(LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty));
        }

        /// <summary>Reloads the table in the given language (test panels).</summary>
        public void FakeSetDeviceLanguageAndReloadItemData(string _sLanguage)
        {
            LoadItemData(_sLanguage);
        }

        private void LoadItemData(string _sLanguage)
        {
            m_sLanguage = _sLanguage;
            m_ItemInfoDic = new Dictionary<string, ItemInfoStatic>();
            foreach (JSON js in LoadTable("ItemInfo_", m_sLanguage))
            {
                ItemInfoStatic info = new ItemInfoStatic(js);
                m_ItemInfoDic[info.Name] = info;
            }
        }

        /// <summary>The JSON array of the text asset prefix+language, else prefix+"en"; empty when neither exists.</summary>
        public static JSON[] LoadTable(string _sPrefix, string _sLanguage)
        {
            TextAsset asset = Resources.Load<TextAsset>(_sPrefix + _sLanguage);
            if (asset == null)
            {
                asset = Resources.Load<TextAsset>(_sPrefix + "en");
            }
            if (asset == null)
            {
                return new JSON[0];
            }
            JSON root = new JSON();
            root.serialized = "{\"list\":" + asset.text + "}";
            return root.ToArray<JSON>("list") ?? new JSON[0];
        }
    }
}
