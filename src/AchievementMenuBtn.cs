using UnityEngine;

public class AchievementMenuBtn : MonoBehaviour
{
	public UILabel m_Title;
	public UISprite m_Background;
	public UISprite m_SelectLight;
	public GameObject m_MenuSelectEffect;

	public RedDotNotification m_RedDotNotification;
	public GameObject m_Tag;
	public UILabel m_PlusTag;
	public UILabel m_MinusTag;

	/// <summary>
	/// 選單按鈕資料
	/// </summary>
	public AchievementMenuBtnData m_Data;

	/// <summary>
	/// 是否展開
	/// </summary>
	private bool m_isScrollOpen;

	/// <summary>
	/// 初始化-menu button
	/// </summary>
	/// <param name="_Data"></param>
	public void InitData(AchievementMenuBtnData _Data)
	{
		if (_Data == null)
			return;
		m_Data = _Data;
		// Only child entries, those with a parent, are resized. Top-level titles keep the width
		// set on the label.
		if (!string.IsNullOrEmpty(_Data.m_sParent))
		{
			// Each title character is given a fixed width from the window's font size, capped at
			// 300. For example, 12 characters at 20 each gives 240, while 20 characters gives 400,
			// which is capped to 300.
			int iWidth = m_Data.m_sTitle.Length * AchievementMessageWindow.MonoRef.EachFontSizeWidth;
			m_Title.width = iWidth <= 300 ? iWidth : 300; // 為了解決太長的title 超出長條型UI
		}
		MultLang.SetLabel(m_Title, m_Data.m_sTitle);
	}

	/// <summary>
	/// 按鈕被按下
	/// </summary>
	public void Click()
	{
		if (AchievementMessageWindow.MonoRef != null)
		{
			AchievementMessageWindow.MonoRef.ClickMenuBtn(m_Data, this.gameObject);
		}
	}

	/// <summary>
	/// 選單隱藏
	/// </summary>
	/// <param name="_isOn"></param>
	/// <param name="_fDelay"></param>
	public void SetDisappear(bool _isOn, float _fDelay)
	{
		// Only shows or hides the object. The delay argument is not used.
		this.gameObject.SetActive(_isOn);
	}

	/// <summary>
	/// 設定按鈕為選擇鎖定
	/// </summary>
	/// <param name="_isEnabled"></param>
	public void SetSelectLightEnabled(bool _isEnabled)
	{
		if (m_SelectLight != null)
		{
			m_SelectLight.enabled = _isEnabled;
		}
	}


	/// <summary>
	/// 設定 + / -
	/// </summary>
	public void SetTag(bool _isPlus)
	{
		// Plus and minus are always set opposite to each other, so exactly one shows when both
		// labels exist.
		if (m_PlusTag != null)
		{
			m_PlusTag.enabled = _isPlus;
		}

		if (m_MinusTag != null)
		{
			m_MinusTag.enabled = !_isPlus;
		}
	}

	/// <summary>
	/// 設定顯示+號
	/// </summary>
	/// <param name="_isEnabled"></param>
	public void ShowTag(bool _isEnabled)
	{
        if (m_Tag != null) 
        {
            m_Tag.SetActive(_isEnabled);
        }
	}

	/// <summary>
	/// 顯示 new tag
	/// </summary>
	/// <param name="_isEnabled"></param>
	public void ShowNewTag(bool _isEnabled)
	{
		// The red dot shows only when the open profile belongs to the signed-in player, so a
		// friend's profile never shows new marks.
		if (m_RedDotNotification != null && ProfileMessageCtrl.Instance.m_sThisProfileFriendCode == UserData.Instance.m_sArkID) {
			m_RedDotNotification.SetActive(_isEnabled);
		}
	}

	/// <summary>
	/// 動畫-效果開啟
	/// </summary>
	/// <param name="_isEnabled"></param>
	public void SetMenuSelectEffect(bool _isEnabled)
	{
        if (m_MenuSelectEffect != null) 
        {
            m_MenuSelectEffect.SetActive(_isEnabled);
        }
	}
}
