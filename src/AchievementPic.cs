/*
 * SetPic copies an AchievementPicData record into the picture's widgets. It sets the icon sprite
 * and the atlas for that sprite, picks frame and HR tag sprites by index, and shows either the
 * normal caption or the date caption depending on the icon name. The record is kept in m_Data so
 * the private caption methods can read its text, so SetPic must run before either of them.
 * SetAlpha fades the widgets together, and OnClick forwards a PicOnClick message to the configured
 * parent object.
 */
using UnityEngine;
/// <summary>
/// One achievement picture: icon, frame, HR tag and a caption; date-type icons use a separate
/// caption label.
/// </summary>
public class AchievementPic : MonoBehaviour 
{
	
	//===========
	[SerializeField]public UISprite m_Icon = null;
	[SerializeField]public UILabel m_ContentLabel = null;

    //特別只有時間合併的成就才會用
    [SerializeField]public UILabel m_DateContentLabel = null;

	[SerializeField]public UISprite m_Frame = null;
	[SerializeField]public NGUISpriteChange m_FrameChange = null;
	[SerializeField]public UISprite m_HRTag = null;
	[SerializeField]public NGUISpriteChange m_HRTagChange = null;

	//回傳物件
	[SerializeField]public GameObject m_ClickEventObj = null;//点击后触发的父类对象，目前用来触发显示成就   

	//===============

	private AchievementPicData m_Data = null;

	//===============
	private bool m_isSettingPicNow = false;
	//============================================
	//Public Method
	public void SetPic(AchievementPicData _Data )
	{
		//================
		//資料載入


		if(_Data != null )
		{
			m_Data = _Data;

            m_Icon.spriteName = _Data.m_sPicName;

			// The atlas comes from BundleCtrl, using the atlas name that AchievementDataCenter
			// gives for this sprite name.
			m_Icon.atlas = BundleCtrl.Instance.GetUIAtlas(
				AchievementDataCenter.Instance.GetAtlasName(_Data.m_sPicName));

			//框
			if(_Data.m_iFrame <= (m_FrameChange.m_sprites.Count-1) ) 
			{
				// Frame indices past the last sprite are skipped and the previous frame stays;
				// with three sprites, index 3 is ignored while 0 to 2 are applied.
				m_FrameChange.ChangeSprite(_Data.m_iFrame);
			}

			//HR Tag
			m_HRTag.enabled = _Data.m_isHR; 
			

			//HR框
			if(_Data.m_iHRFrame <= (m_HRTagChange.m_sprites.Count-1) ) 
			{
				// The same bound applies to the HR frame, checked against the HR tag's own sprite
				// list.
				m_HRTagChange.ChangeSprite(_Data.m_iHRFrame);
			}

			//內文
			if(_Data.m_sPicName == "AM_ICON_Date" || _Data.m_sPicName == "AM_ICON_Date_continuous")
			{
				// Both date icon names go to the date caption label; every other icon name uses
				// the normal caption.
				OnDateAchievement();
			}else
			{
				OnNormalAchievement();

			}
		}
		//================
	}

	//為了滑移方便設定透明度
	public void SetAlpha(float _fAlpha)
	{
		m_Frame.alpha = _fAlpha;
		m_HRTag.alpha = _fAlpha;
		m_Icon.alpha = _fAlpha;

		m_ContentLabel.alpha = _fAlpha;

        if (m_DateContentLabel != null)
        {
            m_DateContentLabel.alpha = _fAlpha;
        }
	}
	
	//===========================
	public void OnClick()
	{
		Debug.Log("AchievementPic OnClick", Debug.PrintLevel.all);
        if (m_ClickEventObj != null)
		{
			m_ClickEventObj.SendMessage("PicOnClick");
		}
	}

	//====================================================
	//创建组合型成就的私有方法
	private void OnDateAchievement()
	{
         if (m_DateContentLabel != null)     
        {
             // Both labels are toggled so only one caption shows, even when a picture is reused
             // for a different kind of achievement.
             m_DateContentLabel.gameObject.SetActive(true);
        }

        if (m_ContentLabel != null)     
        {
             m_ContentLabel.gameObject.SetActive(false);
        }

		// Called only through SetPic after m_Data is set; m_DateContentLabel is optional and
		// only filled in when present.
		if (m_DateContentLabel != null)
		{
			m_DateContentLabel.text = m_Data.m_sText;
		}


	}

	private void OnNormalAchievement()
	{

          if (m_DateContentLabel != null)     
        {
             m_DateContentLabel.gameObject.SetActive(false);
        }

        if (m_ContentLabel != null)     
        {
             m_ContentLabel.gameObject.SetActive(true);
        }


		m_ContentLabel.text = m_Data.m_sText;

	}
}
