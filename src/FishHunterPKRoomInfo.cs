/// <summary>
/// Holds one PK room's status together with its remaining free passes and its count of unfinished
/// battles.
/// </summary>
public class FishHunterPKRoomInfo
{
    public enum Status
    {
        Maintenance = 0,
        Open,
        ComingSoon,
    }

    public Status m_Status;
    public int m_iFreePassCount;    // 剩餘免費次數
    public int m_iUnfinishedBattleCount;    // 尚未完成比賽的場次（小於三場則可開房間）
}
