/*
 * Plays a box-opening reward popup driven by ebg. Start reads the box level, the effect type and
 * item_list, sets the box sprites by level, and chooses one of two paths: show a single reward
 * directly, or open a synthesis window fed to FragmentSynthsize. It then triggers the opening
 * animation, and DelayShowBtn reveals Collect or Skip. CollectBtnClick writes the balances from
 * user_info into UserData and plays the closing animation. SelfDestroy calls the close callback
 * with null and closes the popup. OpenSynthsizeWindow and the sound methods are public entry
 * points.
 */
using Items;
using System;
using System.Collections;
using UnityEngine;

public class MysteryBoxCtrl : PopUpMessageBaseData
{
    public Animator m_Animator;
    public NGUISpriteChange[] m_BoxSpriteAry;
    public NGUISpriteChange[] m_BGShinyEffectAry;
    public ItemObjCtrl m_ItemObj;
    public MultLangBehaviour m_ShowTipMultiLang;
    public UISprite m_ShowTipBG;
    public TweenScale m_SynthsizeWindowTweenScale;
    public FragmentSynthsize m_FragmentSynthsize;
    public GameObject[] m_BoxObjects;
    public AudioCtrlManager m_AudioCtrl;
    public GameObject m_CollectButtonGO;
    public GameObject m_SkipButtonGO;
    public GameObject m_TipGO;
    public UILabel m_CollectLabel;
    public UILabel m_SkipLabel;

    /// <summary>
    /// Holds the label's original text, which Start uses as the string.Format pattern for the
    /// reward title.
    /// </summary>
    private string m_ShowTipStr = string.Empty;
    private string m_sItemNameTitle = string.Empty;
    /// <summary>
    /// True when item_list needs the synthesis window. It decides between showing Skip and showing
    /// Collect, and it gates OpenSynthsizeWindow. It stays false when ebg has no item_list.
    /// </summary>
    private bool m_bIsOpenSynthsizeWindow;
    private JSON[] m_ItemRewardDataAry;
    private Action<JSON> m_CloseCallbackFunc;
    private JSON m_UserInfoJson;

    void Awake()
    {
        m_CollectButtonGO.SetActive(false);
        // The text is read in Awake, before Start overwrites the label through SetLabelString, so
        // the pattern is kept.
        m_ShowTipStr = m_ShowTipMultiLang.FindLabel("ItemName").text;
        m_CollectLabel.text = MultLang.GetText(MultLangSet.Comm, 11);
        m_SkipLabel.text = MultLang.GetText(MultLangSet.Comm, Txt.FH_SKIP);

        if (m_SkipButtonGO != null)
            m_SkipButtonGO.SetActive(false);
    }

    /// <summary>
    /// Assigns new data and runs Start directly, which replays the whole opening sequence with that
    /// JSON.
    /// </summary>
    public void ShowTesting(JSON _data)
    {
        ebg = _data;
        Start();
    }

