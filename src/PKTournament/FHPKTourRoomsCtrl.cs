/*
 * Fills the three tournament room cards from server room data and turns their button clicks into
 * the ticket-pay and prize-info windows. Init caches each RoomData by room ID and routes it to the
 * card for its tier, then re-lays out the grid. The cards raise static events that this controller
 * subscribes to between Start and OnDestroy. The handlers look the room up in the cache by ID and
 * pack its fields into JSON for FHPKTourWindowHandler. A room that Init has not cached is not
 * found, and the lookup returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    public class FHPKTourRoomsCtrl : MonoBehaviour
    {
        /// <summary>
        /// 房间组件
        /// </summary>
        public GameObject[] m_RoomItemObj;

        /// <summary>
        /// 房间排列表
        /// </summary>
        public UIGrid m_RoomGrid;

        /// <summary>
        /// 记录各房间的数据
        /// </summary>
        Dictionary<string, RoomData> m_RoomItemData = new Dictionary<string, RoomData>();

        /// <summary>
        /// 战斗类型
        /// </summary>
        private BattleType m_BattleType;

        private enum Sound
        {
            BUTTON_CLICK = 3,
        }

        public void Start()
        {
            RegisterDelegateEvent();
        }

        public void OnDestroy()
        {
            UnRegisterStaticDelegateEvent();
        }

        private void RegisterDelegateEvent()
        {
            // The item events are static and shared by all cards, so one subscription here covers
            // every card.
            FHPKTourRoomItem.OnClickJoinRoomBtnEvent += ClickJoinRoomBtn;
            FHPKTourRoomItem.OnClickPrizeInfoBtnEvent += ClickPrizeInfo;
        }

        private void UnRegisterStaticDelegateEvent()
        {
            FHPKTourRoomItem.OnClickJoinRoomBtnEvent -= ClickJoinRoomBtn;
            FHPKTourRoomItem.OnClickPrizeInfoBtnEvent -= ClickPrizeInfo;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="_battleType"></param>
        /// <param name="_roomData"></param>
        public void Init(BattleType _battleType, RoomData[] _roomData)
        {
            // A null array leaves the cache, battle type and cards untouched.
            if (_roomData == null)
            {
                Debug.LogError("[FHPKTourRoomsCtrl] Init Error :  _roomData is null");
                return;
            }

            m_BattleType = _battleType;

            for (int i = 0; i < _roomData.Length; i++)
            {
                //判斷有無此roomID的Key並記錄回覆的資料
                if (!m_RoomItemData.ContainsKey(_roomData[i].m_sRoomID))
                {
                    m_RoomItemData.Add(_roomData[i].m_sRoomID, _roomData[i]);
                }
                else
                {
                    m_RoomItemData[_roomData[i].m_sRoomID] = _roomData[i];
                }

                // Room types other than the three tiers are cached but shown on no card; if two
                // rooms share a tier, both update that card and the later one stays displayed.
                switch (_roomData[i].m_matchRoomType)
                {
                    case MatchRoomType.High:
                        {
                            FHPKTourRoomItem roomItem = m_RoomItemObj[0].GetComponent<FHPKTourRoomItem>();
                            roomItem.UpdateRoomDisplay(_roomData[i]);
                        }
                        break;
                    case MatchRoomType.Middle:
                        {
                            FHPKTourRoomItem roomItem = m_RoomItemObj[1].GetComponent<FHPKTourRoomItem>();
                            roomItem.UpdateRoomDisplay(_roomData[i]);
                        }
                        break;
                    case MatchRoomType.Low:
                        {
                            FHPKTourRoomItem roomItem = m_RoomItemObj[2].GetComponent<FHPKTourRoomItem>();
                            roomItem.UpdateRoomDisplay(_roomData[i]);
                        }
                        break;
                }
            }

            //最後排列房間
            m_RoomGrid.repositionNow = true;
            m_RoomGrid.Reposition();
        }

        /// <summary>
        /// 按下參戰按鈕
        /// </summary>
        /// <param name="_sRoomID"></param>
        public void ClickJoinRoomBtn(string _sRoomID)
        {
            PlayButtonClickSound();

            //判斷App版本是否合規
            bool isEnableJoin = CheckEnableJoin();

            // When the version check fails, the click sound still plays but no window opens.
            if (isEnableJoin == true)
            {
                OpenTicketPayWindow(_sRoomID);

            }
        }

        /// <summary>
        /// 判断App版本是否合規
        /// </summary>
        /// <returns></returns>
        private bool CheckEnableJoin()
        {
            // A missing lobby instance counts as not allowed to join.
            if (FHPKTourLobby.Instance != null && FHPKTourLobby.Instance.IsAppVersionVerify() == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 开启检票弹窗
        /// </summary>
        /// <param name="_targetRoomID"></param>
        private void OpenTicketPayWindow(string _targetRoomID)
        {
            RoomData roomData = FindRoomItemObjByID(_targetRoomID);

            JSON data = new JSON();
            // First-round cost in tickets and free passes, plus the player's current tickets, sent
            // under fixed key names.
            data["start_round_one_need_tickets"] = roomData.m_iCombineTicket;
            data["start_round_one_need_freepass"] = roomData.m_iCombineFreePass;
            data["player_current_tickets_count"] = UserData.Instance.m_dTicket;
            data["room_id"] = _targetRoomID;

            // 加入額外輪數的票價
            for (int i = 0; i < roomData.m_ExtendTicket.Length; i++)
            {
                // One numbered key group per extra-round price, so two entries produce
                // extend_round_0 and extend_round_1 with matching extend_round_ticket_ and
                // extend_round_sale_ keys.
                data["extend_round_" + i] = roomData.m_ExtendTicket[i].m_iBeginRound;
                data["extend_round_ticket_" + i] = roomData.m_ExtendTicket[i].m_iTicket;
                data["extend_round_sale_" + i] = roomData.m_ExtendTicket[i].m_bIsSale;
            }

            // 加入這戰的類型
            data["room_type"] = m_BattleType.ToString();


            FHPKTourWindowHandler.Instance.OpenMsg("TicketPay", data, null);

        }

        /// <summary>
        /// 按下獎勵資訊(顯示獎勵彈窗)
        /// </summary>
        /// <param name="_targetRoomID"></param>
        public void ClickPrizeInfo(string _targetRoomID)
        {
            PlayButtonClickSound();

            RoomData roomData = FindRoomItemObjByID(_targetRoomID);

            JSON data = new JSON();
            // Passes the room's whole prize array under prize_ary.
            data["prize_ary"] = roomData.m_dPrizeAry;

            FHPKTourWindowHandler.Instance.OpenMsg("PrizeInfo", data, null);

        }

        /// <summary>
        /// 播放按鈕點擊聲
        /// </summary>
        private void PlayButtonClickSound()
        {
            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK, false);
        }

        /// <summary>
        /// 从Dictionary 用房间ID搜寻匹配房间数据
        /// </summary>
        /// <param name="_sRoomID"></param>
        /// <returns></returns>
        public RoomData FindRoomItemObjByID(string _sRoomID)
        {
            RoomData value;

            // Returns null and logs an error when the ID is not cached, for example before Init
            // has delivered that room.
            if(m_RoomItemData.TryGetValue(_sRoomID, out value))
            {
                return value;
            }

            Debug.LogError("[BattleTourRoomCtrl] Can not find the specified room id.");
            return null;

        }
    }
}
