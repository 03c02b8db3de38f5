/*
 * Builds and runs the six-seat table shown over a game. Awake creates the seats for the current
 * screen orientation and a child gift-sending controller. Server data then arrives through
 * SetGiftInfo (the gift catalogue) and SetTableInfo (who sits where). m_SeatAry and m_UserIDSeat
 * are parallel arrays indexed by seat number, and after SetTableInfo the last index holds the
 * local player, so lookups by user ID go through m_UserIDSeat. Seats slide in only once a table ID
 * is set, the socket is connected and no block is active; the first completed slide-in hands the
 * seats to the gift controller.
 */
namespace InGameCommunity
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using TorvoVel;

    /// <summary>
    /// 管理玩家之間的組件
    /// </summary>
    public class TableController : MonoBehaviour
    {
        ///<summary>
        ///座位上座物件
        ///</summary>
        [SerializeField]
        private GameObject m_SeatPrefab;
        [SerializeField]
        private GameObject m_SendGiftControllerPrefab;

        /// <summary>
        /// 用來檢查是否關閉其他選單的透明Panel
        /// </summary>
        [SerializeField]
        private BoxCollider m_BackgroundBlock;

        /// <summary>
        /// 左側座位容器
        /// </summary>
        [SerializeField]
        private UIAnchor m_AnchorLeft;

        /// <summary>
        /// 右側座位容器
        /// </summary>
        [SerializeField]
        private UIAnchor m_AnchorRight;

        /// <summary>
        /// 表情符號容器
        /// </summary>
        [SerializeField]
        private EmojiPicker m_EmojiPicker;

        /// <summary>
        /// 比倍連勝通知
        /// </summary>
        [SerializeField]
        private SendGiftNotify m_SendGiftNotify;

        [SerializeField]
        private AudioCtrlManager m_AudioManager;
        //=============================
        public delegate void OnClickBackgroundEvent();
        private OnClickBackgroundEvent OnClickBGFunc;

        /// <summary>
        /// Captured once when the component is constructed; methods that read
        /// InGameRoomSystem.Instance directly get whatever instance exists at call time.
        /// </summary>
        private InGameRoomSystem m_InGameRoomSystem = InGameRoomSystem.Instance;

        //管理送禮的獨立物件
        private SendGiftController m_SendGiftController;

        //紅包桌次ID
        private string m_TableID = string.Empty;
        //座位物件陣列
        private Seat[] m_SeatAry = new Seat[6];
        //座位與錶演者ID對應表
        private string[] m_UserIDSeat = new string[6];

        //情緒圖示的位置移動方法
        private TweenPosition m_EmojiPickerTP;

        //禮物資訊資料字典
        private Dictionary<int, GiftData> m_GiftDataDict = new Dictionary<int, GiftData>();
        /// <summary>
        /// Kept alongside m_GiftDataDict so CreateGiftDataCopy can build fresh GiftData objects
        /// from the raw entries instead of handing out the dictionary's shared ones.
        /// </summary>
        private JSON m_GiftJsonInfo;//從Socket取得的禮物json資訊
        /// <summary>
        /// Set true by SetGiftInfo and reset by CleanTableInfo, which leaves the loaded catalogue
        /// itself in place.
        /// </summary>
        public bool m_bIsGiftInfoLoad = false;

        //在座位動畫結束前檢查在座位動畫結束之後是否有關閉情緒圖示鍵
        private bool m_bBlockUIDisplay = false;
        //是否為座位動畫完成
        private bool m_bIsSlideIn = false;

        /// <summary>
        /// Becomes true the first time a slide-in finishes while the seats are still shown; nothing
        /// here resets it, so the gift controller is initialised once per component.
        /// </summary>
        private bool m_bIsSeatReady = false;

        public AudioCtrlManager AudioManager
        {
            get { return m_AudioManager; }
        }

        /// <summary>
        /// 設定桌上玩家資訊，測試用
        /// </summary>
        /// <param name="_data"></param>
        public void SetTableInfo_Test(JSON _data)
        {
            // Registers this table and leaves any current room before filling the seats from
            // _data, then starts the endless random-effect loop.
            m_InGameRoomSystem.RegisterTable(this);
            m_InGameRoomSystem.LeaveRoom();
            SetTableInfo(_data);
            StartCoroutine(SetDemo());
        }

        /// <summary>
        /// Loops forever, firing random seat effects with a one-to-five second pause between each;
        /// integer Random.Range excludes its upper bound, so seats 0–4 are picked and seat 5 is
        /// never used. Nothing in this class stops it, so it runs until Unity stops this
        /// component's coroutines.
        /// </summary>
        IEnumerator SetDemo()
        {
            while(true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(3.0f, 5.0f));
                ShowAwardPerform(UnityEngine.Random.Range(0, 5), UnityEngine.Random.Range(0, 4));
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
                ShowEmoji(UnityEngine.Random.Range(0, 5), UnityEngine.Random.Range(0, 10));
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
                m_SendGiftController.Play(UnityEngine.Random.Range(0, 9), UnityEngine.Random.Range(0, 5), UnityEngine.Random.Range(0, 5), 10, true);
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
                ShowRedEnvelope(UnityEngine.Random.Range(0, 5));
            }
        }


        /// <summary>
        /// 在Awake中呼叫，做出六個座位
        /// </summary>
        private void Awake()
        {
            // Fetched before the seats are built because InitializeEmojiPickerTweenPos, called
            // from both seat-creation methods, configures this tween.
            m_EmojiPickerTP = m_EmojiPicker.GetComponent<TweenPosition>();
            if(ScreenCtrl.Instance.IsScreenPortrait)
            {
                CreateSeatForPortrait();
            }
            else
            {
                CreateSeatForLandscape();
            }

            // Parented to the table at its origin; the controller receives the seats only later,
            // in SeatsReady.
            GameObject l_SendGiftControllerGO = GameObject.Instantiate(m_SendGiftControllerPrefab.gameObject);
            l_SendGiftControllerGO.transform.parent = transform;
            l_SendGiftControllerGO.transform.localPosition = Vector3.zero;
            l_SendGiftControllerGO.transform.localScale = Vector3.one;
            m_SendGiftController = l_SendGiftControllerGO.GetComponent<SendGiftController>();

            m_bIsSlideIn = false;
        }

        /// <summary>
        /// 當有此物件被摧毀時，最後必須呼叫InGameRoomSystem的LeaveRoom方法做一些收尾動作
        /// </summary>
        private void OnDestroy()
        {
            InGameRoomSystem.Instance.LeaveRoom();
        }

        /// <summary>
        /// 遊戲暫停時呼叫
        /// </summary>
        /// <param name="bPause"></param>

        public bool m_bAppPause = false;//app是否呈現在背景
        /// <summary>
        /// Pausing pauses the room whenever an instance exists; resuming continues only when the
        /// community switch is on, calling ReConnect(1f) when the lobby socket client is null and
        /// ProceedGame otherwise.
        /// </summary>
        private void OnApplicationPause( bool bPause )
        {
            m_bAppPause = bPause;
            if (bPause)
            {
                if (InGameRoomSystem.Instance != null)
                {
                    InGameRoomSystem.Instance.PauseGame();
                }
            }
            else
            {
                if (InGameCommunityCtrl.Instance != null
                    && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
                {
                    if (InGameRoomSystem.Instance != null)
                    {
                        if(LobbyClient.Instance.LobbySystems.PlayTogetherSystem.lobby_socketClient == null)
                        {
                            InGameRoomSystem.Instance.ReConnect(1f);
                        }
                        else
                        {
                            InGameRoomSystem.Instance.ProceedGame();
                        }
                    }
                }
            }
        }

        //==============public==================

        /// <summary>
        /// 清空桌次資訊
        /// </summary>
        public void CleanTableInfo()
        {
            // Seat user IDs become empty strings here, whereas SetTableInfo marks empty seats with
            // null; GetSeatIDByUser tells the two apart.
            m_TableID = string.Empty;
            m_bIsGiftInfoLoad = false;
            for (int i = 0; i < m_SeatAry.Length; i++)
            {
                m_SeatAry[i].SetPlayerEmpty(true);
                m_SeatAry[i].CloseMenu();
                m_UserIDSeat[i] = string.Empty;
            }
        }

        /// <summary>
        /// 使用json分發桌次資訊至座位
        /// </summary>
        /// <param name="_data"></param>
        public void SetTableInfo(JSON _data)
        {
            // Portrait shrinks the left anchor, which holds all six portrait seats, to 85%;
            // landscape on a pad-sized screen pushes the side anchors out to x = -450 and 460.
            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                m_AnchorLeft.transform.localScale = Vector3.one * 0.85f;
            }

            if (!ScreenCtrl.Instance.IsScreenPortrait && BaseFunc.IsPadScale)
            {
                if (m_AnchorLeft != null)
                {
                    m_AnchorLeft.transform.localPosition = new Vector3(-450f, 0f, 0f);
                }
                if (m_AnchorRight != null)
                {
                    m_AnchorRight.transform.localPosition = new Vector3(460f, 0f, 0f);
                }
            }

            // _data must hold table_id and a seats object whose keys are seat indexes 0–5;
            // int.Parse throws on a non-numeric key, and a number outside that range overruns
            // m_SeatAry.
            m_TableID =    _data.ToString("table_id");
            JSON l_SeatsJSON = _data.ToJSON("seats");

            //是自己 -> 就不用改變其他玩家的資訊
            JSON l_PlayerJSON = null;
            // The local player and the occupant of the last seat are held back instead of placed.
            // The last seat is reserved for the local player, and its occupant is moved into the
            // local player's server seat.
            int l_iSelfSeatIdx = -1;
            List<GiftData> l_PlayerExpiredGiftList = new List<GiftData>();

            //是老闆 -> 有可能會在聊天室
            JSON l_BossJson = null;
            string l_sBossUserID = string.Empty;
            List<GiftData> l_BossExpiredGiftList = new List<GiftData>();

            //可能會有沒有使用到座位的物件
            foreach (KeyValuePair<string, object> l_Pair in l_SeatsJSON.fields)
            {
                JSON l_PlayerOrBossJSON = (JSON)l_Pair.Value;
                int l_iSeat = int.Parse(l_Pair.Key);
                if (l_PlayerOrBossJSON != null)
                {
                    string l_sUserID = l_PlayerOrBossJSON.ToString("user_id");
                    // Flattens nickname, levels, third-party info and country out of extra_data
                    // onto the seat record and then drops extra_data, so the JSON handed to
                    // SetPlayerInfo carries them at top level.
                    l_PlayerOrBossJSON["nickname"] = l_PlayerOrBossJSON.ToJSON("extra_data").ToString("nickname");
                    l_PlayerOrBossJSON["game_level"] = l_PlayerOrBossJSON.ToJSON("extra_data").ToInt("game_level");
                    l_PlayerOrBossJSON["vip_level"] = l_PlayerOrBossJSON.ToJSON("extra_data").ToInt("vip_level");
                    l_PlayerOrBossJSON["third_party_info"] = l_PlayerOrBossJSON.ToJSON("extra_data").ToJSON("third_party_info");
                    l_PlayerOrBossJSON["custom_country"] = l_PlayerOrBossJSON.ToJSON("extra_data").ToString("custom_country");
                    l_PlayerOrBossJSON.fields.Remove("extra_data");
                   
                    List<GiftData> l_ExpiredGiftList = new List<GiftData>();
                    // Maps gift ID keys to expiry times; for example, a key "3" with value 120
                    // yields a copy of gift 3 with expiredTime 120.
                    JSON l_GiftDataJSON = l_PlayerOrBossJSON.ToJSON("gift_data");//一組json

                    foreach (KeyValuePair<string, object> pair in l_GiftDataJSON.fields)
                    {
                        int l_iGiftID = -999;
                        // On a failed parse TryParse writes 0, so a non-numeric key is looked up
                        // as gift 0; only keys that parse to a negative number reach the continue.
                        int.TryParse(pair.Key, out l_iGiftID);
                        GiftData l_GiftData = null;

                        if (l_iGiftID < 0)
                        {
                            continue;
                        }
                        // Null until SetGiftInfo has loaded the catalogue, or when the ID is not
                        // in it; such gifts are skipped.
                        l_GiftData = CreateGiftDataCopy(l_iGiftID);
                        if (l_GiftData != null)
                        {
                            double l_dExpireTime = -999;
                            // As with the key, an unparsable value leaves 0 rather than -999, so
                            // only a negative expiry is skipped.
                            double.TryParse(pair.Value.ToString(), out l_dExpireTime);
                            if (l_dExpireTime < 0)
                            {
                                continue;
                            }
                            // This writes onto this seat's own copy of the gift data.
                            l_GiftData.expiredTime = l_dExpireTime;
                            l_ExpiredGiftList.Add(l_GiftData);
                        }
                    }

                    // Tested before the last-seat case, so a local player already in the last seat
                    // is treated as self and no swap follows.
                    if (l_sUserID == UserData.Instance.m_sArkID)
                    {
                        //自己坐的位置
                        l_PlayerJSON = l_PlayerOrBossJSON;
                        // Stays -1 if the local player is not in the seats; the swap block below
                        // is then skipped.
                        l_iSelfSeatIdx = l_iSeat;
                        l_PlayerExpiredGiftList = l_ExpiredGiftList;
                    }
                    else if (l_iSeat == (m_SeatAry.Length - 1))
                    {
                        //roomowner座位
                        l_BossJson = l_PlayerOrBossJSON;
                        l_sBossUserID = l_sUserID;
                        l_BossExpiredGiftList = l_ExpiredGiftList;
                    }
                    else
                    {
                        //其他玩家坐的位置
                        m_SeatAry[l_iSeat].SetPlayerInfo(l_PlayerOrBossJSON, false);
                        m_UserIDSeat[l_iSeat] = l_sUserID;
                        // Every other seat is filled at once, queuing each gift copy before a
                        // single ShowGift(false) call.
                        for (int i = 0; i < l_ExpiredGiftList.Count; i++)
                        {
                            m_SeatAry[l_iSeat].SetGiftInPriorityQueue(l_ExpiredGiftList[i]);
                        }
                        m_SeatAry[l_iSeat].ShowGift(false);
                    }
                }
                else
                {
                    // Empty seats are marked with null in m_UserIDSeat.
                    m_SeatAry[l_iSeat].SetPlayerEmpty(true);
                    m_SeatAry[l_iSeat].CloseMenu();
                    m_UserIDSeat[l_iSeat] = null;
                }
            }

            //要先檢查另一個玩家的情緒圖示位置
            //==============free seat==============
            m_SeatAry[(m_SeatAry.Length - 1)].SetPlayerInfo(l_PlayerJSON, true);//若正在遊戲中puppy沒有位置，此時會為null
            // The last seat's user ID is set to the local player's even when l_PlayerJSON is null
            // because the local player has no seat.
            m_UserIDSeat[(m_SeatAry.Length - 1)] = UserData.Instance.m_sArkID;
            for (int i = 0; i < l_PlayerExpiredGiftList.Count; i++)
            {
                m_SeatAry[(m_SeatAry.Length - 1)].SetGiftInPriorityQueue(l_PlayerExpiredGiftList[i]);
            }
            m_SeatAry[(m_SeatAry.Length - 1)].ShowGift(false);
            //====================================

            //==============on seat==============
            if (l_iSelfSeatIdx != -1 && l_iSelfSeatIdx != (m_SeatAry.Length - 1))
            {
                if (l_BossJson != null)
                {
                    m_SeatAry[l_iSelfSeatIdx].SetPlayerInfo(l_BossJson, false);
                    m_UserIDSeat[l_iSelfSeatIdx] = l_sBossUserID;
                    for (int i = 0; i < l_BossExpiredGiftList.Count; i++)
                    {
                        m_SeatAry[l_iSelfSeatIdx].SetGiftInPriorityQueue(l_BossExpiredGiftList[i]);
                    }
                    m_SeatAry[l_iSelfSeatIdx].ShowGift(false);
                }
                else
                {
                    // No one sat in the last seat, so the local player's server seat is shown
                    // empty.
                    m_SeatAry[l_iSelfSeatIdx].SetPlayerEmpty(true);
                    m_SeatAry[l_iSelfSeatIdx].CloseMenu();
                    m_UserIDSeat[l_iSelfSeatIdx] = null;
                }
            }
            //====================================

            SeatSlideInOrOut(true);
            // The picker is bound to the last seat, which now holds the local player.
            m_EmojiPicker.SetSeatController(this, m_SeatAry[(m_SeatAry.Length - 1)]);
        }
        
        /// <summary>
        /// 設定背景透明Panel關閉時的呼叫函式
        /// </summary>
        /// <param name="_onClickFunc"></param>
        public void SetBGBlock(OnClickBackgroundEvent _onClickFunc)
        {
            // Each call replaces any earlier callback; the collider stays enabled until
            // OnClickBGBlock runs.
            m_BackgroundBlock.enabled = true;
            OnClickBGFunc = _onClickFunc;
        }

        /// <summary>
        /// 座位進入或退出
        /// </summary>
        /// <param name="_bIsSlideIn"></param>
        public void SeatSlideInOrOut(bool _bIsSlideIn)
        {
            // No table yet, a hide-block from SeatSlideInOrOutAndSetBlock, or a slide-in while the
            // socket is down each end the call; hiding still proceeds while disconnected.
            if (string.IsNullOrEmpty(m_TableID)) { return; }
            if (m_bBlockUIDisplay && _bIsSlideIn) { return; }
            if (_bIsSlideIn && !InGameRoomSystem.Instance.IsSocketConnect) { return; }

            // Seats are animated on every call, even when already in the requested state; the
            // timer and readiness steps below run only when the state actually changes.
            for (int i = 0; i < m_SeatAry.Length; i++)
            {
                m_SeatAry[i].SlideInOrOut(_bIsSlideIn);
            }
            if(m_bIsSlideIn != _bIsSlideIn)
            {
                if (_bIsSlideIn)
                {
                    m_InGameRoomSystem.RestartInGameTimer();
                    // After the picker tween's duration, SeatsReady runs and initialises the gift
                    // controller the first time.
                    StartCoroutine(SeatSlideInFinishAndCallback());
                }
                else
                {
                    m_InGameRoomSystem.StopInGameTimer();
                }
            }
            m_bIsSlideIn = _bIsSlideIn;

            // The picker moves with the seats; on hide its expression button is closed before the
            // tween reverses.
            m_EmojiPicker.gameObject.SetActive(true);
            if (_bIsSlideIn)
            {
                m_EmojiPickerTP.PlayForward();
            }
            else
            {
                m_EmojiPicker.CloseExpressionBtn();
                m_EmojiPickerTP.PlayReverse();
            }
        }

        /// <summary>
        /// 顯示或隱藏View時，限制不能顯示View
        /// </summary>
        /// <param name="_bIsSlideIn"></param>
        public void SeatSlideInOrOutAndSetBlock(bool _bIsSlideIn)
        {
            // The block is cleared first so a slide-in request here is not rejected, then set
            // whenever this call hides the seats. Any later plain slide-in, such as the one at the
            // end of SetTableInfo, stays blocked until this method is called with true.
            if(m_bBlockUIDisplay)
            {
                m_bBlockUIDisplay = false;
            }
            SeatSlideInOrOut(_bIsSlideIn);
            m_bBlockUIDisplay = !_bIsSlideIn;
        }

        /// <summary>
        /// 當座位背板Trigger觸發時使用，呼叫所有打開的Menu關閉
        /// </summary>
        public void OnClickBGBlock()
        {
            // One-shot: the collider is disabled and the callback cleared after it runs, so a
            // second click does nothing until SetBGBlock is called again.
            m_BackgroundBlock.enabled = false;
            if (OnClickBGFunc != null)
            {
                OnClickBGFunc();
                OnClickBGFunc = null;
            }
        }

        /// <summary>
        /// 控制聊天室與情緒符號按鈕開關，因畫面有重新切割的動作
        /// </summary>
        /// <param name="bActive"></param>
        public void ControlButtonCollider( bool bActive )
        {
            m_EmojiPicker.ActiveButtonCollider( bActive );
            // Only the seat at index 4 has its collider toggled; the others keep their state.
            int l_iIdx = 4;
            if (m_SeatAry.Length > l_iIdx && m_SeatAry[l_iIdx] != null)
            {
                m_SeatAry[l_iIdx].ControlCollider(bActive);
            }
        }

        /// <summary>
        /// 呼叫所有座位打開的選單關閉
        /// </summary>
        public void CloseAllMenu()
        {
            for (int i = 0; i < m_SeatAry.Length; i++)
            {
                m_SeatAry[i].CloseMenu();
            }
        }

        /// <summary>
        /// 送出表情符號給Socket
        /// </summary>
        /// <param name="_emojiID"></param>
        public void SendEmoji(int _emojiID)
        {
            // Sends with the local player's ID; the emoji appears on a seat only when ShowEmoji is
            // later called with that seat's index.
            InGameRoomSystem.Instance.SendEmojiToSocket(UserData.Instance.m_sArkID, _emojiID);
        }

        /// <summary>
        /// 顯示座位上的表情圖案
        /// </summary>
        /// <param name="_iSeatID"></param>
        /// <param name="_emojiID"></param>
        public void ShowEmoji(int _iSeatID, int _emojiID)
        {
            // Seat indexes of six or more are ignored.
            if (_iSeatID < m_SeatAry.Length)
            {
                m_SeatAry[_iSeatID].ShowEmoji(_emojiID);
            }
        }

        public void ShowAwardPerform(int _iSeatID, int _typeID)
        {
            if (_iSeatID < m_SeatAry.Length)
            {
                m_SeatAry[_iSeatID].ShowAwardPerform(_typeID);
            }
        }

        public void ShowRedEnvelope( int _iSeatID )
        {
            if (_iSeatID < m_SeatAry.Length)
            {
                m_SeatAry[_iSeatID].ShowRedEnvelope();
            }
        }

        public void ShowShowFreeCoin(int _iSeatID, double dValue)
        {
            if (_iSeatID < m_SeatAry.Length)
            {
                m_SeatAry[_iSeatID].ShowFreeCoin(dValue);
            }
        }

        /// <summary>
        /// 設定禮物要給的個數，結束傳送時間
        /// </summary>
        /// <param name="_iSeatID"></param>
        /// <param name="_iGiftID"></param>
        /// <param name="_dExpiredTime"></param>
        public void SetGift(int _iSeatID, int _iGiftID, double _dExpiredTime)
        {
            if (_iSeatID < m_SeatAry.Length)
            {
                // A fresh copy per call keeps this expiry on this seat only; an unknown ID or an
                // unloaded catalogue returns without effect. SetGift(1, 7, 30) queues a copy of
                // gift 7 expiring at 30 on seat 1 and passes true to ShowGift, where table setup
                // passes false.
                GiftData l_GiftData = CreateGiftDataCopy(_iGiftID);
                if (l_GiftData == null)
                {
                    return;
                }

                l_GiftData.expiredTime = _dExpiredTime;
                m_SeatAry[_iSeatID].SetGiftInPriorityQueue(l_GiftData);
                m_SeatAry[_iSeatID].ShowGift(true);
            }
        }

        /// <summary>
        /// 回傳userID對應該桌的編號，若沒有則回傳-1
        /// </summary>
        /// <param name="_userID"></param>
        /// <returns></returns>
        public int GetSeatIDByUser(string _userID)
        {
            // Linear scan over the six slots that returns the first match; null matches the first
            // seat emptied by SetTableInfo, and an empty string matches the first seat cleared by
            // CleanTableInfo.
            for (int i = 0; i < m_UserIDSeat.Length; i++)
            {
                if (m_UserIDSeat[i] == _userID)
                {
                    return i;
                }
            }
            return -1;
        }

        public Vector2 GetCoinFlyPosBySeat(int _seatID)
        {
            // -1 is the not-found value from GetSeatIDByUser. A zero position from the seat comes
            // back as zero; otherwise y is raised by 0.08 and z dropped, so (1.2, -0.5, 0) gives
            // (1.2, -0.42).
            if (_seatID < m_SeatAry.Length && _seatID != -1)
            {
                Vector3 l_Position = m_SeatAry[_seatID].GetRedEnvelopePos();
                if (l_Position == Vector3.zero)
                {
                    return Vector2.zero;
                }
                else
                {
                    if (m_SeatAry[_seatID].Side == Side.LEFT)
                    {
                        return new Vector2(l_Position.x, l_Position.y + 0.08f);
                    }
                    
                    return new Vector2(l_Position.x, l_Position.y + 0.08f);
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// 取得所有座位的使用者ID
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllUserID()
        {
            // Returns a new list in seat order with all six slots, including null or empty entries
            // for free seats.
            List<string> l_UserIDList = new List<string>();
            for (int i = 0; i < m_UserIDSeat.Length; i++)
            {
                l_UserIDList.Add(m_UserIDSeat[i]);
            }
            return l_UserIDList;
        }

        //==========private==========
        /// <summary>
        /// 製作座位
        /// </summary>
        private void CreateSeatForLandscape()
        {
            // The left anchor takes seats 0–2 at x 80 and the right anchor seats 3–5 at x -80. y
            // is 20 + 120·(1-i) on the left and 20 + 120·(4-i) on the right, giving 140, 20 and
            // -100 from top to bottom on each side.
            for (int i = 0; i < 3; i++)
            {
                GameObject l_SeatOBJ = GameObject.Instantiate(m_SeatPrefab.gameObject);
                l_SeatOBJ.transform.parent = m_AnchorLeft.transform;
                l_SeatOBJ.transform.localPosition = new Vector3(80f, 20 + 120 * (-i + 1), 0f);
                l_SeatOBJ.transform.localScale = Vector3.one;

                m_SeatAry[i] = l_SeatOBJ.GetComponent<Seat>();
                m_SeatAry[i].SetTableController(this);
                m_SeatAry[i].Side = Side.LEFT;
                m_SeatAry[i].InitializeSlideInOutAnimation();
            }
            for (int i = 3; i < 6; i++)
            {
                GameObject l_SeatOBJ = GameObject.Instantiate(m_SeatPrefab.gameObject);
                l_SeatOBJ.transform.parent = m_AnchorRight.transform;
                l_SeatOBJ.transform.localPosition = new Vector3(-80f, 20 + 120 * (-i + 4), 0f);

                l_SeatOBJ.transform.localScale = Vector3.one;

                m_SeatAry[i] = l_SeatOBJ.GetComponent<Seat>();
                m_SeatAry[i].SetTableController(this);
                m_SeatAry[i].Side = Side.RIGHT;
                m_SeatAry[i].InitializeSlideInOutAnimation();
                // Seat 5 is then moved to the emoji picker's hidden start position, replacing the
                // y computed above.
                if (i == 5)
                {
                    InitializeEmojiPickerTweenPos(m_SeatAry[i]);
                }
            }
        }

        private void CreateSeatForPortrait()
        {
            GameObject l_SeatOBJ;

            // Five seats sit in a row under the left anchor at y -140, with x = 95·(i-2)+3 giving
            // -187, -92, 3, 98 and 193.
            for (int i = 0; i < 5; i++)
            {
                l_SeatOBJ = GameObject.Instantiate(m_SeatPrefab.gameObject);
                l_SeatOBJ.transform.parent = m_AnchorLeft.transform;
                l_SeatOBJ.transform.localPosition = new Vector3(95 * (i - 2) + 3, -140f, 0f);
                l_SeatOBJ.transform.localScale = Vector3.one;

                m_SeatAry[i] = l_SeatOBJ.GetComponent<Seat>();
                m_SeatAry[i].SetTableController(this);
                m_SeatAry[i].Side = Side.TOP;
                m_SeatAry[i].InitializeSlideInOutAnimation();
            }
            //============================
            l_SeatOBJ = GameObject.Instantiate(m_SeatPrefab.gameObject);
            l_SeatOBJ.transform.parent = m_AnchorLeft.transform;
            l_SeatOBJ.transform.localPosition = new Vector3(326, -205, 0f);
            l_SeatOBJ.transform.localScale = Vector3.one * 0.8f;

            m_SeatAry[5] = l_SeatOBJ.GetComponent<Seat>();
            m_SeatAry[5].SetTableController(this);
            m_SeatAry[5].Side = Side.TOP;
            m_SeatAry[5].InitializeSlideInOutAnimation();

            InitializeEmojiPickerTweenPos(m_SeatAry[5]);

            //=========縮小邊界到縮小時不會挖到原本的畫面
            AdjustAnchorSizeByScreen();
        }

        private IEnumerator SeatSlideInFinishAndCallback()
        {
            // Waits the duration of the picker tween, which started together with the seat
            // slide-in.
            float time = m_EmojiPickerTP.duration;
            yield return new WaitForSeconds(time);
            SeatsReady();
        }

        private void SeatsReady()
        {
            // m_bIsSlideIn is checked again because the seats may have slid out during the wait;
            // in that case the next slide-in tries again.
            if (!m_bIsSeatReady && m_bIsSlideIn)
            {
                m_SendGiftController.Init(m_SeatAry);

                m_bIsSeatReady = true;
            }
        }

        private void InitializeEmojiPickerTweenPos(Seat _seat)
        {
            // The picker slides from 200 units right of its scene position back to that position.
            // Resetting to the start and playing in reverse leaves it hidden, and the given seat
            // is placed at the same start point.
            Vector3 l_FromPos = m_EmojiPicker.transform.localPosition + new Vector3(200f, 0f, 0f);
            m_EmojiPickerTP.from = l_FromPos;
            m_EmojiPickerTP.to = m_EmojiPicker.transform.localPosition;
            m_EmojiPickerTP.ResetToBeginning(false);
            _seat.transform.localPosition = l_FromPos;
            m_EmojiPickerTP.PlayReverse();
        }

        /// <summary>
        /// 設定來自伺服器的禮物資訊
        /// </summary>
        /// <param name="_data"></param>
        public void SetGiftInfo(JSON _data)
        {
            // Rebuilds the catalogue from gift_list; for duplicate IDs the first entry wins,
            // matching CreateGiftDataCopy, which also returns the first match.
            m_GiftJsonInfo = _data;
            m_GiftDataDict.Clear();
            JSON[] l_JSONArray = _data.ToArray<JSON>("gift_list");
            for (int i = 0; i < l_JSONArray.Length; i++)
            {
                int l_iID = l_JSONArray[i].ToInt("id");

                GiftData l_GiftData = new GiftData();
                l_GiftData.SetByJSON(l_JSONArray[i]);
                if (!m_GiftDataDict.ContainsKey(l_iID))
                {
                    m_GiftDataDict.Add(l_iID, l_GiftData);
                }
            }
            m_bIsGiftInfoLoad = true;
        }

        /// <summary>
        /// 用禮物的ID取得相對應的禮物資訊
        /// </summary>
        /// <param name="_giftID"></param>
        /// <returns></returns>
        public GiftData GetGiftData(int _giftID)
        {
            // Returns the shared catalogue instance, or null for an unknown ID; callers that stamp
            // expiredTime use CreateGiftDataCopy instead.
            GiftData l_GiftData = null;
            m_GiftDataDict.TryGetValue(_giftID, out l_GiftData);
            return l_GiftData;
        }

        /// <summary>
        /// Requires both the raw JSON and the dictionary to know the ID, then builds a new GiftData
        /// from the first matching gift_list entry, so each caller gets its own object.
        /// </summary>
        private GiftData CreateGiftDataCopy(int _giftID)
        {
            if (m_GiftJsonInfo == null || !m_GiftDataDict.ContainsKey(_giftID))
            {
                return null;
            }
            JSON[] l_JSONArray = m_GiftJsonInfo.ToArray<JSON>("gift_list");
            for (int i = 0; i < l_JSONArray.Length; i++)
            {
                if (l_JSONArray[i].ToInt("id") == _giftID)
                {
                    GiftData l_GiftData = new GiftData();
                    l_GiftData.SetByJSON(l_JSONArray[i]);
                    return l_GiftData;
                }
            }
            return null;
        }

        public JSON GetGiftJsonInfo()
        {
            return m_GiftJsonInfo;
        }

        /// <summary>
        /// 取得ＩＤ之後開始執行送出禮物的動畫
        /// </summary>
        /// <param name="_giftID"></param>
        /// <param name="sender"></param>
        /// <param name="_receiverAry"></param>
        public void PlaySendGiftAnimation(int _giftID, string sender, string[] _receiverAry)
        {
            // The fly-out sound plays once before any check, even if no receiver is seated; a
            // sender without a seat gives -1 and no animation plays.
            int l_iSenderID = GetSeatIDByUser(sender);
            InGameRoomSystem.Instance.PlaySound("AnimationGiftFlyOut");

            for (int i = 0; i < _receiverAry.Length; i++)
            {
                string l_sReceiveUserID = _receiverAry[i];
                int l_iReceiverID = GetSeatIDByUser(l_sReceiveUserID);

                if (l_iSenderID != -1 && l_iReceiverID != -1)
                {
                    GiftData l_GiftData = GetGiftData(_giftID);
                    if (l_GiftData == null)
                    {
                        continue;
                    }

                    DateTime dateTime; 
                    // Server time is used when a NetCnct instance exists, the local clock
                    // otherwise.
                    if (NetCnct.Instance != null)
                    {
                        dateTime = RealTimeSinceStartUp.Instance.GetServerDateTime();
                    }
                    else
                    {
                        dateTime = DateTime.Now;
                    }

                    DateTime timeZero = new DateTime(1970, 1, 1, 8, 0, 0); // 用1970的時間做基準點 + 8小時時差
                    double l_currentTime = (dateTime - timeZero).TotalSeconds;
                    // Expiry is seconds since the base point plus the gift's display seconds: 1000
                    // seconds after the base with displaySec 5 gives 1005.
                    double l_fExpiedTime = l_currentTime + l_GiftData.displaySec;

                    // m_bIsSlideIn tells the controller whether the seats are currently shown.
                    m_SendGiftController.Play(_giftID, l_iSenderID, l_iReceiverID, l_fExpiedTime, m_bIsSlideIn);
                }
            }
        }

        /// <summary>
        /// 禮物連送數，以及禮物ID到SendGiftNotify組件
        /// </summary>
        /// <param name="sendCount"></param>
        /// <param name="gift"></param>
        public void ShowGiftNotify(int sendCount, int gift)
        {
            // Skipped when no notify component is assigned.
            if (m_SendGiftNotify != null)
            {
                m_SendGiftNotify.Show(sendCount, gift);
            }
        }

        /// <summary>
        /// 檢查UI是否是顯示狀態
        /// </summary>
        /// <returns></returns>
        public bool IsUIDisplay()
        {
            return m_bIsSlideIn;
        }

        /// <summary>
        /// 依螢幕比例調整右側座位容器的大小
        /// </summary>
        private void AdjustAnchorSizeByScreen()
        {
            // Divides the long side by the short side, so 1080×1920 portrait and 1920×1080
            // landscape both give about 1.78.
            float l_fScreenRatio = (float)Screen.height / (float)Screen.width;
            if (l_fScreenRatio < 1.0f)
            {
                l_fScreenRatio = (float)Screen.width / (float)Screen.height;
            }

            // Only screens squarer than 1.74 shrink the right anchor, with scale = (0.025 -
            // 0.25·r)/-0.41. For example, r = 1.5 gives 0.35/0.41 ≈ 0.85 and r = 1.333 gives about
            // 0.75; at r = 1.74 it reaches 1.0.
            if (l_fScreenRatio < 1.74f)
            {
                m_AnchorRight.transform.localScale = (Vector2.one * (0.025f - 0.25f * l_fScreenRatio) / -0.41f);
            }
        }
    }
}
