/*
 * Fills one leaderboard row from a player record: name, picture, country flag, and a frame,
 * outline colour and star effect chosen by the record's room type. SetPlayerData skips the refresh
 * when the battle ID matches the one last shown, and that ID is stored only after every field is
 * set. Clicking the icon asks the tournament window to show info for the stored user ID.
 */
using UnityEngine;

namespace PKTournament
{
	public class FHPKTourLeaderBoardItem : MonoBehaviour
	{
		public UserFBPic m_PlayerPic;
		public UISprite  m_PlayerCountryFlag;
		public UILabel   m_PlayerNameLabel;
		public UISprite	 m_PlayerFrameSprite;
		public GameObject m_AllStarsGO;

		/// <summary>
		/// Both arrays are indexed by the integer value of the room type, so each needs an entry
		/// for every room type value.
		/// </summary>
		public string [] m_FrameRoomTypeNameList;
		public Color[]	m_TextOutlineColorList;

		private string m_strUserID;
		private string m_BattleID;

		public void Start()
		{
            m_BattleID = string.Empty;
        }
        public void SetPlayerData( LeaderBoardPlayerData _leaderPlayerData )
		{
            // The same battle ID means this row already shows this record.
            if (m_BattleID == _leaderPlayerData.m_strBattleID)
			{
				return;
			}
			// The picture is reset to the default before the new player's picture is requested.
			m_PlayerPic.SetDefaultPictureVisible( true );
			m_PlayerPic.SetUserPictureVisible( false );
			this.gameObject.SetActive( true );
			m_PlayerNameLabel.text = _leaderPlayerData.m_strName;
			m_PlayerNameLabel.effectColor = m_TextOutlineColorList[(int)_leaderPlayerData.m_matchRoomType];

            m_PlayerPic.SetUserPic(_leaderPlayerData.m_strrThirdPartyID, _leaderPlayerData.m_ThirdPartyType, _leaderPlayerData.m_strThirdPartyPicUrl, true, true, null);
			SetCountryFlag( _leaderPlayerData.m_strCountry );

            m_PlayerFrameSprite.spriteName = m_FrameRoomTypeNameList[(int)_leaderPlayerData.m_matchRoomType];
            m_strUserID = _leaderPlayerData.m_strUserID;

            if (_leaderPlayerData.m_matchRoomType == MatchRoomType.High)
			{
                SetStarEffectEnable(true);
			}
			else
			{
                SetStarEffectEnable(false);
			}
            m_BattleID = _leaderPlayerData.m_strBattleID;
        }

        private void SetCountryFlag(string _flagCode)
        {
            if (m_PlayerCountryFlag != null)
            {
                string fileName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
                // A missing or unknown flag name falls back to "Flag_of_Unknown", which is shown
                // only if the atlas has that sprite.
                if (string.IsNullOrEmpty(fileName) || !BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas, fileName))
                {
                    fileName = "Flag_of_Unknown";
                    m_PlayerCountryFlag.gameObject.SetActive(false);
                }
                //find it.
                if (BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas, fileName))
                {
                    m_PlayerCountryFlag.spriteName = fileName;
                    m_PlayerCountryFlag.gameObject.SetActive(true);
                }
                //don't find it
                else
                {
                    m_PlayerCountryFlag.gameObject.SetActive(false);
                }
            }
        }
        public void OnIconClick()
        {
            if (FHPKTourWindowHandler.Instance != null)
            {
                FHPKTourWindowHandler.Instance.ShowPlayerInfo(m_strUserID);
            }
        }
        public void Close()
        {
            this.gameObject.SetActive(false);
        }

		private void SetStarEffectEnable( bool _isEnable )
		{
			// The star object may be unassigned, so it is checked before toggling.
			if (m_AllStarsGO != null)
			{
                m_AllStarsGO.SetActive ( _isEnable );
			}
		}
    }
}