    public void Start()
    {
        // Without data nothing is set up and no button ever appears, because DelayShowBtn is
        // started only at the end of Start.
        if (ebg == null)
            return;

        JSON _data = ebg;
        int iIsNormal = _data.ToInt("effect_type");
        m_FragmentSynthsize.ResetItem();
        m_UserInfoJson = _data.ToJSON("user_info");

        for (int i = 0; i < m_BoxObjects.Length; i++)
            m_BoxObjects[i].SetActive(true);

        string sLevel = _data.ToString("box_level");
        // An unknown level string maps to Level.None. The enum's integer value is then used as the
        // sprite index.
        Items.Level enumLevel = GetLevelByString(sLevel);
        for (int i = 0; i < m_BoxSpriteAry.Length; i++)
        {
            m_BoxSpriteAry[i].ChangeSprite((int)enumLevel);
        }

        if (_data.fields.ContainsKey("item_list") && m_ItemObj != null)
        {
            m_ItemRewardDataAry = _data.ToArray<JSON>("item_list");
            
            //1.3.3 改為合成只有一個的時候，就模擬一個單獨領獎，不進合成，因為這樣合出來戒指不能進背包
            bool IsGoFragment = true;
            // Only a one-entry list whose amount is exactly 1 is shown directly. One entry with
            // amount 3, two entries, or a missing amount field all go to the synthesis window.
            if (m_ItemRewardDataAry.Length == 1 && m_ItemRewardDataAry[0].fields.ContainsKey("amount") && m_ItemRewardDataAry[0].ToInt("amount") == 1)
            {
                IsGoFragment = false;
            }

            if (!IsGoFragment)
            {
                JSON _itemData = m_ItemRewardDataAry[0];
                string sType = _itemData.ToString("type");
                int iValue = _itemData.ToInt("value");
                switch (sType)
                {
                    case "bag_item":
                        JSON _bagInfo = _itemData.ToJSON("bag_info");
                        // The reward's value replaces bag_info's amount before the dynamic info is
                        // built, so the count shown comes from value.
                        _bagInfo["amount"] = iValue;
                        string sItemName = _bagInfo.ToString("name");
                        Items.ItemInfoDynamic _bagInfoDynamic = new Items.ItemInfoDynamic(_bagInfo);
                        Items.ItemInfoStatic _itemStaticInfo = Items.BagItemsManager.Instance.GetItemInfo(sItemName);
                        m_ItemObj.gameObject.SetActive(true);
                        m_ItemObj.SetItem(sItemName, _bagInfoDynamic, ItemObjCtrl.ClickEvent.DoNothing, false, null, false);
                        // The static title pattern is formatted with the level letter, so SLevel
                        // gives "S" and an unmapped level gives an empty string.
                        m_sItemNameTitle = string.Format(_itemStaticInfo.Title, GetLevelCharByLevel(_bagInfoDynamic.Level));
                        break;

                    case "coin":
                        m_ItemObj.gameObject.SetActive(true);
                        m_ItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, iValue);
                        // N0 adds group separators, so 12500 becomes "12,500" under an English
                        // culture.
                        m_sItemNameTitle = MultLang.GetText(MultLangSet.Comm, Txt.COIN) + " " + iValue.ToString("N0");
                        break;
                    case "gem":
                        m_ItemObj.gameObject.SetActive(true);
                        m_ItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, iValue);
                        m_sItemNameTitle = MultLang.GetText(MultLangSet.Comm, Txt.GEM) + " " + iValue.ToString("N0");
                        break;
                    case "ticket":
                        m_ItemObj.gameObject.SetActive(true);
                        m_ItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, iValue);
                        m_sItemNameTitle = MultLang.GetText(MultLangSet.Comm, Txt.COIN) + " " + iValue.ToString("N0");
                        break;
                    // Other types leave m_ItemObj as it was and keep the title from earlier.
                    default:
                        break;
                }

