/*
 * Runs one social table session inside a game for the registered TableController. Connect sets up
 * the lobby client and binds socket events, and JoinRoom opens the room. The join_table reply
 * marks the session connected and asks for the gift list, and that reply then lays out the seats.
 * m_bIsSocketConnect gates nearly every request and handler. m_bIsLeaveRoom and
 * m_bTimeoutDisconnect decide whether a socket close reconnects, and m_bIsReconnect keeps only one
 * reconnect pending. Other players' win notices trigger a red-envelope request, and the result is
 * stored per seat until the player clicks its icon.
 */
using TorvoVel;

using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LanlaRia;
using System;

namespace InGameCommunity
{
    public class InGameRoomSystem
    {

        #region Member
        /// <summary>
        /// Callback type for closing the gift window; SendGiftCallback always passes null to it.
        /// </summary>
        public delegate void CloseGiftWindow(JSON _data = null);
        /// <summary>
        /// Values of the "status" field in a send_gift reply; any other value matches no case in
        /// SendGiftCallback, so nothing happens, not even closing the gift window.
        /// </summary>
        public enum ERROR_CODE
        {
            OK = 0,
            SERVER_EXCEPTION = -1,
            SEND_GIFT_FAILED = -2,
            USER_BALANCE_NOT_ENOUGH = -8
        }

        /// <summary>
        /// Created on first access through Instance; the class is a plain object, so it is built
        /// with new rather than found in a scene.
        /// </summary>
        private static InGameRoomSystem _instance = null;

        /// <summary>
        /// Reference TableController class
        /// </summary>
        private TableController m_TableController;

        /// <summary>
        /// Record the state of join table
        /// </summary>
        private bool m_bIsSocketConnect = false;

        /// <summary>
        /// Starts true and is cleared only by JoinRoom; while it is true, a socket close never
        /// reconnects and RestartInGameTimer does nothing.
        /// </summary>
        bool m_bIsLeaveRoom = true;

        /// <summary>
        /// Record seat_info json
        /// </summary>
        private JSON m_SeatInfoData = null;

        /// <summary>
        /// Remembers a block requested through HandleTableSlideOut, so a table controller
        /// registered later gets the same state in RegisterTable.
        /// </summary>
        bool m_bBlockUIDisplay = false;

        /// <summary>
        /// Compared with greater-than in ReceiveJoinTable, so with 2 the counter passes at 0, 1 and
        /// 2 and three retries run; the fourth failure, at 3 &gt; 2, stops retrying.
        /// </summary>
        private int m_iMaxRetryTimes = 2;
        /// <summary>
        /// Set by TableDisconnect and cleared by JoinRoom; while set, SocketCloseCallback does not
        /// reconnect after a deliberate disconnect.
        /// </summary>
        bool m_bTimeoutDisconnect = false;

        /// <summary>
        /// Called to close the gift window
        /// </summary>
        public CloseGiftWindow OnCloseGiftWindow = null;

        /// <summary>
        /// Keeps at most one CoReConnect pending; cleared by every join_table reply and by each
        /// socket close.
        /// </summary>
        private bool m_bIsReconnect = false;
        private int m_iRetryTimes = 0;
        /// <summary>
        /// Seconds that InGameTimer waits; SetSeatTable overwrites it with the seat info's
        /// expire_time when that field is present.
        /// </summary>
        [Header("Timer Parameter")]
        [SerializeField]
        private float m_fTimeLimit = 300f;

        /// <summary>
        /// Handle of the running InGameTimer, kept so a restart or a stop can cancel it first.
        /// </summary>
        private Coroutine m_TimerCoroutine = null;
        #endregion

