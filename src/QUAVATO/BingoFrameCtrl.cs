/*
 * Draws a winning-symbol frame: an image sized to the symbol and two effect objects that each
 * travel round its border twice, starting from opposite corners. Setting must run before
 * PlayBingo, which builds the DOTween sequences once and restarts them on later calls.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 新版 Bingo Frame Controller.
    /// </summary>
    public class BingoFrameCtrl : MonoBehaviour
    {
        [SerializeField]
        private Image m_BingoImage;

        [SerializeField]
        private GameObject m_EffectR;

        [SerializeField]
        private GameObject m_EffectL;

        private Sequence m_SequenceR;
        private Sequence m_SequenceL;
        /// <summary>
        /// Starting at -1 makes the first Setting call always rebuild.
        /// </summary>
        private float m_HalfOfWidth = -1f;
        private float m_HalfOfHeight = -1f;

        private void OnDestroy()
        {
            if (m_SequenceR != null)
            {
                // Sequences have auto-kill turned off, so they must be killed here explicitly.
                DOTween.Kill(m_SequenceR);
            }

            if (m_SequenceL != null)
            {
                DOTween.Kill(m_SequenceL);
            }
        }

        public void Setting(Vector2 RectSize)
        {
            // Rebuilds on the first call or when the width differs from the image's current width.
            // The inset of 2 keeps the effects inside the edge: a 200 by 100 size gives half
            // extents 98 and 48.
            if (m_HalfOfWidth <= 0 || RectSize.x != m_BingoImage.rectTransform.sizeDelta.x)
            {
                m_BingoImage.rectTransform.sizeDelta = RectSize;
                m_HalfOfWidth = RectSize.x * 0.5f - 2;
                m_HalfOfHeight = RectSize.y * 0.5f - 2;

                // The old sequences hold the previous extents, so they are killed and PlayBingo
                // builds new ones.
                DOTween.Kill(m_SequenceL);
                DOTween.Kill(m_SequenceR);

                m_SequenceL = null;
                m_SequenceR = null;
            }
        }

        public void PlayBingo()
        {
            if (m_EffectL != null)
            {
                // Reset to the bottom-left start each time, since the sequence moves to absolute
                // positions.
                m_EffectL.transform.localPosition = new Vector3(-m_HalfOfWidth, -m_HalfOfHeight);

                if (m_SequenceL == null)
                {
                    m_SequenceL = DOTween.Sequence();
                    m_SequenceL.Append(m_EffectL.transform.DOLocalMoveY(m_HalfOfHeight, .2f).SetEase(Ease.Linear));
                    m_SequenceL.Append(m_EffectL.transform.DOLocalMoveX(m_HalfOfWidth, .25f).SetEase(Ease.Linear));
                    m_SequenceL.Append(m_EffectL.transform.DOLocalMoveY(-m_HalfOfHeight, .2f).SetEase(Ease.Linear));
                    m_SequenceL.Append(m_EffectL.transform.DOLocalMoveX(-m_HalfOfWidth, .25f));
                    // One lap takes 0.9 seconds (0.2 + 0.25 + 0.2 + 0.25) and runs twice;
                    // auto-kill is off so Restart can reuse it.
                    m_SequenceL.SetLoops(2);
                    m_SequenceL.SetAutoKill(false);
                }

                m_SequenceL.Restart(false);
            }

            if (m_EffectR != null)
            {
                // Starts from the top-right corner, opposite the left effect.
                m_EffectR.transform.localPosition = new Vector3(m_HalfOfWidth, m_HalfOfHeight);

                if (m_SequenceR == null)
                {
                    m_SequenceR = DOTween.Sequence();
                    m_SequenceR.Append(m_EffectR.transform.DOLocalMoveY(-m_HalfOfHeight, .2f).SetEase(Ease.Linear));
                    m_SequenceR.Append(m_EffectR.transform.DOLocalMoveX(-m_HalfOfWidth, .25f).SetEase(Ease.Linear));
                    m_SequenceR.Append(m_EffectR.transform.DOLocalMoveY(m_HalfOfHeight, .2f).SetEase(Ease.Linear));
                    m_SequenceR.Append(m_EffectR.transform.DOLocalMoveX(m_HalfOfWidth, .25f));
                    m_SequenceR.SetLoops(2);
                    m_SequenceR.SetAutoKill(false);
                }

                m_SequenceR.Restart(true);
            }
        }
    }
}
