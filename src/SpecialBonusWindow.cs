/*
 * Drives the special-bonus lobby panel from the values SpecialBonusCtrl keeps. OnEnable hooks the
 * controller's static events, the mini-game's CD callback, the app-resume duration callback and
 * the coin event, and OnDisable removes them again. Start shows a loading screen and asks the
 * server for info. Each reply handler redraws the progress bar, the countdown label and the
 * effects, then restarts a single Count coroutine that ticks the shared countdown once a second.
 * CheckEffect runs on every tick and picks the title, lights, particles and button state from the
 * bonus count and the countdown. Collecting a bonus starts a timed chain of Invoke calls for the
 * coin label, the flying coins and the top bar update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ark;
using BeginnersGuide;

public class SpecialBonusWindow : MonoBehaviour {
	
	public GameObject m_LoadingScreen;
    public UIButton m_SpecialBonusButton;
    public UILabel  m_CDLabel;
	public UISprite m_TitleSprite;
	public ScrollBarManager m_ScrollBarManager;
    public FireworkManager m_FireworkManager;
    public AudioCtrlManager m_AudioCtrlManager;
    public GameObject m_Light;
	public GameObject m_LightEffect;
	public GameObject m_PointLight;	
	public UILabel m_GetCoinNumLabel;
    public UISprite m_SpecialBg;
	public SpecialBonusBuff m_SpecialBonusBuff;
    public GameObject m_TutorialObj;

    /// <summary>
    /// Shared singleton, so the countdown and bonus count written by its callbacks are read
    /// directly here.
    /// </summary>
    private SpecialBonusCtrl m_Ctrl = SpecialBonusCtrl.Instance;
	
	/// <summary>
	/// Holds the only running countdown. Every restart stops the previous one first; otherwise two
	/// coroutines would each subtract a second per tick.
	/// </summary>
	private Coroutine m_CountCor;
	
	/// <summary>
	/// Target for InvokeCoinFly: the repeating invoke stops when m_iCoinFlyCount reaches this
	/// amount.
	/// </summary>
	private int m_iCoinFlyAmount;
	private int m_iCoinFlyCount;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; SpecialBonusCtrl uses it to host the golden popup
	/// coroutine.
	/// </summary>
	private static SpecialBonusWindow _MonoRef = null;
	public static SpecialBonusWindow MonoRef
    {
        get
        {
            return _MonoRef;
        }
    }
	
	public GameObject m_CollectEffect;
	public ParticleSystem[] m_SuperEffect;
	
	void Awake()
	{
		_MonoRef = this;
	}

	// Use this for initialization
	void Start () {
		// Forcing -2 makes RemoteSendGetInfo send the request even if an earlier window left a
		// countdown in the shared controller. The button stays disabled and the loading screen
		// stays up until GetUserSPInfoCallback runs.
		m_Ctrl.m_iSpecialCD = -2;
		BaseFunc.SetButtonEnble( m_SpecialBonusButton, false );
		m_LoadingScreen.SetActive( true );
		RemoteSendGetInfo();
	}
	
	void OnDestroy()
	{
		_MonoRef = null;
	}

	private void RemoteSendGetInfo()
	{
		if(m_Ctrl.m_iSpecialCD <= -2)
		{
			m_Ctrl.SendGetUserSpecialBonusInfo();	
		}
	}
	
    /// <summary>
    /// Passing false hides the object first, but the tutorial checks below still run and can show
    /// it again when the tutorial is at CLICK_SPECIAL_BONUS.
    /// </summary>
    public void SetTutorial(bool _isOn)
    {
        if (!_isOn)
        {
            if (m_TutorialObj != null)
            {
                m_TutorialObj.SetActive(false);
            }
        }

        if (TutorialCtrl.Instance != null)
        {
            if (TutorialCtrl.Instance.IsNeedTutorialMode())
            {
                if (m_TutorialObj != null)
                {
                    m_TutorialObj.SetActive(TutorialCtrl.Instance.m_TutorialStep == TutorialCtrl.TutorialStep.CLICK_SPECIAL_BONUS);
                }
            }
            else
            {
                if (m_TutorialObj != null)
                {
                    m_TutorialObj.SetActive(false);
                }
            }
        }
        else 
        {
            if (m_TutorialObj != null)
            {
                m_TutorialObj.SetActive(false);
            }
        }
    }

    private void NextTutorial()
    {
        // Advances the tutorial only from the CLICK_SPECIAL_BONUS step; at any other step it does
        // nothing.
        if (TutorialCtrl.Instance.m_TutorialStep == TutorialCtrl.TutorialStep.CLICK_SPECIAL_BONUS)
        {
            if (m_TutorialObj != null)
            {
                m_TutorialObj.SetActive(false);
            }

            TutorialCtrl.Instance.NextStep();
        }
    }     
    
	public void ClickSpecialBonusButton()
    {
        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.EnterLobby_ClickSpecialBonus, "");
        
		// 檢查特殊bonus次數
		if(m_Ctrl.m_iSpecialBonusTime >= 5 ){
			BeginnersGuideController.MonoRef.Transit("StepSB-ReceiveBonus",  1 );

			PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.MARIO_GAME_MESSAGE_V2);
			
		}else{
			BeginnersGuideController.MonoRef.Transit("StepSB-ReceiveBonus",  0 );
            m_Ctrl.SendGetSpecialBonus();
		}
		
		m_Light.SetActive(false);
        m_LightEffect.SetActive(false);
		// The button is disabled on both paths and is only enabled again by CheckEffect once the
		// countdown is at or below zero.
		BaseFunc.SetButtonEnble( m_SpecialBonusButton, false );
	}

	public void GetUserSPInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		int _iStartValue = 0;
		// Each stored bonus fills 20 of the bar's 100; for example, 3 bonuses give 60.
		int _iEndValue = m_Ctrl.m_iSpecialBonusTime * 20;
		//初始化	
		if(m_Ctrl.m_iSpecialCD > 0)
			BeginnersGuideController.MonoRef.Transit("StepSB-ReceiveBonus",  2 );
		
		// Start and end are both the end value, so the bar jumps straight to the current level
		// without a fill animation.
		m_ScrollBarManager.SetFillAmount(0, _iEndValue, _iEndValue, 100);//進度條跑完
		m_CDLabel.text = BaseFunc.getTimeString(m_Ctrl.m_iSpecialCD);
		
		if( m_CountCor != null )
		{
			StopCoroutine(m_CountCor);
			m_CountCor = null;
		}
		m_CountCor = StartCoroutine( Count() );
		
		m_LoadingScreen.SetActive( false );
		
		JSON retData = (JSON)cmdData["data"];
		// If the reply carries either buff key, the collect effect is hidden. Otherwise it is
		// shown only when the countdown has run out.
		if( retData.fields.ContainsKey("sp_buff_speed_up")
		    ||  retData.fields.ContainsKey("sp_buff_double_coin"))
		{
			m_CollectEffect.SetActive(false);
		}
		else
		{
			if(m_Ctrl.m_iSpecialCD <= 0)
			{
				m_CollectEffect.SetActive(true);
			}
		}
		
		m_SpecialBonusBuff.SetData( retData );
	}

	public void GetSpecialBonusCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_SPECIAL_BONUS, "", "", false );
        
		// The bar animates from the previous level to the new one: 3 bonuses fill from 40 to 60,
		// and 0 bonuses give 0 to 0.
		int _iStartValue =  m_Ctrl.m_iSpecialBonusTime == 0 ? 0 : (m_Ctrl.m_iSpecialBonusTime - 1) * 20; 
		int _iEndValue = m_Ctrl.m_iSpecialBonusTime * 20;
		m_ScrollBarManager.SetFillAmount(0, _iStartValue, _iEndValue, 100);
		m_CDLabel.text = BaseFunc.getTimeString(m_Ctrl.m_iSpecialCD);
		
		// 同步玩家金額
		UserData.Instance.m_dCoinNum = m_Ctrl.m_Balance;
		

		// The amount is truncated to int, and a value of zero or less shows no label and no coins.
		// The top bar is refreshed later by DelayUpdateTopBar from the balance just copied into
		// UserData.
		ShowGetCoinNumLabel( (int)m_Ctrl.m_BonusAmount );
		
		if( m_CountCor != null )
		{
			StopCoroutine(m_CountCor);
			m_CountCor = null;
		}
		m_CountCor = StartCoroutine( Count() );
		
		m_AudioCtrlManager.PlaySound("spec_bonus_bar_tip",true,false);
	}
	
	
	private void DelayUpdateTopBar()
	{
		// Drops any other pending DelayUpdateTopBar calls, so several quick collections refresh
		// the top bar once.
		CancelInvoke("DelayUpdateTopBar");

		TopBarMainRoot.MonoRef.UpdateCoinBank( UserData.Instance.m_dCoinNum, true);
		BeginnersGuideController.MonoRef.Transit( "StepSB-CollectCoinWaiting", 0 );
		BeginnersGuideController.MonoRef.Transit( "StepSB-SuperBonusWaiting", 0 );
	}
	
	private void InvokeCoinFly()
	{
		// The sounds start only on the first coin of a run.
		if(m_iCoinFlyCount == 0 )
        {
            PrefabSingleton<CommSound>.Instance.PlaySound( CommSound.SOUND_ID.COIN_OUT );
            PrefabSingleton<CommSound>.Instance.PlaySoundLoop( CommSound.SOUND_ID.COIN_BLING );
		}
		
		m_iCoinFlyCount ++ ;
		m_FireworkManager.spriteAmount = 1;
		m_FireworkManager.Play(false);
		// For an amount of 12, the calls start 0.5 s after ShowGetCoinNumLabel, and the last one
		// fires at 0.5 + 11 × 0.15 = 2.15 s.
		if(m_iCoinFlyCount == m_iCoinFlyAmount )
			CancelInvoke("InvokeCoinFly");
	}
	
	/// <summary>
	/// Assigned to LittleMarioGameCtrlV2 in OnEnable. It clears the stored bonus count, drains the
	/// bar from 100 to 0 and restarts the countdown from the given seconds.
	/// </summary>
	public void GetCDTimeAndReset(int _iCD)
	{   
		m_Ctrl.m_iSpecialBonusTime = 0;
		int _iStartValue = 100;
		int _iEndValue = 0;
		m_ScrollBarManager.SetFillAmount(0, _iStartValue, _iEndValue, 100);
		m_Ctrl.m_iSpecialCD = _iCD;
		m_CDLabel.text = BaseFunc.getTimeString(m_Ctrl.m_iSpecialCD);

		if( m_CountCor != null )
		{
			StopCoroutine(m_CountCor);
			m_CountCor = null;
		}
		m_CountCor = StartCoroutine( Count() );
		
		m_Light.SetActive(false);
        m_LightEffect.SetActive(false);
	}

	public void CheckSpecialBonusBtn()
	{
		CheckEffect( m_Ctrl.m_iSpecialBonusTime );
	}
	
	private IEnumerator Count()
	{
		WaitForSeconds _Wait = new WaitForSeconds(1.0f);
		bool _isRepeat = true;
		// Subtracts before the first wait, so the label drops by one as soon as the coroutine
		// starts. The loop ends once the countdown is at or below zero, after one more one-second
		// wait.
		while(_isRepeat)
		{
			m_Ctrl.m_iSpecialCD --;
			m_CDLabel.text = BaseFunc.getTimeString(m_Ctrl.m_iSpecialCD);
			
			CheckEffect( m_Ctrl.m_iSpecialBonusTime );
			
			if( m_Ctrl.m_iSpecialCD <= 0 )
			{
				_isRepeat = false;
				// With exactly four stored bonuses, reaching zero requests the bonus on its own
				// and does not wait for a click.
				if( m_Ctrl.m_iSpecialBonusTime == 4 )
					m_Ctrl.SendGetSpecialBonus();
			}
			yield return _Wait;
		}
	}
	
	private void CheckEffect( int _iSpecialBonusTime )
    {
		// 特效
        if (_iSpecialBonusTime >= 5)
        {
			m_Light.SetActive(true);
			m_LightEffect.SetActive(true);
			m_TitleSprite.spriteName = "UI_SUPER-BONUS";
			
        }
        else
        {
			m_TitleSprite.spriteName = "UI_SPECIAL-BONUS";
			m_Light.SetActive(false);
			m_LightEffect.SetActive(false);
        }
		
		if (m_Ctrl.m_iSpecialCD <= 0 )
		{
			if(!m_CollectEffect.activeInHierarchy)
			{
				m_CollectEffect.SetActive(true);
			}

			if(m_Ctrl.m_iSpecialCD <= 0  && _iSpecialBonusTime >= 5)
			{
				MultLang.SetLabel(m_CDLabel, MultLangSet.Comm, Txt.SUPER_BONUS_PLAY);
				
				// Particles are started only if they are not already playing, so calling this
				// every second does not restart them.
				for (int i = 0; i < m_SuperEffect.Length; i++)
				{
					if (m_SuperEffect[i].isPlaying == false)
					{
						m_SuperEffect[i].Play();
					}
				}
			}
			else if(m_Ctrl.m_iSpecialCD <= 0 && _iSpecialBonusTime < 5)
			{
				MultLang.SetLabel(m_CDLabel, MultLangSet.Comm, Txt.LOBBY_COLLECT);
				
				for (int i = 0; i < m_SuperEffect.Length; i++)
				{
					if (m_SuperEffect[i].isPlaying == true)
					{
						m_SuperEffect[i].Stop();
					}
				}
				
			}
			
            m_SpecialBg.enabled = true;
			BaseFunc.SetButtonEnble( m_SpecialBonusButton, true );
		}
		else
		{
            m_SpecialBg.enabled = false;
			
            if(m_Light.activeInHierarchy)
            {
                m_Light.SetActive(false);
            }

            if(m_LightEffect.activeInHierarchy)
            {
				m_LightEffect.SetActive(false);
            }

			if(m_CollectEffect.activeInHierarchy)
			{
				m_CollectEffect.SetActive(false);
			}
			
			for (int i = 0; i < m_SuperEffect.Length; i++)
			{
				if (m_SuperEffect[i].isPlaying == true)
				{
					m_SuperEffect[i].Stop();
				}
			}
			
			BaseFunc.SetButtonEnble( m_SpecialBonusButton, false );
		}
	}
	
	public void AppBack( float _fDeltaTime )
	{
		// Subtracts the elapsed time truncated to whole seconds (12.9 becomes 12); Count picks up
		// the new value on its next tick.
		m_Ctrl.m_iSpecialCD -= (int)_fDeltaTime;
	}
	
	public void ShowGetCoinNumLabel(int _iCoin)
	{
		if (_iCoin <= 0){ return; }

		// "N0" prints the number with group separators and no decimals.
		m_GetCoinNumLabel.text = _iCoin.ToString("N0");

		m_GetCoinNumLabel.gameObject.GetComponent<TweenScale>().ResetToBeginning();
        m_GetCoinNumLabel.gameObject.GetComponent<TweenScale>().enabled = true;
		if(m_GetCoinNumLabel.gameObject!=null)
		{
			m_GetCoinNumLabel.gameObject.SetActive(true);
		}
		// The label is hidden after 2 s and the top bar refreshed after 3.5 s, once the coin
		// flight has ended.
		Invoke("OffGetCoinNumLabel", 2.0f);
		Invoke("DelayUpdateTopBar", 3.5f);
		
		if(_iCoin > 0)		
		{
			int _iCoinFlyCount = 0;
			if(_iCoin > 20000)
			{
				// Random.Range with ints excludes the upper bound, so payouts above 20000 fly 15
				// to 24 coins and others 10 to 14.
				_iCoinFlyCount = UnityEngine.Random.Range(15, 25);
			}
			else if(_iCoin > 0)
			{
				_iCoinFlyCount = UnityEngine.Random.Range(10, 15);
			}
			
			m_iCoinFlyAmount = _iCoinFlyCount;
			m_iCoinFlyCount = 0;
			InvokeRepeating("InvokeCoinFly", 0.5f, 0.15f);
		}
	}
	
	private void OffGetCoinNumLabel()
	{
		if(m_GetCoinNumLabel.gameObject!=null)
		{
			m_GetCoinNumLabel.gameObject.SetActive(false);
		}
	}


	void OnEnable()
	{
		SpecialBonusCtrl.s_GetSpecialBonusCallback += GetSpecialBonusCallback;
		SpecialBonusCtrl.s_GetUserSPInfoCallback += GetUserSPInfoCallback;
		// Assigned, not added, so only the most recently enabled window receives the CD callback;
		// OnDisable clears it to null.
		LittleMarioGameCtrlV2.Instance.OnGetSpecialBonusCDTime = GetCDTimeAndReset;
		AppActiveStatus.s_DurationCallback += AppBack;
		SpecialBonusCtrl.Instance.OnGetSpecialCoin += ShowGetCoinNumLabel;
	}
	
	void OnDisable()
	{
		SpecialBonusCtrl.s_GetSpecialBonusCallback -= GetSpecialBonusCallback;
		SpecialBonusCtrl.s_GetUserSPInfoCallback -= GetUserSPInfoCallback;
		LittleMarioGameCtrlV2.Instance.OnGetSpecialBonusCDTime = null;
		AppActiveStatus.s_DurationCallback -= AppBack;
		SpecialBonusCtrl.Instance.OnGetSpecialCoin -= ShowGetCoinNumLabel;
	}
}
