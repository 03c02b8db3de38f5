/*
 * Shows three respin boxes: the current one is enlarged and fully opaque, the others small and
 * transparent. The index counts spins used, so Init(3) selects box 0 and Init(1) selects box 2.
 * Next fades the current box out and moves on, leaving no box selected after the third.
 * BackToMaxSpin jumps back to box 0 with a particle burst that turns off after 1.25 s, unless Hide
 * cancels it first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G103_RespinPanelCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Root;

        [SerializeField]
        private RectTransform[] m_BoxAry;
        [SerializeField]
        private Image[] m_NumAry;
        [SerializeField]
        private GameObject m_RespinParticle;

        private int m_SpinTimesIndex;

        private Vector3 m_SmallScale;
        private Vector3 m_BigScale = new Vector3(1.0f, 1.0f, 1.0f);

        private void Awake()
        {
            // The first box's starting scale becomes the unselected size for every box.
            m_SmallScale = m_BoxAry[0].localScale;
        }

        public void Show()
        {
            m_Root.SetActive(true);
        }

        public void Hide()
        {
            this.CancelInvoke();
            m_Root.SetActive(false);
            m_RespinParticle.SetActive(false);
        }

        public void BackToMaxSpin()
        {
            if (m_SpinTimesIndex > 0)
            {
                m_SpinTimesIndex = 0;
                Choosed(0, true);
                UnChoosed(1, false);
                UnChoosed(2, false);

                m_RespinParticle.SetActive(true);
                // The method is invoked by name, so renaming CloseRespinParticle breaks this call.
                this.Invoke("CloseRespinParticle", 1.25f);
            }
        }

        public void Init(int StartSpin = 3)
        {
            m_SpinTimesIndex = 3 - StartSpin;

            for (int i = 0; i < 3; i++)
            {
                UnChoosed(i, false);
            }
            Choosed(m_SpinTimesIndex, false);

        }

        public void Next()
        {
            UnChoosed(m_SpinTimesIndex, true);
            m_SpinTimesIndex += 1;
            if (m_SpinTimesIndex >= 3)
            {
                return;
            }
            Choosed(m_SpinTimesIndex, false);
        }
        private void CloseRespinParticle()
        {
            m_RespinParticle.SetActive(false);
        }

        private void Choosed(int Index, bool IsTween)
        {
            if (IsTween)
            {
                m_NumAry[Index].CrossFadeAlpha(1.0f, 0.3f, false);
            }
            else
            {
                // A fade lasting one frame makes the change effectively immediate.
                m_NumAry[Index].CrossFadeAlpha(1.0f, Time.deltaTime, false);
            }
            m_BoxAry[Index].localScale = m_BigScale;
        }

        private void UnChoosed(int Index, bool IsTween)
        {
            if (IsTween)
            {
                m_NumAry[Index].CrossFadeAlpha(0.0f, 0.3f, false);
            }
            else
            {
                m_NumAry[Index].CrossFadeAlpha(0.0f, Time.deltaTime, false);
            }
            m_BoxAry[Index].localScale = m_SmallScale;
        }
    }
}
