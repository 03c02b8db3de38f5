/*
 * Shows one language variant among its child objects and exposes the shown object and its Animator
 * to other code.
 */
using UnityEngine;

namespace JallaNia
{
    public class FishMultiLang : MonoBehaviour
    {
        [Header("英 繁 簡 日 泰 越 沒有的話預設第一個")]
        public GameObject[] m_Lang;

        GameObject m_CurretObj;
        Animator m_CurretAni;

        /// <summary>
        /// Clears references so the getters return null after destruction.
        /// </summary>
        void OnDestroy()
        {
            m_CurretObj = null;
            m_CurretAni = null;
            for (int i = 0; i < m_Lang.Length; i++)
            {
                m_Lang[i] = null;
            }
            m_Lang = null;
        }



        void Awake()
        {
            // With no entries, Awake ends here and both getters return null.
            if (m_Lang == null || m_Lang.Length < 1) return;

            for (int i = 0; i < m_Lang.Length; i++)
            {
                m_Lang[i].SetActive(false);
            }

            // Index 0 is the default for EN, for unlisted languages, when no lobby exists, and
            // when the array is too short for the selected language.
            int _lang = 0;

            if (GameLogic_Lobby.Instance != null)
            {
                switch (GameLogic_Lobby.Instance.GetLang())
                {
                    case "EN":
                        _lang = 0;
                        break;
                    case "CHT":
                        // Example: CHS with only two entries fails the length check for index 2,
                        // so the English variant at 0 is shown.
                        if (m_Lang.Length >= 2)
                        {
                            _lang = 1;
                        }
                        break;
                    case "CHS":
                        if (m_Lang.Length >= 3)
                        {
                            _lang = 2;
                        }
                        break;
                    case "JP":
                        if (m_Lang.Length >= 4)
                        {
                            _lang = 3;
                        }
                        break;
                    case "TA":
                        if (m_Lang.Length >= 5)
                        {
                            _lang = 4;
                        }
                        break;
                    case "VN":
                        if (m_Lang.Length >= 6)
                        {
                            _lang = 5;
                        }
                        break;
                }
            }

            m_Lang[_lang].SetActive(true);
            m_CurretObj = m_Lang[_lang];
            // The object may have no Animator, in which case GetCurrentAnimator returns null.
            m_CurretAni = m_CurretObj.GetComponent<Animator>();
        }

        public GameObject GetCurrentGameObject()
        {
            return m_CurretObj;
        }

        public Animator GetCurrentAnimator()
        {
            return m_CurretAni;
        }
    }
}
