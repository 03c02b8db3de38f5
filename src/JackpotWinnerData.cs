using UnityEngine;


/// <summary>
/// Plain record for one jackpot win; isLastWinner selects the highlighted background in
/// JackpotWinnerItem.
/// </summary>
public class JackpotWinnerData
{
	public string UserID;
	public string UserName;
    public string Country;
    public int Vip;
	public int GameId;
	public string GameName;
	public string JpType;
	public double RewardAmount;
	public string FBID;
	public double Timestamp;

	//Show it or not as the flag to know if it ture show it with bigger mark
	public bool isLastWinner;

    public JackpotWinnerData()
    {
    }
}
