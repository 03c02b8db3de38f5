/*
 * Holds the treasure-bowl activity state in one shared instance and drives its loading.
 * SendGetTreasureBowl sends GET_TREASURE_BOWL_INFO, and GetTreasureBowlCallBack parses the reply's
 * "data" object into m_Data through logging property setters. Three images are then loaded, each
 * from the local cache or the network. The background and downbar-button handlers fire
 * OnEventRootPicDlSuccess once both textures exist, and the background handler also opens the
 * popup when auto pop-up was requested. Finish hands control back to the lobby hosts when a
 * request fails, the activity is closed, or the background fails during a pending auto pop-up.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using DG.Tweening;

///// <寶箱活動>相關流程 ///////

public class TreasureBowlCtrl
{
	#region Variable
	/// <summary>
	/// Created eagerly, so every caller shares this one object and its m_Data.
	/// </summary>
	private static TreasureBowlCtrl _Instance = new TreasureBowlCtrl();

    /// <summary>
    /// Register assigns it and UnRegister clears it. It is invoked with (true, DownbarBtnPic) once
    /// the background and button textures are both present.
    /// </summary>
    public GameEvent_Base.GameEventDelegate OnEventRootPicDlSuccess;
	private NetCnct m_NetCnct = NetCnct.Instance;

	/// <summary>
	/// The properties below read and write through this object, and Clear replaces it whole, so a
	/// reference taken before Clear goes stale.
	/// </summary>
	public TreasureBowData m_Data = new TreasureBowData();

	/*是否自動彈出*/
	private bool m_isAutoPopUp;
	/*是否購買韭菜後回呼*/
	private bool m_isCallAfterBuying;
	#endregion

	#region Public Function

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static TreasureBowlCtrl Instance { get { return _Instance; } }

	/// <summary>
	/// 是否為購買韭菜後回呼
	/// </summary>
	/// <value><c>true</c> if this instance is call after coin buying; otherwise, <c>false</c>.</value>
	public bool IsCallAfterBuying
	{
		// TreasureBowlWindow.InitUI reads this flag and then resets it, so it applies to a single
		// window opening.
		get { return m_isCallAfterBuying; }
		set { m_isCallAfterBuying = value; }
	}

	/// <summary>
	/// 設定/取得 購買最低限額
	/// </summary>
	/// <value>The minimum qualify price.</value>
	public float fMinimumQualifyPrice
	{
		// -1 means unset. IsPassMinimumQualify rejects every value while this is not positive.
		get { return m_Data.m_fMinimumQualifyPrice; }
		set
		{
			m_Data.m_fMinimumQualifyPrice = value;
			PrintColorLog("MinimumQualifyPrice :: " + m_Data.m_fMinimumQualifyPrice, "green");
		}
	}

	/// <summary>
	/// 設定/取得 獎勵比例
	/// </summary>
	/// <value>The reward rate.</value>
	public float fRewardRate
	{
		// Holds a percentage, because ParserJSONData multiplies the server ratio by 100; for
		// example, 0.05 is stored as 5.
		get { return m_Data.m_fRewardRate; }
		set
		{
			m_Data.m_fRewardRate = value;
			PrintColorLog("RewardRate :: " + m_Data.m_fRewardRate, "green");
		}
	}

	/// <summary>
	/// 設定/取得 結束時間
	/// </summary>
	public long iRewardEndTime
	{
		// Unix seconds, read by IsLive. It is also the prefix of cached image file names, which is
		// how CheckPicValidity expires them. It is -1 when there is no activity.
		get { return m_Data.m_iRewardEndTime; }
		set
		{
			m_Data.m_iRewardEndTime = value;
			PrintColorLog("RewardEndTime :: " + m_Data.m_iRewardEndTime, "green");
		}
	}

	/// <summary>
	/// 設定/取得 最新獎勵
	/// </summary>
	/// <value>The latest reward.</value>
	public double dLastestReward
	{
		get { return m_Data.m_dLastestReward; }
		set
		{
			m_Data.m_dLastestReward = value;
			PrintColorLog("m_dLastestReward :: " + m_Data.m_dLastestReward, "green");
		}
	}

	/// <summary>
	/// 設定/取得 按鈕文字
	/// </summary>
	public string sBtnText
	{
		get { return m_Data.m_sBtnText; }
		set
		{
			m_Data.m_sBtnText = value;
			PrintColorLog("BtnText :: " + m_Data.m_sBtnText, "green");
		}
	}

	/// <summary>
	/// 設定/取得 累計獎勵
	/// </summary>
	/// <value>The accumulate reward.</value>
	public double dAccumulateReward
	{
		get { return m_Data.m_dAccumulateReward; }
		set
		{
			m_Data.m_dAccumulateReward = value;
			PrintColorLog("m_dAccumulateReward :: " + m_Data.m_dAccumulateReward, "green");
		}
	}

	/// <summary>
	/// 設定/取得 底圖url
	/// </summary>
	/// <value>The background URL.</value>
	public string sBackgroundUrl
	{
		get { return m_Data.m_sBackgroundUrl; }
		set
		{
			m_Data.m_sBackgroundUrl = value;
			PrintColorLog("m_sBackgroundUrl :: " + m_Data.m_sBackgroundUrl, "green");
		}
	}

	/// <summary>
	/// 設定/取得 底圖
	/// </summary>
	/// <value>The background pic.</value>
	public Texture BackgroundPic
	{
		// Set only by a successful background download. AutoPopUp, PopUp and
		// BroadcastGameEventRootOn each require it to be non-null.
		get { return m_Data.m_BackgroundPic; }
		set { m_Data.m_BackgroundPic = value; }
	}

	/// <summary>
	/// 設定/取得 標籤Url
	/// </summary>
	/// <value>The tag URL.</value>
	public string sTagUrl
	{
		get { return m_Data.m_sTagUrl; }
		set
		{
			m_Data.m_sTagUrl = value;
			PrintColorLog("m_sTagUrl :: " + m_Data.m_sTagUrl, "green");
		}
	}

	/// <summary>
	/// 設定/取得 TagPic
	/// </summary>
	/// <value>The tag pic.</value>
	public Texture TagPic
	{
		get { return m_Data.m_TagPic; }
		set { m_Data.m_TagPic = value; }
	}

	/// <summary>
	/// 設定/取得 DownbarBtn Pic
	/// </summary>
	/// <value>The downbar button pic.</value>
	public string sDownbarBtnUrl
	{
		get { return m_Data.m_sDownbarBtnUrl; }
		set
		{
			m_Data.m_sDownbarBtnUrl = value;
			PrintColorLog("m_sDownbarBtnUrl :: " + m_Data.m_sDownbarBtnUrl, "green");
		}
	}

	/// <summary>
	/// 取得DownbarBtnPic
	/// </summary>
	/// <value>The downbar button pic.</value>
	public Texture DownbarBtnPic
	{
		// Together with BackgroundPic, this gates the OnEventRootPicDlSuccess broadcast.
		get { return m_Data.m_DownbarBtnPic; }
		set { m_Data.m_DownbarBtnPic = value; }
	}

	/// <summary>
	/// 發送寶盒
	/// </summary>
	public void SendGetTreasureBowl(bool _isAutoPopUp = false, bool _isCallAfterBuying = false)
	{
		// Once m_isCallAfterBuying is true it stays true across later calls until the window
		// consumes it. A refresh that follows a purchase callback still counts as after buying.
		m_isAutoPopUp = _isAutoPopUp;
		m_isCallAfterBuying = IsCallAfterBuying ? true : _isCallAfterBuying;

		JSON _JSON = new JSON();
		// The body is an empty JSON object, and the reply arrives in GetTreasureBowlCallBack.
		m_NetCnct.SendCmd(CMD.GET_TREASURE_BOWL_INFO, _JSON, GetTreasureBowlCallBack, CmdData.LEVEL.NOMRAL, 0);
	}

	/// <summary>
	/// 取得寶箱資訊回呼
	/// </summary>
	public void GetTreasureBowlCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		// On a failed request it logs and calls Finish, leaving m_Data untouched.
		if (status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Ark.ArkDebug.LogError("GetTreasureBowlCallBack callback: sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
			Finish();
			return;
		}
		try
		{
			// A missing data object ends the flow through Finish. Any exception thrown while
			// parsing is caught below and handled the same way.
			JSON _DataJson = (JSON)cmdData["data"];

			if (_DataJson == null)
			{
				Finish();
				return;
			}

			// Register assigns the delegate rather than adding to it, so repeated requests never
			// stack handlers; only the current down bar's method stays attached.
			UnRegister();
			Register();

			ParserJSONData(_DataJson);
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
			Finish();
		}
	}

	/// <summary>
	/// 解析Json資料
	/// </summary>
	/// <param name="_JSON">_ JSO n.</param>
	private void ParserJSONData(JSON _JSON)
	{
		// When the activity is closed, every field goes back to -1 or empty, so IsLive returns
		// false afterwards.
		bool _bIsopen = _JSON.ToBoolean("is_activity_start");
		if (!_bIsopen)
		{
			Finish();
			CleanData();
			return;
		}

		dLastestReward = _JSON.ToDouble("latest_reward");
		dAccumulateReward = _JSON.ToDouble("accumulated_reward");
		iRewardEndTime = _JSON.ToInt("end_time");
		fMinimumQualifyPrice = _JSON.ToFloat("reward_threshold");
		fRewardRate = _JSON.ToFloat("reward_ratio") * 100;
		sBackgroundUrl = _JSON.ToString("background_pic");
		sTagUrl = _JSON.ToString("reward_hint_pic");
		sDownbarBtnUrl = _JSON.ToString("open_pop_up_btn_pic");
		sBtnText = _JSON.ToString("btn_msg");

        // Each image is keyed by the end time. The texture already held is passed along so that an
        // existing cached file is not reloaded. The downloads finish asynchronously, so the
        // handlers may run in any order.
        SetPic(m_Data.m_iRewardEndTime, sBackgroundUrl, BackgroundPic, BgTextureDataHandler);
        SetPic(m_Data.m_iRewardEndTime, sTagUrl, TagPic, TagTextureHandler);
        SetPic(m_Data.m_iRewardEndTime, sDownbarBtnUrl, DownbarBtnPic, DownbarBtnTextureHandler);
    }

	/// <summary>
	/// 檢查圖片
	/// </summary>
	/// <param name="_sUrl">_ s URL.</param>
	private void SetPic(long _iTime, string _sUrl, Texture _Box, VoidDataHandlerDelegate _CallBackFun)
	{
		//讀寫 Url 檔案 ex: bg.png
		if (string.IsNullOrEmpty(_sUrl) || _sUrl == string.Empty)
		{
			return;
		}
        
        // For example, end time 5000 and a URL ending in "/bg.png" give "5000_Treasurebg.png". A
        // URL with no '/' uses the whole string, because LastIndexOf returns -1.
        string _sFileName = _iTime.ToString() + "_Treasure" + _sUrl.Substring(_sUrl.LastIndexOf('/') + 1);
		string _sLocalPath = Downloader.GetLocalPath(Downloader.FileType.CRMPic, _sFileName);

        // The constructor starts the load itself. The object is not kept, so its result reaches
        // the caller only through _CallBackFun.
        DownloadPic _TextureDataHandler = new DownloadPic(_sUrl, _sFileName, _sLocalPath, _Box, _CallBackFun);
	}

	/// <summary>
	/// 初始化資料
	/// </summary>
	private void CleanData()
	{
		// These sentinels match the TreasureBowData defaults. The textures are left as they are.
		dLastestReward = -1;
		dAccumulateReward = -1;
		iRewardEndTime = -1;
		fMinimumQualifyPrice = -1;
		fRewardRate = -1;
        sBackgroundUrl = string.Empty;
        sTagUrl = string.Empty;
        sDownbarBtnUrl = string.Empty;
        sBtnText = string.Empty;
    }

    /// <summary>
    /// 註冊監聽
    /// </summary>
    private void Register()
	{
		// Without a down bar no listener is set, and BroadcastGameEventRootOn then does nothing.
		if (DownBarManager.MonoRef != null)
			OnEventRootPicDlSuccess = DownBarManager.MonoRef.SetTreasureBowlViewDisplay;
	}

	/// <summary>
	/// 取消註冊
	/// </summary>
	private void UnRegister()
	{
		OnEventRootPicDlSuccess = null;
	}

	/// <summary>
	/// 底圖下載回呼
	/// </summary>
	/// <param name="www"></param>
	private void BgTextureDataHandler(WWW www)
	{
		// A null WWW means the file was cached and a texture was already held (see ProcessPic). It
		// is treated as success without replacing BackgroundPic.
		if (www == null)
		{
			if (m_isAutoPopUp)
			{
				AutoPopUp();
			}
		}
		else if (www.error == null)
		{
			BackgroundPic = www.texture;

			if (m_isAutoPopUp)
			{
				AutoPopUp();
			}
		}
		else
		{
			// On error the broadcast is skipped. If an auto pop-up was pending, it is cancelled
			// and Finish returns control to the lobby.
			Debug.LogError(www.error);
			if (m_isAutoPopUp)
			{
				m_isAutoPopUp = false;
				Finish();
			}
			return;
		}

		BroadcastGameEventRootOn();
	}

	/// <summary>
	/// 標籤下載回呼
	/// </summary>
	/// <param name="www"></param>
	private void TagTextureHandler(WWW www)
	{
		// The tag image is only stored; it never triggers the broadcast or the popup.
		if (www == null)
		{
		}
		else if (www.error == null)
		{
			TagPic = www.texture;
		}
		else
		{
			Debug.LogError(www.error);
			return;
		}
	}

	/// <summary>
	/// DownbarBtnTextureHandler 下載回呼
	/// </summary>
	/// <param name="www"></param>
	private void DownbarBtnTextureHandler(WWW www)
	{
		// On success this runs the broadcast check as well, so whichever of the background and
		// button handlers finishes last fires the event.
		if (www == null)
		{
		}
		else if (www.error == null)
		{
			DownbarBtnPic = www.texture;
		}
		else
		{
			Debug.LogError(www.error);
			return;
		}

		BroadcastGameEventRootOn();
	}

	/// <summary>
	/// 下載完圖片後發監視器
	/// </summary>
	private void BroadcastGameEventRootOn()
	{
		// The event fires at most once per registration, because UnRegister clears the delegate
		// right after it.
		if (BackgroundPic != null && DownbarBtnPic != null && OnEventRootPicDlSuccess != null)
		{
			OnEventRootPicDlSuccess(true, DownbarBtnPic);
			UnRegister();
		}
	}

	/// <summary>
	/// 自動彈出視窗
	/// </summary>
	private void AutoPopUp()
	{
		// With no background held, nothing opens and the flag stays set.
		if (BackgroundPic != null)
		{
			m_isAutoPopUp = false;
			GameObject goPopMessage = PopUpMessageCtrl.ShowTreasureBowlPopUpMessage(PopUpMessageCtrl.ToolPanelType.TREASURE_BOWL_MESSAGE, true);
			goPopMessage.GetComponent<TreasureBowlWindow>().Root();
		}
	}

	public void CheckPicValidity()
	{
		string[] _Files = Directory.GetFiles(Downloader.GetLocalPath(Downloader.FileType.CRMPic, string.Empty));
        // Current Unix seconds, the same unit as the file-name prefix.
        long _lCurrentTime = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

        DirectoryInfo info = new DirectoryInfo(Downloader.GetLocalPath(Downloader.FileType.CRMPic, string.Empty));
        FileInfo[] files = info.GetFiles();

        long _iFileTime = 0;

        foreach (FileInfo file in files)
        {
            _iFileTime = 0;
            // A file is deleted only if its part before the first '_' parses as a number greater
            // than zero that lies in the past. Other names are left alone.
            string[] partialFileName = file.Name.Split('_');

            if (long.TryParse(partialFileName[0], out _iFileTime))
            {
                if (_iFileTime > 0  && _iFileTime < _lCurrentTime)
                {
                    File.Delete(Downloader.GetLocalPath(Downloader.FileType.CRMPic, file.Name));
                }
            }
        }
    }

    /// <summary>
    /// 確認活動是否開啟
    /// </summary>
    /// <returns><c>true</c>, if live was ised, <c>false</c> otherwise.</returns>
    public bool IsLive()
	{
		bool _bIsLive = false;

		// With no end time (0 or less, such as -1 after CleanData), the activity is not live.
		// Otherwise it is live while now is strictly before the end time.
		if (iRewardEndTime > 0)
		{
			_bIsLive = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds < iRewardEndTime;
		}

		return _bIsLive;
	}

	/// <summary>
	/// 確認領取金額是否超過最低門檻
	/// </summary>
	/// <returns><c>true</c>, if minimum qualify was passed, <c>false</c> otherwise.</returns>
	/// <param name="_fValue">_f value.</param>
	public bool IsPassMinimumQualify(float _fValue)
	{
		bool _bIsPassMinimum = false;

		// For example, with a threshold of 10, the values 10 and 12 pass but 9.99 does not.
		if (fMinimumQualifyPrice > 0)
		{
			_bIsPassMinimum = _fValue >= fMinimumQualifyPrice ? true : false;
		}

		return _bIsPassMinimum;
	}

    /// <summary>
    /// 清除所有Data
    /// </summary>
    /// <returns>The clear.</returns>
    public void Clear()
    {
		// This drops the textures and resets every field to its default, which makes IsLive false
		// until the next parse.
		m_Data = null;
		m_Data = new TreasureBowData();
    }

	public void Finish()
	{
		// If both hosts exist, both are notified.
		if (LobbyHost.MonoRef != null)
		{
			LobbyHost.MonoRef.RemoteCheckWork();
		}
		if (RichLobbyHost.MonoRef != null)
		{
			RichLobbyHost.MonoRef.RemoteCheckWork();
		}
	}

    #endregion

    #region Private Function

    /// <summary>
    /// 印出Log
    /// </summary>
    /// <param name="_sLog">_ s log.</param>
    private void PrintColorLog(string _sLog, string _sColor)
	{
    }

    /// <summary>
    /// Manual open. It needs a live activity and a loaded background, and it logs each condition
    /// that is not met before returning false.
    /// </summary>
    public bool PopUp()
	{
		if (Instance.IsLive() && this.BackgroundPic != null)
		{
			GameObject goPopMessage = PopUpMessageCtrl.ShowTreasureBowlPopUpMessage(PopUpMessageCtrl.ToolPanelType.TREASURE_BOWL_MESSAGE, true);
			goPopMessage.GetComponent<TreasureBowlWindow>().Root();
			return true;
		}
		else
		{
			if (!Instance.IsLive())
			{
				Debug.LogError("Treasure bowl is dead!!");
			}

			if (this.BackgroundPic == null)
			{
				Debug.LogError("Treasure bowl bg is null");
			}
		}
		return false;
	}
	#endregion

	#region Class
	//[Log紀錄]
	public class TreasureBowlLog
	{
		//開啟的時間
		public long m_iPopUpTime = -1;

		//點擊購買按鈕
		public int m_iClickBuyBtn = -1;
	}

    /// <summary>
    /// Defaults are -1 for the numbers and empty for the URLs, which the checks above read as no
    /// data.
    /// </summary>
    [System.Serializable]
    public class TreasureBowData
	{
		public Texture m_BackgroundPic;
		public Texture m_TagPic;
		public Texture m_DownbarBtnPic;

		///最低購買限額
		public float m_fMinimumQualifyPrice = -1;
		///獎勵比例
		public float m_fRewardRate = -1;
		///結束時間
		public long m_iRewardEndTime = -1;

		///最新獎勵 
		public double m_dLastestReward = -1;
		///累計獎勵
		public double m_dAccumulateReward = -1;
		///底圖Url
		public string m_sBackgroundUrl = string.Empty;
		///標籤Url
		public string m_sTagUrl = string.Empty;
		///按鈕文字
		public string m_sBtnText = string.Empty;
        ///按鈕 Url
        public string m_sDownbarBtnUrl = string.Empty;
    }

    public delegate void VoidDataHandlerDelegate(WWW www);
    public class DownloadPic
    {
        VoidDataHandlerDelegate m_FinCallBack;

        public DownloadPic(string _sPicUrl, string _sFileName, string _sLocalPath , Texture _TextureBox, VoidDataHandlerDelegate _finCallback)
        {
            // The callback is attached before ProcessPic runs, because a cached hit with a texture
            // invokes it synchronously.
            m_FinCallBack += _finCallback;
            /*檢查圖片*/
            
            ProcessPic(_sPicUrl, _sFileName, _sLocalPath, _TextureBox);
        }


        /// <summary>
        /// 處路圖片
        /// </summary>
        /// <param name="_sPicUrl">_ s pic URL.</param>
        /// <param name="_sFileName">_ s file name.</param>
        /// <param name="_sLocalPath">_ s local path.</param>
        /// <param name="_Texture">_ Texture.</param>
        private void ProcessPic(string _sPicUrl, string _sFileName, string _sLocalPath, Texture _TextureBox)
        {
            // Three cases. Cached with no texture: load from the local URL with a null name, so
            // nothing is re-saved. Cached with a texture: report null. Not cached: download and
            // save.
            if (IsFileExist(_sLocalPath))
            {
                if (_TextureBox == null)
                {
                    string _sloaclPic = Downloader.GetLocalURL(Downloader.FileType.CRMPic, _sFileName);
					Ark.ArkUtility.StartAsync(DownloadTexture(_sloaclPic, null));
                }
                else if (m_FinCallBack != null)
                {
                    m_FinCallBack(null);
                }
            }
            else
            {
				Ark.ArkUtility.StartAsync(DownloadTexture(_sPicUrl, _sFileName));
            }
        }


        /// <summary>
        /// Downloads the texture.
        /// </summary>
        /// <returns>The texture.</returns>
        /// <param name="_sBGImgUrl">_ s BG image URL.</param>
        /// <param name="_sFileName">_ s file name.</param>
        private IEnumerator DownloadTexture(string _sPicUrl, string _sFileName)
        {
            WWW www = new WWW(_sPicUrl);
            yield return www;

            if (www.error == null)
            {
                // The handler runs before the bytes are written to the cache.
                if (m_FinCallBack != null)
                {
                    m_FinCallBack(www);
                }

                // An empty name marks a local load, so the save is skipped.
                if (!string.IsNullOrEmpty(_sFileName))
                {
                    BaseFunc.SaveFileToDevice(www.bytes, Downloader.GetLocalPath(Downloader.FileType.CRMPic, string.Empty), _sFileName);
                }
            }
            else
            {
                if (m_FinCallBack != null)
                {
                    m_FinCallBack(www);
                }

                Debug.LogError(_sPicUrl + "  download is error__" + www.error);
            }
        }


        /// <summary>
        /// 確認檔案是否存在
        /// </summary>
        /// <returns><c>true</c>, if file exist was ised, <c>false</c> otherwise.</returns>
        /// <param name="_sPath">_ s path.</param>
        private bool IsFileExist(string _sPath)
        {
            bool _bFileExsit = false;
            _bFileExsit = File.Exists(_sPath);

            return _bFileExsit;
        }
    }
    #endregion

}
