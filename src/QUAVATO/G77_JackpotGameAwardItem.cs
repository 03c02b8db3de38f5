/*
 * Plays one tier's award card through an Animator. Show writes the value into every text and
 * triggers Appear, and Exit triggers Exit. Animation events call OnApearComplete to start the
 * award sound and OnAnimaExit to stop it and raise Event_Exit. Init must run before Show because
 * it caches the text count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_JackpotGameAwardItem : MonoBehaviour
    {
        public System.Action Event_Exit;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private Text[] m_TextAry;
        private int m_TextAryCount = 0;
        private AudioSource m_LoopAudio = null;

        #region Unity 生命週期
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Until this runs the count stays 0, and Show writes no text at all.
            m_TextAryCount = m_TextAry.Length;
        }
        #endregion

        #region Extend
        /// <summary>
        /// 顯示獎項板面
        /// </summary>
        public void Show(double AwardValue)
        {
            for (int i = 0; i < m_TextAryCount; i++)
            {
                // "N0" rounds to a whole number with group separators, e.g. 12345.6 shows as
                // "12,346" under a culture using commas.
                m_TextAry[i].text = AwardValue.ToString("N0");
            }
            gameObject.SetActive(true);
            m_Animator.SetTrigger("Appear");
        }

        /// <summary>
        /// 退出板面
        /// </summary>
        public void Exit()
        {
            m_Animator.SetTrigger("Exit");
        }

        /// <summary>
        /// 關閉板面
        /// </summary>
        public void HideBoard()
        {
            gameObject.SetActive(false);
        }
        #endregion

        #region Event Callback
        /// <summary>
        /// 角色出現完成
        /// </summary>
        public void OnApearComplete()
        {
            PlayAwardAudio();
        }
        /// <summary>
        /// 離開動畫完成事件
        /// </summary>
        public void OnAnimaExit()
        {
            StopAwardAudio();
            Event_Exit?.Invoke();
        }
        #endregion

        #region Sound Stuffs
        /// <summary>
        /// 獎項音效
        /// </summary>
        private void PlayAwardAudio()
        {
            // The returned source is kept so StopAwardAudio can stop exactly this sound when the
            // exit animation ends.
            m_LoopAudio = SlotAudioManager.Instance.PlayOnce("77_jp_award", null, false);
        }
        /// <summary>
        /// 停止獎項音效
        /// </summary>
        private void StopAwardAudio()
        {
            SlotAudioManager.Instance.Stop(m_LoopAudio);
            m_LoopAudio = null;
        }
        #endregion
    }
}
