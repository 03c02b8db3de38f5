/*
 * Carries sticker messages between the server and the UI under the "social" name. SendInit
 * requests the player's sticker list, and SendSticker sends a pack and an id. Incoming "emoji" and
 * "get_emojis" messages go unchanged to Event_ShowSticker and Event_SetPlayerSticker once Init has
 * registered them; a message that arrives with no subscriber is dropped.
 */
using System;
using UnityEngine;

namespace ValriZo
{
    public class StickerSystem : BaseSystem
    {
        private GameSystem m_GameSystem;
        public Action<JSON> Event_ShowSticker;

        public Action<JSON> Event_SetPlayerSticker;

        public StickerSystem(GameClient gameClient) : base(gameClient, "social")  
        {
        }

        public override void Init()
        {
            m_GameSystem = m_GameClient.getGameSystem();
            Register("emoji", ReviceSticker);
            Register("get_emojis", SetPlayerSticker);

        }

        public void SendInit()
        {
            Debug.LogError("SET");
            JSON mJson = new JSON();
            Send("get_emojis", mJson);
        }

        public void SendSticker(string pack,string id)
        {
            JSON mJson = new JSON();
            mJson["pack"] = pack;
            mJson["id"] = id;
            Send("emoji", mJson);
        }

        void ReviceSticker(JSON _data)
        {
            if (Event_ShowSticker != null)
            {
                Event_ShowSticker(_data);
            }
        }

        void SetPlayerSticker(JSON Data)
        {
            if (Event_SetPlayerSticker != null)
            {
                Event_SetPlayerSticker(Data);
            }
        }
    }
}
