/*
 * Drives the fragment synthesis panel: it keeps the chosen game, the gem cost and the fragment
 * counts, and sends the synthesis request to the server. It learns its state from static events
 * raised by FragmentChoose, FragmentBar, FragmentSynthsize and BagItemInfo. The choose button
 * fetches the game list and opens a chooser window. The synthesize button checks gems and
 * fragments, sends USE_ITEM and opens a result window on success. A flag and a five-second
 * coroutine stop a second request from being sent while one is still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ark;
using Items;

public class FragmentArea : MonoBehaviour
{
    /// <summary>
    /// Seconds WaitConnet waits before it clears the pending flag when no reply has come.
    /// </summary>
    private const int WAIT_TIME = 5;

    [SerializeField]
    private UISprite m_ChooseGameSprite;
    [SerializeField]
    private UILabel m_GemLabel;
    [SerializeField]
    private GameObject m_Random;
    [SerializeField]
    private GameObject m_GemObj;
    [SerializeField]
    private GameObject m_NoGemObj;
    [SerializeField]
    private GameObject m_LoadingObj;
    /// <summary>
    /// "Random" means no specific game is chosen; OnSynthesize sends it as an empty game_id.
    /// </summary>
    private string m_GameID = "Random";
    /// <summary>
    /// Total gem cost for the current amount, as computed in OnGemValue; it is kept even while
    /// Random is shown.
    /// </summary>
    private int m_GemValue = 0;
    /// <summary>
    /// True from the moment a USE_ITEM request is sent until its callback or the timeout, and it
    /// blocks OnSynthesize while set.
    /// </summary>
    private bool m_isConnet = false;
    /// <summary>
    /// Last value reported by FragmentBar; it stays false until the bar reports, so synthesis is
    /// refused until then.
    /// </summary>
    private bool m_FragmentEnough = false;
    private int m_Amount = 1;
    /// <summary>
    /// Fragments needed for one synthesis. It stays 0 until OnChangeFragmentItem runs, which makes
    /// the requested amount 0.
    /// </summary>
    private int m_ForOneSynthsizeAmount = 0;
    private Coroutine m_WaitConnetCoroutine = null;

    // Fragment Item.
    private string m_FragmentID = string.Empty;
    private string m_ItemName = string.Empty;

    //Init.
    private void Awake()
    {
        // These are static events, so each handler must be removed in OnDestroy; otherwise a
        // destroyed panel would still be called.
        FragmentChoose.OnSubmitChoose += OnChooseSubmit;
        FragmentBar.OnFragmentEnough += OnFragmentEnough;
        FragmentSynthsize.OnSynthsizeComplete += OnSynthsizeComplete;
        BagItemInfo.OnFragmentNeedGemVal += OnGemValue;
        BagItemInfo.OnChangeFragmentItem += OnChangeFragmentItem;
    }

    private void OnDestroy()
    {
        FragmentChoose.OnSubmitChoose -= OnChooseSubmit;
        FragmentBar.OnFragmentEnough -= OnFragmentEnough;
        FragmentSynthsize.OnSynthsizeComplete -= OnSynthsizeComplete;
        BagItemInfo.OnFragmentNeedGemVal -= OnGemValue;
        BagItemInfo.OnChangeFragmentItem -= OnChangeFragmentItem;
    }

    // Set Sprite.
    public void SetChooseGameSprite(string GameID)
    {
        // Only a non-Random id whose machine index is below 75 shows its icon. Every other id,
        // including those at 75 or above, ends in the Random state below.
        if (GameID != "Random")
        {
            int index = DragonCtrl.GetMachineIDIndex(GameID);
            if (index < 75)
            {
                string MachineIconName = string.Empty;

                MachineIconName = MachineIconAtlasManager.GetMachineIconSpriteNameForSmall(index);
                m_ChooseGameSprite.spriteName = MachineIconName;
                if (m_Random != null && m_Random.activeInHierarchy)
                {
                    m_Random.SetActive(false);
                }
                if (!m_ChooseGameSprite.gameObject.activeInHierarchy)
                {
                    m_ChooseGameSprite.gameObject.SetActive(true);
                }

                m_GameID = GameID;
                return;
            }        
        }
        // Fallback state: the Random marker is shown, the game icon is hidden and the stored id
        // becomes "Random".
        m_GameID = "Random";
        if (m_Random != null && !m_Random.activeInHierarchy)
        {
            m_Random.SetActive(true);
        }
        if (m_ChooseGameSprite.gameObject.activeInHierarchy)
        {
            m_ChooseGameSprite.gameObject.SetActive(false);
        }
        // Only the label text is reset here; the gem and no-gem objects change through
        // SetGemValue.
        m_GemLabel.text = "0";
    }

    // Gem Value
    public void SetGemValue(int gemCost)
    {
        // A cost of zero shows m_NoGemObj and any other cost shows m_GemObj; "N0" adds culture
        // group separators, so 12000 becomes "12,000" under an English culture.
        EnableGemObj(gemCost != 0);
        m_GemLabel.text = gemCost.ToString("N0");
    }

    //Event Handler.
    private void OnGemValue(int amount, int gemVal)
    {
        // Example: amount 3 and gemVal 20 give m_GemValue 60 and m_Amount 3.
        m_GemValue = amount * gemVal;
        m_Amount = amount;
        // With Random chosen the display shows 0, but m_GemValue is kept, so picking a game later
        // shows the real cost.
        if (m_GameID == "Random")
        {
            SetGemValue(0);
        }
        else
        {
            SetGemValue(m_GemValue);
        }
    }

    private void OnChangeFragmentItem(string id, int NeedAmout, string itemName)
    {
        // Stored for OnSynthesize, which sends the id and per-synthesis count, and for
        // CheckRequirement, which puts the name in its message.
        m_FragmentID = id;
        m_ForOneSynthsizeAmount = NeedAmout;
        m_ItemName = itemName;
    }

    private void OnChooseSubmit(string GameID)
    {
        SetChooseGameSprite(GameID);

        // The displayed cost follows the submitted id: zero for Random, otherwise the stored
        // m_GemValue.
        if (GameID == "Random")
        {
            SetGemValue(0);
        }
        else
        {
            SetGemValue(m_GemValue);
        }
    }

    private void OnSynthsizeComplete()
    {
        // After a synthesis the choice returns to Random and the display to zero; m_GemValue
        // itself is left as it was.
        SetChooseGameSprite("Random");

        SetGemValue(0);
    }

    private void OnFragmentEnough(bool isEnough)
    {
        m_FragmentEnough = isEnough;

    }
    //API.

    public void OnChooseClickEvent()
    {
        // The loading object stays up until OnChooseClickCB hides it.
        m_LoadingObj.SetActive(true);
        NetCnct.Instance.SendCmd(CMD.GET_FUSE_GAME_LIST, null, OnChooseClickCB, CmdData.LEVEL.NOMRAL);
    }

    private void OnChooseClickCB(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        // Loading is hidden before anything else, so every outcome, failure included, removes it.
        m_LoadingObj.SetActive(false);
        if (status != ArkClient.ResultStatus.Success || arkData == null)
        {
            ArkDebug.LogError(
                "OnChooseClickEvent Error : sArkType=" + arkType +
                " arkStatus=" + status.ToString() + " error=" + www.error
                );
            return;
        }

        JSON jsonOfStatus = arkData.ToJSON("status");
        int id = jsonOfStatus.ToInt("id");
        string msg = jsonOfStatus.ToString("msg");

        // A non-zero status id from the server counts as a failure and shows a generic error
        // popup.
        if (id != 0)
        {
            var message = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                        message, null, null, false, true);
            return;
        }

        JSON data_json = arkData.ToJSON("data");

        // On success the "data" object is handed as is to the chooser popup window.
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.CHOOSE_1_SLOT_WINDOW,
                                        data_json, true, true, false);
    }

    public void OnSynthesize()
    {
        // A request is already pending, so the click is ignored.
        if (m_isConnet)
        {
            return;
        }

        // CheckRequirement shows its own popups when it fails, so nothing more is needed here.
        if (!CheckRequirement())
        {
            return;
        }

        // The flag is set before the request goes out; the coroutine clears it after WAIT_TIME if
        // no reply arrives.
        m_isConnet = true;

        m_WaitConnetCoroutine = StartCoroutine(WaitConnet());

        m_LoadingObj.SetActive(true);

        // json.
        JSON json = new JSON();
        json["id"] = m_FragmentID; 
        json["category"] = Category.Fragment;
        // Fragments to spend: m_Amount times the per-synthesis count, so 3 syntheses at 10 each
        // request 30.
        json["amount"] = m_Amount * m_ForOneSynthsizeAmount;

        if (m_GameID == "Random")
        {
            // An empty game_id stands for the Random choice in the request.
            json["game_id"] = string.Empty;
        }
        else
        {
            json["game_id"] = m_GameID;
        }

        NetCnct.Instance.SendCmd(CMD.USE_ITEM, json, SynthesizeCB, CmdData.LEVEL.NOMRAL);
    }

    private void SynthesizeCB(string arkType, ArkClient.ResultStatus status,
                                                    JSON arkData, string sn, 
                                                      ArkConnModule www, JSON extraLocalData)
    {
        m_LoadingObj.SetActive(false);

        // The timeout may already have run and set the field to null, so it is only stopped when
        // it is still set.
        if (m_WaitConnetCoroutine != null)
        {
            StopCoroutine(m_WaitConnetCoroutine);
            m_WaitConnetCoroutine = null;
        }

        // The flag is cleared before the result is checked, so a failed request still allows a
        // retry.
        m_isConnet = false;

        if (status != ArkClient.ResultStatus.Success || arkData == null)
        {
            ArkDebug.LogError(
                "SynthesizeCB Error : sArkType=" + arkType +
                " arkStatus=" + status.ToString() + " error=" + www.error
                );
            return;
        }

        JSON jsonOfStatus = arkData.ToJSON("status");
        int id = jsonOfStatus.ToInt("id");
        string msg = jsonOfStatus.ToString("msg");

        // The same status convention as OnChooseClickCB applies: any id other than 0 shows the
        // generic error.
        if (id != 0)
        {
            var message = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                        message, null, null, false, true);
            return;
        }

        JSON data_json = arkData.ToJSON("data");

        // The "data" object goes to the synthesis result window, which plays the reveal.
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SYNTHSIZE_WINDOW,
                                        data_json, true, true, false);
    }

    /// <summary>
    /// Runs once per request. After WAIT_TIME seconds it clears the flag and the loading object so
    /// the button works again; a reply that comes later is still handled by SynthesizeCB.
    /// </summary>
    private IEnumerator WaitConnet()
    {
        yield return new WaitForSeconds(WAIT_TIME);
        m_isConnet = false;
        m_WaitConnetCoroutine = null;

        m_LoadingObj.SetActive(false);
    }

    // Sprite Obj Enable.
    private void EnableGemObj(bool isTrue)
    {
        // Either object may be unassigned; each one is only toggled when it is present.
        if (m_GemObj != null)
        {
            m_GemObj.SetActive(isTrue);
        }

        if (m_NoGemObj != null)
        {
            m_NoGemObj.SetActive(!isTrue);
        }
    }

    //Check Limit.
    private bool CheckRequirement()
    {
        // Both checks always run, so the player can see two popups; the result is false if either
        // check fails.
        bool result = true;

        // The gem cost only applies when a specific game is chosen; Random never needs gems.
        if ((m_GameID != "Random") && (m_GemValue > UserData.Instance.m_dGemNum))
        {
            var message = MultLang.GetText(MultLangSet.Comm, Txt.GIFTBOX_NOT_ENOUGH_GEMS);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                        message, null, null, false, true);
            result = false;
        }
        if (!m_FragmentEnough)
        {
            // The fragment item's name fills the placeholder in the localized message.
            string message = string.Format(MultLang.GetText(Txt.MYSTERY_STORE_NOT_ENOUGTH_CURRENCY), m_ItemName);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                       message, null, null, false, true);
            result = false;
        }

        return result;
    }


}
