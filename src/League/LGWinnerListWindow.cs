/*
 * Popup listing league results for today or yesterday. OnEnable records the clip panel's position,
 * resets to Today, clears the rows and schedules SwitchButton and RequestData after
 * m_TweenScaleDuration; the two click handlers do the same at once for their own range and ignore
 * a click on the range already shown. RequestData subscribes ReceiveLGResultList to LGCtrl's
 * result list event and sends the range as a day offset; the handler unsubscribes itself and
 * either passes the data to SetData, which rebuilds the grid, sets scrolling and restores the
 * panel position, or closes the popup with an error.
 */
namespace League
{
	using System.Collections.Generic;
	using UnityEngine;

	public class LGWinnerListWindow : PopUpMessageBaseData
	{
		/// <summary>
		/// Cast to int and sent as the request's day offset: -1 for yesterday, 0 for today.
		/// </summary>
		private enum DateRange
		{
			Yestoday = -1,
			Today = 0
		}

		/// <summary>
		/// Indexes into m_DateRangeBtns, so the array needs the yesterday button at 0 and the today
		/// button at 1.
		/// </summary>
		private enum DateRangeBtn
		{
			Yestoday = 0,
			Today,
			Max
		}

		public UIGrid m_Grid;
		public UIPanel m_ClipsPanel;
		public UIButton[] m_DateRangeBtns;
		public LGWinnerGridList m_LGWinnerGridList;

		private DateRange m_DateRange;
		private List<LGWinnerItem> m_LGWinnerItemList;
		private UIScrollView m_ScrollView;
		private float m_fOriginPosY;
		private float m_fOriginOffsetY;
		private float m_TweenScaleDuration = 0.6f;
		private int m_fCanScrollCount = 9;


		public void ClickYestoday()
		{
			if (m_DateRange == DateRange.Yestoday)
			{
				return;
			}

			SetLoading(true);
			m_DateRange = DateRange.Yestoday;

			CleanData();
			RequestData();
			SwitchButton();
		}

		public void ClickToday()
		{
			if (m_DateRange == DateRange.Today)
			{
				return;
			}

			SetLoading(true);
			m_DateRange = DateRange.Today;

			CleanData();
			RequestData();
			SwitchButton();
		}

		/// <summary>
		/// The button for the shown range turns white and is disabled, and the other takes a blue
		/// tint and is enabled, so only the other range can be chosen.
		/// </summary>
		private void SwitchButton()
		{
			if (null == m_DateRangeBtns || m_DateRangeBtns.Length <= 0)
			{
				return;
			}

			switch (m_DateRange)
			{
				case DateRange.Today:
					m_DateRangeBtns[(int)DateRangeBtn.Today].UpdateUILabelColor(Color.white);
					m_DateRangeBtns[(int)DateRangeBtn.Today].isEnabled = false;

					m_DateRangeBtns[(int)DateRangeBtn.Yestoday].UpdateUILabelColor(new Color(0.4f, 0.6f, 0.83f));
					m_DateRangeBtns[(int)DateRangeBtn.Yestoday].isEnabled = true;
					break;
				case DateRange.Yestoday:
					m_DateRangeBtns[(int)DateRangeBtn.Today].UpdateUILabelColor(new Color(0.4f, 0.6f, 0.83f));
					m_DateRangeBtns[(int)DateRangeBtn.Today].isEnabled = true;

					m_DateRangeBtns[(int)DateRangeBtn.Yestoday].UpdateUILabelColor(Color.white);
					m_DateRangeBtns[(int)DateRangeBtn.Yestoday].isEnabled = false;
					break;
				default:
					break;
			}
		}

		private void OnEnable()
		{
			SortPanelDepth();
			StartSound();
			ShowBlackScreenBlock(true);
			// Saved so ResetPosition can put the panel and its clip offset back after each reload.
			m_fOriginPosY = m_ClipsPanel.transform.localPosition.y;
			m_fOriginOffsetY = m_ClipsPanel.clipOffset.y;
			m_ScrollView = m_ClipsPanel.GetComponent<UIScrollView>();

			SetLoading(true);
			m_DateRange = DateRange.Today;

			CleanData();
            Invoke("SwitchButton", m_TweenScaleDuration);
			Invoke("RequestData", m_TweenScaleDuration);
		}

		private void OnDestroy()
		{
			LGCtrl.s_ReceiveLGResultList -= ReceiveLGResultList;
		}

		private void SetLoading(bool bEnable)
		{
			ShowLoadingScreenBlock(bEnable);
		}

		private void ResetPosition()
		{
			m_ClipsPanel.transform.localPosition = new Vector3(m_ClipsPanel.transform.localPosition.x, m_fOriginPosY, m_ClipsPanel.transform.localPosition.z);
			m_ClipsPanel.clipOffset = new Vector2(m_ClipsPanel.clipOffset.x, m_fOriginOffsetY);
			m_Grid.repositionNow = true;
			m_Grid.Reposition();
		}

		private void RequestData()
		{
            if (LGCtrl.s_monoRef != null)
			{
				LGCtrl.s_ReceiveLGResultList += ReceiveLGResultList;
				LGCtrl.s_monoRef.GetLGResultList((int)m_DateRange);
			}
		}

		private void ReceiveLGResultList(JSON jsonValue)
		{
			LGCtrl.s_ReceiveLGResultList -= ReceiveLGResultList;
			if (null != jsonValue && jsonValue.fields.ContainsKey("status"))
			{
				JSON status = jsonValue.ToJSON("status");
				int id = status.ToInt("id");
				string msg = status.ToString("msg");

				if (id == 0)
				{
					SetData(jsonValue.ToJSON("data"));
				}
				else
				{
					//  清除錯誤視窗
					PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);

					ErrorInfo errorInfo = new ErrorInfo(ErrorType.CMD_ERROR, id, null, CMD.GET_LG_RESULT_LIST);
					PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo);
				}
			}
			else
			{
				//  清除錯誤視窗
				PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);

				ErrorInfo errorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 0, null, CMD.GET_LG_RESULT_LIST);
				PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo);
			}
		}

		public override void SetData(JSON jsonData)
		{
			if (jsonData == null)
			{
				return;
			}

			m_ScrollView.ResetPosition();
			JSON[] data = jsonData.ToArray<JSON>("result_list");
			m_LGWinnerGridList.SetData(data);
			m_LGWinnerGridList.CheckNoItemMessage();

			// Fewer than m_fCanScrollCount rows turns dragging off; with the default 9, eight
			// winners stay fixed and nine can scroll.
			if (m_LGWinnerGridList.GetLastItemsCounter() < m_fCanScrollCount)
			{
				m_ScrollView.enabled = false;
			}
			else
			{
				m_ScrollView.enabled = true;
			}

			ResetPosition();
			SetLoading(false);
		}

		private void CleanData()
		{
			if (m_LGWinnerGridList.GetLastItemsCounter() > 0)
			{
				m_LGWinnerGridList.RemoveAllListItems();
			}
		}
	}
}
