// Stand-in for the IMGUI widget library (GUIWidget_Window): OnGUIDebug only holds a field of it; no drawing.
public class GUIWidget_Window
{
}
