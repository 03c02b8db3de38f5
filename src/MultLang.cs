/*
 * Holds localized text and layout tables for UI widgets. SetTextData parses a JSON TextAsset with
 * MiniJSON and stores it in one of two slots of the label table or the picture table, indexed by
 * the MultLangSet value. Each table maps a widget index string such as "5" to a dictionary whose
 * keys are Field names like "Text", "CoordX" or "ScaleY". GetText, SetWidgetPos and SetWidgetSize
 * read those entries and apply them to NGUI widgets, and the IsMachine*Ready checks tell callers
 * whether a slot is loaded. All access goes through one static instance created with the class.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class MultLang
{
	/// <summary>
	/// Selects which table a call reads: Label uses the text tables and Picture the picture tables;
	/// any other value makes the vector lookups return false.
	/// </summary>
	public enum WidgetType
    {
        Default = -1,
        Label = 0,
        Picture,

        Max,
    }

    /// <summary>
    /// Two slots each, so only MultLangSet values 0 and 1 can be stored; a slot stays null until
    /// SetTextData fills it.
    /// </summary>
    private IDictionary[] m_TxtDataDic;
    private IDictionary[] m_PicDataDic;

    /// <summary>
    /// The ToString of each member is the JSON key that gets read, so renaming a member changes
    /// which key is looked up.
    /// </summary>
    public enum Field
    {
        Default = -1,
        Text = 2,
        FileName,
        CoordX,
        CoordY,
        ScaleX,
        ScaleY,

        Max,
    }

    private MultLang()
    {
        m_TxtDataDic = new IDictionary[2];
        m_PicDataDic = new IDictionary[2];
    }

    private static LangType st_UsingLangType { get { return NowLangType; } }
    private static MultLang _instance = new MultLang();
    public static MultLang Instance
    {
        get
        {
            return _instance;
        }
    }

    private bool m_bIsTxtReady = false;
    public static bool IsTxtReady
    {
        get
        {
            return _instance.m_bIsTxtReady;
        }
    }

    private bool m_bIsPicReady = false;
    public static bool IsPicReady
    {
        get
        {
            return _instance.m_bIsPicReady;
        }
    }

    /// <summary>
    /// Casts LanguageCtrl's enum by its integer value, so both enums must keep the same ordering
    /// for lookups keyed by LangType to match.
    /// </summary>
    public static LangType NowLangType
    {
        get
        {
            return (LangType)LanguageCtrl.Instance._LanguageType;
        }
    }

    /// <summary>
    /// Kept separate from NowLangType; SetLabel decides the font style from this value, not from
    /// the current language.
    /// </summary>
    private static LangType st_OnLoadLangType = LangType.Default;
    public static LangType OnLoadLangType
    {
        get
        {
            return st_OnLoadLangType;
        }
        set
        {
            if (st_OnLoadLangType != value)
                st_OnLoadLangType = value;
        }
    }

    #region IsXXXReady
    public static bool IsMachinePicReady(MultLangSet vMultLangSet)
    {
        int iMultLangSetID = (int)vMultLangSet;
        // True only when the set value is 0 or 1 and that picture slot has been filled; the range
        // test keeps negative or larger values from indexing the array.
        if ((-1 < (int)vMultLangSet && iMultLangSetID < 2) && _instance.m_PicDataDic != null && iMultLangSetID < _instance.m_PicDataDic.Length && _instance.m_PicDataDic[iMultLangSetID] != null)
        {
            return true;
        }
        return false;
    }

    public static bool IsMachineTxtReady(MultLangSet vMultLangSet)
    {
        int iMultLangSetID = (int)vMultLangSet;
        if ((-1 < (int)vMultLangSet && iMultLangSetID < 2) && _instance.m_TxtDataDic != null && iMultLangSetID < _instance.m_TxtDataDic.Length && _instance.m_TxtDataDic[iMultLangSetID] != null)
        {
            return true;
        }
        return false;
    }
    #endregion IsXXXReady

    public static bool IsChinese()
    {
        // Traditional and simplified Chinese both count as Chinese.
        return st_UsingLangType == LangType.zh_Hant || st_UsingLangType == LangType.zh_Hans;
    }

    public static bool IsEnglish()
    {
        return st_UsingLangType == LangType.en;
    }
    
    public static bool IsThai()
    {
        return st_UsingLangType == LangType.TH;
    }

    public static bool IsJapanese()
    {
        return st_UsingLangType == LangType.JA;
    }

    public static bool IsIndonesia()
    {
        return st_UsingLangType == LangType.ID;
    }

    #region widget

    #region SetLabel

    /// <summary>
    /// ※※※※※language default※※※※※
    /// </summary>
    /// <param name="widget"></param>
    /// <param name="vTxt"></param>
    public static void SetLabel(UIWidget widget, Txt vTxt)
    {
        if (widget == null)
        {
            return;
        }
        // A missing entry makes GetText return null, which is then written to the label as its
        // text.
        SetLabel(widget, GetText(vTxt));
    }

    public static void SetLabel(UIWidget widget, MultLangSet vSet, int iIndex)
    {
        if (widget == null)
        {
            return;
        }
        SetLabel(widget, GetText(vSet, iIndex));
    }

    public static void SetLabel(UIWidget widget, MultLangSet vSet, Txt vTxt)
    {
        if (widget == null)
        {
            return;
        }
        SetLabel(widget, GetText(vSet, vTxt));
    }

    public static void SetLabel(UIWidget widget, string sText)
    {
        if (widget == null)
        {
            return;
        }
        {
            // Widgets without a UILabel component are left untouched.
            UILabel label = widget.GetComponent<UILabel>();

            if (label != null)
            {
                label.text = sText;

                if (label.useFloatSpacing)
                {
                    // For any loading language other than en or TH, the label is forced to
                    // FontStyle.Normal, so bold or italic styles set in the editor survive only
                    // for those two languages.
                    if (OnLoadLangType != LangType.en && OnLoadLangType != LangType.TH)
                    {
                        label.fontStyle = FontStyle.Normal;
                    }
                }
                else
                {
                    if (OnLoadLangType != LangType.en && OnLoadLangType != LangType.TH)
                    {
                        label.fontStyle = FontStyle.Normal;
                    }
                }
            }
        }
    }
    #endregion SetLabel

    #region SetWidgetPos
    //Use GameObject

    /// <summary>
    /// ※※※※※language default※※※※※
    /// </summary>
    /// <param name="label"></param>
    /// <param name="newPos"></param>
    public static bool SetWidgetPos(GameObject label, Vector2 newPos)
    {
        _SetWidgetPos(label, newPos);
        return true;
    }

    //txt-widget-coord-x | txt-widget-coord-y
    public static bool SetWidgetPos(GameObject label, MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        Vector2 newPos;
        // The position comes from the CoordX and CoordY fields of entry iIndex. When the set, the
        // entry or either field is missing, the widget stays where it is and false is returned.
        bool bNeedToNewPos = _GetVector(vSet, vWidgetType, iIndex.ToString(), VectorType.Coord, out newPos);
        if (bNeedToNewPos)
        {
            _SetWidgetPos(label, newPos);
            return true;
        }
        return false;
    }

    //Use UIWidget
    public static bool SetWidgetPos(UIWidget widget, MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        // widget is dereferenced here, so a null widget throws NullReferenceException instead of
        // returning false.
        return SetWidgetPos(widget.gameObject, vSet, vWidgetType, iIndex);
    }

    private static void _SetWidgetPos(GameObject label, Vector2 vec2Pos)
    {
        if (label == null) return;

        Vector3 vec3Scale = label.transform.localPosition;
        // Only x and y come from the table; the local z is kept.
        label.transform.localPosition = new Vector3(vec2Pos.x, vec2Pos.y, vec3Scale.z);
    }
    #endregion SetWidgetPos

    #region SetWidgetSize
    //Use GameObject

    //txt-widget-scale-x | txt-widget-scale-y
    public static bool SetWidgetSize(GameObject label, MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        Vector2 newSize;
        bool bNeedToNewSize = _GetVector(vSet, vWidgetType, iIndex.ToString(), VectorType.Scale, out newSize);
        if (bNeedToNewSize)
        {
            _SetWidgetSize(label, newSize);

            return true;
        }
        return false;
    }

    //Use UIWidget
    public static bool SetWidgetSize(UIWidget label, MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        return SetWidgetSize(label.gameObject, vSet, vWidgetType, iIndex);
    }

    //Final call
    private static void _SetWidgetSize(GameObject label, Vector2 vec2Size)
    {
        if (label == null) return;

        Vector3 vec3Scale = label.transform.localScale;
        // Only x and y come from the table; the z scale is kept.
        label.transform.localScale = new Vector3(vec2Size.x, vec2Size.y, vec3Scale.z);
    }

    /// <summary>
    /// ※※※※※language default※※※※※
    /// </summary>
    /// <param name="label"></param>
    /// <param name="vec2Size"></param>
    public static void SetWidgetSize(GameObject label, Vector2 vec2Size)
    {
        if (label == null) return;

        _SetWidgetSize(label, vec2Size);
    }
    #endregion SetWidgetSize

    #region GetText
    /// <summary>
    /// ※※※※※language default※※※※※
    /// </summary>
    /// <param name="vTxt"></param>
    /// <returns></returns>
    public static string GetText(Txt vTxt)
    {
        int iTxtIndex = (int)vTxt;
        string sIndex = iTxtIndex.ToString();
        // Always reads the Comm set, so it returns null until that set's text table is loaded.
        return _GetText(MultLangSet.Comm, sIndex);
    }

    //txt-text-0-txt
    public static string GetText(MultLangSet vSet, Txt vTxt)
    {
        int iTxtIndex = (int)vTxt;
        string sIndex = iTxtIndex.ToString();
        return _GetText(vSet, sIndex);
    }

    //txt-text-0-txt
    public static string GetText(MultLangSet vSet, int iIndex)
    {
        string sIndex = iIndex.ToString();
        return _GetText(vSet, sIndex);
    }
    /// <summary>
    /// Looks up table[set][index]["Text"]; e.g. set Comm with index "12" reads the "Text" value of
    /// entry "12". Non-string values are converted with Convert.ToString, and null is returned if
    /// any level is missing.
    /// </summary>
    private static string _GetText(MultLangSet vSet, string sIndex)
    {
        int iSet = (int)vSet;
        Field vField = Field.Text;
        string sField = vField.ToString();
        // The entry must itself be a dictionary; an index that maps to a plain value yields null.
        if (_instance.m_TxtDataDic != null && iSet < _instance.m_TxtDataDic.Length && _instance.m_TxtDataDic[iSet] != null &&
            _instance.m_TxtDataDic[iSet].Contains(sIndex) && _instance.m_TxtDataDic[iSet][sIndex] is IDictionary)
        {
            IDictionary idList = ((IDictionary)_instance.m_TxtDataDic[iSet][sIndex]);
            if (idList.Contains(sField))
            {
                return Convert.ToString(idList[sField]);
            }
        }
        return null;
    }
    #endregion GetText
    #endregion widget
    public void Init()
    {
    }

    /// <summary>
    /// Replaces the whole slot for the set, so loading the same set twice keeps only the latest
    /// file. The set value is used directly as the array index, so it must be 0 or 1. Returns false
    /// when the asset is null, the widget type is neither Label nor Picture, or the JSON root is
    /// not an object.
    /// </summary>
    public static bool SetTextData(
        MultLangSet vMultLangSet,
        TextAsset textData,
        WidgetType vWidgetType
        )
    {
        IDictionary[] vWhich = null;
        if (vWidgetType == WidgetType.Label) {
            vWhich = _instance.m_TxtDataDic;
        }
        else if (vWidgetType == WidgetType.Picture) {
            vWhich = _instance.m_PicDataDic;
        }

        if (textData != null && vWhich != null)
        {
            string jsonString = textData.text;
            // MiniJSON returns JSON objects as nested IDictionary values, which every lookup in
            // this class depends on.
            object objData = MiniJSON.Json.Deserialize(jsonString);
            if (objData is IDictionary)
            {
                vWhich[(int)vMultLangSet] = (IDictionary)objData;
                return true;
            }
            return false;
        }
        return false;
    }
}
