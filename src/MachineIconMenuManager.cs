/*
 * Runs the lobby's scrolling list of machine icons. It has MachineIconBuilder create icons from
 * MachineCtrl's machine list and attaches click and press handlers to each icon. A tap then passes
 * through access checks that lead to a bet-selection popup, a download popup, or straight into a
 * machine scene. A press held for ArgsCtrl's delete time, with no drag and no popup showing, opens
 * a delete-machine popup whose callback refreshes that icon's download state. Update cancels the
 * pending delete as soon as the list drags or a popup shows, and a drag also flags the next tap to
 * be ignored. Jackpot data from LobbyMachineJackpotCtrl updates every icon and then groups
 * neighbouring icons that share a link ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeginnersGuide;

public class MachineIconMenuManager : MonoBehaviour {
	
	/// <summary>
	/// Fixed width of one icon, used only in the centering math of AlignCenterMachineIcon.
	/// </summary>
	const int c_iMachineIconWidth = 350;

	// Variable
	public MachineIconBuilder m_MachineIconBuilder = null;
	public MachineIconScrollView m_MachineIconScrollView = null;
	public UIPanel m_MaskPanel;
	/// <summary>
	/// Taken from the scroll view's own GameObject in Start, so SetMachineMainPanelStatic does
	/// nothing until Start has run.
	/// </summary>
	UIPanel m_MachineMainPanel = null;

	/// <summary>
	/// Read once, when the component is created, so a later change of MachineCtrl.Instance is not
	/// picked up.
	/// </summary>
	MachineCtrl m_MachineCtrl = MachineCtrl.Instance;
	/// <summary>
	/// The machine most recently clicked or pressed. RemoveMachine reads it after its delay, so
	/// whatever was last stored here decides which machine the delete prompt names.
	/// </summary>
	MachineData m_MachineData = null;

	/// <summary>
	/// Handle of the pending long-press delete coroutine, or null when none is waiting. It is kept
	/// so that Update and a new press can stop the old coroutine.
	/// </summary>
	Coroutine m_DelMachineCor = null;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. With several instances, the last one to wake becomes
	/// MonoRef, and destroying any instance clears it.
	/// </summary>
	static MachineIconMenuManager s_monoRef = null;
	public static MachineIconMenuManager MonoRef{
		get{
			return s_monoRef;
		}
	}
	
	/// <summary>
	/// Set by Update while the list drags, and reset by MachineOnSelect and MachineOnPress. A tap
	/// that arrives while it is true is ignored, so letting go of a drag does not open a machine.
	/// </summary>
	bool m_isDrag = false;
	
	// Use this for initialization
	void Awake () {
		s_monoRef = this;
		// Subscribes to jackpot updates here, and UnRegister in OnDestroy removes the same
		// handler.
		Register();
	}

	void OnDestroy() {
		s_monoRef = null;
		UnRegister();
	}

	void Start() {
		m_MachineMainPanel = m_MachineIconScrollView.gameObject.GetComponent<UIPanel>();
	}
	
	public void SetMachineMainPanelStatic(bool _isStatic){
		if(m_MachineMainPanel != null){
			m_MachineMainPanel.widgetsAreStatic = _isStatic;
		}
	}
	
	public void AlignCenterMachineIcon() {
		// The strip width is n icons plus n−1 gaps, using the builder's cell x as the gap. For
		// example, 3 machines with a cell x of 20 give 350*3 + 20*2 = 1090.
		float fIconSumWidth = c_iMachineIconWidth * m_MachineCtrl.m_MachineDataList.Count + m_MachineIconBuilder.m_CellSizeV2.x * (m_MachineCtrl.m_MachineDataList.Count - 1);

		// The content is centered and dragging switched off only when the whole strip fits inside
		// the mask. A longer list keeps its current pivot and stays scrollable.
		if(fIconSumWidth < m_MaskPanel.GetViewSize().x){
			var scrollView = m_MachineIconScrollView.m_IconScrollView;
			scrollView.disableDragIfFits = true;
			scrollView.contentPivot = UIWidget.Pivot.Center;
			scrollView.ResetPosition();
		}
	}
	
	public void CreatMachineIcon(){
		if(m_MachineIconBuilder != null && m_MachineIconScrollView != null){
			m_MachineIconBuilder.CreatMachineIcon(m_MachineCtrl.m_MachineDataList);
		}
	}
	
    public void AddMachineIconClickTriggerHandler(GameObject _TargerObj, int _iId, MachineData.MachineEntranceType _type, MachineData.MachineStateType _state) {
        // Reuses an existing OnClick sender on the object if it finds one, and otherwise adds a
        // new one.
        MachineIconEventSender[] Components = _TargerObj.GetComponents<MachineIconEventSender>();
        MachineIconEventSender Component = null;
        if (Components != null) {
            for (int i = 0; i < Components.Length; i++) {
                if (Components[i].trigger == MachineIconEventSender.Trigger.OnClick) {
                    Component = Components[i];
                    break;
                }
            }    
        }
        if (Component == null) {
            Component = _TargerObj.AddComponent<MachineIconEventSender>();
            Component.trigger = MachineIconEventSender.Trigger.OnClick;
        }
        // The handler is attached with +=, so calling this twice on the same object makes one
        // click run OnMachineIconClick twice.
        Component.OnTriggerEvent += OnMachineIconClick;
        Component.m_iID = _iId;        
    }

    /// <summary>
    /// Same find-or-add steps as the click version, but for the OnPress trigger.
    /// </summary>
    public void AddMachineIconPressTriggerHandler(GameObject _TargerObj, int _iId, MachineData.MachineEntranceType _type, MachineData.MachineStateType _state) {
        MachineIconEventSender[] Components = _TargerObj.GetComponents<MachineIconEventSender>();
        MachineIconEventSender Component = null;
        if (Components != null) {
            for (int i = 0; i < Components.Length; i++) {
                if (Components[i].trigger == MachineIconEventSender.Trigger.OnPress) {
                    Component = Components[i];
                    break;
                }
            }
        }
        if (Component == null) {
            Component = _TargerObj.AddComponent<MachineIconEventSender>();
            Component.trigger = MachineIconEventSender.Trigger.OnPress;
        }
        Component.OnTriggerEvent += OnMachineIconPress;
        Component.m_iID = _iId;
    }

	void OnMachineIconClick(object sender, System.EventArgs e){
		// The machine comes from the event args, not from the ID stored on the sender.
		MachineIconEventSender.OnTriggerArgs theArgs = e as MachineIconEventSender.OnTriggerArgs;

		// Also stored in the field, because the long-press coroutine reads m_MachineData later.
		m_MachineData = theArgs._MachineData;
		
		MachineOnSelect(m_MachineData);

		// The confirm sound plays on every click, including taps ignored after a drag and taps on
		// disabled machines.
		PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.BTN_CONFIRM);
	}

	void OnMachineIconPress(object sender, System.EventArgs e){
		MachineIconEventSender.OnTriggerArgs theArgs = e as MachineIconEventSender.OnTriggerArgs;

		m_MachineData = theArgs._MachineData;

		// A press starts the delete timer only for an enabled machine, and only while no popup is
		// showing.
		if(PopUpMessageCtrl.IsNowShowMessage() == false && m_MachineData.m_isMachineEnable){
			MachineOnPress(m_MachineData);
		}
	}

	public void RemoteStartMachine(MachineData _Data) {
		if(_Data != null) {
			// Goes through the same drag check as a tap. If a drag just happened, the remote start
			// is skipped and the flag is cleared.
			MachineOnSelect(_Data);
		}
	}
	
	void MachineOnSelect(MachineData _Data){
		if(m_isDrag == false) {
			// Cancels only calls to RemoveMachine scheduled with Invoke. The long-press coroutine
			// is stopped separately, through m_DelMachineCor.
			base.CancelInvoke("RemoveMachine");
			// Advances the beginners' guide before the entrance checks run.
			BeginnersGuideController.MonoRef.Transit("StepMI-SelectMachine", 0, null);
			CheckIconEnterance(_Data);
		}

		// Cleared on every call, so only the first tap after a drag is swallowed.
		m_isDrag = false;
	}

	void SetTutorial(string _sMachineID) {
		if(_sMachineID == "dalverexHelloDoggy" && TutorialCtrl.Instance.IsNeedTutorialMode() && TutorialCtrl.Instance.m_TutorialStep == TutorialCtrl.TutorialStep.CLICK_MACHINE){
			TutorialCtrl.Instance.NextStep();
		}
	}

	void MachineOnPress(MachineData _Data){
		// A second press restarts the timer instead of stacking a second one, by stopping the
		// earlier coroutine first.
		if(m_DelMachineCor != null) {
			StopCoroutine(m_DelMachineCor);
			m_DelMachineCor = null;
		}
		m_DelMachineCor = StartCoroutine(RemoveMachine());
		m_isDrag = false;
	}

	IEnumerator RemoveMachine(){
		// The delay is read from ArgsCtrl when the press starts, and Update can stop the coroutine
		// during this wait.
		yield return new WaitForSeconds(ArgsCtrl.Instance.m_fDelMachinePressTime);

		// After the wait, the prompt appears only if the list is still not dragging, no drag was
		// flagged, and the machine is downloaded.
		if(m_MachineIconScrollView.IsIconScrollViewDragging() == false && m_isDrag == false && m_MachineData.m_isDownload) {
			
			GameObject WarnningMessage = PopUpMessageCtrl.ShowMachineToolPopUpMessage(PopUpMessageCtrl.MachineToolMessageType.DELETE_MACHINE_MESSAGE, m_MachineData, true);

			if(WarnningMessage != null&& WarnningMessage.GetComponent<DeleteMachineMessageWindow>() != null){

				DeleteMachineMessageWindow DeleteWindow = WarnningMessage.GetComponent<DeleteMachineMessageWindow>();
				// The window calls back by method name, so renaming RemoveMachineCallback breaks
				// this link.
				DeleteWindow.SetCallbackTarget(this.gameObject, "RemoveMachineCallback");
			}
		}
		// Cleared whether or not a popup was shown, so the next press starts from a clean state.
		m_DelMachineCor = null;
	}
	
	public void RemoveMachineCallback(string strMachineName) {
		// Marks the named machine's icon as not downloaded once the delete goes through.
		m_MachineIconBuilder.RefreshMachineDownloadState(strMachineName, false);
	}
	
	// Update is called once per frame
	void Update () {
		// Polled every frame. Any drag both flags the next tap to be ignored and cancels a pending
		// long-press delete.
		if(m_MachineIconScrollView.IsIconScrollViewDragging()){
			m_isDrag = true;
			if (m_DelMachineCor != null){
				StopCoroutine(m_DelMachineCor);
				m_DelMachineCor = null;
			}
		}

		// A popup that appears during a press also cancels the delete timer, without changing the
		// drag flag.
		if(PopUpMessageCtrl.IsNowShowMessage()){
			if (m_DelMachineCor != null){
				StopCoroutine(m_DelMachineCor);
				m_DelMachineCor = null;
			}
		}
	}
	
	
	public void CheckIconEnterance(MachineData _Data){
		// The tap is logged before any check, so taps on coming-soon and disabled machines are
		// logged too.
		LogCtrl.Instance.LogPlayerGameEvent(_Data.m_sMachineName, LogCtrl.GAME_EVENT.TAP);
		if(_Data.m_sMachineID == MachineData.Machine_Comingsoon_ID){
			return;
		}

		if(!_Data.m_isMachineEnable){
			return;
		}
		
		// A VIP-locked machine above the player's VIP level first tries a flash-sale popup, then
		// falls back to the coin store. If TopBarMainRoot.Instance is null, this condition fails
		// and the machine goes to LoadingPassage instead.
		if(_Data.m_sVipLockType == "lock" && _Data.m_sVipLockType == "lock" && UserData.Instance.m_iVIPLv < _Data.m_iVIPLockLevel && TopBarMainRoot.Instance != null){
			bool isShowFlashSale = BuyCtrl.FlashSalePopUp(true);
			if (isShowFlashSale) return;

			if(TopBarMainRoot.Instance != null){
				TopBarMainRoot.Instance.ClickCoinButton(false, "coin");
			}
		}else{
			LoadingPassage(_Data);
		}
	}

	/// <summary>
	/// Checks in this order: enabled, then downloaded, then the player's level at or above the
	/// machine's limit level, then the entrance type. A machine above the player's level does
	/// nothing here.
	/// </summary>
	private void LoadingPassage(MachineData _Data){
		if(_Data.m_isMachineEnable){
			
			if(_Data.m_isDownload){
				//check machine lv
				if(_Data.m_iLimitLevel <= UserData.Instance.m_iLv) {
					
					switch(_Data.m_MachineEnteranceType){
						case MachineData.MachineEntranceType.NONE:
							Debug.LogError("The Machine Doenent Set MachineData.MachineEntranceType!!");
							break;
						case MachineData.MachineEntranceType.SLOT:
							// A slot in fever state skips bet selection and enters directly with
							// its fever bet ID. Any other slot shows the select-bet popup.
							if(_Data.m_isFeverGameState){
								DragonCtrl.s_iInitBetID = _Data.m_iFeverBetID;
								DragonCtrl.s_sNowMachineID = _Data.m_sMachineID;
								DragonCtrl.s_sNowMachineName = _Data.m_sMachineName;
								DragonCtrl.s_NowMachineFeverState = DragonCtrl.FeverState.NONE;

								EnterMachine(_Data);
							}else{
								PopUpMessageCtrl.ShowMachineToolPopUpMessage(PopUpMessageCtrl.MachineToolMessageType.SELECT_BET_MESSAGE, _Data, true);
							}
							break;
						case MachineData.MachineEntranceType.FISH:
						case MachineData.MachineEntranceType.GENERIC:
							Debug.Log("=====================Ocean King2==========================", Debug.PrintLevel.all);
                            PopUpMessageCtrl.ShowMachineToolPopUpMessage(PopUpMessageCtrl.MachineToolMessageType.SELECT_BET_MESSAGE, _Data, true);
							break;
						default:
							Debug.LogError("Dosent Set Machine Type in Loading Passage!! " + _Data.m_MachineEnteranceType);
							break;
					}
				}
			}else{
				Debug.Log("Show Dpwnload Message", Debug.PrintLevel.all);
				// The download popup is not shown while a download is queued or running, so
				// repeated taps do not reopen it.
				if(_Data.m_MachineState != MachineData.MachineStateType.WAIT_FOR_DOWNLOAD && _Data.m_MachineState != MachineData.MachineStateType.DOWNLOADING) {
					PopUpMessageCtrl.ShowMachineToolPopUpMessage(PopUpMessageCtrl.MachineToolMessageType.DOWNLOAD_MACHINE_MESSAGE, _Data, true);
				}
			}
		}
	}

	/// <summary>
	/// Runs once a bet is chosen. It writes the bet and machine identity into DragonCtrl's statics
	/// before EnterMachine loads the scene. A fish machine also stores the total bet on a
	/// LobbyDataWithFishHonter, which is created here if it does not exist yet.
	/// </summary>
	public void EnterMachineWithSelectBet(MachineData _MachineData, int _iBetID, int _iTotalBet){

		DragonCtrl.s_iInitBetID = _iBetID;
		DragonCtrl.s_iChooseBetID = _iBetID;

		DragonCtrl.s_sNowMachineID = _MachineData.m_sMachineID;
		DragonCtrl.s_sNowMachineName = _MachineData.m_sMachineName;
		DragonCtrl.s_NowMachineFeverState = DragonCtrl.FeverState.NONE;

		if(_MachineData.m_MachineEnteranceType == MachineData.MachineEntranceType.FISH){
			if(DragonCtrl.s_LobbyDataWithFishHonter == null){
				DragonCtrl.s_LobbyDataWithFishHonter = new LobbyDataWithFishHonter();
			}
			DragonCtrl.s_LobbyDataWithFishHonter.m_iInitBet = _iTotalBet;
		}

		LogCtrl.Instance.LogPlayerGameEvent(_MachineData.m_sMachineName, LogCtrl.GAME_EVENT.OPEN_BET_PANEL);
		EnterMachine(_MachineData);
	}

	private void EnterMachine(MachineData _MachineData){

		if(MachineIconScrollView.MonoRef != null) {
			// Saves the list's position and clip offset so that MachineIconScrollView.Awake can
			// restore the scroll when the lobby is rebuilt.
			DragonCtrl.s_fRecordMachineMenuObjX = MachineIconScrollView.MonoRef.gameObject.transform.localPosition.x;
			DragonCtrl.s_fRecordMachineMenuPanelX = MachineIconScrollView.MonoRef.m_ScrollPanel.clipOffset.x;
		}else{
			Debug.LogError("MachineIconScrollView.MonoRef == null");
		}


		// Only SLOT and GENERIC machines load the machine scene here. A FISH machine gets its
		// state recorded, but no scene is loaded by this method.
		if(_MachineData.m_MachineEnteranceType == MachineData.MachineEntranceType.SLOT || 
			_MachineData.m_MachineEnteranceType == MachineData.MachineEntranceType.GENERIC){
			LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine, true, string.Empty);
		}
	}

	private void AllMachineIconSetJackpot(){
		MachineIcon[] MachineIconAry = m_MachineIconBuilder.m_MachineIconAry;
		// Each icon re-checks its jackpot first, because the linking pass below reads every icon's
		// jackpot counter data.
		for(int i = MachineIconAry.Length - 1; i >= 0 ;i--){
			MachineIconAry[i].CheckJackpot();
		}

		CheckAllLinkingJackpot();
	}

	/// <summary>
	/// Walks the icons in array order and treats each run of consecutive icons with the same
	/// non-empty link ID as one group. Counts of FULL and LARGE icons build up across the run and
	/// are handed to the run's last icon. For example, link IDs A(LARGE), A(FULL), B(FULL) give the
	/// second icon (1,1) and the third (0,1), while the first icon gets nothing.
	/// </summary>
	private void CheckAllLinkingJackpot(){
		
		MachineIcon[] MachineIconAry = m_MachineIconBuilder.m_MachineIconAry;

		string sCheckID = string.Empty;
		int iCheckLargeCount = 0;
		int iCheckFullCount = 0;

		for(int i = 0; i < MachineIconAry.Length; i++){

			if(MachineIconAry[i].GetJackpotCounter != null && 
				MachineIconAry[i].GetJackpotCounter.GetMachineIconJPData != null && 
				!string.IsNullOrEmpty(MachineIconAry[i].GetJackpotCounter.GetMachineIconJPData.m_sLinkID)) {
				sCheckID = MachineIconAry[i].GetJackpotCounter.GetMachineIconJPData.m_sLinkID;

				if(MachineIconAry[i].m_MachineData.m_IconSizeType == MachineData.SizeType.FULL) {
					iCheckFullCount++;
				}else if(MachineIconAry[i].m_MachineData.m_IconSizeType == MachineData.SizeType.LARGE) {
					iCheckLargeCount++;
				}

				// If the next icon has the same link ID, counting continues. Otherwise the run
				// closes on this icon and the counters reset.
				if(i + 1 < MachineIconAry.Length) {
					
					if(MachineIconAry[i + 1].GetJackpotCounter != null && MachineIconAry[i + 1].GetJackpotCounter.GetMachineIconJPData != null && MachineIconAry[i + 1].GetJackpotCounter.GetMachineIconJPData.m_sLinkID == sCheckID ) {
						continue;
					}else{

						MachineIconAry[i].SetLinkJpCounter(iCheckLargeCount, iCheckFullCount, MachineIconAry[i].GetJackpotCounter.GetMachineIconJPData);

						iCheckLargeCount = 0;
						iCheckFullCount = 0;
					}
					
				}else{
					// The last element in the array always closes its run.
					MachineIconAry[i].SetLinkJpCounter(iCheckLargeCount, iCheckFullCount, MachineIconAry[i].GetJackpotCounter.GetMachineIconJPData);

					iCheckLargeCount = 0;
					iCheckFullCount = 0;
				}
			}else{
				// Nothing is counted across an icon that has no link ID.
				iCheckLargeCount = 0;
				iCheckFullCount = 0;
			}
		}
	}

	void Register(){
		// The handler runs on every jackpot info event and rebuilds the link counts from scratch
		// each time.
		LobbyMachineJackpotCtrl.Instance.OnGetMachineJpInfo += AllMachineIconSetJackpot;
	}

	void UnRegister(){
		LobbyMachineJackpotCtrl.Instance.OnGetMachineJpInfo -= AllMachineIconSetJackpot;
	}
}
