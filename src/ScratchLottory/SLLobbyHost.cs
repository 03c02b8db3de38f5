/*
 * Runs the scratch-card lobby scene. On Start it hooks its handlers onto SLCtrl's events, asks the
 * server to enter the lobby behind a loading circle, and starts the background music. The enter
 * reply builds the card menu from SLCtrl's icon data; card-info and purchase replies refresh one
 * icon, or rebuild the whole lobby when null; ticker replies go to the menu. OnDestroy unhooks the
 * handlers, cleans the menu and SLCtrl, and drops the reference.
 */
using UnityEngine;
using Ark;
using System.Collections.Generic;
using GameCenter;

namespace ScratchLottory
{
    public class SLLobbyHost : MonoBehaviour 
    {
        //Mono References
        SLCtrl m_Ctrl;
        [SerializeField] private Transform m_LoadingCircleTf;
        [SerializeField] private SLLobbyCardMenu m_SLLobbyCardMenu;
        [SerializeField] private GameCenterBuyGems m_GameCenterBuyGems;
        [SerializeField] private FireworkManager m_FireworkManager;
        [SerializeField] private Transform m_RefreshBtn;
        [SerializeField] private AudioCtrlManager m_AudioCtrlManager;

        Coroutine m_RefreshBtnShowCor;

        // Use this for initialization
        void Start()
        {
            Init();
            // Init runs first so the handlers are registered before the enter reply can arrive.
            SendEnterSLLobbyCmd();
            PlayBgm();
        }

        private void Init()
        {
            m_Ctrl = SLCtrl.Instance;
            m_Ctrl.SetAudioManager(m_AudioCtrlManager);
            if (m_FireworkManager != null) m_Ctrl.SetUpCoinFireworker(m_FireworkManager);

            SLCtrl.Instance.SendFreeSLCardNotice();
            RegisterAction();
            
            if (TopBarManager.MonoRef != null) TopBarManager.MonoRef.SetTopBarDisplay();

            m_SLLobbyCardMenu.Init();
            m_GameCenterBuyGems.InitGemAmount(UserData.Instance.m_dGemNum);
        }

        private void SendEnterSLLobbyCmd()
        {
            SetLoadingCircleEnabled(true);
            m_Ctrl.SendEnterSLLobby();
        }

        private void Clean()
        {
            // Unregistering comes first so that SLCtrl no longer holds handlers of this destroyed
            // object.
            UnregisterAction();
            
            m_SLLobbyCardMenu.Clean();
            m_Ctrl.Clean();
            m_Ctrl = null;
        }

        private void CreateIconMenu(List<SLCardIconData> _DataList)
        {
            m_SLLobbyCardMenu.CreateIcon(_DataList.ToArray());
        }

        private void SetLoadingCircleEnabled(bool _isEnabled)
        {
            m_LoadingCircleTf.gameObject.SetActive(_isEnabled);
        }

        public void ClickLuckyWinnersBtn()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SCRATCH_CARD_HISTORY, string.Empty, string.Empty, false);

            JSON js = new JSON();
            js["lang"] = LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty);
            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SL_LUCKY_WINNERS_WINDOW, js, true, true, false);
        }

        #region Action

        private void RegisterAction()
        {
            m_Ctrl.OnEnterSLlobbyCallBack += OnEnterSLlobbyCallBack;
            m_Ctrl.OnGetSpecifySLInfoCallBack += OnGetSpecifySLInfoCallBack;
            m_Ctrl.m_BuySLCallback += OnBuySLCardCallback;
            m_Ctrl.OnGetSLCardNewsTickerCallBack += OnGetSLCardNewsTickerCallBack;
        }


        private void UnregisterAction()
        {
            m_Ctrl.OnEnterSLlobbyCallBack -= OnEnterSLlobbyCallBack;
            m_Ctrl.OnGetSpecifySLInfoCallBack -= OnGetSpecifySLInfoCallBack;
            m_Ctrl.m_BuySLCallback -= OnBuySLCardCallback;
            m_Ctrl.OnGetSLCardNewsTickerCallBack -= OnGetSLCardNewsTickerCallBack;
        }

        private void OnEnterSLlobbyCallBack(bool _isSuccess)
        {
            if (!_isSuccess)
            {
                // On failure the loading circle stays on, and the popup calls
                // ClickErrorMsgBackToGameCenter by name on this object.
                string content = "Enter SL Lobby Error";

                PopUpMessageCtrl.ShowStringPopUpMessage(
                    PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                    content,
                    this.gameObject,
                    "ClickErrorMsgBackToGameCenter",
                    false,
                    true);
            }
            else
            {
                SetLoadingCircleEnabled(false);

                List<SLCardIconData> _DataList = m_Ctrl.LobbySLTicketIconDataList;
                // The icon list is read from SLCtrl after the reply rather than from the callback
                // argument.
                CreateIconMenu(_DataList);
            }
        }

        private void OnGetSpecifySLInfoCallBack(JSON _JsData)
        {
            if (_JsData == null)
            {
                // A null payload leaves no single icon to update, so the whole lobby is rebuilt
                // from a fresh enter request.
                RefreshLobby();
            }
            else
            {
                m_SLLobbyCardMenu.RefreshIcon(_JsData);
            }
        }

        private void OnBuySLCardCallback(JSON _JsData)
        {
            if (_JsData != null)
            {
                // A non-null purchase reply refreshes only the icon whose card_id it carries.
                m_SLLobbyCardMenu.RefreshIcon(_JsData);
            }
            else
            {
                RefreshLobby();
            }
        }

        private void OnGetSLCardNewsTickerCallBack(JSON _JsData)
        {
            //-{"main_cmd":"ok","stack":"","data":{"code":0,"data":{"cards":{"card_stand01":{"content":["da","aa"]}},"frequency":20}}}
            if (_JsData != null)
            {
                m_SLLobbyCardMenu.UpdateNewTickers(_JsData);
            }
        }

        public void RefreshLobby()
        {
            // The menu is cleaned first so the enter reply builds a fresh icon list, and the
            // loading circle shows again in the meantime.
            m_SLLobbyCardMenu.Clean();
            SendEnterSLLobbyCmd();
        }

        #endregion
        #region Button Event

        public void ClickErrorMsgBackToGameCenter()
        {
            if (TopBarMainRoot.MonoRef != null)
            {
                TopBarMainRoot.MonoRef.ClickBackButton();
            }
        }

        void OnDestroy()
        {
            Clean();
        }

        #endregion

        #region AudioManager
        void PlayBgm()
        {
            // Plays music entry 0 of this scene's AudioCtrlManager.
            m_AudioCtrlManager.PlayMusic(0, true, true);
        }

        #endregion
    }
}
