/*
 * Bridges the scene to a native game library reached through a GDKLink instance. Awake stores
 * asset paths and loads the libraries. It then registers the event callback, logs the function
 * list and copies SettingCtrl values into strings; each of these three steps is wrapped so a
 * failure is logged and Awake continues. HandleStartGame creates a game from the unzipped assets,
 * directly or after the coroutine's delay. While gameStarted is set, RenderGame runs after each
 * camera render, and the game is destroyed with the component. Once SetEnable turns it on, Update
 * forwards touches to the library.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class Render : MonoBehaviour
{
    /// <summary>
    /// Callback shapes for SetButton's optional actions.
    /// </summary>
    public delegate string FuncGetString();
    public delegate void FuncPassByBool(bool bIsBool);
    public delegate void FuncPassByDouble(double dDouble);

    private static Render s_monoRef;
    public static Render MonoRef
    {
        get { return s_monoRef; }
    }

    public GDKLink instance;

    /// <summary>
    /// Gates touch forwarding in Update; it starts false, so no touches reach the library until
    /// this is called with true.
    /// </summary>
    public void SetEnable( bool bIsEnable )
    {
        m_bIsEnable = bIsEnable;
        Debug.LogError( "SetEnable: " + m_bIsEnable );
    }

    void Awake()
    {
        Debug.Log( "Render Awake Start", Debug.PrintLevel.all );

        s_monoRef = this;

		// Both are static; HandleStartGame builds its search paths from the unzipped root.
		m_sAssetsRootPath = Downloader.GetLocalPath( Downloader.FileType.AllaVexsZip, "" );
        m_sUpzipAssetsRootPath = Downloader.GetLocalPath(Downloader.FileType.AllaVexs, "");

        Screen.fullScreen = true;

        labelStyle.border.left = 30;
        labelStyle.border.right = 30;
        labelStyle.border.top = 30;
        labelStyle.border.bottom = 30;
        labelStyle.alignment = TextAnchor.MiddleCenter;
        labelStyle.normal.textColor = Color.white;
        labelStyle.fontSize = 50;

        Debug.Log( "*** Data Path: " + Application.dataPath, Debug.PrintLevel.all );
        Debug.Log( "*** Persistent Data Path: " + Application.persistentDataPath, Debug.PrintLevel.all );

        // A fresh GDKLink is created here, replacing any value assigned to the public field before
        // Awake.
        instance = new GDKLink();

        // load the necessary dynamic libraries, must be called once prior to any other calls.
        instance.LoadLibs();

        // initialize your event callback handler as early as possible, right after loading the libraries.
        try
        {
            instance.InitEventCallback();
        }
        catch( System.Exception e )
        {
            Debug.LogError( e.ToString() );
        }

        // printout the available functions, mostly for debugging purpose.
        try
        {
            string functionList = instance.GetFunctionList();

            // do string search for the available functions:
            JSONNode functionListJSON = JSONNode.Parse( functionList );

            Debug.Log( "Available Functions: " + functionListJSON.ToString(), Debug.PrintLevel.all );
        }
        catch( System.Exception e )
        {
            Debug.LogError( e.ToString() );
        }

        // Copying settings is guarded too, so Awake still reaches its end log if SettingCtrl
        // fails.
        try
        {
            InitMember();
        }
        catch( System.Exception e )
        {
            Debug.LogError( e.ToString() );
        }

        Debug.Log( "Render Awake End", Debug.PrintLevel.all );
    }

    void Start()
    {
        Debug.Log( "Render Start Start", Debug.PrintLevel.all );
        Debug.Log("DragonCtrl.s_NowMachineFeverState: " + DragonCtrl.s_NowMachineFeverState, Debug.PrintLevel.all);
        Debug.Log("DragonCtrl.s_snCubeRecoveryData: " + DragonCtrl.s_snCubeRecoveryData, Debug.PrintLevel.all);

        Debug.Log( "Render Start End", Debug.PrintLevel.all );
    }

    /// <summary>
    /// Calls SettingCtrl.SetMemberToVaild before reading, then snapshots each setting as a string
    /// once; later changes in SettingCtrl are not picked up.
    /// </summary>
    void InitMember()
    {
        SettingCtrl.SetMemberToVaild();
        m_sGameX = SettingCtrl.st_iGameX.ToString();
        m_sGameY = SettingCtrl.st_iGameY.ToString();
        m_sGameWidth = SettingCtrl.st_uiGameWidth.ToString();
        m_sGameHeight = SettingCtrl.st_uiGameHeight.ToString();
        m_sBalance = SettingCtrl.st_dBalance.ToString();
        m_sLocale = SettingCtrl.st_sLocale.ToString();
        m_sVolume = SettingCtrl.st_dVolume.ToString();
        m_sEnabled = SettingCtrl.st_bEnabled.ToString();
        m_sMuted = SettingCtrl.st_bMuted.ToString();
        m_sAssetsAvailable = SettingCtrl.st_bAssetsAvailable.ToString();
    }

#region Update
    private bool m_bIsEnable;
    /// <summary>
    /// Forwards at most one touch per frame: the first non-cancelled touch whose y is below 1280
    /// pixels from the screen bottom. Only Began and Ended phases are sent, but a moving or
    /// stationary touch still ends the scan. For example, a touch at y 1500 is skipped and a Began
    /// touch at y 400 after it is sent as a start touch.
    /// </summary>
    void Update()
    {
        if (!m_bIsEnable) return;

        foreach( Touch touch in Input.touches )
        {
            if( touch.phase != TouchPhase.Canceled )
            {
                if( touch.position.y < 1280.0f )
                {
                    if( touch.phase == TouchPhase.Began )
                    {
                        instance.OnStartTouch( touch.position.x, touch.position.y );

                    }
                    else if( touch.phase == TouchPhase.Ended )
                    {
                        instance.OnEndTouch( touch.position.x, touch.position.y );
                    }

                    break;
                }
            }
        }
    }
#endregion

    private void OnDestroy()
    {
        s_monoRef = null;

        // Called even when no game was started.
        HandleDestroyGame();
    }

    private bool gameStarted;
    private bool gameStartSoon;

    private int hwtX;

    /// <summary>
    /// Starts the game fDuring seconds after the call, resetting m_Timer and setting gameStartSoon
    /// 0.05 s before the start. With fDuring 0.1 it waits 0.05, sets the flag, then waits 0.05
    /// more. With fDuring at or below 0.05, the flag is set at once and the whole delay follows.
    /// </summary>
    public IEnumerator HandleStartGameWaitForSec( string sName, string sRecoveryData, float fDuring=0.1f )
    {
        float fShortInterval = 0.05f;
        if (fDuring > fShortInterval)
        {
            yield return new WaitForSeconds(fDuring- fShortInterval);
            m_Timer.Reset();
            gameStartSoon = true;
            yield return new WaitForSeconds(fShortInterval);
        }
        else
        {
            m_Timer.Reset();
            gameStartSoon = true;
            yield return new WaitForSeconds(fDuring);
        }

        HandleStartGame(sName, sRecoveryData);
    }

    public void HandleStartGame( string sName, string sRecoveryData )
    {
        Debug.Log( "HandleStartGame: " + sName + ", " + sRecoveryData, Debug.PrintLevel.all );

        // Every "_high" in the name is removed, so "X_high" and "X" load the same folder.
        sName = sName.Replace("_high", string.Empty);

        string pre_fix_path = "/" + sName;
        // Search paths in order: the game's own folder, then GAMES, then common, all under the
        // unzipped root.
        string[] paths = new string[] { m_sUpzipAssetsRootPath + pre_fix_path, m_sUpzipAssetsRootPath + "/GAMES", m_sUpzipAssetsRootPath + "/common" };

        try
        {
            instance.CreateGame( sName, paths, sRecoveryData );
        }
        catch( System.Exception e )
        {
            Debug.LogError( e.ToString() );
        }

        // Set after the try, so it is true even if CreateGame threw, and OnPostRender will call
        // RenderGame.
        gameStarted = true;
    }

#region ClickBtn
    private void HandleIncrementBet()
    {
        instance.IncrementBetIndex();
    }

    private void HandleDecrementBet()
    {
        instance.DecrementBetIndex();
    }

    private void HandleSetBet()
    {
        // m_iBetIndex is text; Convert.ToInt32 throws a FormatException if it is not a whole
        // number.
        instance.SetBetIndex(Convert.ToInt32(m_iBetIndex));
    }

    private void HandleDestroyGame()
    {
        instance.DestroyGame();
        gameStarted = false;
    }
#endregion

#region MemberValueCtrl
    private DateTimer m_Timer = new DateTimer();
    /// <summary>
    /// Draws one row of an OnGUI panel: a button at grid cell (iPosX, iPosY) with a label or text
    /// field beside it. Pressing the button toggles a Bool, parses sText for the numeric types,
    /// copies it for String or fetches it for GetString, calling the matching callback where one is
    /// given. The possibly changed value is returned, so the caller must store it.
    /// </summary>
    private object SetButton( string sBtnText, ref string sText, object obj, DataType dataTp, BtnFuncType funcTp, int iPosY, int iPosX, FuncPassByBool funcBool = null, FuncGetString stringFunc = null, FuncPassByDouble funcDouble = null, bool bIsLongBtn = false )
    {
        Rect CurRect = bIsLongBtn ? new Rect( baseLongRect ) : new Rect( baseRect );

        GUIStyle btn_str_style = new GUIStyle( GUI.skin.button );
        btn_str_style.fontSize = 25;
        GUIStyle txt_str_style = new GUIStyle( GUI.skin.textField );
        txt_str_style.fontSize = 25;
        txt_str_style.alignment = TextAnchor.MiddleCenter;

        // Each column holds a button and its field, hence the doubling. With width 150, spacing 15
        // and iPosX 1, x moves by 330, and the field then sits 165 further right.
        CurRect.x += (CurRect.width + buttonSpacing) * 2 * iPosX;
        CurRect.y += (CurRect.height + buttonSpacing) * iPosY;
        if( GUI.Button( CurRect, sBtnText, btn_str_style ) )
        {
            switch (dataTp)
            {
                case DataType.Bool:
                    // The new value is mirrored into sText so the label shows it.
                    obj = (bool)obj == true ? false : true;
                    sText = Convert.ToString(obj);
                    if( funcBool != null )
                    {
                        funcBool((bool)obj);
                    }
                    break;
                case DataType.Double:
                    // Parsing is not caught here; text that Convert cannot read throws out of
                    // SetButton.
                    obj = Convert.ToDouble(sText);
                    if( funcDouble != null )
                    {
                        funcDouble((double)obj);
                    }
                    break;
                case DataType.Int:
                    obj = Convert.ToInt32(sText);
                    break;
                case DataType.Uint:
                    obj = Convert.ToUInt32(sText);
                    break;
                case DataType.Long:
                    obj = Convert.ToInt64(sText);
                    break;
                case DataType.String:
                    obj = sText;
                    break;
                case DataType.GetString:
                    if( stringFunc != null )
                    {
                        sText = stringFunc();
                    }
                    else
                    {
                        Debug.LogError( "stringFunc == null" );
                    }
                    break;
                default:
                    Debug.LogError( "Error dataTp: " + dataTp );
                    break;
            }
        }
        CurRect.x += CurRect.width + buttonSpacing;

        switch (funcTp)
        {
            case BtnFuncType.Label:
                GUI.Label( CurRect, sText,  txt_str_style);
                break;
            case BtnFuncType.Text:
                // Text entry is capped at 25 characters.
                sText = GUI.TextField( CurRect, sText, 25, txt_str_style );
                break;
            default:
                Debug.LogError( "Error funcTp: " + funcTp );
                break;
        }

        return obj;
    }
#endregion
#region AllMemberValue

    
    /// <summary>
    /// Static, so they are shared by every Render; Awake sets both.
    /// </summary>
    private static string m_sAssetsRootPath = string.Empty;
    private static string m_sUpzipAssetsRootPath = string.Empty;

    private int m_iScriptIndex;
    private int m_iTimes;

    private string m_sTimes = string.Empty;
    private string m_iMinbetIndex = "0";
    private string m_iMaxbetIndex = "0";
    private string m_iBetIndex = "0";
    private string m_sClickWidth = string.Empty;
    private string m_sClickHeight = string.Empty;
    private string m_sLocale = string.Empty;
    private string m_sGameWidth = string.Empty;
    private string m_sGameHeight = string.Empty;
    private string m_sGameX = string.Empty;
    private string m_sGameY = string.Empty;
    private string m_sCurrency = string.Empty;
    private string m_sBalance = string.Empty;
    private string m_sAssetsAvailable = string.Empty;
    private string m_sEnabled = string.Empty;
    private string m_sNotifyAutoPlay = string.Empty;
    private string m_sMuted = string.Empty;
    private string m_sVolume = string.Empty;
    private string m_sDeviceName = string.Empty;
    private string m_sDeviceType = string.Empty;
    private string m_sSystemInfo = string.Empty;
    private string m_sFunctions = string.Empty;
    private string m_sGamess = string.Empty;

    private int centerx = Screen.width/2;
    private int buttonWidth = 150;
    private int buttonLongWidth = 500;
    private int buttonHeight = 50;
    private int buttonSpacing = 15;
    private int buttonY = 35;

    private Rect baseRect = new Rect();
    private Rect baseLongRect = new Rect();
    private GUIStyle labelStyle = new GUIStyle();
    

    /// <summary>
    /// Taken from NetCnct.Instance when the component is constructed, not when it awakes.
    /// </summary>
    public NetCnct net = NetCnct.Instance;
#endregion

    private bool moveRight = true;
    private void OnPreRender()
    {
        if (gameStarted)
        {
        }
    }

    /// <summary>
    /// Unity calls this only on components attached to a camera, after that camera renders; once a
    /// game is started it is drawn on each such call.
    /// </summary>
    private void OnPostRender()
    {
        if (gameStarted)
        {
            instance.RenderGame();
        }
    }

    /// <summary>
    /// The value is ignored; the balance is set to a fixed 1000000.
    /// </summary>
    public void sendGameReady( string value )
    {
        Debug.Log( "*** EVENT: sendGameReady", Debug.PrintLevel.all );

        // update funds:
        instance.UpdateBalance( 1000000 );
    }

    public void notifyEndOfGame( string value )
    {
        Debug.Log( "*** EVENT: notifyEndOfGame", Debug.PrintLevel.all );

        // Expects "win,balance", for example "50,1050"; any other number of parts is ignored.
        string[] data = value.Split(',');

        if( data.Length == 2 )
        {
            Debug.Log( "Win Amount: " + data[0] + ", Balance: " + data[1], Debug.PrintLevel.all );
        }
    }
}
