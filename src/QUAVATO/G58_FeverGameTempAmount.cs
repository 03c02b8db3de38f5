/*
 * Shows an extra free-game count as "+n" labels that fade in and out. A change can play an
 * animation first: the change labels update at once and the normal labels when the clip ends. The
 * widget's alpha doubles as the visibility state that Appear and DisAppear check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    //額外觸發數量
    public class G58_FeverGameTempAmount : MonoBehaviour
    {
        #region Inspector
        [SerializeField] private Animator m_Animator;
        [SerializeField] private UILabel m_NormalLabel;
        [SerializeField] private UILabel m_NormalLightLabel;
        [SerializeField] private UILabel m_ChangeLabel;
        [SerializeField] private UILabel m_ChangeLightLabel;
        [SerializeField] private AnimationClip m_ChangeAnimationClip;
        [SerializeField] private AnimationClip m_LoopAnimationClip;
        [SerializeField] private AnimationClip m_EmphasizeAnimationClip;
        [SerializeField] private UIWidget m_UIWidget;
        [SerializeField] private TweenAlpha m_TweenAlpha;
        #endregion

        private Coroutine m_ChangeTempSGAmountCoroutine = null;

        private void Start()
        {
            // Starts hidden so the first Appear is not skipped by the alpha check.
            m_UIWidget.alpha = 0.0f;
        }

        public void Appear(bool _bUseTween)
        {
            // The comparison is exact, so a widget mid-fade passes both checks and the tween
            // restarts from its fixed start value.
            if(m_UIWidget.alpha == 1f) // 已經出現不再設定
            {
                return;
            }

            if (_bUseTween)
            {
                SlotBaseFunc.PlayTweenAlpha(m_TweenAlpha, 0.0f, 1.0f, 0.5f);
            }
            else
            {
                m_UIWidget.alpha = 1.0f;
                // Without a tween, the "+1FreeGame" state plays at once.
                m_Animator.Play("+1FreeGame");
            }
        }

        public void DisAppear()
        {
            if (m_UIWidget.alpha == 0f) // 已經消失不再設定
            {
                return;
            }
            SlotBaseFunc.PlayTweenAlpha(m_TweenAlpha, 1.0f, 0.0f, 0.5f);
        }

        public void ChangeTempSGAmount(int _iAmount, bool _bPlayChangeAnima)
        {
            if (_bPlayChangeAnima)
            {
                // Stopping the earlier change means only the newest amount reaches the normal
                // labels.
                if (m_ChangeTempSGAmountCoroutine != null)
                {
                    StopCoroutine(m_ChangeTempSGAmountCoroutine);
                }
                m_ChangeTempSGAmountCoroutine = StartCoroutine(ChangeTempSGAmount_Sub(_iAmount));
            }
            else
            {
                // Without animation, all four labels take the value at once, e.g. 3 shows "+3".
                m_NormalLabel.text = "+" + _iAmount.ToString();
                m_NormalLightLabel.text = "+" + _iAmount.ToString();
                m_ChangeLabel.text = "+" + _iAmount.ToString();
                m_ChangeLightLabel.text = "+" + _iAmount.ToString();
            }
        }

        private IEnumerator ChangeTempSGAmount_Sub(int _iAmount)
        {
            m_ChangeLabel.text = "+" + _iAmount.ToString();
            m_ChangeLightLabel.text = "+" + _iAmount.ToString();
            m_Animator.SetTrigger("Change");
            // The normal labels keep the old value until the change clip ends.
            yield return new WaitForSeconds(m_ChangeAnimationClip.length);
            m_NormalLabel.text = "+" + _iAmount.ToString();
            m_NormalLightLabel.text = "+" + _iAmount.ToString();
        }

        public void ShowEmphasizeAnima()
        {
            m_Animator.SetTrigger("Emphasize");
        }

        /// <summary>
        /// Accessors for callers that time their waits.
        /// </summary>
        public float GetChangeAnimationClipLength()
        {
            return m_ChangeAnimationClip.length;
        }

        public float GetLoopAnimationClipLength()
        {
            return m_LoopAnimationClip.length;
        }

        public float GetEmphasizeAnimationClipLength()
        {
            return m_EmphasizeAnimationClip.length;
        }
    }

}
