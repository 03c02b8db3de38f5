using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JallaNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The offline tutorial: its two lessons, picked on the fish lobby's tutorial board (FH_LobbyTutorial), run
    // by FH_TutorialManager in the tutorial's scene with fake fish and shots on the player's taps. Nothing goes to the
    // server: the progress is kept in PlayerPrefs, which LoadingHost reports in the fish lobby's next ENTER_FH_LOBBY
    // (tutorial_id_list), and the board shows the lesson finished.
    public class FishTutorialTests
    {
        FH_TutorialUI ui;
        FH_TutorialWeapon weapon;
        FH_TutorialManager tutorial;
        FH_TutorialDialogue dialogue;


        /// <summary>The start's lobby, its fish entrance to the fish lobby, and its tutorial board (the boot's run is "lobby").</summary>
        static FH_LobbyTutorial FishLobbyBoard()
        {
            UnityEngine.Object.FindObjectOfType<LobbyHost>().m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
            Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
            return FishHunterLobbyMain.Instance.m_Tutorial;
        }

        /// <summary>The board's button, then a lesson's: the tutorial's scene with its parts.</summary>
        void Lesson(FH_LobbyTutorial board, Action<FH_LobbyTutorial> pick)
        {
            board.OnClickTutorialBtn();
            pick(board);
            Assert.True(TestHost.Wait(() => (tutorial = UnityEngine.Object.FindObjectOfType<FH_TutorialManager>()) != null));
            ui = UnityEngine.Object.FindObjectOfType<FH_TutorialUI>();
            weapon = UnityEngine.Object.FindObjectOfType<FH_TutorialWeapon>();
            dialogue = UnityEngine.Object.FindObjectOfType<FH_TutorialDialogue>();
        }

        string Said() { return TestHost.Field<Text>(dialogue, "m_InfoText").text; }

        /// <summary>The dialogue board's button, tapped once the step shows it.</summary>
        void Tap()
        {
            Assert.True(TestHost.Wait(() => TestHost.Field<GameObject>(ui, "m_InfoBoardBtn").activeSelf, 2000));
            tutorial.OnClickInfoEnter();
        }

        [Fact]
        public void ShootingLessonCatchesTheTurtleAndKeepsItsProgressForTheAccount()
        {
            using (var run = new FishRun(null, "lobby"))
            {
                FH_LobbyTutorial board = FishLobbyBoard();
                Assert.True(TestHost.Field<GameObject>(board, "m_NotYetObj").activeSelf);
                Lesson(board, b => b.OnClickTutorialFirstBtn());
                Assert.True(TestHost.Wait(() => Said() == "Welcome to Fish Hunter! Let me show you how to play."));
                GameObject shootPoint = TestHost.Field<GameObject>(ui, "m_ShootPoint");
                Assert.False(shootPoint.activeInHierarchy); // no shot before the lesson asks for it
                Tap(); Tap(); Tap(); // the seat, the bet, then the bet button to tap
                Assert.Equal("Tap the bet button to raise your bet.", Said());
                tutorial.ClickAddBet();
                Assert.True(TestHost.Wait(() => Said() == "A higher bet wins more coins."));
                Assert.Equal("1K", TestHost.Field<Text>(ui, "m_FakeBetText").text);
                Tap(); Tap(); // step 6: the turtle swims in and the shot is asked for
                Assert.True(TestHost.Wait(() => shootPoint.activeInHierarchy));

                weapon.OnClickShootBtn(); // the shoot point's tap
                Assert.Equal("999,000", TestHost.Field<Text>(ui, "m_PlayerMoney").text);
                Assert.True(TestHost.Wait(() => Said() == "Well done! You caught the turtle.")); // the quest done, step 7
                Assert.Equal("1,017,000", TestHost.Field<Text>(ui, "m_PlayerMoney").text);
                Assert.Equal("Send", PlayerPrefs.GetString("Tutorial001"));
                Assert.Equal(UserData.Instance.m_sArkID, PlayerPrefs.GetString("UserID"));

                Tap(); Tap(); Tap(); // the menu, then its info button to tap
                ui.OnClickInfoBtn();
                Assert.True(TestHost.Wait(() => TestHost.Field<GameObject>(ui, "m_InfoPageGobj").activeSelf));
                ui.SwitchPage(true); // the last page closes the help and goes on
                Assert.Equal("Now you know the fish.", Said());
                Tap();
                Assert.True(TestHost.Wait(() => TestHost.Field<GameObject>(ui, "m_NextTutorialBtn").activeSelf));
                Assert.True(TestHost.Field<GameObject>(ui, "m_GoHomeBtn").activeSelf);
                Assert.False(TestHost.Field<GameObject>(ui, "m_ExitBtn").activeSelf);

                // Home: back to the fish lobby, whose board now shows the first lesson done.
                tutorial.OnClickExitBtn();
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                Assert.True(TestHost.Field<GameObject>(FishHunterLobbyMain.Instance.m_Tutorial, "m_FinishObj").activeSelf);
                Assert.False(TestHost.Field<GameObject>(FishHunterLobbyMain.Instance.m_Tutorial, "m_FinishObjII").activeSelf);
            }
        }

        [Fact]
        public void SkillLessonLocksTheSharkAndPausesUntilEachTapAndItsRewardBoardEntersTheRookieRoom()
        {
            using (var run = new FishRun(null, "lobby"))
            {
                Lesson(FishLobbyBoard(), b => b.OnClickTutorialSecondBtn());
                Assert.True(TestHost.Wait(() => Said() == "Now let's learn the skills.")); // after the greeting
                Tap(); Tap(); // step 102: the sharks swim in, then the game stops at the bet button
                Assert.True(TestHost.Wait(() => Time.timeScale == 0));
                Assert.Equal("500", TestHost.Field<Text>(ui, "m_Bet").text);
                ui.OnClickTrueAddBet();
                Assert.Equal("1K", TestHost.Field<Text>(ui, "m_Bet").text);
                Assert.True(TestHost.Wait(() => Time.timeScale == 0)); // stopped again at the lock skill
                Assert.True(TestHost.Field<GameObject>(ui, "m_SkillBtn").GetComponent<Button>().enabled);

                ui.OnClickSkillLock(); // 30 locked shots, 1,000 each, then step 103 stops the game for the target switch
                Assert.True(TestHost.Wait(() => Time.timeScale == 0));
                Assert.Equal("Tap to lock on the other shark.", Said());
                Assert.Equal("70,000", TestHost.Field<Text>(ui, "m_PlayerMoney").text);
                Assert.True(TestHost.Field<GameObject>(ui, "m_LockChangeTargetBtn").activeSelf);
                ui.OnClickChangeTarget();
                Assert.True(TestHost.Wait(() => TestHost.Field<GameObject>(ui, "m_LockTigger").activeSelf));
                weapon.OnClickChangeLockBtn(); // 5 shots at the second shark catch it: the award counts up
                Assert.Equal(1f, Time.timeScale);
                Assert.True(TestHost.Wait(() => TestHost.Field<Text>(dialogue, "m_RewardText").text == "You caught the shark! Take this skill as a reward."));
                Assert.Equal("225,000", TestHost.Field<Text>(ui, "m_PlayerMoney").text);
                Assert.True(TestHost.Field<GameObject>(ui, "m_RewardSkillItem").activeSelf);
                Assert.Equal("Send", PlayerPrefs.GetString("Tutorial002"));

                tutorial.EnterRoomBtnClick(); // the reward board's enter-room button: through the fish lobby to a rookie table
                Assert.True(TestHost.Wait(() => run.Me.TableId != null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "FishHunter"));
                Assert.Equal("rookie", run.Server.FishRooms[run.Me]);
            }
        }
    }
}