                m_bIsOpenSynthsizeWindow = false;
            }
            else
            {
                m_ItemObj.gameObject.SetActive(false);
                m_bIsOpenSynthsizeWindow = true;
            }
        }

        if (!m_bIsOpenSynthsizeWindow)
        {
            if (m_ShowTipMultiLang != null)
            {
                string sText = string.Format(m_ShowTipStr, m_sItemNameTitle);
                m_ShowTipMultiLang.SetLabelString("ItemName", sText);
                if (m_ShowTipBG != null)
                    m_ShowTipBG.width = m_ShowTipMultiLang.FindLabel("ItemName").width + 40;
            }

            for (int i = 0; i < m_BGShinyEffectAry.Length; i++)
            {
                // An effect_type of 1 picks shiny sprite 1 here and the OpenBox trigger below. Any
                // other value picks sprite 0 and OpenBox_Normal.
                if (iIsNormal == 1)
                {
                    m_BGShinyEffectAry[i].ChangeSprite(1);
                }
                else
                {
                    m_BGShinyEffectAry[i].ChangeSprite(0);
                }
            }
        }
        else
        {
            if (m_TipGO != null)
                m_TipGO.SetActive(false);

            for (int i = 0; i < m_BGShinyEffectAry.Length; i++)
            {
                m_BGShinyEffectAry[i].gameObject.SetActive(false);
            }

        }

        if (m_Animator != null)
        {
            if (iIsNormal == 1)
            {
                m_Animator.SetTrigger("OpenBox");
            }
            else
            {
                m_Animator.SetTrigger("OpenBox_Normal");
            }
        }

        // Button reveal runs on a timer and does not depend on the animator's state.
        StartCoroutine(DelayShowBtn());
    }

    IEnumerator DelayShowBtn()
    {
        // The single-reward path shows Collect after 3 s. The synthesis path waits 5 s in total
        // and shows Skip, and Collect appears later through the finish callback set in
        // SetGetItemData.
        yield return new WaitForSeconds(3.0f);
        if (m_bIsOpenSynthsizeWindow)
        {
            yield return new WaitForSeconds(2f);
            SkipBtnShow();
        }
        else
        {
            CollectBtnShow();
        }
    }

    public void SetCallbackFunc(Action<JSON> _callbackFunc)
    {
        m_CloseCallbackFunc = _callbackFunc;
    }

    public void CollectBtnClick()
    {
        if (m_CollectButtonGO != null)
            m_CollectButtonGO.SetActive(false);

        // The balances from user_info are stored as absolute values, not added to the current
        // ones. Only the coin change refreshes the top bar here.
        if (m_UserInfoJson != null)
        {
            if(m_UserInfoJson.fields.ContainsKey("coin"))
            {
                double _dCoin = m_UserInfoJson.ToDouble("coin");
                //改為直接設定值進 UserData.CoinNum
                UserData.Instance.m_dCoinNum =_dCoin;
                //修正右上角coin需要等過0.5秒才會跳出來
                if (TopBarMainRoot.MonoRef != null)
                    TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);

            }

            if (m_UserInfoJson.fields.ContainsKey("gem"))
            {
                double _dGem = m_UserInfoJson.ToDouble("gem");
                UserData.Instance.m_dGemNum = _dGem;
            }

            if (m_UserInfoJson.fields.ContainsKey("ticket"))
            {
                double _dTicket = m_UserInfoJson.ToDouble("ticket");
                UserData.Instance.m_dTicket = _dTicket;
            }
        }

        if (m_Animator != null)
            m_Animator.SetTrigger("CloseBox");

        // Setting from to zero and then playing the tween in reverse shrinks the synthesis window
        // down to zero scale.
        if (m_bIsOpenSynthsizeWindow && m_SynthsizeWindowTweenScale != null)
        {
            m_SynthsizeWindowTweenScale.from = Vector3.zero;
            m_SynthsizeWindowTweenScale.PlayReverse();
        }
    }

    public void SkipBtnClick()
    {
        if (m_FragmentSynthsize != null)
        {
            m_FragmentSynthsize.OnClickSkip();
            if (m_SkipButtonGO != null)
                m_SkipButtonGO.SetActive(false);
        }
    }

    /// <summary>
    /// The callback receives null rather than any reward JSON, then the popup closes through the
    /// base class.
    /// </summary>
    public void SelfDestroy()
    {
        if (m_CloseCallbackFunc != null)
        {
            m_CloseCallbackFunc(null);
        }

        ClickCancelButton(null);
    }

    public void OpenSynthsizeWindow()
    {
        // Does nothing on the single-reward path, so the window opens only when item_list needs
        // synthesis.
        if (!m_bIsOpenSynthsizeWindow)
            return;

        if (m_SynthsizeWindowTweenScale != null)
        {
            m_SynthsizeWindowTweenScale.enabled = true;
            m_SynthsizeWindowTweenScale.PlayForward();
        }

        StartCoroutine(SetGetItemData());
    }

    IEnumerator SetGetItemData()
    {
        // Waits 0.5 s after the window tween starts before hiding the box objects.
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < m_BoxObjects.Length; i++)
            m_BoxObjects[i].SetActive(false);

        //處理未知獎勵道具及常用道具的資料結構
        JSON[] _windowRewardDataAry = new JSON[m_ItemRewardDataAry.Length];
        for (int i = 0; i < m_ItemRewardDataAry.Length; i++)
        {
            // Each entry is taken from its bag_info, and type, value, amount and effect_type are
            // copied onto it from the outer reward.
            _windowRewardDataAry[i] = new JSON();
            _windowRewardDataAry[i] = m_ItemRewardDataAry[i].ToJSON("bag_info");
            _windowRewardDataAry[i]["type"] = m_ItemRewardDataAry[i].ToString("type");
            _windowRewardDataAry[i]["value"] = m_ItemRewardDataAry[i].ToInt("value");
            _windowRewardDataAry[i]["amount"] = m_ItemRewardDataAry[i].ToInt("amount");
            _windowRewardDataAry[i]["effect_type"] = m_ItemRewardDataAry[i].ToInt("effect_type");
        }

        JSON _jdata = new JSON();
        // FragmentSynthsize receives the list under a bag_item key and calls CollectBtnShow when
        // it finishes.
        _jdata["bag_item"] = _windowRewardDataAry;
        if (m_FragmentSynthsize != null)
        {
            m_FragmentSynthsize.SetData(_jdata);
            m_FragmentSynthsize.SetFinishCallback(CollectBtnShow);
        }
    }
    
    public void CollectBtnShow()
    {
        if (m_CollectButtonGO != null)
            m_CollectButtonGO.SetActive(true);
        // Showing Collect also hides Skip, so this method never leaves both visible.
        if (m_SkipButtonGO != null)
            m_SkipButtonGO.SetActive(false);
    }

    public void SkipBtnShow()
    {
        if (m_SkipButtonGO != null)
            m_SkipButtonGO.SetActive(true);
    }
    
    public void PlayBoxShowSound()
    {
        if (m_AudioCtrl != null)
            m_AudioCtrl.PlaySound("BoxShow", true, false);
    }

    public void PlayBoxLoopSound()
    {
        if (m_AudioCtrl != null)
            m_AudioCtrl.PlaySound("BoxLoop", true, false);
    }

    public void PlayOpenBoxSound()
    {
        if (m_AudioCtrl != null)
            m_AudioCtrl.PlaySound("BoxOpenAndRewards", true, false);
    }

    //轉換盲盒等級
    private Items.Level GetLevelByString(string _level)
    {
        // Both the short letter and the enum member's name are accepted. Any other string,
        // including null, gives Level.None.
        if (_level == "SS" || _level == Level.SSLevel.ToString())
            return Level.SSLevel;

        if (_level == "S" || _level == Level.SLevel.ToString())
            return Level.SLevel;

        if (_level == "A" || _level == Level.ALevel.ToString())
            return Level.ALevel;

        if (_level == "B" || _level == Level.BLevel.ToString())
            return Level.BLevel;

        if (_level == "C" || _level == Level.CLevel.ToString())
            return Level.CLevel;
        
        return Level.None;
    }

    //轉換盲盒等級char
    private string GetLevelCharByLevel(Items.Level _level)
    {
        // Reverses GetLevelByString for the five lettered levels. None and any other value give an
        // empty string.
        switch (_level)
        {
            case Level.SSLevel:
                return "SS";
            case Level.SLevel:
                return "S";
            case Level.ALevel:
                return "A";
            case Level.BLevel:
                return "B";
            case Level.CLevel:
                return "C";
            default:
                return string.Empty;
        }
    }
}
