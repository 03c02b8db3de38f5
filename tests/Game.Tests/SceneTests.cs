using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // Scene switching through Loading, the bundle catalogue and downloads, download retries.
    public class SceneTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        /// <summary>
        /// A new GUID per instance gives every test its own download folder, so files from one test
        /// never count as done in another.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "scene-tests-" + Guid.NewGuid().ToString("N"));

        public SceneTests()
        {
            // The field is static, so it must be set before any download runs; otherwise local
            // paths resolve outside this test's folder.
            Downloader.s_sDocumentFolder = folder; // LoginHost.Awake sets it to the app's data folder
        }

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
            // The Exists check covers tests that never download anything and so never create the
            // folder.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        [Fact]
        public void LoadSceneShowsLoadingThenTheTargetScene()
        {
            LoadSceneManager scenes = LoadSceneManager.Instance;
            var built = new List<string>();
            var told = new List<SceneState>();
            // The delegate is kept in a local so the same instance can be unsubscribed in the
            // finally block; the event lives on a singleton that outlasts this test.
            LoadSceneManager.SceneloadFinish notify = s => told.Add(s);
            scenes.OnSceneloadFinishNotify += notify;
            SceneManager.RegisterBuilder("Login", () => built.Add("Login"));
            // The Loading scene's host goes on to the target when its work is done (LoadingHost).
            SceneManager.RegisterBuilder("Loading", () => { built.Add("Loading"); scenes.LoadScene(scenes.TagetStatus, scenes.TagetStatus); });
            SceneManager.RegisterBuilder("Lobby", () => built.Add("Lobby"));
            try
            {
                // Starting at Login makes Login the state before the Loading switch, which the
                // final LastState check expects.
                Assert.True(scenes.LoadScene(SceneState.Login, SceneState.Login));
                Assert.True(TestHost.Wait(() => built.Count == 1));

                // Lobby becomes TagetStatus, which the registered Loading builder passes back to
                // LoadScene to reach the target.
                Assert.True(scenes.LoadScene(SceneState.Loading, SceneState.Lobby));
                EngineHost.RunFrames(3);
                Assert.Single(built); // Loading waits 0.1 s for the screen to finish
                Assert.True(TestHost.Wait(() => built.Count == 3));
            }
            finally
            {
                scenes.OnSceneloadFinishNotify -= notify;
            }
            Assert.Equal(new[] { "Login", "Loading", "Lobby" }, built);
            Assert.Equal(new[] { SceneState.Login, SceneState.Loading, SceneState.Lobby }, told);
            Assert.Equal(SceneState.Lobby, scenes.NowState);
            // Loading is passed through without becoming LastState: Login to Loading to Lobby
            // leaves Login as the last state.
            Assert.Equal(SceneState.Login, scenes.LastState);
        }

        [Fact]
        public void CommonBundlesDownloadFromTheCatalogueAndOnlyChangedOnesAgain()
        {
            byte[] lobby = Encoding.UTF8.GetBytes("lobby bundle"), ui = Encoding.UTF8.GetBytes("ui bundle");
            server.Bundles["bundle_common_lobby"] = ("Common_Lobby", lobby);
            server.Bundles["bundle_common_ui"] = ("Common_Lobby", ui);
            server.Bundles["bundle_common_fish"] = ("Common_Fish", Encoding.UTF8.GetBytes("fish bundle"));
            LoginTests.LoadConfig(server);
            AstHandler assets = AstHandler.Instance;
            // Lobby and ui are both typed Common_Lobby, so both belong in the lobby key list and
            // fish does not; sorting ignores list order.
            Assert.Equal(server.Bundles.Where(b => b.Value.Type == "Common_Lobby").Select(b => b.Key).OrderBy(x => x), assets.m_sCommonBundleKeyListForLobby.OrderBy(x => x));

            var downloader = new GameObject("BundleDownloader").AddComponent<BundleDownloader>();
            Assert.True(downloader.TriggerCommonAstDownload(assets.m_sCommonBundleKeyListForLobby));
            Assert.True(TestHost.Wait(() => downloader.IsAllCommonAstDownload()));
            Assert.Equal(1f, downloader.GetTotalPrgs());
            Assert.Equal(lobby, File.ReadAllBytes(Downloader.GetLocalPath(Downloader.FileType.Bundle, "bundle_common_lobby")));
            // Fish is not in the lobby list, so the lobby download leaves it undone.
            Assert.False(assets.GetIsDone("bundle_common_fish"));

            // A new catalogue: the files on disk count as done when their MD5 still matches.
            server.Bundles["bundle_common_ui"] = ("Common_Lobby", Encoding.UTF8.GetBytes("ui bundle v2"));
            // Clearing the cached connection data before restarting makes the config load read the
            // changed catalogue instead of the old one.
            DownloadConfig.MonoRef.ClearCnctData();
            DownloadConfig.MonoRef.AllConfigStart();
            Assert.True(TestHost.Wait(() => !assets.GetIsDone("bundle_common_ui")));
            Assert.True(assets.GetIsDone("bundle_common_lobby"));
            Assert.True(downloader.TriggerCommonAstDownload(assets.m_sCommonBundleKeyListForLobby));
            // Only ui is counted, because the lobby file on disk still matches its MD5.
            Assert.Equal(1, downloader.iShouldDownloadCount);
            Assert.True(TestHost.Wait(() => downloader.IsAllCommonAstDownload()));
            Assert.Equal("ui bundle v2", File.ReadAllText(Downloader.GetLocalPath(Downloader.FileType.Bundle, "bundle_common_ui")));
        }

        // A bundle file the bundle config lists with its MD5, found damaged when the Loading scene reads the config at the
        // next login: it is fetched again and the loading goes on to the lobby.
        [Fact]
        public void DamagedBundleFileIsFetchedAgainAndLoadingReachesTheLobby()
        {
            byte[] pk = server.Bundles["bundle_pk_lobby"].Data;
            var config = System.Text.Json.Nodes.JsonNode.Parse(server.Bundles["bundle_bundle_config"].Data).AsObject();
            // The entry is keyed by the bundle's file name and carries the lowercase hex MD5 of
            // the real bundle bytes, so a damaged copy fails the check.
            config["pk_lobby.assetbundle"] = new System.Text.Json.Nodes.JsonObject { ["md5"] = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(pk)).ToLowerInvariant(), ["list"] = new System.Text.Json.Nodes.JsonArray() };
            server.Bundles["bundle_bundle_config"] = ("Common_Lobby", Encoding.UTF8.GetBytes(config.ToJsonString()));
            // A fresh data folder makes the first run download the file instead of finding an old
            // copy.
            TestHost.NewDataFolder();
            Assert.True(Start.Program.Run("loading"));
            string file = Downloader.GetLocalPath(Downloader.FileType.Bundle, "pk_lobby.assetbundle");
            Assert.Equal(pk, File.ReadAllBytes(file));

            File.WriteAllText(file, "damaged");
            Assert.True(Start.Program.Run("loading")); // the player logs in again
            Assert.Equal(pk, File.ReadAllBytes(file));
        }

        [Fact]
        public void ConfigDownloadIsTriedThreeTimesBeforeItFails()
        {
            // Two failures followed by a success on the third try; FailNext counts down to 0 as
            // the failures are used.
            server.FailNext = 2;
            LoginTests.LoadConfig(server);
            Assert.Equal(0, server.FailNext);

            // Three failures use up every try, so the error message object appears instead of a
            // loaded config.
            server.FailNext = 3;
            DownloadConfig.MonoRef.ClearCnctData();
            DownloadConfig.MonoRef.AllConfigStart();
            Assert.True(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.Equal(0, server.FailNext);
        }
    }
}
