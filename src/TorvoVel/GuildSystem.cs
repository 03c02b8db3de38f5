/*
 * Sends guild commands on the "guild" system and passes each reply to the screen code that asked
 * for it. Every public request stores the caller's Action under the command name in m_UICallback,
 * builds a payload and calls SendCmd with the matching on handler; that handler forwards the reply
 * JSON to the stored Action if one is set. The constructor registers the same handlers, so a reply
 * finds its handler through the key "guild" plus the command name. Only the latest Action per
 * command is kept: a second request before the first reply makes both replies go to the second
 * caller.
 */
namespace TorvoVel
{
    using Ark;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 公會系統
    /// </summary>
    public class GuildSystem : BaseSystem
    {
        /// <summary>
        /// One Action per command name; null entries are kept and skipped when a reply arrives.
        /// </summary>
        private Dictionary<string, Action<JSON>> m_UICallback = new Dictionary<string, Action<JSON>>();

        // Use this for initialization
        public GuildSystem(Ark.ArkClient arkClient) : base(arkClient, "guild")
        {
            // RegisterCmd falls back to sysname "guild", matching the explicit "guild" each
            // request passes, so the registered and resent handlers share one key.
            RegisterCmd("get_guild_status", onGetGuildStatus);
            RegisterCmd("get_guild_list", onGetGuildList);
            RegisterCmd("create_guild", onCreateGuild);
            RegisterCmd("request_join_guild", onRequestJoinGuild);
            RegisterCmd("cancel_request_join", onCancelRequestJoin);
            RegisterCmd("get_member_list", onGetGuildMemberList);
            RegisterCmd("get_review_list", onGetReviewList);
            RegisterCmd("check_request_join", onCheckRequestJoin);
            RegisterCmd("member_leave_guild", onMemberLeaveGuild);
            RegisterCmd("change_member_position", onChangeMemberPosition);
            RegisterCmd("cadres_kick_member", onCadresKickMember);
            RegisterCmd("member_donate", onMemberDonate);
            RegisterCmd("get_guild_history", onGetGuildHistory);

            Debug.LogError("GuildSystem create.");
        }

