/*
 * Cycles through top-ranked players in the bottom bar, showing one every four seconds.
 * StartToCarousel parses the "top_rank" array into DownBarLeaderBoardPlayerData entries, ranks
 * them by array position and starts a repeating ChangePlayer. Two Box slots take turns:
 * ChangePlayer fills the idle box with the next player and tweens it from m_InV3 to m_ShowV3,
 * while the other box moves from m_ShowV3 to m_OutV3. Awake publishes the instance through MonoRef
 * and OnDestroy clears it, so other code can pass fresh data to StartToCarousel while the window
 * exists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// 底下排行榜
/// </summary>
public class DownBarLeaderBoardWindow : MonoBehaviour
{
    [Serializable]
    public class Box
    {
        public Transform m_ParentObj;

        public TweenPosition m_TP;

        public NGUISpriteChange m_CupSpriteChange;

        public UILabel m_NameLabel;

        public UILabel m_ScoreLabel;

        public UserFBPic m_FBPic;

        /// <summary>
        /// The score uses "N0", which groups thousands in the current culture and drops decimals,
        /// e.g. 1234567.6 becomes "1,234,568" under an English culture. The rank picks the cup
        /// sprite, and the default picture shows until the user picture is set.
        /// </summary>
        public void SetUI(DownBarLeaderBoardPlayerData _Data)
        {
            MultLang.SetLabel(m_NameLabel, _Data.m_sName);
            MultLang.SetLabel(m_ScoreLabel, _Data.m_dScoure.ToString("N0"));
            m_CupSpriteChange.ChangeSprite(_Data.m_iRank);
            m_FBPic.SetDefaultPictureVisible(true);
            m_FBPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sThirdPartyPicUrl);
        }


    }

    public class DownBarLeaderBoardPlayerData
    {
        public string m_sName = string.Empty;

        public string m_sThirdPartyID = string.Empty;

        public string m_sThirdPartyPicUrl = string.Empty;

        public ThirdPartyType m_ThirdPartyType;

        /// <summary>
        /// Stays -1 until set; StartToCarousel stores the zero-based array position, so the first
        /// entry gets 0.
        /// </summary>
        public int m_iRank = -1;

        public double m_dScoure = -1;
    }

    private enum InvokeFunction
    {
        ChangePlayer
    }

    private static DownBarLeaderBoardWindow _MonoRef;

    public static DownBarLeaderBoardWindow MonoRef
    {
        get
        {
            return _MonoRef;
        }
    }

    public Box[] m_BoxAry;

    [SerializeField]
    private Vector3 m_InV3 = new Vector3(-190, -105);

    [SerializeField]
    private Vector3 m_ShowV3 = new Vector3(-190, 0);

    [SerializeField]
    private Vector3 m_OutV3 = new Vector3(-190, 105);

    /// <summary>
    /// Box slot currently on screen; it alternates between 0 and 1.
    /// </summary>
    private int m_iNowUsingBox;

    public List<DownBarLeaderBoardPlayerData>
        m_PlayerRankDataList = new List<DownBarLeaderBoardPlayerData>();

    /// <summary>
    /// Starts at -1 so that the first ChangePlayer lands on entry 0.
    /// </summary>
    private int m_iNowShowPlayerIndex = -1;


    private void Awake()
    {
        _MonoRef = this;
    }

    private void Start()
    {
        StartToCarousel(DownBarLeaderBoardCtrl.Instance.DataJS);
    }

    private void OnDestroy()
    {
        _MonoRef = null;
    }

    public void StartToCarousel(JSON _DataJS)
    {
        if (_DataJS == null)return;
        // The list is replaced before parsing, so JSON without "top_rank" leaves an empty list and
        // ChangePlayer then does nothing.
        m_PlayerRankDataList = new List<DownBarLeaderBoardPlayerData>();
        JSON[] dataAry = _DataJS.ToArray<JSON>("top_rank");
        if (dataAry == null) return;
        int i = 0;
        for (; i < dataAry.Length; i++)
        {
            JSON data = dataAry[i];
            var nowData = new DownBarLeaderBoardPlayerData();
            nowData.m_sName = data.ToString("nickname");
            nowData.m_dScoure = data.ToDouble("score");
            nowData.m_iRank = i;
            JSON sRoleThirdPartyInfo = data.ToJSON("third_party_info");
            nowData.m_sThirdPartyID = sRoleThirdPartyInfo.ToString("id");
            string sRoleThirdPartyType = sRoleThirdPartyInfo.ToString("type");
            // Only twitter, qq and wechat entries keep a picture URL, and an unrecognised type is
            // treated as a guest.
            if (sRoleThirdPartyType == "facebook")
            {
                nowData.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
            }
            else if (sRoleThirdPartyType == "twitter")
            {
                nowData.m_ThirdPartyType = ThirdPartyType.TWITTER;
                nowData.m_sThirdPartyPicUrl = sRoleThirdPartyInfo.ToString("pic_url");
            }
            else if (sRoleThirdPartyType == "guest")
            {
                nowData.m_ThirdPartyType = ThirdPartyType.GUEST;
            }
            else if (sRoleThirdPartyType == "qq")
            {
                nowData.m_ThirdPartyType = ThirdPartyType.QQ;
                nowData.m_sThirdPartyPicUrl = sRoleThirdPartyInfo.ToString("pic_url");
            }
            else if (sRoleThirdPartyType == "wechat")
            {
                nowData.m_ThirdPartyType = ThirdPartyType.WECHAT;
                nowData.m_sThirdPartyPicUrl = sRoleThirdPartyInfo.ToString("pic_url");
            }
            else if (sRoleThirdPartyType == "dalverex")
            {
                nowData.m_ThirdPartyType = ThirdPartyType.DALVEREX;
            }
            else
            {
                nowData.m_ThirdPartyType = ThirdPartyType.GUEST;
            }


            m_PlayerRankDataList.Add(nowData);
        }


        // The first change runs immediately, then one follows every four seconds.
        InvokeRepeating(InvokeFunction.ChangePlayer.ToString(), 0, 4);
    }

    /// <summary>
    /// 改變顯示用的Player
    /// </summary>
    private void ChangePlayer()
    {
        if (m_PlayerRankDataList == null || m_PlayerRankDataList.Count <= 0) return;
        // E.g. with 3 players, the player index goes -1, 0, 1, 2, 0 while the box index goes 1, 0,
        // 1.
        m_iNowShowPlayerIndex = (m_iNowShowPlayerIndex + 1 >= m_PlayerRankDataList.Count) ? 0 : m_iNowShowPlayerIndex + 1;
        m_iNowUsingBox = (m_iNowUsingBox + 1 > 1) ? 0 : m_iNowUsingBox + 1;
        int iOutIndex = (m_iNowUsingBox == 1) ? 0 : 1;

        m_BoxAry[m_iNowUsingBox].SetUI(m_PlayerRankDataList[m_iNowShowPlayerIndex]);
        m_BoxAry[m_iNowUsingBox].m_TP.from = m_InV3;
        m_BoxAry[m_iNowUsingBox].m_TP.to = m_ShowV3;
        m_BoxAry[m_iNowUsingBox].m_TP.ResetToBeginning();
        m_BoxAry[m_iNowUsingBox].m_TP.Play();

        m_BoxAry[iOutIndex].m_TP.from = m_ShowV3;
        m_BoxAry[iOutIndex].m_TP.to = m_OutV3;
        m_BoxAry[iOutIndex].m_TP.ResetToBeginning();
        m_BoxAry[iOutIndex].m_TP.Play();
    }

    /// <summary>
    /// Fills three fixed entries and starts the same four-second cycle without any server data.
    /// </summary>
    private void TestData()
    {

        DownBarLeaderBoardPlayerData nowData = new DownBarLeaderBoardPlayerData();
        nowData.m_sName = "AAA";
        nowData.m_iRank = 0;
        nowData.m_dScoure = 11111111111111111232;
        m_PlayerRankDataList.Add(nowData);

        nowData = new DownBarLeaderBoardPlayerData();
        nowData.m_sName = "BBB";
        nowData.m_iRank = 1;
        nowData.m_dScoure = 2222222222222222222;
        m_PlayerRankDataList.Add(nowData);

        nowData = new DownBarLeaderBoardPlayerData();
        nowData.m_sName = "CCC";
        nowData.m_iRank = 2;
        nowData.m_dScoure = 3333333333333333335;
        m_PlayerRankDataList.Add(nowData);



        InvokeRepeating(InvokeFunction.ChangePlayer.ToString(), 0, 4);
    }
}
