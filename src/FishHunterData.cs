/*
 * Plain data holders for the fish hunter flow. One holds the lobby's initial room type and
 * buy-coin flag; the other holds the chosen bet, room, tutorial, item and special-room selections
 * with their JSON payload.
 */
using UnityEngine;

public class FH_LobbyInitData
{
    public FishHunterRoomInfo.RoomType m_roomType;
    public bool m_bIsShowBuyCoin;

    public FH_LobbyInitData(FishHunterRoomInfo.RoomType roomType, bool bIsShowBuyCoin)
    {
        m_roomType = roomType;
        m_bIsShowBuyCoin = bIsShowBuyCoin;
    }
}

public class FishHunterData
{
    public enum SpecialInfo
    {
        /// <summary>
        /// Numbering starts at 6, so KING_TACO is 7 and END is 8.
        /// </summary>
        START = 6,
        KING_TACO,
        END
    }
    public JSON jsonData;
    public int iChooseBet;
    public string sChooseRoom;
    public string sTutorialType = string.Empty;
    public string sUseItemID = string.Empty;
    public int iUseItemLevel = -1;
    public string sSpecialRoom = string.Empty;
    public float fEnterFHLobbyDelaySec;
    public bool bUseCachaponItem;
    public bool m_bFishBoatOpen;
    public bool m_bCollectFishBoatReward;

    public FishHunterData()
    {
        // jsonData starts as an empty JSON object, not null.
        jsonData = new JSON();
        iChooseBet = 0;
        sChooseRoom = string.Empty;
        m_bFishBoatOpen = false;
        m_bCollectFishBoatReward = false;
    }
}
