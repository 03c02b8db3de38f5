using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The newer reel of module 1 machines: a Wheel whose shown rows can be hidden by frame id
    /// (frame 0 is the top shown row) and whose symbols each have a white copy that lights over
    /// them while the reel is shiny.
    /// </summary>
    public class WheelNew : global::Wheel
    {
        protected GameObject[] m_WhiteSymbol;

        protected override void Init()
        {
            base.Init();
            m_WhiteSymbol = new GameObject[Symbols.Length];
            for (int i = 0; i < Symbols.Length; i++)
            {
                m_WhiteSymbol[i] = new GameObject("WhiteSymbol_" + i);
                m_WhiteSymbol[i].transform.parent = Symbols[i].transform.parent;
                m_WhiteSymbol[i].AddComponent<UISprite>();
                m_WhiteSymbol[i].SetActive(false);
            }
        }

        protected override void Update()
        {
            base.Update();
            for (int i = 0; i < m_WhiteSymbol.Length; i++)
            {
                m_WhiteSymbol[i].SetActive(ShinyNow);
                m_WhiteSymbol[i].transform.position = Symbols[i].transform.position;
                m_WhiteSymbol[i].GetComponent<UISprite>().spriteName = Symbols[i].GetComponent<UISprite>() != null ? Symbols[i].GetComponent<UISprite>().spriteName : null;
            }
        }

        public virtual void HideSymbolFromFrameID(int iFrameIndex)
        {
            HideSymbolForSingle(GameData.Instance.VisibleSymbolAmount - iFrameIndex % GameData.Instance.VisibleSymbolAmount);
        }

        public virtual void ShowSymbolFromFrameID(int iFrameIndex)
        {
            ShowSymbolForSingle(GameData.Instance.VisibleSymbolAmount - iFrameIndex % GameData.Instance.VisibleSymbolAmount);
        }
    }
}
