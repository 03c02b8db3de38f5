/*
 * Shows the pre-match prize panel: two animated prize numbers, a sprite and arrow marking the
 * player's level, an upgrade button for elite players and a one-time hint when the master
 * threshold changes. The main window calls Init to reset the numbers, On and Off to slide the
 * panel, and UpdateUI on each refresh, which reads level and prizes from the league controller.
 * After Init, the first refresh animates each prize from 90% of its value up to the value; later
 * refreshes animate from the current number.
 */
using UnityEngine;

namespace League
{
	public class LGIngamePreRacingWindow : MonoBehaviour 
	{
		[SerializeField]
		private TweenPosition m_PreRacingPanelTweenPosition;

		[SerializeField]
		// the arrow in prize
		private Transform     m_Arrow;

		[SerializeField]
		private UISprite      m_MasterPrizeSprite;
		[SerializeField]
		private UISprite      m_ElitePrizeSprite;
		[SerializeField]
		private UILabel       m_MasterPrizeLabel;
		[SerializeField]
		private UILabel       m_ElitePrizeLabel;
		[SerializeField]
		private NumberAnimationCurve m_MasterPrizeAnimation;
		[SerializeField]
		private NumberAnimationCurve m_ElitePrizeAnimation;

		[SerializeField]
		private Transform            m_UpgradeBtnObj;
		[SerializeField]
		private TweenPosition         m_UpToMasterObjTweenPosition;

		/// <summary>
		/// Set by Init and cleared by the first SetPrizeLabel, which then uses the 90% start.
		/// </summary>
		private bool                 m_isPrizeNeedInit = false;
		/// <summary>
		/// Lets Off skip the slide tween when the panel is already out.
		/// </summary>
		private bool                 m_isShowing = false;

		void Start() 
		{
			m_MasterPrizeAnimation.Gap = 0.025f;
			m_ElitePrizeAnimation.Gap = 0.025f;
		}

		public void Init()
		{
			SetNumberAnimation(m_MasterPrizeAnimation, 0, 0);
			SetNumberAnimation(m_ElitePrizeAnimation, 0, 0);
			m_MasterPrizeLabel.text = "0";
			m_ElitePrizeLabel.text = "0";
			m_isPrizeNeedInit = true;

		}

		public void On()
		{
			MoveIn();

			// The threshold is compared as its formatted N0 string against the saved one. Only a
			// new value is saved and slides in the hint, which UpMaterObjBack slides back after
			// ShowUpMasterHintTime seconds.
			string sThreshold = LGCtrl.s_monoRef.LGLevelThreshold.ToString("N0");
			string sStoredThreshold = Local.GetString(SaveType.UP_MASTER_THRESHOLD);
			if(sThreshold != sStoredThreshold)
			{
				Local.SetString(SaveType.UP_MASTER_THRESHOLD, sThreshold);
				if(m_UpToMasterObjTweenPosition != null)
				{
					m_UpToMasterObjTweenPosition.PlayForward();
					Invoke("UpMaterObjBack", LGCtrl.s_monoRef.ShowUpMasterHintTime);
				}
			}
		}

		public void Off()
		{
			if(m_isShowing == true)
			{
				MoveOut();
			}
		}

		public void MoveIn()
		{
			// PlayReverse slides the panel in; MoveOut uses PlayForward to slide it out.
			m_PreRacingPanelTweenPosition.PlayReverse();
			m_isShowing = true;
		}
			
		public void MoveOut()
		{
			m_PreRacingPanelTweenPosition.PlayForward();
			m_isShowing = false;
		}

        public void UpdateUI()
        {
            SetPrizeType(LGCtrl.s_monoRef.LGLevel);
            SetPrizeLabel();
            // The upgrade button appears only at ELITE level.
            SetUpgradeBtnActive(LGCtrl.s_monoRef.LGLevel == LGLevel.ELITE);
        }

		void UpMaterObjBack()
		{
			if(m_UpToMasterObjTweenPosition != null)
			{
				m_UpToMasterObjTweenPosition.PlayReverse();
			}
		}

		void SetPrizeLabel()
		{
			// Each prize animation lasts the rank update interval plus five seconds. Index 0 of
			// the prize array is the master prize and index 1 is the elite prize.
			float _fPrizeAnimationTime = LGCtrl.s_monoRef.UpdateRankTimeDuring;
			m_ElitePrizeAnimation.SetAnimationTime(_fPrizeAnimationTime + 5);
			m_MasterPrizeAnimation.SetAnimationTime(_fPrizeAnimationTime + 5);
			if(m_isPrizeNeedInit == true)
			{
                m_isPrizeNeedInit = false;

                // Example: a master prize of 10000 counts up from 9000 to 10000.
                SetNumberAnimation(m_MasterPrizeAnimation, LGCtrl.s_monoRef.LevelPrizeAry[0] * 0.9, LGCtrl.s_monoRef.LevelPrizeAry[0]);
                SetNumberAnimation(m_ElitePrizeAnimation, LGCtrl.s_monoRef.LevelPrizeAry[1] * 0.9, LGCtrl.s_monoRef.LevelPrizeAry[1]);
			}
			else
			{
                // Animates from whatever value the counter holds now to the new prize.
                SetNumberAnimation(m_MasterPrizeAnimation, LGCtrl.s_monoRef.LevelPrizeAry[0]);
                SetNumberAnimation(m_ElitePrizeAnimation, LGCtrl.s_monoRef.LevelPrizeAry[1]); 
			}		
		}

		void SetPrizeType(LGLevel _PrizeLevel)
		{
			switch(_PrizeLevel)
			{
			// Elite shows the master sprite with the arrow at y 60, and master shows the elite
			// sprite with the arrow at y 135; other levels leave both unchanged.
			case LGLevel.ELITE:
				{
                    // master help elite get highr prize
					m_ElitePrizeSprite.enabled = false;
					m_MasterPrizeSprite.enabled = true;
					m_Arrow.localPosition = new Vector3(82f, 60f);
				}
				break;
			
            case LGLevel.MASTER:
				{
					m_ElitePrizeSprite.enabled = true;
					m_MasterPrizeSprite.enabled = false;
					m_Arrow.localPosition = new Vector3(82f, 135f);
				}
				break;
			}
		}

		void SetNumberAnimation(NumberAnimationCurve _AnimationCurve, double _dTargetValue)
		{
			_AnimationCurve.Play(_dTargetValue);
		}

		void SetNumberAnimation(NumberAnimationCurve _AnimationCurve, double _dFromValue, double _dTargetValue)
		{
			_AnimationCurve.Play(_dFromValue, _dTargetValue);
		}
			

		void SetLabelText(UILabel _Label, string _sText)
		{
			_Label.text = _sText;
		}

		void SetUpgradeBtnActive(bool _isActive)
		{
			// SetActive is called only when the visible state differs.
			if(m_UpgradeBtnObj.gameObject.activeInHierarchy != _isActive)
			{
				m_UpgradeBtnObj.gameObject.SetActive(_isActive);
			}
		}

        public void ClickUpgradeBtn()
        {
    
        }

		public void ClickAboutLeagueBtn()
		{

		}
	}
    
}
