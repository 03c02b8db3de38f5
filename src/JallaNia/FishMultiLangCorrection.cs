/*
 * Overrides the font size of a Text with the per-language value from m_Correction, applied once in
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace JallaNia
{
    [Serializable]
    public class MultiLangData
    {
        public string Lang;
        public int Size;
    }

    public class FishMultiLangCorrection : MonoBehaviour
    {
        public List<MultiLangData> m_Correction = new List<MultiLangData>();
        string m_Lang;
        Text m_Text;

        void Awake()
        {
            if (m_Correction.Count == 0 || GameLogic_Lobby.Instance == null) { return; }

            m_Text = GetComponent<Text>();

            if (m_Text == null) { return; }

            m_Lang = GameLogic_Lobby.Instance.GetLangMulti();

            // The first entry whose Lang equals the lobby's multi-language code wins; with no
            // match, the font size stays as authored.
            for (int i = 0; i < m_Correction.Count; i++)
            {
                if (m_Correction[i].Lang == m_Lang)
                {
                    m_Text.fontSize = m_Correction[i].Size;
                    break;
                }
            }
        }
    }
}
