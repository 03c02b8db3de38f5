/*
 * Runs the tutorial scene by stepping a single counter, m_InfoNum, through dialogue numbers and
 * handing each to the dialogue panel. Start initializes the UI, weapon and dialogue through
 * FH_TutorialSystem and subscribes to their events. It then begins either the shooting flow,
 * counting up from 0, or the skill flow, counting up from 100. Button clicks and weapon or UI
 * events all advance through OnClickInfoEnter. At fixed step numbers it records PlayerPrefs
 * markers. The exit and room buttons reset time scale or set up room data before leaving the
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace JallaNia
{
    public class FH_TutorialManager : MonoBehaviour
    {

        string[]        m_BetList = { "200", "500", "1K", "2K" };
        [SerializeField]
        GameObject      BubbleEffect;

        int             m_InfoNum;
        int             m_BetSortNem;
        bool            m_bCanClickExit = true;
        bool            m_IsFirstEnter;
        NetCnct         m_NetCnct = NetCnct.Instance;
        FH_TutorialSystem m_TutorialSystem;
        void Start()
        {
            Local.SetInt(SaveType.FH_TUTORIAL_IS_PRELOAD_ASSETBUNDLE,1);

            Init();

            // Any other tutorial type starts neither flow, but Init still runs and the sharks are
            // still hidden.
            if (DragonCtrl.sFishHunterData.sTutorialType == "TutorialShoot")
            {
                Tutorial_Shot();
            }
            else if (DragonCtrl.sFishHunterData.sTutorialType == "TutorialSkill")
            {
                m_IsFirstEnter = true;
                Tutorial_Skill();
            }
            FH_TutorialSystem.Instance.getTutorialFish().HideGoldenShark(true);
            
        }
        private void Init()
        {
            m_InfoNum           = 0;
            m_TutorialSystem    = FH_TutorialSystem.Instance;
            m_TutorialSystem.getTutorialUI().InitUI();
            m_TutorialSystem.getTutorialUI().InitInfoTextList();
            m_TutorialSystem.gerTutorialWeapon().Init();
            m_TutorialSystem.getTutorialDialogue().InitTextSize();

            // Each of these handlers removes itself on its first call, so each reacts only once
            // per scene load.
            m_TutorialSystem.gerTutorialWeapon().Event_FinshShotShark   += FinshSharkShot;
            m_TutorialSystem.gerTutorialWeapon().Event_FinishPause      += FinishPauseCallBack;
            m_TutorialSystem.gerTutorialWeapon().Event_Award            += AwardTutorialSkill;
            m_TutorialSystem.getTutorialUI().Event_FinishInfoPage       += FinishInfoPageTutorial;
            m_TutorialSystem.getTutorialUI().Event_FinshAward           += FinshSharkAward;
            

            // SceneLoading may be absent here, so it is checked for null, as on the exit and lobby
            // paths below.
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.Restriction = true;
            }

            if(GameLogic_Lobby.Instance.GetLobbySoundOn() && GameLogic_Lobby.Instance.GetLobbySoundOn())
            {
                AudioManager.Instance.SetSoundMute(!GameLogic_Lobby.Instance.GetLobbySoundOn());
                AudioManager.Instance.SetBGMMute(!GameLogic_Lobby.Instance.GetLobbySoundOn());
            }

            AudioManager.Instance.PlayBGM("tutorial_bgm",1f,true);
            
        }

        void Tutorial_Shot()
        {
            DOVirtual.DelayedCall(1.1f, () =>
            {
                if(AudioManager.Instance != null)
                {
                   AudioManager.Instance.PlayOneShot("tutorial_hello", 1f); 
                }
                
            });
            // Every Event_FinshShot advances the dialogue until step 7 removes this subscription.
            m_TutorialSystem.getTutorialUI().Event_FinshShot    += OnClickInfoEnter;
            m_TutorialSystem.getTutorialUI().ShowDialogueBoard(true,true);
            ShowDialogue();
        }

        void Tutorial_Skill()
        {
            // Resetting to 100 makes ShowDialogue show TUTORIAL_DIALOGUE_100 first. Later clicks
            // then move to 101, 102 and on.
            m_InfoNum = 100;
            m_TutorialSystem.gerTutorialWeapon().Init();
            m_TutorialSystem.getTutorialUI().InitSkillUI();

            // A first entry waits 1.1 seconds. Coming from OnClickNextBtn, which already waited 1
            // second, the greeting waits 2 seconds more.
            if (m_IsFirstEnter)
            {
                DOVirtual.DelayedCall(1.1f, () =>
                {
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlayOneShot("tutorial_hello", 1f);
                    }

                    m_TutorialSystem.getTutorialUI().ShowDialogueBoard(true, true);
                    ShowDialogue();
                });
            }
            else
            {
                DOVirtual.DelayedCall(2f, () =>
                {
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlayOneShot("tutorial_hello", 1f);
                    }
                    m_TutorialSystem.getTutorialUI().ShowDialogueBoard(true, true);
                    ShowDialogue();
                });
            }
        }

        void ShowDialogue()
        {
            // Passing the UI's DialogueCB meets ChangeInfoText's need for a callback on most
            // steps.
            m_TutorialSystem.getTutorialDialogue().ChangeInfoText(m_InfoNum, m_TutorialSystem.getTutorialUI().DialogueCB);
        }

        IEnumerator WaitForAddBet()
        {
            yield return new WaitForSeconds(0.7f);
            OnClickInfoEnter();
        }

        void FinshSharkShot()
        {
            m_TutorialSystem.gerTutorialWeapon().Event_FinshShotShark -= FinshSharkShot;
            m_TutorialSystem.getTutorialUI().ShowDialogueBoard(true, false);
            OnClickInfoEnter();

            // The game is paused only after the next line is shown; FinishPauseCallBack restores
            // time scale 1.
            Time.timeScale = 0f;
        }

        void FinishInfoPageTutorial()
        {
            m_TutorialSystem.getTutorialUI().Event_FinishInfoPage -= FinishInfoPageTutorial;
            OnClickInfoEnter();
        }

        void FinishPauseCallBack()
        {
            m_TutorialSystem.gerTutorialWeapon().Event_FinishPause -= FinishPauseCallBack;
            Time.timeScale = 1f;
        }

        void AwardTutorialSkill()
        {
            m_TutorialSystem.gerTutorialWeapon().Event_Award -= AwardTutorialSkill;
            m_TutorialSystem.getTutorialUI().ShowSharkAward();
        }

        void FinshSharkAward()
        {
            m_TutorialSystem.getTutorialUI().Event_FinshAward -= FinshSharkAward;
            // When the stored marker and user match, the step is bumped an extra time. For
            // example, from 103 the two increments land on 105, so the 104 marker write is
            // skipped.
            if (PlayerPrefs.GetString("Tutorial002") == "Send" && PlayerPrefs.GetString("UserID") == UserData.Instance.m_sArkID)
            {
               m_InfoNum++;
            }
            OnClickInfoEnter();
        }

        public void OnClickInfoEnter()
        {
            if(AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("Btn_Confirm_v02",1f); 
            }
            
            // The counter advances before display, so each click shows the step one past the
            // previous one.
            m_InfoNum++;
            ShowDialogue();

            // Reaching step 7 ends the shooting flow: further shot events no longer advance it,
            // and the marker is set unless it already reads DontSend.
            if (m_InfoNum == 7)
            {
                m_TutorialSystem.getTutorialUI().Event_FinshShot -= OnClickInfoEnter;
                if (PlayerPrefs.GetString("Tutorial001") != "DontSend")
                {
                    PlayerPrefs.SetString("Tutorial001", "Send");
                    PlayerPrefs.SetString("UserID", UserData.Instance.m_sArkID);
                }
                
            }

            if (m_InfoNum == 104 && PlayerPrefs.GetString("Tutorial002") != "DontSend")
            {
                PlayerPrefs.SetString("Tutorial002", "Send");
                PlayerPrefs.SetString("UserID", UserData.Instance.m_sArkID);
            }
        }

        public void ClickAddBet()
        {
            // The dialogue advances only when AddBet reports success, after a 0.7-second
            // WaitForSeconds in scaled time.
            if (m_TutorialSystem.getTutorialUI().AddBet())
            {
                AudioManager.Instance.PlayOneShot("02_betswitch", 1f);
                StartCoroutine(WaitForAddBet());
            }
        }

        public void OnClickNextBtn()
        {
            BubbleEffect.SetActive(true);
            AudioManager.Instance.PlayOneShot("tutorial_nextscene", 1f);
            DOVirtual.DelayedCall(1f, () =>
            {
                Tutorial_Skill();
            });
        }

        public void OnClickExitBtn()
        {
            m_TutorialSystem.getTutorialUI().CloseExitBtn();
            m_bCanClickExit = false;
            // Time scale is reset so the next scene is not left frozen if FinshSharkShot had
            // paused it.
            Time.timeScale  = 1f;
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.gameObject.SetActive(true);
            }
            SceneManager.LoadSceneAsync("Transition");
        }

        public void EnterRoomBtnClick()
        {
            if (GameLogic_Lobby.Instance != null)
            {
                GameLogic_Lobby.Instance.isTutorialGoToRookieFlag = true;
            }

            if (DragonCtrl.sFishHunterData == null)
                DragonCtrl.sFishHunterData = new FishHunterData();

            // Level 10 or more with VIP above 1 gives vip and bet 1000. For example, level 12 with
            // VIP 1 gives normal and 500, and level 9 gives rookie and 50.
            DragonCtrl.sFishHunterData.sChooseRoom = UserData.Instance.m_iLv >= 10 ? (UserData.Instance.m_iVIPLv > 1 ? "vip" : "normal") : "rookie";
            if (DragonCtrl.sFishHunterData.sChooseRoom == "vip")
                DragonCtrl.sFishHunterData.iChooseBet = 1000;
            else if (DragonCtrl.sFishHunterData.sChooseRoom == "normal")
                DragonCtrl.sFishHunterData.iChooseBet = 500;
            else if (DragonCtrl.sFishHunterData.sChooseRoom == "rookie")
                DragonCtrl.sFishHunterData.iChooseBet = 50;

            GotoLobby();
        }

        private void GotoLobby()
        {
            // The game client is told to exit before the scene change begins.
            ValriZo.Global.Instance.GameClient().ExitGame(10);
            ExitGame();
        }

        private void ExitGame()
        {
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.gameObject.SetActive(true);
            }
            StartCoroutine(ChangeSceneToLobby());
        }
        /// <summary>
        /// The 0.1-second wait uses scaled time, so it only completes while time scale is above
        /// zero.
        /// </summary>
        IEnumerator ChangeSceneToLobby()
        {
            WaitForSeconds scds = new WaitForSeconds(0.1f);
            yield return scds;
            if (GameLogic_Lobby.Instance != null)
            {
                GameLogic_Lobby.Instance.GotoUnloadScene();
            }

        }
    }
}
