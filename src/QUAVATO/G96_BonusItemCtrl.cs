/*
 * One pick item on a bonus board. A click disables the button, plays the Click animation and
 * reports the item's id through Event_Click. The caller then reveals the outcome with one of the
 * ShowResult overloads, or restores an item that was already picked with RecoveryResult, which
 * jumps straight to an idle pose. Both store the result type in m_CurrentType, and the later
 * effect, multiplier and sound methods read it. Those later methods take no arguments and act only
 * on that stored state. ResetAndSetID clears it so the item can be reused.
 */
namespace QUAVATO
{
	using System;
	using UnityEngine.UI;
	using UnityEngine;
    using Spine.Unity;

    public class G96_BonusItemCtrl : MonoBehaviour
    {
        /// <summary>
        /// Receives m_iID, which stays -1 until ResetAndSetID has run.
        /// </summary>
        public Action<int> Event_Click;
        /// <summary>
        /// Raised only by ShowResultEnd, and only when a handler is attached.
        /// </summary>
        public Action Event_ShowResultEnd;

        [SerializeField]
        private Image m_ResultImage;
        [SerializeField]
        private Image m_ResultLightImage;
        [SerializeField]
        private Text m_MoneyNumber;
        [SerializeField]
        private Text m_PickNumber;
        [SerializeField]
        private Image[] m_PickImage;
        [SerializeField]
        private Button m_Button;
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private Sprite[] m_ResultSpriteAry;
        [SerializeField]
        private ParticleSystem m_NormalOpenEffect;
        [SerializeField]
        private ParticleSystem m_SpecialOpenEffect;
        [SerializeField]
        private ParticleSystem m_SpecialEffect;
        [SerializeField]
        private ParticleSystem m_CircleEffect;
        [SerializeField]
        private Image m_MultImage;
        [SerializeField]
        private Sprite[] m_MultSpriteAry;

        /// <summary>
        /// Set by OnClick and RecoveryResult and cleared only by ResetAndSetID. ActiveBtn reads it
        /// to keep picked items disabled.
        /// </summary>
        private bool m_bClicked;
        private int m_iID = -1;
        /// <summary>
        /// Holds the amount passed to ShowChangeWinAnime until ChangeWinText copies it into
        /// m_MoneyNumber. It is empty after a reset, so ChangeWinText run before ShowChangeWinAnime
        /// blanks the money text.
        /// </summary>
        private string m_sChangeWinNumber = string.Empty;

        /// <summary>
        /// With the default TypeAmount, ShowOpenEffect, ShowSpecialEffect and PlayResultSound all
        /// do nothing, because none of their branches match it.
        /// </summary>
        private G96_Define.SGResultType m_CurrentType = G96_Define.SGResultType.TypeAmount;

        /// <summary>
        /// World-space positions of the money and pick texts.
        /// </summary>
        public Vector3 WinNumPosition { get { return m_MoneyNumber.transform.position; } }
        public Vector3 PickNumPosition { get { return m_PickNumber.transform.position; } }

        public void ResetAnimator()
        {
            m_Animator.Play("Reset");
            // Update(0) applies the Reset pose right away, not on the next frame.
            m_Animator.Update(0f);
        }

        /// <summary>
        /// Undoes the grey tint from BlackPickTime and clears the click, type and pending amount.
        /// It leaves the animator, sprites, scales and texts alone; ResetAnimator handles the
        /// animator separately.
        /// </summary>
        public void ResetAndSetID(int _id)
        {
            m_iID = _id;
            for (int i = 0; i < m_PickImage.Length; i++)
            {
                m_PickImage[i].color = Color.white;
            }
            m_PickNumber.color = Color.white;
            m_bClicked = false;
            m_CurrentType = G96_Define.SGResultType.TypeAmount;
            m_sChangeWinNumber = string.Empty;
        }

        public void ActiveBtn(bool _active)
        {
            // An item that has been picked stays disabled even when the whole board is activated.
            m_Button.interactable = _active && !m_bClicked;
        }

