/*
 * Shows, hides and recolours one bet board. It scales the board with its TweenScale between 0.1
 * and the scale read in Awake, over 0.15 s, and switches each golden symbol controller on or off.
 * HideBoard leaves a finish callback that deactivates the object. ShowBoard uses that callback to
 * tell a board still being hidden from one already shown.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G54_BetUIBoard : MonoBehaviour
    {
        [SerializeField]
        private G54_BetUISymbolCtrl[] m_GoldenSymbolsAry;
        private Int32 m_SymbolsLength;
        private float m_OriginScale = 1f;

        private const float m_TweenDuration = 0.15f;

        private void Awake()
        {
            m_SymbolsLength = m_GoldenSymbolsAry.Length;
            // The starting x scale becomes the shown scale for x and y, with z fixed at 1. The
            // tween is disabled so it does not play until a show or hide sets it up.
            m_OriginScale = transform.localScale.x;
            TweenScale Ts = GetComponent<TweenScale>();
            Ts.enabled = false;
        }

        public void ShowBoardWithoutTween()
        {
            gameObject.SetActive(true);
            transform.localScale = new Vector3(m_OriginScale, m_OriginScale, 1f);            
        }

        public void ShowBoard()
        {
            TweenScale Ts = GetComponent<TweenScale>();
            // An already shown board is left alone unless a HideBoard tween is still attached.
            // Clearing onFinished below removes its deactivate callback so the board stays up.
            if(gameObject.activeSelf == true && !(Ts.enabled == true && Ts.onFinished.Count > 0))
            {
                return;
            }
            gameObject.SetActive(true);
            Ts.enabled = false;
            Ts.Reset();
            Ts.onFinished.Clear();
            Ts.duration = m_TweenDuration;
            Ts.from = new Vector3(0.1f, 0.1f, 0.1f);
            Ts.to = new Vector3(m_OriginScale, m_OriginScale, 1f);
            Ts.enabled = true;
            Ts.PlayForward();
        }
        public void HideBoard()
        {
            // An inactive board is already hidden. Otherwise the object is deactivated only when
            // the shrink finishes.
            if(gameObject.activeSelf == false)
            {
                return;
            }
            TweenScale Ts = GetComponent<TweenScale>();
            Ts.enabled = false;
            Ts.Reset();
            Ts.duration = m_TweenDuration;
            Ts.to = new Vector3(0.1f, 0.1f, 0.1f);
            Ts.from = new Vector3(m_OriginScale, m_OriginScale, 1f);
            Ts.enabled = true;
            Ts.AddOnFinished(delegate ()
            {
                gameObject.SetActive(false);
            });
            Ts.PlayForward();
        }
        public void ShowGoldenSymbol(Int32 SortIndex, bool IsTweenAlpha)
        {
            // Symbol i is shown when i is at or above SortIndex. SortIndex 2 hides symbols 0 and 1
            // and shows the rest, while SortIndex 0 shows them all.
            for (int i = 0; i < m_SymbolsLength; ++i)
            {
                if (IsTweenAlpha == true)
                {
                    m_GoldenSymbolsAry[i].SymbolTweenAlpha(!(i < SortIndex));
                }
                else
                {
                    m_GoldenSymbolsAry[i].ShowSymbol(!(i < SortIndex));
                }
            }
        }

        public void HideAllParticle()
        {
            for (int i = 0; i < m_SymbolsLength; ++i)
            {
                m_GoldenSymbolsAry[i].HideParticle();
            }
        }
    }
}
