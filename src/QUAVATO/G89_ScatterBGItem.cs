/*
 * Shows and hides one scatter background sprite, using a start animation that hands over to a
 * looping one. Show enables the sprite and start animation, then switches to the loop one second
 * later. ShowLoop goes straight to the loop. ShowAlphaHide stops both animations and fades the
 * sprite out over 0.25 s, then calls Hide, which turns everything off. The single m_Tween field
 * holds whichever delayed switch or fade is pending, so a later call can kill it.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G89_ScatterBGItem : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_Sprite;
        [SerializeField]
        private UGUI_Sprite_Animation m_StartAnim;
        [SerializeField]
        private UGUI_Sprite_Animation m_LoopAnim;
        private Tween m_Tween = null;
        /// <summary>
        /// Restores full opacity on each show, since a finished fade leaves the sprite's alpha at
        /// 0.
        /// </summary>
        private Color m_AlphaWhite = new Color32(255, 255, 255, 255);
        private Color m_AlphaValueColor = new Color32(255, 255, 255, 0);

        private void Awake()
        {
            m_StartAnim.enabled = false;
            m_LoopAnim.enabled = false;
            m_Sprite.enabled = false;
        }

        private void OnDestroy()
        {
            if(m_Tween != null)
            {
                DOTween.Kill(m_Tween);
            }
        }

        /// <summary>
        /// 顯示
        /// </summary>
        public void Show()
        {
            // The sprite's enabled flag doubles as the shown state, so calling Show while visible
            // does nothing and does not restart the animation.
            if (!m_Sprite.enabled)
            {
                m_Sprite.color = m_AlphaWhite;
                m_Sprite.enabled = true;
                m_StartAnim.enabled = true;
                m_Tween = DOVirtual.DelayedCall(1f, ChangeAnim);
            }
        }

        /// <summary>
        /// 顯示循環動畫
        /// </summary>
        public void ShowLoop()
        {
            if (!m_Sprite.enabled)
            {
                m_Sprite.color = m_AlphaWhite;
                m_Sprite.enabled = true;
                m_LoopAnim.enabled = true;
                m_StartAnim.enabled = false;
                m_LoopAnim.Play();
            }
        }

        /// <summary>
        /// 控制透明度方式隱藏
        /// </summary>
        public void ShowAlphaHide()
        {
            // Cancels a pending Show-to-loop switch so it cannot start the loop after the fade has
            // begun.
            if(m_Tween != null)
            {
                DOTween.Kill(m_Tween);
                m_Tween = null;
            }

            if (m_Sprite.enabled)
            {
                m_StartAnim.Stop();
                m_LoopAnim.Stop();
                m_StartAnim.enabled = false;
                m_LoopAnim.enabled = false;
                m_Tween = m_Sprite.DOFade(0f, 0.25f)
                                  .OnComplete(Hide);
            }
        }

        /// <summary>
        /// 隱藏
        /// </summary>
        public void Hide()
        {
            if(m_Tween != null)
            {
                DOTween.Kill(m_Tween);
            }
            m_StartAnim.Stop();
            m_StartAnim.enabled = false;
            m_LoopAnim.Stop();
            m_LoopAnim.enabled = false;
            m_Sprite.enabled = false;
        }

        /// <summary>
        /// 變換動畫
        /// </summary>
        private void ChangeAnim()
        {
            // The delayed call may fire after ShowLoop or Hide has already turned the start
            // animation off; in that case the loop is not started again.
            if (m_StartAnim.enabled)
            {
                m_LoopAnim.enabled = true;
                m_StartAnim.enabled = false;
                m_LoopAnim.Play();
            }
        }
    }
}
