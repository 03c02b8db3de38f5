/*
 * Sets how one wheel slice looks: its background sprite set or tint, its multiplier label, and a
 * dark overlay that marks it as unlit. Each setter logs an error and returns when the component it
 * needs is missing.
 */
using UnityEngine;

namespace FortuneWheel
{
    public class Segment : MonoBehaviour 
    {
        [SerializeField]
        private NGUISpriteChange m_BGSpriteChange;
        [SerializeField]
        private UILabel m_MultiplyLabel;
        [SerializeField]
        private UISprite m_DarkSprite;

        private UISprite m_BGSprite;

        #region Set Segment Data
        public void SetBGColor(int _colorIdx, bool _isDotBG = true)
        {
            if (m_BGSpriteChange == null)
            {
                Debug.LogError("[FortuneWheel Segment] BGSpriteChange is null.");
                m_BGSpriteChange.ChangeSprite(5);
                SetBGColor(Color.magenta);
                return;
            }
            // The Wheel passes the RouletteArgs colour index (0–5) and keeps the default dot
            // background.
            int _setID = _isDotBG ? _colorIdx : _colorIdx + 6;
            m_BGSpriteChange.ChangeSprite(_setID); //total = 12 folder  dot = 0 ~ 5, original = 6 ~ 11(colorIdx + 6)
        }

        public void SetBGColor(Color _color)
        {
            if (m_BGSprite == null && m_BGSpriteChange == null)
            {
                Debug.LogError("[FortuneWheel Segment] BGSpriteChange is null or without UISpite component.");
                return;
            }
            if (m_BGSprite == null)
            {
                // The UISprite is fetched once from the NGUISpriteChange object and cached for
                // later tints.
                m_BGSprite = m_BGSpriteChange.GetComponent<UISprite>();
            }
            m_BGSprite.color = _color;
        }

        public void SetMultiply(float _multiply)
        {
            if (m_MultiplyLabel == null)
            {
                Debug.LogError("[FortuneWheel Segment] MultiplyLabel is null.");
                return;
            }

            // A whole multiplier such as 5 shows as x5, and 1.5 shows as x1.5.
            string _format = BaseFunc.isIntegerNumber(_multiply.ToString()) ? "N0" : "N1";
            m_MultiplyLabel.text = "x" + _multiply.ToString(_format); ;
        }

        public void SetLight(bool _bIsOpen)
        {
            if (m_DarkSprite == null)
            {
                Debug.LogError("[FortuneWheel Segment] m_DarkSprite is null.");
                return;
            }
            
            // Lit means the dark overlay is hidden; unlit shows it over the slice.
            m_DarkSprite.gameObject.SetActive(!_bIsOpen);
        }
        #endregion
    }
}
