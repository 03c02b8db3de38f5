/*
 * Fetches a loading background picture. SendGetPicCMD asks the server for a picture URL, and the
 * callback starts DownloadUpdate polling every 0.3 seconds. The poll runs a state machine:
 * CHECK_DOWNLOAD picks a cached local file or the remote URL and starts the request. DOWNLOAD
 * waits for it to finish or time out, and COMPLETE applies the texture, returns to IDLE and stops
 * polling. OnDestroy stops polling and the coroutine and destroys a downloaded texture.
 */
using UnityEngine;
using System.Collections;

public class FishInitDownloadCtrl : MonoBehaviour {

	[SerializeField] UITexture m_BgTexture;

	private enum DownloadState
	{
		IDLE,
		CHECK_DOWNLOAD,
		DOWNLOAD,
		COMPLETE,
	};

	private WWW							m_DownloadPicCtrl;
	private bool						m_bSvaePic			= false;
	private Texture						m_PicTexture		= null;
	private string						m_sPicURL			= string.Empty;
	private Coroutine					m_DownloadCoroutine	= null;
	
	private DownloadState				m_NowState			= DownloadState.IDLE;
	/// <summary>
	/// Comparing with m_LastState marks the first poll in each state, so CHECK_DOWNLOAD and
	/// COMPLETE act only once.
	/// </summary>
	private DownloadState				m_LastState			= DownloadState.IDLE;

	private Timer						m_DownloadTimer		= new Timer();

	void Start()
	{

	}

	void OnDestroy()
	{
		CancelInvoke("DownloadUpdate");

		// The texture is destroyed only when m_PicTexture was set by a download, leaving a
		// scene-assigned texture alone.
		if(m_BgTexture.mainTexture != null && m_PicTexture != null)
			GameObject.Destroy(m_BgTexture.mainTexture);

		if(m_DownloadCoroutine != null)
		{
			StopCoroutine(m_DownloadCoroutine);
			m_DownloadCoroutine	= null;
		}
	}

	public void SendGetPicCMD()
	{
		JSON sendJS = new JSON();
		sendJS["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
		NetCnct.Instance.SendCmd(CMD.GET_FH_LOADING_PICTURE, sendJS, GetPicCMDCallBack, CmdData.LEVEL.IGNORE, 0f);
	}

	void GetPicCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
	{
		if(arkData == null)
			return;

		// An empty picture_url leaves the state IDLE, and no polling starts.
		m_sPicURL	= arkData.ToJSON ("data").ToString("picture_url");

		if(!string.IsNullOrEmpty(m_sPicURL))
		{
			m_NowState = DownloadState.CHECK_DOWNLOAD;
			InvokeRepeating("DownloadUpdate", 0f, 0.3f);
		}
	}

	void DownloadUpdate()
	{
		bool isStateChange = false;
		if(m_NowState != m_LastState)
		{
			isStateChange = true;
			m_LastState	= m_NowState;
		}

		switch(m_NowState)
		{
		case DownloadState.CHECK_DOWNLOAD:
			
			if(isStateChange)
			{
				CheckDownloadPath ();

				// The switch happens in the same poll, so the request is first checked on the next
				// tick.
				m_NowState = DownloadState.DOWNLOAD;
				
			}
			
			break;

		case DownloadState.DOWNLOAD:

			if(m_DownloadPicCtrl.isDone)
			{
				// A result counts only with no error and a non-empty body; otherwise the existing
				// background stays.
				if(string.IsNullOrEmpty (m_DownloadPicCtrl.error) && m_DownloadPicCtrl.size > 0)
				{
					m_PicTexture	= m_DownloadPicCtrl.texture;
					m_PicTexture.name	= "FishHunter_Init_Bg";
					
					if(!string.IsNullOrEmpty(m_sPicURL) && m_bSvaePic)
					{
						// The file name is the text after the last slash, e.g. a URL ending in
						// /bg/a.png gives a.png.
						string sFilename = m_sPicURL.Substring(m_sPicURL.LastIndexOf ('/') + 1);
						DragonCtrl.SavePicData	(m_DownloadPicCtrl, m_sPicURL, sFilename);
					}
				}
				else
				{
					m_PicTexture	= null;
				}
				
				m_NowState = DownloadState.COMPLETE;
			}
			else if(m_DownloadTimer.IsAbove(ArgsCtrl.Instance.m_fFlashSalePageLoadDefaultTextureTime, false))
			{
				m_PicTexture	= null;
				
				m_NowState = DownloadState.COMPLETE;
			}
			
			break;

		case DownloadState.COMPLETE:
			
			if(isStateChange)
			{
				if(m_DownloadCoroutine != null)
				{
					StopCoroutine(m_DownloadCoroutine);
					m_DownloadCoroutine	= null;
				}
				
				if(m_PicTexture != null)
				{
					m_BgTexture.mainTexture	= m_PicTexture;
				}
				m_NowState = DownloadState.IDLE;
				// Polling stops here until another server reply restarts it.
				CancelInvoke("DownloadUpdate");
			}
			break;
		}
		
	}

	void CheckDownloadPath()
	{
		string sURL	= m_sPicURL;
		
		m_bSvaePic = false;
		string sFileName	= DragonCtrl.GetLocalFilename(sURL);
		
		string download_url	= string.Empty;
		// No local file name means the picture is not cached, so it is fetched remotely and
		// flagged for saving; otherwise the cached file is loaded through a local URL.
		if(string.IsNullOrEmpty(sFileName))
		{
			download_url	= sURL;
			m_bSvaePic		= true;
		}
		else
		{
			download_url	= Downloader.GetLocalURL (Downloader.FileType.ADPic, sFileName);
			
		}
		
		m_DownloadCoroutine = StartCoroutine (DownloadPic(download_url));
		m_DownloadTimer.Reset();
	}

	IEnumerator DownloadPic(string fileURL)
	{
		if(m_DownloadPicCtrl != null)
		{
			// Any earlier request is disposed before a new one replaces it.
			m_DownloadPicCtrl.Dispose();
			m_DownloadPicCtrl	= null;
		}
		
		m_DownloadPicCtrl		= new WWW(fileURL);
		yield return m_DownloadPicCtrl;
		
	}

}
