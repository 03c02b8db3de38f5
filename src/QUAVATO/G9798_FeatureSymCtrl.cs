/*
 * Drives one feature symbol. It shows a score string on a main text and an optional light text,
 * sizes both through G9798_FeatureCenter.Instance.GetTextNewScale, and switches their font between
 * a normal and an x2 variant. SetScore stores two callbacks that the parameterless AnimCall
 * methods fire later, so callbacks only run after a SetScore call; the one-argument overload
 * clears both. The two layer methods move the sprite between sorting layers while reparenting the
 * object, and SetDepth sets its order within the layer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G9798_FeatureSymCtrl : MonoBehaviour
    {
        private System.Action       Event_NeedShowSecondSym;
        private System.Action       Event_Complete;

        [SerializeField]
        private SpriteRenderer      m_Sprite;
        [SerializeField]
        private Text                m_MainText;
        [SerializeField]
        private Text                m_LightText;
        [Header("Font")]
        [SerializeField]
        private Font                m_NormalFont;
        [SerializeField]
        private Font                m_x2Font;

        private bool                m_IsSymbolShowLayer = true;


        /// <summary>
        /// Replaces any callbacks from an earlier call, so only the latest pair is fired. Null for
        /// either is allowed because the AnimCall methods check before invoking.
        /// </summary>
        public void SetScore(string ScoreStr, System.Action NeedShowFunc, System.Action CompleteFunc)
        {
            Event_NeedShowSecondSym = NeedShowFunc;
            Event_Complete = CompleteFunc;

            m_MainText.text = ScoreStr;
            m_MainText.transform.localScale = G9798_FeatureCenter.Instance.GetTextNewScale(ScoreStr);

            // The light text is optional; only the main text is required here.
            if (m_LightText != null)
            {
                m_LightText.text = ScoreStr;
                m_LightText.transform.localScale = G9798_FeatureCenter.Instance.GetTextNewScale(ScoreStr);
            }
        }

        public void SetScore(string ScoreStr)
        {
            // Passing null for both clears any callbacks stored earlier, so later AnimCall methods
            // do nothing.
            SetScore(ScoreStr, null, null);
        }

        public void SetDepth(int SymbolIndex)
        {
            // Sorting order is 99 plus the offset from index 3: index 3 gives 99, index 0 gives 96
            // and index 5 gives 101, so higher indices draw on top.
            int index = SymbolIndex - 3;

            m_Sprite.sortingOrder = 99 + index;
        }

        public void SetNormalFont()
        {
            // With no normal font assigned, both texts keep their current font.
            if(m_NormalFont != null)
            {
                m_MainText.font = m_NormalFont;
                if(m_LightText != null)
                {
                    m_LightText.font = m_NormalFont;
                }
            }
        }

        public void Setx2Font()
        {
            if(m_x2Font != null)
            {
                m_MainText.font = m_x2Font;
                if(m_LightText != null)
                {
                    m_LightText.font = m_x2Font;
                }
            }
        }

        public void ChangeToOriginLayer(Transform NewParent)
        {
            // Only the SpriteRenderer's layer is set. SetParent keeps the world position by
            // default, so the symbol stays in place on screen.
            m_Sprite.sortingLayerName = "SlotGame_SymbolShow";
            transform.SetParent(NewParent);
        }

        public void ChangeToFrameLayer(Transform NewParent)
        {
            m_Sprite.sortingLayerName = "SlotGame_WheelFrame";
            transform.SetParent(NewParent);
        }

        public void ScaleScoreText()
        {
            // Only the x scale is read and later restored on all axes. For example, a text at 0.8
            // pops to 1.5 and shrinks back to 0.8 over 0.25 s, so a non-uniform original scale
            // comes back uniform.
            var OriginScale = m_MainText.transform.localScale.x;
            m_MainText.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            m_MainText.transform.DOScale(OriginScale, 0.25f);
            Setx2Font();
        }

        public string GetSocre()
        {
            return m_MainText.text;
        }

        public Font GetFont()
        {
            return m_MainText.font;
        }

        void AnimCallSecondSymNeedShow()
        {
            if (Event_NeedShowSecondSym != null)
                Event_NeedShowSecondSym();
        }

        void AnimCallComplete()
        {
            if (Event_Complete != null)
                Event_Complete();
        }
    }
}
