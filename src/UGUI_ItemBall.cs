/*
 * Drives the display of one laser item ball. SetMultiData picks the multiplier, background and VIP
 * sprites; Show and OnBallEnd switch the ball and its background panel on and off. Animator events
 * are forwarded to static actions, which are shared by every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UGUI_ItemBall : MonoBehaviour
{
	//雷射球雷射背板。color:203 203 203 ignor:true
	public GameObject m_gBGPanel;
	//雷射 背景球
	public Image[] m_iBallBG;
	//雷射 球 內中 賠率
	public Image m_iBallMulti;
	//Vip 寶石圖片
	public Image m_iVipGem;
	//雷射動畫控制器 
	[SerializeField]private Animator m_Animator;
	//bet 賠率
	[SerializeField]private List<float> m_lMultiMap;
	//bet 賠率 圖片
	[SerializeField]private List<Sprite> m_lSpriteMap;
	//bet 閃電球 圖片
	[SerializeField]private List<Sprite> m_lBGBallMap;
	//Vip 寶石icon
	[SerializeField]private List<Sprite> m_lVipGemMap;

	/// <summary>
	/// These are static, so an animation event on any ball reaches every subscriber; listeners must
	/// remove their own handlers.
	/// </summary>
	public static Action ItemFlyEndEvent;
	public static Action ItemFlyUpEvent;
	public static Action ItemFlyDownEvent;

	//共用 吾用
	public void SetMultiData(float numb, int Vip)
	{
		//綻放球賠率更換
		int iIdx = m_lMultiMap.IndexOf(numb);
		// The multiplier is matched by exact float equality; with no match, the previous sprite
		// stays.
		if(iIdx != -1 && m_lSpriteMap.Count > iIdx)
		{
			m_iBallMulti.sprite = m_lSpriteMap[iIdx];
			m_iBallMulti.SetNativeSize();
		}

		// The background is chosen by the number of decimal digits: 2 gives "2" and index 0, 1.5
		// gives index 1, 0.25 gives index 2. Invariant culture keeps the separator as '.'.
		string[] strTemp = numb.ToString(System.Globalization.CultureInfo.InvariantCulture).Split(new char[]{'.'});
		if(strTemp.Length <= 1)
		{
			for(int i = 0 ;i < m_iBallBG.Length ; i++)
			{
				m_iBallBG[i].sprite = m_lBGBallMap[0];
				m_iBallBG[i].SetNativeSize();
			}
		}
		else
		{
			for(int i = 0 ;i < m_iBallBG.Length ; i++)
			{
				m_iBallBG[i].sprite = m_lBGBallMap[strTemp[1].Length];
				m_iBallBG[i].SetNativeSize();
			}
		}

		//Vip 寶石圖片set
		m_iVipGem.sprite = m_lVipGemMap[Vip - 1];
		m_iVipGem.SetNativeSize();
	}

	public void Show()
	{
		// The ball may have been hidden mid-flight, so it is reactivated first.
		if(!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(true);
			//存在有隱藏的可能性 如球一顆一顆飛到指定洞裡
		}
		if(m_gBGPanel != null && !m_gBGPanel.activeInHierarchy)
		{
			m_gBGPanel.SetActive(true);
		}
	}

	//Award 球動畫事件 以下為轉球到中獎道具的行為
	public void ShowAward()
	{
		// The trigger name must match a parameter in the animator.
		m_Animator.SetTrigger("ShowAward");
	}

	//育兒器沒有，氣泡有(起始位 練射進來) 
	public void OnBallFlyEvent()
	{
		if(ItemFlyUpEvent != null)
		{
			ItemFlyUpEvent();
		}
	}

	//其他沒有 育兒器有(移動到道具那) 
	public void OnBallMoveDownEvent()
	{
		if(ItemFlyDownEvent != null)
		{
			ItemFlyDownEvent();
		}
	}

	//Award 球動畫事件 以下為轉球到中獎道具的行為
	public void OnAwardEndEvent()
	{
		if(ItemFlyEndEvent != null)
		{
			ItemFlyEndEvent();
		}
	}

	//共用 吾用
	public void OnBallEnd()
	{
		// Reverses Show by hiding both the ball and its panel.
		if(gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
		}
		if(m_gBGPanel != null && m_gBGPanel.activeInHierarchy)
		{
			m_gBGPanel.SetActive(false);
		}
	}
}
