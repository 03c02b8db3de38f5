/*
 * Holds one lazily created tutorial controller that stores the name of the loaded tutorial script
 * and shows a pop-up for items the player received. Item data arrives as a JSON array. Each
 * element becomes an item reward package, the pop-up texts are chosen by the current language, and
 * the pop-up controller displays the result. When there is nothing to show, no pop-up appears; the
 * caller's error callback, if one is given, receives the name of the free-item message type
 * instead.
 */
using UnityEngine;
using System;
using Items;

/// <summary>
/// 教學控制物件 
/// </summary>
public class NewTutorialCtrl
{
    /// <summary>
    /// Created on the first read of Instance and reused by every later read.
    /// </summary>
    private static NewTutorialCtrl m_Ctrl = null;

    public string m_strNowTutorial;

    public string NowTutorial
    {
        get { return m_strNowTutorial; }
    }

    public static NewTutorialCtrl Instance
    {
        get
        {
            if (m_Ctrl == null)
            {
                m_Ctrl = new NewTutorialCtrl();
            }

            return m_Ctrl;
        }
    }

    public void StartTutorial()
    {

    }

    public void StopTutorial()
    {
    }


    public void LoadTutorialScript(TextAsset scriptAsset, TutorialDefine.TutorialData data)
    {
        // Only the asset's name is kept, and NowTutorial returns it.
        m_strNowTutorial = scriptAsset.name;
    }

    #region Message
    /// <summary>
    /// 跳出獲得道具訊息
    /// </summary>
    public void PopupItemBagRewardMsg(JSON[] jsonDataAry, System.Action<string> errorCallback)
    {
        // A null array and an empty array are handled the same way: the callback, if set, gets the
        // enum name as a string, and the method returns without a pop-up.
        if (jsonDataAry == null ||
            jsonDataAry.Length == 0)
        {
            if (errorCallback != null)
            {
                errorCallback.Invoke(PopUpMessageCtrl.RewardMessageType.GOT_FREE_ITEM_MSG.ToString());
            }

            return;
        }

        RewardInfoData infoData = new RewardInfoData();
        for (int i = 0; i < jsonDataAry.Length; ++i)
        {
            // Each element becomes one ITEMS package, built from its "name" field plus the whole
            // element. For example, a three-element array gives three packages in array order.
            RewardPackage package = new RewardPackage();
            package.m_type = RewardPackage.RewardType.ITEMS;
            package.m_ItemData = new ItemInfo(jsonDataAry[i].ToString("name"), new ItemInfoDynamic(jsonDataAry[i]));
            infoData.m_RewardPackageList.Add(package);
        }

        if (infoData != null &&
            infoData.m_RewardPackageList != null &&
            infoData.m_RewardPackageList.Count > 0)
        {
            infoData.m_sText = string.Empty;
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    infoData.m_sTitle = "Congratulations!";
                    infoData.m_sText = "You have won a Free Game Card!Use it now to win big prizes!";
                    infoData.m_sBtnText = "Collect";
                    break;
                case LanguageCtrl.LanguageType.CHINESE_T:
                    infoData.m_sTitle = "恭喜您獲得免費道具卡";
                    infoData.m_sText = "立即使用來贏得超級大獎吧!";
                    infoData.m_sBtnText = "領取";
                    break;
                case LanguageCtrl.LanguageType.CHINESE_S:
                    infoData.m_sTitle = "恭喜您获得免费道具卡";
                    infoData.m_sText = "立即使用来赢得超级大奖吧!";
                    infoData.m_sBtnText = "领取";
                    break;
                case LanguageCtrl.LanguageType.JP:
                    infoData.m_sTitle = "Congratulations！";
                    infoData.m_sText = "無料アイテムをゲットしました 早速使って大当たりしましょう！";
                    infoData.m_sBtnText = "受け取る";
                    break;
                case LanguageCtrl.LanguageType.TH:
                    infoData.m_sTitle = "ขอแสดงความยินดีกับคุณที่ได้รับบัตรไอเทมฟรี";
                    infoData.m_sText = "รีบใช้เพื่อลุ้นรับรางวัลใหญ่พิเศษ!";
                    infoData.m_sBtnText = "เก็บ";
                    break;
                // Any language not listed above falls back to the English texts.
                default:
                    infoData.m_sTitle = "Congratulations!";
                    infoData.m_sText = "You have won a Free Game Card!Use it now to win big prizes!";
                    infoData.m_sBtnText = "Collect";
                    break;
            }

            // The filled data is shown as the special reward message type, not the free-item type
            // that goes to the error callback.
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_SPECIAL_MESSAGE, infoData, true);
        }
        else
        {
            if (errorCallback != null)
            {
                errorCallback.Invoke(PopUpMessageCtrl.RewardMessageType.GOT_FREE_ITEM_MSG.ToString());
            }
        }
    }
    #endregion
}
