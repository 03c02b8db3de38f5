/*
 * Drives an event page that builds one item per entry from server JSON, shows the remaining chip
 * count, a deadline and a countdown, and forwards bets to m_FifaCtrl. Root and ResetUI both pass
 * their JSON to SetData, which rebuilds the items keyed by each entry's "key" field and sets
 * button state from bet_available. A bet click sends the bet through the controller and closes
 * every button. The controller's m_BetResultCallBack, subscribed in Start, then updates the chips
 * and the matching item and reopens or ends betting. m_ItemDic is the shared state that every
 * button-state helper walks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SolleZa
{
	public class EventSystem_FifaMainPage : EventSystemPageBase
	{
		[SerializeField]
		private EventSystem_FifaCtrl m_FifaCtrl;
		[SerializeField]
		private UILabel m_RemainderChipsLabel;
		[SerializeField]
		private GameObject m_RemainderCostLabel;
		[SerializeField]
		private UILabel m_DeadLineLabel;
		[SerializeField]
		private UITable m_LeftTimeTable;
		[SerializeField]
		private CountDownTimer m_CountDownTimer;

		[SerializeField]
		private GameObject m_ItemPrefab;
		[SerializeField]
		private UIScrollView m_ItemScrollView;
		[SerializeField]
		private UIGrid m_ItemGrid;

		/// <summary>
		/// Last chip total from the server. BetResultCallBack subtracts the new total from it to
		/// get the amount spent, so it must still hold the old value at that point.
		/// </summary>
		private double m_dRemainderChips = 0;
		private Dictionary<string, EventSystem_FifaItem> m_ItemDic = new Dictionary<string, EventSystem_FifaItem>();
		/// <summary>
		/// Pool of floating cost labels, reused once inactive, so repeated bets do not create a new
		/// object each time.
		/// </summary>
		private List<GameObject> m_CostLabelList = new List<GameObject>();

		public double RemainderChips { get { return m_dRemainderChips; } }

		public override void Start()
		{
			base.Start();
			// Subscribes once here. OnDestroy calls the private UnRegisterAction, not the empty
			// override, to remove it.
			RegisterAction();
		}

		public override void Clean()
		{
			base.Clean();
		}

		public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
		{
			base.Root(_JsData, _EventSystemMessageWindow);
			// 以下是要做的動作
			if(_JsData != null)
			{
				SetData(_JsData);
			}
			else
			{
				string strText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, strText);
			}

			// Runs whether or not data was present, so the host is notified even after the error
			// popup.
			if(m_OnSetUIFinish != null)
				m_OnSetUIFinish();
		}

		public override void ResetUI(JSON _JsData)
		{
			base.ResetUI(_JsData);
			// 以下是要做的動作
			if(_JsData != null)
			{
				SetData(_JsData);
			}
			else
			{
				string strText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, strText);
			}

			if(m_OnSetUIFinish != null)
				m_OnSetUIFinish();
		}

		public override void OnExtraMessage(JSON _JsData)
		{
			base.OnExtraMessage(_JsData);
		}

		public override void UnregisterAction()
		{
			// 這顆暫時不需要做反註冊事件的動作
		}

		private void RegisterAction()
		{
			if(m_FifaCtrl != null)
			{
				m_FifaCtrl.m_BetResultCallBack += BetResultCallBack;
			}
		}

		private void UnRegisterAction()
		{
			if(m_FifaCtrl != null)
			{
				m_FifaCtrl.m_BetResultCallBack -= BetResultCallBack;
			}

			if (m_CountDownTimer != null)
			{
				m_CountDownTimer.CleanCallback(OnTimeUpCallBack);
			}
		}

		private void SetData(JSON JsData)
		{
			// 設定total_chips剩餘chip數量
			if (JsData.fields.ContainsKey("total_chips"))
			{
				SetTotalChips(JsData.ToDouble("total_chips"));
			}

			// 設定country_list裡的內容
			if (JsData.fields.ContainsKey("country_list") && m_ItemGrid != null)
			{
				// 設定country_list item裡的數值
				ResetItem();
				JSON[] countryListJson = JsData.ToArray<JSON>("country_list");
				for(int i = 0; i < countryListJson.Length; i++)
				{
					Transform itemTran = Instantiate(m_ItemPrefab, m_ItemGrid.transform).transform;
					itemTran.localScale = Vector3.one;
					itemTran.localPosition = Vector3.zero;
					itemTran.localRotation = Quaternion.Euler(Vector3.zero);
					// Dictionary.Add throws if two entries share a "key", so keys must be unique
					// within one payload. ResetItem has already emptied the dictionary.
					m_ItemDic.Add(countryListJson[i].ToString("key"), itemTran.GetComponent<EventSystem_FifaItem>());
					m_ItemDic[countryListJson[i].ToString("key")].SetItemData(countryListJson[i], OnClickBetBtn);
					itemTran.gameObject.SetActive(true);
				}

				// The grid lays itself out on its next update, and the scroll view is moved back
				// to its start so a rebuilt list is not left scrolled.
				m_ItemGrid.repositionNow = true;
				m_ItemScrollView.ResetPosition();
			}

			// 設定final_bet_datetime宣傳結束時間
			if (JsData.fields.ContainsKey("final_bet_datetime"))
			{
				double dTmpTimeStamp = JsData.ToDouble("final_bet_datetime");
				System.DateTime dTimeStamp = BaseFunc.UnixTimeStampToDateTime(dTmpTimeStamp);
				// Language type 0 uses a month-name format and every other language uses numeric
				// year/month/day. The " UTC+8 " text is appended as written, and any conversion is
				// left to BaseFunc.
				if(MultLang.NowLangType == 0)
				{
					m_DeadLineLabel.text = dTimeStamp.ToString("MMM dd, yyyy");
				}
				else
				{
					m_DeadLineLabel.text = dTimeStamp.ToString("yyyy/MM/dd");
				}
				m_DeadLineLabel.text += " UTC+8 ";
				m_DeadLineLabel.text += dTimeStamp.ToString("HH:mm");
			}

			// 設定count_down_time下注結束倒數時間
			if (JsData.fields.ContainsKey("count_down_time"))
			{
				double dLeftTime = JsData.ToDouble("count_down_time");
				// A zero or negative value leaves the timer as it was, so a countdown started
				// earlier keeps running.
				if(dLeftTime > 0)
				{
					SetCountDown(dLeftTime);
				}
			}

			// 設定倒數計時label的排版
			if(m_LeftTimeTable != null)
			{
				m_LeftTimeTable.repositionNow = true;
			}

			// 設定下注開關狀態
			if(JsData.fields.ContainsKey("bet_available"))
			{
				if(JsData.ToBoolean("bet_available"))
				{
					OpenBetBtn();
				}
				else
				{
					ActivityEnd();
				}
			}
		}

		private void ResetItem()
		{
			if(m_ItemDic.Count > 0)
			{
				foreach(var item in m_ItemDic)
				{
					// Unity's Destroy takes effect at the end of the frame, but the dictionary is
					// cleared at once, so new items never mix with old keys.
					Destroy(item.Value.gameObject);
				}
			}
			m_ItemDic.Clear();
		}

		private void SetTotalChips(double dChipsNum)
		{
			// 記錄目前剩餘幾顆chip
			m_dRemainderChips = dChipsNum;

			// 更新剩餘chip數量
			if(m_RemainderChipsLabel != null)
			{
				// "N0" rounds to a whole number with group separators, for example 12345.6 shows
				// as 12,346 under a culture that uses commas.
				m_RemainderChipsLabel.text = m_dRemainderChips.ToString("N0");
			}
		}

		private void SetCountDown(double dLeftTime)
		{
			// 先清除之前的倒數
			if (m_CountDownTimer != null)
			{
				// Removes OnTimeUpCallBack before it is registered again, so repeated SetData
				// calls do not stack the time-up handler.
				m_CountDownTimer.CleanCallback(OnTimeUpCallBack);
			}

			// 重新開始倒數
			m_CountDownTimer.gameObject.SetActive(true);
			m_CountDownTimer.SetCountDownTime(dLeftTime, OnTimeUpCallBack);
			m_CountDownTimer.StartCounting();
		}

		private void OnTimeUpCallBack()
		{
			ActivityEnd();
		}

		private void OnClickBetBtn(string strKey, double dBetNum)
		{
			if(m_FifaCtrl != null)
			{
				// 打api給server說我下x顆注
				m_FifaCtrl.SendFifaBetData(strKey, dBetNum);

				// 點下去的時候要先暫時關閉下注按鈕避免連續打api給server
				CloseBetBtn();
			}
		}

		/// <summary>
		/// Matches the server's status codes. Only 0 to 3 have their own case, and any larger value
		/// is folded to OTHER.
		/// </summary>
		private enum BetStatus
		{
			OK = 0,   // 成功下注OK
			TIMEOUT,  // 沒有下注時間了
			END,      // 下注活動結束了
			CHIPS_NOT_ENOUGH, // chips不夠下注
			OTHER = 9,
		};
		private void BetResultCallBack(JSON ResultJs)
		{
			// 下注成功的話會回以下資訊
			// total_chips 剩餘chip數量
			// country_list:[{total_bet總下注數,your_bet你的下注數,key}]，
			// bet_available是否可以下注
			// d時,status一定會回:0是OK成功下注、1是DEADLINE已過宣傳結束時間、2是END已過下注活動結束時間、3是CHIPS_NOT_ENOUGH因為chip不足而不能下注
			if(ResultJs.fields.ContainsKey("status"))
			{
				int iTmpStatus = ResultJs.ToInt("status");
				// For example, a status of 7 becomes 9 and reaches the default case. A negative
				// status is not folded, casts to an unnamed value, and also lands in default.
				if(iTmpStatus > (int)BetStatus.CHIPS_NOT_ENOUGH)
				{
					iTmpStatus = (int)BetStatus.OTHER;
				}
				BetStatus iStatus = (BetStatus)iTmpStatus;
				string strText = string.Empty;
				switch(iStatus)
				{
					case BetStatus.OK:
						// 設定total_chips剩餘chip數量
						if (ResultJs.fields.ContainsKey("total_chips"))
						{
							// If the old total is 100 and the server returns 70, the label shows
							// 30. This call must come before SetTotalChips overwrites the old
							// total.
							ShowCostLabel(m_dRemainderChips - ResultJs.ToDouble("total_chips"));
							SetTotalChips(ResultJs.ToDouble("total_chips"));
						}

						// 設定country_list裡的內容
						if (ResultJs.fields.ContainsKey("country_list"))
						{
							// Here country_list is a single object, unlike the array in SetData. A
							// key with no matching item is ignored.
							JSON countryList = ResultJs.ToJSON("country_list");
							// 設定country_list item裡的數值
							if(m_ItemDic.ContainsKey(countryList.ToString("key")))
							{
								m_ItemDic[countryList.ToString("key")].SetBetResult(countryList.ToDouble("total_bet"), countryList.ToDouble("your_bet"));
							}
						}

						// 改變下注數字顏色
						SetChnageBetColor();
						break;
					case BetStatus.TIMEOUT:
						strText = MultLang.GetText(MultLangSet.Comm, Txt.FIFA_OVER_DEADLINE);
						PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, strText);
						break;
					case BetStatus.END:
						strText = MultLang.GetText(MultLangSet.Comm, Txt.FIFA_EVENT_END);
						PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, strText);
						break;
					case BetStatus.CHIPS_NOT_ENOUGH:
						strText = MultLang.GetText(MultLangSet.Comm, Txt.FIFA_TOKEN_NOT_ENOUGH);
						PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, strText);
						break;
					default:
						strText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
						PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, strText);
                        // After the unexpected-error popup, the whole event window is closed
                        // through the main window.
                        m_MainWindow.ClickXButton(null);
						break;
				}

				// 設定下注開關狀態
				if(ResultJs.fields.ContainsKey("bet_available"))
				{
					if(ResultJs.ToBoolean("bet_available"))
					{
						OpenBetBtn();
					}
					else
					{
						ActivityEnd();
					}
				}
			}
		}

		private void ShowCostLabel(double dCostNum)
		{
			EventSystem_FifaCostLabel tCtrl = GetCostLabel().GetComponent<EventSystem_FifaCostLabel>();
			tCtrl.InitLabel();
			tCtrl.ShowLabel(dCostNum);
		}

		private GameObject GetCostLabel()
		{
			for(int i = 0; i < m_CostLabelList.Count; i++)
			{
				// An inactive label is taken as free and reused, so the pool grows only while
				// every label is still showing.
				if(!m_CostLabelList[i].activeInHierarchy)
				{
					return m_CostLabelList[i];
				}
			}

			GameObject tObj = Instantiate(m_RemainderCostLabel);
			// New labels are attached under the chip count label so they appear next to it.
			tObj.transform.parent = m_RemainderChipsLabel.transform;
			m_CostLabelList.Add(tObj);
			return tObj;
		}

		private void CloseBetBtn()
		{
			foreach(var item in m_ItemDic)
			{
				item.Value.CloseBtnClick();
			}
		}

		private void OpenBetBtn()
		{
			foreach(var item in m_ItemDic)
			{
				item.Value.OpenBtnClick();
			}
		}

		private void SetChnageBetColor()
		{
			foreach(var item in m_ItemDic)
			{
				item.Value.SetChangeChipsColor();
			}
		}

		/// <summary>
		/// Reached when bet_available is false or the countdown expires, and it puts every item
		/// into its ended state.
		/// </summary>
		private void ActivityEnd()
		{
			foreach(var item in m_ItemDic)
			{
				item.Value.ActivityEnd();
			}
		}

		public void ClickDetailInfo()
		{
			string strWebUrl = ArgsCtrl.Instance.GetAboutFIFAUrl(LanguageCtrl.Instance._LanguageType.ToString());

			// When there is no URL for the current language, it logs an error and opens nothing.
			if (string.IsNullOrEmpty(strWebUrl))
			{
				Debug.LogError("Click About FIFA that isn't url");
				return;
			}

			// 開啟網頁請參考這邊
			GameObject NewsPanel = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
			// The news popup is expected to contain a NewsWeb component in its children, and it
			// opens the page in the large-window style.
			NewsPanel.GetComponentInChildren<NewsWeb>().OpenWebView(strWebUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
		}

		private void OnDestroy()
		{
			UnRegisterAction();
			// Only the pool's references are dropped here, after the bet-result and timer
			// callbacks have been removed.
			m_CostLabelList.Clear();
		}
	}
}
