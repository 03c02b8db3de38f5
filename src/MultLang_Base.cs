/*
 * Declares the language and vector enums and the shared lookup that reads a two-number vector,
 * either a position or a scale, from the label or picture tables of a MultLangSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MultLang
{
    /// <summary>
    /// The integer values double as indexes into per-language lists such as
    /// MultLangBehaviour.m_ObjList. Loops stop at Max, so PS falls outside them.
    /// </summary>
    public enum LangType
    {
        Default = -1,
        en = 0,
        zh_Hant,
        zh_Hans,
        JA,
        TH,
        ID,
        VN,
        Max,
        /// <summary>A language the special-bonus buff names; this version has no table for it.</summary>
        PS,
    }

    public enum VectorType
    {
        Default = -1,
        Coord = 0,
        Scale,

        Max,
    }

    /// <summary>
    /// Reads entry WidgetIndex of the chosen table and returns its two fields as floats; e.g.
    /// {"3":{"ScaleX":1.2,"ScaleY":0.8}} with index "3" and Scale gives (1.2, 0.8). Returns false
    /// with (0,0) when the table, the entry or either field is missing.
    /// </summary>
    private static bool _GetVector(MultLangSet vSet, WidgetType vWidgetType, string WidgetIndex, VectorType vVecType, out Vector2 vec2Out)
    {
        vec2Out = new Vector2(0, 0);

        MultLang.Field vVecX = new MultLang.Field();
        MultLang.Field vVecY = vVecX;

        if (vVecType == VectorType.Coord)
        {
            vVecX = Field.CoordX;
            vVecY = Field.CoordY;
        }
        else if (vVecType == VectorType.Scale)
        {
            vVecX = Field.ScaleX;
            vVecY = Field.ScaleY;
        }
        else
        {
            return false;
        }

        string X = vVecX.ToString();
        string Y = vVecY.ToString();

        IDictionary[] vWidgetWhich = null;
        if (vWidgetType == WidgetType.Label)
        {
            vWidgetWhich = _instance.m_TxtDataDic;
        }
        else if (vWidgetType == WidgetType.Picture)
        {
            vWidgetWhich = _instance.m_PicDataDic;
        }
        else
        {
            return false;
        }

        int iSet = (int)vSet;
        // The type test also rejects a null slot.
        if (vWidgetWhich[iSet] is IDictionary)
        {
            IDictionary idPosAndScaleList = vWidgetWhich[iSet];
            if (idPosAndScaleList.Contains(WidgetIndex))
            {
                IDictionary idList = (IDictionary)idPosAndScaleList[WidgetIndex];
                if (idList.Contains(X) && idList.Contains(Y))
                {
                    string sPosX = Convert.ToString(idList[X]);
                    string sPosY = Convert.ToString(idList[Y]);
                    // Values pass through strings so that both integer and floating JSON numbers
                    // convert.
                    vec2Out = new Vector2(Convert.ToSingle(sPosX), Convert.ToSingle(sPosY));
                    return true;
                }
            }
        }
        return false;
    }
}
