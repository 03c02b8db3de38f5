using Ark;
using UnityEngine;

namespace Arena
{
    /// <summary>
    /// Hub of the arena (slot race rooms): sends the arena commands and hands each reply to the
    /// window listening on the matching static event; during an arena game it keeps the seat
    /// (room id, seat sn), the arena balance and score, and ends the game when the balance or the
    /// time runs out. One lives for the whole session (DontDestroyOnLoad).
    /// Arena fields read from the start/spin/fever replies: data.arena_info {balance, score,
    /// is_finished, loading_tips[]}; the rest of arena_info goes to the top bar.
    /// </summary>
    public class ArenaCtrl : ArenaBase
    {
        public static ArenaCtrl s_monoRef = null;

        public static VoidJSONCallBack s_ReceiveLobby;
        public static VoidJSONCallBack s_ReceiveEnterRoom;
        public static VoidJSONCallBack s_ReceiveAllChampionList;
        public static VoidJSONCallBack s_ReceiveNewResult;
        public static VoidJSONCallBack s_ReceiveUserHistory;
        public static VoidJSONCallBack s_ReceiveLiveInfo;
        public static VoidExtraJSONCallBack s_ReceiveCollectArenaPrize;

        [HideInInspector] public string m_strEnterRoomID = string.Empty;
        [HideInInspector] public string m_strEnterSeatSn = string.Empty;
        /// <summary>Entry fee of the room being entered, set by the lobby before any popup opens.</summary>
        [HideInInspector] public CurrencyData m_EntryPriceData = new CurrencyData();

        /// <summary>Last champion list reply, read by the lobby winner board.</summary>
        [HideInInspector] public JSON m_ChampionListJson = null;

        private double m_dBalance = 0;
        private double m_dScore = 0;
        private double m_dUIScore = 0;
        private double m_dWinScore = 0;
        private int m_iRank = 0;
        private bool m_bIsGameFinished = false;
        private bool m_bIsTimesUp = false;
        private string[] m_LoadingTips = null;
        private JSON m_RoomInfoJson = null;
        private ArenaTopBar m_TopBar = null;
        private NumberAnimation m_ScoreNumber = null;
        private GameObject m_MsgObj = null;

        void Awake()
        {
            if (s_monoRef != null && s_monoRef != this)
            {
                Destroy(gameObject);
                return;
            }
            s_monoRef = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (s_monoRef == this)
            {
                s_monoRef = null;
            }
        }

        #region Lobby
        /// <summary>An empty hall id asks for the default hall.</summary>
        public void EnterArenaLobby(string _strCenterID)
        {
            JSON data = new JSON();
            if (!string.IsNullOrEmpty(_strCenterID))
            {
                data["center_id"] = _strCenterID;
            }
            Send(CMD.ENTER_ARENA_LOBBY, data, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Dispatch(s_ReceiveLobby, s, d, CMD.ENTER_ARENA_LOBBY));
        }

        /// <summary>The finished runs the player has not seen (data.new_event_count); each one whose prize waits
        /// (data.prize_list: room_id, seat_sn, rank, prize) gets its collect window.</summary>
        public void GetArenaNewResult()
        {
            Send(CMD.GET_ARENA_NEW_RESULT, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                Dispatch(s_ReceiveNewResult, s, d, CMD.GET_ARENA_NEW_RESULT);
                JSON data = s == ArkClient.ResultStatus.OK && d != null && GetErrorCode(d) == 0 ? d.ToJSON("data") : null;
                JSON[] prizes = data != null ? data.ToArray<JSON>("prize_list") : null;
                for (int i = 0; prizes != null && i < prizes.Length; i++)
                {
                    PopUpMessageCtrl.ShowGroupCompetitionReward("ArenaCollectPrizeWindow", prizes[i]);
                }
            });
        }

