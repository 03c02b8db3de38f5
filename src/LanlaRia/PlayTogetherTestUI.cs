/*
 * Drives a table-side social panel for up to six player boxes: it shows seated players, sells and
 * sends gifts, and posts emoticons and chat lines, all through
 * GameClient.Instance.CollaborativeSystem. Start registers named server callbacks and wires NGUI
 * buttons, then builds two lists indexed the same way as m_goPlayerInfoBoxList, where index 0 is
 * always the local player. SeatsInfoNotify fills those boxes from the seat map, and the other
 * callbacks turn player ids back into box indices to show gifts, emoticons and dialogue. Gift
 * throws are grouped into batches that play one at a time through a coroutine, with later batches
 * waiting in a queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace LanlaRia
{
    public class PlayTogetherTestUI : MonoBehaviour
    {
        /// <summary>
        /// Picture components, one per player box, in the same index order as
        /// m_goPlayerInfoBoxList; SetUserFBPic addresses them by that index.
        /// </summary>
        private List<UserFBPic> m_UserFBPicList = new List<UserFBPic>();
        public GameObject m_goPlayerInfoBoxPrefab;
        /// <summary>
        /// Per-box avatar state such as PlayerID, HavePlayer and isMe, indexed like the box list;
        /// every callback maps a server player id to a box by scanning this list.
        /// </summary>
        private List<I17AvatorInfoExample> m_I17AvatorInfoExampleList = new List<I17AvatorInfoExample>();
        public UILabel m_DebugUILabel;
        /// <summary>
        /// Filled in the Inspector, or found by scene path in Start when left empty; box names must
        /// end in their index because ShowSocialInfo parses it back out of the name.
        /// </summary>
        public List<Transform> m_goPlayerInfoBoxList;
        /// <summary>
        /// Rebuilt on every seat notification, keyed by player_id, and holds a seat's gift_data
        /// only when that data is non-empty and the gift catalog has already been loaded.
        /// </summary>
        private Dictionary<string, JSON> m_tablegiftdata;

        [HideInInspector]
        public Dictionary<GiftType, GiftItemInfo> m_dicGiftInfoList;
        /// <summary>
        /// Number of server seats read by SeatsInfoNotify (seat keys "0" to "3"), which is fewer
        /// than the six boxes Start can find.
        /// </summary>
        private const int SocialTableCount = 4;

        public GameObject m_goGiftShop;//禮物商店
        public List<GameObject> GiftList;//禮物列表
        public List<NGUISpriteChange> GiftSpriteChangeList;//禮物變色

        /// <summary>
        /// Set only by ShowSocialInfo, so SpendGiftOneBtn sends to whichever box was opened last.
        /// </summary>
        private string m_choseGiftplayerid;//禮物選中的對象
        private GiftType m_choseGiftType;//禮物選中的類型
        /// <summary>
        /// Price of the gift picked in ChoseGift, taken from the catalog when the type is known.
        /// </summary>
        private int m_choseprice;//價錢

        public GameObject m_GiftPrefab;        
        /// <summary>
        /// Offset added to each receiver's position to get the throw endpoint; as the zero vector
        /// it puts the endpoint exactly on the receiver.
        /// </summary>
        private Vector3 MoveGiftStartPos = (Vector3.right * 0) + (Vector3.up * 0) + (Vector3.forward * 0);//出發高度
        /// <summary>
        /// Batch currently animated by _GiveGiftTween; it is replaced when a queued batch is
        /// dequeued.
        /// </summary>
        private List<GiveGiftInfo> TweenList; //發禮物的列表
        /// <summary>
        /// True while a batch is animating; GiveGiftToSomeone queues new batches instead of
        /// starting a second coroutine.
        /// </summary>
        private Boolean isShowGiftTween = false;//正在發禮物
        private Queue<List<GiveGiftInfo>> m_qTweenList;//儲存發禮狀態的隊列

        public GameObject m_goEmoticonGroup; //表情群組
        public GameObject m_DialoguePrefab;//對話物件
        public GameObject m_goDialogueGroup; //對話框群組
        public GameObject m_goDialogueScrollView;

        //測試模式
        private int DialogueinitPosY = 215;//初始位置
        /// <summary>
        /// Vertical step between dialogue bubbles; ShowDialogue places bubble n at DialogueinitPosY
        /// minus n times this value.
        /// </summary>
        private int DialogueNewline = 160;//每新世出現對話距離
        /// <summary>
        /// Count of bubbles created so far; it only grows, so every new bubble lands below the
        /// previous one.
        /// </summary>
        private int textorder = 0;//目前對話次數

        protected void Awake()
        {
            // Registers this component with the client singleton in Awake, before Start runs and
            // sets up the server callbacks.
            GameClient.Instance.Register(this);
        }
        // Use this for initialization
        void Start()
        {
            // Each string is the event name the collaborative system matches to a handler, so
            // these names must match what the server sends.
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("seats_info", this.SeatsInfoNotify);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("update_gift_list", this.SyncGiftsList);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("send_gift", this.SendGiftCallBack);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("update_dialogue", this.SyncDialogueList);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("update_emoticons", this.SyncEmoticonsList);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("send_emoticon", this.SyncSendEmoticonsCallBack);
            GameClient.Instance.CollaborativeSystem.RegisterCallBack("send_dialogue", this.SyncSendDialogueCallBack);


            // With no Inspector list, six boxes are found by the scene path plus suffixes 0 to 5;
            // a missing box makes Find return null and the .transform access throws.
            if (m_goPlayerInfoBoxList.Count <= 0)
            {
                m_goPlayerInfoBoxList = new List<Transform>();
                for (int i = 0; i < 6; i++)
                {
                    m_goPlayerInfoBoxList.Add(GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/HeadGroup/PlayerInfoBox" +i).transform);

                    EventDelegate eventDelegate1 = new EventDelegate();
                    eventDelegate1.target = this;
                    // NGUI EventDelegate binds by method name string, so renaming ShowSocialInfo,
                    // OpenGiftShopPanel, SpendGiftOneBtn, SpendGiftallBtn or ChoseGift breaks the
                    // button silently.
                    eventDelegate1.methodName = "ShowSocialInfo";
                    // The clicked box's own GameObject is passed as the argument, which lets
                    // ShowSocialInfo work out its index from the name.
                    eventDelegate1.parameters[0].value = m_goPlayerInfoBoxList[i].gameObject;
                    m_goPlayerInfoBoxList[i].Find("Button_Social").GetComponent<UIButton>().onClick.Add(eventDelegate1);

                    EventDelegate eventDelegate2 = new EventDelegate();
                    eventDelegate2.target = this;
                    eventDelegate2.methodName = "OpenGiftShopPanel";
                    m_goPlayerInfoBoxList[i].Find("socialbtngroup/GiftBtn").GetComponent<UIButton>().onClick.Add(eventDelegate2);
                }
            } else {
                // Inspector-supplied boxes get the same two button bindings as the found ones.
                for (int i = 0; i < m_goPlayerInfoBoxList.Count; i++)
                {
                    EventDelegate eventDelegate1 = new EventDelegate();
                    eventDelegate1.target = this;
                    eventDelegate1.methodName = "ShowSocialInfo";
                    eventDelegate1.parameters[0].value = m_goPlayerInfoBoxList[i].gameObject;
                    m_goPlayerInfoBoxList[i].Find("Button_Social").GetComponent<UIButton>().onClick.Add(eventDelegate1);

                    EventDelegate eventDelegate2 = new EventDelegate();
                    eventDelegate2.target = this;
                    eventDelegate2.methodName = "OpenGiftShopPanel";
                    m_goPlayerInfoBoxList[i].Find("socialbtngroup/GiftBtn").GetComponent<UIButton>().onClick.Add(eventDelegate2);
                }
            }

            // Both lists are rebuilt here in box order, so index i in either list refers to
            // m_goPlayerInfoBoxList[i].
            m_UserFBPicList = new List<UserFBPic>();
            m_I17AvatorInfoExampleList = new List<I17AvatorInfoExample>();
            if (m_I17AvatorInfoExampleList.Count <= 0)
            {
                for (int i = 0; i < m_goPlayerInfoBoxList.Count; ++i)
                {
                    m_UserFBPicList.Add(m_goPlayerInfoBoxList[i].Find("UserTexture").GetComponent<UserFBPic>());
                    m_I17AvatorInfoExampleList.Add(m_goPlayerInfoBoxList[i].gameObject.transform.GetComponent<I17AvatorInfoExample>());
                    // Box 0 is set up as the local player using NetCnct.Instance.ArkID, and the
                    // rest start empty with seat and position equal to their index.
                    if (i == 0)
                    {           
                        m_I17AvatorInfoExampleList[i].SetSocialAvatarInfo(m_goPlayerInfoBoxList[i].gameObject,NetCnct.Instance.ArkID, 0, 0, true, true, false, string.Empty, string.Empty);
                    }
                    else {
                        m_I17AvatorInfoExampleList[i].SetSocialAvatarInfo(m_goPlayerInfoBoxList[i].gameObject, string.Empty, i, i, false, false, false, string.Empty, string.Empty);
                    }
                }
            }

            EventDelegate eventDelegate1_1 = new EventDelegate();
            eventDelegate1_1.target = this;
            eventDelegate1_1.methodName = "SpendGiftOneBtn";
            m_goGiftShop.transform.Find("bg/GiveOneBtn").GetComponent<UIButton>().onClick.Add(eventDelegate1_1);

            EventDelegate eventDelegate2_1 = new EventDelegate();
            eventDelegate2_1.target = this;
            eventDelegate2_1.methodName = "SpendGiftallBtn";
            m_goGiftShop.transform.Find("bg/GiveAllBtn").GetComponent<UIButton>().onClick.Add(eventDelegate2_1);

            // Binds the four gift buttons named Gift0Btn to Gift3Btn, each passing itself so
            // ChoseGift can read its name and label.
            for (int i = 0; i < 4; i++)
            {
                EventDelegate eventDelegate1_2 = new EventDelegate();
                eventDelegate1_2.target = this;
                eventDelegate1_2.methodName = "ChoseGift";
                eventDelegate1_2.parameters[0].value = m_goGiftShop.transform.Find("bg/scrollview/Gift"+i+"Btn").gameObject;
                m_goGiftShop.transform.Find("bg/scrollview/Gift" + i + "Btn").GetComponent<UIButton>().onClick.Add(eventDelegate1_2);
            }//選擇禮物

            // The queue must exist before the first GiveGiftToSomeone call, which enqueues into it
            // while an animation is running.
            m_qTweenList = new Queue<List<GiveGiftInfo>>();//實體化隊列
            isShowGiftTween = false;

            Debug.LogError("m_I17AvatorInfoExampleList :"+ m_I17AvatorInfoExampleList.Count);
        }
        public void OpenPanel()
        {
            // The debug panel is shown or hidden by toggling its UIPanel component, not its
            // GameObject.
            this.transform.Find("I17Debug/I17DebugPanel").GetComponent<UIPanel>().enabled = true;
        }
        public void ClosePanel()
        {
            this.transform.Find("I17Debug/I17DebugPanel").GetComponent<UIPanel>().enabled = false;
        }

        /// <summary>
        /// Opened from a box's GiftBtn; it falls back to a scene path when the shop reference is
        /// unset.
        /// </summary>
        public void OpenGiftShopPanel()
        {
            if (m_goGiftShop == null) { m_goGiftShop = GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/GiftShop").gameObject; }
            m_goGiftShop.SetActive(true);

            // Hides every box's social button menu so the popup opened by ShowSocialInfo closes
            // while the shop is shown.
            for (var i = 0; i < m_I17AvatorInfoExampleList.Count; ++i)
            {
                m_I17AvatorInfoExampleList[i].Avatar.transform.Find("socialbtngroup").gameObject.SetActive(false);
            }
        }

        public void CloseGiftShopPanel()
        {
            if (m_goGiftShop == null) { m_goGiftShop = GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/GiftShop").gameObject; }
            m_goGiftShop.SetActive(false);
        }//關閉禮物商店

        //表情群組開關
        public void OpenEmoticonsGroup()
        {
            // Same lazy lookup as the gift shop: the Inspector reference wins, otherwise the
            // object is found once by path and cached.
            if (m_goEmoticonGroup == null) { m_goEmoticonGroup = GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/Emoticon/EmoticonsList").gameObject; }
            m_goEmoticonGroup.SetActive(true);
        }
        public void CloseEmoticonsGroup()
        {
            if (m_goEmoticonGroup == null) { m_goEmoticonGroup = GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/Emoticon/EmoticonsList").gameObject; }
            m_goEmoticonGroup.SetActive(false);
        }//關閉表情

        public void OpenDialogueGroup()
        {
            if (m_goDialogueGroup == null) { m_goDialogueGroup = GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/Dialogue/ChatRoom").gameObject; }
            m_goDialogueGroup.SetActive(true);
        }
        public void CloseDialogueGroup()
        {
            if (m_goDialogueGroup == null) { m_goDialogueGroup = GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/Dialogue/ChatRoom").gameObject; }
            m_goDialogueGroup.SetActive(false);
        }//關閉對話群組

        //從房間來的資料用於就是列表載入小圖
        void SetUserFBPic(int seat, string _sID, string _sPicUrl, ThirdPartyType _Type)
        {
            // seat is used directly as an index into m_UserFBPicList, so it must be a box index,
            // not a server seat number.
            UserFBPic.ThirdPartyPicInfo tpp = new UserFBPic.ThirdPartyPicInfo(_sID, _sPicUrl, _Type);
            m_UserFBPicList[seat].SetUserPic(tpp, true, true);
        }

        //送禮物(給所有人禮物)
        public void SendGift()
        {
            // whichres gets every box index except 0, occupied or not, and it drives the local
            // throw animation from box 0.
            List<int> whichres = new List<int>();
            Debug.LogError("!!!!!!!!!!!!!!!SendGift m_I17AvatorInfoExampleList:" + m_I17AvatorInfoExampleList.Count);
            List<string> Ids = new List<string>();
            for (int fixI = 0; fixI < m_I17AvatorInfoExampleList.Count; fixI++)
            {                
                // Only occupied boxes that are not the local player are sent to the server as
                // receivers.
                if (m_I17AvatorInfoExampleList[fixI].HavePlayer && !m_I17AvatorInfoExampleList[fixI].isMe)//可以給玩家禮物
                {
                    Ids.Add(m_I17AvatorInfoExampleList[fixI].PlayerID);                    
                }
                if (fixI != 0)
                {
                    whichres.Add(fixI);
                }
            }            
            // Sends item type "101" and then plays the animation locally with GiftType.mum from
            // box 0.
            GameClient.Instance.CollaborativeSystem.SendGift(Ids, "101");
            GiveGiftToSomeone(GiftType.mum, 0, whichres);
        }

        public void UpdateGiftList()
        {
            // Asks the server for the gift catalog; the answer arrives later in SyncGiftsList
            // through the update_gift_list callback.
            GameClient.Instance.CollaborativeSystem.UpdateGiftList(string.Empty);
        }
        public void UpdateEmoticonsList()
        {
            GameClient.Instance.CollaborativeSystem.UpdateEmoticonsList();
        }
        public void UpdateDialogueList()
        {
            GameClient.Instance.CollaborativeSystem.UpdateDialogueList();
        }

        //送對話
        public void SendDialogue()
        {
            // Sends a fixed "normal" dialogue with id "1"; the broadcast comes back through
            // SyncSendDialogueCallBack.
            GameClient.Instance.CollaborativeSystem.SendDialogue("normal", "1");
        }

        //送出表情
        public void SendEmoticon()
        {
            GameClient.Instance.CollaborativeSystem.SendEmoticon("normal", "02");
        }

        // 新增同桌玩家/傳同桌玩家資訊(1~4號位置)
        void SeatsInfoNotify(JSON json)
        {
            // The seats object is keyed by seat number as a string, "0" to "3"; a key that is
            // missing or null leaves that seat out.
            JSON seats = json.ToJSON("seats");//座位      
            string joinplayerid = string.Empty;//發出加入的玩家       

            if (json.fields.ContainsKey("join"))
            {
                joinplayerid = json.ToString("join");
            }

            // Box filling: the local player always goes in box 0, and each other occupied seat
            // takes the next box in seat order through get. Example: me in seat 2 and others in
            // seats 0 and 3 give seat 0 to box 1, seat 2 to box 0 and seat 3 to box 2.
            m_tablegiftdata = new Dictionary<string, JSON>();//禮物位置
            int get = 0;
            for (int fixI = 0; fixI < SocialTableCount; fixI++)
            {
                if (seats.fields.ContainsKey(fixI.ToString()) && seats.fields[fixI.ToString()] != null)
                {
                    JSON seatInfo = seats.ToJSON(fixI.ToString());//座位編號裡面的內容
                    JSON extra_data = seatInfo.ToJSON("extra_data");//第三方登入
                    string nickname = extra_data.ToString("nickname");//昵稱

                    JSON thirdparty_info = extra_data.ToJSON("third_party_info");//第三方相關資訊
                    string _sThirdPartyType = thirdparty_info.ToString("type");//種類
                    string _sFbID = thirdparty_info.ToString("id");//第三方登入id

                    // The seat number fixI is stored as the avatar's seat, while the box index (0
                    // here, get below) decides where it is drawn.
                    if (seatInfo.ToString("player_id") == NetCnct.Instance.ArkID)//本人
                    {
                        Debug.LogError("m_goPlayerInfoBoxList : "+ m_goPlayerInfoBoxList.Count);
                        m_I17AvatorInfoExampleList[0].SetSocialAvatarInfo(m_goPlayerInfoBoxList[0].gameObject, NetCnct.Instance.ArkID, 0, fixI, true, true, false, _sFbID, _sThirdPartyType);
                        // Name fallback: a non-empty nickname is used, and otherwise the player id
                        // is shown.
                        if (nickname != null)
                        {
                            if (nickname != string.Empty) {
                                m_I17AvatorInfoExampleList[0].setNickName(nickname);
                                m_goPlayerInfoBoxList[0].Find("PlayerName").GetComponent<UILabel>().text = nickname;
                            } else {
                                m_I17AvatorInfoExampleList[0].setNickName(seatInfo.ToString("player_id"));
                                m_goPlayerInfoBoxList[0].Find("PlayerName").GetComponent<UILabel>().text = NetCnct.Instance.ArkID;
                            }
                        } else
                        {
                            m_I17AvatorInfoExampleList[0].setNickName(seatInfo.ToString("player_id"));
                            m_goPlayerInfoBoxList[0].Find("PlayerName").GetComponent<UILabel>().text = NetCnct.Instance.ArkID;
                        }

                        UserFBPic.ThirdPartyPicInfo userpicinfo = new UserFBPic.ThirdPartyPicInfo(seatInfo.ToString("player_id"), _sFbID, _sThirdPartyType);
                        Debug.LogError("SeatsInfoNotify UserFBPic["+ get+ "]:" + seatInfo.ToString("player_id") + " , id:" + _sFbID + " , type:" + _sThirdPartyType);
                        m_goPlayerInfoBoxList[0].Find("UserTexture").GetComponent<UserFBPic>().SetUserPic(userpicinfo);
                    }
                    else
                    {
                        // get is increased before use, so other players start at box 1 and never
                        // overwrite the local player's box 0.
                        get = get + 1;
                        m_I17AvatorInfoExampleList[get].SetSocialAvatarInfo(m_goPlayerInfoBoxList[get].gameObject, seatInfo.ToString("player_id"), get, fixI, true, false, false, _sFbID, _sThirdPartyType);
                        if (nickname != null)
                        {
                            if (nickname != string.Empty) {
                                m_I17AvatorInfoExampleList[get].setNickName(nickname);
                                m_goPlayerInfoBoxList[get].Find("PlayerName").GetComponent<UILabel>().text = nickname;
                            } else {
                                m_I17AvatorInfoExampleList[get].setNickName(seatInfo.ToString("player_id"));
                                m_goPlayerInfoBoxList[get].Find("PlayerName").GetComponent<UILabel>().text = seatInfo.ToString("player_id");
                            }
                        } else
                        {
                            m_I17AvatorInfoExampleList[get].setNickName(seatInfo.ToString("player_id"));
                            m_goPlayerInfoBoxList[get].Find("PlayerName").GetComponent<UILabel>().text = seatInfo.ToString("player_id");
                        }

                        UserFBPic.ThirdPartyPicInfo userpicinfo = new UserFBPic.ThirdPartyPicInfo(seatInfo.ToString("player_id"), _sFbID, _sThirdPartyType);
                        m_goPlayerInfoBoxList[get].Find("UserTexture").GetComponent<UserFBPic>().SetUserPic(userpicinfo);
                        Debug.LogError("SeatsInfoNotify[" + get + "]:" + m_I17AvatorInfoExampleList[get].PlayerID);
                    }

                    //禮物位置信息
                    JSON gift_data = seatInfo.ToJSON("gift_data");//禮物
                    // Gift data is only kept once the catalog exists; a notification that arrives
                    // before SyncGiftsList stores nothing.
                    if (gift_data.fields.Count > 0 && m_dicGiftInfoList != null)
                    {

                        // Dictionary.Add throws if the same player_id appears in two seats.
                        m_tablegiftdata.Add(seatInfo.ToString("player_id"), gift_data);
                    }
                }


            }       

            //關閉剩下的頭像
            if (get < 3)
            {
                for (int fixI = get+1; fixI < SocialTableCount; ++fixI)
                {
                    m_I17AvatorInfoExampleList[fixI].SetSocialAvatarInfo(m_goPlayerInfoBoxList[fixI].gameObject, string.Empty, fixI, fixI, false, false, false, string.Empty, string.Empty);
                    m_goPlayerInfoBoxList[fixI].Find("PlayerName").GetComponent<UILabel>().text = "Wait";
                }
            }

            for (int i = 0; i < m_I17AvatorInfoExampleList.Count; ++i)
            {
                if (m_I17AvatorInfoExampleList[i].HavePlayer) {
                    Debug.LogError("PlayTogetherTestUI[SeatsInfoNotify[" + i + "]]:" + m_I17AvatorInfoExampleList[i].PlayerID);
                }
            }
            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SeatsInfoNotify]:" + json.serialized;
        }

        void SyncGiftsList(JSON json)
        {
            JSON data_json = json.ToJSON("data");
            // The catalog is only read when status is 0; any other status leaves m_dicGiftInfoList
            // unchanged.
            int status = data_json.ToInt("status");
            if (status == 0)
            {
                JSON gift_list_json = data_json.ToJSON("gift_list");
                JSON gift_json = new JSON();
                foreach (KeyValuePair<string, object> keyValue in gift_list_json.fields)
                {
                    gift_json = new JSON();
                    gift_json = (keyValue.Value as JSON);
                    // Only item keys starting with "10" are gifts; removing "10" gives the enum
                    // value, so "103" becomes GiftType 3.
                    if (keyValue.Key.StartsWith("10"))
                    {
                        int _data = int.Parse(keyValue.Key.Replace("10", string.Empty));
                        GiftType tcode = (GiftType)_data;

                        int price = gift_json.ToInt("price");
                        string item_name = gift_json.ToString("item_name");
                        string currency = gift_json.ToString("currency");
                        int priority = gift_json.ToInt("priority");
                        int display_sec = gift_json.ToInt("display_sec");

                        // BuildGift keeps the first entry for each type, so a later catalog update
                        // cannot change an existing gift's price.
                        BuildGift(tcode, item_name, price, currency, priority, display_sec);
                        
                    }
                }
            }
            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SyncGiftsList]:" + json.serialized;
        }
        //送禮物
        void SendGiftCallBack(JSON json)
        {           
            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SendGiftCallBack]:" + json.serialized;

            // The sender index defaults to 0, the local box, when no box holds the "send" id; if
            // several match, the last one wins.
            int SendId = 0;
            for (int i = 0; i < m_I17AvatorInfoExampleList.Count; i++)
            {
                if (m_I17AvatorInfoExampleList[i].PlayerID == json.ToString("send")) {                    
                    SendId = i;
                }
            }

            List<string> Receive = new List<string>();
            Receive = json.ToList<string>("receive");
            List<int> which = new List<int>();
            // Each receiver id becomes a box index; ids with no box are skipped, so the throw only
            // targets visible players.
            for (int i = 0; i < Receive.Count; i++)
            {
                for (int j = 0; j < m_I17AvatorInfoExampleList.Count; j++)
                {
                    if (m_I17AvatorInfoExampleList[j].PlayerID == Receive[i]) {
                        which.Add(j);                        
                    }
                }
            }
            // Item types are numeric strings with 100 added, the reverse of SpendGiftOneBtn's "10"
            // prefix: "103" minus 100 gives GiftType 3.
            int _data = int.Parse(json.ToString("item_type"));
            GiftType _type = (GiftType)(_data - 100);
            GiveGiftToSomeone(_type, SendId, which);//準備開始扔禮物
        }

        //表情跟訊息的callback
        void SyncDialogueList(JSON json)
        {
            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SyncDialogueList]:" + json.serialized;
        }
        void SyncEmoticonsList(JSON json)
        {
            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SyncDialogueList]:" + json.serialized;
        }
        void SyncSendEmoticonsCallBack(JSON json)
        {
            string type = json.ToString("type");
            // The emoticon id is parsed as an integer, so "02" becomes 2; a non-numeric id throws
            // FormatException.
            int id = int.Parse(json.ToString("id"));
            string playerid = json.ToString("player_id");

            // Unknown player ids fall back to box 0.
            int whichres = 0;
            for (int i = 0; i < m_I17AvatorInfoExampleList.Count; ++i)
            {
                if (m_I17AvatorInfoExampleList[i].PlayerID == playerid)
                {
                    whichres = i;
                }
            }
            m_I17AvatorInfoExampleList[whichres].ShowEmoticon(type, id);
            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SyncSendEmoticonsCallBack]:" + json.serialized;
        }
        void SyncSendDialogueCallBack(JSON json)
        {

            string type = json.ToString("type");
            string id = json.ToString("id");
            string playerid = json.ToString("player_id");
            int whichres = 0;
            for (int i = 0; i < m_I17AvatorInfoExampleList.Count; ++i)
            {
                if (m_I17AvatorInfoExampleList[i].PlayerID == playerid)
                {
                    whichres = i;
                }
            }

            JSON json_extra =  json.ToJSON("extra_data");
            int money = 0;
            // total_win is read only when the serialized extra data contains that key; otherwise
            // money stays 0.
            if (json_extra != null && json_extra.serialized.Contains("total_win"))
            {
                money = json_extra.ToInt("total_win");
            }

            // The avatar reacts first, then a bubble is added to the chat list with the same type,
            // id and amount.
            m_I17AvatorInfoExampleList[whichres].ShowBigAward(type, id, money);

            ShowDialogue(whichres, type, id, money);

            if (m_DebugUILabel != null)
                m_DebugUILabel.text = "PlayTogetherTestUI[SyncSendDialogueCallBack]:" + json.serialized;
        }


        //放進禮物列表提供給玩家
        void BuildGift(GiftType giftType, string item_name, int price, string currency, int priority, int display_sec)
        {        
            if (m_dicGiftInfoList == null) {
                m_dicGiftInfoList = new Dictionary<GiftType, GiftItemInfo>();
            }
            if (!m_dicGiftInfoList.ContainsKey(giftType))
            {            
                GiftItemInfo GiftInfo = new GiftItemInfo();
                GiftInfo.item_name = item_name;
                GiftInfo.currency = currency;
                GiftInfo.price = price;
                GiftInfo.priority = priority;
                GiftInfo.display_sec = display_sec;

                m_dicGiftInfoList.Add(giftType, GiftInfo);
            }            
        }

        //用於個人資料卡上的遊戲聊天選單
        public void ShowSocialInfo(GameObject go)
        {
            // The box index is parsed from the GameObject name, so "PlayerInfoBox4" gives 4; a
            // name in any other format throws.
            int fixI = int.Parse(go.name.Replace("PlayerInfoBox", string.Empty));
            // Remembers this box's player as the target for SpendGiftOneBtn.
            m_choseGiftplayerid = m_I17AvatorInfoExampleList[fixI].PlayerID;//預設為選中的對象,這邊預設找到人後繼續處理                                                                                                                       
            // Boxes 3 and up open the menu 455 units to the left and lower boxes open it 160 units
            // to the right, which keeps it on the screen.
            if (fixI >= 3)
            {//位置在右方
                go.transform.Find("socialbtngroup").localPosition = (Vector3.left * 455);
            }
            else
            {//位置在左方
                go.transform.Find("socialbtngroup").localPosition = (Vector3.right * 160);
            }
            go.transform.Find("socialbtngroup").gameObject.SetActive(true);

        }//顯示互動對象

        //選中禮物圖片變換
        public void ChoseGift(GameObject go)
        {
            // Resets every gift sprite to state 0 and then highlights the clicked one with state
            // 1.
            for (int i = 0; i < GiftSpriteChangeList.Count; ++i)
            {
                GiftSpriteChangeList[i].ChangeSprite(0);
            }
            string whichgift = go.name.Replace("Gift", string.Empty);
            // The highlight index comes from the button name, so "Gift2Btn" gives 2, while the
            // gift type comes from the child Label's text.
            int _data = int.Parse(whichgift.Replace("Btn", string.Empty));
            GiftSpriteChangeList[_data].ChangeSprite(1);


            _data = int.Parse(go.transform.Find("Label").GetComponent<UILabel>().text.Replace("Gift", string.Empty));
            // The label number is off by one from the enum: label "Gift2" gives GiftType 3.
            m_choseGiftType = (GiftType)(_data+1);

            if (m_dicGiftInfoList == null) {
                m_dicGiftInfoList = new Dictionary<GiftType, GiftItemInfo>();
            }
            // The price comes from the catalog when the type is present; otherwise the fixed
            // fallback below is used.
            if (m_dicGiftInfoList.ContainsKey(m_choseGiftType))             {
                m_choseprice = m_dicGiftInfoList[m_choseGiftType].price;
            }else
            {
                m_choseprice = 11;
            }
        }

        //送禮物(給一個人禮物)
        public void SpendGiftOneBtn()
        {
            CloseGiftShopPanel();
            List <string>Ids = new List<string>();
            Ids.Add(m_choseGiftplayerid);
            string item_type="10";//禮物類型
            // Builds the server item code by putting "10" in front of the enum value, so GiftType
            // 3 is sent as "103".
            item_type += ((int)m_choseGiftType).ToString();

            if (Ids.Count > 0)
            {
                GameClient.Instance.CollaborativeSystem.SendGift(Ids, item_type);
            }
        }//送禮物給一個人

        //送禮物(給所有人禮物)
        public void SpendGiftallBtn()
        {
            CloseGiftShopPanel();
            List<string> Ids = new List<string>();
            // Starts at 1 so box 0, the local player, is never a receiver, and only occupied boxes
            // are added.
            for (int fixI = 1; fixI < m_I17AvatorInfoExampleList.Count; fixI++)
            {
                if (m_I17AvatorInfoExampleList[fixI].HavePlayer)//可以給玩家禮物
                {
                    Ids.Add(m_I17AvatorInfoExampleList[fixI].PlayerID);
                }
            }
            string item_type = "10";//禮物類型
            item_type += ((int)m_choseGiftType).ToString();

            // Nothing is sent when no other player is seated.
            if (Ids.Count > 0)
            {
                GameClient.Instance.CollaborativeSystem.SendGift(Ids, item_type);
            }
        }//送禮物給所有人

        //清理禮物列表
        void ClearGiftList()
        {
            // Each gift object is deactivated before Destroy so it vanishes this frame, then the
            // list is replaced with an empty one.
            if (GiftList != null)
            {
                if (GiftList.Count > 0)
                {
                    for (int i = 0; i < GiftList.Count; ++i)
                    {
                        GiftList[i].SetActive(false);
                        Destroy(GiftList[i]);
                    }
                }
            }
            GiftList = new List<GameObject>();
        }//清理禮物列表

        //發送禮物列表給指定玩家
        public void GiveGiftToSomeone(GiftType gifttype, int whichonegive, List<int> whichonget)
        {
            // One hidden clone per receiver is made under HeadGroup, starting at the sender's
            // avatar and ending at the receiver's plus MoveGiftStartPos.
            List<GiveGiftInfo> templist = new List<GiveGiftInfo>();
            if (whichonget.Count > 0)
            {
                for (int i = 0; i < whichonget.Count; ++i)
                {
                    GameObject GiftPrefabClone = Instantiate(m_GiftPrefab, GameObject.Find("MainGame/UI Root (2D) MainGame/Camera/I17Root/I17SocialPanel/HeadGroup").transform);
                    GiftPrefabClone.GetComponent<NGUISpriteChange>().ChangeSprite((int)gifttype);//由哪個玩家發第幾個禮物
                    GiftPrefabClone.transform.position = m_I17AvatorInfoExampleList[whichonegive].Avatar.transform.position;//出發點
                    GiftPrefabClone.transform.localScale = Vector3.one;
                    // The receiver's box index is stored in the info so _GiveGiftTween can call
                    // ShowGift on that avatar when the throw lands.
                    GiveGiftInfo _GiftInfo = new GiveGiftInfo(GiftPrefabClone, m_I17AvatorInfoExampleList[whichonegive].Avatar.transform.position, m_I17AvatorInfoExampleList[whichonget[i]].Avatar.transform.position + MoveGiftStartPos, gifttype, whichonget[i]);
                    _GiftInfo.GiftPrefab.SetActive(false);
                    templist.Add(_GiftInfo);
                }
                // Only one batch animates at a time; a batch that arrives during an animation
                // waits in m_qTweenList in arrival order.
                if (!isShowGiftTween)//如果現在未發禮物
                {
                    TweenList = templist;
                    // Started by name, so the string must match the coroutine method's name.
                    StartCoroutine("_GiveGiftTween");
                }
                else
                {
                    m_qTweenList.Enqueue(templist);//放到子列表裡
                }

            }

        }

        /// <summary>
        /// Timeline for one batch: every clone is moving by 0 s, reaches its endpoint at 2 s,
        /// reaches 2x scale at 1 s and is back to 1x by 1.5 s. ShowGift fires at 2.25 s, and
        /// cleanup happens at 2.35 s.
        /// </summary>
        IEnumerator _GiveGiftTween()
        {
            //發禮物
            isShowGiftTween = true;
            for (int i = 0; i < TweenList.Count; ++i)
            {
                TweenList[i].GiftPrefab.SetActive(true);//顯示開始後移動
                TweenList[i].GiftPrefab.transform.DOMove(TweenList[i].Endpoint, 2f);
                TweenList[i].GiftPrefab.transform.DOScale(Vector3.one*2, 1);                                                                         
            }
            yield return new WaitForSeconds(1);
            for (int i = 0; i < TweenList.Count; ++i)                                                                                                    
            {                                                                                                            
                TweenList[i].GiftPrefab.transform.DOScale(Vector3.one, 0.5f);
            }
            
            // Waits 1.25 s after the 1 s mark, which is past the 2 s move, so the gift reaches the
            // receiver before ShowGift runs.
            yield return new WaitForSeconds(1f+0.25f);


            for (int i = 0; i < TweenList.Count; ++i)//顯示角色禮物後扔進角色頭上的生命
            {
                m_I17AvatorInfoExampleList[TweenList[i].Pos].ShowGift(TweenList[i].GiftType);
            }
            yield return new WaitForSeconds(0.1f);
            // Cleared before DestroyTweenList, which can start the next queued batch and set the
            // flag back to true.
            isShowGiftTween = false;
            DestroyTweenList();
        }

        /// <summary>
        /// Destroys the finished batch's clones, then starts the oldest queued batch if one is
        /// waiting, which chains batches one after another.
        /// </summary>
        void DestroyTweenList()
        {
            if (TweenList != null)
            {
                if (TweenList.Count > 0)
                {
                    for (int i = 0; i < TweenList.Count; ++i)
                    {
                        TweenList[i].GiftPrefab.SetActive(false);
                        Destroy(TweenList[i].GiftPrefab);
                    }
                }
                else
                {
                    TweenList = null;//如果list之中沒有要移動則設為null
                }
            }

            if (m_qTweenList == null)
            {                
                    m_qTweenList = new Queue<List<GiveGiftInfo>>();//實體化隊列                
            }

            if (m_qTweenList.Count >= 1)
            {
                TweenList = m_qTweenList.Dequeue();
                StartCoroutine("_GiveGiftTween");
            }
        }

        //發送表情
        public void ShowEmoticon(GameObject go)
        {
            // The emoticon number comes from the button's Label text and is padded to two digits:
            // "Emoticon5" is sent as "05" and "Emoticon12" as "12".
            int _data = int.Parse(go.transform.Find("Label").GetComponent<UILabel>().text.Replace("Emoticon", string.Empty));            
            string whichemoticon = "0"+ _data.ToString();
            if (_data >= 10)
            {
                whichemoticon = _data.ToString();
            }
            GameClient.Instance.CollaborativeSystem.SendEmoticon("normal", whichemoticon);
            CloseEmoticonsGroup();
        }//送表情用


        //表情，文字框，對話框
        void ShowDialogue(int playerindex, string Types, string id, int money = 0)
        {
            // Each bubble is a new child of the scroll view and is linked to it through
            // UIDragScrollView, so dragging a bubble scrolls the list.
            GameObject dialogue = Instantiate(m_DialoguePrefab, m_goDialogueScrollView.transform);
            // Bubbles stack downward from y = 215 in steps of 160, so the third bubble (textorder
            // 2) sits at y = -105.
            dialogue.transform.localPosition = new Vector3(-42, DialogueinitPosY - (DialogueNewline * textorder), 0);
            dialogue.GetComponent<UIDragScrollView>().scrollView = m_goDialogueScrollView.GetComponent<UIScrollView>();
            dialogue.transform.Find("PlayerName").GetComponent<UILabel>().text = m_I17AvatorInfoExampleList[playerindex].PlayerNickname;

            UserFBPic.ThirdPartyPicInfo userpicinfo = new UserFBPic.ThirdPartyPicInfo(m_I17AvatorInfoExampleList[playerindex].PlayerID, m_I17AvatorInfoExampleList[playerindex].UserTexture_id, m_I17AvatorInfoExampleList[playerindex].UserTexture_type);
            dialogue.transform.Find("UserTexture").GetComponent<UserFBPic>().SetUserPic(userpicinfo);
            // An "award" dialogue shows a fixed big-win text followed by the amount; any other
            // type shows the raw id as text.
            if (Types == "award")
            {
                dialogue.transform.Find("DialogueFrame/Text").GetComponent<UILabel>().text = "BIG WIN!!\nYA!I'm get a big award about"+money.ToString();
            }
            else
            {
                dialogue.transform.Find("DialogueFrame/Text").GetComponent<UILabel>().text = id;
            }
            textorder++;
        }
    }
}
