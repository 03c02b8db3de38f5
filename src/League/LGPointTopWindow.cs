/*
 * Popup listing the final point ranking of one league. SetData stores the league serial, shows the
 * league name and schedules RequestData after m_TweenScaleDuration; RequestData subscribes
 * ReceiveLGFinalRank to LGCtrl's final rank event and asks for that serial's ranking. The handler
 * unsubscribes itself and either fills LGPointTopGridList from top_list or closes the popup with
 * an error, while OnEnable raises the loading block that a filled list or an empty serial lowers.
 */
namespace League
{
	using UnityEngine;

	public class LGPointTopWindow : PopUpMessageBaseData
	{
		public UIGrid m_Grid;
		public UIPanel m_ClipsPanel;
		public LGPointTopGridList m_LGPointTopGridList;
		public UILabel m_RoundLabel;
		private string m_strSn;
		private float m_TweenScaleDuration = 0.6f;

		private void OnEnable()
		{
			SetLoading(true);
		}

		/// <summary>
		/// Detaches the handler in case the popup is destroyed before a reply arrives, so a late
		/// reply is not delivered to this window.
		/// </summary>
		private void OnDestroy()
		{
			LGCtrl.s_ReceiveLGFinalRank -= ReceiveLGFinalRank;
		}

		private void SetLoading(bool bEnable)
		{
			ShowLoadingScreenBlock(bEnable);
		}

		private void RequestData()
		{
			// With no serial there is nothing to ask for, so the empty-list state is shown and
			// loading is cleared right away.
			if (!string.IsNullOrEmpty(m_strSn))
			{
				if (LGCtrl.s_monoRef != null)
				{
					LGCtrl.s_ReceiveLGFinalRank += ReceiveLGFinalRank;
					LGCtrl.s_monoRef.GetLGFinalRank(m_strSn);
				}
			}
			else
			{
				m_LGPointTopGridList.CheckNoItemMessage();
				SetLoading(false);
			}

		}

		private void ReceiveLGFinalRank(JSON jsonValue)
		{
			LGCtrl.s_ReceiveLGFinalRank -= ReceiveLGFinalRank;
			if (null != jsonValue && jsonValue.fields.ContainsKey("status"))
			{

				JSON status = jsonValue.ToJSON("status");
				int id = status.ToInt("id");
				string msg = status.ToString("msg");

				if (id == 0)
				{
					ReceiveData(jsonValue.ToJSON("data"));
				}
				else
				{
					//  清除錯誤視窗
					PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);

					ErrorInfo errorInfo = new ErrorInfo(ErrorType.CMD_ERROR, id, null, CMD.GET_LG_FINAL_RANK);
					PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo);
				}
			}
			else
			{
				//  清除錯誤視窗
				PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);

				ErrorInfo errorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 0, null, CMD.GET_LG_FINAL_RANK);
				PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo);
			}
		}

		public override void SetData(JSON json)
		{
			if (json == null)
			{
				return;
			}

			m_strSn = json.ToString("lg_sn");

			m_RoundLabel.text = json.ToString("lg_name");

            // Invoke finds the method by its name string, so renaming RequestData means changing
            // this string too; the delay is 0.6 s by default.
            Invoke("RequestData", m_TweenScaleDuration);
		}

		private void ReceiveData(JSON jsonData)
		{
			if (jsonData == null)
			{
				return;
			}

			JSON[] data = jsonData.ToArray<JSON>("top_list");
			m_LGPointTopGridList.SetData(data);
			m_LGPointTopGridList.CheckNoItemMessage();

			/* 關閉黑幕 */
			SetLoading(false);
		}
	}
}
