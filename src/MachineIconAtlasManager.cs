/*
 * Maps a machine ID, a MachineData, or nothing at all to the atlas and sprite names used to load
 * lobby icons, logos, preview pictures, cover pictures, share icons and small icons. Atlas names
 * are chosen by comparing the ID with a split point. Lower IDs go to the "01" atlas and higher
 * ones to the "02" atlas. Icon, small-icon and logo atlas names also carry a language tag from
 * GetLangString. Sprite names are built from the ID padded to three digits, with special names for
 * ID 0 and, in some methods, for 500 and above. All members are static string builders, and the
 * only outside state they read is LanguageCtrl.Instance.
 */
using UnityEngine;

public class MachineIconAtlasManager : MonoBehaviour {

	/// <summary>
	/// Split point shared by the icon, non-VN logo, preview and cover atlas lookups. IDs below it
	/// use the "01" atlas and all others use "02", so 44 maps to 01 and 45 maps to 02.
	/// </summary>
	private static int m_iMachineIconNextAtlasID = 45;//用來標記從商品資料庫撈來資料分成兩set CDN自動撈檔用
	/// <summary>
	/// Split point used only by GetMachineIconAtlasNameForMultiJp. It sits one above the general
	/// split, so ID 45 still maps to the MultiJp "01" atlas while 46 maps to "02".
	/// </summary>
	private static int m_iMachineMultiIconNextAtlasID = 46;//用來標記從商品資料庫撈來資料分成兩set CDN自動撈檔用

