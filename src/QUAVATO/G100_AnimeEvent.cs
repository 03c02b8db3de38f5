/*
 * Relays animation start and end to subscribed actions, tweens a fly effect from an origin marker
 * to a point above the bottom spin button, places an add-picks marker at that same point, and
 * starts and stops a looping result track. The looping track is held in one AudioSource field, so
 * the board-in and board-end calls work as a pair.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 動畫Event
    /// </summary>
    public class G100_AnimeEvent:MonoBehaviour
    {
        public System.Action Event_AnimeStart;
        public System.Action Event_AnimeEnd;

        /// <summary>
        /// 各情境的 BG 音樂 source, 配合 audiomanager 使用, 用來 stop music.
        /// </summary>
        private AudioSource m_AudioSource;

        [SerializeField]
        private Transform m_OriginEffect;
        [SerializeField]
        private Transform m_FlyEffect;
        [SerializeField]
        private Transform m_AddPicks;
        [SerializeField]
        private float m_FlyEffectMoveSpeed = 0.5f;
        [SerializeField]
        private int m_FlyEffectHeight = 50;

        public void OnAnimeStart()
        {
            // Invoking an unassigned action would throw, so the call is skipped when nothing has
            // subscribed.
            if (Event_AnimeStart != null)
            {
                Event_AnimeStart();
            }
        }

        public void OnAnimeEnd()
        {
            if (Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
        }

        /// <summary>
        /// 飛入
        /// </summary>
        public void ShowFlyStart()
        {
            m_FlyEffect.transform.position = m_OriginEffect.transform.position;
            m_FlyEffect.localScale = m_OriginEffect.localScale;
            m_FlyEffect.gameObject.SetActive(true);
            // The target is the stored spin-button position raised by m_FlyEffectHeight on y, and
            // the Vector2 converts with z set to 0. With a height of 50 and the button at (100,
            // 20), the effect flies to (100, 70).
            Vector3 pos = new Vector2(SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3.x, SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3.y + m_FlyEffectHeight);
            // m_FlyEffectMoveSpeed serves as the duration in seconds for the move, scale and fade
            // tweens, so a larger value makes the flight slower.
            m_FlyEffect.DOMove(pos, m_FlyEffectMoveSpeed);
            m_FlyEffect.DOScale(0.8f, m_FlyEffectMoveSpeed);
            DOVirtual.Float(1, 0.5f, m_FlyEffectMoveSpeed, (value) => {
                // The fly effect needs a CanvasGroup here. Its alpha goes from 1 to 0.5.
                m_FlyEffect.GetComponent<CanvasGroup>().alpha = value;
            });
        }

        /// <summary>
        /// 飛入結束
        /// </summary>

        public void ShowFlyEnd()
        {
            m_FlyEffect.gameObject.SetActive(false);
            m_AddPicks.gameObject.SetActive(false);
        }

        /// <summary>
        /// 再spin一次
        /// </summary>
        public void OnRetriggerSpinAdd()
        {
            m_AddPicks.gameObject.SetActive(true);
            Vector3 pos = new Vector2(SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3.x, SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3.y + m_FlyEffectHeight);
            m_AddPicks.transform.position = pos;
            SlotAudioManager.Instance.PlayOnce("fg_spinadd", null, false);
        }

        /// <summary>
        /// fg end render start
        /// </summary>
        public void OnFreeGameEndBoardIn()
        {
            // This guard keeps a second board-in from starting another loop whose source would be
            // lost.
            if (m_AudioSource == null)
            {
                m_AudioSource = SlotAudioManager.Instance.PlayLoop("fg_result");
            }
        }

        /// <summary>
        /// fg result render end
        /// </summary>
        public void OnFreeGameEndBoardEnd()
        {
            SlotAudioManager.Instance.Stop(m_AudioSource);
            // The field is cleared so that the next board-in starts the loop again.
            m_AudioSource = null;
        }
    }
}
