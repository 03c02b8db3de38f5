/*
 * Fills the winner popup from its message with the winning coins, the nickname, the third-party
 * picture and the country flag. It then plays the notify sound and resets the language-specific
 * picture's atlas. Unlike the other popups, it closes only when a machine sits over a PK or arena
 * lobby.
 */
using UnityEngine;
using System;
namespace PKTournament
{
	public class PKTourPopUpHUDWinnerItem : HUDBase
	{
		public UILabel 					m_ResultCoinLabel;
	
		public UserFBPic				m_PlayerPic;
		public UILabel					m_PlayerNameLabel;
		private UserFBPic.ThirdPartyPicInfo				m_ThirdPartyPicInfo;
		
		public UISprite					m_PlayerCountryFlag;
		
		[SerializeField] private AudioCtrlManager m_AudioCtrlManager;
		[SerializeField] private SetPicMultLang		m_MultPic;

		public override void ReceiveHUDMsg(JSON _HUDMsg)
		{
			if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
			{
				if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
				    DragonCtrl.MachineState ==  DragonCtrl.DragonState.ARENA_LOBBY)
				{
					this.CloseHUD();
					return; 
				}
			}
			
			double coin = _HUDMsg.ToDouble("win_coin");
			JSON playerInfo = _HUDMsg.ToJSON("winner_user_info");
    		string name = playerInfo.ToString("nickname");
			
    		JSON thirdPartyInfo = playerInfo.ToJSON("third_party_info");
			// The third-party type string is lower-cased before it goes into the picture info.
			m_ThirdPartyPicInfo = new UserFBPic.ThirdPartyPicInfo(thirdPartyInfo.ToString("id"), thirdPartyInfo.ToString("pic_url"),
				thirdPartyInfo.ToString("type").ToLower());
			
			m_ResultCoinLabel.text = string.Format("{0:N0}", coin);
			
			m_PlayerPic.SetDefaultPictureVisible(true);
		    m_PlayerPic.SetUserPic(m_ThirdPartyPicInfo, true, true, null);
			
			m_PlayerNameLabel.text = name;

			SetCountryFlag(playerInfo.ToString("country"));
			
	        PlayNotifySound();

			m_MultPic.ResetAtlas();	
        }

        void SetCountryFlag(string _flagCode)
        {
            if (m_PlayerCountryFlag != null)
            {
                string flagFileName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);

                // A missing flag name, or one absent from the atlas, falls back to
                // Flag_of_Unknown; the flag is hidden, then shown again only if that fallback
                // sprite exists.
                if (string.IsNullOrEmpty(flagFileName) || !BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas, flagFileName))
                {
	                flagFileName = "Flag_of_Unknown";
	                m_PlayerCountryFlag.gameObject.SetActive(false);
                }
                
                // For example, a country code whose file name is not in the atlas ends up showing
                // the unknown flag, or no flag if that sprite is missing too.
                if (BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas, flagFileName))
                {
	                m_PlayerCountryFlag.spriteName = flagFileName;
	                m_PlayerCountryFlag.gameObject.SetActive(true);
                }
                else
                {
                    m_PlayerCountryFlag.gameObject.SetActive(false);
                }
            }
        }
		
		void Start()
		{
			this.gameObject.transform.localScale = Vector3.one;
		}
		
		public void PlayNotifySound()
		{
			m_AudioCtrlManager.PlaySound("HUDShowSound", true, false);
		}
		
		public void OnClick()
		{
			PlayHUDExitToClose();
		}
	}
}
