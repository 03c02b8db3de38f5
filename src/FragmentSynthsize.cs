/*
 * Result window for a synthesis. SetData starts a coroutine that reveals each returned bag item
 * one at a time, with a gold or blue effect and sound. Each item is shown as a
 * FragmentSynthsizeItem under a grid. Skip shortens the reveal, and the close button stays hidden
 * until the reveal ends. Closing reloads the bag UI, raises OnSynthsizeComplete so the fragment
 * panel resets, and then closes the window.
 */
using UnityEngine;
using System.Collections;
using Items;
using System.Collections.Generic;

public class FragmentSynthsize : PopUpMessageBaseData {
  
	//Event.
    public static System.Action OnSynthsizeComplete;

    [SerializeField]
    private FragmentSynthsizeItem m_Defaut;
    [SerializeField]
    private Transform m_Root;
    [SerializeField]
    private UIGrid m_RootUIGrid;
    [SerializeField]
    private Animator m_SynthsizeEffect;
    [SerializeField]
    private Animator m_SynthsizeEffectBlue;
    [SerializeField]
    private GameObject m_BtnX;
    [SerializeField]
    private AudioCtrlManager m_AudioCtrlManager;

    /// <summary>
    /// Every item created by the reveal; only ResetItem destroys and clears them.
    /// </summary>
    private List<FragmentSynthsizeItem> m_ItemList = new List<FragmentSynthsizeItem>();
    /// <summary>
    /// Set by OnClickSkip; it turns off effects and shortens the wait for the items not yet shown.
    /// </summary>
    private bool m_bIsSkip = false;

    // API.
    private System.Action m_FinishCallbackFunc = null;

    // Set Data.
    public override void SetData(JSON jsonData)
    {
        // The skip flag is reset each time, so skipping one reveal does not carry into the next.
        m_bIsSkip = false;

        StartCoroutine(SetSynthsizeResult(jsonData));
    }

    public void SetFinishCallback(System.Action _finishCallbackFunc = null)
    {
        // A null argument keeps any callback set earlier instead of clearing it.
        if (_finishCallbackFunc != null)
        {
            m_FinishCallbackFunc = _finishCallbackFunc;
        }
    }

    public IEnumerator SetSynthsizeResult(JSON data)
    {
        // The close button is hidden for the whole reveal and shown again only at the end.
        m_BtnX.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        // Items come from the "bag_item" array and are revealed in array order.
        foreach (var targetData in data.ToArray<JSON>("bag_item"))
        {
            // Effect.
            if (!m_bIsSkip)
            {
                // A missing "effect_type" counts as 1, which plays the gold effect; only 0 plays
                // the blue one.
                int effectType = 1;
                if (targetData.fields.ContainsKey("effect_type"))
                {
                    effectType = targetData.ToInt("effect_type");
                }
                if (effectType == 0)
                {
                    if (m_SynthsizeEffectBlue != null)
                    {
                        m_SynthsizeEffectBlue.gameObject.SetActive(true);
                        m_SynthsizeEffectBlue.Play("SynthsizeEffect", 0, 0.0f);// Show Effect.
                        m_AudioCtrlManager.PlaySound("BlueLightShow",true,false);
                    }
                }
                else
                {
                    if (m_SynthsizeEffect != null)
                    {
                        m_SynthsizeEffect.gameObject.SetActive(true);
                        m_SynthsizeEffect.Play("SynthsizeEffect", 0, 0.0f);// Show Effect.
                        m_AudioCtrlManager.PlaySound("GoldenLightShow", true, false);
                    }
                }
            }

            FragmentSynthsizeItem _Machineicon = Instantiate(m_Defaut);
            _Machineicon.transform.parent = m_Root;
            _Machineicon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            _Machineicon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Each new item is moved to the first sibling slot, so later items come before earlier
            // ones among the root's children.
            _Machineicon.transform.SetAsFirstSibling();

            var type = targetData.ToString("type");
            // Coin, gem and ticket entries are shown as special items; everything else is built as
            // a full bag item.
            if ((type == "coin") || (type == "gem") || (type == "ticket"))
            {
                m_RootUIGrid.repositionNow = true;
                m_RootUIGrid.Reposition();
                ItemObjCtrl.SpecialItemType _spType = StringToItemType(type);
                int _amount = targetData.ToInt("amount");
                int _value = targetData.ToInt("value");
                // For special items "amount" is what the label shows, while "value" goes to the
                // item control.
                _Machineicon.SetSpecialItemInfo(_spType, _amount, _value);
                m_ItemList.Add(_Machineicon);
            }
            else
            {
                string name = targetData.ToString("name");
                string id = targetData.ToString("id");
                int amount = targetData.ToInt("amount");
                int value = targetData.ToInt("value");
                string level = targetData.ToString("level");
                string category = targetData.ToString("category");
                bool is_lock = targetData.ToBoolean("is_lock");
                bool is_new = targetData.ToBoolean("is_new");
                string[] param = targetData.ToArray<string>("param");

                // The entry's "value" becomes the dynamic data's Amount, while its "amount" is
                // passed separately for the label.
                ItemInfoDynamic _itemDynamicData = new ItemInfoDynamic(id, value, level, category, is_lock, is_new, param);
                ItemInfo _itemObj = new ItemInfo(name, _itemDynamicData);
                m_RootUIGrid.repositionNow = true;
                m_RootUIGrid.Reposition();
                _Machineicon.SetItemInfo(_itemObj, amount);
                m_ItemList.Add(_Machineicon);
            }

            // About 0.01 seconds between items after a skip, otherwise 0.35 seconds.
            if (m_bIsSkip)
            {
                yield return new WaitForSeconds(0.01f);
            }
            else
            {
                yield return new WaitForSeconds(0.35f);
            }
        }
        yield return new WaitForSeconds(1.0f);
        if (m_FinishCallbackFunc != null)
        {
            m_FinishCallbackFunc();
        }
        // The gem count is updated only when the result carries a "gem" field, and only after the
        // finish callback has run.
        if (data.fields.ContainsKey("gem"))
        {
            UserData.Instance.m_dGemNum = data.ToDouble("gem");
        }
        m_BtnX.SetActive(true);
    }

    // Convert.
    private ItemObjCtrl.SpecialItemType StringToItemType(string _type)
    {
        // Matching ignores case; any other string maps to Coin, though the caller only passes the
        // three listed names.
        _type = _type.ToLower();
        switch (_type)
        {
            case "coin":
                return ItemObjCtrl.SpecialItemType.Coin;
            case "gem":
                return ItemObjCtrl.SpecialItemType.Gem;
            case "ticket":
                return ItemObjCtrl.SpecialItemType.Ticket;
            default:
                return ItemObjCtrl.SpecialItemType.Coin;
        }

    }

    //Event.
    public void OnClickSkip()
    {
        m_bIsSkip = true;
    }

    public void ResetItem()
    {
        // Destroys every item the reveal created so the next result starts empty.
        for (int i = 0; i < m_ItemList.Count;i++ )
        {
            Destroy(m_ItemList[i].gameObject);
        }
        m_ItemList.Clear();
    }

    public void OnClick()
    {
        // The bag UI is reloaded only when a bag manager exists.
        if (BagItemsManager.Instance != null)
        {
            // Reset Bag Item UI.
            BagItemsManager.Instance.ReloadBagItem();
        }
        if (OnSynthsizeComplete != null)
        {
            // Listeners such as FragmentArea return to the Random choice here, before the window
            // closes.
            OnSynthsizeComplete();
        }
        ClickXButton(new JSON());
    }
}
