/*
 * Shows an in-game league notice from a JSON message. ReceiveHUDMsg closes the HUD in the PK
 * tournament or arena lobby. It reads the league status, VIP eligibility, the player's league
 * level, the prize list and the minutes left until an absolute timestamp, then calls InitUI.
 * InitUI chooses the size, positions, sprites and text for eligible or ineligible players, the
 * status, the language and the level. A bad status, a past timestamp or any thrown exception
 * closes the HUD without showing it.
 */
using UnityEngine;
using System;

public class LeagueNotifyHUD : HUDBase
{
    /// <summary>
    /// Level 0 selects the master look and prize index 0, and level 1 selects the elite look and
    /// index 1; any other level leaves those sprites and texts unchanged.
    /// </summary>
    private int m_iLGLevel;
    private int m_iLeftTimeMinute;
    private bool m_bCanJoinLG;
    /// <summary>
    /// Indexed by league level when the prize label is filled.
    /// </summary>
    private double[] m_dLevelPrizeAry;
    private League.LGState m_State;

    [SerializeField] private UISprite m_BgSprite;
    [SerializeField] private UISprite m_IConSprite;
    [SerializeField] private UILabel m_TipLabel;
    [SerializeField] private SetPicMultLang m_SetPicMultLang;
    [SerializeField] private AudioCtrlManager m_AudioCtrlManager;

    [SerializeField] private GameObject m_HowToEnterBtnGobj;
    [SerializeField] private GameObject m_LGPrizeGobj;
    [SerializeField] private UISprite m_LGPrizeBoxSprite;
    [SerializeField] private UISprite m_LGPrizeSprite;
    [SerializeField] private UILabel m_LgPrizeLabel;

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

            // Upper-casing lets "coming" match COMING; an unknown status makes Enum.Parse throw,
            // and the catch below then closes the HUD.
            m_State = (League.LGState)Enum.Parse(typeof(League.LGState), _HUDData.ToString("status").ToUpper());

