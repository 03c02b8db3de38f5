using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// Auto play of the older framework: while spins are left (GameData.m_iAutoPlayTImes) it
    /// presses the spin button's receiver whenever the main game is ready to spin. Stopping keeps
    /// the spins left for later, or clears them.
    /// </summary>
    public class AutoPlayHandler : MonoBehaviour
    {
        public static AutoPlayHandler Instance = null;

        private GameObject m_BtnReceiver;
        private string m_BtnFunctionName;
        private bool m_IsAutoPlaying;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            // Spins kept by a stop that saved them go on in this machine.
            m_IsAutoPlaying = GameData.Instance.m_iAutoPlayTImes > 0;
        }

        /// <summary>The object and method the spin button sends its press to.</summary>
        public void SetBtnReceiver(GameObject Receiver, string FunctionName)
        {
            m_BtnReceiver = Receiver;
            m_BtnFunctionName = FunctionName;
        }

        public void StopAutoPlay(bool SaveAutoPlayTimes)
        {
            m_IsAutoPlaying = false;
            if (!SaveAutoPlayTimes)
            {
                GameData.Instance.m_iAutoPlayTImes = 0;
            }
        }

        private void Update()
        {
            if (!m_IsAutoPlaying || m_BtnReceiver == null || MainGameAgent.Instance == null)
            {
                return;
            }
            IMainGameHost _host = MainGameAgent.Instance.getMainGameHostInstance();
            if (_host == null || !_host.IsReadyToSpin())
            {
                return;
            }
            if (GameData.Instance.m_iAutoPlayTImes <= 0)
            {
                m_IsAutoPlaying = false;
                return;
            }
            GameData.Instance.m_iAutoPlayTImes--;
            m_BtnReceiver.SendMessage(m_BtnFunctionName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
