/*
 * Shows a banner for one completed achievement. ReceiveHUDMsg reads the completed sub-achievement
 * id from the message and looks up its title, content and picture in AchievementDataCenter, then
 * fills the labels and picture. SetUI fills the same widgets from data that has already been
 * looked up. If the data center is not ready, or has no entry for the id, the banner closes itself
 * through PlayHUDExitToClose, and a click closes it as well.
 */
using UnityEngine;

public class AchievementHUD : HUDBase
{
    public UILabel m_Title;
    public UILabel m_Content;
    public UISprite m_Background;
    public AchievementPic m_AchievementPic;

    float m_fAlpha = 1f;
    float m_fAlphaSpacing = -1f;
    int m_iMachineSceneTypeWidth = 412;

    public override void ReceiveHUDMsg(JSON _HUDMsg)
    {
        if (!AchievementDataCenter.Instance.CheckAchievementIsReady())
        {
            Debug.LogError(" [Achievement] Client not ready");
            PlayHUDExitToClose();
            return;
        }

        try
        {
            // The stay time comes from the lobby setting rather than from the message. It is set
            // before the lookup, so it is already set even when the id turns out to be unknown.
            m_fStayTime = ArgsCtrl.Instance.m_fLobbyAchievementHUDDisappearTime;

            string Sub_achievement_id_complete = _HUDMsg.ToString("sub_achievement_id_complete");

            AchievementDetailData getDetailData = new AchievementDetailData();
            // The fresh object is replaced by whatever GetDetailData returns, and the code treats
            // a null return as an unknown id.
            getDetailData = AchievementDataCenter.Instance.GetDetailData(Sub_achievement_id_complete, getDetailData);

            if (getDetailData == null)
            {
                Debug.LogError(" [Achievement] Client dont have this ID");
                PlayHUDExitToClose();
                return;
            }

            MultLang.SetLabel(m_Title, getDetailData.m_sTitle);
            MultLang.SetLabel(m_Content, getDetailData.m_sContent);
            m_AchievementPic.SetPic(getDetailData.m_PicData);

        }
        catch (System.Exception ex)
        {
            // Exceptions while reading or filling are only logged, and the banner is not closed on
            // this path.
            Debug.LogError(ex);
        }
    }

    /// <summary>Fills the banner from data an older HUD manager has already looked up.</summary>
    public void SetUI(AchievementHUDData _Data)
    {
        MultLang.SetLabel(m_Title, _Data.m_sTitle);
        MultLang.SetLabel(m_Content, _Data.m_sContent);
        m_AchievementPic.SetPic(_Data.m_PicData);
    }

    public void OnClick()
    {
        PlayHUDExitToClose();
    }
}
