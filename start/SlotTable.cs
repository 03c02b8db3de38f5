// The start's content for the slot table (the six seats a machine shows beside its reels: players, emoji, gifts), which
// a machine's UI cloner copies from TABLE_CONTROLLER_LANDSCAPE and registers with the room system (see Scenes.cs).
using System;
using System.Linq;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        [Prefab("TABLE_CONTROLLER_LANDSCAPE")]
        static void SlotTablePrefab(GameObject prefab) { Prefab("TABLE_CONTROLLER_LANDSCAPE", "InGameCommunity.TableController"); }

        /// <summary>
        /// The table: the seat prefab it copies six times (a seat with its slide tween), the gift controller prefab, the
        /// emoji picker with its slide tween, the background block.
        /// </summary>
        [Holds("InGameCommunity.TableController")]
        static void SlotTable(Component table)
        {
            if (Field(table, "m_SeatPrefab") != null) return; // given already (the prefab's component, then its copies)
            Prefab("TableSeat", "TweenPosition");
            SetField(table, "m_SeatPrefab", Prefab("TableSeat", "InGameCommunity.Seat").gameObject);
            SetField(table, "m_SendGiftControllerPrefab", Prefab("TableSendGift", "InGameCommunity.SendGiftController").gameObject);
            Component picker = Part(table.gameObject, "InGameCommunity.EmojiPicker");
            picker.gameObject.AddComponent(T("TweenPosition"));
            Fill(picker, 0);
            SetField(table, "m_EmojiPicker", picker);
            SetField(table, "m_BackgroundBlock", NewObject("BackgroundBlock", table.transform).AddComponent<BoxCollider>());
        }

        /// <summary>
        /// A seat: the player box's prefab and its place (a collider the box's taps hit), the award show's prefab (an
        /// object per award type it shows), the menu's animator, the emoji bubble.
        /// </summary>
        [Holds("InGameCommunity.Seat")]
        static void TableSeat(Component seat)
        {
            SetField(seat, "m_PlayerInfoPrefab", Prefab("TablePlayerInfo", "InGameCommunity.PlayerInfo"));
            Component award = Prefab("TableAwardShow", "InGameCommunity.AwardShow");
            GameObject[] shows = Enum.GetNames(T("InGameCommunity.AwardType")).Skip(1).Select(n => NewObject(n, award.transform)).ToArray(); // BIG_WIN ... FREE_GAME
            SetField(award, "m_AwardGOAry", shows);
            SetField(seat, "m_AwardShowPrefab", award);
            SetField(seat, "m_PlayerInfoTransform", NewObject("PlayerInfo", seat.transform).AddComponent<BoxCollider>().transform);
            SetField(seat, "m_MenuGO", NewObject("Menu", seat.transform).AddComponent<Animator>().gameObject);
        }

        /// <summary>A seat's player box: its own name label and gift sprite.</summary>
        [Holds("InGameCommunity.PlayerInfo")]
        static void TablePlayerInfo(Component info)
        {
            SetField(info, "m_NameLabel", NewObject("Name", info.transform).AddComponent(T("UILabel")));
            SetField(info, "m_GiftSprite", NewObject("Gift", info.transform).AddComponent(T("UISprite")));
        }

        /// <summary>The emoji picker's open button, with the collider it locks between sends.</summary>
        [Holds("InGameCommunity.EmojiPicker")]
        static void TableEmojiPicker(Component picker)
        {
            GameObject open = NewObject("OpenIconBtn", picker.transform);
            open.AddComponent<BoxCollider>();
            SetField(picker, "m_OpenIconBtn", open.AddComponent(T("UIButton")));
        }

        /// <summary>The emoji bubble: its animator, and its sprite (with a changer holding a name per emoji of the picker: Emoji_icon_1 ...).</summary>
        [Holds("InGameCommunity.Emoji")]
        static void TableEmoji(Component emoji)
        {
            SetField(emoji, "m_EmojiAnimator", NewObject("Bubble", emoji.transform).AddComponent<Animator>());
            Component sprite = NewObject("EmojiSprite", emoji.transform).AddComponent(T("UISprite"));
            Component names = sprite.gameObject.AddComponent(T("NGUISpriteChange"));
            ((System.Collections.IList)Field(names, "m_sprites")).Clear();
            foreach (int i in Enumerable.Range(1, 10)) ((System.Collections.IList)Field(names, "m_sprites")).Add("Emoji_icon_" + i);
            SetField(emoji, "m_EmojiSprite", names);
        }

        /// <summary>The gift controller's flying gift (it scales as it flies).</summary>
        [Holds("InGameCommunity.SendGiftController")]
        static void TableGiftFlight(Component gifts)
        {
            Prefab("TableGiftFlying", "TweenScale");
            SetField(gifts, "m_GiftFlyingPrefab", Prefab("TableGiftFlying", "InGameCommunity.GiftFlying"));
        }

        /// <summary>The gift window a seat's gift button opens (JALRINEX_GIFT_WINDOW): its list's item prefab.</summary>
        [Prefab("PopUpMessage/JALRINEX_GIFT_WINDOW")]
        static void TableGiftWindow(GameObject prefab)
        {
            Component window = Prefab("PopUpMessage/JALRINEX_GIFT_WINDOW", "InGameCommunity.GiftProductWindow");
            SetField(Field(window, "m_GiftProductList"), "m_ProductItemPrefab", Prefab("TableGiftItem", "InGameCommunity.GiftProductItem"));
        }
    }
}
