/*
 * Shows up to two timed buff icons and their labels in a grid, driven by server timestamps.
 * SetData ignores a repeat of the same pair. Otherwise it shows both icons, starts both countdowns
 * and, if none is running, a coroutine that alternates the two label tweens every three seconds.
 * When a countdown ends, its callback hides that icon, stops the alternation and resets the other
 * label to a fixed single layout. IsShowBuffEffect hides the whole object once both icons are
 * gone.
 */
using UnityEngine;

public class SpecialBonusBuff : MonoBehaviour
{
public	UIGrid		m_UIGrid;
public	GameObject	m_SpeedUpGO;
public	GameObject	m_DoubleUpGO;
public	TweenAlpha	m_SpeedUpTWA;
public	TweenAlpha	m_DoubleUpTWA;
public	CountDownTimer	m_SpeedUpCDT;
public	CountDownTimer	m_DoubleUpCDT;
		double	m_dSpeedUpTimestamp;
		double	m_dDoubleUpTimestamp;
		/// <summary>
		/// Handle of the TextSwitching coroutine; null means it is not running, and the time-up
		/// handlers null it when they stop it.
		/// </summary>
		Coroutine	m_TextSwitchCoroutine	=	null;
		/// <summary>
		/// Local x given to the remaining label once only one buff is left; TextSwitching moves
		/// both labels back to 0.
		/// </summary>
		float	m_fSingleAlignPosX	=	-40f;

	
	void Awake()
	{
		UISprite	us_SpeedUp	=	m_SpeedUpGO.GetComponent<UISprite>();
		UISprite	us_DoubleUp	=	m_DoubleUpGO.GetComponent<UISprite>();

		LoadBuffIcon(us_SpeedUp, "SB_SpeedUp");
		LoadBuffIcon(us_DoubleUp, "SB_Double");
	}

	void LoadBuffIcon(UISprite _targetSprite, string _buffItemName)
	{
		Items.ItemInfoStatic	itemInfo	=	Items.BagItemsManager.Instance.GetItemInfo(_buffItemName);
		// If the item info is missing, the sprite keeps its current atlas and name.
		if (itemInfo == null)
			return;

		string	textureName	=	itemInfo.BuffTextureName;
		UIAtlas	targetAtlas	=	BundleCtrl.Instance.GetUIAtlas(textureName);
		_targetSprite.atlas		=	targetAtlas;
		_targetSprite.spriteName	=	itemInfo.BuffSpriteName;
	}

	public void SetData(JSON _data)
	{
		double	t_dSpeedUp	=	_data.ToDouble("sp_buff_speed_up");
		double	t_dDoubleUp	=	_data.ToDouble("sp_buff_double_coin");

		// The same pair as last time changes nothing, so repeated updates leave the running
		// countdowns alone.
		if (t_dSpeedUp == m_dSpeedUpTimestamp && t_dDoubleUp == m_dDoubleUpTimestamp)
			return;

		m_dSpeedUpTimestamp	=	t_dSpeedUp;
		m_dDoubleUpTimestamp	=	t_dDoubleUp;

		// The pair is stored first. If both values are at or below zero, the method returns
		// without hiding anything, leaving the object as it was.
		if (m_dSpeedUpTimestamp > 0 ||
			m_dDoubleUpTimestamp > 0)
		{
			gameObject.SetActive(true);
		}
		else
			return;

		// Both icons are shown whenever either timestamp is positive.
		m_SpeedUpGO.SetActive(true);
		m_DoubleUpGO.SetActive(true);
		m_UIGrid.Reposition();

		m_SpeedUpTWA.gameObject.SetActive(true);
		m_DoubleUpTWA.gameObject.SetActive(true);

		m_SpeedUpCDT.SetTargetTimestamp(m_dSpeedUpTimestamp, SpeedUpTimeUp);
		m_DoubleUpCDT.SetTargetTimestamp(m_dDoubleUpTimestamp, DoubleUpTimeUp);

		m_SpeedUpCDT.StartCounting();
		m_DoubleUpCDT.StartCounting();

		// Started only when not already running, so a later update keeps the current alternation.
		if (m_TextSwitchCoroutine == null)
			m_TextSwitchCoroutine	=	StartCoroutine(TextSwitching());
	}

