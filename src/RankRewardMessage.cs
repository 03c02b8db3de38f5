/*
 * Builds a rank-reward popup from a RewardInfoData: the first reward package, a localised
 * rank-and-title line, one leader row per assigned block and the reward period. Start sorts panel
 * depth and shows the black backdrop, while InitUI is called separately with the data.
 */
using UnityEngine;

public class RankRewardMessage : PopUpRewardMessageBase
{
    public UILabel m_TitleBoardLabel;       // 獎勵箱上方的獎勵標題字樣
    public UILabel m_Date;                  // 時間
    public UILabel m_TitleLabel;            // Title
    public RewardItem m_RewardItem;         // 獎勵內容

    public RankRewardLeaderBlock[] m_LeaderBlock = new RankRewardLeaderBlock[3];

    RewardInfoData m_RewardInfoData;
    RewardMessageCtrl m_Ctrl = RewardMessageCtrl.Instance;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    public void InitUI(RewardInfoData vData)
    {
        Debug.Log("InitUI :: " + gameObject.name, Debug.PrintLevel.all);

        // 獎勵內容
        if (vData.m_RewardPackageList.Count > 0)
        {
            m_RewardItem.InitUI(vData.m_RewardPackageList[0]);

            // Only the first package is shown, and its amount becomes the base Reward; with an
            // empty list neither is set.
            Reward = vData.m_RewardPackageList[0].m_dRewardAmount;
        }
        string iRank = string.Empty;

        // English gets ordinal suffixes and other languages the bare number; every rank above 3
        // takes "th", so 4 gives "4th".
        if (vData.m_iRank == 1)
            iRank = LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH ? "1st" : "1";
        else if (vData.m_iRank == 2)
            iRank = LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH ? "2nd" : "2";
        else if (vData.m_iRank == 3)
            iRank = LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH ? "3rd" : "3";
        else
            iRank = LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH ? vData.m_iRank + "th" : vData.m_iRank.ToString();

        string strTitle = MultLang.GetText(MultLangSet.Comm, Txt.APP_RANK_AWARD_BOARD);

        // 獎勵標題
        if (m_TitleBoardLabel != null)
        {
            Debug.LogError(" vData.m_sTitle ::  " + vData.m_sTitle);
            MultLang.SetLabel(m_TitleBoardLabel, vData.m_sRankName);
        }
        // The format text receives the rank text as argument 0 and the rank name as argument 1.
        MultLang.SetLabel(m_TitleLabel, string.Format(strTitle, iRank, vData.m_sRankName));

        // 顯示前三名所有人
        if (vData.m_AwardLeaderDataList != null)
        {
            for (int i = 0; i < vData.m_AwardLeaderDataList.Count; i++)
            {
                // Leaders beyond the block array and null blocks are skipped; blocks without a
                // leader keep their previous content.
                if (i < m_LeaderBlock.Length && m_LeaderBlock[i] != null)
                {
                    m_LeaderBlock[i].InitUI(vData.m_AwardLeaderDataList[i]);
                }
            }
        }

        var _startTime = BaseFunc.UnixTimeStampToDateTime(vData.m_iStartDate);
        var _endTime = BaseFunc.UnixTimeStampToDateTime(vData.m_iEndDate);
        // Start and end are Unix timestamps shown as month/day only, with no year.
        m_Date.text = _startTime.ToString("MM/dd") + " - " + _endTime.ToString("MM/dd");

        SetVIPUp(vData);
    }
}
