using System;
using System.Collections.Generic;
using Ark;

namespace Items
{
    /// <summary>
    /// Hub of the weapon skins in the bag: asks the server for the owned skins (GET_BAG_SKIN_ITEMS),
    /// equips one (USE_SKIN_ITEM, an empty id takes it off) and hands each reply's data to the bag
    /// window; keeps the skins' display data by name from the text asset "SkinInfo_&lt;language&gt;"
    /// (same form as the item table, plus effect, info_texture_name, info_sprite_name).
    /// </summary>
    public class BagSkinItemsManager : NetBase
    {
        public delegate void SelectedItemFunc(SkinItemObjCtrl _item);

        private static BagSkinItemsManager s_Instance;
        public static BagSkinItemsManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new BagSkinItemsManager();
                }
                return s_Instance;
            }
        }

        public Action<JSON> OnGetBagSkinItemsCallBack;
        /// <summary>The equip reply (the full skin list).</summary>
        public Action<JSON> UseSkinItemCallBack;
        public Action<bool> OnWeaponLoading;
        public Action<JSON> OnCloseBag;

        private readonly SkinItemInfoStatic m_UnknownStaticData;
        public SkinItemInfoStatic UnknownStaticData { get { return m_UnknownStaticData; } }

        private Dictionary<string, SkinItemInfoStatic> m_SkinInfoDic;

        private BagSkinItemsManager()
        {
            JSON unknown = new JSON();
            unknown["item_name"] = "Unknown";
            unknown["item_title"] = "???";
            unknown["item_info"] = "???";
            m_UnknownStaticData = new SkinItemInfoStatic(unknown);
        }

        public void GetBagSkinItems()
        {
            Send(CMD.GET_BAG_SKIN_ITEMS, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(OnGetBagSkinItemsCallBack, GetData(s, d)));
        }

        public void UsingSkinItem(string _sItemID)
        {
            if (OnWeaponLoading != null)
            {
                OnWeaponLoading(true);
            }
            JSON req = new JSON();
            req["item_id"] = _sItemID;
            Send(CMD.USE_SKIN_ITEM, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                if (OnWeaponLoading != null)
                {
                    OnWeaponLoading(false);
                }
                Call(UseSkinItemCallBack, GetData(s, d));
            });
        }

        /// <summary>Equips from given data as if the server had answered (test panel).</summary>
        public void TestChangeWeapon(JSON _data)
        {
            Call(UseSkinItemCallBack, _data);
        }

        public SkinItemInfoStatic GetItemInfo(string _sItemName)
        {
            if (m_SkinInfoDic == null)
            {
                LoadSkinData(LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty));
            }
            SkinItemInfoStatic info;
            return _sItemName != null && m_SkinInfoDic.TryGetValue(_sItemName, out info) ? info : null;
        }

        /// <summary>A skin's display data as item display data (for the item lists).</summary>
        public ItemInfoStatic ChangeStaticSkinToItem(string _sItemName)
        {
            ItemInfoStatic item = new ItemInfoStatic();
            item.SetSkinData(GetItemInfo(_sItemName) ?? m_UnknownStaticData);
            return item;
        }

        public void ChangeLanguageAndReloadItemData()
        {
            LoadSkinData(LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty));
        }

        public void FakeSetDeviceLanguageAndReloadItemData(string _sLanguage)
        {
            LoadSkinData(_sLanguage);
        }

        private void LoadSkinData(string _sLanguage)
        {
            m_SkinInfoDic = new Dictionary<string, SkinItemInfoStatic>();
            foreach (JSON js in BagItemsManager.LoadTable("SkinInfo_", _sLanguage))
            {
                SkinItemInfoStatic info = new SkinItemInfoStatic(js);
                m_SkinInfoDic[info.Name] = info;
            }
        }

        private static JSON GetData(ArkClient.ResultStatus _status, JSON _reply)
        {
            if (_status != ArkClient.ResultStatus.OK || _reply == null || _reply.ToJSON("status").ToInt("id") != 0)
            {
                return null;
            }
            return _reply.ToJSON("data");
        }

        private static void Call(Action<JSON> _callback, JSON _data)
        {
            if (_callback != null && _data != null)
            {
                _callback(_data);
            }
        }
    }
}
