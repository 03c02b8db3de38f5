/*
 * Fills a standard reward popup from RewardInfoData. It sets the title, text and button labels,
 * fills one RewardItem per reward package, and sets the coin amount and coin-fly start point kept
 * by PopUpRewardMessageBase. Start adds layering and a black block.
 */
using Ark;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NormalRewardMessage : PopUpRewardMessageBase
{
  public UILabel m_TitleLabel;
  public UILabel m_TextLabel;
  public UILabel m_BtnText;
  public RewardItem[] m_RewardItem = new RewardItem[2];

  public AudioCtrlManager m_AudioCtrlManager;

  public void InitUI(RewardInfoData vData)
  {
    m_AudioCtrlManager.PlaySound("RewardPopUpOpen", true, false);

    string sText = vData.m_sText;
    // Only text that contains a {0} placeholder is formatted, with the player's name as the
    // argument.
    if (sText.IndexOf("{0}") >= 0)
    {
      sText = string.Format(sText, UserData.Instance.sName);
    }

    m_TitleLabel.text = vData.m_sTitle;
    m_TextLabel.text = sText;
    m_BtnText.text = vData.m_sBtnText;

    if (vData.m_RewardPackageList != null)
    {
      for (int iIndex = 0; iIndex < vData.m_RewardPackageList.Count; iIndex++)
      {
        m_RewardItem[iIndex].InitUI(vData.m_RewardPackageList[iIndex]);

        // A COIN package sets Reward. Only a positive amount makes its icon the coin-fly start;
        // zero clears it. With several COIN packages, the last one decides.
        if (vData.m_RewardPackageList[iIndex].m_type == RewardPackage.RewardType.COIN)
        {
          Reward = vData.m_RewardPackageList[iIndex].m_dRewardAmount;

          if (vData.m_RewardPackageList[iIndex].m_dRewardAmount > 0)
          {
            m_CoinFlyBegin = m_RewardItem[iIndex].m_ItemIconSpritChange.gameObject;
          }
          else
          {
            m_CoinFlyBegin = null;
          }
        }
        else if (vData.m_RewardPackageList[iIndex].m_type == RewardPackage.RewardType.TICKET)
        {
          // TICKET and GEM packages only record the type, and a later package overwrites an
          // earlier one.
          m_type = RewardPackage.RewardType.TICKET;
        }
        else if (vData.m_RewardPackageList[iIndex].m_type == RewardPackage.RewardType.GEM)
        {
          m_type = RewardPackage.RewardType.GEM;
        }
      }
    }
    SetVIPUp(vData);
  }

  void Start()
  {
    SortPanelDepth();
    ShowBlackScreenBlock(true);
  }
}
