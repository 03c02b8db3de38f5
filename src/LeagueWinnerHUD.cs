/*
 * Shows the league top winner from a JSON message. ReceiveHUDMsg closes the HUD in the PK
 * tournament or arena lobby. It then reads the name, the third-party picture info and the country,
 * and reads the prize from a key that depends on hud_type. Unknown types close the HUD. InitUI
 * then activates one of two matching panels, point or master, and fills its picture, name, prize
 * and flag.
 */
using UnityEngine;
using System;

public class LeagueWinnerHUD : HUDBase
{
    private double m_dPrize;
    private UserFBPic.ThirdPartyPicInfo m_ThirdPartyPicInfo;
    [SerializeField] private GameObject m_Point_ParentGobj;
    [SerializeField] private GameObject m_Master_ParentGobj;

    [SerializeField] private UserFBPic m_Point_UserFBPic;
    [SerializeField] private UserFBPic m_Master_UserFBPic;
    [SerializeField] private UILabel m_Point_NameLable;
    [SerializeField] private UILabel m_Master_NameLable;
    [SerializeField] private UILabel m_Point_PrizeLable;
    [SerializeField] private UILabel m_Master_PrizeLable;
    [SerializeField] private SetPicMultLang M_Point_SetPicMultLang;
    [SerializeField] private SetPicMultLang M_Master_SetPicMultLang;
    [SerializeField] private UISprite m_Point_CountryFlagSp;
    [SerializeField] private UISprite m_Master_CountryFlagSp;
    [SerializeField] private UIWidgetGrid m_Point_CoinSymbolLabel;
    [SerializeField] private UIWidgetGrid m_Master_CoinSymbolLabel;
    [SerializeField] private AudioCtrlManager m_AudioCtrlManager;

    private string m_sHudType = string.Empty;
    private string m_sNickName = string.Empty;
    private string m_sCountryCode = string.Empty;

    public override void ReceiveHUDMsg(JSON _HUDData)
    {
        try
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
                   DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
                {
                    CloseHUD(); return;
                }
            }

            m_sHudType = _HUDData.ToString("hud_type");
            // An empty nick name falls back to showing the user id.
            m_sNickName = _HUDData.ToString("nick_name") == string.Empty ? _HUDData.ToString("user_id") : _HUDData.ToString("nick_name");
            JSON jBackupData = _HUDData.ToJSON("third_party_info");
            // Throws if third_party_info is missing; the catch then closes the HUD.
            m_ThirdPartyPicInfo = new UserFBPic.ThirdPartyPicInfo(jBackupData.ToString("id"), jBackupData.ToString("pic_url"), jBackupData.ToString("type").ToLower());
            m_sCountryCode = _HUDData.ToString("country");
            // The point winner's amount comes from "reward" and the master winner's from "prize".
            if (m_sHudType == "LG_POINT_TOP1")
            {
                m_dPrize = _HUDData.ToDouble("reward");
            }
            else if (m_sHudType == "LG_MASTER_TOP1")
            {
                m_dPrize = _HUDData.ToDouble("prize");
            }
            else
            {
                // Any other hud_type is dropped before any UI is touched.
                CloseHUD(); return;
            }

            InitUI();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex); CloseHUD();
        }
    }

    private void InitUI()
    {
        m_AudioCtrlManager.PlaySound("HUDShowSound", true);
        M_Point_SetPicMultLang.ResetAtlas();
        // Both panels' atlases are reset whichever panel is then shown.
        M_Master_SetPicMultLang.ResetAtlas();

        if (m_sHudType == "LG_POINT_TOP1")
        {
            // Only one parent stays active, so the other panel's stale contents are hidden.
            m_Point_ParentGobj.SetActive(true);
            m_Master_ParentGobj.SetActive(false);
            // The default picture is turned on before the winner's picture is requested.
            m_Point_UserFBPic.SetDefaultPictureVisible(true);
            m_Point_UserFBPic.SetUserPic(m_ThirdPartyPicInfo);
            m_Point_NameLable.text = m_sNickName;
            // "N0" rounds to a whole number with group separators, e.g. 1234567.8 shows as
            // "1,234,568" under a comma-grouping culture.
            m_Point_PrizeLable.text = m_dPrize.ToString("N0");
            m_Point_CoinSymbolLabel.InitSize();
            // The flag sprite name is looked up from the country code.
            m_Point_CountryFlagSp.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(m_sCountryCode);
        }
        else if (m_sHudType == "LG_MASTER_TOP1")
        {
            m_Point_ParentGobj.SetActive(false);
            m_Master_ParentGobj.SetActive(true);
            m_Master_UserFBPic.SetDefaultPictureVisible(true);
            m_Master_UserFBPic.SetUserPic(m_ThirdPartyPicInfo);
            m_Master_NameLable.text = m_sNickName;
            m_Master_PrizeLable.text = m_dPrize.ToString("N0");
            m_Master_CoinSymbolLabel.InitSize();
            // Same lookup as the point panel, for the master panel's flag.
            m_Master_CountryFlagSp.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(m_sCountryCode);
        }
    }

    public void OnClick()
    {
        // Any click plays the exit and closes the winner display.
        PlayHUDExitToClose();
    }
}
