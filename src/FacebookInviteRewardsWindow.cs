/*
 * Drives the invite-friends-for-coins screen: it asks the shared FaceBookInviteRewardsCtrl
 * singleton for invitor names and the friend list, builds one selectable row per friend, and sends
 * the selected friends as invites. OnEnable and OnDisable hook the window's handlers to the
 * controller's events, so server and SDK replies arrive as UpdateUI, SendFBInviteNameCallBack,
 * GetReward and the other callbacks. The controller holds the shared state (counts, the cooldown,
 * reward info and the shown friend list), and the window reads and updates it. Timers started with
 * Invoke and InvokeRepeating handle the load timeout, the cooldown countdown, hiding the loading
 * circle and the coin effect, and staggered auto-claims.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class FacebookInviteRewardsWindow : MonoBehaviour {

	/// <summary>
	/// Taken from the singleton when the field is initialised, so every window instance reads and
	/// writes the same controller state.
	/// </summary>
	private FaceBookInviteRewardsCtrl m_Ctrl = FaceBookInviteRewardsCtrl.Instance;	

	public Transform			m_UIRoot; 
	public Transform			m_LoadingCircle;
	public MultLangBehaviour	m_ExplainText;
	public UILabel				m_AlreadyFrindCount;
	public UILabel              m_SelectAmountLabel;

	public ScrollBarManager		m_ScrollBarManager;

    public FaceBookInviteRewardsList				m_ItemList;
    /// <summary>
    /// Indices 0 to 2 line up with the three reward buttons and with entries 0 to 2 of
    /// m_FaceBookInviteRewardInfo, which the loops below read by the same index.
    /// </summary>
    public FaceBookInviteRewardsBlock[]				m_RewardBlock = new FaceBookInviteRewardsBlock[3];
    public MultLangBehaviourWithUIWidgetGrid		m_ResetTime;
    public UILabel									m_FBPlayGameFriendCountUILabel;   

	public GameObject			m_CoinEffectObj;
	public GameObject			m_CheckSprite;
	public AudioCtrlManager		m_AudioCtrlManager;   

	public GameObject                                   m_ItemRoot;
    public UIPanel                                      m_ClipPanel;
    public UIGrid                                       m_Grid;
    public FaceBookInviteRewardsFriendItem              m_ListItem;
    /// <summary>
    /// Rows must stay index-aligned with m_Ctrl.m_ShowFriendList, because ClickInviteButton removes
    /// the same index from both.
    /// </summary>
    private List<FaceBookInviteRewardsFriendItem>       m_FaceBookInviteRewardsFriendItemList = new List<FaceBookInviteRewardsFriendItem>();

    /// <summary>
    /// Names of the friends picked in the last ClickInviteButton, later reported to the server once
    /// the invite dialog returns without cancelling.
    /// </summary>
    private List<string>	m_sInviteFriendList = new List<string>();
    private List<string>	m_sInviteFriendFBIDList = new List<string>();
    /// <summary>
    /// Set on the first show and never cleared here, so CleanData resets controller data but a
    /// later ShowWindow still takes the cached branch.
    /// </summary>
    private bool			m_isShowBefore;

	public void ShowWindow(){
		// On the first show, request data, start a 10-second timeout that reports failure unless
		// UpdateUI cancels it first, and show the loading circle until the list is built.
		if(!m_isShowBefore){
			m_Ctrl.ResetData();
			m_Ctrl.SeneGetFackBookAlreadyInvitorName();
			m_Ctrl.SendGetFBFriend();
			Invoke("GetFBFriendFail",10);
			m_Ctrl.m_iSelectFriendCount = 0;
			m_UIRoot.gameObject.SetActive(true);
			m_isShowBefore = true;
			m_LoadingCircle.gameObject.SetActive(true);
		}
		else{
			m_CoinEffectObj.SetActive(false);
			m_UIRoot.gameObject.SetActive(true);
		}
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_INVITE_REWARDS_SCREEN);
	}

	public void CleanData(){
		m_Ctrl.ResetData();
	}

	public void DisableWindow(){
		m_UIRoot.gameObject.SetActive(false);
	}

	void GetFBFriendFail(){
		CancelInvoke("GetFBFriendFail");
		m_Ctrl.GetFBFriendFail();
	}

    /// <summary>
    /// Cancels the load timeout and builds rows only while none exist, so repeated data events do
    /// not duplicate the list.
    /// </summary>
    public void UpdateUI(List<FaceBookFriendInfo>  _FBFriendDataList)
    {       
        CancelInvoke("GetFBFriendFail");
        
        if (m_FaceBookInviteRewardsFriendItemList.Count == 0)
        {
            StartCoroutine(this.CreatList(_FBFriendDataList));
        }
    }

    IEnumerator CreatList(List<FaceBookFriendInfo> _FBFriendDataList)
    {
        // Waits briefly so the rows are built on a later frame rather than inside the event that
        // delivered the data.
        yield return new WaitForSeconds(0.01f);

        for (int i = 0; i < _FBFriendDataList.Count; i++)
        {
            FaceBookInviteRewardsFriendItem tmpItem = null;
            tmpItem = Instantiate(m_ListItem); //复制出一个实例
            tmpItem.transform.parent = m_ItemRoot.transform;
            tmpItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            tmpItem.Init(_FBFriendDataList[i]);
            m_FaceBookInviteRewardsFriendItemList.Add(tmpItem);
        }
        m_Grid.Reposition();
        InitUI();
        // With freshly built rows this selects every friend unless all are already selected.
        ClickSelectAllButton();
    }

	void InitUI(){         
        string sTemp = MultLang.GetText(MultLangSet.Comm, Txt.INVITE_REWARD_EARN_UP_TO);
        // Inserts the formatted coin amount between two NGUI colour tags, giving the placeholders
        // 0 to 2 of the localized text.
        sTemp = string.Format(sTemp, "[" + "ffe400" + "]", m_Ctrl.m_iEarnUpCoin.ToString("N0"), "[" + "ffffff" + "]");
        m_ExplainText.SetLabelString("Explain", sTemp);

		m_AlreadyFrindCount.text = m_Ctrl.m_iAlreadySendAmount.ToString() +" / "+ m_Ctrl.m_iMaxSendAmount.ToString();
        m_ResetTime.SetLabelString("CDTime", getTimeString(m_Ctrl.m_iCDTime));
        // Ticks the cooldown once per second, starting one second after the list is built.
        InvokeRepeating("TimeCounter", 1f, 1f);

		m_AlreadyFrindCount.text = m_Ctrl.m_iAlreadySendAmount.ToString() +" / "+ m_Ctrl.m_iMaxSendAmount.ToString();

		for (int i = 0; i < m_RewardBlock.Length; i++) {
			m_RewardBlock[i].InitUI(m_Ctrl.m_FaceBookInviteRewardInfo[i]);
		}

		// Passes the sent count as both the start and the target value, whereas
		// SendFBInviteNameCallBack passes the bar's current value as the start.
		m_ScrollBarManager.SetFillAmount(0,m_Ctrl.m_iAlreadySendAmount,m_Ctrl.m_iAlreadySendAmount,m_Ctrl.m_iMaxSendAmount);   

		Invoke("OffLoadingScreen",0.5f);
    }

    void TimeCounter()
    {
        // Counts down while a full second remains; on reaching below zero it pins the cooldown to
        // 0 and stops the repeating call.
        if (m_Ctrl.m_iCDTime - 1 >= 0)
        {
            m_Ctrl.m_iCDTime -= 1;
            m_ResetTime.SetLabelString("CDTime", getTimeString(m_Ctrl.m_iCDTime));
        }
        else
        {
            m_Ctrl.m_iCDTime = 0;
            CancelInvoke("TimeCounter");
        }
    }


    /// <summary>
    /// Negative input shows as zero. Example: 90061 seconds gives day 1, hour 1 (25 % 24), minute 1
    /// (1501 % 60), second 1, formatted "1d:01h:01m:01s".
    /// </summary>
    string getTimeString(int iTime)
    {
        if (iTime < 0) iTime = 0;

        int sec, min, hour, day;
        sec = iTime % 60;
        min = (iTime / 60) % 60;
        hour = (iTime / 3600) % 24;
        day = iTime / 86400;

        return string.Format("{0:0}d:{1:00}h:{2:00}m:{3:00}s", day, hour, min, sec);
    }

	void OffLoadingScreen(){
		CancelInvoke("OffLoadingScreen");
		m_LoadingCircle.gameObject.SetActive(false);
	}   

    public void ClickSelectAllButton()
    {
        // Toggle: if every row is already selected, all are deselected, otherwise all are
        // selected. An empty list counts as all selected and so turns everything off.
        bool isSelectAll = true;       
        for (int i = 0; i < m_FaceBookInviteRewardsFriendItemList.Count; i++)
        {
            if (!m_FaceBookInviteRewardsFriendItemList[i].m_isClick)
            {
                isSelectAll = false;
            }
        }
        if (isSelectAll) {            
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_SELECT_ALL_BUTTON);
        } else {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_CLEAN_ALL_BUTTON);
        }
        m_Ctrl.AllItemSwitch(!isSelectAll);        
        m_CheckSprite.SetActive(!isSelectAll); 
        if (isSelectAll) {
            m_AudioCtrlManager.PlaySound(Snd.CLICK_BTN01, true);
        } else {
            m_AudioCtrlManager.PlaySound(Snd.CLICK_BTN02, true);
        }                                  
    }

	public void GetFBPlayGameFriend( int _iFBPlayGameFriendCount ){
		m_FBPlayGameFriendCountUILabel.text = _iFBPlayGameFriendCount.ToString();

	}   

    //Click
	public void ClickInviteFBFriendBtn(){
		m_Ctrl.SendInviteFBFriendCmd();
	}

	public void ClickReward1Button(){
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_INVITED_20_FRIENDS_REWARD);
		m_Ctrl.SendGetInviteReward(0);
		m_LoadingCircle.gameObject.SetActive(true);
	}

	public void ClickReward2Button(){
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_INVITED_50_FRIENDS_REWARD);
		m_Ctrl.SendGetInviteReward(1);
		m_LoadingCircle.gameObject.SetActive(true);
	}

	public void ClickReward3Button(){
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_INVITED_100_FRIEND_REWARD);       
		m_Ctrl.SendGetInviteReward(2);
		m_LoadingCircle.gameObject.SetActive(true);        
	}

	/// <summary>
	/// Plays the claimed block's firework with its fixed count, then adds the reward both to the
	/// top bar display and to the local coin total. Any id other than 0 to 2 plays no firework but
	/// still indexes the reward info.
	/// </summary>
	public void GetReward( int _iRewardID ) {        
		switch (_iRewardID) {
			case 0 :
				m_RewardBlock[0].FireWorkPlay(5);
				break;
			case 1 :
				m_RewardBlock[1].FireWorkPlay(15);
				break;
			case 2 :
				m_RewardBlock[2].FireWorkPlay(25);
				break;
		}
        TopBarMainRoot.MonoRef.UpdateCoinBankWithPlusValue(m_Ctrl.m_FaceBookInviteRewardInfo[_iRewardID].m_Reward);
        
        UserData.Instance.m_dCoinNum += m_Ctrl.m_FaceBookInviteRewardInfo[_iRewardID].m_Reward;

        // Redraws every block so the claimed one reflects its new state from the controller.
        for (int i = 0; i < m_RewardBlock.Length; i++) {
			m_RewardBlock[i].InitUI(m_Ctrl.m_FaceBookInviteRewardInfo[i]);
		}
		m_LoadingCircle.gameObject.SetActive(false);
	}



	/// <summary>
	/// Schedules a claim for each reward whose state is 1, delayed 0.1, 0.2 and 0.3 seconds by
	/// index so the requests go out one after another; only indices 0 to 2 are handled.
	/// </summary>
	void CheckAllReward(){
		for (int i = 0; i < m_Ctrl.m_FaceBookInviteRewardInfo.Count; i++) {
			if(m_Ctrl.m_FaceBookInviteRewardInfo[i].m_State == 1 ){              
				Debug.Log(m_Ctrl.m_FaceBookInviteRewardInfo[i].m_Reward.ToString() + "  =  " + m_Ctrl.m_FaceBookInviteRewardInfo[i].m_State.ToString(), Debug.PrintLevel.all);
				switch (i) {
				case 0 :
					Invoke("ClickReward1Button",0.1f);
					break;
				case 1 :
					Invoke("ClickReward2Button",0.2f);
					break;
				case 2 :
					Invoke("ClickReward3Button",0.3f);
					break;
				}
			}
		}
    }

	public void SendFBInviteNameCallBack(){
		m_AlreadyFrindCount.text = m_Ctrl.m_iAlreadySendAmount.ToString() +" / "+ m_Ctrl.m_iMaxSendAmount.ToString();
		for (int i = 0; i < m_RewardBlock.Length; i++) {
			// Redraws a block only when it has just become claimable and its select effect is not
			// already showing.
			if(m_Ctrl.m_FaceBookInviteRewardInfo[i].m_State == 1 && !m_RewardBlock[i].m_CanSelectEffectObj.activeInHierarchy){
				m_RewardBlock[i].InitUI(m_Ctrl.m_FaceBookInviteRewardInfo[i]);
			}
		}

		// Animates the bar from its current value up to the new sent count.
		m_ScrollBarManager.SetFillAmount(0,m_ScrollBarManager.dCurrentValue,m_Ctrl.m_iAlreadySendAmount,m_Ctrl.m_iMaxSendAmount);

		m_AudioCtrlManager.PlaySound(Snd.FB_CASHOUT_SUCCESS, true);  

		m_CoinEffectObj.SetActive(true);

		CheckAllReward();

		Invoke("OffCoinEffect",2.5f);
		Invoke("OffLoadingScreen",0.5f);
	}

	void OffCoinEffect(){
		CancelInvoke("OffCoinEffect");
		m_CoinEffectObj.SetActive(false);
	}

    /// <summary>
    /// Recounts selected rows on each toggle rather than trusting the flag. The check sprite lights
    /// only when every row is selected, which also holds for an empty list.
    /// </summary>
    public void ChangeFriendCount(bool _isSelect)
    {
        int iCount = 0;
        for (int i = 0; i < m_FaceBookInviteRewardsFriendItemList.Count; i++)
        {
            if (m_FaceBookInviteRewardsFriendItemList[i].m_isClick)
                iCount++;
        }
        m_SelectAmountLabel.text = iCount.ToString() ;

        bool isSelectAll = iCount == m_FaceBookInviteRewardsFriendItemList.Count;
        if (_isSelect)
        {
            m_AudioCtrlManager.PlaySound(Snd.CLICK_BTN02, true);
        }
        else
        {
            m_AudioCtrlManager.PlaySound(Snd.CLICK_BTN01, true);
        }
        m_CheckSprite.SetActive(isSelectAll); 
    }

	public void GetFacebookSendInviteCallBack( bool _isCancelled ){
		// Reports names only when the dialog was not cancelled and ClickInviteButton collected at
		// least one friend.
		if(!_isCancelled && m_sInviteFriendList.Count > 0){
			m_Ctrl.SeneSendFaceBookInviteName(m_sInviteFriendList);
		}
		m_LoadingCircle.gameObject.SetActive(false);
	}

	public void AppBack( float _fDeltaTime ){
		// Subtracts the time spent in the background, truncated to whole seconds (12.7 becomes
		// 12). The result can drop below zero; getTimeString shows it as zero and TimeCounter pins
		// it to 0 on its next tick.
		m_Ctrl.m_iCDTime -= (int)_fDeltaTime;
	}



    public void ClickInviteButton()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_INVITE_BUTTON);
        m_sInviteFriendList = new List<string>();
        m_sInviteFriendList.Clear();
        m_sInviteFriendFBIDList = new List<string>();
        m_sInviteFriendFBIDList.Clear();

        // Walks backwards so RemoveAt does not shift rows that have not been visited yet.
        for (int i = (m_FaceBookInviteRewardsFriendItemList.Count - 1); i >= 0; i--)
        {           
            if (m_FaceBookInviteRewardsFriendItemList[i].m_isClick && m_FaceBookInviteRewardsFriendItemList[i] != null)
            {               
                m_sInviteFriendList.Add(m_FaceBookInviteRewardsFriendItemList[i].GetName);
                m_sInviteFriendFBIDList.Add(m_FaceBookInviteRewardsFriendItemList[i].GetFBID);
                Destroy(m_FaceBookInviteRewardsFriendItemList[i].gameObject);
                m_FaceBookInviteRewardsFriendItemList.RemoveAt(i);
                // Removes the same index from the controller's list, which relies on both lists
                // holding friends in the same order.
                m_Ctrl.m_ShowFriendList.RemoveAt(i);
                m_Ctrl.SetFriendCount(false);
            }
        }

        if (m_sInviteFriendList.Count > 0)
        {
            // The invite is sent with Facebook IDs, while the names are kept for
            // GetFacebookSendInviteCallBack.
            m_Ctrl.SendFBInviteCmd(m_sInviteFriendFBIDList);
            m_LoadingCircle.gameObject.SetActive(true);
        }
        m_Ctrl.FullList();
        m_Grid.enabled = true;
        // Scrolls the clipped panel back to its start after rows were removed.
        m_ClipPanel.transform.localPosition = new Vector3(0, 0, 0);
        m_ClipPanel.clipOffset = new Vector2(0, 0);
        m_CheckSprite.SetActive(false);
    }

    /// <summary>
    /// Handler for OnCreatItemToFullList: appends rows without repositioning the grid, unlike
    /// CreatList.
    /// </summary>
    public void AddList(List<FaceBookFriendInfo> _DataList)
    {
        for (int i = 0; i < _DataList.Count; i++)
        {
            FaceBookInviteRewardsFriendItem tmpItem = null;
            tmpItem = Instantiate(m_ListItem); //复制出一个实例
            tmpItem.transform.parent = m_ItemRoot.transform;
            tmpItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            tmpItem.Init(_DataList[i]);
            m_FaceBookInviteRewardsFriendItemList.Add(tmpItem);
        }
    }  
    void OnEnable()
    {
        // Each handler is added here and removed in OnDisable, so repeated enabling does not stack
        // handlers and a disabled window receives no controller events.
        m_Ctrl.OnDataPrepareFinish += UpdateUI;
        m_Ctrl.OnSelectFriendCount += ChangeFriendCount;
        m_Ctrl.OnGetFBPlayGameFriend += GetFBPlayGameFriend;
		m_Ctrl.OnSendFBInviteNameCallBack += SendFBInviteNameCallBack;
		m_Ctrl.OnGetReward += GetReward;
		m_Ctrl.OnGetFacebookSendInviteCallBack += GetFacebookSendInviteCallBack;
        m_Ctrl.OnCreatItemToFullList += AddList;              
		AppActiveStatus.s_DurationCallback += AppBack;
    }
    void OnDisable()
    {    
        m_Ctrl.OnDataPrepareFinish -= UpdateUI;
        m_Ctrl.OnSelectFriendCount -= ChangeFriendCount;
        m_Ctrl.OnGetFBPlayGameFriend -= GetFBPlayGameFriend;    
		m_Ctrl.OnSendFBInviteNameCallBack -= SendFBInviteNameCallBack;
		m_Ctrl.OnGetReward -= GetReward;
		m_Ctrl.OnGetFacebookSendInviteCallBack -= GetFacebookSendInviteCallBack;
        m_Ctrl.OnCreatItemToFullList -= AddList; 
		AppActiveStatus.s_DurationCallback -= AppBack;
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_INVITE_REWARDS_SCREEN);
    }
 
}
