// What the sales' windows hold (the fish lobby's left icons and its item page, the sale pages): the children, classes and array
// entries their code looks up, no art. See Scenes.cs.
using System;
using System.Collections;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        /// <summary>The fish lobby's left icons, one per its SwitchIndex (board, VIP, item page, fishing boat, layered gift); it asks
        /// for the item page's package sale once a minute.</summary>
        [Holds("FH_LeftRoot.FH_LobbyLeftRoot")]
        static void FishLobbyLeftIcons(Component root)
        {
            SetField(root, "m_fUpdateItemPageTime", 60f);
            Array icons = Parts(root, null, Enum.GetNames(T("FH_LeftRoot.FH_LobbyLeftRoot+SwitchIndex")).Length, "icon");
            foreach (GameObject icon in icons) icon.SetActive(false); // shown by the replies that offer them
            SetField(root, "m_SwitchIconAry", icons);
        }

        /// <summary>The fish item page (PopUpMessage/FH_ITEM_PAGE_MESSAGE): the content of its view type 1, three products (each its
        /// labels, buy button and looks) and the reward; a volume per sound it plays.</summary>
        [Holds("FH_ItemPage.FH_ItemPageMessage")]
        static void FishItemPage(Component page)
        {
            Shelved(page);
            Type content = T("FH_ItemPage.FH_ItemPageMessage+ItemContent"), group = T("FH_ItemPage.FH_ItemPageMessage+ProductGroup");
            GameObject root = NewObject("content1", page.transform);
            IList groups = (IList)Activator.CreateInstance(FieldOf(content, "m_ProductList").FieldType);
            for (int i = 0; i < 3; i++) groups.Add(Serialized(group, NewObject("product" + i, root.transform).transform));
            object c = Activator.CreateInstance(content);
            FieldOf(content, "m_iViewType").SetValue(c, 1);
            FieldOf(content, "m_Root").SetValue(c, root);
            FieldOf(content, "m_ProductList").SetValue(c, groups);
            IList list = (IList)Activator.CreateInstance(FieldOf(page.GetType(), "m_ItemContentList").FieldType);
            list.Add(Serialized(content, root.transform, c));
            SetField(page, "m_ItemContentList", list);
            SetField(page, "m_fVoluemAry", new[] { 1f, 1f });
        }
    }
}
