/*
 * Runs the UI for a scripted tutorial. DialogueCB receives step numbers and sends each one to a
 * handler that shows or hides objects, moves a finger marker, plays sounds and schedules follow-up
 * work with DOTween delays or coroutines. Many steps hide the dialogue board's button while they
 * play and show it again after a delay or a player click, and this paces the tutorial. Click
 * handlers (AddBet, OnClickTrueAddBet, OnClickSkillLock, OnClickChangeTarget, SwitchPage) and
 * outside callers (QuestShootFinish, Event_Shoot, ShowSharkAward) move it forward. Time.timeScale
 * is set to 0 while a highlighted control waits for its click and back to 1 when the click
 * arrives. The money shown is mostly literal amounts passed to AddPlayerScore, and three events
 * report the end of the shoot step, the shark award and the info pages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    public class FH_TutorialUI : MonoBehaviour
    {

        #region DialogueBoard
        [Header("DialogueBoard")]
        [SerializeField] private GameObject m_InfoBoardObj;
        /// <summary>
        /// Shown and hidden only through SwitchDialogueBoardBtn; most steps hide it while they play
        /// and show it again when the player may continue.
        /// </summary>
        [SerializeField] private GameObject m_InfoBoardBtn;
        /// <summary>
        /// Event_ChangeLock shows this button. QuestFinish also borrows its local position as the
        /// place for m_NextTutorialBtn when m_bIsJapanFirst is set.
        /// </summary>
        [SerializeField] private GameObject m_LockChangeTargetBtn;
        [SerializeField] private GameObject m_NextTutorialBtn;
        [SerializeField] private GameObject m_GoHomeBtn;
        /// <summary>
        /// Full-screen overlay toggled by most steps; its sibling index is the reference for
        /// layering controls above it (see SetFakeMenuSibling, Tutorial_UseSkill,
        /// OnClickTrueAddBet, OnClickSkillLock).
        /// </summary>
        [SerializeField] private GameObject m_MaskImg;
        #endregion

        #region RewardBoard
        [Header("RewardBoard")]
        [SerializeField] private GameObject m_RewardBoardObj;
        [SerializeField] private GameObject m_RewardSkillItem;
        [SerializeField] private GameObject m_RewardBoardConfirmBtn;
        [SerializeField] private GameObject m_RewardBoardGoHomeBtn;
        [SerializeField] private GameObject m_EnterRoomBtnClick;
        #endregion

        #region Gun&&Bet
        [Header("Gun&&Bet")]
        [SerializeField] private Text m_Bet;
        [SerializeField] private Text m_FakeBetText;
        [SerializeField] private GameObject m_FakeGun;
        [SerializeField] private GameObject m_FakeBet;
        /// <summary>
        /// ShowFakeBetEffect indexes elements 0 and 1, so this array needs at least two entries.
        /// </summary>
        [SerializeField] private GameObject[] m_FakeBetEffect;
        [SerializeField] private GameObject m_GunEffect;
        [SerializeField] private GameObject m_TrueBet;
        [SerializeField] private GameObject m_TurtleTargetEffect;
        #endregion

        #region Menu
        [Header("Menu")]
        [SerializeField] private GameObject m_MenuRootGobj;
        [SerializeField] private GameObject m_MenuAnimationGobj;
        [SerializeField] private GameObject m_MenuAnimationGobj2;
        [SerializeField] private RectTransform m_NewMenuTrans;
        [SerializeField] private Image m_MenuBgImg;
        [SerializeField] private ToggleAlpha m_ToggleAlpha;
        [SerializeField] private Vector2 m_v2ClosePos;
        [SerializeField] private Vector2 m_v2OpenPos;
        [SerializeField] private Button[] m_MenuBtnAry;
        [SerializeField] private Animator m_Animator;
        /// <summary>
        /// Gate for ClickNewMenuEvent. That method clears it on each toggle, so callers set it to
        /// true right before each call.
        /// </summary>
        [SerializeField] private bool m_bCanClickMenu;
        [SerializeField] float m_fMenuDuration = 0.5f;
        /// <summary>
        /// Flipped by every toggle that ClickNewMenuEvent carries out; ToggleAlpha receives the
        /// value from before the flip.
        /// </summary>
        bool m_bMenuIsOpen;

        enum MenuBtnList
        {
            INFO,
        }
        #endregion

        #region InfoPage
        [Header("Info Page")]
        [SerializeField] private GameObject m_InfoPageGobj;
        [SerializeField] private List<GameObject> m_PageGobjList;
        [SerializeField] private Text m_PageCountText;
        [SerializeField] private GameObject m_NextPageBtnGobj;
        /// <summary>
        /// Index into m_PageGobjList of the page now shown.
        /// </summary>
        private int m_iCurrentPageIndex = 0;
        /// <summary>
        /// Page total shown after the slash in the counter: the page count minus one, plus one more
        /// when a special page applies (see OnClickInfoBtn).
        /// </summary>
        private int m_iShowInfoNum = 0;
        /// <summary>
        /// Either 7, when the room matches the special entry checked in OnClickInfoBtn, or -1.
        /// </summary>
        private int m_iShowIndex = -1;
        /// <summary>
        /// One-based number shown before the slash in the page counter. SwitchPage clamps it to
        /// 1..m_iShowInfoNum.
        /// </summary>
        private int m_iTextNowIndex = 1;
        #endregion
        /// <summary>
        /// Pairs a Text with a key; InitInfoTextList fills each Text with the LanguageManager
        /// string for its key.
        /// </summary>
        [System.Serializable]
        public struct TextContent
        {
            public Text m_Text;
            public string m_ContentKey;
        }

        [SerializeField] TextContent[] m_TextContentAry;

        #region DropItem
        [Header("DropItem")]
        [SerializeField] private Text m_PlayerMoney;
        [SerializeField] private GameObject m_AddMoney;
        [SerializeField] private GameObject m_DropItem;
        [SerializeField] private GameObject m_DropMoneyText;
        /// <summary>
        /// DropCoin activates elements 1 and 2 by index, so the array needs at least three entries.
        /// </summary>
        [SerializeField] private GameObject[] m_CoinObj;
        #endregion

        #region ShowSharkAward
        [SerializeField] private GameObject m_DropSharkMoney;
        [SerializeField] private GameObject[] m_SharkCoinObj;
        #endregion


        #region Quest
        [Header("Quest")]
        [SerializeField] private GameObject[] m_QuestBoard;
        [SerializeField] private Animator[] m_QuestAnimator;
        [SerializeField] private Text[] m_QuestText;
        #endregion

        #region Skill
        [Header("Skill")]
        [SerializeField] private GameObject m_SkillObj;
        [SerializeField] private GameObject m_SkillBtn;
        [SerializeField] private GameObject m_Tip;
        [SerializeField] private GameObject m_SkillUseSprite;
        [SerializeField] private GameObject m_SkillEffect;
        /// <summary>
        /// Filled image that Update drains over 20 seconds while b_SkillTimeLeft is set.
        /// </summary>
        [SerializeField] private Image m_SkillLockMask;
        #endregion

        #region TargetPoint
        [Header("TargetPoint")]
        [SerializeField] private GameObject m_TargetBetPoint;
        [SerializeField] private GameObject m_TargetCoinPoint;
        [SerializeField] private GameObject m_FingerPoint;
        [SerializeField] private GameObject m_FingerEffect;
        /// <summary>
        /// Shown by OnClickChangeTarget; CloseLcokTigger disables its Button.
        /// </summary>
        [SerializeField] private GameObject m_LockTigger;
        [SerializeField] private GameObject m_ShootPoint;
        #endregion

        #region Exit
        [SerializeField] private GameObject m_ExitBtn;
        [SerializeField] private Button m_ExitBtnBase;
        #endregion

        #region Params
        /// <summary>
        /// Holds the ActiveExitBtn coroutine so that OnDestroy can stop it.
        /// </summary>
        private Coroutine m_ActiveCoroutine;

        private int m_InfoNum;
        /// <summary>
        /// Index into m_BetList for the fake bet label; InitUI resets it to 0 and AddBet advances
        /// it.
        /// </summary>
        private int m_BetSortNem;
        [System.NonSerialized]
        public bool IsLockChangeBet = true;
        /// <summary>
        /// Targets for the first two stages of ScrollMoney, multiplied by 500: 60 → 30,000 and 110
        /// → 55,000.
        /// </summary>
        private int[] m_FishRange = new int[] { 60, 110 };
        private string[] m_BetList = new string[] { "500", "1K", "2K", "5K" };

        /// <summary>
        /// Changed only by UseLockScore, which subtracts 1000 per call and shows the result, e.g.
        /// 100,000 becomes 99,000.
        /// </summary>
        private int m_PlayerScore = 100000;
        /// <summary>
        /// Countdown flag and seconds remaining for the skill lock mask; Update decrements the
        /// seconds from 20 while the flag is set.
        /// </summary>
        bool b_SkillTimeLeft = false;
        float i_SkillTimeLeft = 20f;
        #endregion

        /// <summary>
        /// Reassigned by ShowMenu and DropCoin. The earlier sequence is not killed, so it keeps
        /// running to its end.
        /// </summary>
        private Sequence m_Seq;
        private Coroutine m_BetEnlargeEffectCoroutine;
        private Coroutine m_EventCoroutine;
        private Tweener _MoveTweener;
        /// <summary>
        /// Holds m_TrueBet's original parent while Tutorial_UseSkill puts it under m_MaskImg;
        /// OnClickTrueAddBet puts it back.
        /// </summary>
        private Transform _TempBetTransform;
        /// <summary>
        /// Filled lazily from Camera.main on the first ShowBurst.
        /// </summary>
        private Camera m_MainCamera;

        /// <summary>
        /// Set by InitUI for the TutorialShoot type in JA language unless PlayerPrefs marks this
        /// user as already done. It hides the exit and go-home buttons and moves the next-tutorial
        /// button.
        /// </summary>
        private bool m_bIsJapanFirst = false;

        #region Action
        /// <summary>
        /// Raised 4 seconds after QuestShootFinish, after ShowSharkAward's counting finishes, and
        /// when SwitchPage closes the last info page.
        /// </summary>
        public System.Action Event_FinshShot;
        public System.Action Event_FinshAward;
        public System.Action Event_FinishInfoPage;
        #endregion
        /// <summary>
        /// Drains the skill lock mask in step with remaining time: with 5 of 20 seconds left the
        /// fill is 5/20 = 0.25. Once the time is at or below zero, the flag is cleared and the fill
        /// set to 0.
        /// </summary>
        void Update()
        {
            if (b_SkillTimeLeft)
            {
                if (i_SkillTimeLeft > 0)
                {
                    i_SkillTimeLeft -= Time.deltaTime;
                    if (m_SkillLockMask != null)
                    {
                        m_SkillLockMask.fillAmount = i_SkillTimeLeft / 20;
                    }
                }
                else
                {
                    b_SkillTimeLeft = false;
                    if (m_SkillLockMask != null)
                    {
                        m_SkillLockMask.fillAmount = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Stops only the exit button coroutine; tweens and other coroutines started here are not
        /// tracked.
        /// </summary>
        void OnDestroy()
        {
            if (m_ActiveCoroutine != null)
            {
                StopCoroutine(m_ActiveCoroutine);
            }
        }

        #region Init
        /// <summary>
        /// Resets bet and menu state, then shows the exit button and makes it interactable after
        /// 0.8 seconds.
        /// </summary>
        public void InitUI()
        {
            IsLockChangeBet = true;
            SetMenuBtnEnable(false);
            m_BetSortNem = 0;
            m_bIsJapanFirst = false;

            m_ExitBtn.SetActive(true);
            m_ActiveCoroutine = StartCoroutine(ActiveExitBtn());
            // For the TutorialShoot type in JA language the exit button is hidden again, but
            // ActiveExitBtn still runs. The early return leaves m_bIsJapanFirst false when
            // PlayerPrefs holds "Send" under Tutorial001 and the stored UserID equals the current
            // user's m_sArkID.
            if (DragonCtrl.sFishHunterData.sTutorialType == "TutorialShoot" && MultLang.NowLangType == MultLang.LangType.JA)
            {
                if (PlayerPrefs.GetString("Tutorial001") == "Send" && PlayerPrefs.GetString("UserID") == UserData.Instance.m_sArkID)
                {
                    return;
                }
                m_bIsJapanFirst = true;
                m_ExitBtn.SetActive(false);
            }
        }

        IEnumerator ActiveExitBtn()
        {
            // WaitForSeconds uses scaled time, so this wait stretches while Time.timeScale is 0.
            yield return new WaitForSeconds(0.8f);
            m_ExitBtnBase.interactable = true;
        }

        public void CloseExitBtn()
        {
            m_ExitBtn.SetActive(false);
        }

        /// <summary>
        /// Prepares the skill phase. The info board is shrunk to scale zero instead of being
        /// deactivated, so later DOScale calls can grow it back. The score shows 100,000 and the
        /// bet label "500".
        /// </summary>
        public void InitSkillUI()
        {
            IsLockChangeBet = true;

            m_InfoBoardObj.transform.localScale = Vector3.zero;
            m_NextTutorialBtn.SetActive(false);
            m_GoHomeBtn.SetActive(false);
            m_EnterRoomBtnClick.SetActive(false);

            SwitchDialogueBoardBtn(true);


            m_MaskImg.SetActive(true);
            m_ExitBtn.SetActive(!m_bIsJapanFirst);

            for (int i = 0; i < m_QuestBoard.Length; i++)
            {
                m_QuestBoard[i].SetActive(false);
            }

            m_SkillObj.SetActive(true);
            AddPlayerScore(100000, false);
            m_Bet.text = "" + 500;
        }

        /// <summary>
        /// Does nothing when LanguageManager.Instance is null or the array is empty. Entries with
        /// no Text are skipped.
        /// </summary>
        public void InitInfoTextList()
        {
            if (LanguageManager.Instance != null && m_TextContentAry != null && m_TextContentAry.Length > 0)
            {
                for (int i = 0; i < m_TextContentAry.Length; i++)
                {
                    TextContent _content = m_TextContentAry[i];
                    if (_content.m_Text != null)
                    {
                        _content.m_Text.text = LanguageManager.Instance.GetStaticString(_content.m_ContentKey);
                    }
                }
            }
        }
        #endregion
        
        #region Tutorial
        /// <summary>
        /// Steps 1 to 12 and 102 to 105 are handled, and any other number does nothing. Steps 4 and
        /// 5 only play a sound. Steps 104 and 105 open the reward board in its two layouts and hide
        /// the exit button first.
        /// </summary>
        public void DialogueCB(int Num)
        {
            switch (Num)
            {
                case 1:
                    ShowPlyaerSeat();
                    break;
                case 2:
                    ShowBet();
                    break;
                case 3:
                    PlayBet();
                    break;
                case 4:
                    if (AudioManager.Instance != null)
                        AudioManager.Instance.PlayOneShot("tutorial_ker", 1);
                    break;
                case 5:
                    if (AudioManager.Instance != null)
                        AudioManager.Instance.PlayOneShot("tutorial_ker", 1);
                    break;
                case 6:
                    SwitchDialogueBoardBtn(false);
                    ShootTurtle();
                    break;
                case 7:
                    SwitchDialogueBoardBtn(true);
                    break;
                case 8:
                    SetFakeMenuSibling();
                    SwitchDialogueBoardBtn(true);
                    break;
                case 9:
                    SwitchDialogueBoardBtn(false);
                    ShowMenu();
                    break;
                case 10:
                    ShowClickInfoTip();
                    break;
                case 11:
                    SwitchDialogueBoardBtn(true);
                    break;
                case 12:
                    if (AudioManager.Instance != null)
                        AudioManager.Instance.PlayOneShot("tutorial_item", 1);
                    SwitchDialogueBoardBtn(false);
                    ShowDialogueBoard(true, true);
                    QuestFinish();
                    break;
                case 102:
                    Tutorial_UseSkill();
                    break;
                case 103:
                    Event_ChangeLock();
                    break;
                case 104:
                    if (m_ExitBtn.activeInHierarchy)
                    {
                        m_ExitBtn.SetActive(false);
                    }
                    SwitchDialogueBoardBtn(false);
                    ShowRewardBoard(RewardBoardType.SKILL);
                    break;
                case 105:
                    if (m_ExitBtn.activeInHierarchy)
                    {
                        m_ExitBtn.SetActive(false);
                    }
                    ShowRewardBoard(RewardBoardType.GOHOME);
                    break;
            }
        }

        /// <summary>
        /// Hides the continue button, shows the fake gun and fake bet, and shows the button again
        /// after 1 second.
        /// </summary>
        private void ShowPlyaerSeat()
        {
            SwitchDialogueBoardBtn(false);
            HideFakeGun(false);
            m_FakeBet.SetActive(true);

            DOVirtual.DelayedCall(1f, () =>
            {
                SwitchDialogueBoardBtn(true);
            });
        }

        /// <summary>
        /// Like ShowPlyaerSeat, but hides the fake gun and turns on the two fake bet highlight
        /// effects.
        /// </summary>
        private void ShowBet()
        {
            SwitchDialogueBoardBtn(false);
            HideFakeGun(true);
            m_FakeBet.SetActive(true);
            ShowFakeBetEffect(true);
            DOVirtual.DelayedCall(1f, () =>
            {
                SwitchDialogueBoardBtn(true);
            });
        }

        /// <summary>
        /// Points the finger at the bet target and unlocks bet changes. The next successful AddBet
        /// runs PlayBetEnd, which locks them again and re-enables the continue button.
        /// </summary>
        private void PlayBet()
        {
            SwitchDialogueBoardBtn(false);

            ShowFakeBetEffect(false);
            m_FingerPoint.SetActive(true);
            m_FingerPoint.transform.position = m_TargetBetPoint.transform.position;
            IsLockChangeBet = false;
        }

        /// <summary>
        /// Locks bet changes at once. After 1.3 seconds it shows the continue button, hides the
        /// fake bet and sets the bet label to "1K".
        /// </summary>
        private void PlayBetEnd()
        {
            IsLockChangeBet = true;

            DOVirtual.DelayedCall(1.3f, () =>
            {
                SwitchDialogueBoardBtn(true);
                m_FakeBet.SetActive(false);
                m_Bet.text = "1K";
            });
        }

        /// <summary>
        /// Places the menu root right after the mask in sibling order, so the menu draws above the
        /// mask.
        /// </summary>
        private void SetFakeMenuSibling()
        {
            m_MaskImg.SetActive(true);

            m_QuestBoard[0].SetActive(false);
            if (m_MenuRootGobj != null)
            {
                m_MenuRootGobj.transform.SetSiblingIndex(m_MaskImg.transform.GetSiblingIndex() + 1);
            }
        }

        /// <summary>
        /// Opens the menu through ClickNewMenuEvent. The sequence then makes sure
        /// m_MenuAnimationGobj2 is active after 1 second and shows the continue button after 4
        /// more, 5 seconds in all.
        /// </summary>
        private void ShowMenu()
        {
            m_bCanClickMenu = true;
            ClickNewMenuEvent();
            m_Seq = DOTween.Sequence();
            m_Seq.AppendInterval(1f);
            m_Seq.AppendCallback(() =>
            {
                if (m_MenuAnimationGobj2 != null && !m_MenuAnimationGobj2.activeSelf)
                {
                    m_MenuAnimationGobj2.SetActive(true);
                }
            });
            m_Seq.AppendInterval(4f);
            m_Seq.AppendCallback(() =>
            {
                SwitchDialogueBoardBtn(true);
            });
        }

        private void ShowClickInfoTip()
        {
            SwitchDialogueBoardBtn(false);
            m_FingerPoint.SetActive(true);
            m_FingerPoint.transform.position = m_MenuBtnAry[0].transform.position;
            m_MenuBtnAry[0].interactable = !m_MenuBtnAry[0].interactable;
            // Ends with every menu button interactable; InitUI had turned them off and SwitchPage
            // turns them off again when the pages close.
            SetMenuBtnEnable(true);
        }

        /// <summary>
        /// Shows the turtle at once. After 0.2 seconds it shows quest 0, deactivates the info
        /// board, removes the mask and places the finger at the fixed local point (32, 71).
        /// </summary>
        private void ShootTurtle()
        {
            FH_TutorialSystem.Instance.getTutorialFish().ShowTurtle();

            DOVirtual.DelayedCall(0.2f, () =>
            {
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("tutorial_quest", 1);

                m_QuestBoard[0].SetActive(true);
                m_InfoBoardObj.SetActive(false);
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("Beep_CloseWindow_v02", 1);

                m_ShootPoint.SetActive(true);
                m_MaskImg.SetActive(false);
                m_FingerPoint.SetActive(true);
                m_FingerPoint.transform.localPosition = new Vector3(32, 71, 0);
            });
        }

        /// <summary>
        /// Marks quest 0 done and starts DropCoin. DropCoin's timeline ends about 2.55 seconds in,
        /// so the coins are done before the 4-second callback raises Event_FinshShot and brings
        /// back the mask and the info board.
        /// </summary>
        public void QuestShootFinish()
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("tutorial_questfin", 1);
            m_QuestAnimator[0].Play("Turtorial_Quest_ok");
            m_DropItem.SetActive(true);

            DropCoin();

            DOVirtual.DelayedCall(4f, () =>
            {
                if (Event_FinshShot != null)
                {
                    Event_FinshShot();
                }

                m_MaskImg.SetActive(true);
                m_InfoBoardObj.SetActive(true);
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("Btn_Confirm_v02", 1);
            });
        }

        /// <summary>
        /// After 0.3 seconds it shows the next-tutorial button. When m_bIsJapanFirst is set, it
        /// hides the go-home and enter-room buttons and moves the next-tutorial button to
        /// m_LockChangeTargetBtn's local position.
        /// </summary>
        public void QuestFinish()
        {
            if (m_ExitBtn.activeInHierarchy)
            {
                m_ExitBtn.SetActive(false);
            }
            DOVirtual.DelayedCall(0.3f, () =>
            {
                m_GoHomeBtn.SetActive(!m_bIsJapanFirst);
                m_EnterRoomBtnClick.SetActive(!m_bIsJapanFirst);

                if (m_bIsJapanFirst)
                {
                    m_NextTutorialBtn.transform.localPosition = m_LockChangeTargetBtn.transform.localPosition;
                }

                m_NextTutorialBtn.SetActive(true);
            });
        }

        /// <summary>
        /// Clears the shot markers and shows 999,000; DropCoin later adds the 18,000 reward on top
        /// of it to show 1,017,000.
        /// </summary>
        public void Event_Shoot()
        {
            m_TurtleTargetEffect.SetActive(false);
            m_FingerPoint.SetActive(false);
            m_ShootPoint.SetActive(false);
            AddPlayerScore(999000, false);
        }

        /// <summary>
        /// Timeline: coin 1 appears at 0.05 s and coin 2 at 0.55 s. At 1.55 s every coin flies to
        /// m_TargetCoinPoint over 0.8 s while shrinking. At 2.55 s the coins hide and the score
        /// pops to 1,017,000 with "+18,000" rising above it.
        /// </summary>
        private void DropCoin()
        {
            m_Seq = DOTween.Sequence();

            m_Seq.AppendInterval(0.05f);
            m_Seq.AppendCallback(() =>
            {
                m_CoinObj[1].SetActive(true);
            });
            m_Seq.AppendInterval(0.5f);
            m_Seq.AppendCallback(() =>
            {

                m_CoinObj[2].SetActive(true);
            });
            m_Seq.AppendInterval(1f);
            m_Seq.AppendCallback(() =>
            {
                m_DropMoneyText.SetActive(false);
                for (int i = 0; i < m_CoinObj.Length; i++)
                {
                    m_CoinObj[i].transform.DOMove(m_TargetCoinPoint.transform.position, 0.8f);
                    m_CoinObj[i].transform.DOScale(new Vector3(0.7f, 0.7f, 0f), 0.5f);
                }
            });
            m_Seq.AppendInterval(1f);
            m_Seq.AppendCallback(() =>
            {
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("coinin", 1);
                AddPlayerScore(1017000, true);

                for (int i = 0; i < m_CoinObj.Length; i++)
                {
                    m_CoinObj[i].SetActive(false);
                }

                AddScoreEffect(18000);
            });
        }

        /// <summary>
        /// Brings in the shark. At 1.5 s it shrinks the board, removes the mask and shows the
        /// quests. At 3 s it unlocks the bet, points at it, puts m_TrueBet under the mask so it
        /// draws above it, and freezes time. Only OnClickTrueAddBet restores the parent and time.
        /// </summary>
        private void Tutorial_UseSkill()
        {
            SwitchDialogueBoardBtn(false);
            FH_TutorialSystem.Instance.getTutorialFish().HideGoldenShark(false);
            FH_TutorialSystem.Instance.getTutorialFish().SharkMove();

            DOVirtual.DelayedCall(1.5f, () =>
            {
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("Beep_CloseWindow_v02", 1);
                m_InfoBoardObj.transform.DOScale(Vector3.zero, 0.3f);
                m_MaskImg.SetActive(false);
                ShowQuest();
            });

            DOVirtual.DelayedCall(3f, () =>
            {
                IsLockChangeBet = false;
                m_FingerPoint.SetActive(true);
                m_FingerPoint.transform.position = m_TargetBetPoint.transform.position;
                m_TrueBet.GetComponent<Button>().enabled = true;
                _TempBetTransform = m_TrueBet.transform.parent;
                m_TrueBet.transform.parent = m_MaskImg.transform;
                m_MaskImg.SetActive(true);
                Time.timeScale = 0;
            });
        }

        /// <summary>
        /// With IsFinish false it shows quest board 0 with its intro animation, then board 1 after
        /// 0.5 s, and sets the first quest text. With IsFinish true only QuestNum 0 or 1 plays the
        /// done animation; any other number does nothing.
        /// </summary>
        private void ShowQuest(bool IsFinish = false, int QuestNum = -1)
        {
            if (IsFinish)
            {
                switch (QuestNum)
                {
                    case 0:
                        if (AudioManager.Instance != null)
                            AudioManager.Instance.PlayOneShot("tutorial_questfin", 1);
                        m_QuestAnimator[0].Play("Turtorial_Quest_ok");
                        break;
                    case 1:
                        if (AudioManager.Instance != null)
                            AudioManager.Instance.PlayOneShot("tutorial_questfin", 1);

                        m_QuestAnimator[1].Play("Turtorial_Quest_ok");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("tutorial_quest", 1);

                m_QuestBoard[0].SetActive(true);
                m_QuestAnimator[0].Play("Turtorial_Quest_in");

                DOVirtual.DelayedCall(0.5f, () =>
                {
                    m_QuestBoard[1].SetActive(true);
                });

                m_QuestText[0].text = LanguageManager.Instance.GetStaticString("TUTORIAL_MISSION_BET");
            }
        }

        /// <summary>
        /// Restores time, the mask and m_TrueBet's parent before the lock check, so even a locked
        /// click unfreezes the game. After 0.5 s quest 0 completes and the finger slides to the
        /// skill sprite. At 1.5 s the skill button is enabled, moved to the mask's sibling slot and
        /// time freezes again.
        /// </summary>
        public void OnClickTrueAddBet()
        {
            Time.timeScale = 1;
            m_MaskImg.SetActive(false);
            m_TrueBet.transform.parent = _TempBetTransform;

            if (IsLockChangeBet)
            {
                return;
            }
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("02_betswitch", 1);
            m_Bet.text = "1K";
            StartCoroutine(AddBetEffect());

            m_FingerEffect.SetActive(false);

            DOVirtual.DelayedCall(0.5f, () =>
            {
                ShowQuest(true, 0);
                _MoveTweener = m_FingerPoint.transform.DOMove(m_SkillUseSprite.transform.position, 0.3f);
                _MoveTweener.OnComplete(() =>
                {
                    m_FingerEffect.SetActive(true);
                });
            });
            DOVirtual.DelayedCall(1.5f, () =>
            {
                m_Tip.SetActive(true);
                m_SkillBtn.GetComponent<Button>().enabled = true;

                m_SkillObj.transform.SetSiblingIndex(m_MaskImg.transform.GetSiblingIndex());
                m_MaskImg.SetActive(true);
                Time.timeScale = 0;
            });
            // Runs right away, before the delayed calls, so the bet button cannot start this
            // sequence a second time.
            m_TrueBet.GetComponent<Button>().enabled = false;
        }

        /// <summary>
        /// Unfreezes time, puts the mask back at the skill object's sibling index and starts the
        /// 20-second lock countdown at a full fill. It then hands off to the tutorial weapon's
        /// UseSkillLock.
        /// </summary>
        public void OnClickSkillLock()
        {
            Time.timeScale = 1;
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("Lock_change", 1);

            m_MaskImg.SetActive(false);
            m_MaskImg.transform.SetSiblingIndex(m_SkillObj.transform.GetSiblingIndex());
            if (m_SkillLockMask != null)
            {
                m_SkillLockMask.gameObject.SetActive(true);
                m_SkillLockMask.fillAmount = 1;
            }
            b_SkillTimeLeft = true;
            m_FingerPoint.SetActive(false);
            m_Tip.SetActive(false);
            m_SkillUseSprite.SetActive(true);
            m_SkillEffect.SetActive(true);
            m_SkillBtn.GetComponent<Button>().enabled = false;
            FH_TutorialSystem.Instance.gerTutorialWeapon().UseSkillLock();
        }

        /// <summary>
        /// Freezes gameplay until OnClickChangeTarget is used.
        /// </summary>
        public void Event_ChangeLock()
        {
            Time.timeScale = 0;
            m_LockChangeTargetBtn.SetActive(true);
        }

        public void OnClickChangeTarget()
        {
            // Both the delay and the board shrink use independent update; otherwise they would
            // wait forever under the timeScale of 0 set by Event_ChangeLock.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("Beep_CloseWindow_v02", 1);

                m_InfoBoardObj.transform.DOScale(Vector3.zero, 0.3f).SetUpdate(isIndependentUpdate: true);
                m_MaskImg.SetActive(false);
                m_FingerPoint.SetActive(true);
                GameObject Shark = GameObject.Find("Fish/GoldenShark02");
                m_FingerPoint.transform.localPosition = new Vector3(-100, -130, 0);
                m_LockTigger.SetActive(true);
                m_LockChangeTargetBtn.SetActive(false);
            }).SetUpdate(isIndependentUpdate: true);
        }

        /// <summary>
        /// Stops and hides the lock countdown, kills the fish with a bomb sound and a camera shake,
        /// starts the money count in JumpMoney and marks quest 1 done.
        /// </summary>
        public void ShowSharkAward()
        {
            if (m_SkillLockMask != null)
            {
                m_SkillLockMask.gameObject.SetActive(false);
                m_SkillLockMask.fillAmount = 0f;
            }

            b_SkillTimeLeft = false;
            m_SkillEffect.SetActive(false);
            m_SkillUseSprite.SetActive(false);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("bomb", 1);
            FH_TutorialSystem.Instance.getTutorialFish().DieFishEffect();
            ShowBurst();
            this.JumpMoney();
            ShowQuest(true, 1);
        }

        /// <summary>
        /// Each allowed call flips the menu between open and closed. If m_NewMenuTrans or
        /// m_MenuBgImg is null nothing toggles, but the gate is still used up.
        /// </summary>
        private void ClickNewMenuEvent()
        {
            if (m_bCanClickMenu)
            {
                m_bCanClickMenu = false;

                if (m_NewMenuTrans != null && m_MenuBgImg != null)
                {
                    if (m_ToggleAlpha != null)
                    {
                        m_ToggleAlpha.TriggerToggle(m_bMenuIsOpen);
                    }

                    m_bMenuIsOpen = !m_bMenuIsOpen;

                    if (m_bMenuIsOpen)
                    {
                        m_MenuAnimationGobj2.gameObject.SetActive(true);
                        m_Animator.Play("UI_Tool_Show");
                    }
                    else
                    {
                        m_MenuAnimationGobj2.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void SetMenuBtnEnable(bool bEnable)
        {
            for (int i = 0; i < m_MenuBtnAry.Length; i++)
            {
                m_MenuBtnAry[i].interactable = bEnable;
            }
        }
        #endregion

        #region Info Page
        /// <summary>
        /// Closes the menu, works out whether a special page applies, and after the 0.3-second
        /// board shrink shows the first page with its counter. With 9 pages and no special page the
        /// counter reads "1/8".
        /// </summary>
        public void OnClickInfoBtn()
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("Btn_Confirm_v02", 1);

            m_FingerPoint.SetActive(false);
            if (m_MenuAnimationGobj != null && m_MenuAnimationGobj.activeSelf)
            {
                m_MenuAnimationGobj.SetActive(false);
            }

            m_bCanClickMenu = true;
            ClickNewMenuEvent();
            m_iShowIndex = -1;
            if (DragonCtrl.sFishHunterData != null)
            {
                // The loop covers only i = 7. It compares the upper-cased sSpecialRoom with the
                // name of FishHunterData.SpecialInfo value 7.
                for (int i = 7; i < 8; i++)
                {
                    if (DragonCtrl.sFishHunterData.sSpecialRoom.ToUpper() == ((FishHunterData.SpecialInfo)i).ToString())
                    {
                        m_iShowIndex = i;
                        break;
                    }
                }
            }

            m_iShowInfoNum = m_PageGobjList.Count - 1;
            if (m_iShowIndex != -1)
            {
                m_iShowInfoNum += 1;
            }

            if (m_InfoPageGobj != null)
            {
                m_InfoBoardObj.transform.DOScale(Vector3.zero, 0.3f);
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    m_InfoPageGobj.SetActive(true);

                    m_iCurrentPageIndex = 0;
                    m_PageGobjList[m_iCurrentPageIndex].SetActive(true);

                    if (m_PageCountText != null)
                    {
                        m_PageCountText.text = m_iTextNowIndex + "/" + m_iShowInfoNum;
                    }

                    if (m_NextPageBtnGobj != null)
                    {
                        m_FingerPoint.SetActive(true);
                        m_FingerPoint.transform.position = m_NextPageBtnGobj.transform.position;
                    }
                });
            }
        }

        /// <summary>
        /// On any page except the last, it steps one page forward or back. Without a special page,
        /// index 7 is skipped: forward from 6 lands on 8 and back from 8 lands on 6, while the
        /// counter still moves by one. On the last page, either direction closes the pages and
        /// raises Event_FinishInfoPage.
        /// </summary>
        public void SwitchPage(bool bNextPage)
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("Btn_Confirm_v02", 1);

            if (m_iCurrentPageIndex != m_PageGobjList.Count - 1)
            {
                m_PageGobjList[m_iCurrentPageIndex].SetActive(false);
                m_iCurrentPageIndex = bNextPage ? m_iCurrentPageIndex + 1 : m_iCurrentPageIndex - 1;
                m_iTextNowIndex = bNextPage ? m_iTextNowIndex + 1 : m_iTextNowIndex - 1;

                #region Special
                if (m_iShowIndex != -1)
                {
                    if (m_iCurrentPageIndex > 6 && m_iCurrentPageIndex < 8)
                    {
                        for (int i = m_iCurrentPageIndex; i < 8; i++)
                        {
                            if (m_iCurrentPageIndex == m_iShowIndex)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (m_iCurrentPageIndex > 6 && m_iCurrentPageIndex < 8)
                    {
                        if (bNextPage)
                        {
                            m_iCurrentPageIndex = 8;
                        }
                        else
                        {
                            m_iCurrentPageIndex = 6;
                        }
                    }
                }
                #endregion
                // Keeps a back step from page 0 and a count past the total within range; the page
                // index stays in 0..Count-1.
                m_iCurrentPageIndex = Mathf.Clamp(m_iCurrentPageIndex, 0, m_PageGobjList.Count - 1);
                m_iTextNowIndex = Mathf.Clamp(m_iTextNowIndex, 1, m_iShowInfoNum);
                m_PageGobjList[m_iCurrentPageIndex].SetActive(true);

                if (m_PageCountText != null)
                {
                    m_PageCountText.text = m_iTextNowIndex + "/" + m_iShowInfoNum;
                }
            }
            else
            {
                if (m_FingerPoint != null && m_FingerPoint.activeInHierarchy)
                {
                    m_FingerPoint.SetActive(false);
                }

                m_InfoPageGobj.SetActive(false);
                SetMenuBtnEnable(false);
                if (Event_FinishInfoPage != null)
                {
                    Event_FinishInfoPage.Invoke();
                }
                // Grows the dialogue board back to the 0.9 scale that ShowDialogueBoard uses.
                m_InfoBoardObj.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.3f);
            }
        }

        /// <summary>
        /// Setting the index to the last page makes SwitchPage take its closing branch, so the
        /// direction argument has no effect.
        /// </summary>
        public void SkipPage()
        {
            m_iCurrentPageIndex = m_PageGobjList.Count - 1;
            SwitchPage(false);
        }
        #endregion

        #region RewardBoard
        private enum RewardBoardType
        {
            SKILL,
            GOHOME
        }

        /// <summary>
        /// SKILL shows the skill item with the confirm button; GOHOME shows the go-home and
        /// enter-room buttons. Both put up the mask and grow the board to full scale over 0.3 s.
        /// </summary>
        private void ShowRewardBoard(RewardBoardType ShowType)
        {
            switch (ShowType)
            {
                case RewardBoardType.SKILL:
                    m_MaskImg.SetActive(true);
                    m_RewardSkillItem.SetActive(true);
                    m_RewardBoardConfirmBtn.SetActive(true);
                    m_RewardBoardGoHomeBtn.SetActive(false);
                    m_EnterRoomBtnClick.SetActive(false);
                    m_RewardBoardObj.transform.DOScale(Vector3.one, 0.3f);
                    break;
                case RewardBoardType.GOHOME:
                    m_MaskImg.SetActive(true);
                    m_RewardSkillItem.SetActive(false);
                    m_RewardBoardConfirmBtn.SetActive(false);
                    m_RewardBoardGoHomeBtn.SetActive(true);
                    m_EnterRoomBtnClick.SetActive(true);
                    m_RewardBoardObj.transform.DOScale(Vector3.one, 0.3f);
                    break;
                default:
                    break;
            }
        }
        #endregion

        public void UseLockScore()
        {
            m_PlayerScore -= 1000;
            AddPlayerScore((double)m_PlayerScore, false);
        }

        /// <summary>
        /// Steps the fake bet one entry forward and stays on the last one: 0 → 1 → 2 → 3 → 3,
        /// showing "500", "1K", "2K", "5K". Each success also runs PlayBetEnd through
        /// BetEnlargeEffect, which locks further changes.
        /// </summary>
        public bool AddBet()
        {
            if (IsLockChangeBet)
            {
                return false;
            }
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("bet_switch", 1);

            m_FingerPoint.SetActive(false);
            int Index = ((m_BetSortNem + 1) > (m_BetList.Length - 1) ? 0 : 1);
            m_BetSortNem += Index;
            m_FakeBetText.text = m_BetList[m_BetSortNem];
            BetEnlargeEffect();
            return true;
        }

        public void CloseLcokTigger()
        {
            m_LockTigger.GetComponent<Button>().enabled = false;
            m_FingerPoint.SetActive(false);
        }

        /// <summary>
        /// Stops any running pop first, so a quick second click restarts the effect instead of
        /// overlapping it.
        /// </summary>
        private void BetEnlargeEffect()
        {
            if (m_BetEnlargeEffectCoroutine != null)
            {
                StopCoroutine(m_BetEnlargeEffectCoroutine);
            }
            m_BetEnlargeEffectCoroutine = StartCoroutine(PlayBetEnlargeEffect());
        }

        /// <summary>
        /// Calls PlayBetEnd before the pop, scales the text to 1.8 in 0.05 s, then back to 1 after
        /// 0.1 s.
        /// </summary>
        IEnumerator PlayBetEnlargeEffect()
        {
            PlayBetEnd();
            m_FakeBetText.transform.DOScale(new Vector3(1.8f, 1.8f, 1f), 0.05f);
            yield return new WaitForSeconds(0.1f);
            m_FakeBetText.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
        }

        IEnumerator AddBetEffect()
        {
            m_Bet.transform.DOScale(new Vector3(1.8f, 1.8f, 1f), 0.05f);
            yield return new WaitForSeconds(0.1f);
            m_Bet.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
            yield return new WaitForSeconds(0.8f);
        }

        /// <summary>
        /// Only the path without a tween activates the board object; the tween path only rescales
        /// it, so the board must already be active for it to appear.
        /// </summary>
        public void ShowDialogueBoard(bool IsShowMask = false, bool IsShowTween = true)
        {
            m_MaskImg.SetActive(IsShowMask);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("Btn_Confirm_v02", 1);
            if (IsShowTween)
            {
                m_InfoBoardObj.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.3f);
            }
            else
            {
                m_InfoBoardObj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                m_InfoBoardObj.SetActive(true);
            }
        }

        private void HideFakeGun(bool IsHide)
        {
            m_FakeGun.SetActive(!IsHide);
        }

        private void ShowFakeBetEffect(bool IsEnable)
        {
            m_FakeBetEffect[0].SetActive(IsEnable);
            m_FakeBetEffect[1].SetActive(IsEnable);
        }

        private void AddPlayerScore(double Money, bool Scale)
        {
            // The "##,###" format writes 1017000 as "1,017,000" in cultures that group by
            // thousands, and writes 0 as an empty string.
            m_PlayerMoney.text = Money.ToString("##,###");
            if (Scale)
            {
                // Pops the label from 1.5 down to (0.45, 0.5, 0) over 0.2 s.
                m_PlayerMoney.transform.localScale = Vector3.one * 1.5f;
                m_PlayerMoney.transform.DOScale(new Vector3(0.45f, 0.5f, 0f), 0.2f);
            }
        }

        /// <summary>
        /// Resets the floating "+" text to full opacity and scale 0.1, then starts MoneyEffect from
        /// its current local position.
        /// </summary>
        private void AddScoreEffect(double Money)
        {
            m_AddMoney.SetActive(true);
            m_AddMoney.transform.localScale = Vector3.one * 0.1f;
            m_AddMoney.GetComponent<Text>().color = new Color(1, 1, 1, 1);
            m_AddMoney.GetComponent<Text>().text = "+" + Money.ToString("##,###");
            StartCoroutine(MoneyEffect(m_AddMoney.transform.localPosition));
        }

        /// <summary>
        /// Rises 80 units over 1 s. At the same time it grows to 0.5, shrinks to 0.4 (0.25 s each)
        /// and fades to half alpha over 0.5 s. Then it hides and returns to the fixed local point
        /// (454, -203), so the next run starts from there.
        /// </summary>
        IEnumerator MoneyEffect(Vector3 Pos)
        {
            m_AddMoney.transform.DOLocalMoveY(80 + Pos.y, 1f).SetEase(Ease.Linear);
            yield return m_AddMoney.transform.DOScale(Vector3.one * 0.5f, 0.25f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return m_AddMoney.transform.DOScale(Vector3.one * 0.4f, 0.25f).SetEase(Ease.InBack).WaitForCompletion();
            yield return m_AddMoney.GetComponent<Text>().DOFade(0.5f, 0.5f).SetEase(Ease.OutQuart).WaitForCompletion();
            m_AddMoney.SetActive(false);
            m_AddMoney.transform.localPosition = new Vector3(454, -203, 0);
        }

        /// <summary>
        /// Shakes the main camera for 0.4 s with strength (15, 15, 0) by default, 22 vibrato and 90
        /// randomness, then resets its X and Y through UnityExtensionMethods.
        /// </summary>
        private void ShowBurst(int ShackLv = 15)
        {
            Vector3 _tempV3 = new Vector3(ShackLv, ShackLv, 0);

            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }

            m_MainCamera.transform.DOShakePosition(0.4f, _tempV3, 22, 90).SetEase(Ease.InOutQuart).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
        }

        private void SwitchDialogueBoardBtn(bool IsActive)
        {
            m_InfoBoardBtn.SetActive(IsActive);
        }

        #region Tween
        public GameObject m_JumpMoneyObj;
        public Text m_MoneyText;
        /// <summary>
        /// Shared by ScrollMoney and its callbacks: m_CurrentMoney is the tweened value,
        /// m_JumpMoney the current stage target, m_count the stage count and m_win the final
        /// target.
        /// </summary>
        private double m_CurrentMoney;
        private double m_JumpMoney;
        private int m_count;
        private double m_win;

        /// <summary>
        /// Starts three coroutines that run side by side: the counting tween, the stage sounds with
        /// the coin payout, and the hide timer. With m_count at 3, CancelSelf hides the text after
        /// 7 seconds.
        /// </summary>
        private void JumpMoney()
        {
            m_JumpMoneyObj.SetActive(true);
            m_CurrentMoney = 0;
            m_MoneyText.text = "0";
            m_MoneyText.enabled = true;
            m_win = 160000;
            m_count = 3;
            StartCoroutine(ScrollMoney());
            StartCoroutine(PlayScrollMoneyAudio());
            StartCoroutine(CancelSelf(7, m_count == 3));
        }

        /// <summary>
        /// Each stage plays a count sound and a node sound, then waits 1.6 s. In the last stage it
        /// waits for the count sound's length, plays the end sounds, sends the shark coins to the
        /// coin point, shows "+160,000" and the score 225,000, and raises Event_FinshAward.
        /// </summary>
        IEnumerator PlayScrollMoneyAudio()
        {
            WaitForSeconds seds_1 = new WaitForSeconds(1f);
            WaitForSeconds seds_2 = new WaitForSeconds(1.6f);
            for (int i = 0; i < m_count; i++)
            {
                string jumpSoundName = string.Empty, nodeSoundName = string.Empty;
                if (i + 1 == 1)
                {
                    jumpSoundName = "28_whale_count_a";
                    nodeSoundName = "29_whale_count1_a~1";
                }
                else if (i + 1 == 2)
                {
                    jumpSoundName = "28_whale_count_b~1";
                    nodeSoundName = "29_whale_count1_b~1";
                }
                else if (i + 1 == 3)
                {
                    jumpSoundName = "28_whale_count_c";
                    nodeSoundName = "29_whale_count1_c";
                }

                AudioManager.Instance.PlayOneShot(jumpSoundName, 1);
                AudioManager.Instance.PlayOneShot(nodeSoundName, 1);

                if (i + 1 == m_count)
                {
                    float DelayTime = AudioManager.Instance.GetSoundLength(jumpSoundName);
                    WaitForSeconds _secd = new WaitForSeconds(DelayTime);

                    yield return _secd;

                    nodeSoundName = "29_whale_count1_f";
                    AudioManager.Instance.PlayOneShot(nodeSoundName, 1);
                    yield return seds_1;
                    jumpSoundName = "30_whale_coufntend";
                    AudioManager.Instance.PlayOneShot(jumpSoundName, 1f);

                    m_DropSharkMoney.SetActive(true);

                    yield return new WaitForSeconds(1.5f);

                    for (int Index = 0; Index < m_SharkCoinObj.Length; Index++)
                    {
                        m_SharkCoinObj[Index].transform.DOMove(m_TargetCoinPoint.transform.position, 0.5f);
                        m_SharkCoinObj[Index].transform.DOScale(new Vector3(0.6f, 0.6f, 0f), 0.5f);
                    }

                    yield return new WaitForSeconds(0.8f);

                    m_DropSharkMoney.SetActive(false);
                    AddScoreEffect(160000);
                    if (AudioManager.Instance != null)
                        AudioManager.Instance.PlayOneShot("coinin", 1);

                    AddPlayerScore(225000, true);
                    yield return new WaitForSeconds(0.5f);
                    if (Event_FinshAward != null)
                    {
                        Event_FinshAward.Invoke();
                    }
                }
                yield return seds_2;
            }
        }

        /// <summary>
        /// Stage targets are 30,000, 55,000 and then m_win (160,000). Each tween runs 1.45 s from
        /// the current value and is followed by a 0.365 s pause, about 5.4 s for three stages,
        /// which ends before CancelSelf hides the text at 7 s.
        /// </summary>
        IEnumerator ScrollMoney()
        {
            m_JumpMoney = 0;
            WaitForSeconds seds = new WaitForSeconds(0.365f);
            for (int i = 0; i < m_count; i++)
            {
                if (i + 1 == m_count)
                {
                    m_JumpMoney = m_win;
                }
                else
                {
                    m_JumpMoney = (m_FishRange[i]) * 500;
                }

                // SetValue writes each in-between value; onCompleted writes the exact target and
                // pops the counter.
                yield return DOTween.To(() => m_CurrentMoney, x => m_CurrentMoney = x, m_JumpMoney, 1.45f).OnUpdate(SetValue).OnComplete(onCompleted).WaitForCompletion();

                yield return seds;
            }
        }

        /// <summary>
        /// 更改text值
        /// </summary>
        public void SetValue()
        {
            // "N0" formats with no decimals and culture group separators, e.g. 30000 becomes
            // "30,000".
            if (m_MoneyText != null)
                m_MoneyText.text = m_CurrentMoney.ToString("N0");
            else
                Debug.LogError("m_MoneyText null");
        }

        /// <summary>
        /// 动画完成时最终文本改成目标值
        /// </summary>
        public void onCompleted()
        {
            if (m_MoneyText != null)
            {
                // Scales to 1.1 almost at once, then eases back to 0.7 over 0.25 s.
                m_MoneyText.text = m_JumpMoney.ToString("N0");
                m_JumpMoneyObj.transform.DOScale(1.1f, 0.01f).OnComplete(() =>
                {
                    m_JumpMoneyObj.transform.DOScale(0.7f, 0.25f).SetEase(Ease.Linear);
                });
            }
        }

        /// <summary>
        /// After cancelTime it disables the money text only when Is3Count is true; the final 0.5 s
        /// wait has nothing after it.
        /// </summary>
        IEnumerator CancelSelf(float cancelTime, bool Is3Count = false)
        {
            WaitForSeconds _cancelTime = new WaitForSeconds(cancelTime);

            yield return _cancelTime;

            if (Is3Count)
            {
                m_MoneyText.enabled = false;
                WaitForSeconds secd = new WaitForSeconds(0.5f);
                yield return secd;
            }
        }
        #endregion
    }
}
