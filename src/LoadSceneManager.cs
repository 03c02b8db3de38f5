/*
 * Singleton that switches Unity scenes and tracks the current, target and previous SceneState. The
 * enum overload of LoadScene first waits 0.1 seconds when the destination is Loading.
 * ProcessLoadScene then destroys machine host objects, records the states, and either loads a
 * scene by name or starts LoadSceneBundleAsync. That coroutine reads an asset bundle from local
 * storage and then loads the scene named for it. The string overload loads a scene by name and
 * adjusts screen orientation for a few names. A sceneLoaded handler, registered in the
 * constructor, reports each finished scene whose name matches a SceneState.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using Ark;

public class LoadSceneManager
{
    /// <summary>
    /// Receives the SceneState whose name equals the name of the scene that has just loaded.
    /// </summary>
    public delegate void SceneloadFinish(SceneState _SceneState);
    /// <summary>
    /// A plain delegate field, so assigning it replaces any earlier listener instead of adding to
    /// it.
    /// </summary>
    public SceneloadFinish OnSceneloadFinishNotify = null;
    /// <summary>
    /// Created when the type is first used, and its constructor subscribes to sceneLoaded at that
    /// point.
    /// </summary>
    private static LoadSceneManager m_instance = new LoadSceneManager();

    private bool m_bReadyEnterScene;

    /// <summary>
    /// Private, so m_instance is the only instance this class creates.
    /// </summary>
    private LoadSceneManager()
    {
        Debug.Log("RELEASE_MODE", Debug.PrintLevel.all);
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    public static LoadSceneManager Instance
    {
        get { return m_instance; }
    }

    #region 這兩個變數用在GameScript.cs的函式
    /// <summary>
    /// Set before a load starts, so during the sceneLoaded callback it already holds the new state.
    /// </summary>
    private SceneState m_NowState = SceneState.Login;
    public SceneState NowState
    {
        get { return m_NowState; }
    }
    /// <summary>
    /// The destination that a Loading scene should lead to; both LoadScene paths overwrite it.
    /// </summary>
    private SceneState m_TagetState = SceneState.Login;
    public SceneState TagetStatus
    {
        get { return m_TagetState; }
    }
    /// <summary>
    /// A Loading state is never recorded here: for Lobby, then Loading, then Machine, this stays
    /// Lobby after both steps.
    /// </summary>
    private SceneState m_LastState = SceneState.Login;
    public SceneState LastState
    {
        get { return m_LastState; }
    }
    /// <summary>
    /// Changes only the target; the current state and the loaded scene are untouched.
    /// </summary>
    public void SetTagetState(SceneState state)
    {
        m_TagetState = state;
    }
    #endregion

    /// <summary>
    /// Removes the sceneLoaded subscription if this instance is ever finalized.
    /// </summary>
    ~LoadSceneManager()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }
    private void OnLevelFinishedLoading(Scene _scene, LoadSceneMode mode)
    {
        // 若是即將進入機台
        if (m_NowState == SceneState.Machine)
        {
            string _sMachineKeyName = DragonCtrl.s_sNowMachineID;
            // When the GameData check for the current machine ID returns true, a landscape screen
            // is turned to portrait.
            if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostVerticalLayout(_sMachineKeyName))
            {
                // Either landscape check alone is enough to trigger the switch.
                if (ScreenCtrl.Instance.ScreenViewOrientation == ScreenOrientation.LandscapeLeft
                    || ScreenCtrl.Instance.IsScreenLandscape)
                {
                    ScreenCtrl.Instance.ScreenPortrait(true);
                }
            }
        }

        if (OnSceneloadFinishNotify != null)
        {
            try
            {
                // Compares each enum name with the scene name. A scene named "Lobby" reports
                // SceneState.Lobby, and a name with no match reports nothing. Exceptions thrown by
                // the listener are also caught here.
                foreach (SceneState item in System.Enum.GetValues(typeof(SceneState)))
                {
                    if (_scene.name == item.ToString())
                    {
                        OnSceneloadFinishNotify(item);
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
                Debug.LogError("Scene name cast error");
                
            }
            
        }
    }
    #region -----載入場景-----

    // 延遲讀取, 讓floating狀態的文字跑一下值.
    public void SetReadyEnterScene()
    {
        m_bReadyEnterScene = true;
    }

    /// <summary>
    /// The bool from ProcessLoadScene is discarded, so the caller has already received true even if
    /// the switch later fails.
    /// </summary>
    private IEnumerator LoadSceneCor(SceneState gotoScene, SceneState targetScene, bool bAsync, string sMachineID = "")
    {
        yield return new WaitForSeconds(0.1f);
        ProcessLoadScene(gotoScene, targetScene, bAsync, sMachineID);
    }

    private bool ProcessLoadScene(SceneState gotoScene, SceneState targetScene, bool bAsync, string sMachineID = "")
    {
        // Returns false without changing any state while Unity still reports a level loading.
        if (Application.isLoadingLevel)
            return false;

        // 網站log哪個場景的相關favor，這裡作修改
        try
        {
            // Device status is sent only when no loading scene is active and DragonCtrl is in a
            // lobby or machine state; any exception is logged so the switch continues.
            if (!LoadingHost.s_bIsLoadingScene)
            {
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY || DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY
                    || DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
                {
                    if (MonitorSys.MonoRef != null)
                    {
                        MonitorSys.MonoRef.SendDeviceStatusThisSec();
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        // 換場景時，要讓對應場景刪掉所有Unity 留下來的 Delegate 不然又會引發事件還殘留卻不能被觸發的BUG
        {
            // 不等於機台->機台
            if (m_NowState != SceneState.Machine && gotoScene == SceneState.Machine)
            {
                ;
            }
            else
            {
                // Destroy LastState
                // 入場用MachineHost.cs
                if (MachineHostEx.isMachineHostEx)
                {
                    // MachineHostEx takes precedence; the generic host is destroyed only when no
                    // MachineHostEx is present.
                    MachineHostEx.DestroyMachineHostEx();
                }
                // 退場用Machine****.cs
                else if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
                {
                    MachineHostGeneric.Instance.CallSelfDestroy();
                }
            }
        }

        {// 切換場景要移除Host類別
         // 再來才設置場景狀態
            if (m_NowState != SceneState.Loading)
            {
                m_LastState = m_NowState;
            }

            m_NowState = gotoScene;
            m_TagetState = targetScene;
        }

        // Enum name used for the plain load further down; SceneState.Lobby, for example, loads the
        // scene "Lobby".
        string sSceneName = m_NowState.ToString();
        Debug.LogError("sSceneName: " + sSceneName);

        List<string> m_sShouldBundleList = new List<string>();

        //--English---------
        switch (LanguageCtrl.Instance._LanguageType)
        {
            case LanguageCtrl.LanguageType.CHINESE_T:
                m_sShouldBundleList.Add("bundle_common_cht_atlas");
                break;

            case LanguageCtrl.LanguageType.CHINESE_S:
                m_sShouldBundleList.Add("bundle_common_cht(sim)_atlas");
                break;

            case LanguageCtrl.LanguageType.JP:
                m_sShouldBundleList.Add("bundle_common_jp_atlas");
                break;

            // Any language other than the three listed gets the US atlas bundle name.
            default:
                m_sShouldBundleList.Add("bundle_common_us_atlas");
                break;
        }

        // 機台
        {
            // Bundle cases apply only when current and target are equal. Going to Loading with
            // target Machine matches none of them, so the Loading scene is loaded by name.
            if ((m_NowState == SceneState.Machine && m_TagetState == SceneState.Machine)
                || (m_NowState == SceneState.Machine_Bonus && m_TagetState == SceneState.Machine_Bonus))
            {
                Debug.LogError("sMachineID: " + sMachineID);
                // Returns false without loading, but the state fields above already hold the new
                // values.
                if (string.IsNullOrEmpty(sMachineID))
                {
                    return false;
                }

                //縮小loading時間
                ArkUtility.StartAsync(LoadSceneBundleAsync(sMachineID, m_TagetState));

                // True only means the coroutine was started; load failures are handled inside
                // LoadSceneBundleAsync and never reach this caller.
                return true;
            }

            // PK
            if ((m_NowState == SceneState.PKTournament && m_TagetState == SceneState.PKTournament))
            {
                // 縮小loading時間
                ArkUtility.StartAsync(LoadSceneBundleAsync("pk_lobby", m_TagetState));

                return true;
            }

            // 即將開始
            if ((m_NowState == SceneState.GemGameMachine && m_TagetState == SceneState.GemGameMachine))
            {
                // The prefix is added before the empty check, so the check below never fails; an
                // empty id becomes just "dalverex".
                sMachineID = "dalverex" + sMachineID;
                Debug.LogError("sMachineID: " + sMachineID);
                if (string.IsNullOrEmpty(sMachineID))
                {
                    return false;
                }

                //  縮小loading時間
                ArkUtility.StartAsync(LoadSceneBundleAsync(sMachineID, m_TagetState));
                return true;
            }

            // 競技場
            if ((m_NowState == SceneState.Arena && m_TagetState == SceneState.Arena))
            {
                // 後續需要載入相關大廳相關bundle
                ArkUtility.StartAsync(LoadSceneBundleAsync("arena_lobby", m_TagetState));

                return true;
            }

            // 錦標賽
            if ((m_NowState == SceneState.TournamentCenter && m_TagetState == SceneState.TournamentCenter))
            {
                ArkUtility.StartAsync(LoadSceneBundleAsync("tour_center", m_TagetState));
                return true;
            }

            // 即將開始
            if ((m_NowState == SceneState.GameCenterLobby && m_TagetState == SceneState.GameCenterLobby))
            {
                ArkUtility.StartAsync(LoadSceneBundleAsync("game_center", m_TagetState));

                return true;
            }

            // 刮刮樂
            if ((m_NowState == SceneState.ScratchLotteryLobby && m_TagetState == SceneState.ScratchLotteryLobby))
            {
                ArkUtility.StartAsync(LoadSceneBundleAsync("scratch_lottery_lobby", m_TagetState));
                return true;
            }
                 
            if ((m_NowState == SceneState.FishHunterLobby && m_TagetState == SceneState.FishHunterLobby))
            {
                m_sShouldBundleList.AddRange(AstHandler.Instance.m_sCommonBundleKeyListForFish);
                ArkUtility.StartAsync(LoadSceneBundleAsync("fish_hunter_lobby", m_TagetState));

                return true;
            }

            if ((m_NowState == SceneState.FishHunterPKTournament && m_TagetState == SceneState.FishHunterPKTournament))
            {
                ArkUtility.StartAsync(LoadSceneBundleAsync("fh_pk_lobby", m_TagetState));
                return true;
            }

            // Reached by every state without a bundle case, and by bundle states entered through
            // Loading.
            if (string.IsNullOrEmpty(sSceneName))
                return false;

            // 單純切換場景
            if (bAsync)
            {
                // Returns before the scene appears; completion is reported through the sceneLoaded
                // handler.
                Application.LoadLevelAsync(sSceneName);
            }
            else
            {
                Application.LoadLevel(sSceneName);
            }
        }
        return true;
    }

    /// <summary>
    /// Only a Loading destination is deferred; every other switch runs at once and returns
    /// ProcessLoadScene's result.
    /// </summary>
    public bool LoadScene(SceneState gotoScene, SceneState targetScene, bool bAsync = true, string sMachineID = "")
    {
        // 若即將載入的場景是Loading畫面的話, 一律先延遲0.1秒 讓一切有時間收尾然後Fade Out
        if (gotoScene == SceneState.Loading)
        {
            // The coroutine is started through ArkUtility because this class is not a
            // MonoBehaviour and cannot start one itself.
            ArkUtility.StartAsyncAndReturn(LoadSceneCor(gotoScene, targetScene, bAsync, sMachineID));
            return true;
        }

        return ProcessLoadScene(gotoScene, targetScene, bAsync, sMachineID);
    }

    // Lobby
    public bool LoadScene(string sTargetScene, bool bAsync = false)
    {
        // Unlike the enum overload, this one never destroys machine hosts or loads bundles, and
        // bAsync defaults to false.
        if (UnityEngine.Application.isLoadingLevel)
            return false;

        {
            if (m_NowState != SceneState.Loading)
            {
                m_LastState = m_NowState;
            }
        }

        // Fish 進場
        if (sTargetScene == "FishHunter_Init")
        {
            // Only the two fish scene names set the state fields; any other name leaves NowState
            // and the target as they were.
            m_NowState = SceneState.FishHunter;
            m_TagetState = SceneState.FishHunter;
            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                // Passes the fish state so ScreenCtrl can choose its orientation; this is done
                // only while the screen is portrait.
                ScreenCtrl.Instance.CheckScreenForce(m_TagetState, string.Empty);
            }
        }
        // Fish 退場
        else if (sTargetScene == "FishHunterLobby")
        {
            m_NowState = SceneState.FishHunterLobby;
            m_TagetState = SceneState.FishHunterLobby;
            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                ScreenCtrl.Instance.CheckScreenForce(m_TagetState, string.Empty);
            }
        }
        // 其他場景
        else
        {
            if (sTargetScene == "Lobby")
            {
                // Either portrait check alone is enough to switch Lobby to landscape.
                if (ScreenCtrl.Instance.ScreenViewOrientation == ScreenOrientation.Portrait || ScreenCtrl.Instance.IsScreenPortrait)
                {
                    ScreenCtrl.Instance.ScreenLandscape(true);
                }
            }
        }

        // ==================================
        // 網站log哪個場景的相關favor，這裡作修改(Don't touch me!)
        try
        {
            if (!LoadingHost.s_bIsLoadingScene)
            {
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY || DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY
                    || DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
                {
                    if (MonitorSys.MonoRef != null)
                    {
                        MonitorSys.MonoRef.SendDeviceStatusThisSec();
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
        // ==================================
        
        string sSceneName = sTargetScene;

        // Only a null or empty name is rejected; an unknown name goes to Unity as given.
        if (string.IsNullOrEmpty(sSceneName))
            return false;

        if (bAsync)
        {
            Application.LoadLevelAsync(sSceneName);
        }
        else
        {
            Application.LoadLevel(sSceneName);
        }
        return true;
    }

    // 載入例外處理畫面
    public void LoadExceptionSceneByAdd()
    {
        // Adds the Exception scene on top of the current one without touching any state field.
        Application.LoadLevelAdditiveAsync("Exception");
    }
    #endregion

    #region -----可想定的情景-----
    /// <summary>
    /// Reads one bundle from local storage and loads the scene DragonCtrl names for that ID and
    /// state.
    /// </summary>
    public IEnumerator LoadSceneBundleAsync(string sMachineID, SceneState vSceneState)
    {
        Debug.LogError("LoadSceneBundleAsync( " + sMachineID + " )" );

        // Replace removes every "_high", not only a suffix; "pk_lobby_high" becomes "pk_lobby".
        sMachineID = sMachineID.Replace("_high", string.Empty);

        string sLocalFilePath;
        // 機台 VS bonus game
        if (vSceneState == SceneState.Machine || vSceneState == SceneState.Machine_Bonus || vSceneState == SceneState.GemGameMachine)
        {
            // Machine, bonus and GemGame bundles resolve through FileType.AllaVexs; all other
            // states resolve through FileType.Bundle.
            sLocalFilePath = Downloader.GetLocalURL(Downloader.FileType.AllaVexs, sMachineID + ".assetbundle");
        }
        else
        {
            sLocalFilePath = Downloader.GetLocalURL(Downloader.FileType.Bundle, sMachineID + ".assetbundle");
        }

        UnityWebRequest _Req = UnityWebRequest.GetAssetBundle(sLocalFilePath);
        // isNetworkError reports connection-level failures only, not HTTP status errors.
        yield return _Req.Send();

        if (_Req.isNetworkError == true)
        {
            Debug.Log(_Req.error, Debug.PrintLevel.all);

            // 機台刪除
            if (sMachineID.IndexOf("dalverex") == 0)
            {
                // Removes the first 3 characters of a "dalverex"-prefixed id before the asset is
                // deleted.
                sMachineID = sMachineID.Substring(3);
            }
            AstHandler.Instance.DeleteAsset(sMachineID);

            // 回大廳
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true);
            yield break;
        }

        AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(_Req);
        // A null bundle ends the coroutine here without returning to the lobby, so the current
        // scene stays.
        if (bundle == null)
        {
            Debug.LogError("LoadSceneError");
            yield break;
        }

        // Scene bundles cannot have assets loaded from them. Other bundles load everything
        // synchronously, and yielding the AssetBundle then waits one frame.
        if (!bundle.isStreamedSceneAssetBundle)
        {
            bundle.LoadAllAssets();

            yield return bundle;
        }

        // 記錄load機台時間
        if (sMachineID.IndexOf("dalverex") == 0)
        {
            LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.SelectBet_GameDownloaded, sMachineID);
            LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.GameDownloaded_GameInited, sMachineID);
        }

        // 3. 載入機台
        string sSceneName = string.Empty;

        // Any state not listed here, including Machine_Bonus, falls through to the bonus-scene
        // lookup.
        if (vSceneState == SceneState.PKTournament || vSceneState == SceneState.Arena || vSceneState == SceneState.GameCenterLobby
            || vSceneState == SceneState.ScratchLotteryLobby
            || vSceneState == SceneState.TournamentCenter || vSceneState == SceneState.FishHunterPKTournament || vSceneState == SceneState.FishHunterLobby)
        {
            sSceneName = DragonCtrl.GetLobbySceneName(sMachineID);
        }
        else if (vSceneState == SceneState.Machine)
        {
            sSceneName = DragonCtrl.GetMachineSceneName(sMachineID);
        }
        else if (vSceneState == SceneState.GemGameMachine)
        {
            sSceneName = DragonCtrl.GetGameCenterGameSceneName(sMachineID);
        }
        else
        {
            sSceneName = DragonCtrl.GetMachineBonusSceneName(sMachineID);
        }
        Debug.LogError("sSceneName: " + sSceneName);

        AsyncOperation asyncScene = SceneManager.LoadSceneAsync(sSceneName);
        yield return asyncScene;

        // Unload(false) frees the bundle's data once the scene has loaded, while keeping objects
        // already loaded from it.
        bundle.Unload(false);
    }

    // 所有www是否都完成了
    private bool GetAllDone(WWW www, List<WWW> wwwList)
    {
        // True only when the main request and every extra request are done; with an empty list
        // only the main request counts.
        bool bAllBundleFinish = true;
        for (int i = 0; i < wwwList.Count; i++)
        {
            if (wwwList[i].isDone == false)
            {
                bAllBundleFinish = false;
            }
        }

        return (www.isDone && bAllBundleFinish);
    }

    // 取得所有www下載的總進度
    private float GetProgress(WWW www, List<WWW> wwwList)
    {
        float fProgress = www.progress;
        for (int i = 0; i < wwwList.Count; i++)
        {
            fProgress = fProgress + wwwList[i].progress;
        }
        // Equal-weight average: with main at 1.0 and extras at 0.5 and 0.0, the result is 1.5 / 3
        // = 0.5.
        return fProgress / (1 + wwwList.Count);
    }

    // 所有www是否有任何錯誤
    private bool HasError(WWW www, List<WWW> wwwList)
    {
        // Every request is checked; the loop does not stop at the first error.
        bool bHasAnyError = (string.IsNullOrEmpty(www.error) == false);
        for (int i = 0; i < wwwList.Count; i++)
        {
            if (string.IsNullOrEmpty(wwwList[i].error) == false)
            {
                bHasAnyError = true;
            }
        }

        return bHasAnyError;
    }

    /// <summary>
    /// Receives the averaged progress once per frame while the list-based LoadSceneBundleAsync
    /// waits; static, so every caller shares the same listeners.
    /// </summary>
    public static event VoidFloatCallBack s_DownloadProgress = null;

    /// <summary>
    /// Each listed key whose AstData step is not End_DownloadFile is fetched together with the main
    /// scene bundle, then registered with BundleCtrl and marked End_DownloadFile, so a later call
    /// skips it.
    /// </summary>
    public IEnumerator LoadSceneBundleAsync(string sScene, List<string> sShouldBundleList, SceneState vSceneState)
    {
        Debug.LogError("LoadSceneBundleAsync( " + sScene + ")");

        sScene = sScene.Replace("_high", string.Empty);

        List<string> sBundleList = new List<string>();
        for (int i = 0; i < sShouldBundleList.Count; i++)
        {
            // A key missing from m_AstDic makes the dictionary indexer throw, which ends this
            // coroutine.
            AstData vAstData = AstHandler.Instance.m_AstDic[sShouldBundleList[i]];
            Debug.LogError("vAstData[" + sShouldBundleList[i] + "].GetStep(): " + vAstData.GetStep());
            if (vAstData.GetStep() != AstData.Step.End_DownloadFile)
            {
                sBundleList.Add(sShouldBundleList[i]);
                Debug.LogError("sBundleList[" + (sBundleList.Count - 1) + "]: " + sBundleList[sBundleList.Count - 1]);
            }
        }

        List<string> sBundleFilePathList = new List<string>();

        string sSceneFilePath;
        // 機台 VS bonus game
        if (vSceneState == SceneState.Machine || vSceneState == SceneState.Machine_Bonus || vSceneState == SceneState.GemGameMachine)
        {
            sSceneFilePath = Downloader.GetLocalURL(Downloader.FileType.AllaVexs, sScene + ".assetbundle");
        }
        else
        {
            sSceneFilePath = Downloader.GetLocalURL(Downloader.FileType.Bundle, sScene + ".assetbundle");
        }
        Debug.LogError("LoadSceneBundleAsync sLocalFilePath: " + sSceneFilePath + "");

        for (int i = 0; i < sBundleList.Count; i++)
        {
            sBundleFilePathList.Add(Downloader.GetLocalURL(Downloader.FileType.Bundle, sBundleList[i] + ".assetbundle"));
            Debug.LogError("LoadSceneBundleAsync sBundleFilePathAry[" + i + "]: " + sBundleFilePathList[i] + "");
        }

        // All requests start when constructed, so the main bundle and its dependencies download at
        // the same time.
        WWW www = new WWW(sSceneFilePath);// main scene
        List<WWW> wwwList = new List<WWW>();
        for (int i = 0; i < sBundleFilePathList.Count; i++)
        {
            wwwList.Add(new WWW(sBundleFilePathList[i]));
        }

        // Polls once per frame until every request is done, reporting progress on each frame.
        while (!GetAllDone(www, wwwList))
        {
            if (s_DownloadProgress != null)
            {
                s_DownloadProgress(GetProgress(www, wwwList));
            }
            yield return null;
        }

        if (HasError(www, wwwList) == true)
        {
            Debug.Log(www.error, Debug.PrintLevel.all);
            // On any error this goes back to the lobby without loading the scene, and no
            // request is disposed.
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true);
            yield break;
        }

        // A null main bundle ends the coroutine before any dependency bundle is registered.
        AssetBundle bundle = www.assetBundle;
        if (bundle == null)
        {
            Debug.LogError("LoadSceneError");
            yield break;
        }

        // 把主要scene的ab異步下載下來放到memory
        if (!bundle.isStreamedSceneAssetBundle)
        {
            bundle.LoadAllAssets();

            yield return bundle;
        }

        // 把關聯的ab異步下載下來放到memory，並存在ast放的兩個list
        for (int i = 0; i < sBundleFilePathList.Count; i++)
        {
            // Indices line up because the path list and wwwList were both built in sBundleList
            // order; the key registered is the first file name in AstData, not the requested path.
            AstData vAstData = AstHandler.Instance.m_AstDic[sBundleList[i]];
            string sLocalFilePath = Downloader.GetLocalURL(Downloader.FileType.Bundle, vAstData.m_FileList[0].m_sFileName);
            BundleCtrl.Instance.AddAstBundle(sLocalFilePath, wwwList[i].assetBundle);

            vAstData.SetStep(AstData.Step.End_DownloadFile);
        }

        Debug.LogError("sScene.IndexOf (\"dalverex\"): " + sScene.IndexOf("dalverex"));

        //-----------------------
        // 記錄load機台時間
        if (sScene.IndexOf("dalverex") == 0)
        {
            LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.SelectBet_GameDownloaded, sScene);
            LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.GameDownloaded_GameInited, sScene);
        }

        // 3. 載入機台
        string sSceneName = string.Empty;
        if (vSceneState == SceneState.PKTournament || vSceneState == SceneState.Arena || vSceneState == SceneState.GameCenterLobby
            || vSceneState == SceneState.ScratchLotteryLobby
            || vSceneState == SceneState.TournamentCenter || vSceneState == SceneState.FishHunterLobby || vSceneState == SceneState.FishHunterPKTournament)
        {
            sSceneName = DragonCtrl.GetLobbySceneName(sScene);
        }
        else if (vSceneState == SceneState.Machine)
        {
            sSceneName = DragonCtrl.GetMachineSceneName(sScene);
        }
        else if (vSceneState == SceneState.GemGameMachine)
        {
            sSceneName = DragonCtrl.GetGameCenterGameSceneName(sScene);
        }
        else
        {
            sSceneName = DragonCtrl.GetMachineBonusSceneName(sScene);
        }
        Debug.LogError("sSceneName: " + sSceneName);

        AsyncOperation asyncScene = SceneManager.LoadSceneAsync(sSceneName);
        yield return asyncScene;

        // Only the main scene bundle is unloaded; the dependency bundles stay registered with
        // BundleCtrl.
        bundle.Unload(false);
    }
    #endregion
}
