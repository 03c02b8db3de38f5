/*
 * Hosts the Monopoly event page inside the event-system window framework and links its scene
 * controllers to the shared MonopolyCtrl singleton. Awake hands the serialized controllers and the
 * window itself to that singleton, so later Root calls and button handlers reach the same objects.
 * Root resets the controller, starts the game-initialisation coroutine from the JSON payload and
 * puts each open lobby into its window background-music mode. OnDestroy switches the lobbies back
 * and stops the running coroutines. ResetUI checks the remaining activity time and matches the
 * jackpot panel depth to this window's first panel.
 */
using SolleZa;
using Monopoly;
using Monopoly.Jackpot;
using Monopoly.MainGame;
using Monopoly.ShowAward;
using Monopoly.UI;
using System.Collections;
using UnityEngine;

namespace Monopoly
{
    public class EventSystem_MonopolyWindow : EventSystemPageBase
    {
        /// <summary>
        /// Cached from MonopolyCtrl.Instance in Awake; every later method goes through this
        /// reference rather than the singleton.
        /// </summary>
        private MonopolyCtrl m_Ctrl;

        public AudioCtrlManager m_AudioCtrl;

        public MainGameCtrl m_MainGameCtrl;

        public ShowAwardCtrl m_ShowAwardCtrl;

        public UICtrl m_UICtrl;

        public JackpotCtrl m_JackpotCtrl;
        public Transform m_JackpotCreateRoot;

        private Coroutine m_InitialCoroutine;

        /// <summary>
        /// Runs before Start and before any Root call, so the controller already holds these
        /// references when InitGame begins.
        /// </summary>
        public void Awake()
        {
            m_Ctrl = MonopolyCtrl.Instance;

            m_Ctrl.m_AudioCtrl = m_AudioCtrl;

            m_Ctrl.m_MainGameCtrl = m_MainGameCtrl;
            m_Ctrl.m_ShowAwardCtrl = m_ShowAwardCtrl;
            m_Ctrl.m_UICtrl = m_UICtrl;

            m_Ctrl.m_JacpkotCtrl = m_JackpotCtrl;

            m_Ctrl.m_Window = this;
        }

        public override void Start()
        {
            base.Start();

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_SHOW_MONOPOLY_PAGE, string.Empty, string.Empty, false);
        }

        public override void Clean()
        {
            base.Clean();
        }

        /// <summary>
        /// Reset runs before Launch so the new InitGame starts from the controller's reset state.
        /// Each lobby host below is optional; only those whose instance exists are told to enter
        /// window background-music mode, and OnDestroy sends the matching false calls.
        /// </summary>
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            if (m_Ctrl != null)
                m_Ctrl.Reset();

