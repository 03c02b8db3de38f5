using UnityEngine;

/// <summary>
/// The older machines (ALLAVEX) name their text set per machine (ALLAVEX.MultLangSet). This
/// build keeps two tables: Comm for the lobby and Game for the machine now loaded, so a machine's
/// set reads the Game table and _Lobby the Comm table.
/// </summary>
public partial class MultLang
{
    static MultLangSet ToSet(ALLAVEX.MultLangSet vSet)
    {
        if (vSet == ALLAVEX.MultLangSet.Default)
            return MultLangSet.Default;
        return vSet == ALLAVEX.MultLangSet._Lobby ? MultLangSet.Comm : MultLangSet.Game;
    }

    public static LangType GetUsingLangType()
    {
        return st_UsingLangType;
    }

    public static bool IsMachinePicReady(ALLAVEX.MultLangSet vSet) { return IsMachinePicReady(ToSet(vSet)); }

    public static bool IsMachineTxtReady(ALLAVEX.MultLangSet vSet) { return IsMachineTxtReady(ToSet(vSet)); }

    public static string GetText(ALLAVEX.MultLangSet vSet, int iIndex) { return GetText(ToSet(vSet), iIndex); }

    public static bool SetWidgetPos(GameObject label, ALLAVEX.MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        return SetWidgetPos(label, ToSet(vSet), vWidgetType, iIndex);
    }

    public static bool SetWidgetPos(UIWidget widget, ALLAVEX.MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        return SetWidgetPos(widget.gameObject, ToSet(vSet), vWidgetType, iIndex);
    }

    public static bool SetWidgetSize(GameObject label, ALLAVEX.MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        return SetWidgetSize(label, ToSet(vSet), vWidgetType, iIndex);
    }

    public static bool SetWidgetSize(UIWidget label, ALLAVEX.MultLangSet vSet, WidgetType vWidgetType, int iIndex)
    {
        return SetWidgetSize(label.gameObject, ToSet(vSet), vWidgetType, iIndex);
    }
}