        /// <summary>
        /// The button is disabled before the event fires, so the Button component sends no second
        /// click while the handler runs.
        /// </summary>
        public void OnClick()
        {
            m_Button.interactable = false;
            m_Animator.Play("Click");
            m_bClicked = true;
            if (Event_Click != null)
            {
                Event_Click(m_iID);
            }
        }

        /// <summary>
        /// Greys the pick images and pick number. Only ResetAndSetID turns them white again.
        /// </summary>
        public void BlackPickTime()
        {
            for (int i = 0; i < m_PickImage.Length; i++)
            {
                m_PickImage[i].color = Color.gray;
            }
            m_PickNumber.color = Color.gray;
        }

        /// <summary>
        /// Rebuilds a revealed item without its reveal animation. It marks the item clicked and
        /// calls Animator.Play on an idle state directly instead of setting the triggers that
        /// ShowResult uses.
        /// </summary>
        public void RecoveryResult(G96_Define.SGResultType _type, string _value)
        {
            m_bClicked = true;
            m_Button.interactable = false;
            m_CurrentType = _type;
            // The enum value is used as the sprite index, so m_ResultSpriteAry must follow
            // SGResultType order.
            m_ResultImage.sprite = m_ResultSpriteAry[(int)_type];
            m_ResultImage.SetNativeSize();
            m_ResultLightImage.sprite = m_ResultSpriteAry[(int)_type];
			m_ResultLightImage.SetNativeSize();
			switch (_type)
			{
				case G96_Define.SGResultType.Chilli:
				case G96_Define.SGResultType.Beans:
					// Chilli and Beans keep their current scale, unlike ShowResult, which sets it
					// back to one.
					m_MoneyNumber.text = _value;
					m_Animator.Play("MoneyIdle");
					break;
				case G96_Define.SGResultType.BeansSoup:
					// BeansSoup art is drawn at its native size, then shrunk to 75%.
					m_ResultImage.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
					m_ResultLightImage.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
					m_MoneyNumber.text = _value;
					m_Animator.Play("MoneyIdle");
					break;
				case G96_Define.SGResultType.ChiliCan:
					m_ResultImage.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
					m_ResultLightImage.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
					m_MoneyNumber.text = _value;
					m_Animator.Play("MoneyIdle");
					break;
				case G96_Define.SGResultType.Taco:
					m_PickNumber.text = _value;
					m_Animator.Play("AddPicksIdle");
					break;
				// Other types get a sprite and a type but no text or animation.
				default:
					break;
			}
		}

        /// <summary>
        /// Shows a money result. Every branch sets the scale, so a 0.75 or 0.65 scale left from an
        /// earlier result on this reused item doesn't carry over. For example, ChiliCan ends at
        /// 0.65 and Chilli at 1.
        /// </summary>
        public void ShowResult(G96_Define.SGResultType _type, string _win)
        {
            m_CurrentType = _type;
            m_MoneyNumber.text = _win;
            m_ResultImage.sprite = m_ResultSpriteAry[(int)_type];
			m_ResultImage.SetNativeSize();
            m_ResultLightImage.sprite = m_ResultSpriteAry[(int)_type];
			m_ResultLightImage.SetNativeSize();
			switch (_type)
			{
				case G96_Define.SGResultType.BeansSoup:
					m_ResultImage.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
					m_ResultLightImage.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
					break;
				case G96_Define.SGResultType.ChiliCan:
					m_ResultImage.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
					m_ResultLightImage.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
					break;
				default:
					m_ResultImage.transform.localScale = Vector3.one;
					m_ResultLightImage.transform.localScale = Vector3.one;
					break;
			}
            // Every type passed here uses the "Money" trigger; pick results use the int overload.
            m_Animator.SetTrigger("Money");
        }

