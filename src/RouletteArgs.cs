/*
 * Holds one wheel slice's multiplier and colour name, and converts the name into a COLOR index.
 */
using System;
using UnityEngine;

public class RouletteArgs
{
    public enum COLOR
    {
        BLUE,
        GREEN,
        PURPLE,
        RED,
        YELLOW,
        WHITE
    }

    public float m_fMultiplier;
    public string m_sColorName = string.Empty;

    public RouletteArgs(float fMultiplier, string sColorName)
    {
        m_fMultiplier = fMultiplier;
        m_sColorName = sColorName;
    }

    public int m_iColorIndex
    {
        get
        {
            try
            {
                // ToUpper makes the match case-insensitive, so "green" gives 1. A null or unknown
                // name is logged and gives -1.
                return (int)Enum.Parse(typeof(COLOR), m_sColorName.ToUpper());
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }

            return -1;
        }
    }
}
