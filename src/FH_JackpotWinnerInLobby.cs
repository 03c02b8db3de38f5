using UnityEngine;

/// <summary>
/// Lobby strip listing recent jackpot winners, fed from the server into a wrapped NGUI grid.
/// </summary>
public class FH_JackpotWinnerInLobby : MonoBehaviour {

    [Header("TopJackpotWinner")]
    public UIScrollView m_TopJPScrollView;
    public UIGridWrapContent m_TopJPWrapContent;
    private PlayerProfile[] Players_List; //For the ScrollView UI

    /// <summary>
    /// Top Scores that Default show num
    /// </summary>
    public int m_iTopJPPlayerShowNum;

    public GameObject m_subArrowGobj;

    void Awake()
    {
        // The callback is set in Awake so it is in place before any data arrives and the grid
        // starts asking for items.
        m_TopJPWrapContent.onInitializeItem = OnInitializePrizeItem;
    }

    /// <summary>
    /// Called when on initialize prize item.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="wrapIndex">Wrap index.</param>
    /// <param name="realIndex">Real index.</param>
    private void OnInitializePrizeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // Before the reply arrives the list is null, so grid cells are left as they are.
        if (Players_List == null || Players_List.Length <= 0)
        {
            return;
        }

        // The wrap content reuses a few cells, so cells whose realIndex is past the list end are
        // hidden rather than filled.
        if (realIndex < Players_List.Length)
        {
            go.GetComponent<FH_JackpotBoxItem>().OnSetData(Players_List[realIndex]);
            go.SetActive(true);
        }
        else
        {
            go.SetActive(false);
        }
    }

	// Use this for initialization
	void Start () {
        Initialize();
    }
	
    void OnDestroy()
    {
        m_TopJPWrapContent.ClearObject();
    }

    /// <summary>
    /// Initializes the List of jackpot winners
    /// </summary>
    private void Initialize()
    {
        // The request is delayed 1.8 s when the IP country contains "cn" and 0.5 s otherwise;
        // Invoke calls the method by name, so renaming InvokeSendGetJPWinner breaks it silently.
        if (UserData.Instance.m_sIPCountry.ToLower().Contains("cn"))
        {
            Invoke("InvokeSendGetJPWinner", 1.8f);
        }
        else
        {
            Invoke("InvokeSendGetJPWinner", 0.5f);
        }
    }

    /// <summary>
    /// Invoke_s the send get J p winner.
    /// </summary>
    private void InvokeSendGetJPWinner()
    {
        SendGetJPWinner();
    }

    /// <summary>
    /// Sends the get J p winner.
    /// </summary>
    public void SendGetJPWinner()
    {
        // Empty request body; the retry level passed here lets the network layer resend when the
        // call fails.
        NetCnct.Instance.SendCmd(CMD.GET_TS_JP_WINNER, new JSON(), GetFHJPWinnerCallBack, CmdData.LEVEL.IGNORE_BUT_RETRY);
    }

    /// <summary>
    /// Gets the GetJPWinnerCallBack .
    /// </summary>
    /// <param name="sArkType">Ark type.</param>
    /// <param name="status">Status.</param>
    /// <param name="cmdData">Cmd data.</param>
    /// <param name="sSN">S N.</param>
    private void GetFHJPWinnerCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Make sure no error from server and from python webapp
        bool bCheckError = CheckCallbackError(CMD.GET_TS_JP_WINNER, sArkType, status, cmdData, sSN);
        if (!bCheckError)
            return;
        
        // The reply can arrive after the lobby is gone; without the lobby instance the list is not
        // rebuilt.
        if (FishHunterLobbyMain.Instance == null)
        {
            return;
        }

        // Each entry of "data" becomes one PlayerProfile in server order, and the whole list is
        // replaced on every reply.
        JSON[] JsonArrays = cmdData.ToArray("data");

        //Player_List
        Players_List = new PlayerProfile[JsonArrays.Length];

        for (int i = 0; i < Players_List.Length; i++)
        {
            Players_List[i] = new PlayerProfile(JsonArrays[i]);
        }

        //Create NGUI UI
        m_TopJPWrapContent.SetTotalCount(Players_List.Length);
        m_TopJPWrapContent.SortBasedOnScrollMovement();

        if (m_TopJPScrollView != null)
        {
            // When every winner fits in the visible count, scrolling and the down arrow are turned
            // off; with more entries both are turned on.
            if (Players_List.Length <= m_iTopJPPlayerShowNum)
            {
                //disable the ScrollView
                m_TopJPScrollView.enabled = false;

                if (m_subArrowGobj != null && m_subArrowGobj.activeInHierarchy)
                {
                    m_subArrowGobj.SetActive(false);
                }
            }
            else
            {
                //enable the ScrollView
                m_TopJPScrollView.enabled = true;

                if (m_subArrowGobj != null && !m_subArrowGobj.activeInHierarchy)
                {
                    m_subArrowGobj.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Checks the callback error.
    /// </summary>
    /// <returns><c>true</c>, if callback error was checked, <c>false</c> otherwise.</returns>
    /// <param name="MethodName">Method name.</param>
    /// <param name="sArkType">S ark type.</param>
    /// <param name="status">Status.</param>
    /// <param name="cmdData">Cmd data.</param>
    /// <param name="sSN">S n.</param>
    private bool CheckCallbackError(CMD MethodName, string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN)
    {
        //前端错误
        if (status != Ark.ArkClient.ResultStatus.SUCCESS)
        {
            Debug.LogWarning("[" + MethodName.ToString() + "] sendCmd callback: sArkType=" + sArkType + " arkStatus=" + status);
            return false;
        }

        //后端错误1
        if (cmdData == null)
        {
            Debug.LogWarning("[" + MethodName.ToString() + "] sArkType=" + sArkType + " arkStatus=" + status + " arkData=null  sn=" + sSN);
            return false;
        }

        //后端状态错误
        JSON stsJson = cmdData.ToJSON("status");
        int stsID = stsJson.ToInt("id");

        if (stsID > 0)
        {
            return false;
        }

        return true;
    }
}
