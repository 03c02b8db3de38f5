/*
 * Shows achievement popups one at a time on a UI grid and paces them with Unity Invoke timers.
 * HUDMainCtrl's OnAchievementHUD event passes data into HUDSwitch, which enables display and calls
 * CheckHUD. CheckHUD shows the stored item through DisplayHUD, which schedules the next CheckHUD
 * after the spacing time. Once no item is stored, CheckHUD disables display and calls ShowNextHUD
 * on the controller. While a popup message is open, checking is deferred and polled every 0.1
 * seconds. Items go to the static trigger delegate when one is set, and otherwise to a prefab
 * created under m_Root.
 */
using System;
using UnityEngine;

public class AchievementHUDManager : MonoBehaviour
{
    #region Enum
	/// <summary>
	/// These names are passed to Invoke and CancelInvoke through ToString, so each must match a
	/// method name of this class exactly.
	/// </summary>
	private enum InvokeFunctionName
	{
		CheckHUD,
		HUDRemote
	}
    #endregion Enum

    #region Delegate
	public delegate void AchievementHUDTrigger(AchievementHUDData _Data);
    #endregion Delegate

    #region variable
    /// <summary>
    /// When set, items go to this delegate instead of spawning the prefab, with m_fStayTime filled
    /// in from the disappear time.
    /// </summary>
    public static AchievementHUDTrigger s_OnAchievementHUDTrigger;

	public Transform m_Root;
	public GameObject m_HUDObj;
	public UIGrid m_RootGrid;

	private bool m_isEnable;
	private HUDMainCtrl m_Ctrl;
	private AchievementHUDData m_HUDData;
	/// <summary>
	/// Both times start at -1; Init replaces them only with positive ArgsCtrl values, while
	/// SetSpacingTime and SetDisappearTime overwrite them directly.
	/// </summary>
	public float m_fHUDSpacingTime = -1;
	public float m_fHUDDisappearTime = -1;
	private float m_fRemoteDelayTime = 1.0f;
    #endregion variable

	#region Unity function

	void Awake()
	{
        s_monoRef = this;
		m_Ctrl = HUDMainCtrl.Instance;
		Invoke ("Init",0.1f);
		SetPosition ();
	}

	void Start()
	{
		m_RootGrid.m_isUsingInAchievement = true;
		// The first ShowNextHUD request goes out one second after Start, through HUDRemote.
		Invoke (InvokeFunctionName.HUDRemote.ToString (), m_fRemoteDelayTime);
		m_Ctrl.OnAchievementHUD += new HUDMainCtrl.AchievementHUD (HUDSwitch);
	}

	void OnDestroy()
	{
		if (m_Ctrl != null) {
			// Removing a newly built delegate works because delegates with the same target and
			// method compare equal.
			m_Ctrl.OnAchievementHUD -= new HUDMainCtrl.AchievementHUD (HUDSwitch);
		}
	}

	#endregion Unity function

	#region Public function

	public void HUDSwitch(AchievementHUDData _data)
	{
		// When the achievement display switch is off, the status is forced to false even if data
		// is given.
		bool _Status = _data != null ? true : false;

		// check switch
		if (!ArgsCtrl.Instance.m_isDisplayAchievement) {
			_Status = false;
		}

		Debug.Log ("Achievement HUD :: " + _Status,Debug.PrintLevel.all);

		// Only a change of state goes further, so a call with new data while display is already
		// enabled returns here and does not replace m_HUDData.
		if (m_isEnable == _Status) {
			return;
		}

		m_isEnable = _Status;
		
		if (m_isEnable) {
			m_HUDData = _data;
			CheckHUD ();
		} else {
			// Only pending CheckHUD calls are cancelled; an InvokeUpdate poll that is running
			// finds m_isEnable false once the popup closes, and then stops.
			CancelInvoke (InvokeFunctionName.CheckHUD.ToString ());
		}
	}

	public void SetGridCell(Vector2 _CellV2)
	{
		if (m_RootGrid != null) {
			m_RootGrid.cellWidth = _CellV2.x;
			m_RootGrid.cellHeight = _CellV2.y;
			m_RootGrid.Reposition ();
		}
	}

	public void Reposition()
	{
		if (m_RootGrid != null) {
			m_RootGrid.Reposition ();
		}
	}

	public void SetSpacingTime(float _fSpacingTime)
	{
		m_fHUDSpacingTime = _fSpacingTime;
	}

	public void SetDisappearTime(float _fHUDDisappearTime)
	{
		m_fHUDDisappearTime = _fHUDDisappearTime;
	}
	#endregion Public function