        public void GetArenaAllChampionList()
        {
            Send(CMD.GET_ARENA_ALL_CHAMPION_LIST, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                if (s == ArkClient.ResultStatus.OK && d != null && GetErrorCode(d) == 0)
                {
                    m_ChampionListJson = d.ToJSON("data");
                }
                Dispatch(s_ReceiveAllChampionList, s, d, CMD.GET_ARENA_ALL_CHAMPION_LIST);
            });
        }

        public void GetArenaUserHistory()
        {
            Send(CMD.GET_ARENA_USER_HISTORY, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Dispatch(s_ReceiveUserHistory, s, d, CMD.GET_ARENA_USER_HISTORY));
        }

        /// <summary>The lobby's enter callback checks the reply's status itself (GetErrorCode).</summary>
        public void EnterArenaRoom(string _strRoomID, int _iUseFreePass)
        {
            JSON data = new JSON();
            data["room_id"] = _strRoomID;
            data["use_free_pass"] = _iUseFreePass;
            Send(CMD.ENTER_ARENA_ROOM, data, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                if (s_ReceiveEnterRoom != null)
                {
                    s_ReceiveEnterRoom(s == ArkClient.ResultStatus.OK ? d : null);
                }
            });
        }

        /// <summary>Live rank of the seat being played (data.user.rank, kept for the finished window); the top bar checks the reply's status itself.</summary>
        public void GetArenaLiveInfo()
        {
            JSON data = new JSON();
            data["room_id"] = m_strEnterRoomID;
            data["seat_sn"] = m_strEnterSeatSn;
            Send(CMD.GET_ARENA_LIVE_INFO, data, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                if (s == ArkClient.ResultStatus.OK && d != null && GetErrorCode(d) == 0)
                {
                    m_iRank = d.ToJSON("data").ToJSON("user").ToInt("rank");
                }
                if (s_ReceiveLiveInfo != null)
                {
                    s_ReceiveLiveInfo(s == ArkClient.ResultStatus.OK ? d : null);
                }
            });
        }

        public void CollectPrize(string _strRoomID, string _strSeatSn)
        {
            JSON data = new JSON();
            data["room_id"] = _strRoomID;
            data["seat_sn"] = _strSeatSn;
            Send(CMD.COLLECT_ARENA_PRIZE, data, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                if (s != ArkClient.ResultStatus.OK || d == null || GetErrorCode(d) != 0)
                {
                    HandleErrorCode(d == null ? 999 : GetErrorCode(d), CMD.COLLECT_ARENA_PRIZE);
                    return;
                }
                if (s_ReceiveCollectArenaPrize != null)
                {
                    s_ReceiveCollectArenaPrize(d, e);
                }
            });
        }

        /// <summary>Forgets the seat of the last hall, so a new hall starts without a resumable room.</summary>
        public void CleanLobbyRecord()
        {
            m_strEnterRoomID = string.Empty;
            m_strEnterSeatSn = string.Empty;
            m_EntryPriceData = new CurrencyData();
        }

        public void ShowPlayerInfo(string _strUserID)
        {
            FriendData friendData = new FriendData();
            friendData.m_sFriendCode = _strUserID;
            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData);
        }
        #endregion

        #region Messages and errors
        /// <summary>status.id of a reply; 0 for a null reply (the caller then reports the missing data).</summary>
        public int GetErrorCode(JSON _reply)
        {
            if (_reply == null)
            {
                return 0;
            }
            JSON status = _reply.ToJSON("status");
            return status == null ? 0 : status.ToInt("id");
        }

        public void HandleErrorCode(int _iErrorCode, CMD _cmd)
        {
            Debug.LogError("[Arena] " + _cmd + " error " + _iErrorCode);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CMD_ERROR, _iErrorCode, null, _cmd), true);
        }

        /// <summary>A message with one button that calls _strFunc on _target (nothing when empty).</summary>
        public void ShowStringMsg(string _strMsg, GameObject _target, string _strFunc)
        {
            CloseAllMsg();
            if (_target != null && !string.IsNullOrEmpty(_strFunc))
            {
                m_MsgObj = PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _strMsg, _target, _strFunc, false, true);
            }
            else
            {
                m_MsgObj = PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _strMsg);
            }
        }

        public void CloseAllMsg()
        {
            if (m_MsgObj != null)
            {
                PopUpMessageCtrl.DestroyPopUpMessageMult(m_MsgObj);
                m_MsgObj = null;
            }
        }

        private void Dispatch(VoidJSONCallBack _event, ArkClient.ResultStatus _status, JSON _reply, CMD _cmd)
        {
            if (_status != ArkClient.ResultStatus.OK || _reply == null)
            {
                HandleErrorCode(999, _cmd);
                return;
            }
            int iErrorCode = GetErrorCode(_reply);
            if (iErrorCode != 0)
            {
                HandleErrorCode(iErrorCode, _cmd);
                return;
            }
            if (_event != null)
            {
                _event(_reply);
            }
        }
        #endregion

        #region Game
        /// <summary>Takes the seat and loads the machine; the loading host then sends ARENA_START_GAME.</summary>
        public void EnterGame(string _strGameID, string _strGameName, string _strSeatSn, string _strRoomID, JSON _roomJson)
        {
            CleanData();
            m_strEnterRoomID = _strRoomID;
            m_strEnterSeatSn = _strSeatSn;
            m_RoomInfoJson = _roomJson;
            DragonCtrl.s_sNowMachineID = _strGameID;
            DragonCtrl.s_sNowMachineName = _strGameName;
            DragonCtrl.State = DragonCtrl.DragonState.ARENA_LOBBY;
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine, true, string.Empty);
        }

        /// <summary>Clears the game state (not the seat) before a game is loaded.</summary>
        public void CleanData()
        {
            m_dBalance = 0;
            m_dScore = 0;
            m_dUIScore = 0;
            m_dWinScore = 0;
            m_iRank = 0;
            m_bIsGameFinished = false;
            m_bIsTimesUp = false;
            m_TopBar = null;
            m_ScoreNumber = null;
        }

        public void EnterGameAndStartToUpdateTopBarData(ArenaTopBar _topBar)
        {
            m_TopBar = _topBar;
            if (m_RoomInfoJson != null)
            {
                m_TopBar.SetRoomData(m_RoomInfoJson);
            }
            m_TopBar.SetInitData(m_strEnterRoomID, m_strEnterSeatSn);
        }

        public void CheckStartGameData(int _iStatus, JSON _data)
        {
            if (ReadGameData(_iStatus, _data, CMD.ARENA_START_GAME))
            {
                m_dUIScore = m_dScore;
                JSON arenaInfo = _data.ToJSON("arena_info");
                m_LoadingTips = arenaInfo.ToArray<string>("loading_tips");
                m_RoomInfoJson = arenaInfo;
                if (m_TopBar != null)
                {
                    m_TopBar.SetRoomData(arenaInfo);
                }
            }
        }

        public void ReceivedSpinCallback(int _iStatus, JSON _data)
        {
            ReadGameData(_iStatus, _data, CMD.ARENA_SPIN);
        }

        public void ReceivedFeverNextLevelCallback(int _iStatus, JSON _data)
        {
            ReadGameData(_iStatus, _data, CMD.ARENA_ENTER_FEVER_NEXT_LEVEL);
        }

        /// <summary>Balance and score from data.arena_info; the score gained is held until the win is shown.</summary>
        private bool ReadGameData(int _iStatus, JSON _data, CMD _cmd)
        {
            if (_iStatus != 0 || _data == null)
            {
                HandleErrorCode(_iStatus, _cmd);
                return false;
            }
            JSON arenaInfo = _data.ToJSON("arena_info");
            if (arenaInfo == null)
            {
                return false;
            }
            m_dBalance = arenaInfo.ToDouble("balance");
            double dScore = arenaInfo.ToDouble("score");
            if (dScore > m_dScore)
            {
                m_dWinScore += dScore - m_dScore;
            }
            m_dScore = dScore;
            m_bIsGameFinished = arenaInfo.ToBoolean("is_finished");
            return true;
        }

        /// <summary>The round is presented: true once the run is finished, so the machine stops its input and auto play.</summary>
        public bool ReceiveRoundPresend(JSON _data)
        {
            return m_bIsGameFinished;
        }

        public double GetBalance()
        {
            return m_dBalance;
        }

        public bool IsBalanceNotEnough(double _dBet)
        {
            return BaseFunc.CompareDouble(_dBet, m_dBalance, 3) > 0;
        }

        public bool GetIsGameFinished()
        {
            return m_bIsGameFinished;
        }

        public bool IsGameCannotSpin()
        {
            return m_bIsGameFinished || m_bIsTimesUp;
        }

        /// <summary>The score gained since the last call (then cleared).</summary>
        public double GetWinScore()
        {
            double dWin = m_dWinScore;
            m_dWinScore = 0;
            return dWin;
        }

        public double GetWinScoreNoClear()
        {
            return m_dWinScore;
        }

        /// <summary>The score the player can see now.</summary>
        public double GetUIScore()
        {
            return m_dUIScore;
        }

        /// <summary>The bar's score number (the bar counts its win number itself).</summary>
        public void SetScoreNumAni(NumberAnimation _scoreNumber, NumberAnimation _winNumber)
        {
            m_ScoreNumber = _scoreNumber;
            if (m_ScoreNumber != null)
            {
                m_ScoreNumber.SetNowNumber(m_dUIScore);
            }
        }

        public void ClearScoreNumAni()
        {
            m_ScoreNumber = null;
        }

        /// <summary>The machine starts counting the round's win (its bar counts it); a finished run with no win to count ends.</summary>
        public void ReceiveMainGameWinCountStarted(double _dWin)
        {
            if (m_bIsGameFinished && _dWin <= 0)
            {
                GameShowWinFinishCall();
            }
        }

        /// <summary>The win has been counted: the score shown catches up with the server's; a finished run (its last
        /// spin's win counted) shows its end.</summary>
        public void GameShowWinForCountEnd()
        {
            CatchUpScore();
            if (m_bIsGameFinished)
            {
                ShowGameFinished();
            }
        }

        private void CatchUpScore()
        {
            if (m_ScoreNumber != null)
            {
                m_ScoreNumber.SetTargetNumberWithAnumation(m_dScore);
            }
            m_dUIScore = m_dScore;
        }

        public void GameShowWinFinishCall()
        {
            CatchUpScore();
            if (m_bIsGameFinished || (m_dBalance <= 0 && m_dWinScore <= 0))
            {
                m_bIsGameFinished = true;
                ShowGameFinished();
            }
        }

        public void TimesUp()
        {
            m_bIsTimesUp = true;
            m_bIsGameFinished = true;
            ShowGameFinished();
        }

        /// <summary>Ends the player's run now and settles the seat.</summary>
        public void GiveUP()
        {
            JSON data = new JSON();
            data["room_id"] = m_strEnterRoomID;
            data["seat_sn"] = m_strEnterSeatSn;
            Send(CMD.ARENA_GIVE_UP, data, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                if (s != ArkClient.ResultStatus.OK || d == null || GetErrorCode(d) != 0)
                {
                    HandleErrorCode(d == null ? 999 : GetErrorCode(d), CMD.ARENA_GIVE_UP);
                    return;
                }
                m_bIsGameFinished = true;
                ShowGameFinished();
            });
        }

        private void ShowGameFinished()
        {
            JSON data = new JSON();
            data["room_id"] = m_strEnterRoomID;
            data["seat_sn"] = m_strEnterSeatSn;
            data["score"] = m_dScore;
            data["rank"] = m_iRank;
            JSON fee = new JSON();
            fee["ticket"] = m_EntryPriceData.m_dTicket;
            fee["gem"] = m_EntryPriceData.m_dGem;
            data["fee"] = fee;
            // Opened by its prefab name (PopUpMessage/ArenaGameFinishedWindow); the window reads score, rank (the last live
            // info's) and the room's entry fee (its re-entry price).
            PopUpMessageCtrl.ShowGroupCompetitionReward("ArenaGameFinishedWindow", data);
        }

        public void ToArenaLobby()
        {
            CloseAllMsg();
            DragonCtrl.State = DragonCtrl.DragonState.ARENA_LOBBY;
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Arena, true, string.Empty);
        }

        /// <summary>Tips the server sent for the loading page; null when none.</summary>
        public string[] GetLoadingTips()
        {
            return m_LoadingTips;
        }
        #endregion
    }
}
