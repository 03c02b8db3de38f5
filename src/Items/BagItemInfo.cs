/*
 * Drives the bag panel that shows one selected item, lets the player pick a use count and spend
 * it, and shows fragment progress for fragment items. Start shows a placeholder until SetData
 * receives an ItemInfo, which fills the labels, icon and level background and decides which
 * controls are active. Holding a count button runs a repeating coroutine that speeds up over time;
 * UpdateItemUseNum sends each step to the normal or fragment clamp, and both share
 * m_iNowItemUseNum. ClickCostBtn spends that count through GameItemManager, and the reply reloads
 * the bag. Fragment items also raise static events carrying the gem and amount values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Items
{
	public class BagItemInfo : MonoBehaviour
	{
		[Header("【Object References】")]
		public GameObject[] m_BackgroundGO;
		public MultLangBehaviour m_Title;
		public MultLangBehaviour m_Info;

		public ItemObjCtrl m_ItemIcon;

		public UIButton m_CostButton;
		public UILabel m_ItemUseNumLabel;
		public UIButton[] m_ItemUseNumCtrlBtn;

		public FragmentArea m_FragmentArea;
		public FragmentBar m_FragmentBar;

		private ItemInfo m_ItemInfo;
		private Coroutine RecoveryCostButtonCoroutine;
        private Coroutine m_CardCalculateCor;
        /// <summary>
        /// Number of items to spend or fragments to combine; reset to 1 on every SetData.
        /// </summary>
        private int m_iNowItemUseNum = 1;
		/// <summary>
		/// Fragments needed per combine, parsed from ParamAry[0]; 0 if parsing fails.
		/// </summary>
		private int m_iFragmetNeedVal;
		/// <summary>
		/// Gem value per combine, parsed from ParamAry[1]; 0 if parsing fails.
		/// </summary>
		private int m_iFragmetNeedGem;

		/// <summary>
		/// Raised with the current combine count and the per-combine gem value each time the
		/// fragment count changes.
		/// </summary>
		public static Action<int, int> OnFragmentNeedGemVal;
		/// <summary>
		/// Raised from SetData with the fragment item's ID, its needed amount and its title.
		/// </summary>
		public static Action<string, int, string> OnChangeFragmentItem;

		/// <summary>
		/// Shows the C-level background and placeholder labels, and keeps the cost button disabled
		/// until SetData supplies an item.
		/// </summary>
		private void Start()
		{
			Level _CurrentLevel = Level.CLevel;
			for (int i = 0; i < m_BackgroundGO.Length; ++i)
			{
				if (i == (int)_CurrentLevel)
				{
					m_BackgroundGO[i].SetActive(true);
				}
				else
				{
					m_BackgroundGO[i].SetActive(false);
				}
			}
			m_Title.SetLabelString("Title", "-");
			m_Info.SetLabelString("Info", "-");
			m_ItemIcon.ResetItem();
			m_CostButton.isEnabled = false;
		}

		public void SetData(ItemInfo _iteminfo)
		{
			m_ItemInfo = _iteminfo;
			Level _level = _iteminfo.m_DynamicData.Level;
			// Items with no level use the C-level background and title letter.
			if (_level == Level.None)
			{
				_level = Level.CLevel;
			}
			for (int i = 0; i < m_BackgroundGO.Length; ++i)
			{
				if (i == (int)_level)
				{
					m_BackgroundGO[i].SetActive(true);
				}
				else
				{
					m_BackgroundGO[i].SetActive(false);
				}
			}
			// The static title is a format string whose {0} receives the level letter, such as "S"
			// for SLevel.
			string _Title = string.Format(_iteminfo.m_StaticData.Title, GetLevelCharByLevel(_level));
			m_Title.SetLabelString("Title", _Title);

			string _Info;
			// Only the first parameter is inserted into the info text; with no parameters the text
			// is used as written.
			if (_iteminfo.m_DynamicData.ParamAry.Length != 0)
			{
				_Info = string.Format(_iteminfo.m_StaticData.Info, _iteminfo.m_DynamicData.ParamAry[0]);
			}
			else
			{
				_Info = _iteminfo.m_StaticData.Info;
			}
			m_Info.SetLabelString("Info", _Info);
			m_ItemIcon.SetItem(_iteminfo.m_StaticData, _iteminfo.m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing, false, null, true);

			if (_iteminfo.m_DynamicData.Category == Category.Fragment)
			{
				m_CostButton.gameObject.SetActive(false);
				if (!m_FragmentArea.gameObject.activeInHierarchy)
				{
					m_FragmentArea.gameObject.SetActive(true);
				}

				if (!int.TryParse(_iteminfo.m_DynamicData.ParamAry[0], out m_iFragmetNeedVal))
				{
					m_iFragmetNeedVal = 0;
				}
				if (!int.TryParse(_iteminfo.m_DynamicData.ParamAry[1], out m_iFragmetNeedGem))
				{
					m_iFragmetNeedGem = 0;
				}

				// Starting from 0 lets FragmentItemNumb(1) land on 1, update the bar for one
				// combine and raise OnFragmentNeedGemVal.
				m_iNowItemUseNum = 0;
				FragmentItemNumb(1);
				m_FragmentBar.SetBarProgress(m_ItemInfo.m_DynamicData.Amount, m_iFragmetNeedVal);

				OnChangeFragmentItem?.Invoke(m_ItemInfo.m_DynamicData.ID, m_iFragmetNeedVal, m_ItemInfo.m_StaticData.Title);
			}
			else
			{
				m_CostButton.gameObject.SetActive(true);
				if (m_FragmentArea.gameObject.activeInHierarchy)
				{
					m_FragmentArea.gameObject.SetActive(false);
				}
			}

			// Items whose static name is "Unknown" cannot be spent.
			if (_iteminfo.m_StaticData.Name == "Unknown")
			{
				m_CostButton.isEnabled = false;
			}
			else
			{
				m_CostButton.isEnabled = true;
			}

            m_iNowItemUseNum = 1;
            m_ItemUseNumLabel.text = m_iNowItemUseNum.ToString();
            for (int i = 0; i < m_ItemUseNumCtrlBtn.Length; i++)
            {
                UIButton _btn = m_ItemUseNumCtrlBtn[i];
                // Count buttons work only for slots, fragments, mystery boxes, or an uncategorised
                // item named "SB_Extra".
                if (m_ItemInfo.m_DynamicData.Category == Category.Slots ||
                    m_ItemInfo.m_DynamicData.Category == Category.Fragment ||
                    m_ItemInfo.m_DynamicData.Category == Category.MysteryBox ||
                    (m_ItemInfo.m_DynamicData.Category == Category.None && m_ItemInfo.m_sItemName == "SB_Extra"))
                {
                    _btn.isEnabled = true;
                }
                else
                {
                    _btn.isEnabled = false;
                }
            }
		}

		private string GetLevelCharByLevel(Level _level)
		{
			switch (_level)
			{
				case Level.SSLevel:
					return "SS";
				case Level.SLevel:
					return "S";
				case Level.ALevel:
					return "A";
				case Level.BLevel:
					return "B";
				case Level.CLevel:
					return "C";
				default:
					return string.Empty;
			}
		}


		#region CostButton
		/// <summary>
		/// Disables the button at once so the cost request cannot be sent twice, then restarts the
		/// one-second re-enable timer.
		/// </summary>
		public void ClickCostBtn()
		{
			m_CostButton.isEnabled = false;
			GameItemManager.Instance.CostItem(m_ItemInfo, CostItemCallback, m_iNowItemUseNum);
            if (RecoveryCostButtonCoroutine != null)
            {
                StopCoroutine(RecoveryCostButtonCoroutine);
            }
			RecoveryCostButtonCoroutine = StartCoroutine(RecoveryButtonEnable());
		}
		private IEnumerator RecoveryButtonEnable()
		{
			yield return new WaitForSeconds(1);
			// Only activity-coin and Monopoly items get the button back here; other categories
			// stay disabled until SetData runs again.
			if (m_ItemInfo.m_DynamicData.Category == Category.ActivityCoin ||
				m_ItemInfo.m_DynamicData.Category == Category.Monopoly)
			{
				m_CostButton.isEnabled = true;
			}
		}
		public void CostItemCallback(JSON jsonData)
		{
			if (BagItemsManager.Instance != null)
			{
				BagItemsManager.Instance.ReloadBagItem();
			}
		}
        #endregion



        #region CalculateCard
        public void IncreaseCard()
        {
            StopCardCalculateCor();
            m_CardCalculateCor = StartCoroutine(CardCalculateCor(1));
        }
        public void DecreaseCard()
        {
            StopCardCalculateCor();
            m_CardCalculateCor = StartCoroutine(CardCalculateCor(-1));
        }
        public void CardCalculateBtnRelease()
        {
            StopCardCalculateCor();
        }
        private void StopCardCalculateCor()
        {
            if (m_CardCalculateCor != null)
            {
                StopCoroutine(m_CardCalculateCor);
            }
        }
        /// <summary>
        /// _fTimer adds up the requested waits rather than real time. The first step waits 0.5, and
        /// later steps wait 0.05. From a timer of 1.5, which is about 20 fast steps, each step
        /// moves by 2; past 2.5 it moves by 10. The loop runs until StopCardCalculateCor stops it.
        /// </summary>
        private IEnumerator CardCalculateCor(int _iForceNum)
        {
            WaitForSeconds _WaitFor005Seconds = new WaitForSeconds(0.05f);
            WaitForSeconds _WaitFor05Seconds = new WaitForSeconds(0.5f);
            WaitForSeconds _WaitForSeconds = null;

            bool _isUpdate = true;
            float _fTimer = 0;
            int _iValue = 0;
            while (_isUpdate)
            {
                if (_fTimer < 0.5f)
                {
                    _WaitForSeconds = _WaitFor05Seconds;
                    _fTimer += 0.5f;
                }
                else
                {
                    _WaitForSeconds = _WaitFor005Seconds;
                    _fTimer += 0.05f;
                }
                if (_fTimer < 1.5f)
                {
                    _iValue = _iForceNum;
                }
                else if (_fTimer >= 1.5f && _fTimer < 2.5f)
                {
                    _iValue = _iForceNum * 2;
                }
                else if (_fTimer > 2.5f)
                {
                    _iValue = _iForceNum * 10;
                }
                UpdateItemUseNum(_iValue);

                yield return _WaitForSeconds;
            }
        }
        private void UpdateItemUseNum(int _iValue)
        {
            if (m_ItemInfo.m_DynamicData.Category == Category.Fragment)
            {
                FragmentItemNumb(_iValue);
            }
            else
            {
                NormalItemNumb(_iValue);
            }
		}
        /// <summary>
        /// Keeps the count between 1 and 100, and never above the owned Amount. "SB_Extra" is also
        /// capped at 10: with Amount 3, a +10 step from 1 gives 11, then Math.Min(10, 3) leaves 3.
        /// </summary>
        private void NormalItemNumb(int _iValue)
        {
			m_iNowItemUseNum += _iValue;
            m_iNowItemUseNum = m_iNowItemUseNum >= 100 ? 100 : m_iNowItemUseNum;
			if (m_iNowItemUseNum < 1)
            {
                m_iNowItemUseNum = 1;
            }
			else if (m_ItemInfo.m_sItemName == "SB_Extra")
			{
				if (m_iNowItemUseNum > m_ItemInfo.m_DynamicData.Amount && m_iNowItemUseNum <= 10)
				{
					m_iNowItemUseNum = m_ItemInfo.m_DynamicData.Amount;
				}
				else if (m_iNowItemUseNum >= 10)
				{
					m_iNowItemUseNum = Math.Min(10, m_ItemInfo.m_DynamicData.Amount);
				}
			}
			else
			{
				if (m_iNowItemUseNum > m_ItemInfo.m_DynamicData.Amount && m_iNowItemUseNum <= 100)
				{
					m_iNowItemUseNum = m_ItemInfo.m_DynamicData.Amount;
				}
				else if (m_iNowItemUseNum >= 100)
				{
					m_iNowItemUseNum = 100;
				}
			}
			m_ItemUseNumLabel.text = m_iNowItemUseNum.ToString();
		}
		/// <summary>
		/// Fragment combines are kept between 1 and 10, whatever the owned amount.
		/// </summary>
		private void FragmentItemNumb(int _iValue)
		{
			m_iNowItemUseNum += _iValue;
			m_iNowItemUseNum = m_iNowItemUseNum >= 10 ? 10 : m_iNowItemUseNum;
			if (m_iNowItemUseNum < 1)
			{
				m_iNowItemUseNum = 1;
			}
			else if (m_iNowItemUseNum >= 10)
			{
				m_iNowItemUseNum = 10;
			}
			m_ItemUseNumLabel.text = m_iNowItemUseNum.ToString();

			// The bar compares the owned fragments with the total needed for the chosen number of
			// combines, for example 3 combines × 20 = 60.
			m_FragmentBar.SetBarProgress(m_ItemInfo.m_DynamicData.Amount, m_iNowItemUseNum * m_iFragmetNeedVal);
			OnFragmentNeedGemVal?.Invoke(m_iNowItemUseNum, m_iFragmetNeedGem);
        }
        #endregion
    }
}
