/*
 * One tier button on a weapon-card panel. It shows a remaining count and a bet label, and lets the
 * player click only while the count is positive and the tier is neither selected nor cooling down.
 * SetData and SetCount drive the count. The selection property and SetCoolDownRatio update the two
 * flags, and each of these funnels into SetInteractable, which recolors the child images and texts
 * through SetButtonEnable. FadeText tweens the texts with DOTween, then uses a coroutine to
 * reapply the normal colors once the fade ends. The child images are cached in Start, so before
 * Start runs only the texts get recolored.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

namespace JallaNia
{
    public class WeaponCardTierBtn : MonoBehaviour
    {
        [SerializeField]
        private Text                                    m_CountText;
        [SerializeField]
        private Text                                    m_BetText;
        [SerializeField]
        private Button                                  m_Btn;
        [SerializeField]
        private Image                                   m_CoolDownMask;
        [SerializeField]
        private GameObject                              m_WC_Frame;
        /// <summary>
        /// SetButtonEnable uses the enabled color for the images and count text and the green bet
        /// color for the bet text. Every part takes the disabled color when the button is off,
        /// except the images during cooldown.
        /// </summary>
        [SerializeField]
        private Color32                                 m_EnabledColor      = new Color32(255, 255, 255, 255);
        [SerializeField]
        private Color32                                 m_BetEnabledColor   = new Color32(122, 255, 58 , 255);
        [SerializeField]
        private Color32                                 m_DisabledColor     = Color.gray;


        private int                                     _iCount;
        /// <summary>
        /// This field is written only by SetData in this class.
        /// </summary>
        public  double                                  m_dBet;

        

        private string                                  _sLevel = "C";
        public string m_sLevel
        {
            get { return _sLevel; }
            private set
            {
                _sLevel = value;
            }
        }


        /// <summary>
        /// A count of zero or below shows "--" and disables the button. A positive count shows the
        /// number and resizes the frame. A positive count does not re-enable the button by itself;
        /// that waits for the next SetInteractable call.
        /// </summary>
        public int m_iCount
        {
            get { return _iCount; }
            private set
            {
                _iCount = value;

                if (m_iCount <= 0)
                {
                    m_CountText.text    = "--";
                    SetInteractable(false);
                }
                else
                {
                    m_CountText.text = m_iCount.ToString();

                    int iLength = Mathf.Abs(m_iCount).ToString().Length;

                    if (m_WC_Frame != null)
                    {
                        RectTransform rect = m_WC_Frame.GetComponent<RectTransform>();
                        // The frame width grows with the digit count: a count of 25 has 2 digits,
                        // giving (2+1)*10+5 = 35 wide by 25 high.
                        rect.sizeDelta = new Vector2((iLength+1) * 10 + 5, 25);
                    }
                }
            }
        }


        private bool                                    _bIsSelected;
        /// <summary>
        /// Selecting disables the button. Deselecting asks to enable it, which SetInteractable
        /// still refuses if the count is not positive or a cooldown is running.
        /// </summary>
        public bool m_bIsSelected
        {
            get { return _bIsSelected; }
            set
            {
                _bIsSelected = value;
                SetInteractable(!value);
            }
        }


        private bool                                    _bIsCoolDown;
        /// <summary>
        /// This flag is written only by SetCoolDownRatio, and every write refreshes
        /// interactability.
        /// </summary>
        private bool m_bIsCoolDown
        {
            get { return _bIsCoolDown; }
            set
            {
                _bIsCoolDown = value;
                SetInteractable(!value);
            }
        }


        

        private List<Image>                             m_BtnImages;

        /// <summary>
        /// The Button's built-in transition is switched off because colors are set by hand in
        /// SetButtonEnable. The mask has raycastTarget off so the overlay does not catch pointer
        /// events meant for the button.
        /// </summary>
        private void Start()
        {
            if (m_Btn != null)
                m_Btn.transition = Selectable.Transition.None;

            if (m_CoolDownMask != null)
                m_CoolDownMask.raycastTarget = false;

            if (m_BtnImages == null)
            {
                // The cooldown mask is removed from the cached list so SetButtonEnable never
                // overwrites its color.
                m_BtnImages = new List<Image>(GetComponentsInChildren<Image>());

                if (m_BtnImages.Contains(m_CoolDownMask))
                    m_BtnImages.Remove(m_CoolDownMask);
            }
        }


        Coroutine   m_FadeCoroutine;
        /// <summary>
        /// This stops a pending color restore so it cannot run after the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_FadeCoroutine != null)
            {
                StopCoroutine(m_FadeCoroutine);
                m_FadeCoroutine = null;
            }
        }


        

        public  void                SetData              (string sLevel, int iCount, double dBet)
        {
            m_sLevel            = sLevel;
            m_iCount            = iCount;
            m_dBet              = dBet;

            if (m_BetText != null)
                m_BetText.text  = BetToString(dBet);
        }

        public  void                SetCount             (int iCount)
        {
            m_iCount            = iCount;
        }

        /// <summary>
        /// bEnable is applied only when the count is positive, the tier is not selected and no
        /// cooldown is running. Otherwise the button is forced off whatever is passed in.
        /// </summary>
        public  void                SetInteractable      (bool bEnable)
        {
            if (m_Btn != null)
            {
                if (m_iCount > 0  &&  _bIsSelected == false  &&  _bIsCoolDown == false)
                {
                    m_Btn.interactable = bEnable;
                    SetButtonEnable(bEnable);
                }
                else
                {
                    m_Btn.interactable = false;
                    SetButtonEnable(false);
                }
            }
        }


        /// <summary>
        /// When showing, the texts tween toward the enabled or disabled color depending on whether
        /// the button is currently interactable. When hiding, they tween to fully transparent. The
        /// tween uses m_EnabledColor for the bet text too, so after a show the coroutine reapplies
        /// the real colors, including the green bet color. The coroutine is started only while the
        /// object is active in the hierarchy, because Unity cannot run coroutines on inactive
        /// objects.
        /// </summary>
        public  void                FadeText             (bool bToShow, float fFadeTime)
        {
            Color32 color;

            if (bToShow == true)
            {
                bool bEnabled = m_Btn != null && m_Btn.interactable == true;
                color = bEnabled ? m_EnabledColor : m_DisabledColor;
            }
            else
                color = new Color(0, 0, 0, 0);

            if (m_CountText != null)
                m_CountText.DOColor(color, fFadeTime).SetEase(Ease.OutQuint);

            if (m_BetText != null)
                m_BetText.DOColor(color, fFadeTime).SetEase(Ease.OutQuint);
            
            if (bToShow == true)
            {
                if (m_FadeCoroutine != null)
                    StopCoroutine(m_FadeCoroutine);

                if (gameObject.activeInHierarchy == true)
                    m_FadeCoroutine = StartCoroutine(FadeCoroutine(fFadeTime));
            }
        }


        /// <summary>
        /// The fill is forced to 0 when the tier is selected or the count is exactly 0. Otherwise
        /// it is clamped, so 1.4 becomes 1 and -0.2 becomes 0. Any fill above 0 marks the tier as
        /// cooling down, which disables the button through the flag's setter.
        /// </summary>
        public  void                SetCoolDownRatio     (float fRatio)
        {
            if (m_CoolDownMask != null)
            {
                if (_bIsSelected == true  ||  _iCount == 0)
                    fRatio = 0;
                else
                    fRatio = Mathf.Clamp01(fRatio);

                m_CoolDownMask.fillAmount = fRatio;

                m_bIsCoolDown = !(fRatio == 0);
            }
        }





        /// <summary>
        /// Unlike the base class version, the K form applies only from 10,000 up to below
        /// 1,000,000. So 50,000 gives "50K" and 2,000,000 prints as "2,000,000", while 30,000,000
        /// gives "30M".
        /// </summary>
        private string              BetToString          (double dBet)
        {
            string sBet = string.Empty;
            
            if (dBet >= 10000  &&  dBet < 1000000  &&  dBet % 1000 == 0)
            {
                int iBet = (int)(dBet / 1000);
                sBet = string.Format("{0:N0}" , iBet) + "K";
            }
            else if (dBet >= 10000000)
            {
                int iBet = (int)(dBet / 1000000);
                sBet = string.Format("{0:N0}" , iBet) + "M";
            }
            else
                sBet = string.Format("{0:N0}" , dBet);

            return sBet;
        }


        /// <summary>
        /// During a cooldown the images keep the enabled color even though the button is off; only
        /// the count and bet texts turn gray.
        /// </summary>
        private void                SetButtonEnable(bool bEnable)
        {
            if (m_BtnImages != null  &&  m_BtnImages.Count > 0)
            {
                for (int i = 0; i < m_BtnImages.Count; i++)
                    m_BtnImages[i].color = (bEnable || _bIsCoolDown) ? m_EnabledColor : m_DisabledColor;
            }

            if (m_CountText != null)
                m_CountText.color = bEnable ? m_EnabledColor : m_DisabledColor;

            if (m_BetText != null)
                m_BetText.color = bEnable ? m_BetEnabledColor : m_DisabledColor;
        }


        /// <summary>
        /// This waits out the fade time, then recolors everything from the button's actual
        /// interactable state.
        /// </summary>
        IEnumerator         FadeCoroutine        (float fFadeTime)
        {
            yield return new WaitForSeconds(fFadeTime);

            SetButtonEnable(m_Btn.interactable);
        }



    }
}
