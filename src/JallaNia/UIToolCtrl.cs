using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The sound, music and voice buttons of the table's tool bar: each shows its "muted" mark while
    /// AudioManager has that kind muted. The On*Btn calls refresh a button after its mute changed.
    /// </summary>
    public class UIToolCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_SoundMuteMark;
        [SerializeField]
        private GameObject m_BGMMuteMark;
        [SerializeField]
        private GameObject m_VoiceMuteMark;

        private void OnEnable()
        {
            OnClickSoundBtn();
            OnClickBGMBtn();
            OnClickVoiceBtn();
        }

        public void OnClickSoundBtn()
        {
            ShowMark(m_SoundMuteMark, AudioManager.Instance.m_bSoundIsMute);
        }

        public void OnClickBGMBtn()
        {
            ShowMark(m_BGMMuteMark, AudioManager.Instance.m_bBGMIsMute);
        }

        public void OnClickVoiceBtn()
        {
            ShowMark(m_VoiceMuteMark, AudioManager.Instance.m_bVoiceIsMute);
        }

        private static void ShowMark(GameObject Mark, bool IsMute)
        {
            if (Mark != null)
            {
                Mark.SetActive(IsMute);
            }
        }
    }
}
