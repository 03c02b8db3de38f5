/*
 * Builds the ranking reward popup. InitUI fills leader portraits and names, the first package's
 * amount and the text labels, then widens the title background to the label. It spawns one item
 * icon for the first ITEMS package and moves the prize grid to make room when an icon exists.
 */
using Ark;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OceanKingRankRewardMessage : PopUpRewardMessageBase
{
  /// <summary>
  /// Padding added to the title label width. For example, a 240-wide label gives a 340-wide
  /// background.
  /// </summary>
  const int c_iTitleBgFrameWidth = 100;
  #region Member value
  public UILabel m_TitleLabel;
  public UISprite m_TitleBgSprite;
  public Leader[] m_LeaderBlockUI;
  public UILabel m_MsgLabel;
  public UILabel m_RewardLabel;
  public UILabel m_BtnText;
  [SerializeField]
  private UIWidgetGrid m_PrizeWidgetGrid;
  private enum WeaponType
  {
    ELECTRICITY,
    DRILL,
    FLAMES
  }
  [SerializeField]
  private Transform m_WeaponRoot;
  #endregion

  [Serializable]
  public class Leader
  {
    public UserFBPic m_UserFBPic;
    public UILabel m_NickNameLabel;
    public void SetUi(RewardLeaderBlock _Data)
    {
      // Only Facebook and Twitter leaders get a portrait request. Every leader gets its name label
      // set.
      if (_Data.m_ThirdPartyType == ThirdPartyType.FACEBOOK
        || _Data.m_ThirdPartyType == ThirdPartyType.TWITTER)
      {
        //FaceBook處理
        m_UserFBPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sPicUrl,true);
      }
      MultLang.SetLabel(m_NickNameLabel, _Data.sName);
    }
  }

  void Start()
  {
    SortPanelDepth();
  }

  public void InitUI(RewardInfoData _Data)
  {
    for (int i = 0; i < _Data.m_AwardLeaderDataList.Count; i++)
    {
      // Leaders fill the UI blocks by list index.
      m_LeaderBlockUI[i].SetUi(_Data.m_AwardLeaderDataList[i]);
    }
    // Package 0 supplies both the displayed reward text and the Reward value.
    SetLabel(m_RewardLabel, _Data.m_RewardPackageList[0].m_dRewardAmount.ToString("N0"));
    SetLabel(m_TitleLabel, _Data.m_sTitle);
    SetLabel(m_MsgLabel, _Data.m_sText);
    SetLabel(m_BtnText, _Data.m_sBtnText);
    // The label width is read right after its text is set.
    m_TitleBgSprite.width = m_TitleLabel.width + c_iTitleBgFrameWidth;
    Reward = _Data.m_RewardPackageList[0].m_dRewardAmount;

    GameObject CreateWeaponObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
    // The item prefab comes from a bundle and the root is a serialized field. If the prefab or
    // root is missing, or there are no packages, the icon and the grid shift are both skipped.
    if (CreateWeaponObj != null && m_WeaponRoot != null && _Data.m_RewardPackageList != null && _Data.m_RewardPackageList.Count > 0)
    {
      bool hasWeapon = false;
      for(int i = 0; i < _Data.m_RewardPackageList.Count; i++)
      {
        if(_Data.m_RewardPackageList[i].m_type == RewardPackage.RewardType.ITEMS)
        {
          hasWeapon = true;
          RewardPackage WeaponData = _Data.m_RewardPackageList[i];
          GameObject CreateObj = GameObject.Instantiate(CreateWeaponObj, m_WeaponRoot);
          Items.ItemObjCtrl m_ItemObjCtrl = CreateObj.GetComponent<Items.ItemObjCtrl>();
          m_ItemObjCtrl.transform.localScale = Vector3.one;
          m_ItemObjCtrl.transform.localPosition = Vector3.zero;
          m_ItemObjCtrl.SetItem(WeaponData.m_ItemData.m_StaticData, WeaponData.m_ItemData.m_DynamicData, Items.ItemObjCtrl.ClickEvent.DoNothing);
          // break limits it to one icon even when several ITEMS packages exist.
          break;
        }
      }
      if (hasWeapon)
      {
        // With an icon the grid moves to x = -21, and without one to x = 6.5. Its y and z are
        // kept.
        m_PrizeWidgetGrid.transform.localPosition = new Vector3(-21f, m_PrizeWidgetGrid.transform.localPosition.y, m_PrizeWidgetGrid.transform.localPosition.z); ;
      }
      else
      {
        m_PrizeWidgetGrid.transform.localPosition = new Vector3(6.5f, m_PrizeWidgetGrid.transform.localPosition.y, m_PrizeWidgetGrid.transform.localPosition.z);
      }
    }

    if (m_PrizeWidgetGrid != null)
    {
      // The grid is sized whether or not the item branch ran.
      m_PrizeWidgetGrid.InitSize();
    }
  }

  void SetLabel(UILabel _UILabel, string _sString)
  {
    MultLang.SetLabel(_UILabel, _sString);
  }

  /// <summary>
  /// Waits the given number of end-of-frame yields, then applies the same title padding as InitUI.
  /// </summary>
  IEnumerator WaitForSetTitleBackground(int iWaitFrameTimes)
  {
    for (int i = 0; i < iWaitFrameTimes; i++)
    {
      yield return new WaitForEndOfFrame();
    }
    m_TitleBgSprite.width = m_TitleLabel.width + c_iTitleBgFrameWidth;
  }
}
