/// <summary>
/// Holds a fishing room's display and bet settings, with SetRoomType mapping a room name string
/// onto the RoomType enum.
/// </summary>
public class FishHunterRoomInfo
{
    public string m_sRoomName = string.Empty;
    public RoomType m_RoomType;
    public int m_iPlayerNum;
    public bool m_bEnable;
    public BetInfo[] m_BetInfoAry;
    public UILabel m_JackpotLabel;
    public bool m_bIsShowBuyCoin;
    public bool m_bSpecialRoom = false;

    public enum RoomType
    {
        normal = 0,
        vip,
        rookie,
        king_taco,
        tutorial,
    }

    /// <summary>
    /// Names outside the four cases, including "tutorial", leave m_RoomType unchanged, which for a
    /// new object is normal. Only king_taco also sets m_bSpecialRoom.
    /// </summary>
    public void SetRoomType(string roomName)
    {
        switch (roomName)
        {
            case "normal":
                m_RoomType = RoomType.normal;
                break;

            case "vip":
                m_RoomType = RoomType.vip;
                break;
            case "rookie":
                m_RoomType = RoomType.rookie;
                break;
            case "king_taco":
                m_RoomType = RoomType.king_taco;
                //不進入room_setting表讀取房間資訊
                m_bSpecialRoom = true;
                break;
        }
    }

    /// <summary>
    /// One bet tier, with its level and VIP requirements.
    /// </summary>
    public class BetInfo
    {
        public int m_iBetValue;
        public int m_iLimitLv;
        public int m_iJpLimitVipLv;
        public int m_iLimitVipLv;
    }
}
