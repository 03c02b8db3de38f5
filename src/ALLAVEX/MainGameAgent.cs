/*
 * Publishes this component as a static Instance and picks which main game host implementation to
 * use, chosen by the machine module type in GameData and cached. Start sets Instance and OnDestroy
 * clears it along with all host references.
 */
using UnityEngine;

namespace ALLAVEX
{
    public class MainGameAgent : MonoBehaviour
    {
        public static MainGameAgent Instance = null;

        public MainGameHost m_MainGameHost;
        public MainGameHostPlus m_MainGameHostPlus;
        public IMainGameHost m_IMainGameHost;

        private void OnDestroy()
        {
            m_MainGameHost = null;
            m_MainGameHostPlus = null;
            m_IMainGameHost = null;
            Instance = null;
        }

        void Start()
        {
            Instance = this;

            CreateJackpotObj();
        }

        public IMainGameHost getMainGameHostInstance()
        {
            // The lookup runs only while the cache is null, so a failed lookup is tried again on
            // the next call.
            if (m_IMainGameHost == null)
            {
                if (GameData.Instance.moduleType == Define.MachineModule.MachineModule_1)
                {
                    // For module 1 the plain host wins over the Plus host when both are assigned.
                    if (m_MainGameHost != null)
                        m_IMainGameHost = m_MainGameHost;
                    else if (m_MainGameHostPlus != null)
                        m_IMainGameHost = m_MainGameHostPlus;
                }
                else if (GameData.Instance.moduleType == Define.MachineModule.MachineModule_2)
                {
                    m_IMainGameHost = GetComponentInChildren<MainGameHostVer2>();
                    // Module 2 falls back to the grid host when no Ver2 host exists on this object
                    // or its children.
                    if (m_IMainGameHost == null)
                        m_IMainGameHost = GetComponentInChildren<MainGameHostPlus_Grid>();
                }
                else if (GameData.Instance.moduleType == Define.MachineModule.MachineModule_3)
                {
                    m_IMainGameHost = GetComponentInChildren<MainGameHostPlus_Grid>();
                }

                // Other module types also end up here, and null is returned.
                if (m_IMainGameHost == null) 
                    Debug.LogError("check your machine no match MainGameHost version");
            }

            return m_IMainGameHost;
        }

        private void CreateJackpotObj()
        {
        }
    }
}
