/*
 * Dims or lights slot symbols by toggling one overlay Image per grid position, where an enabled
 * overlay darkens its symbol. The list-based methods treat each short array as one row and touch
 * only cells whose value is at least 1, leaving the others as they are.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SS_SymbolDarkCtrl : MonoBehaviour
{
    [SerializeField]
    private Image[] m_SymbolDark = null;

    public void LightBingoSymbol(List<short[]> AnimPosList)
    {
        for (int i = 0; i < AnimPosList.Count; i++)
        {
            for (int j = 0; j < AnimPosList[i].Length; j++)
            {
                // Row-major position using the current row's length; with rows of 5, row 1 column
                // 2 maps to overlay 7.
                int SetInt = i * AnimPosList[i].Length + j;

                if (AnimPosList[i][j] >= 1)
                {
                    m_SymbolDark[SetInt].enabled = false;
                }
            }
        }
    }

    public void DarkBingoSymbol(List<short[]> AnimPosList)
    {
        for (int i = 0; i < AnimPosList.Count; i++)
        {
            for (int j = 0; j < AnimPosList[i].Length; j++)
            {
                int SetInt = i * AnimPosList[i].Length + j;

                if (AnimPosList[i][j] >= 1)
                {
                    m_SymbolDark[SetInt].enabled = true;
                }
            }
        }
    }

    public void LightAllSymbol()
    {
        int _Length = m_SymbolDark.Length;
        for (int r = 0; r < _Length; r++)
        {
            m_SymbolDark[r].enabled = false;
        }
    }

    public void DarkAllSymbol()
    {
        int _Length = m_SymbolDark.Length;
        for (int r = 0; r < _Length; r++)
        {
            m_SymbolDark[r].enabled = true;
        }
    }
}
