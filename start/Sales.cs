// What the sales' windows hold (the fish lobby's left icons and its item page, the sale pages, the lobby's flash sale buttons): the
// children, classes and array entries their code looks up, no art. See Scenes.cs.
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
            Inner(page, "m_RefreshTimer", "CountDownTimer"); // the package's time left (to the next day) in hours, minutes and seconds
            Component timer = (Component)Field(page, "m_RefreshTimer");
            SetField(timer, "m_TimerLabel", Part(timer.gameObject, "UILabel"));
            SetField(timer, "m_TimeFormat", Enum.Parse(T("CountDownTimer+TimeFormat"), "HH_MM_ss"));
        }
    
        /// <summary>The sale page (PopUpMessage/FLASH_SALE_MESSAGE: flash, taco, resale and discount sales): its normal layout's
        /// widgets for up to three products, and where the one- and three-product layouts put them.</summary>
        [Holds("FlashSalePage")]
        static void FlashSalePage(Component page)
        {
            Shelved(page);
            SetField(page, "m_NormalUIWidges", Widgets(T("FlashSalePage+UIWidgesLayout"), NewObject("m_NormalUIWidges", page.transform).transform, 3));
            SetField(page, "m_NormalLayoutSetting1P", Widgets(T("FlashSaleLayoutSetting"), NewObject("m_NormalLayoutSetting1P", page.transform).transform, 1));
            SetField(page, "m_NormalLayoutSetting3P", Widgets(T("FlashSaleLayoutSetting"), NewObject("m_NormalLayoutSetting3P", page.transform).transform, 3));
        }

        /// <summary>An object of the type (a component on parent, or a [Serializable] one) whose object and component fields
        /// each get a child of parent carrying that class, n of them for an array.</summary>
        static object Widgets(Type type, Transform parent, int n)
        {
            object o = typeof(Component).IsAssignableFrom(type) ? parent.gameObject.AddComponent(type) : Activator.CreateInstance(type);
            foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
                Array parts = Array.CreateInstance(t, f.FieldType.IsArray ? n : 1);
                for (int i = 0; i < parts.Length; i++)
                {
                    GameObject go = NewObject(f.Name + i, parent);
                    parts.SetValue(t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)go.AddComponent(t), i);
                }
                f.SetValue(o, f.FieldType.IsArray ? parts : parts.GetValue(0));
            }
            return o;
        }
    
        /// <summary>The lobby's flash sale root (a lobby scene object): its two buttons, the limited-number one (total_number above
        /// 0) and the limited-time one, each a tap button (UIButton), both hidden until the root shows the one the sale asks for.</summary>
        [Holds("FlashSaleRoot")]
        static void FlashSaleButtons(Component root)
        {
            foreach (var (field, type) in new[] { ("LimitCanBuyNumberBtn", "LimitNumberSaleButton"), ("LimitTimeBtn", "FlashSaleButton") })
            {
                GameObject button = NewObject(field, root.transform);
                button.SetActive(false);
                button.AddComponent<UIButton>();
                Component c = button.AddComponent(T(type));
                Fill(c, 0);
                SetField(root, field, c);
            }
        }

        /// <summary>The fish lobby's flash sale button (shown while the fish flash sale is on).</summary>
        [Holds("FishHunterLobbyMain")]
        static void FishFlashSaleButton(Component lobby) { Fill(NewObject("FlashSaleButton", lobby.transform).AddComponent(T("FishHunterFlashSaleButton")), 0); }

        /// <summary>The fish flash sale page (FishHunterFlashSalePage): a layout per product count (one to three), each one template
        /// (layout type 0) with a product group per product, whose buy button takes taps (a collider).</summary>
        [Holds("FishHunterFlashSalePage")]
        static void FishFlashSalePage(Component page)
        {
            Shelved(page);
            IList layouts = (IList)Field(page, "m_SaleLayOuts");
            Type group = T("FishHunterFlashSalePage+ProductUIGroup");
            for (int n = 1; n <= 3; n++)
            {
                GameObject root = NewObject("layout" + n, page.transform);
                object template = New("FishHunterFlashSalePage+TemplateSetting", "m_UIRoot", root);
                IList groups = (IList)Field(template, "m_productUIGroup");
                for (int i = 0; i < n; i++)
                {
                    object g = Serialized(group, NewObject("product" + i, root.transform).transform);
                    ((Component)Field(g, "m_buyItemButton")).gameObject.AddComponent<BoxCollider>();
                    groups.Add(g);
                }
                object layout = New("FishHunterFlashSalePage+SaleLayOutSetting");
                ((IList)Field(layout, "m_TemplateList")).Add(template);
                layouts.Add(layout);
            }
        }
    
        /// <summary>The fish taco page and the fish in-game item sale page: one product each, whose buy button takes taps (a collider).</summary>
        [Holds("FishHunterTacoPage", "FishHunterItemFlashSalePage")]
        static void FishSaleBuyButton(Component page)
        {
            Shelved(page);
            GameObject button = NewObject("m_buyItemButton", page.transform);
            button.AddComponent<BoxCollider>();
            SetField(page, "m_buyItemButton", button.AddComponent<UIButton>());
        }
    }
}
