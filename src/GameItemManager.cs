using System;
using Ark;
using UnityEngine;

/// <summary>
/// Uses the player's bag items: spends an item on the server (USE_ITEM; the coins it pays reach the
/// game's coins) and, in a slot machine, shows the pop-up of a free game started by an item card.
/// </summary>
public class GameItemManager
{
    private const string FREE_GAME_TRIGGER_MSG = "SlotFreeGameTriggerMsg";

    private static GameItemManager s_Instance = new GameItemManager();
    public static GameItemManager Instance { get { return s_Instance; } }

    /// <summary>Spends iAmount of the item; the callback gets the server's reply (null when the
    /// request failed), so the caller's window can reload or close either way.</summary>
    public void CostItem(Items.ItemInfo itemInfo, Action<JSON> callback, int iAmount)
    {
        JSON json = new JSON();
        json["id"] = itemInfo.m_DynamicData.ID;
        json["category"] = itemInfo.m_DynamicData.Category;
        json["amount"] = iAmount;
        NetCnct.Instance.SendCmd(CMD.USE_ITEM, json,
            (string sArkType, ArkClient.ResultStatus status, JSON arkData, string sSN, ArkConnModule www, JSON extraLocalData) =>
            {
                if (status != ArkClient.ResultStatus.Success)
                {
                    Debug.LogError("GameItemManager: USE_ITEM " + itemInfo.m_sItemName + " failed: " + status);
                    arkData = null;
                }
                else if (arkData.ToJSON("data").fields.ContainsKey("user_info"))
                {
                    // The items' pay: user_info's coin is the new balance, as the game's other reward replies give it.
                    UserData.Instance.m_dCoinNum = arkData.ToJSON("data").ToJSON("user_info").ToDouble("coin");
                    if (TopBarMainRoot.MonoRef != null)
                    {
                        TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
                    }
                }
                if (callback != null)
                {
                    callback(arkData);
                }
            });
    }

    /// <summary>Shows the item card that started a free game (its JSON holds the card and the
    /// total bet); closing it calls back with the card object, its multiple, VIP level and amount.</summary>
    public void ShowFreeGameTriggerMsg(JSON itemInfoJS, Action<GameObject, float, int, int> callback)
    {
        GameObject prefab = BundleCtrl.Instance.GetResObject(FREE_GAME_TRIGGER_MSG) as GameObject;
        GameObject go = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject(FREE_GAME_TRIGGER_MSG);
        go.name = FREE_GAME_TRIGGER_MSG;
        go.transform.SetParent(PopUpMessageCtrl.GetMessageRoot("MessageRoot"), false);
        SlotFreeGameTriggerMsg msg = go.GetComponent<SlotFreeGameTriggerMsg>();
        if (msg == null)
        {
            msg = go.AddComponent<SlotFreeGameTriggerMsg>();
        }
        msg.SetData(itemInfoJS);
        msg.SetCallback(callback);
    }
}
