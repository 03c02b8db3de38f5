/*
 * Holds one shared leaderboard JSON in a static instance; DownBarLeaderBoardWindow reads DataJS on
 * Start, and any caller can replace it through the setter.
 */
using UnityEngine;

public class DownBarLeaderBoardCtrl
{

    private JSON m_DataJS = new JSON();

    #region Singleton

    private static DownBarLeaderBoardCtrl _Instance = new DownBarLeaderBoardCtrl();

    public static DownBarLeaderBoardCtrl Instance
    {
        get
        {
            return DownBarLeaderBoardCtrl._Instance;
        }
    }

    #endregion

    public JSON DataJS
    {
        get
        {
            return m_DataJS;
        }
        set { m_DataJS = value; }
    }
}
