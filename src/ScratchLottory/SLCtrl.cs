using System;
using System.Collections;
using System.Collections.Generic;
using Ark;
using UnityEngine;
using UnityEngine.Networking;

namespace ScratchLottory
{
    /// <summary>Picture slot of a scratch card.</summary>
    public enum SLTextureType
    {
        BACKGROUND,
        COVER,
        LOGO,
    }

    /// <summary>Currency a card is bought with.</summary>
    public enum COST_TYPE
    {
        COIN,
        GEM,
    }

    /// <summary>Coin (0) or gem (1) sprite of the lucky-winners list.</summary>
    public enum Currency_Type
    {
        Coins = 0,
        GEMs = 1,
    }

    /// <summary>Result of one scratch card ("win_result").</summary>
    public enum WIN_TYPE
    {
        NON,
        NORMAL,
        MINOR,
        MAJOR,
        GRAND,
    }

    /// <summary>Panels of the card info window.</summary>
    public enum INFOSTATE
    {
        OPEN,
        MOVE,
        INFOWINDOW,
        SINGLEWINDOW,
        REDEEMWINDOW,
        RESULTWINDOW,
        FINISHWINDOW,
    }

    /// <summary>Sounds of the buy buttons.</summary>
    public enum SLMusicType
    {
        BUY = 1,
        ADD = 2,
        MINUS = 3,
    }

    /// <summary>
    /// Hub of the scratch-card lottery: the lobby card list, card info, buying, winner lists, news
    /// tickers and the free-card notice, each reply handed to the listening window; also the card
    /// picture downloads and the lobby's sound player. One shared instance (not a component).
    /// </summary>
    public class SLCtrl : NetBase
    {
        /// <summary>Sound indexes of a card result.</summary>
        public enum MySLMusicKind
        {
            NO_WIN_AUDIO = 8,
            REGULAR_WIN_AUDIO = 9,
            MINOR_WIN_AUDIO = 10,
            GRAND_WIN_AUDIO = 11,
        }

