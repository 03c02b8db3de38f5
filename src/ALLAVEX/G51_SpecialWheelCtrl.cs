using System;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// A finished little wheel of machine 51 as it stays in the list: its result, the grid
    /// symbol it was played for, and its win. When it is put away the grid symbol comes back
    /// (OnSymbolGetOut).
    /// </summary>
    public class G51_SpecialWheelCtrl : MonoBehaviour
    {
        [SerializeField] private UISprite[] m_ResultSprites;
        [SerializeField] private UISprite m_SymbolSprite;
        [SerializeField] private UILabel m_WinLabel;
        [SerializeField] private string m_SpriteNameFormat = "MG_Symbol_{0:000}";

        public event Action OnSymbolGetOut;

        public void SetFinalSprite(int[] Result, Symbol TargetSymbol, string WinNum)
        {
            for (int i = 0; i < m_ResultSprites.Length && i < Result.Length; i++)
            {
                m_ResultSprites[i].spriteName = string.Format(m_SpriteNameFormat, SlotGame.SlotGameData.GetSymbolInfo(Result[i]).SpriteIndex);
            }
            if (m_SymbolSprite != null && TargetSymbol != null && TargetSymbol.GetComponent<UISprite>() != null)
            {
                m_SymbolSprite.spriteName = TargetSymbol.GetComponent<UISprite>().spriteName;
            }
            m_WinLabel.gameObject.SetActive(WinNum != null);
            m_WinLabel.text = WinNum ?? string.Empty;
        }

        public void SetNumberAdd(string WinNum)
        {
            m_WinLabel.gameObject.SetActive(true);
            m_WinLabel.text = WinNum;
        }

        private void OnDisable()
        {
            OnSymbolGetOut?.Invoke();
        }
    }
}
