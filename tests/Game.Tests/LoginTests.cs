using System;
using System.Linq;
using Ark;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // The Login scene's config download and the guest login that fills UserData;
    // third-party sign-in and account binding; the developer's resource check panel; the login page's
    // texts (the Login scene's text-table loader).
    // Each runs the start (TestHost.Boot: "page" stops on the login page, before the start's own Guest tap), then the
    // login page's or the lobby's buttons.
    public class LoginTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        /// <summary>The live Login scene's host with its login page shown (LoginHost.ShowLoading(false)), or null.</summary>
        static LoginHost Page()
        {
            LoginHost host = UnityEngine.Object.FindObjectOfType<LoginHost>();
            return host != null && host.m_LoginPageObj.activeSelf && !host.m_LoadingPageObj.activeSelf ? host : null;
        }

        static T Live<T>() where T : UnityEngine.Object
        {
            T found = null;
            Assert.True(TestHost.Wait(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " not shown");
            return found;
        }

        /// <summary>
        /// The Login scene's kept singletons, then its config download: NetCnct gets the server's
        /// address and ArgsCtrl, StatusCtrl and AstHandler their data.
        /// </summary>
        internal static void LoadConfig(StandInServer server)
        {
            foreach (Type t in new[] { typeof(DownloadConfig), typeof(StatusCtrl), typeof(WaitCtrl), typeof(PingHost) })
                new GameObject(t.Name).AddComponent(t);
            EngineHost.RunFrame();
            DownloadConfig.MonoRef.AllConfigStart();
            Assert.True(TestHost.Wait(() => NetCnct.Instance.ServerUrl == server.HttpBaseUrl && AstHandler.Instance.IsInited));
            Assert.True(ArgsCtrl.Instance.IsInitDone && StatusCtrl.MonoRef.IsDone);
        }

        /// <summary>
        /// NetCnct.Login as the login panel calls it; returns the LOGIN reply its listeners get.
        /// </summary>
        internal static JSON Login(ArkClient.LoginType type)
        {
            JSON reply = null;
            ArkClient.ArkCallback listener = (t, s, data, sn, www, extra) => reply = data;
            NetCnct.s_LoginCallback += listener;
            try
            {
                NetCnct.Instance.Login(type);
                TestHost.Wait(() => reply != null);
            }
            finally
            {
                NetCnct.s_LoginCallback -= listener;
            }
            return reply;
        }

        [Fact]
        public void GuestLoginFillsUserDataAndSignsInAgainWithTheSavedKeys()
        {
            server = TestHost.Boot("login"); // the login page's Guest tap: this device's new account
            string arkId = NetCnct.Instance.ArkID;
            StandInServer.Player player = server.FindPlayer(arkId);
            Assert.Equal(Local.GetString(SaveType.MACIDFV), player.FromId);
            Assert.Equal(player.Cookie, NetCnct.Instance.DALVEREXCookie);
            Assert.Equal("Device", Local.GetString(SaveType.LOGIN_TYPE));

            player.Coin = 123456;
            player.Level = 7;
            player.VipLevel = 3;
            player.VipPoint = 40;
            Assert.True(Start.Program.Run("login")); // the game started again: the saved login signs in by itself
            Assert.Equal(arkId, NetCnct.Instance.ArkID);
            Assert.Equal(123456, UserData.Instance.m_dCoinNum);
            Assert.Equal(7, UserData.Instance.m_iLv);
            Assert.Equal(3, UserData.Instance.m_iVIPLv);
            Assert.Equal(40, UserData.Instance.m_iVPNum);
            Assert.Equal(player.Cookie, NetCnct.Instance.DALVEREXCookie);
            Assert.InRange(NetCnct.Instance.GetServerTimeStamper10() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
        }

        [Fact]
        public void LoginTurnsTheEventsOnByTheServersVersionSwitch()
        {
            ArgsCtrl.Instance.m_isEventStart = false;
            server = TestHost.Boot("login");
            Assert.True(ArgsCtrl.Instance.m_isEventStart);
            // Events from a version above the game's: off from the next login.
            server.EventStartVersion = "99.0.0";
            Assert.True(Start.Program.Run("login"));
            Assert.False(ArgsCtrl.Instance.m_isEventStart);
            ArgsCtrl.Instance.m_isEventStart = true;
        }

        [Fact]
        public void ResourceCheckPanelDownloadsTheConfigsFromTheStandInAndListsTheBundles()
        {
            server = TestHost.Boot("lobby");
            server.Bundles["ResourceCheckProbe"] = ("Machine", new byte[] { 1 }); // only in the catalogue the panel downloads
            ArgsCtrl.Instance.IsInitDone = false; // as on a start: the panel's args.sc inits it
            new GameObject("ResourceCheck").AddComponent<ResourceCheck>();
            GUIHost.Type("asset.sc");
            GUIHost.Press("Download Check");
            Assert.True(TestHost.Wait(() => GUIHost.Labels.Contains("ResourceCheckProbe")));
            Assert.True(ArgsCtrl.Instance.IsInitDone);
        }

        [Fact]
        public void BlockedAccountIsStoppedBeforeTheLoginCommand()
        {
            ErrorMessage.ResetShowCount(); // error windows of earlier tests count toward the login error's limit
            server = TestHost.Boot("login");
            StandInServer.Player player = server.FindPlayer(NetCnct.Instance.ArkID);
            string cookie = player.Cookie;
            player.Blocked = true;
            // The game started again (the start's first step: the Login scene): its saved login is refused with the
            // error window, and no LOGIN follows.
            SceneManager.LoadScene("Login");
            Assert.True(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.False(TestHost.Wait(() => player.Cookie != cookie, 300));
        }

        [Fact]
        public void LoginPagesEmailWindowsShowTheirTexts()
        {
            server = TestHost.Boot("page");
            Assert.True(Page().m_MultLangObj.GetComponent<LoadMultLangSetting>().IsInit()); // the page loads the texts itself
            Page().DALVEREXLogin(); // the login page's e-mail button
            DALVEREXLoginMessage window = Live<DALVEREXLoginMessage>();
            window.ClickLogin(); // empty fields: the format error
            Assert.Contains("valid e-mail", Live<PopUpStringMessageWindow>().m_MsgLabel.text);
            Live<PopUpStringMessageWindow>().ClickOKButton();
            window.m_ACInputBox.value = "nobody@example.test";
            window.m_PWInputBox.value = "secret";
            window.ClickLogin(); // no such account: the refusal's error window
            ErrorMessage error = Live<ErrorMessage>();
            Assert.Equal(("4004", "The network is unstable, please try again."), (error.m_ErrCodeLabel.text, error.m_ErrLabel.text));
        }

        [Fact]
        public void LoginPagesTermsLinkOpensTheTermsWindowWhoseAgreeClosesIt()
        {
            server = TestHost.Boot("page");
            Page().OpenTermsWindow(); // the login page's terms link
            TermsOfServiceWindow terms = Live<TermsOfServiceWindow>();
            Assert.EndsWith("lang=en", terms.m_sMultiUr[0]); // the English page first
            terms.OnClickAgreeBtn();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<TermsOfServiceWindow>() == null));
        }

        [Fact]
        public void FacebookSignInEndsSignedOutBackOnTheLoginPanel()
        {
            server = TestHost.Boot("page");
            LoginHost first = Page();
            first.FBLogin(); // the login page's Facebook button: the sign-in stand-in never signs in
            Assert.Null(Page());
            // The Login scene is loaded again, on its login page.
            Assert.True(TestHost.Wait(() => Page() != null && Page() != first));
            Assert.False(LoginHost.s_bIsShowLoginPanel);
            Assert.False(Local.HasKey(SaveType.LOGIN_TYPE));
            Assert.Null(server.FindPlayer("00000001"));
        }

        [Fact]
        public void GuestBindsANewOwnAccountAndKeepsItsProgress()
        {
            server = TestHost.BootToLobby();
            StandInServer.Player player = server.FindPlayer(NetCnct.Instance.ArkID);
            player.Coin = 777;

            // The lobby's settings button, its e-mail account button, then register in the e-mail window.
            Live<TopBarManager>().OpenToolWindow();
            Live<SettingMessageWindow>().IGSBUtton();
            DALVEREXLoginMessage window = Live<DALVEREXLoginMessage>();
            window.m_ACInputBox.value = "guest@example.test";
            window.m_PWInputBox.value = "secret";
            window.ClickRegister();
            // The new account is confirmed; GET_ARK_USER_DATA finds no owner: the Login scene reloads, binds it and goes
            // on to the lobby.
            Live<DALVEREXNewAccountMessage>().ClickOKButton();
            Assert.True(TestHost.Wait(() => player.FromType == "dalverex" && SceneManager.GetActiveScene().name == "Lobby"));
            Assert.Equal("guest@example.test", player.FromId);
            Assert.Equal(777, UserData.Instance.m_dCoinNum);
            Assert.Equal("DALVEREX", Local.GetString(SaveType.LOGIN_TYPE));
        }
    }
}
