/*
 * Connects the game to a native Android host library. Named commands go out through
 * unityHandleCall with JSON text as parameters, and events come back through a function pointer
 * registered with the library. Native events reach the static EventCallbackHandler, which looks up
 * a GDKData entry by event name, parses the payload into a JSONClass if asked to, and calls the
 * stored handler. CreateGame builds the start-up JSON from user, sound, bet and recovery state and
 * marks the game as created; most command methods do nothing before that and again after
 * DestroyGame. InitEventCallback must run before handlers can receive any events.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Pairs an event handler with a flag that says whether its payload should be parsed as JSON before
/// the call.
/// </summary>
public class GDKData
{
    public GDKData(GDKData.HandleEventCallbackDelegate func, bool bIsJsonParse)
    {
        m_func = func;
        m_bIsJsonParse = bIsJsonParse;
    }
    /// <summary>
    /// Handlers receive the parsed object, which is empty when parsing is off, together with the
    /// raw payload string.
    /// </summary>
    public delegate void HandleEventCallbackDelegate(JSONClass values, string sValues);
    public HandleEventCallbackDelegate m_func;
    public bool m_bIsJsonParse;
}

public class GDKLink
{
    #region variable
    /// <summary>
    /// AOT-compiled Unity builds recognise this attribute by its name, so this local declaration is
    /// enough to mark EventCallbackHandler as callable from native code; the Type argument is
    /// accepted and ignored.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : System.Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    public delegate void EventCallbackDelegate(string eventName, string values);

    /// <summary>
    /// Set by CreateGame and cleared by DestroyGame; it gates the command methods.
    /// </summary>
    private bool m_bCreatedGame = false;
	private bool m_bIsRecovery = false;

    /// <summary>
    /// Local time at which CreateGame finished.
    /// </summary>
    public DateTime m_CreateGameEndDateTime = new DateTime();

    /// <summary>
    /// Static registry keyed by event name and shared by all GDKLink instances; each name holds one
    /// handler.
    /// </summary>
    private static Dictionary<string, GDKData> s_HandleEventDic = new Dictionary<string, GDKData>();
    #endregion variable

    #region dllimport
    [DllImport("crystax")]
    private static extern void crystaxInit();

    [DllImport("fmodex")]
    private static extern void fmodInit();

	/// <summary>
	/// Generic entry point: the name selects the native command and the parameters carry its JSON
	/// text; the returned pointer is read as a result string.
	/// </summary>
	[DllImport ("AndroidHostExtension")]
	private static extern IntPtr unityHandleCall(string name, string parameters);

	[DllImport ("AndroidHostExtension")]
	private static extern void unitySetEventCallbackFunction(IntPtr callbackFunction);
	
    [DllImport("log")]
    private static extern void logInit();

    [DllImport("z")]
    private static extern void zInit();
	
    [DllImport("GLESv2")]
    private static extern void glesInit();

    /// <summary>
    /// Gives the native render callback that RenderGame passes to GL.IssuePluginEvent.
    /// </summary>
    [DllImport("AndroidHostExtension")]
    private static extern IntPtr GetRenderEventFunc();
    #endregion dllimport

    private string UnityHandleCallWrapper(string name, string parameters)
	{
		// PtrToStringAnsi returns null when the native side gives back a null pointer.
		IntPtr resultPtr = unityHandleCall (name, parameters);
		string result = Marshal.PtrToStringAnsi (resultPtr);
		return result;	
	}		

    #region property
    public bool IsRecovery
    {
        get { return m_bIsRecovery; }
    }

    #endregion



    /// <summary>
    /// Held in a static field so that the delegate whose pointer is handed to native code stays
    /// reachable and is not garbage-collected.
    /// </summary>
    public static EventCallbackDelegate eventCallback = new EventCallbackDelegate(EventCallbackHandler);

    [MonoPInvokeCallback(typeof(EventCallbackDelegate))]
    public static void EventCallbackHandler(string eventName, string values)
    {
        Debug.Log("Got callback for event: " + eventName, Debug.PrintLevel.all);

        try
        {
            // Events whose name is not registered are only logged above and are otherwise ignored.
            if (s_HandleEventDic.ContainsKey(eventName))
            {
                JSONClass jsonObject = new JSONClass();
                if (s_HandleEventDic[eventName].m_bIsJsonParse)
                {
                    // The cast fails when the payload's root is not a JSON object, for example an
                    // array; that failure and parse errors are caught and logged below instead of
                    // going back to native code.
                    jsonObject = (JSONClass)JSONNode.Parse(values);
                }

                if (s_HandleEventDic[eventName].m_func != null)
                {
                    s_HandleEventDic[eventName].m_func(jsonObject, values);
                    Debug.Log("Got callback for event: " + eventName + " end", Debug.PrintLevel.all);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
    public static void AddCallBackEvent(string eventName, GDKData.HandleEventCallbackDelegate func, bool bIsParse = true)
    {
        GDKData gdkData = new GDKData(func,bIsParse);
        // Dictionary.Add throws ArgumentException if the name is already registered, so remove the
        // old entry first to replace a handler.
        s_HandleEventDic.Add(eventName, gdkData);
    }
    public static void RemoveCallBackEvent(string eventName)
    {
        // Removing a name that is not registered does nothing.
        s_HandleEventDic.Remove(eventName);
    }


	public static void ClearRecovery()
	{
		// Not gated by m_bCreatedGame, so it can be sent at any time.
		unityHandleCall("clearRecoveryData", string.Empty);
	}

    public void LoadLibs()
    {
        Debug.Log("Loading Libs", Debug.PrintLevel.all);
        // Each native init has its own try block, so a missing library or entry point is logged
        // without stopping the ones after it.
        try
        {
            logInit();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        try
        {
            zInit();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        try
        {
            glesInit();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        try
        {
            crystaxInit();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        try
        {
            fmodInit();        
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    public void InitEventCallback()
    {
        Debug.Log("InitEventCallback", Debug.PrintLevel.all);
        // Must run before any event can reach handlers; handlers can be registered with
        // AddCallBackEvent before or after this call.
        IntPtr ptrToCallback = Marshal.GetFunctionPointerForDelegate(eventCallback);
        unitySetEventCallbackFunction(ptrToCallback);
    }

	public void CreateGame(string sGameName, string[] searchPaths, string sRecoveryData)
	{
        UserData cUserData = UserData.Instance;

		string[] localeStrings = { "en-us", "zh-tw", "zh-cn"};

		string searchPathJson = string.Empty;
		// Joins the paths as quoted, comma-separated JSON strings; for example, paths a and b
		// become "a","b".
		for (int i = 0; i < searchPaths.Length; i++)
		{
			if (i > 0) 
			{
				searchPathJson += ","; 
			}
			searchPathJson += "\"" + searchPaths[i] + "\"";                
		}
		
		string json = string.Empty;
		json += "\"gameName\":\"" + sGameName + "\",";
		json += "\"paths\":["+ searchPathJson + "],";
		// Indexed by MultLang.NowLangType for values 0 to 2; any larger value falls back to the
		// index of LangType.en.
		json += "\"locale\":\"" + localeStrings[(int)(((int)MultLang.NowLangType <= 2) ? MultLang.NowLangType : MultLang.LangType.en)] + "\",";
		json += "\"gameWidth\":" + (uint)Screen.width + ",";
		json += "\"gameHeight\":" + (uint)Screen.height + ",";
		json += "\"gameX\":" + 0 + ",";
		json += "\"gameY\":" + 0 + ",";

        json += "\"balance\":" + cUserData.m_dCoinNum + ",";

        // bool.ToString gives True or False, so the text is lower-cased to form JSON literals;
        // muted is the inverse of the sound switch.
        json += "\"muted\":" + (!SoundCtrl.Instance.SoundSwitch).ToString().ToLower() + ",";
		json += "\"volume\":1,";
		json += "\"currency\":\"Yen\",";
		json += "\"localServer\":true,";
		json += "\"optionalAssetsAvailable\":true,";
		json += "\"minBetLevel\":" + 0 + ",";
		// Read from s_MachineBetList here, before the recovery branch below may rebuild that list.
		json += "\"maxBetLevel\":" + (DragonCtrl.s_MachineBetList.Count - 1) + ",";
		json += "\"recoveryRetries\":" + ArgsCtrl.Instance.m_iRecoveryRetryCount + ",";
		json += "\"recoveryFileLocation\":\"" + UserData.Instance.m_sRecoveryFolder + "\",";
        json += "\"playerId\":\"" + cUserData.m_sArkID + "\",";

        UserData userData = UserData.Instance;
        string sBeginTime = userData.GetRecoveryString(DragonCtrl.s_sNowMachineName, MachineRecord.RoundStarted);
        string sEndTime = userData.GetRecoveryString(DragonCtrl.s_sNowMachineName, MachineRecord.RoundEnded);
        string bets = string.Empty;
        string sessionID = string.Empty;
        int betIndex = 0;

        // A round with a recorded start but no recorded end is resumed, reusing its saved session
        // ID and bets; betIndex stays 0 in that case.
        if ((!string.IsNullOrEmpty(sBeginTime)) && (string.IsNullOrEmpty(sEndTime)))
        {
            sessionID = userData.GetRecoveryString(DragonCtrl.s_sNowMachineName, MachineRecord.RoundSessionID);
            bets = userData.GetRecoveryString(DragonCtrl.s_sNowMachineName, MachineRecord.RoundBets);

            char[] sep = { ',' };
            string[] sData = bets.Split(sep);
            int[] arBetsLibeBet = BaseFunc.ConvertStrArytoIntAry(sData);
            int iLastBet = 0;
            DragonCtrl.s_MachineBetList.Clear();
            // Each saved line bet is matched against s_AllBetList, searching forward from just
            // after the previous match, so order is kept and each entry is used at most once; for
            // example, saved bets 10,20 against line bets [5,10,20,50] select indices 1 and 2.
            // Values with no match are skipped.
            for (int i = 0; i < arBetsLibeBet.Length; i++)
            {
                for (int y = iLastBet; y < DragonCtrl.s_AllBetList.Count; y++)
                {
                    if (arBetsLibeBet[i] == DragonCtrl.s_AllBetList[y].m_iLineBet)
                    {
                        DragonCtrl.s_MachineBetList.Add(DragonCtrl.s_AllBetList[y]);
                        iLastBet = y + 1;
                        break;
                    }
                }
            }
        }
        else
        {
            sessionID = DragonCtrl.s_sDALVEREXSessionID;

            for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; i++)
            {
                if (DragonCtrl.s_iInitBetID == DragonCtrl.s_MachineBetList[i].m_iID)
                {
                    // Takes the index of the entry whose ID matches s_iInitBetID; with no match it
                    // stays 0, and with several matches the last one wins.
                    betIndex = i;
                }
                if (i > 0)
                {
                    bets += ",";
                }
                bets += DragonCtrl.s_MachineBetList[i].m_iLineBet;
            }

            // Saved so that an interrupted round can restore the same bet list through the branch
            // above.
            UserData.Instance.SetRecoveryString(DragonCtrl.s_sNowMachineName, MachineRecord.RoundBets, bets);
        }

        json += "\"bets\":["+ bets + "],";
        json += "\"betIndex\":" + betIndex + ",";
        json += "\"sessionId\":\"" + sessionID + "\",";
        // Last field, so it has no trailing comma; the whole object is wrapped as a one-element
        // JSON array below.
        json += "\"initialRoundToken\":" + DragonCtrl.s_iDALVEREXInitToken + string.Empty;

		string nativeInput = "[{" + json + "}]";

        try
		{
			Debug.Log("MethonC createGame: " + nativeInput, Debug.PrintLevel.all);
			unityHandleCall("createGame", nativeInput);
		}
		catch (Exception ex)
		{
			Debug.Log("Game err: " + ex.ToString(), Debug.PrintLevel.all);
		}

        // These run whether or not the native call threw, so the command methods become active
        // even after a failed createGame.
        m_CreateGameEndDateTime = DateTime.Now;
		m_bCreatedGame = true;

		Debug.Log("Game Created", Debug.PrintLevel.all);
	}

	public void RenderGame()
	{
        try
        {
            // Asks Unity's render thread to call the native render function with event ID 1;
            // InvalidateState then makes Unity reset its cached graphics state, which the plugin
            // may have changed.
            GL.IssuePluginEvent(GetRenderEventFunc(), 1);
            GL.InvalidateState();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
	}

	public void UpdateBalance(double newBalance)
	{
		// Like the other guarded commands, this one is silently dropped until CreateGame has run.
		if(!m_bCreatedGame)
			return;
		
		Debug.Log("MethonC UpdateBalance(" + newBalance + ")", Debug.PrintLevel.all); 
		
		JSONArray parameters = new JSONArray();
		parameters.Add(new JSONData(newBalance));
		
		unityHandleCall("setBalance", parameters.ToString());
	}
		
	public void SpinRequested()
	{
		if(!m_bCreatedGame)
			return;
		
		Debug.Log("MethonC SpinRequested()", Debug.PrintLevel.all);

		unityHandleCall("spin", string.Empty);
	}		
		
		
	public void IncrementBetIndex()
	{
		if(!m_bCreatedGame)
			return;
		
		Debug.Log("MethonC IncrementBetIndex()", Debug.PrintLevel.all);
		
		unityHandleCall("incrementBet", string.Empty);
	}
	
	public void DecrementBetIndex()
	{
		if(!m_bCreatedGame)
			return;
		
		Debug.Log("MethonC DecrementBetIndex()", Debug.PrintLevel.all);
		
		unityHandleCall("decrementBet", string.Empty);
	}

	public void SetBetIndex(int betIndex)
	{
		if(!m_bCreatedGame)
			return;
		
		Debug.Log("MethonC SetBetIndex(" + betIndex + ")", Debug.PrintLevel.all);
		
		JSONArray parameters = new JSONArray();
		parameters.Add(new JSONData(betIndex));
		
		unityHandleCall("setBet", parameters.ToString());
	}		
		
	public void OnClick(float xPos, float yPos)
	{
        if (!m_bCreatedGame)
        {
            return;
        }
		
		JSONArray parameters = new JSONArray();
		JSONClass touchObject = new JSONClass();
		touchObject["id"] = new JSONData(0);
		touchObject["x"] = new JSONData(xPos);
		// Flips y because Unity's screen origin is at the bottom left; for example, height 1080
		// and yPos 100 send 980. The touch ID is always 0.
		touchObject["y"] = new JSONData(Screen.height - yPos);
		parameters.Add(touchObject);
		
		// A click is sent as a start touch and an end touch at the same point, with no move
		// between them.
		unityHandleCall("startTouch", parameters.ToString());
		unityHandleCall("endTouch", parameters.ToString());
	}

	public void OnStartTouch(float xPos, float yPos)
	{
        if (!m_bCreatedGame)
        {
            return;
        }

		JSONArray parameters = new JSONArray();
		JSONClass touchObject = new JSONClass();
		touchObject["id"] = new JSONData(0);
		touchObject["x"] = new JSONData(xPos);
		touchObject["y"] = new JSONData(Screen.height - yPos);
		parameters.Add(touchObject);
		
		unityHandleCall("startTouch", parameters.ToString());
	}

	public void OnEndTouch(float xPos, float yPos)
	{
        if (!m_bCreatedGame)
        {
            return;
        }

		JSONArray parameters = new JSONArray();
		JSONClass touchObject = new JSONClass();
		touchObject["id"] = new JSONData(0);
		touchObject["x"] = new JSONData(xPos);
		touchObject["y"] = new JSONData(Screen.height - yPos);
		parameters.Add(touchObject);
		
		unityHandleCall("endTouch", parameters.ToString());
	}

    public void SetEnabled(bool isEnable)
	{
        if (!m_bCreatedGame)
        {
            return;
        }
		
        // Unlike UpdateBalance, SetVolume and the other plain setters, this call catches and logs
        // native failures.
        try
        {
            Debug.Log("MethonC SetEnabled(" + isEnable + ")", Debug.PrintLevel.all);

            JSONArray parameters = new JSONArray();
            parameters.Add(new JSONData(isEnable));

            unityHandleCall("setEnabled", parameters.ToString());
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
	}
		
	public void SetVolume(double dVolume)
	{
        if (!m_bCreatedGame)
        {
            return;
        }

		Debug.Log("MethonC SetVolume(" + dVolume + ")", Debug.PrintLevel.all); 
		
		JSONArray parameters = new JSONArray();
		parameters.Add(new JSONData(dVolume));
		
		unityHandleCall("setVolume", parameters.ToString());
	}
		
	public void SetOptionalAssetsAvailable(bool isAssetsAvailable)
	{
        if (!m_bCreatedGame)
        {
            return;
        }

        Debug.Log("MethonC SetOptionalAssetsAvailable(" + isAssetsAvailable + ")", Debug.PrintLevel.all);
		
		JSONArray parameters = new JSONArray();
		parameters.Add(new JSONData(isAssetsAvailable));
		
		unityHandleCall("setOptionalAssetsAvailable", parameters.ToString());
	}
		
	public void SetMuted(bool isMute)
	{
        if (!m_bCreatedGame)
        {
            return;
        }

        Debug.Log("MethonC SetMuted(" + isMute + ")", Debug.PrintLevel.all);
		
		JSONArray parameters = new JSONArray();
		parameters.Add(new JSONData(isMute));
		
		unityHandleCall("setMuted", parameters.ToString());
	}
		
	public void SetPaused(bool isPause)
	{
        if (!m_bCreatedGame)
        {
            return;
        }

        Debug.Log("MethonC SetPaused(" + isPause + ")", Debug.PrintLevel.all);

        JSONArray parameters = new JSONArray();
        parameters.Add(new JSONData(isPause));

        unityHandleCall("setPaused", parameters.ToString());
	}		

	public void MoveTouch(float xPos, float yPos)
	{
        if (!m_bCreatedGame)
        {
            return;
        }
		
		JSONArray parameters = new JSONArray();
		JSONClass touchObject = new JSONClass();
		touchObject["id"] = new JSONData(0);
		touchObject["x"] = new JSONData(xPos);
		touchObject["y"] = new JSONData(Screen.height - yPos);
		parameters.Add(touchObject);
		// Uses the same flipped y coordinate and fixed touch ID as the start and end touch
		// methods.
		unityHandleCall("moveTouch", parameters.ToString());
	}		

	public void MaxBet()
	{
        if (!m_bCreatedGame)
        {
            return;
        }

        Debug.Log("MethonC MaxBet()", Debug.PrintLevel.all);
		
		unityHandleCall("maxBet", string.Empty);
	}

	public void NotifyAutoPlay(bool isNotify)
	{
        if (!m_bCreatedGame)
        {
            return;
        }
		
		Debug.Log("MethonC NotifyAutoPlay(" + isNotify +")", Debug.PrintLevel.all);
		
		JSONArray parameters = new JSONArray();
		parameters.Add( new JSONData(isNotify));
        try
        {
		    unityHandleCall("notifyAutoPlay", parameters.ToString());		
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString()); 
        }
	}

	public string GetDeviceName()
	{
		// The getters below are not gated by m_bCreatedGame and return the native string
		// unchanged, which may be null.
		Debug.Log("MethonC GetDeviceName()", Debug.PrintLevel.all);		
		
		string deviceNameStr = UnityHandleCallWrapper("getDeviceName", string.Empty);
		
		Debug.Log("MethonC GetDeviceName = " + deviceNameStr, Debug.PrintLevel.all);
		return deviceNameStr;
	}

	public string GetDeviceType()
	{
		Debug.Log("MethonC GetDeviceType()", Debug.PrintLevel.all);
		
        string deviceNameStr = UnityHandleCallWrapper("getDeviceType", string.Empty);
		
		Debug.Log("MethonC GetDeviceType = " + deviceNameStr, Debug.PrintLevel.all);
		return deviceNameStr;
	}

	public string GetSystemInfo()
	{
		Debug.Log("MethonC GetSystemInfo()", Debug.PrintLevel.all);
		
        string systemInfoStr = UnityHandleCallWrapper("getSystemInfo", string.Empty);
		
		Debug.Log("MethonC GetSystemInfo = " + systemInfoStr, Debug.PrintLevel.all);
		return systemInfoStr;
	}

	public string GetGames()
	{
		Debug.Log("MethonC GetGames()", Debug.PrintLevel.all);		
	
        string gamesStr = UnityHandleCallWrapper("getGames", string.Empty);
		
		Debug.Log("MethonC GetGames = " + gamesStr, Debug.PrintLevel.all);		
		return gamesStr;
	}

	public string GetFunctionList()
	{
		Debug.Log("MethonC GetFunctionList()", Debug.PrintLevel.all);		
		
        string functionListStr = UnityHandleCallWrapper("getFunctionList", string.Empty);
		
		Debug.Log("MethonC GetFunctionList = " + functionListStr, Debug.PrintLevel.all);
		return functionListStr;
	}

	public void HandleInvokeServiceResponse(string responseData)
	{
		// Passes the response text through unchanged, with no m_bCreatedGame check and no JSON
		// wrapping.
		unityHandleCall("onResponse", responseData);
	}		

	public void DestroyGame()
	{
		// Cleared before the native call, so commands issued from here on are dropped even if
		// destroyGame fails.
		m_bCreatedGame = false;
		
		Debug.Log("MethonC DestroyGame()", Debug.PrintLevel.all);

		unityHandleCall("destroyGame", string.Empty);
	}
}
