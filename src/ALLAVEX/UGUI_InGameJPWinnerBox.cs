/*
 * Fills one jackpot-winner entry in a uGUI list with the name, an auto-fitted win amount, VIP
 * text, a country flag and a profile picture that a coroutine downloads. AnalyzeWinnerDataJson
 * turns a server JSON record into the winner info that SetWinnerData later consumes. The picture
 * path runs through SetUserPic or ChangeUserPicture, which store the path and reset the flags, and
 * then through setTextureFromFile, which loads the picture and switches between the user picture
 * and the default placeholder. UpdatePic runs every frame and shares the three picture flags, so
 * it starts the load whenever it has not run yet or was cut off by disabling the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ALLAVEX
{
	public class UGUI_InGameJPWinnerBox : MonoBehaviour
	{
		[SerializeField]
		private Text m_PlayerName;
		[SerializeField]
		private Text m_WinNum;
		[SerializeField]
		private Image m_FlagSprite;
		[SerializeField]
		private RawImage m_UserPic;
		[SerializeField]
		Image m_DefaultUserPic;
		[SerializeField]
		private Text m_VIPText;
		[SerializeField]
		private Sprite[] m_FlagList;

		private string m_sUserID;
		private string m_sFBID;

		private string m_sPicPath = string.Empty;

		private bool m_bIsHavePic;//第三方大頭照，(fb,twitter,wechat)
		/// <summary>
		/// Set while a load coroutine runs and cleared when it finishes or the object is disabled,
		/// so UpdatePic does not start a second load.
		/// </summary>
		private bool m_bIsProcessingPic;
		/// <summary>
		/// Set only after a load gets past the download step, whether it succeeds or not. Until
		/// then UpdatePic keeps retrying the stored path.
		/// </summary>
		private bool m_bIsHaveShowedPic;
		private Vector3 m_vFlagScale = new Vector3(0.4f, 0.4f);

		private void Awake()
		{
			m_FlagSprite.transform.localScale = m_vFlagScale;
		}

		public void SetWinnerData(InGameJackpotWinnerBoxCtrl.JPWinnerInfo WinnerDate)
		{
			if (WinnerDate == null)
				return;
			// Compared before the ID is overwritten. For the same user the flag and picture are
			// left as they are, so refreshing an entry does not restart the download.
			bool bIsSamePlay = m_sUserID == WinnerDate.m_sUserID;
			m_sUserID = WinnerDate.m_sUserID;
			m_sFBID = WinnerDate.m_sFBID;
			m_WinNum.text = WinnerDate.m_dWinNumber.ToString("N0");
			DoTextAutoFit(m_WinNum);

			if (m_VIPText != null)
				m_VIPText.text = WinnerDate.m_sVipNumber;

			m_PlayerName.text = WinnerDate.m_sUserName;
			if (!bIsSamePlay)
			{
				string sKey = null;
				if (FlagCtrl.Instance != null)
				{
					sKey = FlagCtrl.Instance.GetFlagFileNameBykey(WinnerDate.m_sCountryName);
				}
				// Flag sprites are matched by asset name against the file name FlagCtrl returns.
				// With no match, or with no FlagCtrl, the previous sprite stays.
				for (int i = 0; i < m_FlagList.Length; ++i)
				{
					if (m_FlagList[i].name == sKey)
					{
						m_FlagSprite.sprite = m_FlagList[i];
						m_FlagSprite.transform.localScale = m_vFlagScale;
						break;
					}
				}
				// A direct picture URL (wechat or twitter) is used before the Facebook ID. With
				// neither, SetUserPic shows the default picture.
				if (WinnerDate.m_sUrl != string.Empty)
				{
					ChangeUserPicture(WinnerDate.m_sUrl);
				}
				else
				{
					SetUserPic(m_sFBID);
				}
			}

			if (!string.IsNullOrEmpty(WinnerDate.m_sPaneltype))
			{
				// Searches inactive children too, so a frame that starts hidden is still found.
				JPWinnerSpecialFrame frame = GetComponentInChildren<JPWinnerSpecialFrame>(true);
				
				if (frame != null)
				{
					frame.SetFrameActive(WinnerDate.m_sPaneltype);
				}
			}

		}

		public void ShowPlayerInfo()
		{
			if (string.IsNullOrEmpty(m_sUserID)) 
			{
				return;
			}

			global::FriendData friendData = new global::FriendData();
			friendData.m_sFriendCode = m_sUserID;

			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData, true);
		}

		public static InGameJackpotWinnerBoxCtrl.JPWinnerInfo AnalyzeWinnerDataJson(JSON _jsonData)
		{
			string sUserID, sCountryName, sUserName, sFBPic = string.Empty;
			string sVIPTemp;
			double dWinNumber;
			string sPicURL = string.Empty;
			string sPanelType = string.Empty;

			sUserID = _jsonData.ToString("user_id");
			sCountryName = _jsonData.ToString("country");
			sUserName = _jsonData.ToString("nickname");
			// The level is shifted by one for display, e.g. vip_level 0 gives the text "1".
			sVIPTemp = _jsonData.ToInt("vip_level") + 1 + "";
			dWinNumber = _jsonData.ToDouble("jp_coin");

			// Facebook records give an ID that SetUserPic later turns into a picture URL, while
			// wechat and twitter give the URL itself. Any other type leaves both empty.
			JSON thirdPartyinfo = _jsonData.ToJSON("third_party_info");
			if (thirdPartyinfo.ToString("type") == "facebook")
			{
				sFBPic = thirdPartyinfo.ToString("id");
			}
			else if (thirdPartyinfo.ToString("type") == "wechat" || thirdPartyinfo.ToString("type") == "twitter")
			{
				sPicURL = thirdPartyinfo.ToString("pic_url");
			}

			sPanelType = _jsonData.ToString("panel_type");

			InGameJackpotWinnerBoxCtrl.JPWinnerInfo JPWinnerInfo = new InGameJackpotWinnerBoxCtrl.JPWinnerInfo(sUserName, dWinNumber, sCountryName, sVIPTemp, sFBPic, sUserID, sPicURL,sPanelType);
			return JPWinnerInfo;
		}

		private void DoTextAutoFit(Text TargetText)
		{
			RectTransform boxRect = TargetText.GetComponent<RectTransform>();
			float boxWidth = boxRect.rect.width;
			float textWidth = TargetText.preferredWidth;

			// Shrinks the whole text uniformly rather than changing its font size, e.g. a number
			// 250 wide in a box 200 wide gets scale 0.8. Text that fits is reset to scale 1.
			if (textWidth > boxWidth)
			{
				float scaleRate = boxWidth / textWidth;
				boxRect.localScale = (Vector3.one * scaleRate);
			}
			else
			{
				boxRect.localScale = Vector3.one;
			}
			return;
		}

		public void ChangeUserPicture(string pic, bool isWebURL = false)
		{
			if (pic != null && pic != string.Empty)
			{
				// Stops any earlier download on this component so an older picture cannot
				// overwrite the new one, then resets the flags for the new path.
				StopAllCoroutines();
				m_bIsProcessingPic = false;
				m_bIsHavePic = true;
				m_bIsHaveShowedPic = false;
				m_sPicPath = pic;
				// When the object is inactive or the queue is missing, the load is left to
				// UpdatePic, which starts it from Update once the object runs.
				if (gameObject.activeSelf && IEnumeraterQueue.Instance != null)
				{
					IEnumeraterQueue.Instance.Add(setTextureFromFile(pic, isWebURL), null, null, false);
				}
				return;
			}
		}

		public void SetUserPictureVisible(bool bIsVisible)
		{
			if (m_UserPic != null)
			{
				m_UserPic.gameObject.SetActive(bIsVisible);
			}
			else
			{
				Debug.LogError("m_UserPicture == null");
			}
		}

		public void SetDefaultPictureVisible(bool bIsVisible)
		{
			if (m_DefaultUserPic != null)
			{
				m_DefaultUserPic.gameObject.SetActive(bIsVisible);
			}
		}

		public void SetUserPic(string sFBPic, bool bForce = false, bool bHidePic = true)
		{
			if (!string.IsNullOrEmpty(sFBPic))
			{//預設一開始頭叫建立起來，就是hide，此處判斷是否讓頭照現形與否
				if (bHidePic)
				{
					SetUserPictureVisible(false);
					SetDefaultPictureVisible(true);
				}

				ChangeUserPicture(PlayerData.getFBPicWeb(sFBPic), true);
			}
			else
			{
				SetUserPictureVisible(false);
				SetDefaultPictureVisible(true);
			}
		}

		private IEnumerator setTextureFromFile(string picURL, bool isWebURL = false)
		{
			m_bIsProcessingPic = true;
			bool bIsPicSuccess = false;
			{
				WWW Pic = null;

				Pic = new WWW(picURL);

				yield return Pic;

				// On a download error the processing flag stays set and the shown flag stays
				// clear. UpdatePic therefore does not retry until ChangeUserPicture or OnDisable
				// resets the flags.
				if (Pic.error != null)
				{
					Debug.LogError("pic data illegal, error:" + Pic.error);
					SetUserPictureVisible(false);
					SetDefaultPictureVisible(true);
					Pic.Dispose();
					Pic = null;
					yield break;
				}

				try
				{
					//確認是否為照片格式
					if (BaseFunc.IsJPG(Pic))
					{
						// The texture from the previous load is destroyed before the new one is
						// assigned.
						Texture tmp = m_UserPic.texture;
						UnityEngine.Object.DestroyImmediate(tmp);
						m_UserPic.texture = Pic.texture;
						bIsPicSuccess = true;
					}
					else
					{
						bIsPicSuccess = false;
					}
					UnityEngine.Object.DestroyImmediate(Pic.texture, true);
					Pic.Dispose();
					Pic = null;
				}
				catch (System.Exception e)
				{
					bIsPicSuccess = false;
					Debug.LogError(e.Message);
					Debug.LogError(e.StackTrace);
					Pic.Dispose();
					Pic = null;
				}
			}

			// Exactly one of the two images is left visible: the loaded picture on success,
			// otherwise the default.
			SetUserPictureVisible(bIsPicSuccess);
			SetDefaultPictureVisible(!bIsPicSuccess);

			m_bIsHaveShowedPic = true;
			m_bIsProcessingPic = false;
		}

		public void UpdatePic()
		{
			if (global::ArgsCtrl.Instance.m_isThirdPartyPicEnable == false)
				return;

			//跳出條件
			if (!m_bIsHaveShowedPic && m_bIsHavePic && !m_bIsProcessingPic)
			{
				StartCoroutine(setTextureFromFile(m_sPicPath));
			}
		}

		private void Update()
		{
			UpdatePic();
		}

		private void OnDisable()
		{
			// Clearing the processing flag lets UpdatePic restart an interrupted load when the
			// object is enabled again.
			StopAllCoroutines();
			m_bIsProcessingPic = false;
		}

		void OnDestroy()
		{
			// Destroys whatever texture the raw image holds, which after a load is the downloaded
			// one.
			if (m_UserPic != null && m_UserPic.texture != null)
			{
				UnityEngine.Object.DestroyImmediate(m_UserPic.texture);
				m_UserPic.texture = null;
			}
		}
	}
}
