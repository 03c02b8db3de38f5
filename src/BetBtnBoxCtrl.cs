/*
 * Drives one bet button: a creator hands it a BtnBoxCtrlData through SaveBoxData, and on its first
 * Update it picks the BetBtnSetting whose m_ButtonType matches that data's ButtonBoxType. It then
 * fills the matching bet label, shows that root and stores the bet amount. When clicked, it writes
 * that amount into the shared DragonCtrl.sFishHunterData and raises EnterGameBtnEvent for whoever
 * subscribed. SaveBoxData must run before the first Update, or Setting reads an unset
 * m_BoxCtrlData.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BetBtnBoxCtrl : MonoBehaviour {

    #region - enum -
    public enum BtnType {
        UNLOCK_JP_BTN = 0,
        LOCK_JP_BTN = 1,
        UNLOCK_NO_JP_BTN = 2,
        LOCK_NO_JP_BTN = 3
    }
    #endregion

    #region - Class -
    [Serializable]
    public class BetBtnSetting
    {
        public BtnType m_ButtonType;
        public UILabel m_BetNumber;
        public GameObject m_BtnContentObj;
        public GameObject m_BtnRoot;
        public LevelLockBtnCtrl m_LvLockBtnCtrl;
    }

    [Serializable]
    /// <summary>
    /// 抽離出來，如此一來後端還需要更新
    /// </summary>
    public class BtnVipLockCtrl
    {
        public GameObject m_VIPRoot;
        public GameObject m_UpSprite;
        public GameObject m_Content;
        public GameObject m_VIPBackground;
        public UILabel m_LockVIPLevel;

        /// <summary>
        /// Hides the whole VIP badge when _isDisplay is false; otherwise picks a layout from the
        /// player's VIP level. Example: _vipLevel 2 with player VIP 1 shows the up sprite, centres
        /// the content, widens the background to 195 and shows "VIP3". A player at VIP 2 or above
        /// gets the narrower 145 layout with content shifted to x -50. With the default -1, any
        /// player VIP level of at least -1 takes the narrower layout.
        /// </summary>
        public void SetVipLock(bool _isDisplay, Int16 _vipLevel = -1 )
        {
            m_VIPRoot.SetActive(_isDisplay);
            if (false == _isDisplay)
            {
                return;
            }
            
            if (UserData.Instance.m_iVIPLv >= _vipLevel )
            {
                m_UpSprite.SetActive(false);
                m_LockVIPLevel.gameObject.SetActive(false);
                m_Content.transform.localPosition = new Vector3(-50, -1 , 0);
                m_VIPBackground.GetComponent<UIWidget>().width = 145;
            }
            else
            {
                m_UpSprite.SetActive(true);
                m_LockVIPLevel.gameObject.SetActive(true);
                m_Content.transform.localPosition = new Vector3(0, -1, 0);
                m_VIPBackground.GetComponent<UIWidget>().width = 195;
                m_LockVIPLevel.text = "VIP" + (_vipLevel + 1);
            }
        }
    }
    #endregion

    #region - Var -
    public UIPanel m_JackPotTagPanel;

    public List<BetBtnSetting> m_BtnSettingList;
    #endregion

    #region - Local Var -
    private FishHunterEnterGameCtrl.BtnBoxCtrlData m_BoxCtrlData;
    private int m_BetValue = -1;
    private bool m_bIsInit = true;
    private bool m_bCanShowLockScale = true;
    #endregion

    #region - Action -
    public Action EnterGameBtnEvent;
    #endregion

    public void SaveBoxData(FishHunterEnterGameCtrl.BtnBoxCtrlData _Data)
    {
        m_BoxCtrlData = _Data;
    }

    /// <summary>
    /// Requires m_BtnSettingList to hold an entry whose type equals ButtonBoxType; if none matches,
    /// iCount ends equal to the list count and the indexing below fails.
    /// </summary>
    private void Setting()
    {
        Int16 iCount = 0;
        foreach(var Setting in m_BtnSettingList)
        {
            if (Setting.m_ButtonType == m_BoxCtrlData.ButtonBoxType)
                break;

            iCount++;
        }

        if (null != m_BtnSettingList[iCount].m_LvLockBtnCtrl)
        {
            m_BtnSettingList[iCount].m_LvLockBtnCtrl.Set(m_BoxCtrlData.RestrictionLevel, m_BoxCtrlData.RestrictionVipLv);
        }
        
        m_BtnSettingList[iCount].m_BetNumber.text = string.Format(MultLang.GetText(Txt.FH_BET_UI_TOTALBET_TXT), BaseFunc.RoundDownToPositiveIntStrWithComma(m_BoxCtrlData.BetNum));
        m_BtnSettingList[iCount].m_BtnRoot.SetActive(true);

        // The content offset applies only to no-JP buttons that still carry a JP VIP lock level of
        // 0 or more.
        if (m_BoxCtrlData.LockJpVipLevel >= 0)
        {
            if (m_BoxCtrlData.ButtonBoxType == BtnType.UNLOCK_NO_JP_BTN || m_BoxCtrlData.ButtonBoxType == BtnType.LOCK_NO_JP_BTN)
            {
                if (null != m_BtnSettingList[iCount].m_BtnContentObj)
                {
                    m_BtnSettingList[iCount].m_BtnContentObj.transform.localPosition = new Vector3(0, -5, 0);
                }
            }
        }

        // The cast drops any fraction of BetNum, so 1500.9 is stored as 1500.
        m_BetValue = (int) m_BoxCtrlData.BetNum;
    }

    /// <summary>
    /// Creates the shared data object on demand so the chosen bet is never written into a null
    /// reference.
    /// </summary>
    public void ButtonEvent()
    {
        if (null == DragonCtrl.sFishHunterData)
            DragonCtrl.sFishHunterData = new FishHunterData();

        DragonCtrl.sFishHunterData.iChooseBet = m_BetValue;
        EnterGameBtnEvent?.Invoke();
    }

    private void Update()
    {
        // Setting runs once, on the first frame, rather than in Start, so a creator can still call
        // SaveBoxData right after instantiating the prefab.
        if (m_bIsInit)
        {
            Setting();
            m_bIsInit = false;
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
