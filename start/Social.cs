// What the social windows hold (friends, profile): the children, classes and array entries their code looks up, no
// art. See Scenes.cs.
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        /// <summary>The friends window: its three tabs (friends, add, members) and the friend list page, whose rows are
        /// copies of a prefab carrying PersonalSocialBox.</summary>
        [Holds("FriendMessageWindow")]
        static void FriendMessageWindow(Component window)
        {
            GameObject go = Shelved(window);
            SetField(window, "m_TabButtonManager", Tabs(window, go, "Tabs", 3, "ClickTab"));
            Component list = NewObject("m_FriendListWindow", window.transform).AddComponent(T("FriendListWindow"));
            SetField(list, "m_FriendPrefab", Prefab("FriendListItem", "PersonalSocialBox").gameObject);
            Fill(list, 0);
            SetField(window, "m_FriendListWindow", list);
        }
    
        /// <summary>The profile window: its parts shown or hidden by the player's friend state are children of their own.</summary>
        [Holds("ProfileMessageWindow")]
        static void ProfileMessageWindow(Component window)
        {
            Shelved(window);
            OwnParts(window);
        }
    
        /// <summary>A buff slot of the profile's buff bar (BuffsCtrl copies it from Resources "Buff").</summary>
        [Prefab("Buff")]
        static void Buff(GameObject prefab) { prefab.AddComponent(T("Items.BuffObjCtrl")); }
    
        /// <summary>The mail box: its two tabs (gifts, messages) and their pages, whose rows are copies of prefabs carrying
        /// GiftListItem and MessageListItem.</summary>
        [Holds("MailBoxMainMessageWindow")]
        static void MailBox(Component window)
        {
            GameObject go = Shelved(window);
            Component tabs = Tabs(window, go, "Tabs", 2, "TabButtonClick");
            SetField(tabs, "m_iDefaultSelectIndex", -1); // none: Start picks the page (its GoIndex messages the window)
            SetField(window, "m_TabButton", tabs);
            Component gifts = NewObject("m_GiftBoxPageWindow", window.transform).AddComponent(T("GiftBoxPageWindow"));
            Component giftList = NewObject("m_ListView", gifts.transform).AddComponent(T("GiftBoxGridListView"));
            SetField(giftList, "m_Item", Prefab("GiftListItem", "GiftListItem").gameObject);
            SetField(giftList, "m_MainWindow", gifts);
            SetField(gifts, "m_ListView", giftList);
            Fill(gifts, 0);
            Fill(giftList, 0);
            SetField(window, "m_GiftBoxPageWindow", gifts);
            Component messages = NewObject("m_MessagePageWindow", window.transform).AddComponent(T("MessagePageWindow"));
            Component messageList = NewObject("m_MessageGridListView", messages.transform).AddComponent(T("MessageGridListView"));
            SetField(messageList, "m_ItemPrefab", Prefab("MessageListItem", "MessageListItem").gameObject);
            SetField(messages, "m_MessageGridListView", messageList);
            Fill(messages, 0);
            Fill(messageList, 0);
            SetField(window, "m_MessagePageWindow", messages);
        }
    
        /// <summary>Rows of the friend list and mail box: the parts they show or hide are children of their own.</summary>
        [Holds("GiftListItem", "MessageListItem", "PersonalSocialBox")]
        static void ListRow(Component row) { OwnParts(row); }
    }
}