        /// <summary>
        /// Shows an added-picks result, e.g. _pick 3 writes "3" into m_PickNumber. Scale always
        /// goes back to one. Unlike RecoveryResult, this method leaves m_bClicked unchanged.
        /// </summary>
        public void ShowResult(G96_Define.SGResultType _type, int _pick)
        {
            m_CurrentType = _type;
            m_PickNumber.text = _pick.ToString();
            m_ResultImage.sprite = m_ResultSpriteAry[(int)_type];
            m_ResultImage.SetNativeSize();
            m_ResultLightImage.sprite = m_ResultSpriteAry[(int)_type];
            m_ResultLightImage.SetNativeSize();

            m_ResultImage.transform.localScale = Vector3.one;
            m_ResultLightImage.transform.localScale = Vector3.one;
            m_Animator.SetTrigger("Add");
        }

        public void ShowChangeWinAnime(string _win)
        {
            // Plays ChangeWin immediately, while the text update waits for ChangeWinText.
            m_Animator.Play("ChangeWin");
            // The new amount is only stored here. It appears when ChangeWinText runs, which the
            // animation calls.
            m_sChangeWinNumber = _win;
            if(m_CurrentType == G96_Define.SGResultType.Beans)
            {
                // Only Beans and Chilli choose a multiplier sprite; other types keep the old one.
                m_MultImage.sprite = m_MultSpriteAry[1];
            }
            else if(m_CurrentType == G96_Define.SGResultType.Chilli)
            {
                // m_MultSpriteAry needs at least two sprites: index 0 for Chilli and 1 for Beans.
                m_MultImage.sprite = m_MultSpriteAry[0];
            }
        }

        public void ShowOpenEffect()
        {
            // Taco and other types play no open effect.
            if (m_CurrentType == G96_Define.SGResultType.Beans || m_CurrentType == G96_Define.SGResultType.Chilli)
            {
                m_NormalOpenEffect.Play();
            }
            else if (m_CurrentType == G96_Define.SGResultType.BeansSoup || m_CurrentType == G96_Define.SGResultType.ChiliCan)
            {
                m_SpecialOpenEffect.Play();
            }
        }

        /// <summary>
        /// Only the BeansSoup and ChiliCan results have this extra effect; every other type skips
        /// it.
        /// </summary>
        public void ShowSpecialEffect()
        {
            if (m_CurrentType == G96_Define.SGResultType.BeansSoup || m_CurrentType == G96_Define.SGResultType.ChiliCan)
            {
                m_SpecialEffect.Play();
            }
        }

        /// <summary>
        /// Adds nothing of its own; it only forwards the end of the result display to
        /// Event_ShowResultEnd listeners.
        /// </summary>
        public void ShowResultEnd()
        {
            if(Event_ShowResultEnd != null)
            {
                Event_ShowResultEnd();
            }
        }

        /// <summary>
        /// Plays the circle effect along with the text swap, so the new amount appears at the same
        /// moment as the effect.
        /// </summary>
        public void ChangeWinText()
        {
            m_CircleEffect.Play();
            m_MoneyNumber.text = m_sChangeWinNumber;
        }

        public void PlayCircleEffect()
        {
            m_CircleEffect.Play();
        }

        public void PlayResultSound()
        {
            // Picks one clip per result type. TypeAmount and any unlisted type stay silent.
            switch (m_CurrentType)
            {
                case G96_Define.SGResultType.Beans:
                    SlotAudioManager.Instance.PlayOnce("bonus_bean");
                    break;
                case G96_Define.SGResultType.BeansSoup:
                    SlotAudioManager.Instance.PlayOnce("bonus_beansoup");
                    break;
                case G96_Define.SGResultType.ChiliCan:
                    SlotAudioManager.Instance.PlayOnce("bonus_chilli");
                    break;
                case G96_Define.SGResultType.Chilli:
                    SlotAudioManager.Instance.PlayOnce("bonus_chillibuttle");
                    break;
                case G96_Define.SGResultType.Taco:
                    SlotAudioManager.Instance.PlayOnce("bonus_taco");
                    break;
                default:
                    break;
            }
        }
    }
}
