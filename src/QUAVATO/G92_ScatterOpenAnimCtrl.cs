/*
 * Plays one open animation through an Animator and passes its two events on to callbacks. SetData
 * records the wheel and symbol position that the getters return, and a wheel of -1 also clears
 * both callbacks. PlayOpen activates the object and starts the state whose name is the given
 * count.
 */
using UnityEngine;
using QUAVATO.SlotGameEx;
using DG.Tweening;

namespace QUAVATO
{
    public class G92_ScatterOpenAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        Animator m_Animator;
        [SerializeField]
        protected SpriteRenderer[] m_SpriteAry;
        protected int m_SpriteCount;

        public System.Action Event_AnimComplete, Event_CallLight;

        int m_WheelIndex = -1, m_SymbolIndex = -1;

        public int GetWheelIndex { get { return m_WheelIndex; } }
        public int GetSymbolIndex { get { return m_SymbolIndex; } }

        protected void Awake()
        {
            m_SpriteCount = m_SpriteAry.Length;
        }

        public void SetDepth(int DepthValue)
        {
            for (int i = 0; i < m_SpriteCount; i++)
            {
                // Each sprite sits one order above the previous one, starting just above the base.
                // A base of 10 with three sprites gives orders 11, 12 and 13.
                m_SpriteAry[i].sortingOrder = DepthValue + i + 1;
            }
        }

        public void SetData(int W, int S)
        {
            m_WheelIndex = W;
            m_SymbolIndex = S;
            if (W == -1)
            {
                Event_AnimComplete = null;
                Event_CallLight = null;
            }
        }

        public void PlayOpen(int Count)
        {
            gameObject.SetActive(true);
            m_Animator.Play(Count.ToString(), 0, 0);
        }
        protected void OnAnimComplete()
        {
            if (Event_AnimComplete != null)
                Event_AnimComplete();
        }


        protected void OnAnimNeedLightAppear()
        {
            if (Event_CallLight != null)
                Event_CallLight();
        }

    }

}
