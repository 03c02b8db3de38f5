/*
 * Shows the arena how-to-play popup with the do-not-show box cleared. ToggleNotDisplay flips the
 * box and m_bIsShowNextTime together, and Close saves an opt-out locally before closing.
 */
using UnityEngine;

public class ArenaHowToPlayWindow : PopUpMessageBaseData
{
	public GameObject m_CheckBoxGO;

	/// <summary> 是否啟用顯示教學視窗功能 </summary>
	/// <remarks> true = 啟動下次還要顯示</remarks>
	///  <remarks> false = 下次不要顯示</remarks>
	private bool m_bIsShowNextTime = true;

	public void Start()
	{
		SortPanelDepth();
		StartSound();

		m_CheckBoxGO.SetActive(false);
	}

	// 切換勾選勾勾
	public void ToggleNotDisplay()
	{
		if (m_CheckBoxGO.activeSelf){
			m_CheckBoxGO.SetActive(false);
			m_bIsShowNextTime = true;
		}
		else{
			m_CheckBoxGO.SetActive(true);
			m_bIsShowNextTime = false;
		}
	}

	// 關閉視窗，注意本地資料如果勾選You Tutorial設定
	public void Close()
	{
		// Only an opt-out is saved. Leaving the box unchecked writes nothing.
		if (!m_bIsShowNextTime)
			Local.SetString(SaveType.AR_HOW_TO_PLAY_TUTORIAL_SHOW, "false");

		ClickXButton(null);
	}
}
