using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The offline tutorial's parts in the scene (UI, fish, weapon, dialogue), found once in the
    /// scene on first use and handed out to each other and to FH_TutorialManager.
    /// </summary>
    public class FH_TutorialSystem
    {
        static FH_TutorialSystem m_Instance;

        public static FH_TutorialSystem Instance
        {
            get { return m_Instance ?? (m_Instance = new FH_TutorialSystem()); }
        }

        FH_TutorialUI m_UI;
        FH_TutorialFish m_Fish;
        FH_TutorialWeapon m_Weapon;
        FH_TutorialDialogue m_Dialogue;

        public FH_TutorialUI getTutorialUI()
        {
            return m_UI != null ? m_UI : (m_UI = Object.FindObjectOfType<FH_TutorialUI>());
        }

        public FH_TutorialFish getTutorialFish()
        {
            return m_Fish != null ? m_Fish : (m_Fish = Object.FindObjectOfType<FH_TutorialFish>());
        }

        public FH_TutorialWeapon gerTutorialWeapon()
        {
            return m_Weapon != null ? m_Weapon : (m_Weapon = Object.FindObjectOfType<FH_TutorialWeapon>());
        }

        public FH_TutorialDialogue getTutorialDialogue()
        {
            return m_Dialogue != null ? m_Dialogue : (m_Dialogue = Object.FindObjectOfType<FH_TutorialDialogue>());
        }
    }
}
