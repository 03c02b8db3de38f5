/*
 * Switches the background scenery between main game, free game and feature game, and drives a
 * looping environment sound. m_Status records the shown scenery (0 main, 1 free game, 2 feature),
 * so each Show method fades out only the layers of the scenery it replaces. Each switch either
 * fades over about half a second or snaps at once. Delayed particle activations carry
 * c_TweenSceneryKey so the next switch can cancel them. The wheel-alpha tweens use another id and
 * are not killed here. The environment sound starts on main-game init, stops on every spin, and
 * restarts five seconds after a process ends unless the wild manager reports high BGM.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G89_SceneryCtrl : MonoBehaviour
    {
        [Header("Free Game")]
        [SerializeField]
        private GameObject m_FGParticle;
        [SerializeField]
        private Image[] m_FGImageAry;
        [SerializeField]
        private CanvasGroup m_FGWheelCanvasGroup;
        [Header("Feature Game")]
        [SerializeField]
        private GameObject m_FeatureParticle;
        [SerializeField]
        private Image m_FeatureImage;

        /// <summary>
        /// Read before it is overwritten at the end of each Show method, so it decides which
        /// previous scenery gets removed.
        /// </summary>
        private int m_Status;
        /// <summary>
        /// Handle returned by PlayLoop; null while no environment sound is held by this class.
        /// </summary>
        private AudioSource m_EvironmentAudio;
        /// <summary>
        /// Pending five-second restart scheduled by OnProcessFinished; killed on spin, on the next
        /// process end and on destroy.
        /// </summary>
        private Tween m_EvironmentAudioShowTween;

        /// <summary>
        /// Shared id of the delayed particle activations, so any later switch cancels one that has
        /// not fired yet.
        /// </summary>
        private const string c_TweenSceneryKey = "G89TweenSceneryKey";

        private void Awake()
        {
            // Starts fully hidden with status 0, so the first switch has no previous scenery to
            // fade out.
            AllHide();
            MainGameHostEx.s_Init += OnMainGameInit;
            MainGameHostEx.s_Event_ProcessFinished += OnProcessFinished;
            SlotGDK.Instance.Event_Spin += OnSpin;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Init -= OnMainGameInit;
            MainGameHostEx.s_Event_ProcessFinished -= OnProcessFinished;
            SlotGDK.Instance.Event_Spin -= OnSpin;

            if(m_EvironmentAudioShowTween != null)
            {
                DOTween.Kill(m_EvironmentAudioShowTween);
            }

            // Cancels particle activations that would otherwise run after this object is
            // destroyed.
            DOTween.Kill(c_TweenSceneryKey);
        }

        /// <summary>
        /// 免费游戏
        /// </summary>
        /// <param name="NeedFadeIn">是否淡入</param>
        public void ShowFreeGameScenery(bool NeedFadeIn)
        {
            // Cancels a leftover delayed call. For example, a feature fade-in switches the
            // free-game particles off 0.4 s later, and that call would undo this switch.
            DOTween.Kill(c_TweenSceneryKey);

            if (NeedFadeIn)
            {
                for (int i = 0; i < m_FGImageAry.Length; i++)
                {
                    // CrossFadeAlpha fades from the image's current renderer alpha, so a
                    // half-finished fade-out turns back from where it is.
                    m_FGImageAry[i].CrossFadeAlpha(1f, 0.5f, false);
                }

                DOVirtual.Float(0f, 1f, 0.5f, (float a) =>
                {
                    m_FGWheelCanvasGroup.alpha = a;
                })
                         .SetId("G89ProcessTween");

                // Particles appear 0.4 s in, just before the 0.5 s image and wheel fade ends.
                DOVirtual.DelayedCall(0.4f, () => { m_FGParticle.SetActive(true); })
                         .SetId(c_TweenSceneryKey);
                // Feature layers are removed only when leaving the feature scenery.
                if (m_Status == 2)
                {
                    m_FeatureImage.CrossFadeAlpha(0f, 0.4f, false);
                    m_FeatureParticle.SetActive(false);
                }
            }
            else
            {
                // The instant path hides the feature layers with a zero-length fade, so nothing
                // lingers when free game is entered directly.
                if (m_Status == 2)
                {
                    m_FeatureParticle.SetActive(false);
                    m_FeatureImage.CrossFadeAlpha(0f, 0f, false);
                }

                for (int i = 0; i < m_FGImageAry.Length; i++)
                {
                    m_FGImageAry[i].CrossFadeAlpha(1f, 0.01f, false);
                }
                m_FGWheelCanvasGroup.alpha = 1f;
                m_FGParticle.SetActive(true);
            }

            m_Status = 1;
        }

        /// <summary>
        /// 寶箱
        /// </summary>
        /// <param name="NeedFadeIn">是否淡入</param>
        public void ShowFeatureGameScenery(bool NeedFadeIn)
        {
            DOTween.Kill(c_TweenSceneryKey);

            if (NeedFadeIn)
            {
                m_FeatureImage.CrossFadeAlpha(1f, 0.5f, false);

                // Particles swap at 0.4 s, so the free-game particles stay visible while the
                // feature image fades in.
                DOVirtual.DelayedCall(0.4f, () => 
                {
                    m_FeatureParticle.SetActive(true); 
                    m_FGParticle.SetActive(false); 
                })
                         .SetId(c_TweenSceneryKey);

                // Free-game images and the free wheel canvas fade out together.
                if (m_Status == 1)
                {
                    for (int i = 0; i < m_FGImageAry.Length; i++)
                    {
                        m_FGImageAry[i].CrossFadeAlpha(0f, 0.4f, false);
                    }

                    DOVirtual.Float(1f, 0f, 0.4f, (float a) =>
                    {
                        m_FGWheelCanvasGroup.alpha = a;
                    })
                             .SetId("G89ProcessTween");
                }
            }
            else
            {
                m_FeatureImage.CrossFadeAlpha(1f, 0f, false);
                m_FeatureParticle.SetActive(true);
                // The instant path hides free-game particles, images and wheel only when coming
                // from free game.
                if (m_Status == 1)
                {
                    m_FGParticle.SetActive(false);
                    for (int i = 0; i < m_FGImageAry.Length; i++)
                    {
                        m_FGImageAry[i].CrossFadeAlpha(0f, 0f, false);
                    }
                    m_FGWheelCanvasGroup.alpha = 0f;
                }
            }

            m_Status = 2;
        }

        /// <summary>
        /// 主遊戲
        /// </summary>
        public void ShowMainGameScenery()
        {
            DOTween.Kill(c_TweenSceneryKey);

            // Leaving free game drops its particles at once, while its images and wheel fade over
            // 0.5 s.
            if (m_Status == 1)
            {
                m_FGParticle.SetActive(false);
                for (int i = 0; i < m_FGImageAry.Length; i++)
                {
                    m_FGImageAry[i].CrossFadeAlpha(0f, 0.5f, false);
                }

                DOVirtual.Float(1f, 0f, 0.5f, (float a) =>
                {
                    m_FGWheelCanvasGroup.alpha = a;
                })
                         .SetId("G89ProcessTween");
            }
            else if (m_Status == 2)
            {
                m_FeatureParticle.SetActive(false);
                m_FeatureImage.CrossFadeAlpha(0f, 0.5f, false);
            }

            m_Status = 0;
        }

        /// <summary>
        /// 全部隱藏
        /// </summary>
        private void AllHide()
        {
            m_FGParticle.SetActive(false);
            for (int i = 0; i < m_FGImageAry.Length; i++)
            {
                m_FGImageAry[i].CrossFadeAlpha(0f, 0f, false);
            }
            m_FGWheelCanvasGroup.alpha = 0f;
            m_FeatureParticle.SetActive(false);
            m_FeatureImage.CrossFadeAlpha(0f, 0f, false);

            m_Status = 0;
        }

        /// <summary>
        /// 主遊戲初始化
        /// </summary>
        private void OnMainGameInit()
        {
            // Removes itself, so only the first init starts the sound.
            MainGameHostEx.s_Init -= OnMainGameInit;
            PlayEvironmentAudio();
        }

        /// <summary>
        /// 按下轉動
        /// </summary>
        private void OnSpin()
        {
            // Cancels a pending restart so the sound stays off through the spin.
            if (m_EvironmentAudioShowTween != null)
            {
                DOTween.Kill(m_EvironmentAudioShowTween);
            }

            StopEvironmentAudio();
        }

        /// <summary>
        /// 流程結束
        /// </summary>
        private void OnProcessFinished()
        {
            if (m_EvironmentAudioShowTween != null)
            {
                DOTween.Kill(m_EvironmentAudioShowTween);
            }

            // While the wild manager reports high BGM, no restart is scheduled and the sound stays
            // off until a later process end.
            if (!G89_GameManager.Instance.WildManager.CheckIsBGMHighPlay())
            {
                m_EvironmentAudioShowTween = DOVirtual.DelayedCall(5f, PlayEvironmentAudio);
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        private void PlayEvironmentAudio()
        {
            // Stops the held loop first, so a repeated call does not leave the previous loop
            // running with its handle lost.
            if (m_EvironmentAudio != null)
            {
                StopEvironmentAudio();
            }

            m_EvironmentAudio = SlotAudioManager.Instance.PlayLoop("musketeers_environmentsound");
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void StopEvironmentAudio()
        {
            if (m_EvironmentAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_EvironmentAudio);
            }

            // Cleared after stopping, so PlayEvironmentAudio's null check reflects that nothing is
            // held.
            m_EvironmentAudio = null;
        }
    }
}