            Launch(_JsData);
            if (LobbyHost.MonoRef != null)
                LobbyHost.MonoRef.ElseBGMStartOnWindow(true);
            if (RichLobbyHost.MonoRef != null)
                RichLobbyHost.MonoRef.ElseBGMStartOnWindow(true);
            if (GameCenter.GameCenterManager.Instance != null)
                GameCenter.GameCenterManager.Instance.ElseBGMStartOnWindow(true);
            if (TournamentCenter.TournamentCenterManager.Instance != null)
                TournamentCenter.TournamentCenterManager.Instance.ElseBGMStartOnWindow(true);
            if(ScratchLottory.SLCtrl.Instance != null)
                ScratchLottory.SLCtrl.Instance.ElseBGMStartOnWindow(true);
            if (PKTournament.PKTourLobby.Instance != null)
                PKTournament.PKTourLobby.Instance.ElseBGMStartOnWindow(true);
            if (PKTournament.FHPKTourLobby.Instance != null)
                PKTournament.FHPKTourLobby.Instance.ElseBGMStartOnWindow(true);
            if (Arena.ArenaLobby.MonoRef != null)
                Arena.ArenaLobby.MonoRef.ElseBGMStartOnWindow(true);
            if (FishHunterLobbyMain.Instance != null)
                FishHunterLobbyMain.Instance.ElseBGMStartOnWindow(true);
        }

        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);

            // A left time of zero or less means the activity is over: the end message is shown and
            // the roll button is set to CannotRoll, but the rest of ResetUI still runs.
            double dActivityTime = _JsData.ToDouble("activity_left_time");
            if (dActivityTime <= 0)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.FIFA_EVENT_END));
                m_UICtrl.SetRollButton(UICtrl.RollButtonType.CannotRoll);
                PopUpMessageCtrl.DestroyPopUpMessageMult(MainWindow.gameObject);
            }

            // Started as a coroutine so the depth is read after this frame ends rather than
            // immediately.
            StartCoroutine(DelayToSetJackpotPanelDepth());

            if (m_OnSetUIFinish != null)
                m_OnSetUIFinish();
        }

        /// <summary>
        /// Copies the depth of the first panel from GetPanelAry into the jackpot window; nothing
        /// happens when the array is null or empty.
        /// </summary>
        private IEnumerator DelayToSetJackpotPanelDepth()
        {
            yield return new WaitForEndOfFrame();
            if (GetPanelAry() != null && GetPanelAry().Length > 0)
                m_JackpotCtrl.SetPanelDepth(GetPanelAry()[0].depth);
        }

        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);
        }

        /// <summary>
        /// Null data or a missing controller makes this a no-op. Any earlier InitGame coroutine is
        /// stopped first, so at most one initialisation started here runs at a time; the handle is
        /// kept so OnDestroy can stop it too.
        /// </summary>
        public void Launch(JSON _jsonData)
        {
            if (_jsonData != null && m_Ctrl != null)
            {
                if (m_InitialCoroutine != null)
                    StopCoroutine(m_InitialCoroutine);

                m_InitialCoroutine = StartCoroutine(m_Ctrl.InitGame(_jsonData));
            }
        }

        public void RollTheDice()
        {
            if (m_Ctrl != null)
                m_Ctrl.SendRollDiceData();
        }

        /// <summary>
        /// Feeds the given JSON straight into the controller's RollDice coroutine, skipping the
        /// SendRollDiceData request path that RollTheDice uses.
        /// </summary>
        public void RollTheDiceForTesting(JSON _jsonData)
        {
            if (m_Ctrl != null)
                StartCoroutine(m_Ctrl.RollDice(_jsonData));
        }

        /// <summary>
        /// Undoes Root's background-music switch for each lobby still present, then stops the
        /// dice-roll and initialisation coroutines, forces a user balance update and re-enables the
        /// main window's bag button.
        /// </summary>
        private void OnDestroy()
        {
            if (LobbyHost.MonoRef != null)
                LobbyHost.MonoRef.ElseBGMStartOnWindow(false);
            if (RichLobbyHost.MonoRef != null)
                RichLobbyHost.MonoRef.ElseBGMStartOnWindow(false);
            if (GameCenter.GameCenterManager.Instance != null)
                GameCenter.GameCenterManager.Instance.ElseBGMStartOnWindow(false);
            if (TournamentCenter.TournamentCenterManager.Instance != null)
                TournamentCenter.TournamentCenterManager.Instance.ElseBGMStartOnWindow(false);
            if(ScratchLottory.SLCtrl.Instance != null)
                ScratchLottory.SLCtrl.Instance.ElseBGMStartOnWindow(false);
            if (PKTournament.PKTourLobby.Instance != null)
                PKTournament.PKTourLobby.Instance.ElseBGMStartOnWindow(false);
            if (PKTournament.FHPKTourLobby.Instance != null)
                PKTournament.FHPKTourLobby.Instance.ElseBGMStartOnWindow(false);
            if (Arena.ArenaLobby.MonoRef != null)
                Arena.ArenaLobby.MonoRef.ElseBGMStartOnWindow(false);
            if (FishHunterLobbyMain.Instance != null)
                FishHunterLobbyMain.Instance.ElseBGMStartOnWindow(false);

            m_Ctrl.StopRollDiceCoroutine();
            m_Ctrl.ForceUpdateUserBalance();
            if (m_InitialCoroutine != null)
                StopCoroutine(m_InitialCoroutine);

            if (MainWindow != null)
                MainWindow.SetBagBtnEnable(true);
        }

        /// <summary>
        /// A short press while auto-play is on only turns auto-play off and does not roll;
        /// otherwise it plays the Spin sound and sends one roll request.
        /// </summary>
        public void NormalPressRollButton()
        {
            if (m_Ctrl != null)
            {
                if (m_Ctrl.IsAutoPlay)
                {
                    m_Ctrl.SetAutoRoll(false);
                }
                else
                {
                    m_Ctrl.m_AudioCtrl.PlaySound("Spin");
                    RollTheDice();
                }
            }
        }

        /// <summary>
        /// Turns auto-roll on, plays the AutoSpin sound and sends the first roll request.
        /// </summary>
        public void LongPressRollButton()
        {
            if (m_Ctrl != null)
            {
                m_Ctrl.SetAutoRoll(true);
                m_Ctrl.m_AudioCtrl.PlaySound("AutoSpin");
                RollTheDice();
            }
        }

        /// <summary>
        /// The about-page URL is picked by the current language type, then opened in a big-window
        /// web view inside a news popup.
        /// </summary>
        public void ClickAboutBtn()
        {
            string strURL = ArgsCtrl.Instance.GetAboutMonopolyUrl(LanguageCtrl.Instance._LanguageType.ToString());

            GameObject webpanel = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE);
            NewsWeb newswebcomponent = webpanel.GetComponentInChildren<NewsWeb>();
            newswebcomponent.OpenWebView(strURL, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
        }
    }
}
