using UnityEngine;

/// <summary>
/// The screen orientation the game runs in. The lobby and most scenes are landscape; vertical
/// machines switch to portrait and leaving them switches back.
/// </summary>
public class ScreenCtrl
{
    private static ScreenCtrl s_Instance = null;
    public static ScreenCtrl Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ScreenCtrl();
            }
            return s_Instance;
        }
    }

    private ScreenOrientation m_AppOrientation = ScreenOrientation.LandscapeLeft;

    /// <summary>The orientation the game asked for last.</summary>
    public ScreenOrientation AppOrientation { get { return m_AppOrientation; } }

    /// <summary>The orientation the screen is in now.</summary>
    public ScreenOrientation ScreenViewOrientation { get { return Screen.orientation; } }

    public bool IsScreenPortrait
    {
        get { return m_AppOrientation == ScreenOrientation.Portrait || m_AppOrientation == ScreenOrientation.PortraitUpsideDown; }
    }

    public bool IsScreenLandscape
    {
        get { return !IsScreenPortrait; }
    }

    public void ScreenLandscape(bool bForce)
    {
        m_AppOrientation = ScreenOrientation.LandscapeLeft;
        if (bForce || Screen.orientation != ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public void ScreenPortrait(bool bForce)
    {
        m_AppOrientation = ScreenOrientation.Portrait;
        if (bForce || Screen.orientation != ScreenOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }

    /// <summary>Puts the screen in the orientation of the scene about to run and returns it: every
    /// scene but a machine is landscape; a machine keeps the orientation its loader chose.</summary>
    public ScreenOrientation CheckScreenForce(SceneState state, string sMachineID = "")
    {
        if (state != SceneState.Machine || string.IsNullOrEmpty(sMachineID))
        {
            if (IsScreenPortrait)
            {
                ScreenLandscape(true);
            }
        }
        return m_AppOrientation;
    }
}
