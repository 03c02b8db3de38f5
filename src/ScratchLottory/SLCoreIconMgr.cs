/*
 * Holds the display and purchase data of one scratch card, parsed from a JSON record, and the
 * state of a single texture download with its completion callback. SLCardIconData reads every
 * value once in its constructor and then exposes it read-only. The exceptions are the sold-out,
 * free and free-card flags, whose write-only setters let callers override them after parsing.
 * DownloadTextureData bundles a URL, texture kind, retry budget, web request and result texture.
 * Its Callback reads m_Texture and m_Req, so those should be filled before it is called.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace ScratchLottory
{
    public class SLCardIconData
    {
        private bool m_isSoldOut;
        private bool m_isFree;
        private bool m_isFreeCardToUse;
        /// <summary>
        /// Both level limits are filled only when the card is not available to buy; otherwise they
        /// stay 0.
        /// </summary>
        private int m_iCanBuyLv;
        private int m_iCanBuyVipLv;
        private string m_sID = string.Empty;
        private string m_sBackgroundPicUrl = string.Empty;
        private string m_sCoverPicUrl = string.Empty;
        private string m_sLogoPicUrl = string.Empty;
        /// <summary>
        /// The -1 defaults here and for type and layout remain when the constructor receives a null
        /// record.
        /// </summary>
        private double m_dPriceGem = -1d;
        private double m_dPriceCoin = -1d;
        private int m_iType = -1;
        private int m_iLayout = -1;
        /// <summary>
        /// Defaults to true, so a null record yields a card marked buyable.
        /// </summary>
        private bool m_bCanBuy = true;

        public bool isSoldOut { get { return m_isSoldOut; } }
        /// <summary>
        /// These write-only setters are the only way any value changes after construction.
        /// </summary>
        public bool SetIsSoldOut { set { m_isSoldOut = value; } }
        public bool isFree { get { return m_isFree; } }
        public bool SetIsFree { set { m_isFree = value; } }
        public bool isFreeCardToUse { get { return m_isFreeCardToUse; } }
        public bool SetIsFreeCardToUse { set { m_isFreeCardToUse = value; } }

        public double dPriceGem { get { return m_dPriceGem; } }
        public double dPriceCoin { get { return m_dPriceCoin; } }

        public int iType { get { return m_iType; } }
        public int iLayout { get { return m_iLayout; } }
        public bool bCanBuy { get { return m_bCanBuy; } }
        public int iCanBuyLv { get { return m_iCanBuyLv; } }
        public int iCanBuyVipLv { get { return m_iCanBuyVipLv; } }

        public SLCardIconData(JSON _JsData)
        {
            if(_JsData == null) {
                return;
            }
            m_sID = _JsData.ToString("card_id");
            m_sBackgroundPicUrl = _JsData.ToString("background_pic");
            m_sCoverPicUrl = _JsData.ToString("cover_pic");
            m_sLogoPicUrl = _JsData.ToString("logo_pic");
            m_isSoldOut = _JsData.ToBoolean("sold_out");
            m_isFree = _JsData.ToBoolean("is_free");
            m_isFreeCardToUse = _JsData.ToBoolean("free_card_to_use");
            // Coin and gem prices both come from the nested price object, which is looked up
            // separately for each value.
            m_dPriceCoin = _JsData.ToJSON("price").ToDouble("coin");
            m_dPriceGem = _JsData.ToJSON("price").ToDouble("gem");
            m_iType = _JsData.ToInt("type");
            m_iLayout = _JsData.ToInt("layout");
            m_bCanBuy = _JsData.ToBoolean("available_to_buy");
            // The condition object is read only for cards that are not buyable.
            if(!m_bCanBuy) {
                JSON _buyJson = _JsData.ToJSON("condition");
                m_iCanBuyLv = _buyJson.ToInt("game_lv_limit");
                m_iCanBuyVipLv = _buyJson.ToInt("vip_lv_limit");
            }
        }

        public string sID { get { return m_sID; } }
        public string sBackgroundPicUrl { get { return m_sBackgroundPicUrl; } }
        public string sCoverPicUrl { get { return m_sCoverPicUrl; } }
        public string sLogoPicUrl { get { return m_sLogoPicUrl; } }

        // 底下這區會去抓出路徑最後一層的字串 例如 "http://xxx.png" => ""11698.png"
        public string GetBackgroundPicFileName {
            get {
                if(string.IsNullOrEmpty(sBackgroundPicUrl) && !sBackgroundPicUrl.Contains("/")) {
                    return null;
                }
                return sBackgroundPicUrl.Substring(sBackgroundPicUrl.LastIndexOf('/') + 1);
            }
        }
        public string GetCoverPicFileName {
            get {
                if(string.IsNullOrEmpty(sCoverPicUrl) && !sCoverPicUrl.Contains("/")) {
                    return null;
                }
                return sCoverPicUrl.Substring(sCoverPicUrl.LastIndexOf('/') + 1);
            }
        }
        public string GetLogoPicFileName {
            get {
                if(string.IsNullOrEmpty(sLogoPicUrl) && !sLogoPicUrl.Contains("/")) {
                    return null;
                }
                return sLogoPicUrl.Substring(sLogoPicUrl.LastIndexOf('/') + 1);
            }
        }

        /// <summary>
        /// Builds a multi-line dump of the ID, background and cover URLs, flags, prices and buy
        /// limits.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "m_sID = " + sID + "\nm_sBackgroundPicUrl = " + sBackgroundPicUrl + "\nm_sCoverPicUrl = " + m_sCoverPicUrl +
                "\nm_isSoldOut = " + isSoldOut + "\nm_isFree = " + isFree +
                "\nm_dPriceGem = " + dPriceGem + "\nm_dPriceCoin = " + dPriceCoin.ToString() +
                "\nm_bCanBuy = " + m_bCanBuy +
                "\nm_iCanBuyLv = " + m_iCanBuyLv.ToString() + "\nm_iCanBuyVipLv = " + m_iCanBuyVipLv.ToString()
            );
        }
    }

    public class DownloadTextureData
    {
        public delegate void OnLoadTextureFinish(bool _isSuccess, DownloadTextureData _DownloadData);

        public string m_sUrl;
        public OnLoadTextureFinish m_OnLoadTextureFinish;
        public SLTextureType m_TextureType;
        /// <summary>
        /// Retry budget, 3 unless the constructor is given another value.
        /// </summary>
        public int m_iRetryCount = 3;
        /// <summary>
        /// Setting either this request or the texture below decides what Callback reports.
        /// </summary>
        public UnityWebRequest m_Req;
        public Texture m_Texture;

        public Downloader.FileType m_FileType = Downloader.FileType.CRMPic;

        public DownloadTextureData(string _sUrl, SLTextureType _TextureType, 
            OnLoadTextureFinish _OnLoadTextureFinish, int _iRetryCount = 3)
        {
            this.m_sUrl = _sUrl; this.m_OnLoadTextureFinish = _OnLoadTextureFinish; 
            this.m_TextureType = _TextureType; this.m_iRetryCount = _iRetryCount;
        }

        public void Callback()
        {
            // Reports success when a texture exists, or when a request exists with an empty error.
            // With neither set, it reports failure. The listener is optional, and in both cases it
            // receives this object so it can read the texture or request.
            if(m_Texture != null || (m_Req != null && string.IsNullOrEmpty(m_Req.error))) {
                if (m_OnLoadTextureFinish != null) {
                    m_OnLoadTextureFinish(true, this);
                }
            } else {
                if (m_OnLoadTextureFinish != null) {
                    m_OnLoadTextureFinish(false, this);
                }
            }
        }
    }
}
