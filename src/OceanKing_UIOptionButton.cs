/*
 * Drives a side option menu. The switch button opens and closes it with NGUI tweens, and the other
 * buttons raise static events for exit, info, fish and sale. A dialog toggle is also saved locally
 * and broadcast. There are two menu layouts, and flash-sale notifications choose between them and
 * enable the sale button. Tutorial mode opens the menu and closes it after an interval; closing
 * the menu by hand ends the tutorial.
 */
using UnityEngine;
using System.Collections;
using OceanKing;

public class OceanKing_UIOptionButton : MonoBehaviour 
{
	//button
	private	enum BtnType{EXIT, FISH, INFO, AUTO};
	public GameObject [] 	m_DialogBan;	
	/// <summary>
	/// OptionBtnsOn shows index 0 when there is no sale store and index 1 when there is, so both
	/// layouts must be assigned.
	/// </summary>
	public GameObject [] m_OptionMenuList;	//Menu種類 目前有四顆button和五顆button兩種
	private GameObject m_SaleBtnGo = null;

	//time tweener
	private float m_fLastTime;
	private float m_fAnimeTime;
	private bool m_bOpenup = true;

	//tutorial
	public float TutorialAutoCloseInterval = 7f;
	private bool isTutorial;
	private bool isOpenDialog;
	private Coroutine coTutorial;
	private bool haveSaleStore = false;
	

	//事件
	public delegate void ExitAction();
	public static event ExitAction OnExitButtonEvent;
	public delegate void InfoAction(bool isShowDontDisplayNext);
	public static event InfoAction OnInfoButtonEvent;
	public delegate void FishAction(bool playSound = true);
	public static event FishAction OnFishButtonEvent;
	public delegate void DialogAction(bool isPlaySound);
	public static event DialogAction OnDialogButtonEvent;	
	
	public delegate void SaleAction(bool playSound = true);
	public static event SaleAction OnSaleButtonEvent;
	public delegate void SideMenuOpenAction(bool isOpen = true);
	public static event SideMenuOpenAction OnSideMenuOpenEvent;

	#region	for Tutorial
	/// <summary>
	/// A negative interval turns tutorial mode off; any other value becomes the auto-close time.
	/// The menu opens in either case.
	/// </summary>
	public void SetTutorialAutoCloseInterval(float _interval)
	{
		OptionBtnsOn();
		
		if(_interval < 0f)
		{
			isTutorial = false;
		}
		else
		{
			isTutorial = true;
			TutorialAutoCloseInterval = _interval;			
		}
	}
	#endregion

	public void OnSwitchEvent()
    {
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f);

        // m_bOpenup holds the state the menu should reach. It starts true, so the first press
        // closes the menu.
        m_bOpenup = !m_bOpenup;