	#region Private function
	private void Init()
	{
		ArgsCtrl _Ctrl = ArgsCtrl.Instance;
		if (_Ctrl == null) {
			return;
		}
		
		if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE) {
			// A zero or negative configured value keeps the current one; for example, a machine
			// spacing of 0 leaves an inspector value of 3 in place.
			m_fHUDSpacingTime = _Ctrl.m_fMachineAchievementHUDSpacingTime <= 0 ? m_fHUDSpacingTime : _Ctrl.m_fMachineAchievementHUDSpacingTime;
			m_fHUDDisappearTime = _Ctrl.m_fMachineAchievementHUDDisappearTime <= 0 ? m_fHUDDisappearTime : _Ctrl.m_fMachineAchievementHUDDisappearTime;
		} else {
			m_fHUDSpacingTime = _Ctrl.m_fLobbyAchievementHUDSpacingTime <= 0 ? m_fHUDSpacingTime : _Ctrl.m_fLobbyAchievementHUDSpacingTime;
			m_fHUDDisappearTime = _Ctrl.m_fLobbyAchievementHUDDisappearTime <= 0 ? m_fHUDDisappearTime : _Ctrl.m_fLobbyAchievementHUDDisappearTime;
		}
	}

	private void SetPosition()
	{
		float _scale = BaseFunc.GetResizeRate (1.5f);
		
		// The two terms reduce to half of width / multiplier / scale; for example, width 1920,
		// multiplier 2 and scale 1 give 960 − 480 = 480.
		float _fX = (((float)Screen.width / BaseFunc.GetRootPixelMultiplier()) / _scale) - (((float)Screen.width / BaseFunc.GetRootPixelMultiplier()) / _scale / 2);
		
        gameObject.transform.localPosition = new Vector3(_fX, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
	}

	private void InvokeUpdate()
	{
		// On the first poll with no popup open, the poll stops repeating and CheckHUD runs again.
		if (!PopUpMessageCtrl.IsNowShowMessage()) {
			CancelInvoke ("InvokeUpdate");
			CheckHUD ();
		}
	}

	private void CheckHUD()
	{
        if (PopUpMessageCtrl.IsNowShowMessage())
        {
			// Display is deferred, not skipped: the stored item stays in m_HUDData until the popup
			// closes.
			InvokeRepeating("InvokeUpdate", 0.1f, 0.1f);
            return;
		}

		if (!m_isEnable) {
			CancelInvoke (InvokeFunctionName.CheckHUD.ToString ());
			return;
		}

		if (m_HUDData == null) {
			// Display is disabled first, so a HUDSwitch call with data that follows from
			// ShowNextHUD sees a change from false to true and is accepted.
			HUDSwitch(null);
			m_Ctrl.ShowNextHUD();
		} else {
			DisplayHUD(m_HUDData);
			// Cleared so that the CheckHUD scheduled by DisplayHUD, which runs later, finds no
			// item and asks for the next one.
			m_HUDData = null;
		}
	}

	private void DisplayHUD(AchievementHUDData _Data)
	{
		if (_Data == null) {
			return;
		}

		if (s_OnAchievementHUDTrigger == null) {
			// The prefab is fetched again for each display, and the reference is dropped
			// afterwards.
			m_HUDObj = BundleCtrl.Instance.GetResObject ("AchievementHUD_Prefab") as GameObject;
			if (m_Root != null && m_HUDObj != null) {
				GameObject _obj = Instantiate (m_HUDObj) as GameObject;
				_obj.transform.parent = m_Root;
				_obj.name = _Data.m_PicData.m_sPicName;
				_obj.transform.localScale = new Vector3 (1, 1, 1);
				// Scale and position are reset after parenting; the grid reposition below then
				// lays out all spawned entries.
				_obj.transform.localPosition = new Vector3 (0, -1, 0);

				AchievementHUD _HUD = _obj.GetComponent<AchievementHUD> ();
				_HUD.SetUI (_Data);
				_HUD.SetDestroyTime (m_fHUDDisappearTime);
				m_RootGrid.Reposition ();
				m_Ctrl.SuccessToDisplayHUD ();
			}

			m_HUDObj = null;
		} else {
			_Data.m_fStayTime = m_fHUDDisappearTime;
			s_OnAchievementHUDTrigger(_Data);
			m_Ctrl.SuccessToDisplayHUD ();
		}

		// Scheduled in both branches, including when the prefab could not be loaded, so the chain
		// goes on after the spacing time.
		Invoke ("CheckHUD", m_fHUDSpacingTime);
	}

	private void HUDRemote()
	{
		// Called once, by the delayed Invoke set up in Start.
		m_Ctrl.ShowNextHUD ();
	}


	#endregion Private function

    #region singleton
    private static AchievementHUDManager s_monoRef = null;
    public static AchievementHUDManager MonoRef
    {
        get
        {
            return s_monoRef;
        }
    }
    #endregion
}
