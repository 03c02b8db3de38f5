/*
 * Talks to the server about the gift box. SendGetGiftInfo asks for the gift list, and
 * PullGiftBoxCallback parses the reply into GiftBoxData objects held in GiftDataList, then reports
 * through OnPullGiftBoxCallback. SendCollectGift claims one gift by ID. SendCollectGiftCallback
 * parses that reply into CollectGiftData, updates the player's coin total when the claim
 * succeeded, and passes the data to OnCollectGiftCallback. The two nested classes are read-only
 * views over reply JSON, filled once in their constructors.
 */
using System;
using System.Collections.Generic;
using Ark;
public class GiftBoxPageCtrl
{
    /// <summary>
    /// Gets true once a new gift list has been stored, and false when the reply has no data or no
    /// gift_list; it is not called when the request fails or parsing throws.
    /// </summary>
    public Action<bool> OnPullGiftBoxCallback;
    /// <summary>
    /// Receives the parsed collect reply after each successful request.
    /// </summary>
    public Action<CollectGiftData> OnCollectGiftCallback;

    /// <summary>
    /// Null until the first successful pull; each successful pull replaces it with a new list, and
    /// a failed pull leaves the old one in place.
    /// </summary>
    private List<GiftBoxData> m_GiftDataList;
    private NetCnct m_Netcnct = NetCnct.Instance;

    public List<GiftBoxData> GiftDataList
    {
        get { return m_GiftDataList; }
    }

    /// <summary>
    /// 傳送send cmd
    /// </summary>
    public void SendGetGiftInfo()
    {
        JSON _SendingData = new JSON();
        // Asks only for gifts of type gem_to_coin, sent as a one-item array.
        _SendingData["type"] = new string[] { "gem_to_coin" };
        m_Netcnct.SendCmd(CMD.PULL_GIFT_BOX, _SendingData, PullGiftBoxCallback);
    }

    /// <summary>
    /// 取得Data後把資料Parse
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    public void PullGiftBoxCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed request is only logged; OnPullGiftBoxCallback is not invoked, so a listener
        // waiting on it hears nothing.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {//Send Error!
            ArkDebug.LogError("PullGiftBoxCallback callback: " +
                "sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        // Any exception during parsing, including one from a GiftBoxData constructor, is logged
        // and swallowed without calling OnPullGiftBoxCallback.
        try
        {
            JSON _DataJS = cmdData.ToJSON("data");
            if (_DataJS == null)
            {
                Debug.LogError("[GiftBox] pull gift box data is null !! ");
                if (OnPullGiftBoxCallback != null)
                {
                    OnPullGiftBoxCallback(false);
                }

                return;
            }

            JSON[] _GiftListJS = _DataJS.ToArray<JSON>("gift_list");
            if (_GiftListJS != null)
            {
                // The list is rebuilt from scratch, so gifts missing from this reply disappear
                // from GiftDataList.
                m_GiftDataList = null;
                m_GiftDataList = new List<GiftBoxData>();
                for (int i = 0; i < _GiftListJS.Length; ++i)
                {
                    m_GiftDataList.Add(new GiftBoxData(_GiftListJS[i]));
                }

                if (OnPullGiftBoxCallback != null)
                {
                    OnPullGiftBoxCallback(true);
                }
            }
            else
            {
                if (OnPullGiftBoxCallback != null)
                {
                    OnPullGiftBoxCallback(false);
                }
            }
        }
        catch (Exception _Ex)
        {
            Debug.LogError("[GiftBox] pull gift box exception!! " + _Ex.ToString());
        }
    }

    /// <summary>
    /// 收到禮物時發送要求
    /// </summary>
    /// <param name="_sGiftID">禮物編號</param>
    public void SendCollectGift(string _sGiftID)
    {
        JSON _SendingData = new JSON();
        _SendingData["gift_id"] = _sGiftID;
        // The reply is handled by SendCollectGiftCallback.
        m_Netcnct.SendCmd(CMD.COLLECT_GIFT, _SendingData, SendCollectGiftCallback);
    }

    /// <summary>
    /// 收到禮物後回覆
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    public void SendCollectGiftCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed request is only logged, and OnCollectGiftCallback is not invoked.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {//Send Error!

            ArkDebug.LogError("SentCollectGiftCallback callback: " +
                "sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        try
        {
            JSON _DataJS = cmdData.ToJSON("data");
            if (_DataJS == null && OnCollectGiftCallback != null)
            {
                OnCollectGiftCallback(null);
            }

            CollectGiftData _CollectGiftData = new CollectGiftData(_DataJS);
            // A result of 1 means the claim succeeded; only then is the stored coin total
            // overwritten with the server's value and the top bar refreshed, if it exists.
            if (_CollectGiftData.iResult == 1)
            {
                UserData.Instance.m_dCoinNum = _CollectGiftData.dUserCoin;

                // 更新金額
                if (TopBarMainRoot.MonoRef != null)
                {
                    TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum);
                }
            }

            // Called for every parsed reply whatever iResult is, so listeners must check iResult
            // themselves.
            if (OnCollectGiftCallback != null)
            {
                OnCollectGiftCallback(_CollectGiftData);
            }
        }
        catch (Exception _Ex)
        {
            Debug.LogError("[GiftBox] Collect gift exception!! " + _Ex.ToString());
        }
    }

