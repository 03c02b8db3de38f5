/*
 * Fills one leaderboard row from FH_LeaderBoardPlayerData in one of three layouts: the player's
 * own row, a medal row for the first three rank 1–3 entries, or a plain row. Along with the rank
 * it shows name, picture, flag, VIP level, score and coin reward. When the bag data holds items,
 * it also instantiates an icon for the first one. Clicking the row's button opens that player's
 * profile popup. The owning FH_LeaderBoardControl must be assigned before OnSetData, because the
 * medal check reads its top-three counter.
 */
using UnityEngine;
using Items;

public class FH_LeaderBoardItem : MonoBehaviour {

    private enum WeaponType
    {
        ELECTRICITY,
        DRILL,
        FLAMES,
    }

    /// <summary>
    /// The control sets this before each OnSetData call. Only the rank 1–3 path of a row that is
    /// not the player's own reads it.
    /// </summary>
    [HideInInspector]public FH_LeaderBoardControl m_FHLeaderBoardControl;

    #region = = = = = = = = = Ranking = = = = = = = = =
    /// <summary>
    /// The rank pic ui sprite.
    /// Top 3
    /// </summary>
    public NGUISpriteChange m_RankPicUISprite;
    /// <summary>
    /// Each entry is switched to sprite index rank − 1 on medal rows.
    /// </summary>
    public NGUISpriteChange[] m_TopRankScoreBgSprite;

    /// <summary>
    ///  me  Component
    ///  Your Rank GameObjecet
    /// </summary>
    public GameObject m_YourRankGO;

    /// <summary>
    ///   Number ui Component
    ///   Rank Number Label
    /// </summary>
    public UILabel m_RankNoLabel;
    public NGUISpriteChange m_RankNoUISprite;
    public NGUISpriteChange m_RankBGUISprite;
    #endregion

    #region = = = = = = = = = Player Infomation = = = = = = = =
    /// <summary>
    /// The Player User ID
    /// </summary>
    [HideInInspector] public string m_sUsetID;

    /// <summary>
    /// The name label.
    /// Player Name
    /// </summary>
    public UILabel m_NameLabel;

    /// <summary>
    /// flag
    /// </summary>
    public UISprite m_FlagUISprite;

    /// <summary>
    /// VIP level
    /// </summary>
    public UILabel m_VipLable;

    /// <summary>
    /// Player Picture
    /// </summary>
	public UserFBPic m_FBPic;

    /// <summary>
    /// The score lable.
    /// the TopHit or Score
    /// </summary>
    public UILabel m_ScoreLable;
    public NGUISpriteChange m_ScoreBGUISprite;
    #endregion

    #region = = = = = Reward = = = = = =
    public UISprite m_RewardSprite;

    /// <summary>
    /// The reward label.
    /// coin
    /// </summary>
    public UILabel m_RewardLabel;
    public NGUISpriteChange m_RewardBGUISprite;


    /// <summary>
    /// This for no reward and over rank
    /// </summary>
    public GameObject m_NoRewardLabel;
    #endregion

    /// <summary>
    /// Parent under which ShowWeaponReward instantiates the reward item icon.
    /// </summary>
    [SerializeField] private Transform m_BagItemRoot;

    /// <summary>
    /// My Player Button
    /// </summary>
    public GameObject m_PlayerButton;

    /// <summary>
    /// Me Line
    /// </summary>
    public GameObject m_MyLineGO;

    /// <summary>
    /// The icon instance currently under m_BagItemRoot, kept so ItemInit can remove it before the
    /// row is filled again.
    /// </summary>
    private GameObject m_ItemData;

    // Use this for initialization
    void Start () {
        InitButton();
	}
	
