/*
 * Shows the jackpot title object that matches the current language. Each list holds one object per
 * language index for one jackpot type. SetAllInactive hides them, and SetTitle turns on the entry
 * for MultLang.NowLangType in the list chosen by type, falling back to entry 0 when that index is
 * missing or null. SetTitle only activates, so calling SetAllInactive first leaves a single title
 * visible.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  
///  根據語系取得對應的GameObject 並啟用
///  
///  用於JackpotHud
///  
/// </summary>
public class JackpotLangActive : MonoBehaviour
{
    /// <summary>
    /// Used for any type without its own list, through SetTitle's default branch; its count also
    /// sets how many indexes SetAllInactive visits.
    /// </summary>
    public List<GameObject> m_JackpotList;
    public List<GameObject> m_GrandList;
    public List<GameObject> m_MajorList;
    public List<GameObject> m_MinorList;
    public List<GameObject> m_MiniList;
    public List<GameObject> m_InGotList;

    public void SetAllInactive()
    {
        // Only indexes below m_JackpotList.Count are visited; entries of the other lists at higher
        // indexes are not hidden here.
        for (var i = 0; i < m_JackpotList.Count; i++)
        {
            // Each list is checked for length and null on its own, so lists of different sizes or
            // with empty slots are skipped without error.
            if (m_JackpotList.Count > i && m_JackpotList[i] != null)
            {
                m_JackpotList[i].SetActive(false);
            }
            if (m_GrandList.Count > i && m_GrandList[i] != null)
            {
                m_GrandList[i].SetActive(false);
            }
            if (m_MajorList.Count > i && m_MajorList[i] != null)
            {
                m_MajorList[i].SetActive(false);
            }
            if (m_MinorList.Count > i && m_MinorList[i] != null)
            {
                m_MinorList[i].SetActive(false);
            }
            if (m_MiniList.Count > i && m_MiniList[i] != null)
            {
                m_MiniList[i].SetActive(false);
            }
            if (m_InGotList.Count > i && m_InGotList[i] != null)
            {
                m_InGotList[i].SetActive(false);
            }
        }
    }

    public void SetTitle(JackpotType type)
    {
        // The language enum value is used directly as the list index.
        int langIndex = (int)(MultLang.NowLangType);
        switch (type)
        {
            case JackpotType.GRAND:
                // Example: langIndex 3 with a two-entry m_GrandList fails this test and falls back
                // to entry 0; if entry 0 is null or the list is empty, nothing is shown.
                if (m_GrandList.Count > langIndex && m_GrandList[langIndex] != null)
                {
                    m_GrandList[langIndex].SetActive(true);
                }
                else if (m_GrandList.Count > 0 && m_GrandList[0] != null)
                {
                    m_GrandList[0].SetActive(true);
                }
                break;
            case JackpotType.MAJOR:
                if (m_MajorList.Count > langIndex && m_MajorList[langIndex] != null)
                {
                    m_MajorList[langIndex].SetActive(true);
                }
                else if (m_MajorList.Count > 0 && m_MajorList[0] != null)
                {
                    m_MajorList[0].SetActive(true);
                }
                break;
            case JackpotType.MINOR:
                if (m_MinorList.Count > langIndex && m_MinorList[langIndex] != null)
                {
                    m_MinorList[langIndex].SetActive(true);
                }
                else if (m_MinorList.Count > 0 && m_MinorList[0] != null)
                {
                    m_MinorList[0].SetActive(true);
                }
                break;
            case JackpotType.MINI:
                if (m_MiniList.Count > langIndex && m_MiniList[langIndex] != null)
                {
                    m_MiniList[langIndex].SetActive(true);
                }
                else if (m_MiniList.Count > 0 && m_MiniList[0] != null)
                {
                    m_MiniList[0].SetActive(true);
                }
                break;
            case JackpotType.INGOT:
                if (m_InGotList.Count > langIndex && m_InGotList[langIndex] != null)
                {
                    m_InGotList[langIndex].SetActive(true);
                }
                else if (m_InGotList.Count > 0 && m_InGotList[0] != null)
                {
                    m_InGotList[0].SetActive(true);
                }
                break;
            // Any type not listed above, including HRC_LAYER_A and HRC_LAYER_B, uses the generic
            // title list.
            default:
                if (m_JackpotList.Count > langIndex && m_JackpotList[langIndex] != null)
                {
                    m_JackpotList[langIndex].SetActive(true);
                }
                else if (m_JackpotList.Count > 0 && m_JackpotList[0] != null)
                {
                    m_JackpotList[0].SetActive(true);
                }
                break;
        }
    }
}
