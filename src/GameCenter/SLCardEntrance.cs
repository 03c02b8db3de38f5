/*
 * Sets up a scratch-card entrance tile from a server status and opens the scratch-lottery lobby
 * when clicked. Awake hides every part and disables the button, so nothing shows until Root runs.
 * Root casts the JSON "status" into EntranceState and keeps an optional "msg". It then applies the
 * tile visibility and the label, and finally sends the free-card notice through the ScratchLottory
 * controller singleton. Click is meant to be wired to the button and starts the scene load.
 */
using UnityEngine;

namespace GameCenter
{
    public class SLCardEntrance : MonoBehaviour
    {
        /// <summary>
        /// The numbers are read straight from the JSON "status" integer. Any value without a name
        /// here, for example 7, is still cast and falls to the last branch of SetEntranceUI.
        /// </summary>
        private enum EntranceState
        {
            NONE = 0,
            ACTIVE = 1,
            MAINTANCE = 2,
            COMMING_SOON = 3,
        }

        private EntranceState m_EntranceState;
        [SerializeField]
        private UILabel m_TimeLabel;
        [SerializeField]
        private UIButton m_UIBtn;
        [SerializeField]
        private Transform m_ActiveTf;
        [SerializeField]
        private Transform m_MaintanceTf;
        [SerializeField]
        private Transform m_CommingSoonTf;
        [SerializeField]
        private Transform m_BackgroundTf;
        [SerializeField]
        private Transform m_TitleTf;
        [SerializeField]
        private GameObject m_ParticleGO;


        /// <summary>
        /// This starts empty. If Root gets JSON without a "msg" key, the message from an earlier
        /// call (or the empty string) stays.
        /// </summary>
        private string m_sMsg = string.Empty;
        public void Root(JSON _JsData)
        {
            m_EntranceState = (EntranceState)_JsData.ToInt("status");
            // The key is checked first, so a missing "msg" leaves m_sMsg as it was.
            if(_JsData.fields.ContainsKey("msg"))
                m_sMsg = _JsData.ToString("msg");
            SetUI();
            // This runs after the UI is set, on every Root call, whatever the status.
            ScratchLottory.SLCtrl.Instance.SendFreeSLCardNotice();
        }
        private void Awake()
        {
            m_BackgroundTf.gameObject.SetActive(false);
            m_ActiveTf.gameObject.SetActive(false);
            m_TitleTf.gameObject.SetActive(false);
            m_ParticleGO.SetActive(false);
            m_MaintanceTf.gameObject.SetActive(false);
            m_CommingSoonTf.gameObject.SetActive(false);
            m_UIBtn.enabled = false;
        }
        /// <summary>
        /// Visibility is applied before the label. Both read only the fields that Root has just
        /// set.
        /// </summary>
        private void SetUI()
        {
            SetEntranceUI();
            SetTimeLabel();
        }
        private void SetEntranceUI()
        {
            // ACTIVE is the only state that turns on the particles and the button.
            if (m_EntranceState == EntranceState.ACTIVE)
            {
                m_BackgroundTf.gameObject.SetActive(true);
                m_ActiveTf.gameObject.SetActive(true);
                m_TitleTf.gameObject.SetActive(true);
                m_ParticleGO.SetActive(true);
                m_MaintanceTf.gameObject.SetActive(false);
                m_CommingSoonTf.gameObject.SetActive(false);
                m_UIBtn.enabled = true;
            }
            else if (m_EntranceState == EntranceState.MAINTANCE)
            {
                m_BackgroundTf.gameObject.SetActive(true);
                m_ActiveTf.gameObject.SetActive(false);
                m_TitleTf.gameObject.SetActive(true);
                m_ParticleGO.SetActive(false);
                m_MaintanceTf.gameObject.SetActive(true);
                m_CommingSoonTf.gameObject.SetActive(false);
                m_UIBtn.enabled = false;
            }
            else if (m_EntranceState == EntranceState.COMMING_SOON)
            {
                // COMMING_SOON hides the background and title and shows only its own panel.
                m_BackgroundTf.gameObject.SetActive(false);
                m_ActiveTf.gameObject.SetActive(false);
                m_TitleTf.gameObject.SetActive(false);
                m_ParticleGO.SetActive(false);
                m_MaintanceTf.gameObject.SetActive(false);
                m_CommingSoonTf.gameObject.SetActive(true);
                m_UIBtn.enabled = false;
            }
            else
            {
                // This covers NONE and any unnamed status. It shows the maintenance panel but does
                // not touch the background, title or particles, which stay as Awake or an earlier
                // call left them.
                m_ActiveTf.gameObject.SetActive(false);
                m_MaintanceTf.gameObject.SetActive(true);
                m_CommingSoonTf.gameObject.SetActive(false);
                m_UIBtn.enabled = false;
            }
        }
        private void SetTimeLabel()
        {
            // An empty or missing message hides the label component. Otherwise the label shows the
            // text as it came.
            if (!string.IsNullOrEmpty(m_sMsg))
                m_TimeLabel.text = m_sMsg;
            else
                m_TimeLabel.enabled = false;
            

        }
        public void Click()
        {
            // The lobby scene is loaded by way of the Loading scene state.
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.ScratchLotteryLobby, true, string.Empty);
        }
    }
}
