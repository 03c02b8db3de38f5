using System;
using System.Collections;
using UnityEngine;

namespace ScratchLottory
{
    /// <summary>
    /// The scratch card on screen: its pictures, the number module of its type and layout (prefab
    /// "ScratchCardType&lt;type&gt;_&lt;layout&gt;", filled with the card's result), the cover that is
    /// scratched off, the stack of cards still to play and the prize effect.
    /// </summary>
    public class ScratchCardCtrl : MonoBehaviour
    {
        [SerializeField] private UITexture m_BgTexture;
        [SerializeField] private UITexture m_CoverTexture;
        [SerializeField] private Transform m_ModuleRoot;
        [SerializeField] private GameObject[] m_StackCards = new GameObject[0];
        [SerializeField] private GameObject m_PrizeEffectSingle;
        [SerializeField] private GameObject m_PrizeEffectMultiple;
        [SerializeField] private UIPanel[] m_Panels = new UIPanel[0];
        [SerializeField] private float m_fScratchTimeSingle = 2f;
        [SerializeField] private float m_fScratchTimeMultiple = 0.5f;

        private ScratchCardTypeBase m_Module;
        private bool m_bMultiple;
        private Coroutine m_DrawCoroutine;

        public void SetInitLayer(int _iDepth)
        {
            for (int i = 0; i < m_Panels.Length; i++)
            {
                m_Panels[i].depth = _iDepth + i;
            }
        }

        public void SetImageAndRecovery(Texture _bg, Texture _cover)
        {
            m_BgTexture.mainTexture = _bg;
            m_CoverTexture.mainTexture = _cover;
            m_CoverTexture.alpha = 1f;
        }

        /// <summary>Puts the number module of the card type on the card, filled with one card's result.</summary>
        public bool LoadLotteryNumberModule(int _iType, int _iLayout, JSON _cardResult)
        {
            if (m_Module != null)
            {
                Destroy(m_Module.gameObject);
                m_Module = null;
            }
            string strName = "ScratchCardType" + _iType + "_" + _iLayout;
            GameObject prefab = BundleCtrl.Instance.GetResObject(strName) as GameObject;
            if (prefab == null)
            {
                prefab = Resources.Load(strName) as GameObject;
            }
            if (prefab == null)
            {
                return false;
            }
            GameObject moduleObj = Instantiate(prefab, m_ModuleRoot != null ? m_ModuleRoot : transform);
            m_Module = moduleObj.GetComponent<ScratchCardTypeBase>();
            if (m_Module == null)
            {
                Destroy(moduleObj);
                return false;
            }
            m_Module.ReceiveNumberData(_cardResult);
            m_Module.HideBingo();
            return true;
        }

        /// <summary>Shows as many cards under this one as are left (up to the stack's size).</summary>
        public void SetStackOfCardsDisplay(int _iCount)
        {
            for (int i = 0; i < m_StackCards.Length; i++)
            {
                m_StackCards[i].SetActive(i < _iCount);
            }
        }

        public void PlaySingle()
        {
            m_bMultiple = false;
        }

        public void PlayMultiple()
        {
            m_bMultiple = true;
        }

        /// <summary>Scratches the cover off, then plays the winning spots; the callback comes at the end.</summary>
        public void DrawPrize(Action _finish)
        {
            if (m_DrawCoroutine != null)
            {
                StopCoroutine(m_DrawCoroutine);
            }
            m_DrawCoroutine = StartCoroutine(Draw(_finish));
        }

        private IEnumerator Draw(Action _finish)
        {
            float fTime = m_bMultiple ? m_fScratchTimeMultiple : m_fScratchTimeSingle;
            for (float t = 0f; t < fTime; t += Time.deltaTime)
            {
                m_CoverTexture.alpha = 1f - t / fTime;
                yield return null;
            }
            m_CoverTexture.alpha = 0f;
            m_DrawCoroutine = null;
            if (m_Module != null)
            {
                m_Module.ShowBingoAnima(_finish);
            }
            else if (_finish != null)
            {
                _finish();
            }
        }

        /// <summary>The next card comes off the stack with its cover on.</summary>
        public void DrawOutCardAnimation()
        {
            m_CoverTexture.alpha = 1f;
            SetGetPrizeEffectActive(false, !m_bMultiple);
        }

        /// <summary>Shows a card's result at once, uncovered.</summary>
        public void ShowResult(JSON _cardResult, bool _bAnimation)
        {
            if (m_DrawCoroutine != null)
            {
                StopCoroutine(m_DrawCoroutine);
                m_DrawCoroutine = null;
            }
            m_CoverTexture.alpha = 0f;
            if (m_Module != null)
            {
                m_Module.ReceiveNumberData(_cardResult);
                if (_bAnimation)
                {
                    m_Module.ShowBingoAnima();
                }
                else
                {
                    m_Module.ShowBingo();
                }
            }
        }

        public void SetGetPrizeEffectActive(bool _bActive, bool _bSingle)
        {
            if (m_PrizeEffectSingle != null)
            {
                m_PrizeEffectSingle.SetActive(_bActive && _bSingle);
            }
            if (m_PrizeEffectMultiple != null)
            {
                m_PrizeEffectMultiple.SetActive(_bActive && !_bSingle);
            }
        }
    }
}
