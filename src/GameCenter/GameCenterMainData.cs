/*
 * Enumerations for a game hub: which currency a purchase costs, which currency icon to show, which
 * game scene to open, and the download and playability state of an entrance item.
 */
using UnityEngine;

namespace GameCenter
{
    public enum CostCurrency {
        COST_COIN,
        COST_GEM,
        COST_NONE
    }
    public enum CurrencyIcon
    {
        NONE,           // 無
        COIN,           // 金幣
        GEM             // 鑽石
    }
    public enum GameCenterScene
    {
        NONE,               // 無
        SpinRich,              // 最旺
        SuperSeven,         // 七七七
        Wonderland,         // 頑魔大冒險
    }
    /// <summary>
    /// NONE is explicitly 0; the states after it count up from 1 in order.
    /// </summary>
    public enum EntranceItemState
    {
        NONE = 0,
        CLIENT_NO_DOWNLOAD_AND_PLAYER_CAN_NOT_PLAY,             // DailyBonus狀態
        SERVER_CAN_NOT_PLAY,                                    // DailyBonus狀態
        CAN_PLAY,                                               // DailyBonus狀態
        DOWNLOADING,                                            // 下載versionPack中
        WAIT_FOR_DOWNLOAD,                                      // 下載versionPack等待ATI
    }
}
