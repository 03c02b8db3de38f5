using System;
using System.Collections.Generic;
using Ark;

namespace SolleZa
{
    /// <summary>
    /// Hub of the event window: asks for the event menu (GET_EVENT_PANEL_INFO: data.user_info
    /// {coin, ticket, gem}, data.event_list[{event_cmd, event_name, new_tag}], data.special_bg) and
    /// for one event's page by its event name (the menu item's event_cmd, e.g. "group_competition"),
    /// handing the reply's data (with "page") to the window. The page controllers send their commands
    /// through CmdSender. One shared instance.
    /// </summary>
    public class EventSystemCtrl
    {
        private static EventSystemCtrl s_Instance;
        public static EventSystemCtrl Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new EventSystemCtrl();
                }
                return s_Instance;
            }
        }

        public NetBase CmdSender = new NetBase();
        public UserInfo m_UserInfo = new UserInfo(new JSON());
        public List<EventMenuData> EventMenuDataList = new List<EventMenuData>();
        public bool isSpecialBg = false;

        public Action<bool> m_OnGetEventPanelInfoCallback;
        public Action<JSON> m_OnGetSpecialEventInfoCallback;

        public void SendGetEventPanelInfo()
        {
            CmdSender.Send(CMD.GET_EVENT_PANEL_INFO, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                JSON data = GetData(s, d);
                if (data != null)
                {
                    m_UserInfo = new UserInfo(data.ToJSON("user_info") ?? new JSON());
                    isSpecialBg = data.ToBoolean("special_bg");
                    EventMenuDataList.Clear();
                    JSON[] events = data.ToArray<JSON>("event_list");
                    for (int i = 0; events != null && i < events.Length; i++)
                    {
                        EventMenuDataList.Add(new EventMenuData(events[i]));
                    }
                }
                if (m_OnGetEventPanelInfoCallback != null)
                {
                    m_OnGetEventPanelInfoCallback(data != null && EventMenuDataList.Count > 0);
                }
            });
        }

        /// <summary>One event's page (GET_SPECIAL_EVENT_INFO {event}); the reply's data names its "page".</summary>
        public void SendGetSpecialEventInfo(string _sEvent)
        {
            JSON req = new JSON();
            req["event"] = _sEvent;
            CmdSender.Send(CMD.GET_SPECIAL_EVENT_INFO, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(GetData(s, d)));
        }

        /// <summary>The window closed: its listeners go.</summary>
        public void Clean()
        {
            m_OnGetEventPanelInfoCallback = null;
            m_OnGetSpecialEventInfoCallback = null;
        }

        private void Call(JSON _data)
        {
            if (m_OnGetSpecialEventInfoCallback != null)
            {
                m_OnGetSpecialEventInfoCallback(_data);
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
    }
}
