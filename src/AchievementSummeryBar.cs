/*
 * InitUI turns an AchievementSummeryBarData record into the bar's display. It names the GameObject
 * after the raw title, starts the fill from current and max, and animates the percentage up to the
 * clamped ratio times 100. It then replaces known English category keys with a title for the
 * current language before passing it to MultLang. The translated title is written back into the
 * passed record, which is then kept in m_Data, so the caller's object carries the translated title
 * afterwards. A null record leaves the bar unchanged, and unknown titles pass through as they are.
 */
using UnityEngine;
/// <summary>
/// A single category bar on the summary page: title, fill bar and animated percentage.
/// </summary>
public class AchievementSummeryBar : MonoBehaviour 
{
	[SerializeField]public UILabel m_TitleLabel = null; //分類名稱
	[SerializeField]public UILabel m_ProgressLabel = null; //%數文字
	[SerializeField]public AchievementSummeryBarAnimation m_ScrollBarManager = null; //總覽數量補滿條
	[SerializeField]public NumberAnimationPlus m_NumberAnimation = null;

	//==========

	private AchievementSummeryBarData m_Data = null;

	//========================================

	public void InitUI(  AchievementSummeryBarData _Data )
	{

		if(_Data == null)
		{
			return;
		}
		// The object is named before the title is translated below, so the name stays the English
		// key, such as Summary.
		this.gameObject.name = _Data.m_sTitle ;


        // Ratio held to 0..1; a max of zero or less shows 0. Example: 30 of 120 gives 0.25,
        // animated up to 25.
        double tData = (_Data.m_dMax > 0) ? (_Data.m_dCurrent / _Data.m_dMax) : 0;

        // Clamping covers a current above max or below zero; 150 of 120 gives 1.25, which is held
        // to 1 and shown as 100.
        if (tData < 0)
        {
            tData = 0;
        }else
        if (tData > 1)
        {

            tData = 1;
        }

		//====================================

        //要求填滿格子
        if (_Data.m_dMax > 0)
        {
            // Unlike the percentage, the fill receives the raw current and max rather than the
            // clamped ratio.
            m_ScrollBarManager.SetFillAmount(0, 0, _Data.m_dCurrent, _Data.m_dMax);
        }
        else
        {
            // With no positive max, 0 of 1 is sent in place of the real values, so a zero or
            // negative max never reaches the fill.
            m_ScrollBarManager.SetFillAmount(0, 0, 0, 1);
        }
		
        //给定数字动画      
        m_NumberAnimation.SetTargetNumberWithAnumation(0, tData * 100);
		

		//====================================
		switch(_Data.m_sTitle)
		{
		// Each case compares against the untranslated key, so calling InitUI again with the same
		// record after translation matches no case and keeps the translated title.
		case "Summary":
            // In every case, any language not listed here falls through to the English text.
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _Data.m_sTitle = "總覽";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _Data.m_sTitle = "总览";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
				_Data.m_sTitle = "概要";
            }
			else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
			{
				_Data.m_sTitle = "สรุป";
			}
		    else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
			{
				_Data.m_sTitle = "Tất Cả";
			}
            else
            {
                _Data.m_sTitle = "Summary";
            }
            break;
		case "Game":
			if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _Data.m_sTitle = "遊戲";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _Data.m_sTitle = "游戏";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
				_Data.m_sTitle = "ゲーム";
            }
			else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
			{
				_Data.m_sTitle = "Game";
			}
		    else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
			{
                _Data.m_sTitle = "Game　";
			}
            else
            {
                _Data.m_sTitle = "Game";
            }

			break;
		case "Social":
			if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _Data.m_sTitle = "社交";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _Data.m_sTitle = "社交";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
				_Data.m_sTitle = "ソーシャル";
            }
			else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
			{
				_Data.m_sTitle = "สังคม";
			}
		    else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
			{
				_Data.m_sTitle = "Xã Giao";
			}
            else
            {
                _Data.m_sTitle = "Social";
            }
			break;
		case "General":
			if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _Data.m_sTitle = "一般";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _Data.m_sTitle = "一般";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
				_Data.m_sTitle = "一般的な";
            }
			else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
			{
				_Data.m_sTitle = "ทั่วไป";
			}
		    else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
			{
				_Data.m_sTitle = "Chung　";
			}
            else
            {
                _Data.m_sTitle = "General";
            }
			break;
		case "Tournament":
			if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _Data.m_sTitle = "競賽";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _Data.m_sTitle = "竞赛";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
				_Data.m_sTitle = "トーナメント";
            }
            else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
			{
				_Data.m_sTitle = "ทการแข่งขันวไป";
			}
		    else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
			{
				_Data.m_sTitle = "Thi Đấu";
			}
            else
            {
                _Data.m_sTitle = "Tournament";
            }

			break;
		// The key GameCenter has no space, but its English display title does.
		case "GameCenter":
               if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
              {
                _Data.m_sTitle = "娛樂場";
              }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
                {
                    _Data.m_sTitle = "娱乐场";
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
               {
				_Data.m_sTitle = "ゲームセンター";
                }
					else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
					{
						_Data.m_sTitle = "ศูนย์เกม";
					}
				    else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
					{
                        _Data.m_sTitle = "Sảnh Giải Trí";
					}
           		 else
            		{
						_Data.m_sTitle = "Game Center";
           		 }

			break;
		}
		
		//可多譯化
		MultLang.SetLabel(m_TitleLabel , _Data.m_sTitle);
		
		//創建結束---------------------------------------

		m_Data = _Data;
	}
	
}
