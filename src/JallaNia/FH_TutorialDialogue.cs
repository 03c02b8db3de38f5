/*
 * Drives the tutorial's text panel by localizing its labels and showing one dialogue line per
 * tutorial step. InitTextSize reads the language code from LanguageManager and sets font sizes,
 * line spacing and the lock-sign sprite for that language. It then fills the fixed button and
 * mission labels. ChangeInfoText maps a step number to a localized string and, for most steps,
 * reports that step number to a caller-supplied callback. That lets the UI react to the line just
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class FH_TutorialDialogue : MonoBehaviour
    {
        [SerializeField]
        private Text   m_InfoText;
        [SerializeField]
        private Text   m_RewardText;
        [SerializeField]
        private Text   m_GotoNextText;
        [SerializeField]
        private Text   m_ExitTutorialText;
        [SerializeField]
        private Text   m_GotoLobbyText;
        [SerializeField]
        private Text   m_RewardGotoLobbyText;
        [SerializeField]
        private Text   m_RewardIknowText;
        [SerializeField]
        private Text   m_Mission1Text;
        [SerializeField]
        private Text   m_Mission1ContextText;
        [SerializeField]
        private Text   m_Mission2Text;
        [SerializeField]
        private Text   m_Mission2ContextText;
        [SerializeField]
        private Text   m_LockMsgText;
        [SerializeField]
        private Text   m_ChangeTargetText;
        [SerializeField]
        private GameObject m_LockSignSp;
        /// <summary>
        /// Indexed by language in InitTextSize: CHT uses 0, CHS 1, JP 2, TH 3 and every other code
        /// 4, so the array needs at least five sprites.
        /// </summary>
        [SerializeField]
        private Sprite[]    m_MulitLockSign;

        /// <summary>
        /// Read only by InitTextLineSpace, which overrides these texts' line spacing for CHS, CHT
        /// and JP.
        /// </summary>
        [HeaderAttribute("SetLineSpaceText")]
        [SerializeField]
        List<UnityEngine.UI.Text>  m_LineSpaceInfoText;

        /// <summary>
        /// Receives the step number that ChangeInfoText has just displayed.
        /// </summary>
        public delegate void DialogueCallback(int Num);
        public FH_TutorialDialogue.DialogueCallback m_DialogueCallback;
        /// <summary>
        /// Each branch sets font sizes on the info, reward and three button texts. The JP branch
        /// also resizes m_Mission2ContextText, which the other branches leave at its scene value.
        /// </summary>
        public void InitTextSize()
        {
            switch (LanguageManager.Instance.GetLanguageMulti())
            {
                case "CHT":
                    m_InfoText.fontSize       = 22;
                    m_InfoText.lineSpacing    = 1f;
                    m_RewardText.fontSize     = 22;
                    m_RewardText.lineSpacing   = 1f;
                    m_ExitTutorialText.fontSize = 25;
                    m_GotoLobbyText.fontSize  = 27;
                    m_GotoNextText.fontSize   = 27;               
                    // The sprite is fetched through GetComponent on each call, so m_LockSignSp
                    // must carry a SpriteRenderer.
                    m_LockSignSp.GetComponent<SpriteRenderer>().sprite = m_MulitLockSign[0];
                    break;

                case "CHS":
                    m_InfoText.fontSize       = 22;
                    m_InfoText.lineSpacing    = 1f;
                    m_RewardText.fontSize     = 22;
                    m_RewardText.lineSpacing  = 1f;
                    m_ExitTutorialText.fontSize = 25;
                    m_GotoLobbyText.fontSize  = 27;
                    m_GotoNextText.fontSize   = 27;
                    m_LockSignSp.GetComponent<SpriteRenderer>().sprite = m_MulitLockSign[1];
                    break;

                case "JP":
                    m_InfoText.fontSize       = 22;
                    m_RewardText.fontSize     = 22;
                    m_InfoText.lineSpacing    = 0.8f;
                    m_RewardText.lineSpacing  = 0.8f;

                    m_ExitTutorialText.fontSize = 20;
                    m_GotoLobbyText.fontSize  = 16;
                    m_GotoNextText.fontSize   = 16;
                    m_Mission2ContextText.fontSize = 22;
                  
                    m_LockSignSp.GetComponent<SpriteRenderer>().sprite = m_MulitLockSign[2];
                    break;

                case "TH":
                    m_InfoText.fontSize       = 22;
                    m_InfoText.lineSpacing    = 0.9f;
                    m_RewardText.fontSize     = 22;
                    m_RewardText.lineSpacing  = 0.9f;
                    m_ExitTutorialText.fontSize = 20;
                    m_GotoLobbyText.fontSize  = 17;
                    m_GotoNextText.fontSize   = 16;

                    m_LockSignSp.GetComponent<SpriteRenderer>().sprite = m_MulitLockSign[3];
                    break;

                // Any language code not listed above lands here, with 24 for the dialogue text, 25
                // for the buttons and sprite index 4.
                default:
                    m_InfoText.fontSize = 24;
                    m_InfoText.lineSpacing = 0.8f;
                    m_RewardText.fontSize = 24;
                    m_RewardText.lineSpacing = 0.8f;
                    m_ExitTutorialText.fontSize = 25;
                    m_GotoLobbyText.fontSize  = 25;
                    m_GotoNextText.fontSize   = 25;

                    m_LockSignSp.GetComponent<SpriteRenderer>().sprite = m_MulitLockSign[4];
                    break;
            }
             
             // MultiLangText is private and reached only from here, so the static labels are
             // localized only when InitTextSize runs.
             MultiLangText();

        }

        /// <summary>
        /// Steps 0 to 12 and 100 to 105 are handled; any other number changes nothing. The callback
        /// is invoked without a null check for every step except 0, 100 and 101. Callers must
        /// therefore pass one whenever they can reach those other steps. Steps 104 and 105 write to
        /// the reward text instead of the info text.
        /// </summary>
        public void ChangeInfoText(int step,FH_TutorialDialogue.DialogueCallback m_DialogueCB = null)
        {
            switch (step)
            {
                case 0:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_0");
                    break;
                case 1:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_1");
                    m_DialogueCB(1);
                    break;
                case 2:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_2");
                    m_DialogueCB(2);
                    break;
                case 3:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_3");
                    m_DialogueCB(3);
                    break;
                case 4:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_4");
                    m_DialogueCB(4);
                    break;
                // From here on, step numbers and string key suffixes differ: step 5 shows _8, 7
                // shows _9, 8 shows _5, 9 shows _6, 10 shows the CLICK_INFO key and 12 shows _10.
                // Reordering dialogue means editing this map.
                case 5:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_8");
                    m_DialogueCB(5);
                    break;
                // Step 6 keeps whatever text is already showing and only notifies the callback.
                case 6:
                    m_DialogueCB(6);
                    break;
                case 7:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_9");
                    m_DialogueCB(7);
                    break;
                case 8:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_5");
                    m_DialogueCB(8);
                    break;
                case 9:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_6");
                    m_DialogueCB(9);
                    break;
                case 10:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_CLICK_INFO");
                    m_DialogueCB(10);
                    break;
                case 11:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_11");
                    m_DialogueCB(11);
                    break;
                case 12:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_10");
                    m_DialogueCB(12);
                    break;

                case 100:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_100");
                    break;
                case 101:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_101");
                    break;
                case 102:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_102");
                    m_DialogueCB(102);
                    break;
                case 103:
                    m_InfoText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_103");
                    m_DialogueCB(103);
                    break;
                case 104:
                    m_RewardText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_104");
                    m_DialogueCB(104);
                    break;
                case 105:
                    m_RewardText.text = LanguageManager.Instance.GetStaticString("TUTORIAL_DIALOGUE_105");
                    m_DialogueCB(105);
                    break;
            }
        }


        /// <summary>
        /// Line spacing becomes 1 only for CHS, CHT and JP; other languages keep the values set in
        /// the scene.
        /// </summary>
        void InitTextLineSpace()
        {
            string sLang = LanguageManager.Instance.GetLanguageMulti();

            if(sLang == "CHS" || sLang =="CHT" || sLang == "JP")
            {
                for (int i = 0; i < m_LineSpaceInfoText.Count; i++)
                {
                    m_LineSpaceInfoText[i].lineSpacing = 1f;
                }
            }
        }
        /// <summary>
        /// Both lobby buttons use the same TUTORIAL_GO_LOBBY key, so their wording always matches.
        /// </summary>
        void MultiLangText()
        {
            m_GotoNextText.text          = LanguageManager.Instance.GetStaticString("TUTORIAL_GO_NEXT_TUTORIAL");
            m_ExitTutorialText.text      = LanguageManager.Instance.GetStaticString("TUTORIAL_EXIT");
            m_GotoLobbyText.text         = LanguageManager.Instance.GetStaticString("TUTORIAL_GO_LOBBY");
            m_RewardGotoLobbyText.text   = LanguageManager.Instance.GetStaticString("TUTORIAL_GO_LOBBY");
            m_RewardIknowText.text       = LanguageManager.Instance.GetStaticString("TUTORIAL_OK");
            m_Mission1Text.text          = LanguageManager.Instance.GetStaticString("TUTORIAL_MISSION_ONE");
            m_Mission1ContextText.text   = LanguageManager.Instance.GetStaticString("TUTORIAL_MISSION_SHOOT");
            m_Mission2Text.text          = LanguageManager.Instance.GetStaticString("TUTORIAL_MISSION_TWO");
            m_Mission2ContextText.text   = LanguageManager.Instance.GetStaticString("TUTORIAL_MISSION_SHARK");
            m_LockMsgText.text           = LanguageManager.Instance.GetStaticString("SKILL_LOCK_TIRO1");
            m_ChangeTargetText.text      = LanguageManager.Instance.GetStaticString("TUTORIAL_NOPROBLEM");
        }
    }
}
