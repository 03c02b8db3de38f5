/*
 * Drives the loading screen shown while asset bundles download and a scene loads. Awake keeps a
 * single instance and hooks the SourceManager start, progress and finish callbacks plus the bundle
 * manager's failure event. In PK tournament mode it swaps in a bundled loading page and takes over
 * that page's UI references. Finishing waits for Restriction before hiding the page, and while in
 * game a 30-second watchdog in Update logs which initialisation flags are still false and shows an
 * error. Failures show a message with an error code, and OnGoBack exits the game and returns to
 * the lobby after one second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace JallaNia
{
    public class SceneLoading : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later copy destroys itself.
        /// </summary>
        public static SceneLoading instance;

        [SerializeField] private GameObject m_LoadingRoot;
        public System.Action OnSceneLoadedEvent;
        public UISprite Loadingbar;
        public UISprite Loadingbar_one;
        public UILabel LoadingName;
        //下載完隱藏物件
        public GameObject[] HideOnFinishLoadingObj;
        //下載完顯示物件
        public GameObject[] ShowOnFinishLoadingObj;
        public string m_sTargetScene;

        private float m_WaitingTime;
        private bool isWaitingInGame;
        /// <summary>
        /// Backing flag for Restriction. CloseLoadingPage waits until it is true; it is set in PK
        /// mode and otherwise stays false until set through the property.
        /// </summary>
        private bool restriction;


        void Awake()
        {
            if (instance != null)
            {
                // Destroy does not take effect immediately, so the return stops the duplicate from
                // rebinding the shared callbacks.
                Destroy(gameObject);
                return;
            }
            
            instance = this;
            init();

        }

        private void init()
        {
            // PK mode needs both the tournament-lobby machine state and a room choice of "pk"; it
            // lets the page close without waiting and hides the default page.
            m_bIsPK = false;
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY && DragonCtrl.sFishHunterData != null
                && DragonCtrl.sFishHunterData.sChooseRoom == "pk")
            {
                m_bIsPK = true;
                restriction = true;
                if (m_defaultLoadingPage != null) m_defaultLoadingPage.SetActive(false);
                InitPKLoadingPAge();
            }

            // These are plain assignments, so they replace any handlers SourceManager held before.
            SourceManager.Instance.FinishDownLoad = DownloadFinish;
            SourceManager.Instance.DownLoadPerc = DownloadPerc;
            SourceManager.Instance.StartDownLoad = DownloadStart;

            // Removed again in OnDestroy.
            AssetBundles.AssetBundleManager.onDownLoadFail += DownloadFail;

            isWaitingInGame = false;
            m_IsGoBack = false;
        }

        void InitPKLoadingPAge()
        {
            GameObject originObj = BundleCtrl.Instance.GetResObject("LoadingPage_FHPKTournament") as GameObject;
            if(originObj != null)
            {
                GameObject objNew = null;
                objNew = Instantiate(originObj) as GameObject;
                if (objNew != null && m_UIAnchorTrans != null)
                {
                    Transform origTrans = originObj.transform;
                    Transform newTrans = objNew.transform;
                    // Assigning parent keeps the world position, so the prefab's local position
                    // and scale are copied back afterwards.
                    newTrans.parent = m_UIAnchorTrans;
                    newTrans.localPosition = origTrans.localPosition;
                    newTrans.localScale = origTrans.localScale;

                    // If the page component is found, this object's UI references are redirected
                    // to it, so all later progress, error and finish handling drives the PK page.
                    // The page also gets a reference back to this loader.
                    FHPK_LoadingPage LoadingPageTrans = objNew.GetComponent<FHPK_LoadingPage>();
                    if(LoadingPageTrans != null)
                    {
                        Loadingbar = LoadingPageTrans.Loadingbar;
                        Loadingbar_one = LoadingPageTrans.Loadingbar_one;
                        LoadingName = LoadingPageTrans.LoadingName;
                        HideOnFinishLoadingObj = LoadingPageTrans.HideOnFinishLoadingObj;
                        ShowOnFinishLoadingObj = LoadingPageTrans.ShowOnFinishLoadingObj;
                        m_sTargetScene = LoadingPageTrans.TargetScene;
                        TextMsg = LoadingPageTrans.TextMsg;
                        m_ErrorText = LoadingPageTrans.ErrorText;
                        ErrorMsg = LoadingPageTrans.ErrorMsg;
                        m_ErrorMsgText = LoadingPageTrans.ErrorMsgText;

                        LoadingPageTrans.m_SceneLoading = this;
                    }
                }
            }
        }
        public bool Restriction
        {
            get
            {
                return restriction;
            }
            set
            {
                restriction = value;
            }
        }
        public void SetTipText(string text)
        {
            if (LoadingName != null) LoadingName.text = text;
        }

        void DownloadStart()
        {
            gameObject.SetActive(true);
            // Both bars restart at zero, and the failure flag is cleared so the percentage text
            // updates again.
            if (Loadingbar != null) Loadingbar.fillAmount = 0;
            if (Loadingbar_one != null) Loadingbar_one.fillAmount = 0;
            isDownloadFail = false;
        }

        void DownloadPerc(float perc, float perc_one , string _name)
        {
            // Progress is ignored while the loader is inactive.
            if (!gameObject.activeInHierarchy) return;
            if (Loadingbar != null)
            {
                if (!Loadingbar.transform.parent.gameObject.activeSelf)
                    Loadingbar.transform.parent.gameObject.SetActive(true);
                Loadingbar.fillAmount = perc;
            }

            if (Loadingbar_one != null)
            {
                // A per-file value of 1 arriving while that bar is still empty is shown as 0.
                if (Loadingbar_one.fillAmount == 0 && perc_one == 1) perc_one = 0;
                Loadingbar_one.fillAmount = perc_one;
            }

            //如果下載失敗，下載讀條停止動作
            if (isDownloadFail) return;

            // The percentage is truncated; for example perc 0.456 gives 45.6, which becomes 45 and
            // is shown as "45%" after the loading text.
            if (LoadingName != null)
            {
                LoadingName.text = MultLang.GetText(MultLangSet.Comm, Txt.LOADING) + (int)(100 * perc) + "%";
            }
        }
        void DownloadFinish()
        {
            // Starting and stopping by name keeps only one CloseLoadingPage running when finish is
            // reported more than once.
            StopCoroutine("CloseLoadingPage");
            if (gameObject.activeSelf) StartCoroutine("CloseLoadingPage");
     
            if (GameLogic_Lobby.Instance.currentScene == GameLogic_Lobby.scene.InGame)
            {
                // Arms the 30-second watchdog in Update; CloseLoadingPage disarms it once
                // Restriction allows the page to close.
                isWaitingInGame = true;
                m_WaitingTime = 0;
            }
         
                 // The finish-state objects are toggled only when the active scene is the target
                 // scene.
                 if (SceneManager.GetActiveScene().name == m_sTargetScene)
                     ShowFinishLoading(true);
            
        }

        private void ShowFinishLoading(bool bIsActive)
        {
            if (HideOnFinishLoadingObj != null && HideOnFinishLoadingObj.Length > 0)
            {
                for (int i = 0; i < HideOnFinishLoadingObj.Length; ++i)
                {
                    if (HideOnFinishLoadingObj[i] != null)
                        HideOnFinishLoadingObj[i].SetActive(!bIsActive);
                }
            }
            if (ShowOnFinishLoadingObj != null && ShowOnFinishLoadingObj.Length > 0)
            {
                for (int i = 0; i < ShowOnFinishLoadingObj.Length; ++i)
                {
                    if (ShowOnFinishLoadingObj[i] != null)
                        ShowOnFinishLoadingObj[i].SetActive(bIsActive);
                }
            }
        }

        IEnumerator CloseLoadingPage()
        {
            // Checked once per frame, so if Restriction stays false for 30 s in game the watchdog
            // fires first.
            while (!Restriction)
            {
                yield return null;
            }
            isWaitingInGame = false;
            yield return new WaitForEndOfFrame();

            // On the login screen the page is kept visible; elsewhere the bars are reset, the root
            // is hidden, the event fires and the finish objects are switched back.
            if (GameLogic_Lobby.Instance.currentScene != JallaNia.GameLogic_Lobby.scene.LoginScreen)
            {
                if(Loadingbar != null) Loadingbar.fillAmount = 0;
                if (Loadingbar_one != null) Loadingbar_one.fillAmount = 0;
                m_LoadingRoot.SetActive(false);
                if (OnSceneLoadedEvent != null) OnSceneLoadedEvent();
                ShowFinishLoading(false);
            }
            else
            {
                m_LoadingRoot.SetActive(true);
            }
        }


        #region Time out
        private bool m_bIsPK;
        public GameObject TextMsg;
        public UILabel m_ErrorText;
        private bool m_IsGoBack;
        /// <summary>
        /// Seconds before the in-game watchdog gives up.
        /// </summary>
        private int m_WaitTimeOut = 30;

        public GameObject ErrorMsg;
        public UILabel m_ErrorMsgText;

        public GameObject m_defaultLoadingPage;
        public Transform m_UIAnchorTrans;



        private void TimeOutGotoLobby()
        {
            isWaitingInGame = false;
            // Leaves the room first, then assembles the report.
            ValriZo.Global.Instance.GameClient().ExitGame((int)ArkSocketServerErrorType.ROOM_ENTRY_FAIL);
            string _sTimeOutMsg = string.Empty;

            GameObject objFishHunter = GameObject.Find("FishHunter");
            if (objFishHunter != null)
            {
                // The PK path reads the PK hunter component and the other path reads the plain
                // one; both collect the names of unfinished flags into a comma list, such as
                // ",PreLoad,IsJoinTable".
                if (PKTournament.FHPKTourCtrl.Instance != null && PKTournament.FHPKTourCtrl.Instance.PKStage != PKTournament.LoadingStage.None_PK)
                {
                    ValriZo.FishPK_FishHunter FPK_FH = objFishHunter.GetComponent<ValriZo.FishPK_FishHunter>();
                    if (FPK_FH != null)
                    {
                        if (!FPK_FH.flag_FishsyncProcess)
                            _sTimeOutMsg += ",Fishsync";
                        if (!FPK_FH.flag_PreLoad)
                            _sTimeOutMsg += ",PreLoad";
                        if (!FPK_FH.flag_TableUpdate)
                            _sTimeOutMsg += ",TableUpdate";
                    }
                    if (!PlayerUIManager.Instance.IsInitForJP)
                        _sTimeOutMsg += ",InitJP";
                    if (!PlayerUIManager.Instance.isRankRemaining)
                        _sTimeOutMsg += ",IsRank";
                    if (!ValriZo.GameClient.Instance.getGameSystem().IsInitGame)
                        _sTimeOutMsg += ",IsInitGame";
                    if (!ValriZo.GameClient.Instance.getGameSystem().IsJoinTable)
                        _sTimeOutMsg += ",IsJoinTable";
                    if (!ValriZo.GameClient.Instance.getPlayerSystem().bInitPlayer)
                        _sTimeOutMsg += ",bInitPlayer";

                    GameLogic_Lobby.Instance.LogServerError("S98", _sTimeOutMsg);
                    _sTimeOutMsg += PKTournament.FHPKTourCtrl.Instance.PKStage;

                    // The player sees only the localized message; the flag list goes to the server
                    // log under S98.
                    _sTimeOutMsg = LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR98");
                    ShowErrorMsg(_sTimeOutMsg);
                }
                else
                {
                    ValriZo.FishHunter FH = objFishHunter.GetComponent<ValriZo.FishHunter>();
                    if (FH != null)
                    {
                        if (!FH.flag_FishsyncProcess)
                            _sTimeOutMsg += ",Fishsync";
                        if (!FH.flag_PreLoad)
                            _sTimeOutMsg += ",PreLoad";
                        if (!FH.flag_TableUpdate)
                            _sTimeOutMsg += ",TableUpdate";
                    }
                    if (!PlayerUIManager.Instance.IsInitForJP)
                        _sTimeOutMsg += ",InitJP";
                    if (!PlayerUIManager.Instance.isRankRemaining)
                        _sTimeOutMsg += ",IsRank";
                    if (!ValriZo.GameClient.Instance.getGameSystem().IsInitGame)
                        _sTimeOutMsg += ",IsInitGame";
                    if (!ValriZo.GameClient.Instance.getGameSystem().IsJoinTable)
                        _sTimeOutMsg += ",IsJoinTable";
                    if (!ValriZo.GameClient.Instance.getPlayerSystem().bInitPlayer)
                        _sTimeOutMsg += ",bInitPlayer";

                    GameLogic_Lobby.Instance.LogServerError("S98", _sTimeOutMsg);
                    _sTimeOutMsg = LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR98");
                    ShowErrorMsg(_sTimeOutMsg);
                }

            }
            else
            {
                // Without a FishHunter object, only ",FishHunterNull" is logged.
                _sTimeOutMsg += ",FishHunterNull";

                GameLogic_Lobby.Instance.LogServerError("S98", _sTimeOutMsg);

                _sTimeOutMsg = LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR98");
                ShowErrorMsg(_sTimeOutMsg);
            }
        }

        void Update()
        {
            if (isWaitingInGame)
            {
                m_WaitingTime += Time.deltaTime;
                // The flag is cleared before TimeOutGotoLobby is called, so the timeout fires once
                // per arming.
                if (m_WaitingTime >= m_WaitTimeOut)
                {
                    isWaitingInGame = false;
                    TimeOutGotoLobby();
                }
            }
        }


        #endregion

        #region Download Error

        //是否下載失敗
        private bool isDownloadFail;
        public void DownloadFail()
        {
            if (ErrorMsg != null) ErrorMsg.SetActive(false);

            // After OnGoBack, further failures are ignored; the flag is only cleared again in
            // init.
            if (m_IsGoBack) return;

            // Failures are ignored while the FishHunter scene is active.
            if (SceneManager.GetActiveScene().name != "FishHunter")
            {
                isDownloadFail = true;
                if (LoadingName != null) LoadingName.text = "Loading Fail, Please Check Network connection";
                if (TextMsg != null)
                {
                    // This return also skips the log call, so only the first failure is logged
                    // while the message is showing.
                    if (TextMsg.activeInHierarchy) return; // 如果已顯示，則之後的失敗忽略
                    TextMsg.SetActive(true);
                }
                else
                {
                    OnGoBack();
                }

                GameLogic_Lobby.Instance.LogBundleError("Fish");
            }

        }

        public void DownloadFail(string _type)
        {
            if (ErrorMsg != null) ErrorMsg.SetActive(false);

            if (m_IsGoBack) return;

            if (SceneManager.GetActiveScene().name != "FishHunter")
            {
                isDownloadFail = true;
                string sErrorID = string.Empty;

                if (LoadingName != null) LoadingName.text = "loading fail, please check network connection";
                if (TextMsg != null)
                {
                    if (TextMsg.activeInHierarchy) return; // 如果已顯示，則之後的失敗忽略
                    // Known type names map to 1001–1005. Other strings are searched for 404, 403
                    // and 443 in that order, so "HTTP 404" gives 1006, a string containing both
                    // 404 and 403 also gives 1006, and anything else gives 1009.
                    switch (_type)
                    {
                        case "TimeOut":
                            sErrorID = "1001";
                            break;
                        case "Null":
                            sErrorID = "1002";
                            break;
                        case "LoadedSceneNull":
                            sErrorID = "1003";
                            break;
                        case "Table":
                            sErrorID = "1004";
                            break;
                        case "NetworkConnt":
                            sErrorID = "1005";
                            break;
                        default:
                            if (_type.IndexOf("404") != -1)
                            {
                                sErrorID = "1006";
                                break;
                            }
                            else if (_type.IndexOf("403") != -1)
                            {
                                sErrorID = "1007";
                                break;
                            }
                            else if (_type.IndexOf("443") != -1)
                            {
                                sErrorID = "1008";
                                break;
                            }
                            else
                            {
                                sErrorID = "1009";
                                break;
                            }

                    }
                    TextMsg.SetActive(true);
                    if (m_ErrorText != null) m_ErrorText.text = sErrorID;
                }
                else
                {
                    // Without a message object the loader goes straight back, and the logged code
                    // stays empty.
                    OnGoBack();
                }
                GameLogic_Lobby.Instance.LogBundleError(sErrorID);
            }
        }

        public void ShowErrorMsg(string msg)
        {
            // A message that is already visible is kept and the new text is dropped.
            if (ErrorMsg != null && !ErrorMsg.activeInHierarchy)
            {
                ErrorMsg.SetActive(true);
                m_ErrorMsgText.text = msg;
            }
        }
     

        IEnumerator GotoLobby()
        {
            // Waits one second before the lobby switch.
            yield return new WaitForSeconds(1.0f);

            // From the tournament lobby the PK stage is sent to the PK lobby; otherwise it is
            // reset, but only if the controller exists.
            if(DragonCtrl.MachineState == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                PKTournament.FHPKTourCtrl.Instance.PKStage = PKTournament.LoadingStage.GotoPKLobby;
            }
            else
            {
                if (PKTournament.FHPKTourCtrl.Instance != null) PKTournament.FHPKTourCtrl.Instance.PKStage = PKTournament.LoadingStage.None_PK;
            }
            GameLogic_Lobby.Instance.GotoUnloadScene();
        }

        private void OnDestroy()
        {
            // Removes the handler added in init, so the static event no longer calls this
            // destroyed object.
            AssetBundles.AssetBundleManager.onDownLoadFail -= DownloadFail;
        }
        #endregion

        #region UI Func.
        public void OnGoBack(FH_LobbyInitData initData = null)
        {
            // Unity's bool conversion treats destroyed objects as false, so both checks guard the
            // call.
            if ((bool)GameLogic_Lobby.Instance && (bool)GameLogic_Lobby.Instance.m_CheckDownloadMsg)
                GameLogic_Lobby.Instance.m_CheckDownloadMsg.SetActive(false);
            GameLogic_Lobby.Instance.initData = initData;
            if (!gameObject.activeInHierarchy) gameObject.SetActive(true);

            if (TextMsg != null)
            {
                TextMsg.SetActive(false);
                if (m_ErrorText != null) m_ErrorText.text = string.Empty;
            }

            if (ErrorMsg != null)   ErrorMsg.SetActive(false);

            // Blocks the DownloadFail handlers during the return.
            m_IsGoBack = true;
            // Clears the selected item so it is not carried back to the lobby.
            DragonCtrl.sFishHunterData.sUseItemID = string.Empty;
            DragonCtrl.sFishHunterData.iUseItemLevel = -1;

            ValriZo.Global.Instance.GameClient().ExitGame((int)ArkSocketServerErrorType.ROOM_ENTRY_FAIL);

            StartCoroutine(GotoLobby());

        }

        public void OnRetry()
        {
            if (TextMsg != null)
            {
                TextMsg.SetActive(false);
                if (m_ErrorText != null) m_ErrorText.text = string.Empty;
            }

            // Resets the bars and the failure flag before restarting the scene load.
            DownloadStart();
            GameLogic_Lobby.Instance.StartLoadFishScene();
        }

        #endregion

    }
}