        /// <summary>
        /// UI請求取得自身公會現況
        /// </summary>
        public void GetGuildStatus(Action<JSON> CB)
        {
            // Sends an empty payload after calling initial, whose body is empty.
            Debug.Log("[GetGuildStatus]", Debug.PrintLevel.all);
            initial();
            JSON cmdData = new JSON();
            // Adding or replacing here has the same effect as a plain indexer assignment: the
            // latest CB wins.
            if (!m_UICallback.ContainsKey("get_guild_status"))
                m_UICallback.Add("get_guild_status", CB);
            else
                m_UICallback["get_guild_status"] = CB;
            // Passing onGetGuildStatus stores the same handler the constructor registered, under
            // key "guildget_guild_status".
            SendCmd("get_guild_status", cmdData, onGetGuildStatus, null, "guild");
        }
        /// <summary>
        /// 公會現況callback
        /// </summary>
        /// <param name="json"></param>
        private void onGetGuildStatus(JSON json)
        {
            // Checks both the key and null, so a request made with no Action, or a reply with no
            // earlier request, forwards nothing.
            if (m_UICallback.ContainsKey("get_guild_status") && m_UICallback["get_guild_status"] != null)
                m_UICallback["get_guild_status"](json);
        }
        /// <summary>
        /// UI請求取得公會列表
        /// </summary>
        public void GetGuildList(Action<JSON> CB)
        {
            // Asks for a fixed first page: skip 0 and limit 8, with no paging parameters offered
            // to the caller.
            Debug.Log("[GetGuildList]", Debug.PrintLevel.all);
            initial();
            if (!m_UICallback.ContainsKey("get_guild_list"))
                m_UICallback.Add("get_guild_list", CB);
            else
                m_UICallback["get_guild_list"] = CB;

            JSON cmdData = new JSON();
            cmdData["skip"] = 0;
            cmdData["limit"] = 8;
            SendCmd("get_guild_list", cmdData, onGetGuildList, null, "guild");
        }
        /// <summary>
        /// 公會列表callback
        /// </summary>
        /// <param name="json"></param>
        private void onGetGuildList(JSON json)
        {
            if (m_UICallback.ContainsKey("get_guild_list") && m_UICallback["get_guild_list"] != null)
                m_UICallback["get_guild_list"](json);
        }
        /// <summary>
        /// UI請求創立公會
        /// </summary>
        public void CreateGuild(string guildname, Action<JSON> CB)
        {
            // The name goes out as given; no length or content check happens here.
            Debug.Log("[CreateGuild]", Debug.PrintLevel.all);
            if (!m_UICallback.ContainsKey("create_guild"))
                m_UICallback.Add("create_guild", CB);
            else
                m_UICallback["create_guild"] = CB;
            JSON cmdData = new JSON();
            cmdData["guild_name"] = guildname;

            SendCmd("create_guild", cmdData, onCreateGuild, null, "guild");
        }
        /// <summary>
        /// 創立公會callback
        /// </summary>
        /// <param name="json"></param>
        private void onCreateGuild(JSON json)
        {
            // A create reply reaches the Action stored by the most recent CreateGuild call, even
            // if an earlier call sent the request.
            if (m_UICallback.ContainsKey("create_guild") && m_UICallback["create_guild"] != null)
                m_UICallback["create_guild"](json);
        }
        /// <summary>
        /// UI請求加入公會
        /// </summary>
        public void RequestJoinGuild(string guildid, Action<JSON> CB)
        {
            // Sends the target guild id; the reply's JSON reaches CB untouched.
            Debug.Log("[RequestJoinGuild]", Debug.PrintLevel.all);
            if (!m_UICallback.ContainsKey("request_join_guild"))
                m_UICallback.Add("request_join_guild", CB);
            else
                m_UICallback["request_join_guild"] = CB;
            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            SendCmd("request_join_guild", cmdData, onRequestJoinGuild, null, "guild");
        }
        /// <summary>
        /// UI請求加入公會callback
        /// </summary>
        /// <param name="json"></param>
        private void onRequestJoinGuild(JSON json)
        {
            if (m_UICallback.ContainsKey("request_join_guild") && m_UICallback["request_join_guild"] != null)
                m_UICallback["request_join_guild"](json);
        }
        /// <summary>
        /// 取消加入公會申請
        /// </summary>
        public void CancelRequestJoin(string guildid, Action<JSON> CB = null)
        {
            // CB may be null, in which case the reply is received but not passed on.
            Debug.Log("[CancelRequestJoin]", Debug.PrintLevel.all);
            if (!m_UICallback.ContainsKey("cancel_request_join"))
                m_UICallback.Add("cancel_request_join", CB);
            else
                m_UICallback["cancel_request_join"] = CB;
            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            SendCmd("cancel_request_join", cmdData, onCancelRequestJoin, null, "guild");
        }
        /// <summary>
        /// 取消加入申請callback
        /// </summary>
        /// <param name="json"></param>
        private void onCancelRequestJoin(JSON json)
        {
            if (m_UICallback.ContainsKey("cancel_request_join") && m_UICallback["cancel_request_join"] != null)
                m_UICallback["cancel_request_join"](json);
        }
        /// <summary>
        /// 取得公會成員
        /// </summary>
        public void GetGuildMemberList(string guildid, int skip = 0, int limit = 10, Action<JSON> CB = null)
        {
            // skip and limit go out unchanged, e.g. GetGuildMemberList(id, 10) sends skip 10 and
            // limit 10; neither is range-checked here.
            Debug.Log("[GetGuildMemberList]", Debug.PrintLevel.all);
            if (!m_UICallback.ContainsKey("get_member_list"))
                m_UICallback.Add("get_member_list", CB);
            else
                m_UICallback["get_member_list"] = CB;
            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            cmdData["skip"] = skip;
            cmdData["limit"] = limit;
            // The reply comes back through CmdCallback under key "guildget_member_list", which
            // maps to onGetGuildMemberList.
            SendCmd("get_member_list", cmdData, onGetGuildMemberList, null, "guild");
        }
        /// <summary>
        /// 公會成員callback
        /// </summary>
        /// <param name="json"></param>
        private void onGetGuildMemberList(JSON json)
        {
            if (m_UICallback.ContainsKey("get_member_list") && m_UICallback["get_member_list"] != null)
                m_UICallback["get_member_list"](json);
        }
        /// <summary>
        /// 取得公會申請中的列表
        /// </summary>
        public void GetReviewList(string guildid, Action<JSON> CB = null)
        {
            // Unlike the requests above it logs nothing; the payload is just the guild id.
            if (!m_UICallback.ContainsKey("get_review_list"))
                m_UICallback.Add("get_review_list", CB);
            else
                m_UICallback["get_review_list"] = CB;
            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            SendCmd("get_review_list", cmdData, onGetReviewList, null, "guild");
        }
        /// <summary>
        /// 公會申請中列表callback
        /// </summary>
        /// <param name="json"></param>
        private void onGetReviewList(JSON json)
        {
            if (m_UICallback.ContainsKey("get_review_list") && m_UICallback["get_review_list"] != null)
                m_UICallback["get_review_list"](json);
        }
        /// <summary>
        /// 建長審核申請
        /// </summary>
        public void CheckRequestJoin(string guildid, string playerid, int option, Action<JSON> CB = null)
        {
            // option is sent as an integer exactly as given; its meaning and allowed values are
            // left to the server.
            if (!m_UICallback.ContainsKey("check_request_join"))
                m_UICallback.Add("check_request_join", CB);
            else
                m_UICallback["check_request_join"] = CB;

            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            cmdData["player_id"] = playerid;
            cmdData["option"] = option;
            SendCmd("check_request_join", cmdData, onCheckRequestJoin, null, "guild");
        }
        /// <summary>
        /// 審核申請callback
        /// </summary>
        /// <param name="json"></param>
        private void onCheckRequestJoin(JSON json)
        {
            if (m_UICallback.ContainsKey("check_request_join") && m_UICallback["check_request_join"] != null)
                m_UICallback["check_request_join"](json);
        }
        /// <summary>
        /// 離開公會
        /// </summary>
        public void MemberLeaveGuild(string guildid, Action<JSON> CB = null)
        {
            // The payload holds the guild id alone.
            if (!m_UICallback.ContainsKey("member_leave_guild"))
                m_UICallback.Add("member_leave_guild", CB);
            else
                m_UICallback["member_leave_guild"] = CB;

            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            SendCmd("member_leave_guild", cmdData, onMemberLeaveGuild, null, "guild");
        }
        /// <summary>
        /// 離開公會callback
        /// </summary>
        /// <param name="json"></param>
        private void onMemberLeaveGuild(JSON json)
        {
            if (m_UICallback.ContainsKey("member_leave_guild") && m_UICallback["member_leave_guild"] != null)
                m_UICallback["member_leave_guild"](json);
        }
        /// <summary>
        /// 會長調整幹部member職位
        /// </summary>
        public void ChangeMemberPosition(string guildid, string playerid, int position, Action<JSON> CB = null)
        {
            // position is passed through unchecked, alongside the guild and player ids.
            if (!m_UICallback.ContainsKey("change_member_position"))
                m_UICallback.Add("change_member_position", CB);
            else
                m_UICallback["change_member_position"] = CB;

            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            cmdData["player_id"] = playerid;
            cmdData["position"] = position;
            SendCmd("change_member_position", cmdData, onChangeMemberPosition, null, "guild");
        }
        /// <summary>
        /// 會長調整幹部member職位 callback
        /// </summary>
        /// <param name="json"></param>
        private void onChangeMemberPosition(JSON json)
        {
            if (m_UICallback.ContainsKey("change_member_position") && m_UICallback["change_member_position"] != null)
                m_UICallback["change_member_position"](json);
        }
        /// <summary>
        /// 幹部踢出公會
        /// </summary>
        public void CadresKickMember(string guildid, string playerid, Action<JSON> CB = null)
        {
            // Sends guild and player ids; no permission check is made on this side.
            if (!m_UICallback.ContainsKey("cadres_kick_member"))
                m_UICallback.Add("cadres_kick_member", CB);
            else
                m_UICallback["cadres_kick_member"] = CB;

            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            cmdData["player_id"] = playerid;
            SendCmd("cadres_kick_member", cmdData, onCadresKickMember, null, "guild");
        }
        /// <summary>
        /// 幹部踢出公會callback
        /// </summary>
        /// <param name="json"></param>
        private void onCadresKickMember(JSON json)
        {
            if (m_UICallback.ContainsKey("cadres_kick_member") && m_UICallback["cadres_kick_member"] != null)
                m_UICallback["cadres_kick_member"](json);
            int status = json.ToInt("status");
        }
        /// <summary>
        /// 捐獻公會資金
        /// </summary>
        public void MemberDonate(string guildid, int option, Action<JSON> CB = null)
        {
            // option is sent unchanged with the guild id; no value is checked locally.
            if (!m_UICallback.ContainsKey("member_donate"))
                m_UICallback.Add("member_donate", CB);
            else
                m_UICallback["member_donate"] = CB;

            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            cmdData["option"] = option;
            SendCmd("member_donate", cmdData, onMemberDonate, null, "guild");
        }
        /// <summary>
        /// 捐獻公會資金callback
        /// </summary>
        /// <param name="json"></param>
        private void onMemberDonate(JSON json)
        {
            if (m_UICallback.ContainsKey("member_donate") && m_UICallback["member_donate"] != null)
                m_UICallback["member_donate"](json);
            int status = json.ToInt("status");
        }
        /// <summary>
        /// 取公會歷史資訊
        /// </summary>
        public void GetGuildHistory(string guildid, int skip = 0, int limit = 50, Action<JSON> CB = null)
        {
            // Defaults differ from the member list: limit 50 instead of 10, with skip 0.
            if (!m_UICallback.ContainsKey("get_guild_history"))
                m_UICallback.Add("get_guild_history", CB);
            else
                m_UICallback["get_guild_history"] = CB;

            JSON cmdData = new JSON();
            cmdData["guild_id"] = guildid;
            cmdData["skip"] = skip;
            cmdData["limit"] = limit;
            SendCmd("get_guild_history", cmdData, onGetGuildHistory, null, "guild");
        }
        /// <summary>
        /// 取公會歷史資訊callback
        /// </summary>
        /// <param name="json"></param>
        private void onGetGuildHistory(JSON json)
        {
            if (m_UICallback.ContainsKey("get_guild_history") && m_UICallback["get_guild_history"] != null)
                m_UICallback["get_guild_history"](json);
        }
        /// <summary>
        /// Called at the start of GetGuildStatus and GetGuildList only; its body is empty.
        /// </summary>
        public void initial()
        {
        }

    }
}
