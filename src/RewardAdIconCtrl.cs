using UnityEngine;

public class RewardAdIconCtrl : MonoBehaviour {
	[SerializeField]
	private GameObject m_RootObj; //用來開啟icon的是否存在開關
	private RewardAdIconMaker.RewardAdData m_RewardAdData = null;
	private RewardAdCtrl m_Ctrl = RewardAdCtrl.Instance;

	// Use this for initialization
	void Awake()
	{
		// Hidden until the server info has arrived and an ad is loaded.
		m_RootObj.SetActive (false);
	}

	void Start () 
	{
		//每兩秒檢查一次 icon 是否存在
		CheckEnable();
		// The ad's loaded state is polled because nothing here gets an event when it changes.
		InvokeRepeating("CheckEnable", 2.0f, 2.0f);
		// RewardAdCtrl outlives this icon, so OnDestroy must remove these handlers.
		m_Ctrl.m_GetRewardAdRewardEvent += GetRewardAdRewardCallback;
		m_Ctrl.m_GetRewardAdInfoEvent += GetRewardAdInfoCallback;
		
		//onlu in lobby scene , request ad
        if(LoadSceneManager.Instance.TagetStatus == SceneState.Lobby && AdBanner.Instance != null)
        {
			AdBanner.Instance.RequestRewardBasedVideo(AdBanner.UnitKind.Normal);
        }
	}

	void OnDestroy()
	{
		m_Ctrl.m_GetRewardAdRewardEvent -= GetRewardAdRewardCallback;
		m_Ctrl.m_GetRewardAdInfoEvent -= GetRewardAdInfoCallback;
	}

	void OnEnable () 
	{
		//檢查是否能申請贈送
		SendGetRewardAdInfoCmd ();
	}

	/// <summary>
	/// Checks the enable for check the icon of view
	/// 檢查一些icon 存在元件＆設定值 來檢查是否該顯示
	/// </summary>
	private void CheckEnable()
	{
		if(m_RewardAdData != null)
		{
			// The server flag and a loaded ad are both required.
			if(m_RewardAdData.m_bEnable&&CheckVideoLoaded)
			{
				m_RootObj.SetActive (true);
			}
			else
			{
				m_RootObj.SetActive (false);
			}
		}
		else
		{
			m_RootObj.SetActive (false);
		}
	}

	private bool CheckVideoLoaded
	{
		get
		{
			if ( AdBanner.Instance != null )
			{
				return AdBanner.Instance.IsAdLoaded();
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Gets the reward ad info callback.
	/// 獲取icon廣告資訊 封包回呼
	/// </summary>
	/// <param name="cmdData">Cmd data.</param>
	private void GetRewardAdInfoCallback(JSON cmdData) 
	{
		JSON videoJson = cmdData.ToJSON ("video");
		// Cleared first. When "video" is missing, CheckEnable is not called here, so the icon
		// hides at the next 2 s poll.
		m_RewardAdData = null;
		if (videoJson != null)
		{
			m_RewardAdData = new RewardAdIconMaker.RewardAdData ();
			m_RewardAdData.m_bEnable = videoJson.ToBoolean ("ad_enable");
			m_RewardAdData.m_dReward = videoJson.ToDouble ("reward_coin");
			CheckEnable ();
		}
		else
		{
			Debug.Log ("[RewardAdIconCtrl] GetRewardAdInfoCallback --> video key in json is null");
		}
	}

	/// <summary>
	/// Sends the get reward ad info cmd.
	/// 檢查影片是否可觀看請求封包
	/// </summary>
	private void SendGetRewardAdInfoCmd()
	{
		m_Ctrl.SendGetRewardAdInfoCmd ();
	}

	/// <summary>
	/// Gets the reward ad callback.
	/// 領獎勵回呼 (已照顧跨場景時，icon still alive 會 NullRefererce Error 的問題)
	/// </summary>
	/// <param name="cmdData">Cmd data.</param>
	public void GetRewardAdRewardCallback( JSON cmdData)
	{
		JSON videoJson = cmdData.ToJSON ("video");
		m_RewardAdData = null;
		if (videoJson != null)
		{
			m_RewardAdData = new RewardAdIconMaker.RewardAdData ();
			m_RewardAdData.m_bEnable = videoJson.ToBoolean ("ad_enable");
			m_RewardAdData.m_dReward = videoJson.ToDouble ("reward_coin");
			CheckEnable ();
		}
	}

	public void OnBtnClick()
	{
		GameObject panel = PopUpMessageCtrl.ShowMessage (PopUpMessageCtrl.SocialPanelMessageType.REAWARD_AD_MESSAGE);
		// The popup prefab for this message type must carry RewardAdMsgCtrl.
		RewardAdMsgCtrl msgCtrl = panel.GetComponent<RewardAdMsgCtrl> ();
		msgCtrl.Init (false , RewardAdMsgCtrl.Type.Normal , AdBanner.UnitKind.Normal);
		LogCtrl.Instance.LogPlayerEvent (LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_ICON_CLICK_LOBBY,string.Empty, string.Empty, false);
	}
}
