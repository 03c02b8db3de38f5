/*
 * Shows a counter ball with a "+N" text and plays sounds and effects when its value changes.
 * SetTextValue(int) compares the new value with m_NowValue. From zero, the ball appears with the
 * text set at once. Down to zero, the Exit trigger plays and OnAnimaExit clears the text and hides
 * the animator object. Any other change restarts a particle and writes the new text through a 0.3
 * second DOTween delayed call, whose fixed id lets OnDestroy kill it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_JackpotBall : MonoBehaviour
    {
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private GameObject m_ChangeParticle;
        [SerializeField]
        private Text[] m_TextsAry;
        private int m_NowValue;

        public int GetNowValue
        {
            get{ return m_NowValue; }
        }

        private const string c_WaitForChangeParticleEndTweenKey = "WaitForChangeParticleEndTweenKey";


        private void OnDestroy()
        {
            DOTween.Kill(c_WaitForChangeParticleEndTweenKey);
        }

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            m_Animator.gameObject.SetActive(false);
            m_ChangeParticle.SetActive(false);
        }
        
        public void SetTextValue(int Value)
        {
            Debug.Log("SetTextValue = " + Value, Debug.PrintLevel.all);

            // Setting the value it already holds changes nothing.
            if(m_NowValue == 0 && Value > 0)
            {
                SetTextValue("+" + Value);
                m_NowValue = Value;

                PlayAppearEffect();
                PlayApearAudio();
            }
            else if(m_NowValue > 0 && Value == 0)
            {
                m_NowValue = Value;

                PlayReduceAudio();
                PlayExitEffect();
            }
            else if(m_NowValue != Value)
            {
                // The direction only picks the sound: 3 to 1 plays the reduce sound, and 1 to 3
                // plays the increase sound.
                if(m_NowValue > Value)
                {
                    PlayReduceAudio();
                }
                else
                {
                    PlayAddAudio();
                }

                m_NowValue = Value;

                PlayChangeEffect();
            }
        }

        private void SetTextValue(string Value)
        {
            for(int i = 0, iMax = m_TextsAry.Length; i < iMax; i++)
            {
                m_TextsAry[i].text = Value;
            }
        }

        private void PlayAppearEffect()
        {
            m_Animator.gameObject.SetActive(true);
            m_ChangeParticle.SetActive(false);
        }

        private void PlayChangeEffect()
        {
            // Deactivating first makes the activation take effect again even when the particle
            // object was already active.
            m_ChangeParticle.SetActive(false);
            m_ChangeParticle.SetActive(true);
            DOVirtual.DelayedCall(0.3f, () =>
            {
                // m_NowValue is read when the call fires, so quick successive changes show the
                // latest value.
                SetTextValue("+" + m_NowValue);
            }).SetId(c_WaitForChangeParticleEndTweenKey);
        }

        private void PlayExitEffect()
        {
            m_Animator.SetTrigger("Exit");
            m_ChangeParticle.SetActive(false);
        }

        public void OnAnimaExit()
        {
            SetTextValue(string.Empty);
            m_Animator.gameObject.SetActive(false);
        }

        private void PlayApearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_ball_appear", null, true);
        }

        private void PlayDisapearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_ball_disappear", null, true);
        }

        private void PlayAddAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_ball_increase", null, true);
        }

        private void PlayReduceAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_ball_reduce", null, true);
        }
    }
}