        #region Property
        public static InGameRoomSystem Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new InGameRoomSystem();
                return _instance;
            }
        }

        /// <summary>
        /// Check player is not join table 
        /// </summary>
        public bool IsSocketConnect
        {
            get
            {
                return m_bIsSocketConnect;
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Register table controller (generally, registration occurs in the TableController::Start() function)
        /// </summary>
        /// <param name="_tableController">Table controller</param>
        public void RegisterTable(TableController _tableController)
        {
            m_TableController = _tableController;
            // Replays a block that was set before this controller existed.
            if (m_bBlockUIDisplay)
            {
                m_TableController.SeatSlideInOrOutAndSetBlock(false);
            }
        }

        /// <summary>
        /// Register event from socket server or others
        /// </summary>
        private void RegisterCallback()
        {
            // Connect calls this on every connect, including each reconnect, so these handlers are
            // bound again every time.
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("seats_info", GetSeatInfo);

            GameClient.Instance.CollaborativeSystem.RegisterCallBack("update_gift_list", UpdateGiftInfo);

            GameClient.Instance.CollaborativeSystem.RegisterCallBack("send_gift", GetGiftInfo);

            GameClient.Instance.CollaborativeSystem.RegisterCallBack("update_emoticons", UpdateEmojiInfo);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("send_emoticon", GetEmojiInfo);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("notice_user_status", ReceiveNoticeUserStatus);

            GameClient.Instance.CollaborativeSystem.RegisterCallBack("socket_close", SocketCloseCallback);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("join_table", ReceiveJoinTable);
        }

        /// <summary>
        /// Does nothing while the app is paused or no table is registered. If the table was joined,
        /// it tears down the seats, leaves the table and stops the timer, as TableDisconnect does.
        /// It does not set m_bTimeoutDisconnect, so an unexpected close reconnects after 1 second
        /// unless the room was left or deliberately disconnected.
        /// </summary>
        void SocketCloseCallback(JSON data)
        {
            Debug.LogError("[InGameRoomSystem]SocketCloseCallback");
            if (m_TableController != null && !m_TableController.m_bAppPause)
            {
                if (m_bIsSocketConnect)
                {
                    if (m_TableController != null)
                    {
                        m_TableController.SeatSlideInOrOut(false);

                        m_SeatInfoData = null;
                        // Clean buttons
                        m_TableController.CleanTableInfo();
                    }
                    LobbyClient.Instance.LobbySystems.PlayTogetherSystem.LeaveTable();
                    StopInGameTimer();
                }
                m_bIsSocketConnect = false;
                // Cleared before the check below so the ReConnect call is not ignored because of
                // an earlier reconnect that never finished.
                m_bIsReconnect = false;
                if (!m_bIsLeaveRoom && !m_bTimeoutDisconnect)
                {
                    ReConnect(1f);
                }
            }
        }

        /// <summary>
        /// Schedules one reconnect and ignores further calls until the flag is cleared; a
        /// join_table reply or a socket close clears it.
        /// </summary>
        public void ReConnect(float fWaitTime = 1f)
        {
            if (m_bIsReconnect == true)
                return;
            m_bIsReconnect = true;
            Ark.ArkUtility.StartAsyncAndReturn(CoReConnect(fWaitTime));
        }

        /// <summary>
        /// Waits, then repeats Connect and JoinRoom; the connection is complete only when the
        /// join_table event later reaches ReceiveJoinTable.
        /// </summary>
        IEnumerator CoReConnect(float fWaitTime = 1f)
        {
            yield return new WaitForSeconds(fWaitTime);
            Connect();
            JoinRoom();
        }

        /// <summary>
        /// Get table controller by class
        /// </summary>
        /// <returns></returns>
        public TableController GetTableController()
        {
            if (m_TableController != null)
                return m_TableController;
            else
            {
                Debug.LogError("[InGameRoomSystem] Table Controller is null");
                return null;
            }
        }

        /// <summary>
        /// Initialize the lobby client and register the social server callbacks (we suggest that you call this function in slot started)
        /// </summary>
        public void Connect()
        {
            // Needs RegisterTable first. The first call clones the network client into the lobby
            // client and initialises it; later calls only refresh its token.
            if (m_TableController == null)
            {
                Debug.LogError("[InGameRoomSystem] Can not find table controller, please register the table controller before.");
                return;
            }

            if (LobbyClient.Instance.isLobbyClientinit == false)
            {
                LobbyClient.Instance.ArkClone(NetCnct.Instance.ArkClient, NetCnct.Instance.SocialServerUrl);
                LobbyClient.Instance.Init();
            }
            else
            {
                LobbyClient.Instance.RefreshToken(NetCnct.Instance.ArkClient);
            }

            RegisterCallback();
        }

        /// <summary>
        /// Does not mark the session connected itself; that waits for join_table. It requests the
        /// friend list, prepares the per-seat envelope store and clears both flags that block a
        /// reconnect.
        /// </summary>
        public void JoinRoom()
        {
            if (m_TableController == null)
            {
                Debug.LogError("[InGameRoomSystem] Can not find table controller, please register the table controller before.");
                return;
            }

            // Request Friend From Social
            LobbyClient.Instance.LobbySystems.PlayTogetherSystem.GetFriendList();
            if (m_RedEnvelopeJsons == null)
            {
                // One slot per seat id; GetRedEnvelopeCallback writes by seat id and
                // OnRedEnvelopeIconClick checks against this length.
                m_RedEnvelopeJsons = new JSON[6];
            }
            m_bIsLeaveRoom = false;
            m_bTimeoutDisconnect = false;
        }

        /// <summary>
        /// Acts only while connected. After TableDisconnect, it marks the room as left so that
        /// neither a socket close nor the timer reconnects, and it drops the gift-window callback
        /// and the stored envelopes.
        /// </summary>
        public void LeaveRoom()
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }
            TableDisconnect();
            if (m_TableController != null)
            {
                m_TableController.SeatSlideInOrOut(false);
            }
            OnCloseGiftWindow = null;
            m_RedEnvelopeJsons = null;
            m_bBlockUIDisplay = false;
            m_bIsLeaveRoom = true;
        }

        /// <summary>
        /// Leaves the table but not the room. m_bTimeoutDisconnect stops the following socket close
        /// from reconnecting, but a later RestartInGameTimer finds the room still joined and the
        /// socket not connected, so it calls ReConnect(1f).
        /// </summary>
        public void TableDisconnect()
        {
            if (!m_bIsSocketConnect)
                return;

            if (m_TableController != null)
            {
                m_TableController.SeatSlideInOrOut(false);

                // Clean seat info
                m_SeatInfoData = null;
                // Clean buttons
                m_TableController.CleanTableInfo();
            }

            LobbyClient.Instance.LobbySystems.PlayTogetherSystem.LeaveTable();
            StopInGameTimer();
            m_bIsSocketConnect = false;
            m_bTimeoutDisconnect = true;
        }

        /// <summary>
        /// Request emoji from social server (you can change _version parameteer to update emoji list)
        /// </summary>
        /// <param name="_version"></param>
        public void RequestEmojiListFromSocket(string _version)
        {
            // Outgoing requests are dropped silently until join_table has succeeded.
            if (!m_bIsSocketConnect)
            {
                return;
            }
            GameClient.Instance.CollaborativeSystem.UpdateEmoticonsList(_version);
        }

        public void RequestGiftListFromSocket(string _version)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }
            GameClient.Instance.CollaborativeSystem.UpdateGiftList(_version);
        }


        /// <summary>
        /// Send a emoji id to social server
        /// </summary>
        /// <param name="_userID">Action user</param>
        /// <param name="_emojiID">Emoji id</param>
        public void SendEmojiToSocket(string _userID, int _emojiID)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }

            // Sends the emoticon as kind "normal" with the id as a decimal string, so 7 is sent as
            // "7".
            GameClient.Instance.CollaborativeSystem.SendEmoticon("normal", _emojiID.ToString());
        }
        
        public void SendNoticeUserStatusToSocket(string _userID, string strWinStatus)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }
            // Upper-cases the input before matching, so "BigWin" becomes "big_win" and "FREE_GAME"
            // becomes "free_game"; any other value is sent unchanged, in its original case.
            switch (strWinStatus.ToUpper())
            {
                case "BIGWIN":
                    strWinStatus = "big_win";
                    break;
                case "MEGAWIN":
                    strWinStatus = "mega_win";
                    break;
                case "SUPERWIN":
                    strWinStatus = "super_win";
                    break;
                case "FREE_GAME":
                    strWinStatus = "free_game";
                    break;
            }

            GameClient.Instance.CollaborativeSystem.SendNoticeUserStatus(_userID, strWinStatus);

        }

        public void SendGiftToSocket(int _giftID, List<string> _receiver)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }

            // The gift id goes out as a string together with the receiver list; SendGiftCallback
            // handles the reply.
            GameClient.Instance.CollaborativeSystem.SendGift(_receiver, _giftID.ToString(), SendGiftCallback);
        }

        public void PauseGame()
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }

            GameClient.Instance.CollaborativeSystem.PauseGame(PauseGameCallback);
        }

        public void PauseGameCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {

        }

        public void ProceedGame()
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }

            GameClient.Instance.CollaborativeSystem.ProceedGame(ProceedGameCallback);
        }

        public void ProceedGameCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {

        }

        /// <summary>
        /// Every outcome closes the gift window; a missing reply or missing request data closes it
        /// and stops there. On OK, the gem and coin totals from user_info replace the local values,
        /// the coin bank is redrawn, and the gift animation plays with the local user as sender. A
        /// balance shortage also opens the gem store.
        /// </summary>
        private void SendGiftCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            if (json == null)
            {
                Debug.LogError("[InGameRoomSystem] Send Gift Callback : json is null");
                if (OnCloseGiftWindow != null)
                {
                    OnCloseGiftWindow(null);
                }
                return;
            }

            if (cmd_json == null)
            {
                Debug.LogError("[InGameRoomSystem] Send Gift Callback : cmd_json is null");
                if (OnCloseGiftWindow != null)
                {
                    OnCloseGiftWindow(null);
                }
                return;
            }

            // The status comes from the reply's data object, while the item type and the intended
            // receivers come from the request's data in cmd_json.
            JSON l_RecvJSON = json.ToJSON("data");
            switch (l_RecvJSON.ToInt("status"))
            {
                case (int)ERROR_CODE.SERVER_EXCEPTION:
                case (int)ERROR_CODE.SEND_GIFT_FAILED:

                    if (OnCloseGiftWindow != null)
                    {
                        OnCloseGiftWindow(null);
                    }
                    break;
                case (int)ERROR_CODE.USER_BALANCE_NOT_ENOUGH:
                    if (OnCloseGiftWindow != null)
                    {
                        OnCloseGiftWindow(null);
                    }
                    OpenBuyGemWindow();
                    break;
                case (int)ERROR_CODE.OK:
                    {
                        // Reset Panel...
                        if (OnCloseGiftWindow != null)
                        {
                            OnCloseGiftWindow(null);
                        }

                        JSON l_SendJSON = cmd_json.ToJSON("data");
                        int _iItemType = l_SendJSON.ToInt("item_type");
                        // Gem number
                        JSON l_User_Info = l_RecvJSON.ToJSON("user_info");
                        if (l_User_Info.fields.ContainsKey("gem"))
                        {
                            double gemnum = l_User_Info.ToDouble("gem");
                            UserData.Instance.m_dGemNum = gemnum;
                        }

                        if (l_User_Info.fields.ContainsKey("coin"))
                        {
                            double coinnum = l_User_Info.ToDouble("coin");
                            UserData.Instance.m_dCoinNum = coinnum;
                            TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
                        }

                        // Receiver
                        string[] _arrReceiver = l_RecvJSON.ToArray<string>("receive");
                        string[] _arrSendTarget = l_SendJSON.ToArray<string>("receive");


                        // Example: a gift sent to 3 players that the server delivered to 2 calls
                        // ShowGiftNotify(2, itemType).
                        if (_arrReceiver.Length != _arrSendTarget.Length)
                        {
                            m_TableController.ShowGiftNotify(_arrReceiver.Length, _iItemType);
                        }

                        string l_sSenderArkID = UserData.Instance.m_sArkID;

                        // Start Animation
                        m_TableController.PlaySendGiftAnimation(_iItemType, l_sSenderArkID, _arrReceiver);
                    }
                    break;
            }
        }

        /// <summary>
        /// Deal join table event from social server
        /// </summary>
        /// <param name="_data">Social Json data</param>
        private void ReceiveJoinTable(JSON _data)
        {
            // A null payload means the join failed; it is retried after 3 seconds until the retry
            // limit is passed.
            if (_data == null)
            {
                // For retry connect
                if (m_iRetryTimes > m_iMaxRetryTimes)
                {
                    Debug.LogError("[InGameRoomSystem]Retry Connect max times, finished");
                    return;
                }
                m_iRetryTimes++;
                // Cleared so ReConnect does not ignore this call while the previous attempt is
                // still marked pending.
                m_bIsReconnect = false;
                ReConnect(3f);
                return;
            }

            // A successful join resets the retry count. It asks for the whole gift list with
            // version "0", and UpdateGiftInfo lays out the seats once that list arrives.
            m_bIsSocketConnect = true;
            m_iRetryTimes = 0;
            m_bIsReconnect = false;
            // Request Gift
            RequestGiftListFromSocket("0");

        }

        /// <summary>
        /// Deal with the event when get seats info  from social server
        /// </summary>
        /// <param name="_data">Social Json data</param>
        private void GetSeatInfo(JSON _data)
        {
            // Always stores the latest seat data, but applies it only once gift info is loaded;
            // otherwise UpdateGiftInfo applies it later through SetSeatTable.
            m_SeatInfoData = _data;
            if (m_TableController.m_bIsGiftInfoLoad)
                SetSeatTable();
        }

        private void SetSeatTable()
        {
            if (m_SeatInfoData != null)
            {
                m_TableController.SetTableInfo(m_SeatInfoData);
                if (m_SeatInfoData.fields.ContainsKey("expire_time"))
                {
                    // The expire_time value is taken as seconds for the next InGameTimer run; one
                    // already running keeps its old wait.
                    m_fTimeLimit = (float)m_SeatInfoData.ToDouble("expire_time");
                }
            }
        }

        /// <summary>
        /// Deal with the event when get info about emoji info from social server
        /// </summary>
        /// <param name="_data">Emoji data (for each player)</param>
        private void UpdateEmojiInfo(JSON _data)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }
        }
        /// <summary>
        /// Deal with the event when get info about gift info from social server
        /// </summary>
        /// <param name="_data">Gift data (for each player)</param>
        private void UpdateGiftInfo(JSON _data)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }
            // The payload is replaced by its inner data object before its status is read.
            _data = _data.ToJSON("data");
            int status = _data.ToInt("status");
            // A non-zero status clears the table's gift info; success stores it and then applies
            // any seat data that arrived first.
            if (status != 0)
            {
                Debug.LogError("[InGameRoomSystem] Update Gift Info Status Error : " + status);
                m_TableController.SetGiftInfo(null);
            }
            else
            {
                m_TableController.SetGiftInfo(_data);
                // Temporary Solution
                SetSeatTable();
            }

        }

        /// <summary>
        /// Deal with the event when get a emoji information from other players
        /// </summary>
        /// <param name="_data">Emoji data</param>
        private void GetEmojiInfo(JSON _data)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }

            // The emoticon id arrives as a string and is parsed below; an id that is not numeric
            // is only logged.
            string send_user_ark_id = _data.ToString("user_id");
            string emoji_unity_id = _data.ToString("id");

            // Check yourself data arrive
            if (send_user_ark_id == UserData.Instance.m_sArkID)
            {
                return;
            }

            int seat_id = m_TableController.GetSeatIDByUser(send_user_ark_id);

            int emoji_id = -1;
            if (int.TryParse(emoji_unity_id, out emoji_id))
            {
                m_TableController.ShowEmoji(seat_id, emoji_id);
            }
            else
            {
                Debug.LogError("[InGameRoomSystem] send_emoticon \"id\" is undefined :  " + emoji_unity_id);
            }


        }

        /// <summary>
        /// Deal with the event when get a gift info (who, what) from other players
        /// </summary>
        /// <param name="_data">Gift data</param>
        private void GetGiftInfo(JSON _data)
        {
            if (!m_bIsSocketConnect)
            {
                return;
            }

            // Gifts sent by the local user are skipped, because SendGiftCallback already plays
            // their animation; without this check they would play twice.
            string[] _arrReceiver = _data.ToArray<string>("receive");
            string send_user_ark_id = _data.ToString("send");
            int _iItemType = _data.ToInt("item_type");
            // Check yourself data arrive
            if (send_user_ark_id == UserData.Instance.m_sArkID)
            {
                return;
            }

            m_TableController.PlaySendGiftAnimation(_iItemType, send_user_ark_id, _arrReceiver);
        }

        public void OpenBuyGemWindow()
        {
            // Opens the buy panel on its gem page and logs that the gem store was opened from the
            // game.
            JSON json = new JSON();
            json["page"] = "gem";

            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, json, true);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TRIGGER_GEMSTORE_ON_GEMGAME, string.Empty, string.Empty, false);
        }

        public void PlaySound(string name)
        {
            if (m_TableController != null)
                m_TableController.AudioManager.PlaySound(name, true, false);
        }

        /// <summary>
        /// Restart the in-game room timer
        /// </summary>
        public void RestartInGameTimer()
        {
            // Does nothing once the room is left. If the room is joined but the socket is down, it
            // reconnects instead of starting a timer. Otherwise it cancels any running timer and
            // starts a new one.
            if (m_bIsLeaveRoom)
            {
                return;
            }

            if (!m_bIsSocketConnect)
            {
                ReConnect(1f);
                return;
            }

            if (m_TimerCoroutine != null)
            {
                Ark.ArkUtility.StopAsyncByCoroutine(m_TimerCoroutine);
            }
            m_TimerCoroutine = Ark.ArkUtility.StartAsyncAndReturn(InGameTimer());

        }

        public void StopInGameTimer()
        {
            if (m_TimerCoroutine != null)
            {
                Ark.ArkUtility.StopAsyncByCoroutine(m_TimerCoroutine);
                m_TimerCoroutine = null;
            }
        }

        /// <summary>
        /// After m_fTimeLimit seconds (300 by default), if the table UI is hidden, it starts over
        /// through RestartInGameTimer. If the UI is shown, it shows the room reminder and starts no
        /// new timer.
        /// </summary>
        IEnumerator InGameTimer()
        {
            yield return new WaitForSeconds(m_fTimeLimit);
            if (!m_TableController.IsUIDisplay())
            {
                RestartInGameTimer();
            }
            else
            {
                PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.InGame_Room_Remind_Msg, null, false, true, false);

            }
        }

        #endregion




        #region My properties
        public JSON[] m_RedEnvelopeJsons;
        #endregion


        /// <summary>
        /// Needs a non-empty payload and a table whose gift info is loaded. win_status is matched
        /// without regard to case, and unknown values are ignored.
        /// </summary>
        public void ReceiveNoticeUserStatus(JSON _data)
        {
            if (_data == null || _data.fields.Count == 0)
            {
                Debug.LogError("ReceiveNoticeBigWin no trigger user data");
                return;
            }

            if (m_TableController == null || !m_TableController.m_bIsGiftInfoLoad)
            {
                Debug.LogError("[InGameRoomSystem]ReceiveNoticeUserStatus m_TableController not ready");
                return;
            }

            string _strTriggerUserArkId = _data.ToString("trigger_user");
            string _strStatusType = _data.ToString("win_status");
            var _awardType = AwardType.NONE;
            switch (_strStatusType.ToUpper())
            {
                case "BIG_WIN":
                    _awardType = AwardType.BIG_WIN;
                    break;
                case "MEGA_WIN":
                    _awardType = AwardType.MEGA_WIN;
                    break;
                case "SUPER_WIN":
                    _awardType = AwardType.SUPER_WIN;
                    break;
                case "FREE_GAME":
                    _awardType = AwardType.FREE_GAME;
                    break;
            }
            if (_awardType != AwardType.NONE)
            {
                // Shows the award at the trigger user's seat for every recognised type, except a
                // free game won by the local user.
                if (_awardType != AwardType.FREE_GAME || (_awardType == AwardType.FREE_GAME && _strTriggerUserArkId != UserData.Instance.m_sArkID))
                {
                    m_TableController.ShowAwardPerform(m_TableController.GetSeatIDByUser(_strTriggerUserArkId), (int)_awardType);
                }
                // Red envelopes are requested only for big, mega and super wins by other players.
                // Example: another player's "mega_win" preloads the ad and sends win_type
                // "mega_win".
                if (_strTriggerUserArkId != UserData.Instance.m_sArkID && _awardType != AwardType.FREE_GAME)
                {
                    LoadRedEnvelopeAD(false);
                    SendGetRedEnvelope(_strTriggerUserArkId, _strStatusType);
                }
            }
        }

        /// <summary>
        /// Returns early if the video popup is already open, unless bCloseCallback is true. It
        /// requests a rewarded video only when none is loaded.
        /// </summary>
        public void LoadRedEnvelopeAD(bool bCloseCallback = false)
        {
            if (PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.SocialPanelMessageType.JALRINEX_VIDEO.ToString()) != null && !bCloseCallback)
            {
                return;
            }
            if (AdBanner.Instance != null && !AdBanner.Instance.IsAdLoaded())
            {
                AdBanner.Instance.RequestRewardBasedVideo(AdBanner.UnitKind.Taco);
            }
        }

        /// <summary>
        /// The win type is sent exactly as it arrived in the notice, together with the device
        /// language and the current pay type.
        /// </summary>
        private void SendGetRedEnvelope(string _strTriggerUser, string _strStatusType)
        {
            JSON l_reqJSON = new JSON();
            l_reqJSON["trigger_user"] = _strTriggerUser;
            l_reqJSON["win_type"] = _strStatusType;
            l_reqJSON["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);

            l_reqJSON["pay_type"] = BuyCtrl.Instance.m_sPayType;
            NetCnct.Instance.SendCmd(CMD.GET_RED_ENVELOPE, l_reqJSON, GetRedEnvelopeCallback, CmdData.LEVEL.IGNORE, 0f);
        }

        /// <summary>
        /// A status id above 0 is logged and the reply is dropped. Only available envelopes of type
        /// "free_gift" or "sale" are kept, and only when the trigger user has a seat. They are
        /// stored at that seat's index and its icon is shown.
        /// </summary>
        private void GetRedEnvelopeCallback(string arkType, Ark.ArkClient.ResultStatus arkStatus, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (arkStatus == Ark.ArkClient.ResultStatus.SUCCESS)
            {
                if (arkData != null && arkData.fields.Count > 0)
                {
                    JSON l_jsonStatus = arkData.ToJSON("status");
                    if (l_jsonStatus != null && l_jsonStatus.ToInt("id") > 0)
                    {
                        Debug.LogError("[InGameRoomSystem]GetRedEnvelopeCallback id:" + l_jsonStatus.ToInt("id") + " msg:" + l_jsonStatus.ToString("msg"));
                        return;
                    }

                    JSON l_jsonData = arkData.ToJSON("data");
                    if (l_jsonData != null && l_jsonData.fields.Count > 0)
                    {
                        if (l_jsonData.ToBoolean("available"))

                        {
                            if (l_jsonData.ToString("type") == "free_gift" || l_jsonData.ToString("type") == "sale")
                            {
                                // Create Red Envelope sign for seat.
                                string _strTriggerUser = l_jsonData.ToString("trigger_user");
                                if (!string.IsNullOrEmpty(_strTriggerUser))
                                {
                                    int seat_id = m_TableController.GetSeatIDByUser(_strTriggerUser);
                                    // -1 means the trigger user is not seated at this table.
                                    if (seat_id != -1)
                                    {
                                        m_RedEnvelopeJsons[seat_id] = l_jsonData;
                                        m_TableController.ShowRedEnvelope(seat_id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the stored envelope for the clicked user's seat and returns when the user has
        /// no seat or the seat is outside the store. A "free_gift" with ad_avalible opens the video
        /// popup; one without it is claimed at once. A "sale" envelope opens the sale window, and
        /// any other type is logged.
        /// </summary>
        public void OnRedEnvelopeIconClick(string strUserID)
        {
            int _iSeatID = m_TableController.GetSeatIDByUser(strUserID);
            JSON _data = null;
            if (_iSeatID == -1 || _iSeatID >= m_RedEnvelopeJsons.Length)
                return;

            _data = m_RedEnvelopeJsons[_iSeatID];

            string strEnvelopeType = _data.ToString("type");
            if (strEnvelopeType == "free_gift")
            {

                if (_data.ToBoolean("ad_avalible"))
                {
                    GameObject l_popUpObj = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.JALRINEX_VIDEO, _data);
                    jalriNexVideoPopupMsg l_popUpMsg = l_popUpObj.GetComponent<jalriNexVideoPopupMsg>();
                    l_popUpMsg.InitData(_data);
                }
                else
                {
                    Vector2 _vec2Target = m_TableController.GetCoinFlyPosBySeat(_iSeatID);
                    // Vector2.zero is taken to mean no coin-fly position, so the claim is sent
                    // without fly data.
                    if (_vec2Target != Vector2.zero)
                    {
                        JSON _flyData = new JSON();
                        _flyData["x"] = _vec2Target.x;
                        _flyData["y"] = _vec2Target.y;
                        _flyData["seat"] = _iSeatID;
                        // The position and seat are sent as the request's "extra" object;
                        // GetFreeRedEnvelopeCallback reads x, y and seat from an "extra" object in
                        // extraLocalData.
                        CollectRedEnvelopeReward(false, _data.ToDouble("value"), GetFreeRedEnvelopeCallback, _flyData);
                    }
                    else
                    {
                        CollectRedEnvelopeReward(false, _data.ToDouble("value"), GetFreeRedEnvelopeCallback);
                    }
                }
            }
            else if (strEnvelopeType == "sale")
            {
                GameObject l_popUpObj = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.RED_ENVELOPE_SALE_WINDOW, _data);
            }
            else
            {
                Debug.LogError("[CreateFlashSalePage]  ReSalePageCtrl is null");
                return;
            }
        }

        /// <summary>
        /// A status id above 0 logs the error and closes all popups. A positive value is applied
        /// only when the top bar's coin symbol exists: coins fly from the seat to that symbol, the
        /// seat shows the amount, and the value is added to the top bar and to the local coin
        /// total.
        /// </summary>
        public void GetFreeRedEnvelopeCallback(string arkType, Ark.ArkClient.ResultStatus arkStatus, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (arkStatus == Ark.ArkClient.ResultStatus.SUCCESS)
            {
                if (arkData != null)
                {
                    JSON l_jsonStatus = arkData.ToJSON("status");
                    if (l_jsonStatus != null && l_jsonStatus.ToInt("id") > 0)
                    {
                        Debug.LogError("[InGameRoomSystem]GetFreeRedEnvelopeCallback error id:" + l_jsonStatus.ToInt("id") + " msg:" + l_jsonStatus.ToString("msg"));

                        PopUpMessageCtrl.DestroyAllPopUpMessage();
                        return;
                    }

                    JSON l_jsonData = arkData.ToJSON("data");
                    // Data value should be amounts of coins getting from red envelope
                    double dvalue = l_jsonData.ToDouble("value");
                    if (dvalue > 0 && MonoSingleton<TopBarMainRoot>.Instance != null && MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform() != null)
                    {
                        if (extraLocalData != null)
                        {
                            JSON l_extra = extraLocalData.ToJSON("extra");
                            if (l_extra != null)
                            {
                                float _x = l_extra.ToFloat("x");
                                float _y = l_extra.ToFloat("y");
                                Vector2 _v2_RandomStartPos = new Vector2(_x, _y);
                                // Start and intermediate positions are the same point, so the
                                // coins fly straight from the seat.
                                Vector2 _v2_RandomPos = new Vector2(_x, _y);
                                // To positive target position.
                                Vector2 _v2_target = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);
                                CoinFly.Begin(1, _v2_RandomStartPos, _v2_RandomPos, _v2_target);
                                int seatId = l_extra.ToInt("seat");
                                m_TableController.ShowShowFreeCoin(seatId, dvalue);
                            }

                        }
                        TopBarManager.MonoRef.UpdateCoinAdd(dvalue);
                        UserData.Instance.m_dCoinNum += dvalue;

                    }

                }
                else
                {
                    Debug.Log("[GetFreeRedEnvelopeCallback]  arkData is null", Debug.PrintLevel.all);
                }

            }
        }

        /// <summary>
        /// Sends the ad-watched flag and the reward value; "extra" is added only when fly data is
        /// given.
        /// </summary>
        public void CollectRedEnvelopeReward(bool bWatchAd, double dRewardValue, Ark.ArkClient.ArkCallback callback, JSON extraData = null)
        {
            JSON l_reqJSON = new JSON();
            l_reqJSON["ad_watched"] = bWatchAd;
            l_reqJSON["value"] = dRewardValue;
            if (extraData != null)
            {
                l_reqJSON["extra"] = extraData;
            }
            NetCnct.Instance.SendCmd(CMD.GET_FREE_RED_ENVELOPE, l_reqJSON, callback, CmdData.LEVEL.NOMRAL, 0f);
        }


        public void HandleTableBtnEnable(bool bEnable)
        {
            if (m_TableController != null)
                m_TableController.ControlButtonCollider(bEnable);
        }

        public void HandleTableSlideOut(bool bEnable, bool bUpdateBlock)
        {
            // With bUpdateBlock, the state is recorded and the block is applied; without it, any
            // recorded block is cleared and the seats only slide. Example: (true, true) records a
            // block, while (true, false) records none.
            m_bBlockUIDisplay = bUpdateBlock ? bEnable : false;
            if (m_TableController != null)
                if (bUpdateBlock)
                    m_TableController.SeatSlideInOrOutAndSetBlock(bEnable);
                else
                    m_TableController.SeatSlideInOrOut(bEnable);
        }
    }
}
