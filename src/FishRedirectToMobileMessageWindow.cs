/*
 * Pop-up that, once started, sorts its panel depth, shows a black screen block, then downloads its
 * background and one logo texture in separate coroutines. Traditional or simplified Chinese
 * selects the TW logo; any other language selects the US logo.
 */
using System.Collections;
using UnityEngine;

public class FishRedirectToMobileMessageWindow : PopUpMessageBase
{
	#region Member field

	/// <summary>
	/// 背景圖
	/// </summary>
	public UITexture m_BGTexture;
	/// <summary>
	/// logo美版
	/// </summary>
	public UITexture m_LogoUSTexture;

	/// <summary>
	/// logo臺版
	/// </summary>
	public UITexture m_LogoTWTexture;

	#endregion

	#region Private Method

	#region Unity Callback
	private void Start()
	{
		SortPanelDepth();
		ShowBlackScreenBlock(true);
		this.StartCoroutine(this.LoadBGTexture());

        // Only one logo coroutine runs, so the other logo widget is never assigned here.
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
        {
            this.StartCoroutine(this.LoadLogoTWTexture());
        }
        else
        {
            this.StartCoroutine(this.LoadLogoUSTexture());
        }
		
	}
	#endregion

	#region Event Handle
	private IEnumerator LoadBGTexture()
	{
        // Uses the first file URL of the named asset entry; the texture is assigned only after the
        // request finishes.
        WWW www = new WWW(AstHandler.Instance.m_AstDic["bundle_fish_bg"].m_FileList[0].m_sURL);
		yield return www;

		m_BGTexture.mainTexture = www.texture;
	}

	private IEnumerator LoadLogoUSTexture()
	{
        WWW www = new WWW(AstHandler.Instance.m_AstDic["bundle_fish_logo_us"].m_FileList[0].m_sURL);
		yield return www;

		m_LogoUSTexture.mainTexture = www.texture;
	}

	private IEnumerator LoadLogoTWTexture()
	{
        WWW www = new WWW(AstHandler.Instance.m_AstDic["bundle_fish_logo_tw"].m_FileList[0].m_sURL);
		yield return www;

		m_LogoTWTexture.mainTexture = www.texture;
	}
	#endregion

	#endregion


  
}