	void SpeedUpTimeUp()
	{
		m_SpeedUpGO.SetActive(false);
		m_SpeedUpTWA.gameObject.SetActive(false);
		m_UIGrid.Reposition();
		IsShowBuffEffect();

		// Runs only while the alternation runs. The double-up tween is stopped at its start, and
		// its labels are turned white, moved to the single x, set back to scale 1 and their grids
		// resized. This undoes the 0.8 scaling that TextSwitching applies for PS and JA.
		if (m_TextSwitchCoroutine != null)
		{
			UILabel[]	t_speedUpTextLabels		=	m_DoubleUpTWA.GetComponentsInChildren<UILabel>();
			UIWidgetGrid[]	t_widgetGrids			=	m_DoubleUpTWA.GetComponentsInChildren<UIWidgetGrid>();
			StopCoroutine(m_TextSwitchCoroutine);
			m_TextSwitchCoroutine	=	null;
			m_DoubleUpTWA.ResetToBeginning();
			m_DoubleUpTWA.enabled	=	false;
			 
			for (int i_textID = 0; i_textID < t_speedUpTextLabels.Length; ++i_textID)
			{
				t_speedUpTextLabels[i_textID].color	=	Color.white;
			}
			
			Vector3	t_singleAlignLocalPosition	=	m_DoubleUpTWA.transform.localPosition;	//	設置單行文字
			t_singleAlignLocalPosition.x			=	m_fSingleAlignPosX;
			m_DoubleUpTWA.transform.localPosition	=	t_singleAlignLocalPosition;
			
			for (int i_textID = 0; i_textID < t_speedUpTextLabels.Length; ++i_textID)	//	設置文字大小
			{
				t_speedUpTextLabels[i_textID].transform.localScale	=	Vector3.one;
			}
			for (int i_wiIndex = 0; i_wiIndex < t_widgetGrids.Length; i_wiIndex++)
			{
				t_widgetGrids[i_wiIndex].InitSize();
			}
		}
	}

	void DoubleUpTimeUp()
	{
		m_DoubleUpGO.SetActive(false);
		m_DoubleUpTWA.gameObject.SetActive(false);
		m_UIGrid.Reposition();
		IsShowBuffEffect();

		// Mirrors SpeedUpTimeUp for the speed-up labels, but without the scale and grid reset.
		if (m_TextSwitchCoroutine != null)
		{
			UILabel[]	t_doubleUpTextLabels	=	m_SpeedUpTWA.GetComponentsInChildren<UILabel>();
			StopCoroutine(m_TextSwitchCoroutine);
			m_TextSwitchCoroutine	=	null;
			m_SpeedUpTWA.ResetToBeginning();
			m_SpeedUpTWA.enabled	=	false;
			Debug.Log("SpeedUp Tween Alpha Sample = 0", Debug.PrintLevel.all);

			for (int i_textID = 0; i_textID < t_doubleUpTextLabels.Length; ++i_textID)
			{
				t_doubleUpTextLabels[i_textID].color	=	Color.white;
			}
			
			Vector3	t_singleAlignLocalPosition	=	m_SpeedUpTWA.transform.localPosition;
			t_singleAlignLocalPosition.x		=	m_fSingleAlignPosX;
			m_SpeedUpTWA.transform.localPosition	=	t_singleAlignLocalPosition;
		}
	}

	void IsShowBuffEffect()
	{
		// Hides the whole object only after both icons are inactive.
		if (m_SpeedUpGO.activeSelf == false &&
			m_DoubleUpGO.activeSelf == false)
		{
			gameObject.SetActive(false);
		}
	}

	System.Collections.IEnumerator TextSwitching()
	{
		m_SpeedUpTWA.enabled	=	true;
		m_DoubleUpTWA.enabled	=	true;

		m_SpeedUpTWA.ResetToBeginning();
		m_DoubleUpTWA.ResetToBeginning();

		// Both labels start at x 0 while both buffs are shown.
		Vector3	lp	=	m_SpeedUpTWA.transform.localPosition;
		lp.x		=	0.0f;
		m_SpeedUpTWA.transform.localPosition	=	lp;
		lp			=	m_DoubleUpTWA.transform.localPosition;
		lp.x		=	0.0f;
		m_DoubleUpTWA.transform.localPosition	=	lp;
		var	mb	=	m_DoubleUpTWA.GetComponent<MultLangBehaviour>();
		if (MultLang.NowLangType == MultLang.LangType.PS || MultLang.NowLangType == MultLang.LangType.JA)
		{
			// The grid is taken from m_ObjList at the index of the current language value.
			GameObject	wiGrid	=	mb.m_ObjList[(int)MultLang.NowLangType];
			UILabel[] labels		=	wiGrid.GetComponentsInChildren<UILabel>();
			for (int i_index = 0; i_index < labels.Length; i_index++)
			{
				Vector3	t_scale	=	labels[i_index].transform.localScale;
				t_scale.x			=	0.8f;
				labels[i_index].transform.localScale = t_scale;
			}
			wiGrid.GetComponent<UIWidgetGrid>().InitSize();
		}

		bool	_isReverse	=	true;
		// The loop ends once either icon is inactive. Each pass swaps which tween plays forward
		// and then waits 3 s.
		while (m_SpeedUpGO.activeSelf && m_DoubleUpGO.activeSelf)
		{
			if (_isReverse)
			{
				m_SpeedUpTWA.PlayForward();
				m_DoubleUpTWA.PlayReverse();
			}
			else
			{
				m_SpeedUpTWA.PlayReverse();
				m_DoubleUpTWA.PlayForward();
			}
			_isReverse	=	!_isReverse;
			yield return new WaitForSeconds(3f);
		}
	}
}
