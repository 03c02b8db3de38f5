using System;
using System.Linq;
using Ark;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // Job 3: the Login scene's config download and the guest login that fills UserData;
    // job 5: third-party sign-in and account binding; job 21: the developer's resource check panel.
    public class LoginTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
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
            LoadConfig(server);
            Assert.NotNull(Login(ArkClient.LoginType.Guest));
            string arkId = Local.GetString(SaveType.ARK_ID);
            StandInServer.Player player = server.FindPlayer(arkId);
            Assert.NotNull(player);
            Assert.Equal(player.FromToken, Local.GetString(SaveType.ARK_FROM_TOKEN));

            player.Coin = 123456;
            player.Level = 7;
            player.VipLevel = 3;
            player.VipPoint = 40;
            Assert.NotNull(Login(ArkClient.LoginType.Guest));
            Assert.Equal(arkId, NetCnct.Instance.ArkID);
            Assert.Equal(123456, UserData.Instance.m_dCoinNum);
            Assert.Equal(7, UserData.Instance.m_iLv);
            Assert.Equal(3, UserData.Instance.m_iVIPLv);
            Assert.Equal(40, UserData.Instance.m_iVPNum);
            Assert.Equal(player.Cookie, NetCnct.Instance.DALVEREXCookie);
            Assert.InRange(NetCnct.Instance.GetServerTimeStamper10() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
            Assert.Equal("Guest", Local.GetString(SaveType.LOGIN_TYPE));
        }

        [Fact]
        public void LoginTurnsTheEventsOnByTheServersVersionSwitch()
        {
            ArgsCtrl.Instance.m_isEventStart = false;
            Assert.True(Start.Program.Run("lobby"));
            Assert.True(ArgsCtrl.Instance.m_isEventStart);
            // Events from a version above the game's: off from the next login.
            server.EventStartVersion = "99.0.0";
            Assert.NotNull(Login(ArkClient.LoginType.Guest));
            Assert.False(ArgsCtrl.Instance.m_isEventStart);
            ArgsCtrl.Instance.m_isEventStart = true;
        }

        [Fact]
        public void ResourceCheckPanelDownloadsTheConfigsFromTheStandInAndListsTheBundles()
        {
            Assert.True(Start.Program.Run("lobby"));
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
            LoadConfig(server);
            Assert.NotNull(Login(ArkClient.LoginType.Guest));
            StandInServer.Player player = server.FindPlayer(NetCnct.Instance.ArkID);
            string cookie = player.Cookie;
            player.Blocked = true;

            bool loggedIn = false;
            ArkClient.ArkCallback listener = (t, s, data, sn, www, extra) => loggedIn = true;
            NetCnct.s_LoginCallback += listener;
            NetCnct.Instance.Login(ArkClient.LoginType.Guest);
            Assert.True(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            EngineHost.RunFrames(30);
            NetCnct.s_LoginCallback -= listener;
            Assert.False(loggedIn);
            Assert.Equal(cookie, player.Cookie);
        }

        [Fact]
        public void FacebookSignInEndsSignedOutBackOnTheLoginPanel()
        {
            LoadConfig(server);
            int loginScenes = 0;
            SceneManager.RegisterBuilder("Login", () => loginScenes++);
            LoginHost.s_bIsShowLoginPanel = false;
            bool loggedIn = false;
            ArkClient.ArkCallback listener = (t, s, data, sn, www, extra) => loggedIn = true;
            NetCnct.s_LoginCallback += listener;
            NetCnct.Instance.Login(ArkClient.LoginType.Facebook);
            Assert.True(TestHost.Wait(() => loginScenes == 1));
            NetCnct.s_LoginCallback -= listener;
            Assert.False(loggedIn);
            Assert.True(LoginHost.s_bIsShowLoginPanel);
            Assert.Equal(SceneState.Login, LoadSceneManager.Instance.NowState);
        }

        [Fact]
        public void GuestBindsANewOwnAccountAndKeepsItsProgress()
        {
            LoadConfig(server);
            Assert.NotNull(Login(ArkClient.LoginType.Guest));
            StandInServer.Player player = server.FindPlayer(NetCnct.Instance.ArkID);
            player.Coin = 777;
            DragonCtrl.State = DragonCtrl.DragonState.LOBBY;
            int loginScenes = 0;
            SceneManager.RegisterBuilder("Login", () => loginScenes++);

            // The settings window's "bind e-mail": a new account is registered, the player confirms it.
            LoginHost.s_sIGSAC = "guest@example.test";
            LoginHost.s_sIGSPW = "secret";
            Bind3PCtrl.Instance.DALVEREXRegisterAndBind(LoginHost.s_sIGSAC, LoginHost.s_sIGSPW);
            Assert.True(TestHost.Wait(() => GameObject.Find("DALVEREX_NEW_ACCOUNT_MESSAGE") != null));
            GameObject.Find("DALVEREX_NEW_ACCOUNT_MESSAGE").GetComponent<DALVEREXNewAccountMessage>().ClickOKButton();
            // GET_ARK_USER_DATA finds no owner: the Login scene reloads to bind.
            Assert.True(TestHost.Wait(() => loginScenes == 1));
            Assert.Equal(ArkClient.BindType.DALVEREX, LoginHost.s_TryBindType);

            // What LoginHost.LoginWithRecord does in the reloaded scene.
            JSON reply = null;
            ArkClient.ArkCallback listener = (t, s, data, sn, www, extra) => reply = data;
            NetCnct.s_LoginCallback += listener;
            NetCnct.Instance.Bind(LoginHost.s_TryBindType, LoginHost.s_TryLoginInfo);
            LoginHost.s_TryBindType = ArkClient.BindType.Device;
            LoginHost.s_TryLoginInfo = null;
            Assert.True(TestHost.Wait(() => reply != null));
            NetCnct.s_LoginCallback -= listener;
            Assert.Equal("dalverex", player.FromType);
            Assert.Equal("guest@example.test", player.FromId);
            Assert.Equal(777, UserData.Instance.m_dCoinNum);
            Assert.Equal("DALVEREX", Local.GetString(SaveType.LOGIN_TYPE));
            Assert.False(Local.HasKey(SaveType.ARK_ID));

            // The account is taken now: asking again is the switch-account case.
            Bind3PCtrl.Instance.GetDALVEREXData(LoginHost.s_sIGSAC);
            Assert.True(TestHost.Wait(() => GameObject.Find("LOGIN_USERINFO_MESSAGE") != null));
        }
    }
}