    /// <summary>
    /// Initializes the button .
    /// 
    /// </summary>
    private void InitButton()
    {
        UIEventListener.Get(m_PlayerButton).onClick = OnPlayerButton;
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="FHLeaderBoardPlayerData">Fish Hunter leader board player data.</param>
    /// <param name="isMe">If set to <c>true</c> is me.</param>
    public void OnSetData(FH_LeaderBoardPlayerData FHLeaderBoardPlayerData, bool isMe=false)
    {
        // Dropping the previous icon first keeps refills from stacking icons. This matters because
        // the player's own row is refilled on every reply.
        ItemInit();

        m_RankNoLabel.gameObject.SetActive(true);
        if (isMe)
        {
            // The player's own row has no medal picture. Its rank label sits 15 units lower, and
            // its score and reward backgrounds use sprite 1.
            m_RankPicUISprite.gameObject.SetActive(false);
            m_RankBGUISprite.gameObject.SetActive(true);
            m_NameLabel.color = Color.white;
            if (m_MyLineGO != null)
            {
                m_MyLineGO.SetActive(true);
            }
            m_YourRankGO.SetActive(true);
            m_RankNoLabel.transform.localPosition = new Vector3(0, -15f, 0);
            // A rank of 0 or below, such as -1, shows as -.
            if (FHLeaderBoardPlayerData.rank > 0)
            {
                m_RankNoLabel.text = FHLeaderBoardPlayerData.rank.ToString();
            }
            else
            {
                m_RankNoLabel.text = "-"; 
            }

            m_ScoreBGUISprite.ChangeSprite(1);
            m_RewardBGUISprite.ChangeSprite(1);
        }
        else
        {
            if (FHLeaderBoardPlayerData.rank == 1 || FHLeaderBoardPlayerData.rank == 2 ||
                    FHLeaderBoardPlayerData.rank == 3)
            {
                // The control's counter already includes this row, so only the first three rank
                // 1–3 rows get the medal layout. A fourth one, for example a second rank 3, falls
                // to the plain layout like any other rank.
                if (m_FHLeaderBoardControl.m_RankTopThree <= 3)
                {
                    m_RankPicUISprite.gameObject.SetActive(true);
                    if (m_TopRankScoreBgSprite != null)
                    {
                        foreach (NGUISpriteChange Item in m_TopRankScoreBgSprite)
                        {
                            Item.ChangeSprite(FHLeaderBoardPlayerData.rank - 1);//1,2,3 to name to 0,1,2
                        }
                    }
                     
                    m_RankPicUISprite.ChangeSprite(FHLeaderBoardPlayerData.rank - 1);//1,2,3 to name to 0,1,2
                    m_RankNoUISprite.ChangeSprite(FHLeaderBoardPlayerData.rank - 1);//1,2,3 to name to 0,1,2
                    m_RankBGUISprite.ChangeSprite(FHLeaderBoardPlayerData.rank - 1);//1,2,3 to name to 0,1,2


                    // On medal rows the number sprite shows the rank, so the text label is hidden.
                    m_RankNoLabel.gameObject.SetActive(false);

                    m_NameLabel.color = Color.black;
                    m_YourRankGO.SetActive(false);
                }
                else
                {
                    // Plain layout, identical to the else branch below: rank as text at the
                    // label's origin, white text, and no medal picture, rank background or
                    // own-player line.
                    m_RankPicUISprite.gameObject.SetActive(false);
                    m_RankNoLabel.transform.localPosition = Vector3.zero;
                    m_RankNoLabel.text = FHLeaderBoardPlayerData.rank.ToString();
                    m_RankBGUISprite.gameObject.SetActive(false);

                    m_RankNoLabel.color = Color.white;
                    m_NameLabel.color = Color.white;
                    if (m_MyLineGO != null)
                    {
                        m_MyLineGO.SetActive(false);
                    }
                    m_YourRankGO.SetActive(false);
                    m_ScoreBGUISprite.gameObject.SetActive(true);
                    m_RewardBGUISprite.gameObject.SetActive(true);
                }
            }
            else
            {
                m_RankPicUISprite.gameObject.SetActive(false);
                m_RankNoLabel.transform.localPosition = Vector3.zero;
                m_RankNoLabel.text = FHLeaderBoardPlayerData.rank.ToString();
                m_RankBGUISprite.gameObject.SetActive(false);

                m_RankNoLabel.color = Color.white;
                m_NameLabel.color = Color.white;
                if (m_MyLineGO != null)
                {
                    m_MyLineGO.SetActive(false);
                }
                m_YourRankGO.SetActive(false);
                m_ScoreBGUISprite.gameObject.SetActive(true);
                m_RewardBGUISprite.gameObject.SetActive(true);
            }
        }

        // The fields below are filled the same way for all three layouts.
        m_sUsetID = FHLeaderBoardPlayerData.user_id;
        m_NameLabel.text = FHLeaderBoardPlayerData.nickname;

        m_FBPic.SetUserPic(FHLeaderBoardPlayerData.ThirdPartyid, FHLeaderBoardPlayerData.m_ThirdPartytype, FHLeaderBoardPlayerData.sThirdPartyPicUrl, true, true);
        
        m_FlagUISprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(FHLeaderBoardPlayerData.country);
        // VIP shows one above the stored level, so 0 displays as 1.
        m_VipLable.text = (FHLeaderBoardPlayerData.vip_level + 1).ToString();
		// A score of 0 shows as -. Other scores use N0 grouping, so 25000 becomes 25,000.
		m_ScoreLable.text = FHLeaderBoardPlayerData.score !=0 ? FHLeaderBoardPlayerData.score.ToString("N0") : "-";
        // A reward counts when coin or ticket is non-zero, but only coin is printed, so coin 0
        // with ticket 3 shows 0. With neither, the no-reward label takes its place.
        if (FHLeaderBoardPlayerData.coin != 0 || FHLeaderBoardPlayerData.ticket !=0)
        {
            m_RewardLabel.gameObject.SetActive(true);
            m_RewardLabel.text = FHLeaderBoardPlayerData.coin.ToString("N0");
            m_NoRewardLabel.SetActive(false);
        }
        else
        {
            m_RewardLabel.gameObject.SetActive(false);
            m_NoRewardLabel.SetActive(true);
        }

        ShowWeaponReward(FHLeaderBoardPlayerData);
    }

	/// <summary>
	/// Show Weapon Reward
	/// </summary>
	/// <param name="FHLeaderBoardWeaponData"></param>
    private void ShowWeaponReward( FH_LeaderBoardPlayerData FHLeaderBoardWeaponData )
	{
        // Only the first entry of the bag's item list is shown, so three items produce one icon.
        if (FHLeaderBoardWeaponData.m_BagData != null &&
            FHLeaderBoardWeaponData != null &&
            FHLeaderBoardWeaponData.m_BagData.m_ItemDataList != null &&
            FHLeaderBoardWeaponData.m_BagData.m_ItemDataList.Count > 0)
		{
			// The item prefab is fetched from BundleCtrl by the name Item. If it or m_BagItemRoot
			// is missing, no icon is made.
			GameObject itemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
			if(m_BagItemRoot != null && itemPrefab != null)
			{
                m_ItemData = Instantiate(itemPrefab, m_BagItemRoot);
                ItemObjCtrl itemClass = m_ItemData.GetComponent<ItemObjCtrl>();
				//Initialize
				itemClass.transform.localScale = Vector3.one;
				// Scale and position are reset so the icon sits at the root's origin at unit
				// scale.
				itemClass.transform.localPosition = Vector3.zero;

                itemClass.SetItem(FHLeaderBoardWeaponData.m_BagData.m_ItemDataList[0].m_StaticData, FHLeaderBoardWeaponData.m_BagData.m_ItemDataList[0].m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing, false);
            }
		}
	}

    /// <summary>
    /// Items the init.
    /// </summary>
    private void ItemInit()
    {
        if (m_ItemData != null)
        {
            // Deactivating first hides the icon at once, because Destroy only removes it at the
            // end of the frame.
            m_ItemData.SetActive(false);
            Destroy(m_ItemData);
            m_ItemData = null;
        }
    }

    /// <summary>
    /// Raises the player button event.
    /// </summary>
    /// <param name="GO">Go.</param>
    private void OnPlayerButton(GameObject GO)
    {
        // No popup opens for a row without a user id.
        if (string.IsNullOrEmpty(m_sUsetID.ToString()))
        {
            return;
        }

        FriendData friendData = new FriendData();

        // The row's user id is passed as the friend code for the profile popup.
        friendData.m_sFriendCode = m_sUsetID;

        //Open Player InfoPopup
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData);
    }

    void OnDestroy () {

    }
}
