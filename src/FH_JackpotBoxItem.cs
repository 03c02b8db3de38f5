/*
 * Fills one row of the lobby jackpot-winner list from a PlayerProfile and opens that player's
 * profile popup when the row's button is clicked. The lobby list calls OnSetData whenever its wrap
 * content moves this object onto another winner, so each field set here is overwritten on reuse.
 */
using UnityEngine;

public class FH_JackpotBoxItem : MonoBehaviour {
    public UISprite m_ItemBGSprite;
    public UserFBPic m_FBPic;
    [HideInInspector]public string m_sUsetID;
    public UILabel m_NameLabel;
    public UISprite m_FlagUISprite;
    public UILabel m_VipLable;
    public UILabel m_JPScoreLable;
    public UILabel m_NewLable;
    public GameObject m_PlayerButton;

    // Use this for initialization
    void Start () {
        InitButton();
    }
	
    /// <summary>
    /// Initializes the button.
    /// </summary>
    private void InitButton()
    {
        if (m_PlayerButton != null)
        {
            UIEventListener.Get(m_PlayerButton).onClick = OnPlayerButton;
        }
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="JPWinnerData">PlayerProfile.</param>
    /// <param name="Rank">   Default Show Normal  
    ///                     0 - New    
    /// </param>
    public void OnSetData(PlayerProfile JPWinnerData, int Rank=-1)
    {
        // Only rank 0 shows the new label. The default -1, which the lobby list passes, and any
        // other rank hide it, so a reused row does not keep an old label.
        if (Rank == 0)
        {
            if (m_NewLable != null)
            {
                m_NewLable.gameObject.SetActive(true);
            }
        }
        else
        {
            if (m_NewLable != null)
            {
                m_NewLable.gameObject.SetActive(false);
            }
        }
        if (m_sUsetID != null)
        {
            m_sUsetID = JPWinnerData.user_id;
        }
        if (m_NameLabel != null)
        {
            m_NameLabel.text = JPWinnerData.nickname;
        }

        m_FBPic.SetDefaultPictureVisible(true);
        m_FBPic.SetUserPic(JPWinnerData.thirdPartyid, JPWinnerData.thirdPartytype, JPWinnerData.sThirdPartyPicUrl, true);

        if (m_FlagUISprite != null)
        {
            m_FlagUISprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(JPWinnerData.country);
        }

        if (m_VipLable != null)
        {
            // The level is shown one higher than stored, so vip_level 0 displays as 1.
            m_VipLable.text = (JPWinnerData.vip_level+ 1).ToString();
        }

        if (m_JPScoreLable != null)
        {
            // N0 adds group separators and no decimals. For example, 1234567 becomes 1,234,567
            // under an English culture.
            m_JPScoreLable.text = JPWinnerData.score.ToString("N0");
        }
    }

    /// <summary>
    /// Called when the player button is clicked.
    /// </summary>
    /// <param name="GO">Go.</param>
    private void OnPlayerButton(GameObject GO)
    {
        // A row whose user id is null or empty opens nothing.
        if (string.IsNullOrEmpty(m_sUsetID))
        {
            return;
        }

        FriendData friendData = new FriendData();

        friendData.m_sFriendCode = m_sUsetID;

        //Open Player InfoPopup
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData);
    }

    void OnDestroy () {

    }
}
