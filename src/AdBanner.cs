/*
 * Wraps the Google Mobile Ads rewarded video in one persistent object that requests ads for
 * several unit kinds, holds requests back by time, and turns SDK callbacks into a single status
 * value. The SDK handlers only write m_Status. A once-a-second coroutine reads it, logs the
 * matching event, mutes or restores game sound, re-requests ads after a close or a failed load,
 * and then sets the status back to Idle. A request made before m_AdEnableTime is deferred to one
 * coroutine that polls every two seconds. When DownloadConfig reports CN, no request is made and
 * no SDK handlers are attached.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections;

public class AdBanner : MonoBehaviour {
	/// <summary>
	/// Set in Awake by the first instance. A later copy destroys its own object, and OnDestroy
	/// clears this field only when it points to the object being destroyed.
	/// </summary>
	public static AdBanner Instance = null;

	/// <summary>
	/// Holds the sound switch value read when an ad opens, so that Loaded, Rewarded or Closed can
	/// turn sound back on. It is reset to false after restoring, so sound is restored only once per
	/// opening.
	/// </summary>
	private bool m_bIsOriSoundOn = false;
	/// <summary>
	/// True from the opening callback to the closing callback; OnApplicationQuit uses it to write
	/// the saved sound switch back if the app quits during a video.
	/// </summary>
	private bool m_bIsWatchVideo = false;
	public enum Status
	{
		Idle, //flag時做事，做完一定要設回 idle
		Started, //廣告初始化完成時
		Requested, // ad request
		Loaded, // ad load success
		LoadFailed, // ad load fail
		Opening, // click icon to show the video ad view
		Closed, // remove the video ad view
		Rewarded, // while playing, operator get reward
	}
	/// <summary>
	/// Written by the SDK event handlers, then read and reset to Idle by SendLogCoroutine.
	/// </summary>
	private Status m_Status = Status.Idle;
	public Status AdBannerStatus
	{
		get { return m_Status ; }
	}

	//廣告總請求類型 除了廣告顯示傳入的 類型值不同外 打
	public enum UnitKind
	{
		Normal, //click in lobby
		Taco, //click in taco page , lobby
		FreePass, //click in freepass page
		FH_Taco, //click in taco in fishing game
		Test, // for test 
	}
	/// <summary>
	/// The kind that last passed the time gate; logging and the retry after a failed load both use
	/// it.
	/// </summary>
	private UnitKind m_NowRequestKind = UnitKind.Normal;


    private RewardBasedVideoAd m_rewardBasedVideo;
    /// <summary>
    /// The builder and the request are built lazily on first use and then reused for every LoadAd
    /// call.
    /// </summary>
    private AdRequest.Builder m_builder = null;
    private AdRequest m_request = null;

    private string m_sAppId = "YOUR_ADMOB_APP_ID";
	private string m_sUnitId = "YOUR_LOBBY_AD_UNIT_ID"; //for icon in lobby
	private string m_sTacoUnitId = "YOUR_TACO_AD_UNIT_ID"; //for taco order
	private string m_sFreePassUnitId = "YOUR_FREEPASS_AD_UNIT_ID"; //for freepass page
	private string m_sTestID = "YOUR_TEST_AD_UNIT_ID";

	/// <summary>
	/// Time.time value before which requests are deferred; starting at 0 lets the first request go
	/// through at once.
	/// </summary>
	private float m_AdEnableTime = 0f;
	/// <summary>
	/// One cached wait object, reused on every poll of RequestRewardBasedVideoCor.
	/// </summary>
	private WaitForSeconds m_WaitSec = new WaitForSeconds(2f);
	/// <summary>
	/// Non-null while a deferred request coroutine is pending, so at most one waits at a time.
	/// </summary>
	private Coroutine m_SendGetAdInfoCmdCor = null;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
		    Destroy(gameObject);
		}
		else
		{
		    Instance = this;
		    DontDestroyOnLoad(gameObject);
			m_Status = Status.Idle;
			// Started by name, it runs for the whole life of this persistent object.
			StartCoroutine("SendLogCoroutine");
		}
	}

	IEnumerator SendLogCoroutine()
	{
		while (true)
		{
			// Only the status present at each tick is handled; if several callbacks arrive within
			// one second, the earlier ones are overwritten.
			yield return new WaitForSeconds(1f);

			if (m_Status != Status.Idle)
			{
				if (LogCtrl.Instance != null)
				{
					switch (m_Status)
					{
					case Status.Closed:
						SendStatusLog (m_NowRequestKind, "close");
						// Re-requests the same kind after a close; this passes through the time
						// gate, so the request may be deferred.
						RequestRewardBasedVideo (m_NowRequestKind);
						if (m_bIsOriSoundOn) 
						{
							if (SoundCtrl.Instance != null)
							{
								SoundCtrl.Instance.SoundSwitch = true;
							}
							if (SlotGDK.Instance != null) 
							{
								SlotGDK.Instance.SetMuted (false);
							}
							m_bIsOriSoundOn = false;
						}
						break;
					case Status.Loaded:
						SendStatusLog (m_NowRequestKind, "loaded");
						if (m_bIsOriSoundOn)
						{
							if (SoundCtrl.Instance != null)
							{
								SoundCtrl.Instance.SoundSwitch = true;
							}
							if (SlotGDK.Instance != null)
							{
								SlotGDK.Instance.SetMuted (false);
							}
							m_bIsOriSoundOn = false;
						}
						break;
					case Status.LoadFailed:
						SendStatusLog (m_NowRequestKind, "loadFailed");
						// The retry runs after two seconds through
						// RequestRewardBasedVideoByNowKind, which checks the CN flag again.
						Invoke ("RequestRewardBasedVideoByNowKind", 2);
						break;
					case Status.Opening:
						SendStatusLog (m_NowRequestKind, "opening");
						if (SoundCtrl.Instance != null)
						{
							// Saves the switch before muting. If sound was on, later states turn
							// it back on; if it was off, nothing is restored.
							m_bIsOriSoundOn = SoundCtrl.Instance.SoundSwitch;
							SoundCtrl.Instance.SoundSwitch = false;
						}
						if (SlotGDK.Instance != null)
						{
							SlotGDK.Instance.SetMuted (true);
						}
						break;
					case Status.Started:
						SendStatusLog (m_NowRequestKind, "started");
						break;
					case Status.Rewarded:
						SendStatusLog (m_NowRequestKind, "rewarded");
						if (m_bIsOriSoundOn) 
						{
							if (SoundCtrl.Instance != null)
							{
								SoundCtrl.Instance.SoundSwitch = true;
							}
							if (SlotGDK.Instance != null) 
							{
								SlotGDK.Instance.SetMuted (false);
							}
							m_bIsOriSoundOn = false;
						}
						break;
					}
				}
				// The status is reset even when LogCtrl.Instance is null, so in that case it is
				// dropped with no logging or sound handling.
				m_Status = Status.Idle;
			}
		}
	}

	private void RequestRewardBasedVideoByNowKind()
	{
		if (DownloadConfig.MonoRef.GetIsCN() == true)
		{
			return;
		}

		RequestRewardBasedVideo (m_NowRequestKind);
	}

	/// <summary>
	/// Test, and any other kind without its own branch, logs under the lobby event ID.
	/// </summary>
	private void SendStatusLog(UnitKind _UnitKind , string strStatus)
	{
		LogCtrl.EVENT_ID eventId ;
		if(_UnitKind == UnitKind.Normal)
		{
			eventId = LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_STATUS_LOBBY;
		}
		else if(_UnitKind == UnitKind.Taco)
		{
			eventId = LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_STATUS_TACO;
		}
		else if(_UnitKind == UnitKind.FreePass)
		{
			eventId = LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_STATUS_FP;
		}
		else if(_UnitKind == UnitKind.FH_Taco)
		{
			eventId = LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_STATUS_FH_TACO;
		}
		else
		{
			eventId = LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_STATUS_LOBBY;
		}
		LogCtrl.Instance.LogPlayerEvent(eventId , strStatus ,string.Empty , false);
	}

    /// <summary>
    /// Reads the SDK's shared instance directly. Returns false in CN or when that instance is null.
    /// </summary>
    public bool IsAdLoaded()
	{
		if (DownloadConfig.MonoRef.GetIsCN() == true)
		{
			return false;
		}

		bool bIsLoaded = false;
		if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance == null)
		{
			Debug.LogError ("[RewardAdIconCtrl] CheckVideoLoaded --> GoogleMobileAds.Api.RewardBasedVideoAd.Instance = null !");
			bIsLoaded = false;
		}
		else if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
		{
			bIsLoaded = true;
		}
		return bIsLoaded;
	}


	void Start()
	{
		if (DownloadConfig.MonoRef.GetIsCN() == true)
		{
			return;
		}

		//之所以沒有用singleton繼承是因為 宣告m_rewardBasedVideo = RewardBasedVideoAd.Instance會出現NullReference的錯誤
		//暫時還不了解為什麼會有這樣的情況出現，所以目前的解決辦法就是自己獨立一個Ad prefab去做請求
		MobileAds.Initialize(m_sAppId);

		// The five handlers are attached to the shared SDK instance, and OnDestroy removes the
		// same five.
		m_rewardBasedVideo = RewardBasedVideoAd.Instance;
		RewardBasedVideoAd.Instance.OnAdLoaded += HandleRewardBasedVideoLoaded;
		RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleRewardBasedVideoLoadFailed;
		RewardBasedVideoAd.Instance.OnAdOpening += HandleRewardBasedVideoOpening;
		RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardBasedVideoClosed;
		RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
	}
	
	void OnDestroy () 
	{
		RewardBasedVideoAd.Instance.OnAdLoaded -= HandleRewardBasedVideoLoaded;
		RewardBasedVideoAd.Instance.OnAdFailedToLoad -= HandleRewardBasedVideoLoadFailed;
		RewardBasedVideoAd.Instance.OnAdOpening -= HandleRewardBasedVideoOpening;
		RewardBasedVideoAd.Instance.OnAdClosed -= HandleRewardBasedVideoClosed;
		RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
		if (Instance != null && Instance == this)
		{
			Instance = null;
		}
	}

	void OnApplicationQuit()
	{
		if (m_bIsWatchVideo == true && SoundCtrl.Instance != null)
		{
			SoundCtrl.Instance.SoundSwitch = m_bIsOriSoundOn;
		}
	}

	//設置需要向伺服器請求的時間下一次請求的時間
	public void SetAdAskNextDelayTime()
	{
		// The window is extended only after the previous one has passed, so calls made inside a
		// window don't push it further. Example: at time 10 with a delay of 30, requests are
		// enabled at 40, and a call at 20 leaves that at 40.
		if(Time.time > m_AdEnableTime)
		{
			m_AdEnableTime = Time.time + ArgsCtrl.Instance.m_fGetAdsDelayTime;
		}
	}

	//是否可以向伺服器請求廣告
	public bool IsAdEnableAsk
	{
		get {return (Time.time >= m_AdEnableTime);}
	}

	/// <summary>
	/// Polls every two seconds until the gate opens, then calls RequestRewardBasedVideo, which then
	/// passes the gate and clears m_SendGetAdInfoCmdCor.
	/// </summary>
	IEnumerator RequestRewardBasedVideoCor(UnitKind _AdKind = UnitKind.Normal)
	{
		while(!IsAdEnableAsk)
		{
			yield return m_WaitSec; 
		}
		RequestRewardBasedVideo(_AdKind);
	}

    public void RequestRewardBasedVideo( UnitKind _UnitKind = UnitKind.Normal )
    {
		if (DownloadConfig.MonoRef.GetIsCN() == true)
		{
			return;
		}

		// Passing the gate starts the next delay before loading, so a re-request triggered by
		// Closed within that delay is deferred.
		if(IsAdEnableAsk)
		{
			SetAdAskNextDelayTime();
			m_NowRequestKind = _UnitKind;

			string sUnitId = GetUnitId(_UnitKind);
			// With an empty unit ID nothing loads and the status stays unchanged, but the delay
			// window has already been started.
			if(!string.IsNullOrEmpty(sUnitId))
			{
				if (m_builder == null)
				{
					m_builder = new AdRequest.Builder();
				}
				if (m_request == null)
				{
					m_request = m_builder.Build();
				}
				m_rewardBasedVideo.LoadAd(m_request, sUnitId);
				m_Status = Status.Requested;
			}
			// Clearing the handle allows a later deferred request to start its own coroutine.
			m_SendGetAdInfoCmdCor = null;
		}
		else
		{
			// While a deferred request is pending, later calls are dropped along with their kind;
			// the pending request keeps the kind it started with.
			if(m_SendGetAdInfoCmdCor == null)
			{
				m_SendGetAdInfoCmdCor = StartCoroutine(RequestRewardBasedVideoCor(_UnitKind));
			}
		}
    }

	/// <summary>
	/// FH_Taco shares the taco unit ID, and unmatched values fall back to the lobby ID.
	/// </summary>
	private string GetUnitId(UnitKind _UnitKind)
	{
		string strUnitId = string.Empty;
		switch (_UnitKind)
		{
			case UnitKind.Normal:
			strUnitId = m_sUnitId;
			break;
			case UnitKind.Taco:
			strUnitId = m_sTacoUnitId;
			break;
			case UnitKind.FreePass:
			strUnitId = m_sFreePassUnitId;
			break;
			case UnitKind.FH_Taco:
			strUnitId = m_sTacoUnitId;
			break;
			case UnitKind.Test:
			strUnitId = m_sTestID;
			break;
			default:
			strUnitId = m_sUnitId;
			break;
		}
		return strUnitId;
	}

    /// <summary>
    /// Each handler only records state; SendLogCoroutine does the work on its next tick.
    /// </summary>
    void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		m_Status = Status.Loaded;
	}
	void HandleRewardBasedVideoLoadFailed(object sender, AdFailedToLoadEventArgs args)
	{
		m_Status = Status.LoadFailed;
	}
	void HandleRewardBasedVideoOpening(object sender, EventArgs args)
	{
		m_bIsWatchVideo = true;
		m_Status = Status.Opening;
	}
	void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		m_bIsWatchVideo = false;
		m_Status = Status.Closed;
	}
	void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		m_Status = Status.Started;
	}
	void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		m_Status = Status.Rewarded;
	}
}
