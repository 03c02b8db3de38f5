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
    // Job 11, the offline tutorial: its two lessons (the fish lobby's FH_LobbyTutorial picks one in
    // DragonCtrl.sFishHunterData.sTutorialType) run by FH_TutorialManager with fake fish and shots on the
    // player's taps. Nothing goes to the server: the progress is kept in PlayerPrefs, which LoadingHost
    // reports in the fish lobby's next ENTER_FH_LOBBY (tutorial_id_list).
    public class FishTutorialTests : IDisposable
    {
        FH_TutorialUI ui;
        FH_TutorialWeapon weapon;
        FH_TutorialManager tutorial;
        FH_TutorialDialogue dialogue;

        public void Dispose() { EngineHost.Reset(); }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        static void SetField(object o, string name, object v)
        {
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v);
        }

        static GameObject[] Objects(int n) { return Enumerable.Range(0, n).Select(i => new GameObject("slot" + i)).ToArray(); }

        /// <summary>
        /// The tutorial scene: its parts from a blank prefab (no art) and what the scene gives their code: the
        /// slots it indexes, the buttons, texts and sprites it looks up, the shark marks' sprites, the volley's 20
        /// bullets (a bullet prefab's copies), the camera and pointer; and the lobby's objects kept alive.
        /// </summary>
        void BuildScene(string lesson)
        {
            EngineHost.Reset();
            PlayerPrefs.DeleteAll();
            LanguageCtrl.Instance._LanguageType = LanguageCtrl.LanguageType.ENGLISH; // Japanese hides the exit on a first run
            DragonCtrl.sFishHunterData = new FishHunterData { sTutorialType = lesson, sChooseRoom = "tutorial" };
            new GameObject("GameLogic_Lobby").AddComponent<GameLogic_Lobby>();
            new GameObject("LanguageManager").AddComponent<LanguageManager>(); // no text table: the texts show their keys
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("InputController").AddComponent<InputController>();

            var prefab = Resources.Load<GameObject>("FH_Tutorial");
            prefab.AddComponent<FH_TutorialUI>();
            prefab.AddComponent<FH_TutorialFish>();
            prefab.AddComponent<FH_TutorialWeapon>();
            prefab.AddComponent<FH_TutorialDialogue>();
            prefab.AddComponent<FH_TutorialManager>();
            Resources.Load<GameObject>("FH_TutorialBullet").AddComponent<FH_TutorialBullet>();
            var scene = UnityEngine.Object.Instantiate(prefab);

            ui = scene.GetComponent<FH_TutorialUI>();
            SetField(ui, "m_MenuBtnAry", new[] { new GameObject("InfoBtn").AddComponent<Button>() });
            SetField(ui, "m_FakeBetEffect", Objects(2));
            SetField(ui, "m_QuestBoard", Objects(2));
            SetField(ui, "m_QuestAnimator", Objects(2).Select(o => o.AddComponent<Animator>()).ToArray());
            SetField(ui, "m_QuestText", new[] { new GameObject("QuestText").AddComponent<Text>() });
            SetField(ui, "m_CoinObj", Objects(3));
            Field<List<GameObject>>(ui, "m_PageGobjList").Add(new GameObject("InfoPage"));
            foreach (string button in new[] { "m_LockTigger", "m_TrueBet", "m_SkillBtn" }) Field<GameObject>(ui, button).AddComponent<Button>();
            Field<GameObject>(ui, "m_AddMoney").AddComponent<Text>();

            var fish = scene.GetComponent<FH_TutorialFish>();
            SetField(fish, "SeaTurtle", Objects(1));
            SetField(fish, "GoldenShark", Objects(2));
            SetField(fish, "p_SharkPos", new Vector3[2]);

            weapon = scene.GetComponent<FH_TutorialWeapon>();
            weapon.m_SharkPivot01.gameObject.AddComponent<SpriteFlicker>();
            weapon.m_SharkPivot02.gameObject.AddComponent<SpriteFlicker>();
            weapon.m_SharkPivot01.localPosition = new Vector3(0, 100, 0);
            weapon.m_SharkPivot02.localPosition = new Vector3(100, 100, 0);
            SetField(weapon, "LockBulletList", Enumerable.Range(0, 20)
                .Select(i => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("FH_TutorialBullet"), weapon.transform)).ToArray());

            dialogue = scene.GetComponent<FH_TutorialDialogue>();
            Field<GameObject>(dialogue, "m_LockSignSp").AddComponent<SpriteRenderer>();
            SetField(dialogue, "m_MulitLockSign", new Sprite[5]);
            tutorial = scene.GetComponent<FH_TutorialManager>();
        }

        string Said() { return Field<Text>(dialogue, "m_InfoText").text; }

        /// <summary>The dialogue board's button, tapped once the step shows it.</summary>
        void Tap()
        {
            Assert.True(TestHost.Wait(() => Field<GameObject>(ui, "m_InfoBoardBtn").activeSelf, 2000));
            tutorial.OnClickInfoEnter();
        }

        [Fact]
        public void ShootingLessonCatchesTheTurtleAndKeepsItsProgressForTheAccount()
        {
            BuildScene("TutorialShoot");
            EngineHost.RunFrame();
            Assert.Equal("TUTORIAL_DIALOGUE_0", Said());
            Tap(); Tap(); Tap(); // the seat, the bet, then the bet button to tap
            Assert.Equal("TUTORIAL_DIALOGUE_3", Said());
            tutorial.ClickAddBet();
            Assert.True(TestHost.Wait(() => Said() == "TUTORIAL_DIALOGUE_4"));
            Assert.Equal("1K", Field<Text>(ui, "m_FakeBetText").text);
            Tap(); Tap(); // step 6: the turtle swims in and the shot is asked for
            Assert.True(TestHost.Wait(() => Field<GameObject>(ui, "m_ShootPoint").activeSelf));

            weapon.OnClickShootBtn();
            Assert.Equal("999,000", Field<Text>(ui, "m_PlayerMoney").text);
            Assert.True(TestHost.Wait(() => Said() == "TUTORIAL_DIALOGUE_9")); // the quest done, step 7
            Assert.Equal("1,017,000", Field<Text>(ui, "m_PlayerMoney").text);
            Assert.Equal("Send", PlayerPrefs.GetString("Tutorial001"));
            Assert.Equal(UserData.Instance.m_sArkID, PlayerPrefs.GetString("UserID"));

            Tap(); Tap(); Tap(); // the menu, then its info button to tap
            ui.OnClickInfoBtn();
            Assert.True(TestHost.Wait(() => Field<GameObject>(ui, "m_InfoPageGobj").activeSelf));
            ui.SwitchPage(true); // the last page closes the help and goes on
            Assert.Equal("TUTORIAL_DIALOGUE_11", Said());
            Tap();
            Assert.True(TestHost.Wait(() => Field<GameObject>(ui, "m_NextTutorialBtn").activeSelf));
            Assert.True(Field<GameObject>(ui, "m_GoHomeBtn").activeSelf);
            Assert.False(Field<GameObject>(ui, "m_ExitBtn").activeSelf);
        }

        [Fact]
        public void SkillLessonLocksTheSharkAndPausesUntilEachTap()
        {
            BuildScene("TutorialSkill");
            Assert.True(TestHost.Wait(() => Said() == "TUTORIAL_DIALOGUE_100")); // after the greeting
            Tap(); Tap(); // step 102: the sharks swim in, then the game stops at the bet button
            Assert.True(TestHost.Wait(() => Time.timeScale == 0));
            Assert.Equal("500", Field<Text>(ui, "m_Bet").text);
            ui.OnClickTrueAddBet();
            Assert.Equal("1K", Field<Text>(ui, "m_Bet").text);
            Assert.True(TestHost.Wait(() => Time.timeScale == 0)); // stopped again at the lock skill
            Assert.True(Field<GameObject>(ui, "m_SkillBtn").GetComponent<Button>().enabled);

            ui.OnClickSkillLock(); // 30 locked shots, 1,000 each, then step 103 stops the game for the target switch
            Assert.True(TestHost.Wait(() => Time.timeScale == 0));
            Assert.Equal("TUTORIAL_DIALOGUE_103", Said());
            Assert.Equal("70,000", Field<Text>(ui, "m_PlayerMoney").text);
            Assert.True(Field<GameObject>(ui, "m_LockChangeTargetBtn").activeSelf);
            ui.OnClickChangeTarget();
            Assert.True(TestHost.Wait(() => Field<GameObject>(ui, "m_LockTigger").activeSelf));
            weapon.OnClickChangeLockBtn(); // 5 shots at the second shark catch it: the award counts up
            Assert.Equal(1f, Time.timeScale);
            Assert.True(TestHost.Wait(() => Field<Text>(dialogue, "m_RewardText").text == "TUTORIAL_DIALOGUE_104"));
            Assert.Equal("225,000", Field<Text>(ui, "m_PlayerMoney").text);
            Assert.True(Field<GameObject>(ui, "m_RewardSkillItem").activeSelf);
            Assert.Equal("Send", PlayerPrefs.GetString("Tutorial002"));
        }
    }
}
