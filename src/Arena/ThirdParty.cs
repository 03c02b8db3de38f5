/*
 * Third-party profile of a player: type, id and picture URL. It can be filled from JSON, parsed by
 * BaseFunc.ThirdPartyDataParse into the three fields through ref, or from the three values
 * directly.
 */
namespace Arena{
	public class ThirdParty
	{
		public ThirdPartyType m_Type;
		public string m_sID = string.Empty;
		public string m_sPicUrl = string.Empty;
		
		public ThirdParty ()
		{
		}
		
		public ThirdParty(JSON dataJS){
			SetValue( dataJS );
		}

		public void SetValue( JSON dataJS ){
			// The ref arguments let the parser overwrite all three fields in one call.
			BaseFunc.ThirdPartyDataParse( dataJS, ref m_Type, ref m_sID, ref m_sPicUrl );
		}
			
		public void SetValue( ThirdPartyType vThirdPartyType, string sThirdPartyID, string sThirdPartyPicUrl )
		{
			m_Type = vThirdPartyType;
			m_sID = sThirdPartyID;
			m_sPicUrl = sThirdPartyPicUrl;
		}
	}
}
