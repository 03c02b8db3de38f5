/*
 * Fills a machine's title logo and preview image from its machine ID. The atlas and sprite names
 * come from MachineIconAtlasManager, and each atlas is loaded through BundleCtrl. For the title it
 * also picks a multilanguage atlas group from the atlas name, then applies scale, position and
 * size overrides for some machines and languages. InitUI is the public entry and runs the title
 * step before the preview step.
 */
using UnityEngine;

public class MachineSelectBetMessageWindow_M_Pic : MonoBehaviour
{
	public UISprite m_TitleSprite;
	public UISprite m_PreviewSprite;
	public SetPicMultLang m_MachineTitleMultlang;

	
	/// <summary>
	/// Inits the U.
	/// </summary>
	public void InitUI(MachineData machineData)
	{
		// SetMachineTitle touches only m_TitleSprite and SetMachinePreview only m_PreviewSprite,
		// so neither call depends on the other.
		SetMachineTitle(machineData);				
		SetMachinePreview(machineData);
	}

	/// <summary>
	/// Sets the machine preview.
	/// </summary>
	private void SetMachinePreview(MachineData machineData)
	{
		int iMachineId = machineData.m_iMachineID;
		string sAtlasName = string.Empty;
		string sSpriteName = string.Empty;
					
		sAtlasName = MachineIconAtlasManager.GetMachinePreviewAtlasName(iMachineId);
		// The atlas is assigned before spriteName so the name is looked up in this machine's atlas
		// rather than in whichever atlas the sprite held before.
		m_PreviewSprite.atlas = BundleCtrl.Instance.GetUIAtlas(sAtlasName);
				
		sSpriteName = MachineIconAtlasManager.GetMachinePreviewSpriteName(iMachineId);
		m_PreviewSprite.spriteName = sSpriteName;
	}

	/// <summary>
	/// Sets the machine title.
	/// </summary>
	private void SetMachineTitle(MachineData machineData)
	{
		int iMachineId = machineData.m_iMachineID;
		// Only IDs below MID_MEGAJACKPOT get a logo assigned; for other IDs the title sprite keeps
		// its current atlas and sprite, though the transform and size rules below still run.
		if (iMachineId < (int) MachineIconAtlasManager.MID.MID_MEGAJACKPOT) {
			string sAtlasName = string.Empty;
			string sSpriteName = string.Empty;
			
			//Logo
			sAtlasName = MachineIconAtlasManager.GetMachineLogoAtlasName(iMachineId);
			// Logos from Lobby_ICONLogo_Atlas use the MachineLogoV1 group for localised pictures;
			// every other atlas name uses MachineLogoV2.
			m_MachineTitleMultlang.m_AtlasGroup = 
                sAtlasName == "Lobby_ICONLogo_Atlas" 
                ? MultLanPicManager.AtlasGroup.MachineLogoV1
				: MultLanPicManager.AtlasGroup.MachineLogoV2;
			m_TitleSprite.atlas = BundleCtrl.Instance.GetUIAtlas(sAtlasName);
			
			sSpriteName = MachineIconAtlasManager.GetMachineLogoSpriteName(iMachineId);
			m_TitleSprite.spriteName = sSpriteName;

		}

		// Nothing here resets scale or position for other IDs, so values set for Pachinko or
		// SuperButterfly stay on this transform until something else changes them.
		if (iMachineId == (int) MachineIconAtlasManager.MID.MID_PACHINKO) {
			//This logo need change size	
			m_TitleSprite.gameObject.transform.localScale = new Vector3(.85f, .85f, .85f);
			m_TitleSprite.gameObject.transform.localPosition = new Vector3(-252.8f, 242f, 0f);
		}
        if (iMachineId == (int) MachineIconAtlasManager.MID.MID_SUPERBUTTERFLY) {
            m_TitleSprite.gameObject.transform.localPosition = new Vector3(-248.0f, 213.7f, 0f);
        }

		// Outside English, the 1.2 scale is applied to every machine except the three listed, so
		// Pachinko keeps its 0.85 scale from above.
		if(LanguageCtrl.Instance._LanguageType != CommonCSLib.MultLangFont.EN)
		{
			if(iMachineId!= (int)MachineIconAtlasManager.MID.MID_PACHINKO 
			   && iMachineId!= (int)MachineIconAtlasManager.MID.MID_FromTheHunterToThePrince
				&& iMachineId!=(int)MachineIconAtlasManager.MID.MID_FortuneFruits)
			{
				m_TitleSprite.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}
		}
		else
		{
			
			// In English, SuperButterfly's logo gets a fixed 488 by 680 size instead of a scale
			// change.
			if(iMachineId == (int) MachineIconAtlasManager.MID.MID_SUPERBUTTERFLY)
			{
				m_TitleSprite.width = 488;
				m_TitleSprite.height= 680;
			}
		}
	}

}
