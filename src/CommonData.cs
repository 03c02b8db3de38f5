/// <summary>
/// Plain data holders: ShootData carries one shot's credits, bullet, position, bet, player, target
/// and seat, and HitData carries a hit with its dying-fish data.
/// </summary>
public class ShootData
{
    public double dCredits;
    public string sBulletID;
    public int iBulletType;
    public int iLocationX;
    public int iLocationY;
    public int iBet;
    public int iPlayerID;
    public int iTarget;
    public int iSeatID;
}

public class HitData
{
    public int iSeatID;
    public double dCredits;
    public string sBulletID;
    public int iBet;
    public ValriZo.DieFishData[] dieFishData;
}
