/*
 * Popup with another player's league profile. SetData stores the user id and date type, subscribes
 * ReceivePlayerDetailLGList to LGCtrl's user league list event and asks LGCtrl to fetch that list.
 * The handler unsubscribes itself, checks the status block, and either fills the header and the
 * LGPlayerDetailGridList through SetDataOnDisplay or closes this popup and shows an error. Start
 * raises the black and loading blocks, and in this class only a successful display lowers the
 * loading block.
 */
namespace League
{
	using System.Collections.Generic;
	using UnityEngine;

	public class LGPlayerDetailWindow : PopUpMessageBaseData
	{
		public UserFBPic m_UserPic;
		public FlagSetter m_CountryFlagSetter;
		public NGUISpriteChange m_VipIconSprite;
		public UILabel m_NameLabel;
		public UILabel m_CoinBalanceLabel;
		public UILabel[] m_LeaguePointLabel;
		public UILabel[] m_LeagueAttended;
		public LGPlayerDetailGridList m_LGPlayerDetailGridList;
		private string m_UserID;
		private int m_iDateType;

		private void Start()
		{
			StartSound();
			ShowBlackScreenBlock(true);
			ShowLoadingScreenBlock(true);

            SortPanelDepth();
        }

        public override void SetData(JSON jsonData)
        {
            m_UserID = jsonData.ToString("user_id");
            m_iDateType = jsonData.ToInt("date");

			if (LGCtrl.s_monoRef != null)
			{
				// The handler is attached before the request is sent and detaches itself on the
				// first reply it receives.
				LGCtrl.s_ReceiveUserLGList += ReceivePlayerDetailLGList;
				LGCtrl.s_monoRef.GetUserLGList(m_UserID, m_iDateType);
			}
        }
  

        private void RequestFakeData()
		{
			JSON jsonData = new JSON();
			jsonData["user_id"] = "10000001";
			jsonData["nickname"] = "MR. Nobody";
			jsonData["country"] = "TW";
			jsonData["vip_level"] = 1;
			jsonData["coin"] = 15000;

			JSON thridPartyInfo = new JSON();
			thridPartyInfo["type"] = "facebook";
			thridPartyInfo["id"] = "1588782";

			jsonData["third_party_info"] = thridPartyInfo;
			jsonData["total_attended"] = 5;
			jsonData["total_score"] = 26;

			List<JSON> DataList = new List<JSON>();
			for (int count = 0; count < 20; count++)
			{
				JSON LGData = new JSON();
				LGData["lg_name"] = string.Format("2017021414{0:00}", count);
				LGData["lg_sn"] = string.Format("2017021413{0:00}", count);
				LGData["rank"] = Random.Range(1, 50);
				LGData["score"] = Random.Range(3, 20);

				DataList.Add(LGData);
			}

			jsonData["lg_list"] = DataList;

			JSON dummyStatus = new JSON();
			dummyStatus["msg"] = string.Empty;
			dummyStatus["id"] = 0;

			JSON jsondummy = new JSON();
			jsondummy["data"] = jsonData;
			jsondummy["status"] = dummyStatus;

			ReceivePlayerDetailLGList(jsondummy);
		}

		/// <summary>
		/// Status id 0 means success and the data block goes to SetDataOnDisplay; any other id
		/// closes this popup and reports a command error with that id, while a null reply or one
		/// without status reports a client-side error with code 0.
		/// </summary>
		private void ReceivePlayerDetailLGList(JSON jsonValue)
		{
			LGCtrl.s_ReceiveUserLGList -= ReceivePlayerDetailLGList;
			if (null != jsonValue && jsonValue.fields.ContainsKey("status"))
			{
				JSON status = jsonValue.ToJSON("status");
				int id = status.ToInt("id");
				string msg = status.ToString("msg");

				if (id == 0)
				{
					SetDataOnDisplay(jsonValue.ToJSON("data"));
				}
				else
				{
					//  清除錯誤視窗
					PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);

					ErrorInfo errorInfo = new ErrorInfo(ErrorType.CMD_ERROR, id, null, CMD.GET_USER_LG_LIST);
					PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo);
				}
			}
			else
			{
				//  清除錯誤視窗
				PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);

				ErrorInfo errorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 0, null, CMD.GET_USER_LG_LIST);
				PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo);
			}
		}

		public void SetDataOnDisplay(JSON jsonData)
		{
			if (jsonData == null)
			{
				return;
			}

			JSON thridPartyInfo = jsonData.ToJSON("third_party_info");
			// Guest type and empty strings are the values SetUserPic gets if ThirdPartyDataParse
			// leaves the ref arguments unchanged.
			ThirdPartyType type = ThirdPartyType.GUEST;
			string strID = string.Empty;
			string strPicUrl = string.Empty;
			BaseFunc.ThirdPartyDataParse(thridPartyInfo, ref type, ref strID, ref strPicUrl);
			m_UserPic.SetUserPic(strID, type, strPicUrl);

			string country = jsonData.ToString("country");
			m_CountryFlagSetter.SetCountry(country);

			int vip_level = jsonData.ToInt("vip_level");
			// Shifts the level down by one for the sprite index, so VIP level 1 selects sprite 0.
			m_VipIconSprite.ChangeSprite(vip_level - 1);

			m_NameLabel.text = jsonData.ToString("nickname");

			double coin = jsonData.ToDouble("coin");
			// N0 groups thousands and drops decimals, so 15000 shows as 15,000 under a culture
			// that uses comma separators.
			m_CoinBalanceLabel.text = string.Format("{0:N0}", coin);

			float attendRate = jsonData.ToFloat("avg_score");
			foreach (UILabel item in m_LeaguePointLabel)
			{
				// Floors the average, so 4.8 shows as 4, and writes the same text into every label
				// in the array.
				item.text = string.Format("{0}", Mathf.FloorToInt(attendRate));
			}

			//平均參加場數
			float totaltimes = jsonData.ToFloat("avg_join_times");
			foreach (UILabel item in m_LeagueAttended)
			{
				item.text = string.Format("{0}", Mathf.FloorToInt(totaltimes));
			}

			JSON[] data = jsonData.ToArray<JSON>("lg_list");
			m_LGPlayerDetailGridList.SetData(data);
			m_LGPlayerDetailGridList.CheckNoItemMessage();

			ShowLoadingScreenBlock(false);
		}

        /// <summary>
        /// Opens the profile popup for the user id stored by SetData.
        /// </summary>
        public void ClickProfile()
        {
			FriendData friendData = new FriendData();
			friendData.m_sFriendCode = m_UserID;
			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData, true);
		}
	}
}
