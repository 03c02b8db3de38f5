// The chat window (PopUpMessage/CHAT_ROOM_MESSAGE), opened by a profile's message button and a mail box message row:
// the window's class and what it copies for each line of the talk (a label), no art. See Scenes.cs.
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        [Prefab("PopUpMessage/CHAT_ROOM_MESSAGE")]
        static void ChatWindow(GameObject prefab) { prefab.AddComponent(T("ChatRoomMessageWindow")); }

        /// <summary>The line it copies: kept beside the window on the shelf.</summary>
        [Holds("ChatRoomMessageWindow")]
        static void ChatLine(Component window)
        {
            GameObject line = NewObject("ChatMessage", Shelved(window).transform.parent);
            line.AddComponent(T("UILabel"));
            SetField(window, "m_MessagePrefab", line);
        }
    }
}
