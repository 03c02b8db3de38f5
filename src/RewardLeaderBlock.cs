/// <summary>
/// One leader row of a rank reward, with identity, login type, pictures, rank and reward.
/// </summary>
public class RewardLeaderBlock
{
	/// <summary>
	/// Runs the name through CnBanWords when the user's IP country is "CN".
	/// </summary>
	public string sName
	{
		get
		{
			if (UserData.Instance.m_sIPCountry == "CN")
			{
				return CnBanWords.Instance.GetCNModifyWords(m_sName);
			}
			return m_sName;
		}
	}

	public string m_sFriendCode;

	public string m_sName;

	public int m_iRank = -1;

	public string m_sPicUrl = string.Empty;

	public string m_sFBID;

	public string m_sThirdPartyID = string.Empty;

	public ThirdPartyType m_ThirdPartyType;

	public string m_sThirdPartyPicUrl = string.Empty;

	public int m_iReward;
}
