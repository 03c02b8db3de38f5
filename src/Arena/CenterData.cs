namespace Arena
{
	/// <summary>
	/// Pairs an id with a display name, both given to the constructor.
	/// </summary>
	public class CenterData
	{
		public string m_sID = string.Empty;
		public string m_sName = string.Empty;

		public CenterData(string sID, string sName)
		{
			m_sID = sID;
			m_sName = sName;
		}
	}
}
