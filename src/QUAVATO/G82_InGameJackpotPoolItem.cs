/*
 * Extends the base jackpot pool item with colors for the enabled and disabled states, a "Get"
 * animator effect, and access to the base value and to the counter. SetEnable and SetDisable turn
 * on the CanvasGroupColor component only long enough to apply one color, and turn it off
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G82_InGameJackpotPoolItem : InGameJackpotPoolItem 
    {                       
    #region 在Editor設定資訊區
        [Header("Custom")]
        [SerializeField] private CanvasGroupColor m_TintColor = null;
        [SerializeField] private SpriteRenderer m_TitleSprite = null;
        [SerializeField] private Color m_DisableColor = new Color();
        [SerializeField] private Animator m_EffectAnimator = null;
    #endregion 在Editor設定資訊區

    #region function
        public override void SetEnable()
        {
            // The tint component is enabled only while the color is applied; the title sprite is
            // set to the same color.
            m_TintColor.enabled = true;
            m_TintColor.ChangeColor(Color.white);
            m_TitleSprite.color = Color.white;
            m_TintColor.enabled = false;
        }

        public override void SetDisable()
        {
            m_TintColor.enabled = true;
            m_TintColor.ChangeColor(m_DisableColor);
            m_TitleSprite.color = m_DisableColor;
            m_TintColor.enabled = false;
        }

        public override void GetJackpotAwardEffect(double Award)
        {
            SetAward(Award, false);
            // The win object is shown only while this item is active in the hierarchy.
            if(gameObject.activeInHierarchy == true && m_ShowGetJPObject != null)
            {
                m_ShowGetJPObject.SetActive(true);
            }
        }

        public void PlayGetJPAnim()
        {
            if(gameObject.activeInHierarchy == true && m_EffectAnimator != null)
            {
                // Restarts the "Get" state from its start on layer 0.
                m_EffectAnimator.Play("Get", 0, 0f);
            }
        }

        public void ResetCurrentNumberToAnim(double CurrentNumber)
        {
            // Jumps the counter to CurrentNumber, then animates it to the stored award.
            m_AwardCounter.SetCurrentNumberNow(CurrentNumber);
            m_AwardCounter.SetTargetNumberAnimation(m_Award, true);
        }

        public double GetBaseValue()
        {
            return m_PoolBase;
        }
    #endregion function
    }
}
