/*
 * Drives one wild cell's visuals. It keeps a level from 0 to 3 and the original symbol id, and for
 * each level sets the sprite, the frame, the animator trigger and the root canvas group's alpha.
 * Lock calls raise the level one step up to 3. ShowLoop restarts the matching loop at a time taken
 * from GetLoopTime, and Clear returns the cell to level 0. Fades use DOTween tweens tagged "G87".
 */
namespace QUAVATO
{
    using DG.Tweening;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class G87_WildItem : MonoBehaviour
    {
        /// <summary>
        /// Raised by OnAppearComplete with this item as the argument.
        /// </summary>
        public Action<G87_WildItem> Event_AppearComplete;

        [SerializeField]
        private CanvasGroup m_RootCanvasGroup;

        [SerializeField]
        private Image m_WildImage;

        [SerializeField]
        private UGUISpriteChange m_ImageChanger;

        [SerializeField]
        private Image m_FrameImage;

        [SerializeField]
        private Animator m_EffectAnimator;

        private short m_Level = 0;//0: 無, 1: x1, 2: x2, 3: x3
        private short m_OriginSymID = 0;//原本是Wild或是SG Wild

        /// <summary>
        /// 一開始先lock寵物後再show X1
        /// </summary>
        #region Unity functions
        private void Awake()
        {
            // The animator stays off until ShowAnimator or a feature level enables it;
            // LockNormalWild disables it again.
            m_EffectAnimator.enabled = false;
        }

        private void OnDestroy()
        {
            // Kills every tween with id "G87" without completing it, not only this item's tweens;
            // Hide tags its fade with that id.
            DOTween.Kill("G87", false);
        }
        #endregion

        /// <summary>
        /// Sets level 1 with sprite 0, no frame and the animator off. Unlike ShowX1Feature, it
        /// fires no animator trigger.
        /// </summary>
        public void LockNormalWild()
        {
            m_Level = 1;
            m_EffectAnimator.enabled = false;
            m_ImageChanger.ChangeSprite(0);
            m_WildImage.CrossFadeAlpha(1f, 0f, false);
            m_FrameImage.gameObject.SetActive(false);
            m_RootCanvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Steps up one level: 0 or below shows X1, 1 shows X2, 2 shows X3, and at 3 nothing
        /// changes. Example: after LockNormalWild (level 1), the next call shows X2.
        /// </summary>
        public void LockFeatureWild()
        {
            if(m_Level<=0)
            {
                ShowX1Feature();
            }
            else if (m_Level == 1)
            {
                ShowX2();
            }
            else if (m_Level == 2)
            {
                ShowX3();
            }
        }

        public void ShowAnimator()
        {
            m_EffectAnimator.enabled = true;
            // Enables the animator but zeroes the root alpha; the level is unchanged.
            m_RootCanvasGroup.alpha = 0f;
        }

        public void ShowX1Feature()
        {
            m_Level = 1;
            // A running Hide fade is killed first, so it cannot pull the alpha back down after it
            // is forced to 1.
            m_RootCanvasGroup.DOKill();
            m_EffectAnimator.enabled = true;
            m_ImageChanger.ChangeSprite(1);
            m_WildImage.CrossFadeAlpha(1f, 0f, false);
            m_FrameImage.gameObject.SetActive(true);
            m_RootCanvasGroup.alpha = 1f;
            m_EffectAnimator.SetTrigger("X1");
        }

        public void ShowX2()
        {
            m_Level = 2;
            m_RootCanvasGroup.DOKill();
            m_EffectAnimator.enabled = true;
            m_ImageChanger.ChangeSprite(1);
            m_WildImage.CrossFadeAlpha(1f, 0f, false);
            m_FrameImage.gameObject.SetActive(true);
            m_EffectAnimator.SetTrigger("X2");
            m_RootCanvasGroup.alpha = 1f;
        }

        public void ShowX3()
        {
            m_Level = 3;
            m_RootCanvasGroup.DOKill();
            m_EffectAnimator.enabled = true;
            m_ImageChanger.ChangeSprite(1);
            m_WildImage.CrossFadeAlpha(1f, 0f, false);
            m_FrameImage.gameObject.SetActive(true);
            m_EffectAnimator.SetTrigger("X3");
            m_RootCanvasGroup.alpha = 1f;
        }

        /// <summary>
        /// PlayTime is the start time in seconds (GetLoopTime's). Level 1 has no loop state and
        /// is left unchanged.
        /// </summary>
        public void ShowLoop(float PlayTime)
        {
            if (m_Level == 2)
            {
                m_EffectAnimator.PlayInFixedTime("X2_Loop", 0, PlayTime);
            }
            else if (m_Level == 3)
            {
                m_EffectAnimator.PlayInFixedTime("X3_Loop", 0, PlayTime);
            }
        }

        public float GetLoopTime()
        {
            if (m_EffectAnimator != null)
            {
                // Converts normalized time to seconds within the current cycle. For example,
                // normalizedTime 2.25 on a 2-second clip gives 0.25 × 2 = 0.5. It reads clip 0, so
                // layer 0 must be playing a clip.
                AnimatorStateInfo info = m_EffectAnimator.GetCurrentAnimatorStateInfo(0);
                AnimatorClipInfo[] clipInfo = m_EffectAnimator.GetCurrentAnimatorClipInfo(0);

                float T = info.normalizedTime - (float)Math.Truncate(info.normalizedTime); // 取得小數點1
                float PlayTime = clipInfo[0].clip.length * T;

                return PlayTime;
            }
            return 0f;
        }

        public void ShowFGBingo()
        {
            m_EffectAnimator.SetTrigger("Bingo");
        }

        public void StopFGBingo()
        {
            m_EffectAnimator.SetTrigger("BingoStop");
        }

        public void Translucent()
        {
            // Fades only the wild image over 0.2 seconds; the frame and the root alpha are
            // untouched.
            if(m_Level > 0)
            {
                m_WildImage.CrossFadeAlpha(0.2f, 0.2f, false);
            }
        }

        public void Solid()
        {
            if (m_Level > 0)
            {
                m_WildImage.CrossFadeAlpha(1f, 0.2f, false);
            }
        }

        public void Show()
        {
            if (m_Level > 0)
            {
                m_RootCanvasGroup.DOKill();
                m_RootCanvasGroup.alpha = 1f;
            }
        }

        public void Hide()
        {
            // Fades the root to 0 over 0.3 seconds at any level. Show and every ShowX method kill
            // this fade.
            m_RootCanvasGroup.DOFade(0f, 0.3f).SetId("G87");
        }

        public int GetLevel()
        {
            return m_Level;
        }

        public void SetOriginSymID(int SymID)
        {
            m_OriginSymID = (short)SymID;
        }

        public short GetOriginSymID()
        {
            return m_OriginSymID;
        }

        public void Clear()
        {
            // Resets to level 0 and hides everything. Idle is replayed from its start only when
            // the animator is initialized.
            m_Level = 0;
            m_RootCanvasGroup.alpha = 0f;
            m_WildImage.CrossFadeAlpha(0f, 0f, false);
            m_FrameImage.gameObject.SetActive(false);
            if (m_EffectAnimator.isInitialized)
                m_EffectAnimator.Play("Idle", 0, 0f);
        }

        public void OnAppearComplete()
        {
            if (Event_AppearComplete != null)
            {
                Event_AppearComplete(this);
            }
        }
    }
}