    /// <summary>
    /// Read-only copy of one gift_list entry; every field is set in the constructor and exposed
    /// through a getter whose summary names its JSON key.
    /// </summary>
    public class GiftBoxData
    {
        private string m_sGiftID = string.Empty;
        private string m_sUserName = string.Empty;
        private string m_sUserID = string.Empty;
        private string m_sCountry = string.Empty;
        private string m_sType = string.Empty;
        private string m_sMsg = string.Empty;
        private double m_dGiftValue;
        private double m_dTime;
        private bool m_isNewTag;
        private bool m_isCanCollect;
        private ThirdPartyType m_ThirdPartyType;
        private string m_sPicUrl = string.Empty;
        private string m_sThirdPartyID = string.Empty;

        public GiftBoxData(JSON _DataJS)
        {
            m_sGiftID = _DataJS.ToString("gift_id");
            m_sUserID = _DataJS.ToString("user_id");
            m_sUserName = _DataJS.ToString("nickname");
            m_sMsg = _DataJS.ToString("msg");
            m_dGiftValue = _DataJS.ToDouble("coin_receive");
            m_dTime = _DataJS.ToDouble("timestamp");
            m_isNewTag = _DataJS.ToBoolean("new_tag");
            m_isCanCollect = _DataJS.ToBoolean("can_collect");
            m_sType = _DataJS.ToString("type");
            m_sCountry = _DataJS.ToString("custom_country");

            // third_party_info gives the sender's account type; only twitter and wechat also read
            // pic_url, so sPicUrl stays empty for the others.
            JSON _DataThird = _DataJS.ToJSON("third_party_info");
            m_sThirdPartyID = _DataThird.ToString("id");
            // The type is lowercased first, so "Facebook" and "facebook" match alike; any unlisted
            // type falls back to GUEST.
            switch (_DataThird.ToString("type").ToLower())
            {
                case "guest":
                    m_ThirdPartyType = global::ThirdPartyType.GUEST;
                    break;
                case "facebook":
                    m_ThirdPartyType = global::ThirdPartyType.FACEBOOK;
                    break;
                case "twitter":
                    m_ThirdPartyType = global::ThirdPartyType.TWITTER;
                    m_sPicUrl = _DataThird.ToString("pic_url");
                    break;
                case "dalverex":
                    m_ThirdPartyType = global::ThirdPartyType.DALVEREX;
                    break;
                case "wechat":
                    m_ThirdPartyType = global::ThirdPartyType.WECHAT;
                    m_sPicUrl = _DataThird.ToString("pic_url");
                    break;
                default:
                    m_ThirdPartyType = global::ThirdPartyType.GUEST;
                    break;
            }
        }

        /// <summary>
        /// gift_id
        /// 禮物編號
        /// </summary>
        public string sGiftID
        {
            get { return m_sGiftID; }
        }

        /// <summary>
        /// nickname
        /// 使用者名稱
        /// </summary>
        public string sUserName
        {
            get { return m_sUserName; }
        }

        /// <summary>
        /// user_id
        /// 使用者ArkID
        /// </summary>
        public string sUserID
        {
            get { return m_sUserID; }
        }

        /// <summary>
        /// custom_country
        /// 國家
        /// </summary>
        public string sCountry
        {
            get { return m_sCountry; }
        }

        /// <summary>
        /// type
        /// 禮物代碼
        /// </summary>
        public string sType
        {
            get { return m_sType; }
        }

        /// <summary>
        /// msg
        /// 訊息
        /// </summary>
        public string sMsg
        {
            get { return m_sMsg; }
        }

        /// <summary>
        /// coin_receive
        /// 內容金額
        /// </summary>
        public double dGiftValue
        {
            get { return m_dGiftValue; }
        }

        /// <summary>
        /// timestamp
        /// 發送時間
        /// </summary>
        public double dTime
        {
            get { return m_dTime; }
        }

        /// <summary>
        /// new_tag
        /// 是否為新的
        /// </summary>
        public bool isNewTag
        {
            get { return m_isNewTag; }
        }

        /// <summary>
        /// can_collect
        /// 可以接收禮物
        /// </summary>
        public bool isCanCollect
        {
            get { return m_isCanCollect; }
        }

        /// <summary>
        /// third_party_info
        /// 第三方資訊
        /// </summary>
        public ThirdPartyType ThirdPartyType
        {
            get { return m_ThirdPartyType; }
        }

        /// <summary>
        /// third_party_info
        /// 第三方資訊-圖片網址
        /// (顯示圖片時可以用這個網址下載)
        /// </summary>
        public string sPicUrl
        {
            get { return m_sPicUrl; }
        }

        /// <summary>
        /// third_party_info
        /// 第三方資訊-使用者ID
        /// </summary>
        public string sThirdPartyID
        {
            get { return m_sThirdPartyID; }
        }
    }

    /// <summary>
    /// Reply to a collect request: the result flag, the gift ID and the player's coin total after
    /// the claim.
    /// </summary>
    public class CollectGiftData
    {
        private int m_iResult;
        private string m_sGiftID = string.Empty;
        private double m_dUserCoin;

        public CollectGiftData(JSON _DataJS)
        {
            m_iResult = _DataJS.ToInt("result");
            m_sGiftID = _DataJS.ToString("gift_id");
            // The coin total comes from the nested user_info object, not from the top level of
            // data.
            m_dUserCoin = _DataJS.ToJSON("user_info").ToDouble("coin");
        }

        /// <summary>
        /// result
        /// 是否成功
        /// </summary>
        public int iResult
        {
            get { return m_iResult; }
        }

        /// <summary>
        /// gift_id
        /// 禮物編號
        /// </summary>
        public string sGiftID
        {
            get { return m_sGiftID; }
        }

        /// <summary>
        /// user_info
        /// 資訊 -> coin
        /// 使用者身上金額
        /// </summary>
        public double dUserCoin
        {
            get { return m_dUserCoin; }
        }
    }
}