        private static SLCtrl s_Instance;
        public static SLCtrl Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new SLCtrl();
                }
                return s_Instance;
            }
        }

        public Action<bool> OnEnterSLlobbyCallBack;
        public Action<JSON> OnGetSpecifySLInfoCallBack;
        public Action<JSON> OnGetSLCardNewsTickerCallBack;
        public Action<JSON> OnGetSLCardWinnerListCallBack;
        public Action<JSON> OnGetSLCardHistoryCallBack;
        public Action<JSON> m_BuySLCallback;
        /// <summary>Called once the free-card notice is done (shown and closed, or nothing to show).</summary>
        public Action OnFinishFreeCardNotice;

        /// <summary>Cards of the last lobby reply.</summary>
        public List<SLCardIconData> LobbySLTicketIconDataList = new List<SLCardIconData>();

        private AudioCtrlManager m_AudioManager;
        public AudioCtrlManager AudioManager { get { return m_AudioManager; } }
        private FireworkManager m_CoinFireworker;

        public void SetAudioManager(AudioCtrlManager _audioManager)
        {
            m_AudioManager = _audioManager;
        }

        public void SetUpCoinFireworker(FireworkManager _fireworker)
        {
            m_CoinFireworker = _fireworker;
        }

        /// <summary>Drops the lobby's listeners and scene objects when the lobby closes.</summary>
        public void Clean()
        {
            OnEnterSLlobbyCallBack = null;
            OnGetSpecifySLInfoCallBack = null;
            OnGetSLCardNewsTickerCallBack = null;
            OnGetSLCardWinnerListCallBack = null;
            OnGetSLCardHistoryCallBack = null;
            m_BuySLCallback = null;
            m_AudioManager = null;
            m_CoinFireworker = null;
        }

        #region Commands
        /// <summary>data.cards[] → LobbySLTicketIconDataList.</summary>
        public void SendEnterSLLobby()
        {
            Send(CMD.ENTER_SL_LOBBY, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                JSON data = GetData(s, d);
                if (data != null)
                {
                    LobbySLTicketIconDataList.Clear();
                    JSON[] cards = data.ToArray<JSON>("cards");
                    for (int i = 0; cards != null && i < cards.Length; i++)
                    {
                        LobbySLTicketIconDataList.Add(new SLCardIconData(cards[i]));
                    }
                }
                if (OnEnterSLlobbyCallBack != null)
                {
                    OnEnterSLlobbyCallBack(data != null);
                }
            });
        }

        public void SendGetSpecifySLCardInfo(string _strCardID)
        {
            JSON req = new JSON();
            req["card_id"] = _strCardID;
            Send(CMD.GET_SPECIFY_SL_CARD_INFO, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(OnGetSpecifySLInfoCallBack, GetData(s, d)));
        }

        /// <summary>The buy reply's data (user_buy_num, actually_buy_num, actually_pay, cards...), or null.</summary>
        public void SendBuySL(int _iAmount, string _strCardID, double _dCost, COST_TYPE _costType)
        {
            JSON req = new JSON();
            req["card_id"] = _strCardID;
            req["amount"] = _iAmount;
            req["cost"] = _dCost;
            req["cost_type"] = _costType.ToString().ToLower();
            Send(CMD.BUY_SL_CARD, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(m_BuySLCallback, GetData(s, d)));
        }

        /// <summary>The whole reply (the windows read its "data").</summary>
        public void SendGetSLCardWinnerList(string _strCardID)
        {
            JSON req = new JSON();
            req["card_id"] = _strCardID;
            Send(CMD.GET_SL_CARD_WINNER_LIST, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(OnGetSLCardWinnerListCallBack, GetData(s, d) != null ? d : null));
        }

        public void SendGetSLCardHistory(JSON _req)
        {
            Send(CMD.GET_SL_CARD_HISTORY, _req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(OnGetSLCardHistoryCallBack, GetData(s, d) != null ? d : null));
        }

        public void GetSLCardNewsTicker()
        {
            Send(CMD.GET_SL_CARD_NEWS_TICKER, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Call(OnGetSLCardNewsTickerCallBack, GetData(s, d)));
        }

        /// <summary>Shows the free-card notice when the server has one (data.has_notice, title, content, pictures); else finishes at once.</summary>
        public void SendFreeSLCardNotice()
        {
            Send(CMD.GET_FREE_SL_CARD_NOTICE, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
            {
                JSON data = GetData(s, d);
                if (data != null && data.ToBoolean("has_notice"))
                {
                    PopUpMessageCtrl.ShowGroupCompetitionReward("SLNoticeWindow", data);
                }
                else if (OnFinishFreeCardNotice != null)
                {
                    OnFinishFreeCardNotice();
                }
            });
        }

        private static JSON GetData(ArkClient.ResultStatus _status, JSON _reply)
        {
            if (_status != ArkClient.ResultStatus.OK || _reply == null || _reply.ToJSON("status").ToInt("id") != 0)
            {
                return null;
            }
            return _reply.ToJSON("data");
        }

        private static void Call(Action<JSON> _callback, JSON _data)
        {
            if (_callback != null)
            {
                _callback(_data);
            }
        }
        #endregion

        #region Cards
        /// <summary>Whether the number module of a card type and layout is in the bundles or Resources.</summary>
        public bool IsNumberModuleExist(int _iType, int _iLayout)
        {
            string strName = "ScratchCardType" + _iType + "_" + _iLayout;
            return BundleCtrl.Instance.GetResObject(strName) != null || Resources.Load(strName) != null;
        }

        /// <summary>Downloads a card picture, retrying m_iRetryCount times, then calls the data's callback.</summary>
        public IEnumerator LoadTextureByNetURL(DownloadTextureData _data)
        {
            while (true)
            {
                _data.m_Req = UnityWebRequestTexture.GetTexture(_data.m_sUrl);
                yield return _data.m_Req.SendWebRequest();
                if (string.IsNullOrEmpty(_data.m_Req.error))
                {
                    _data.m_Texture = ((DownloadHandlerTexture)_data.m_Req.downloadHandler).texture;
                    break;
                }
                if (--_data.m_iRetryCount <= 0)
                {
                    break;
                }
            }
            _data.Callback();
        }

        /// <summary>Coins fly from the position to the coin counter of the top bar.</summary>
        public void FlyCoin(Vector3 _vFrom, int _iCoinNum)
        {
            if (TopBarMainRoot.MonoRef == null)
            {
                return;
            }
            Vector3 vTo = TopBarMainRoot.MonoRef.GetCoinSymbolTransform().position;
            CoinFly.Begin(_iCoinNum, _vFrom, (_vFrom + vTo) * 0.5f, vTo, null, true);
        }

        /// <summary>Another window plays its own music: the lobby music stops, and comes back after.</summary>
        public void ElseBGMStartOnWindow(bool _bOtherMusic)
        {
            if (m_AudioManager == null)
            {
                return;
            }
            if (_bOtherMusic)
            {
                m_AudioManager.StopAllMusic();
            }
            else
            {
                m_AudioManager.PlayMusic((int)Music.Bgm3, true, true);
            }
        }
        #endregion
    }
}