            if (m_State == League.LGState.COMING || m_State == League.LGState.CONTEST)
            {
                // Eligible when the user's VIP level is at least the limit, e.g. VIP 5 with limit
                // 5 can join.
                m_bCanJoinLG = UserData.Instance.m_iVIPLv >= _HUDData.ToInt("limit_vip_level") ? true : false;
                m_iLGLevel = _HUDData.ToInt("player_lg_level");
                m_dLevelPrizeAry = _HUDData.ToArray<double>("prize_list");

                // The timestamp is in Unix seconds, so subtracting the current UTC seconds since
                // 1970 leaves the seconds remaining, e.g. 1000 seconds ahead gives 1000.
                int iLeftTime = _HUDData.ToInt("left_time_timestamp") - (int)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
                // Integer division truncates: 1000 seconds gives 16 minutes and 59 seconds gives
                // 0.
                m_iLeftTimeMinute = iLeftTime / 60;
                // A deadline that has already passed closes the HUD even when the truncated minute
                // count is 0 (e.g. -30 seconds).
                if (iLeftTime < 0)
                {
                    CloseHUD(); return;
                }
                else if (m_iLeftTimeMinute < 1)
                {
                    // Raised to 1 so that a countdown under a minute never shows "0".
                    m_iLeftTimeMinute = 1;
                }

                InitUI();
            }
            else
            {
                Debug.LogError("League state not is 'COMING' or 'CONTEST'"); CloseHUD();
            }
        }
        catch (Exception ex)
        {
            // Missing keys or bad values from any of the reads above end here, and the HUD is
            // closed.
            Debug.LogError(ex); CloseHUD();
        }
    }

    private void InitUI()
    {
        m_AudioCtrlManager.PlaySound("HUDShowSound", true);
        m_SetPicMultLang.ResetAtlas();

        if (m_bCanJoinLG)
        {
            if ((LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S && m_State == League.LGState.COMING) ||
                (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T && m_State == League.LGState.COMING))
            {//因為中文文字一行，另外對齊方式相同，需調整寬度，讓ICON一致置中
                m_BgSprite.width = 318; m_BgSprite.height = 121;
                m_IConSprite.transform.localPosition = new UnityEngine.Vector3(-100, 0);
                m_TipLabel.transform.localPosition = new UnityEngine.Vector3(47, 38);
            }
            else
            {
                // Other languages, and CONTEST in Chinese, use a taller 140-pixel background with
                // the icon and label raised by 10.
                m_BgSprite.width = 318; m_BgSprite.height = 140;
                m_IConSprite.transform.localPosition = new UnityEngine.Vector3(-100, 10);
                m_TipLabel.transform.localPosition = new UnityEngine.Vector3(47, 48);
            }

            if (m_iLGLevel == 0)
            {
                m_BgSprite.spriteName = "LeagueInGame_Btn_c02";
                m_IConSprite.spriteName = "LeagueInGame_icon_03";
                m_LGPrizeSprite.spriteName = "MASTER_PRIZE";
                m_LGPrizeBoxSprite.spriteName = "LeagueInGame_o_bg_01";
                if (m_State == League.LGState.COMING) m_TipLabel.text = string.Format(MultLang.GetText(Txt.LEAGUE_HUD_MASTER_READY), m_iLeftTimeMinute.ToString());
                else if (m_State == League.LGState.CONTEST) m_TipLabel.text = MultLang.GetText(Txt.LEAGUE_HUD_MASTER_START);
                // The length check avoids an index error, and a short prize list leaves the label
                // with its earlier text.
                if (m_dLevelPrizeAry.Length > 0) m_LgPrizeLabel.text = m_dLevelPrizeAry[0].ToString("N0");

            }
            else if (m_iLGLevel == 1)
            {
                m_BgSprite.spriteName = "LeagueInGame_Btn_c01";
                m_IConSprite.spriteName = "LeagueInGame_icon_02";
                m_LGPrizeSprite.spriteName = "ELITE_PRIZE";
                m_LGPrizeBoxSprite.spriteName = "LeagueInGame_o_bg_00";
                if (m_State == League.LGState.COMING) m_TipLabel.text = string.Format(MultLang.GetText(Txt.LEAGUE_HUD_ELITE_READY), m_iLeftTimeMinute.ToString());
                else if (m_State == League.LGState.CONTEST) m_TipLabel.text = MultLang.GetText(Txt.LEAGUE_HUD_ELITE_START);
                if (m_dLevelPrizeAry.Length > 1) m_LgPrizeLabel.text = m_dLevelPrizeAry[1].ToString("N0");
            }
            // Eligible players see the prize box and not the how-to-enter button.
            m_LGPrizeGobj.SetActive(true);
            m_HowToEnterBtnGobj.SetActive(false);
        }
        else
        {
            // Ineligible players get a smaller background and icon and label positions of their
            // own, and no prize.
            m_BgSprite.width = 306; m_BgSprite.height = 108;
            m_BgSprite.spriteName = "LeagueInGame_o_02";
            m_IConSprite.transform.localPosition = new UnityEngine.Vector3(-100, -5);
            m_IConSprite.spriteName = "LeagueInGame_icon_01";
            m_TipLabel.transform.localPosition = new UnityEngine.Vector3(47, 22);
            m_LGPrizeGobj.SetActive(false);
            m_HowToEnterBtnGobj.SetActive(true);
            if (m_State == League.LGState.COMING) m_TipLabel.text = string.Format(MultLang.GetText(Txt.LEAGUE_HUD_NOT_JOIN_READYP), m_iLeftTimeMinute.ToString());
            else if (m_State == League.LGState.CONTEST) m_TipLabel.text = MultLang.GetText(Txt.LEAGUE_HUD_NOT_JOIN_START);
        }
    }

    public void OnClick()
    {
        // Any click on the notice plays the exit and closes it.
        PlayHUDExitToClose();
    }
}
