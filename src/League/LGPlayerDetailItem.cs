/*
 * Row for one past league of a player: SetUpData shows the league name, rank and whole-number
 * score and keeps the league serial and name, which OnClick packs into a JSON and passes to the
 * league point ranking popup.
 */
namespace League
{
	using UnityEngine;

	public class LGPlayerDetailItem : UIListItemCommon
	{
		public UILabel m_LeagueSNLabel;
		public UILabel m_RankLabel;
		public UILabel m_PointLabel;

		private string m_LeagueSN;
		private string m_LeagueName;

		public void SetUpData(JSON jsonData)
		{
			m_LeagueSN = jsonData.ToString("lg_sn");
			m_LeagueName = jsonData.ToString("lg_name");

			m_LeagueSNLabel.text = m_LeagueName;
			m_RankLabel.text = jsonData.ToString("rank");
			m_PointLabel.text = string.Format("{0}", jsonData.ToInt("score"));
		}

		/// <summary>
		/// 點擊聯盟順位回顧
		/// </summary>
		public void OnClick()
		{
			// Nothing opens until SetUpData has stored a non-empty serial.
			if (!string.IsNullOrEmpty(m_LeagueSN))
			{
				JSON json = new JSON();
				json["lg_sn"] = m_LeagueSN;
				json["lg_name"] = m_LeagueName;

				PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.LEAGUE_POINT_TOP, json, true, false, false);
			}
		}
	}
}