	/// <summary>
	/// Language tag added to localized atlas names. JP gives "JA", VN gives "VN", and every other
	/// language falls back to "EN". It reads LanguageCtrl.Instance on each call, so that instance
	/// must exist before any localized name is built.
	/// </summary>
	private static string GetLangString {
		get { 
			if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP) {
				return "JA";
			}else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN){
				return "VN";
			}else {
				return "EN";
			}
		}
	}


	/// <summary>
	/// Builds the lobby icon atlas name from the machine's ID and icon size, and only LARGE icons
	/// get the "Large_" segment. For example, ID 50, LARGE, Japanese gives
	/// "00Lobby_ICON_Large_02_JA_Atlas", while ID 10, not large, English gives
	/// "00Lobby_ICON_01_EN_Atlas".
	/// </summary>
	public static string GetMachineIconAtlasName(MachineData _MachineData){
		int iMachineID = _MachineData.m_iMachineID;
		string strResult = string.Empty;
		string strLargeSize = _MachineData.m_IconSizeType == MachineData.SizeType.LARGE ? "Large_" : string.Empty;

		if(iMachineID < m_iMachineIconNextAtlasID){
			strResult = "00Lobby_ICON_"+ strLargeSize +"01_" + GetLangString + "_Atlas";
		}else{
			strResult = "00Lobby_ICON_"+ strLargeSize +"02_" + GetLangString + "_Atlas";
		}
		return strResult;
	}

	/// <summary>
	/// ID 0 maps to the coming-soon sprite. Any other ID is padded to at least three digits, so 7
	/// gives "Lobby_ICON_007" and 1234 gives "Lobby_ICON_1234".
	/// </summary>
	public static string GetMachineIconSpriteName(int _iMachineID){
		string strResult = string.Empty;
		if(_iMachineID != 0){
			strResult = "Lobby_ICON_" + _iMachineID.ToString("000");
		}else{
			strResult = "Lobby_ICON_ComingSoon";
		}
		return strResult;
	}

	/// <summary>
	/// MultiJp 專用的 iconName
	/// </summary>
	/// <returns>The machine icon atlas name for multi jp.</returns>
	/// <param name="_iMachineID">Machine ID.</param>
	public static string GetMachineIconAtlasNameForMultiJp(int _iMachineID){
		string strResult = "00Lobby_ICON_MultiJp_01_" + GetLangString + "_Atlas";
		// Compares against the MultiJp split point (46) rather than the general one, so the
		// MultiJp atlases split one ID later than the regular icon atlases.
		if(_iMachineID < m_iMachineMultiIconNextAtlasID){
			strResult = "00Lobby_ICON_MultiJp_01_" + GetLangString + "_Atlas";
		}else{
			strResult = "00Lobby_ICON_MultiJp_02_" + GetLangString + "_Atlas";
		}
		return strResult;
	}

	/// <summary>
	/// MultiJp 專用的 iconName
	/// </summary>
	/// <returns>The machine icon sprite name for multi jp.</returns>
	/// <param name="_iMachineID">Machine ID.</param>
	public static string GetMachineIconSpriteNameForMultiJp(int _iMachineID){
		string strResult = string.Empty;
		//API 下來的圖檔目前是 iconName = 003 格式
		string strAppendIconForMultiJp = "_3jp";
		if(_iMachineID != 0){
			strResult = "Lobby_ICON_" + _iMachineID.ToString("000") + strAppendIconForMultiJp;
		}else{
			strResult = "Lobby_ICON_ComingSoon";
		}
		return strResult;
	}

	//成功畫面放的小icon
	public static string GetMachineIconSpriteNameForSmall(int _iMachineID){
		// IDs of 75 and above return an empty string instead of a sprite name, so callers get no
		// small sprite name for those machines.
		if(_iMachineID >= 75){
			//因為成功畫面無法從 CDN 撈 圖, 所以用 MachineList.csv 判斷的做法會壞掉, 只好調整寫死方式
			//CDN 暫時不提供這個檔案.
			return string.Empty;
		}

		// For example, ID 12 gives "Lobby_ICON_012_Small".
		string strResult = "Lobby_ICON_" + _iMachineID.ToString("000") + "_Small";

		return strResult;
	}

	/// <summary>
	/// Despite its name, this method returns an atlas name. It is a single small-icon atlas for the
	/// current language, with no split by ID.
	/// </summary>
	public static string GetMachineIconSpriteNameForAtlasName() {
		string strResult = "00Lobby_ICON_Small_01_" + GetLangString + "_Atlas";
		return strResult;
	}

	/// <summary>
	/// Same atlas as GetMachineIconSpriteNameForAtlasName, with a "_Light" segment inserted before
	/// "_Atlas".
	/// </summary>
	public static string GetMachineIconSpriteNameForLightAtlasName() {
		string strResult = "00Lobby_ICON_Small_01_" + GetLangString + "_Light_Atlas";
		return strResult;
	}

	public static string GetMachineLogoAtlasName(int _iMachineID){
		string strResult = string.Empty;


		// For every language except VN, logo atlases split at the shared ID 45. VN splits at 39
		// instead, so ID 40 gives "ChooseBet_Logo_02_VN_Atlas" under VN but
		// "ChooseBet_Logo_01_EN_Atlas" under English.
		if(LanguageCtrl.Instance._LanguageType != LanguageCtrl.LanguageType.VN){
			if(_iMachineID < m_iMachineIconNextAtlasID){
				strResult = "ChooseBet_Logo_01_" + GetLangString + "_Atlas";
			}else{
				strResult = "ChooseBet_Logo_02_" + GetLangString + "_Atlas";
			}
		}else{
			if(_iMachineID < 39){
				strResult = "ChooseBet_Logo_01_" + GetLangString + "_Atlas";
			}else{
				strResult = "ChooseBet_Logo_02_" + GetLangString + "_Atlas";
			}	
		}
		return strResult;
	}

	public static string GetMachineLogoSpriteName(int _iMachineID){
		string strResult = string.Empty;
		// Follows the same scheme as icon sprites. ID 0 gives the coming-soon logo, and any other
		// ID gives its padded three-digit form.
		if(_iMachineID == 0){
			strResult = "Lobby_ICONLogo_ComingSoon";
		}else{
			strResult = "Lobby_ICONLogo_" + _iMachineID.ToString("000");
		}
		return strResult;
	}

	public static string GetMachinePreviewAtlasName(int _iMachineID){
		string strResult = string.Empty;
		
		// Preview atlases carry no language tag, so only the ID decides between 01 and 02.
		if(_iMachineID < m_iMachineIconNextAtlasID){
			strResult = "ChooseBet_GamePic_01_Atlas";
		}else{
			strResult = "ChooseBet_GamePic_02_Atlas";
		}
		return strResult;
	}
	
	public static string GetMachinePreviewSpriteName(int _iMachineID){
		string strResult = string.Empty;

		strResult = "UIChoose_GamePic_" + _iMachineID.ToString("000");
		// ID 500 replaces the numeric name. All other IDs keep the padded form, so 501 gives
		// "UIChoose_GamePic_501".
		if(_iMachineID == 500){
			strResult = "UIChoose_GamePic_OceanKing";
		}
		return strResult;
	}
	
	//ocean King
	public static string GetOceanKingPreviewAtlasName(){
		string strResult = string.Empty;
		strResult = "ChooseBet_GamePic_02_Atlas";
		return strResult;
	}
	
	public static string GetOceanKingPreviewSpriteName(){
		string strResult = string.Empty;
		strResult = "UIChoose_GamePic_OceanKing";
		return strResult;
	}
	
	
	//Machine Face -> 機台選進去翻牌用       名稱如:   UIChoose_PIC_030.png
	public static string GetMachineFaceAtlasName(int _iMachineID){
		string strResult = string.Empty;
		
		if(_iMachineID < m_iMachineIconNextAtlasID){
			strResult = "ChooseBet_CoverPic_01_Atlas";
		}else{
			strResult = "ChooseBet_CoverPic_02_Atlas";
		}
		return strResult;
	}
	
	public static string GetMachineFaceSpriteName(int _iMachineID){
		string strResult = string.Empty;
		
		// No ID gets a special case here, so 500 gives "UIChoose_PIC_500". The OceanKing cover
		// name comes from GetOceanKingCoverSpriteName instead.
		strResult = "UIChoose_PIC_" + _iMachineID.ToString("000");
		return strResult;
	}
	
	//OceanKing 專用 翻牌圖
	public static string GetOceanKingCoverAtlasName(){
		string strResult = string.Empty;
		strResult = "ChooseBet_CoverPic_01_Atlas";
		return strResult;
	}
	
	public static string GetOceanKingCoverSpriteName(){
		string strResult = string.Empty;
		strResult = "UIChoose_PIC_OceanKing";
		return strResult;
	}
	
	//Machine Share Icon -> 拿來放到成功翻牌面板上      名稱如:   UIShare_Icon_030.png
	public static string GetMachineShareIconAtlasName(int _iMachineID){
		// Share icons use their own local split point. IDs below 62 use atlas 01 and the rest use
		// atlas 02, so 500 and above always land in 02.
		int SplitNumberForAtlasName = 62;
		string strResult = string.Empty;
		
		if(_iMachineID < SplitNumberForAtlasName){
			strResult = "Common_ShareICON_01_Atlas";
		}else{
			strResult = "Common_ShareICON_02_Atlas";
		}
		return strResult;
	}
	
	public static string GetMachineShareIconSpriteName(int _iMachineID){
		string strResult = string.Empty;
		
		// The checks run in order. The padded ID is built first, then ID 500 replaces it with the
		// OceanKing sprite, and any ID of 501 or more maps to the shared "UIShare_Icon_000_a".
		strResult = "UIShare_Icon_" + _iMachineID.ToString("000");
		if(_iMachineID == 500){
			strResult = "UIShare_Icon_OceanKing";
		}
		if(_iMachineID >= 501){
			strResult = "UIShare_Icon_000_a";
		}
		return strResult;
	}

	//Machine Small Icon ->名稱如:   GameIcon_030.png
	public static string GetMachineSmallIconSpriteName(int _iMachineID){
		string strResult = string.Empty;
		
		// Uses the same override order as the share icon. 500 gives "GameIcon_OceanKing", 501 and
		// above give "GameIcon_001", and every other ID gives its padded form, so 0 yields
		// "GameIcon_000".
		strResult = "GameIcon_" + _iMachineID.ToString("000");
		if(_iMachineID == 500){
			strResult = "GameIcon_OceanKing";
		}
		if(_iMachineID >= 501){
			strResult = "GameIcon_001";
		}
		return strResult;
	}
}