        if (m_bOpenup)
        {
            OptionBtnsOn();

			if(OnSideMenuOpenEvent != null)
				OnSideMenuOpenEvent(true);
        }
        else
        {
            OptionBtnsOff();

			if(OnSideMenuOpenEvent != null)
				OnSideMenuOpenEvent(false);
        }
    }
	
	public void OnExitEvent()
	{
		if(OnExitButtonEvent != null)
			OnExitButtonEvent();
	}
	
	public void OnInfoEvent()
	{
		if(OnInfoButtonEvent != null)
			OnInfoButtonEvent(false);		
	}
	
	public void OnFishEvent()
	{
		if (OnFishButtonEvent != null)
			OnFishButtonEvent();

	}

	public void OnDialogEvent()
	{
		// An open dialog hides both ban objects and a closed one shows them; the new state is then
		// saved and broadcast.
		isOpenDialog = !isOpenDialog;
		
		if(isOpenDialog)
		{
			m_DialogBan[0].SetActive(false);
			m_DialogBan[1].SetActive(false);
		}
		else
		{
			m_DialogBan[0].SetActive(true);
			m_DialogBan[1].SetActive(true);
		}
		
		//儲存狀態
		SaveDialogEventToLocal();


		if(OnDialogButtonEvent != null)
			OnDialogButtonEvent(isOpenDialog);
	}

	public void OnSaleEvent()
	{				
		if (OnSaleButtonEvent != null)
			OnSaleButtonEvent ();
	}
	void SaveDialogEventToLocal()
	{
		int saveInt = isOpenDialog ? 1 : 0;
		Local.SetInt(SaveType.OC_DIALOG_EVENT, saveInt);
	}

	void ReSetDialogBan()
	{
		m_DialogBan[0].SetActive(!isOpenDialog);
		m_DialogBan[1].SetActive(!isOpenDialog);
	}

	void OptionBtnsOn()
	{
		if (m_OptionMenuList [0] != null) 
		{
			m_OptionMenuList [0].SetActive (!haveSaleStore);
		}
		if (m_OptionMenuList [1] != null) 
		{
			m_OptionMenuList [1].SetActive (haveSaleStore);
		}


		TweenHeight [] th = GetComponentsInChildren<TweenHeight> ();
		TweenPosition tp = GetComponentInChildren<TweenPosition>();
		TweenRotation tr = GetComponentInChildren<TweenRotation>();
		
		//position是彈簧的基座，所以最後才成立
		if(tp != null)
		{
			tp.delay = 0.25f;
			tp.PlayForward();
		}
		if(tr != null)
		{
			tr.delay = 0.5f;
			tr.PlayForward();
		}		
		if(th != null)
		{
			for(int i=0; i<th.Length; i++)
			{
				th[i].delay = 0f;
				th[i].PlayForward();
			}	
		}
	}
	
	void OptionBtnsOff()
	{
		TweenHeight [] th = GetComponentsInChildren<TweenHeight> ();
		TweenPosition tp = GetComponentInChildren<TweenPosition>();
		TweenRotation tr = GetComponentInChildren<TweenRotation>();
		
		//position是彈簧的基座，所以最先被收掉
		if(tp != null)
		{
			tp.delay = 0f;
			tp.PlayReverse();
		}
		if(tr != null)
		{
			tr.delay = 0f;
			tr.PlayReverse();
		}		
		if(th != null)
		{
			for(int i=0; i<th.Length; i++)
			{
				th[i].delay = 0.25f;
				th[i].PlayReverse();
			}	
		}
		
		
		// Closing the menu during the tutorial stops the auto-close coroutine.
		if(isTutorial)
		{
			//中斷教學
			EndTutorial();
		}
	}

    public void GameInfoTutorialShow()
    {
        OnInfoEvent();
    }
	
	public void StartTutorial()
	{
		if(isTutorial)
		{
			OptionBtnsOn();		
			coTutorial = StartCoroutine( CloseOptionMenuAuto() );
		}
	}

	/// <summary>
	/// isTutorial is cleared only if a tutorial coroutine was started.
	/// </summary>
	void EndTutorial()
	{
		if(coTutorial != null)
		{
			StopCoroutine(coTutorial);
			isTutorial = false;
		}
	}

	/// <summary>
	/// Waits one frame, then subscribes to flash-sale changes and resets that system. After the
	/// interval it closes the menu and records it as closed, so the next switch press opens it
	/// again.
	/// </summary>
	IEnumerator CloseOptionMenuAuto()
	{
		yield return null;
		if (FlashSaleRoot.Instance != null) 
		{
			FlashSaleRoot.Instance.OnFlashSaleSwitch += SetSaleBtnDisplay;
			FlashSaleRoot.Instance.ResetToInit ();
		}

		yield return new WaitForSeconds(TutorialAutoCloseInterval);	//輔助遊戲資訊秒數
		m_bOpenup = false;
		OptionBtnsOff();
	}

	#region public

	/// <summary>
	/// 從本地端獲得對話框狀況
	/// </summary>
	public void SetDialogByLocalConfig()
	{
		if(Local.HasKey(SaveType.OC_DIALOG_EVENT))
		{
			// A stored value of 1 means open. The ban objects are restored to match, and listeners
			// are told the stored state.
			isOpenDialog = Local.GetInt(SaveType.OC_DIALOG_EVENT) == 1 ? true : false;
		
			ReSetDialogBan();

			if(OnDialogButtonEvent != null)
				OnDialogButtonEvent(isOpenDialog);
		}
	}
	
	#endregion
	
	#region monobehavour
	void Start () 
	{
		isTutorial = true;
		isOpenDialog = true;
		haveSaleStore = false;
		// Indexing an array with fewer than two entries throws; the catch logs that both menu
		// layouts must be set.
		try
		{
			if(m_OptionMenuList[0] != null) m_OptionMenuList[0].SetActive ( false );
			if (m_OptionMenuList [1] != null) m_OptionMenuList [1].SetActive (true);
		}
		catch(System.Exception)
		{
			Debug.LogError ("menu有四顆和五顆都要設定");
		}
		// Finds the child button named "Button_sale" and disables it until a sale is reported.
		UIButton [] buttons = GetComponentsInChildren<UIButton>();
		if (buttons != null) {
			for(int i = 0; i < buttons.Length; i++){
				if(buttons[i].name == "Button_sale"){
					m_SaleBtnGo = buttons[i].gameObject;
					BaseFunc.SetButtonEnble( m_SaleBtnGo.GetComponent<UIButton>(), false);
					break;
				}
			}
		}

	}

	void OnDestroy()
	{
		if (FlashSaleRoot.Instance != null) 
		{
			FlashSaleRoot.Instance.OnFlashSaleSwitch -= SetSaleBtnDisplay;
		}
	}
	void SetSaleBtnDisplay ( bool display )
	{
		haveSaleStore = display;
		// When a sale turns on and layout 1 is hidden, switches to layout 1. Outside the tutorial
		// the menu is then closed.
		if ( display && m_OptionMenuList[1] != null && !m_OptionMenuList[1].activeSelf )
		{
			if (m_OptionMenuList [0] != null) m_OptionMenuList [0].SetActive (false );
			m_OptionMenuList [1].SetActive (true);
			if ( !isTutorial )
			{
				OptionBtnsOff ();
			}
		}

		if ( m_SaleBtnGo != null )
		{
			// The sale button's enabled state follows every report, on or off.
			BaseFunc.SetButtonEnble( m_SaleBtnGo.GetComponent<UIButton>(), display );
		}
	}
	#endregion
}
