/*
 * Holds one lobby machine's data: entrance and slot type, IDs, display and lock settings, current
 * state and bet data, with enums for entrance, slot kind, icon size and state.
 */
using System.Collections.Generic;

/// <summary>
/// 機檯資訊
/// </summary>
public class MachineData
{
    public MachineEntranceType m_MachineEnteranceType;
    public SlotType m_SlotType;
    public string m_sMachineID;
    /// <summary>
    /// Computed on each read from m_sMachineID through DragonCtrl, so it follows any change to the
    /// string ID.
    /// </summary>
    public int m_iMachineID { get { return DragonCtrl.GetMachineIDIndex(m_sMachineID); } }
    public string m_sMachineName;
    public int m_iSortID;
    public int m_iMaxLines;
    public bool m_isNewTag;
    public bool m_isDownload;
    public bool m_isMachineEnable;
    public bool m_isFeverGameState;
    public int m_iFeverBetID;
    /// <summary>
    /// Defaults: level 1 is needed to play, and the VIP lock type is NONE.
    /// </summary>
    public int m_iLimitLevel = 1;
    public int m_iVIPLockLevel;
    public string m_sVipLockType = "NONE";

    public SizeType m_IconSizeType;
    public MachineStateType m_MachineState;
    public Dictionary<string, int[]> m_SelectBetDataDic = new Dictionary<string, int[]>();
    public List<JSON> m_BetInfoJS = new List<JSON>();
	public static string Machine_Comingsoon_ID = "ComingSoon";


    public enum MachineEntranceType
    {
        NONE,
        SLOT,
        FISH,
        GENERIC,
    }

    public enum SlotType
    {
        NONE,
        LINE,
        ALLWAYS,
        MATCH_GAME,
    }

    public enum SizeType
    {
        NONE,
        HALF,
        FULL,
        LARGE,
    }

    public enum MachineStateType
    { 
        NONE,                                   // 機檯無狀態
        SERVER_CAN_NOT_PLAY,                    // 伺服器無開放 - 無法點擊
        CLIENT_NO_DOWNLOAD_BUT_PLAYER_CAN_PLAY, // 尚未下載 - 可點選下載
        CLIENT_DOWNLOAD_BUT_PLAYER_CAN_NOT_PLAY,// 已下載 - 玩家等級條件不符合 - 黯淡無法點擊
        CLIENT_NO_DOWNLOAD_AND_PLAYER_CAN_NOT_PLAY,// 尚未下載 - 玩家等級條件不符合 - 黯淡無法點擊
        CAN_PLAY,                               // 可點擊
        DOWNLOADING,                             // 下載中
        /// <summary>
        /// Set by the download manager while a machine waits in its download queue.
        /// </summary>
        WAIT_FOR_DOWNLOAD,
    }
}
