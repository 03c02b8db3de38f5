/*
 * Fills a popup from one JSON payload with the player's team coin total, a countdown to the
 * event's end, and the group's symbol, name and colour. Closing it, directly or through
 * OpenEventWindow, tells the competition controller the lobby step is finished.
 */
using UnityEngine;

namespace GroupCompetition
{
	public class GroupCompetitionAnnouncement : PopUpMessageBase
	{
		public NumberAnimationCurve m_TeamAcculatedRewardNA;
		public CountDownTimer m_EndTimeCountDown;
		public NGUISpriteChange m_GroupSymbol;
		public MultLangBehaviour m_GroupNameMultLang;
		public Color32[] m_TeamTextColor;

		public void SetData(JSON _data)
		{
			double s32_Target = _data.ToDouble("accumulated_coin");
			// The number counts up from 80% of the total, so 1000 animates from 800 to 1000.
			m_TeamAcculatedRewardNA.Play(s32_Target * 0.8f, s32_Target);

			double _endTime = _data.ToDouble("event_end_time");
			m_EndTimeCountDown.SetCountDownTime(_endTime);
			m_EndTimeCountDown.StartCounting();
			m_EndTimeCountDown.GetComponent<UIWidgetGrid>().InitSize();

			// The group picks the sprite, the text id (group 2 gives 602) and the index into
			// m_TeamTextColor, so it must be within that array.
			int _group = _data.ToInt("my_group");
			m_GroupSymbol.ChangeSprite(_group);
			string _groupName = MultLang.GetText(MultLangSet.Comm, 600 + _group);
			m_GroupNameMultLang.SetLabelString("TeamName", _groupName);
			m_GroupNameMultLang.FindLabel("TeamName").color = m_TeamTextColor[_group];
		}

		public void OpenEventWindow()
		{
			// Closing first means LobbyStateFinish runs before the event window opens.
			ClickXButton();
			PopUpMessageCtrl.OpenEventWindow("group_competition");
		}

		public override void ClickXButton(JSON js = null)
		{
			base.ClickXButton(js);
			GroupCompetitionCtrl.Instance.LobbyStateFinish();
		}
	}
}
