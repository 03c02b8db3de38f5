using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Feature Wild class.
    /// </summary>
    public class G54_FeatureWild : MonoBehaviour
    {
        [SerializeField]
        private UIAtlas m_FeatureWildAtlas;
        [SerializeField]
        private String m_SpriteName = String.Empty;
        
        /// <summary>
        /// -1 in both indexes means no feature wild is set.
        /// </summary>
        private Int16 m_WildWheelIndex = -1;                             //Wild wheel index.
        private Int16 m_WildSymbolIndex = -1;                            //Wild symbol index.

        /// <summary>
        /// Gets the index of the wheel.
        /// </summary>
        /// <value>The index of the wheel.</value>
        public Int16 WheelIndex
        {
            get
            {
                return m_WildWheelIndex;
            }
        }
        /// <summary>
        /// Gets the index of the symbol.
        /// </summary>
        /// <value>The index of the symbol.</value>
        public Int16 SymIndex
        {
            get
            {
                return m_WildSymbolIndex;
            }
        }      
        //Change Symbol sprite.
        public void ChangeSymbolSprite(SymbolEx Symbol)
        {
            // Null is ignored, and nothing changes.
            if (Symbol != null)
            {
                Symbol.ChangeSprite(m_FeatureWildAtlas, m_SpriteName);
                Symbol.ReSize();
            }
        }
        //Change animation origin sprite.
        public void ChangeAnimationOriginSprite(UIMultiAtlasAnimation Ani)
        {
            // Null is ignored here as well.
            if (Ani != null)
            {
                Ani.SetOriginSprite(m_FeatureWildAtlas, m_SpriteName);
            }
        }
        /// <summary>
        /// Executed while feature wild triggered.
        /// </summary>
        /// <param name="w">Wheel index.</param>
        /// <param name="s">Symbol index.</param>
        public void SetFeatureWild(Int16 w, Int16 s)
        {
            // Indexes are stored as given, and nothing checks them against the reels.
            m_WildSymbolIndex = s;
            m_WildWheelIndex = w;
        }
        //Reset feature wild.
        public void ResetFeatureWild()
        {
            m_WildWheelIndex = -1;
            m_WildSymbolIndex = -1;
        }
	    //Check feature wild exist.
	    public Boolean CheckFeatureWildExist()
        {
            // Only the symbol index is checked. A SetFeatureWild call with s = -1 therefore reads
            // as no wild, whatever w is.
            if(m_WildSymbolIndex != -1)
            {
                return true;
            }
            return false;
        }
    }
}
