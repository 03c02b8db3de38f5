/*
 * Fills one leaderboard row from a LeaderBlockData: flag, name, level, score, reward, profile
 * picture and rank styling. Clicking the row opens the player's profile. The row keeps only the
 * friend code, which the click uses to build a FriendData.
 */
using UnityEngine;

public class LeaderBlock : MonoBehaviour
{
	public UISprite m_Flag;
	public UserFBPic m_FBPic;
	public UILabel m_NameLabel;
	public UILabel m_Level;
	public UILabel m_TotalWin;
	public UILabel m_SingleWin;
    public UILabel m_Score;
	public UILabel m_RewardCoinOutLine;
	public UILabel m_RewardCoinShadow;
    private string m_sFriendCode;

    public NGUISpriteChange[] m_RankBlockSpriteChange;

    public UISprite m_Line;

    /// <summary>
    /// Line colors for the top three ranks; ranks beyond third reuse the first-place line color.
    /// </summary>
    private Color m_1stColor = new Color(0.76f, 0.61f, 0.36f);
    private Color m_2ndColor = new Color(0.62f, 0.62f, 0.72f);
    private Color m_3rdColor = new Color(0.76f, 0.48f, 0.38f);

    /// <summary>
    /// Outline colors for the name label, picked by rank alongside the line colors above.
    /// </summary>
    private Color m_1stEffectColor = new Color(1.0f, 0.94f, 0.61f);
    private Color m_2ndEffectColor = new Color(1, 1, 1);
    private Color m_3rdEffectColor = new Color (1.0f, 0.75f, 0.5f);


    public void InitUI(LeaderBlockData _Data)
    {
        m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_Data.m_sCountyrKey);
        // Only an exactly empty name falls back to the friend code; any other value, including
        // null, goes through sName and its CN word filter.
        m_NameLabel.text = (_Data.m_sName == string.Empty ? _Data.m_sFriendCode : _Data.sName);
        m_Level.text = _Data.m_iLevel.ToString();

        if (_Data.m_WinType == LeaderBlockData.WinType.SINGLE_WIN)
        {
            m_TotalWin.enabled = false;
            m_SingleWin.enabled = true;
        }
        else
        {
            m_TotalWin.enabled = true;
            m_SingleWin.enabled = false;
        }

        // The default picture is shown first; for Google accounts no user picture is requested, so
        // the default stays.
        m_FBPic.SetDefaultPictureVisible(true);
        m_FBPic.SetUserPictureVisible(false);
        if (_Data.m_ThirdPartyType != ThirdPartyType.GOOGLE)
        {
            m_FBPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sThirdPartyPicUrl, true);
        }

        m_Score.text = _Data.m_dScore.ToString("N0");
        // Zero or negative awards show " - "; otherwise N0 adds group separators, e.g. 1500000
        // becomes "1,500,000" in an English culture.
        m_RewardCoinOutLine.text = (_Data.m_dAward <= 0 ? " - " : _Data.m_dAward.ToString("N0"));
        m_RewardCoinShadow.text = (_Data.m_dAward <= 0 ? " - " : _Data.m_dAward.ToString("N0"));
        m_sFriendCode = _Data.m_sFriendCode;

        for (int i = 0; i < m_RankBlockSpriteChange.Length; i++)
        {
            // Ranks are 1-based and the sprite index is 0-based, so rank 1 selects index 0.
            m_RankBlockSpriteChange[i].ChangeSprite(_Data.m_iRank - 1);
        }

        if (_Data.m_iRank == 1)
        {
            m_Line.color = m_1stColor;
            m_NameLabel.effectColor = m_1stEffectColor;
        }
        else if (_Data.m_iRank == 2)
        {
            m_Line.color = m_2ndColor;
            m_NameLabel.effectColor = m_2ndEffectColor;
        }
        else if (_Data.m_iRank == 3)
        {
            m_Line.color = m_3rdColor;
            m_NameLabel.effectColor = m_3rdEffectColor;
        }
        else
        {
            // Any other rank, including the unset default -1, uses the first-place line color with
            // the white second-place outline.
            m_Line.color = m_1stColor;
            m_NameLabel.effectColor = m_2ndEffectColor;
        }
    }

    public void ClickPlayer()
    {
        FriendData _FriendData = new FriendData();
        _FriendData.m_sFriendCode = m_sFriendCode;
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _FriendData, true);
    }
}
