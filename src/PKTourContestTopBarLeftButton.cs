/*
 * Widens a top-bar background from a one-button width to a two-button width, then reveals a finish
 * button and a tip, all once, after the public show flag is raised. Update polls that flag.
 * ShowFinishBtn starts one coroutine that runs three phases in turn: it shrinks the finish button
 * away, lerps the background width, then grows the button back in and lights its particle. After a
 * short delay the tip tween plays, and closeTip reverses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PKTourContestTopBarLeftButton : MonoBehaviour
{
	public GameObject 							m_FinishButtonGO;
	public UISprite								m_LeftButtonBG;
	public TweenScale							m_TipTS;
	
	public int 									m_fOneButtonWidth;
	public int 									m_fTwoButtonWidth;
	
	public float								m_fIntervalTime; 
	
	public GameObject							m_FinishButtonParticle;
	
	public bool 								m_bIsShowCallFinishButton;

	/// <summary>
	/// Set by ShowFinishBtn and never cleared, so the coroutine starts at most once; the width and
	/// grow phases read it to pick their targets.
	/// </summary>
	private bool								m_bIsShowFinishBtn;

	private float								m_fCountingTime;
	
	private bool								m_isCloseFinishBtn;
	
	public void Start()
	{
		m_bIsShowFinishBtn = false;
		m_FinishButtonGO.SetActive(false);
		
		m_TipTS.ResetToBeginning(true);
		
		m_isCloseFinishBtn = false;
		
		m_bIsShowCallFinishButton = false;
	}
	
	public void Update()
	{
		if(m_bIsShowCallFinishButton)
		{
			ShowFinishBtn();
		}
	}

	public void ShowFinishBtn()
	{
		if(!m_bIsShowFinishBtn)
		{
			StartCoroutine(LeftButtonBGAnima());
			// Set after StartCoroutine has already run the coroutine up to its first yield, so the
			// coroutine's opening check still sees false and the shrink phase runs.
			m_bIsShowFinishBtn =  true;
		}
	}
	
	IEnumerator LeftButtonBGAnima()
	{
		m_fCountingTime = 0.0f;
		if(!m_bIsShowFinishBtn)
		{
			while(true)
			{
				m_fCountingTime += Time.deltaTime;
				
				Vector3 curScale = new Vector3(1.0f, 1.0f, 1.0f);
				Vector3 tarScale = new Vector3(0.0f, 0.0f, 1.0f);
				
				m_FinishButtonGO.transform.localScale = Vector3.Lerp(curScale, tarScale, m_fCountingTime / m_fIntervalTime);
				// The magnitude test compares two constant vectors and is never below 0.01, so the
				// loop ends on the time test, once the counted time is within 0.01 of the interval
				// or past it.
				if(m_fCountingTime > m_fIntervalTime - 0.01f || (curScale - tarScale).magnitude < 0.01f)
				{
					m_FinishButtonGO.transform.localScale = tarScale;
					
					break;
				}
				
				yield return new WaitForFixedUpdate();
			}
		
			m_FinishButtonGO.SetActive(false);
		}
		
		m_fCountingTime = 0.0f;
		while(true)
		{
			m_fCountingTime += Time.deltaTime;
			
			int curWidth = m_LeftButtonBG.width;
			int tarWidth = m_bIsShowFinishBtn ? m_fTwoButtonWidth : m_fOneButtonWidth;
			
			// Lerps from the width read this step rather than a fixed start, so the change eases:
			// 200 toward 400 at t = 0.1 gives 220, and the next step starts from 220.
			m_LeftButtonBG.width = (int)Mathf.Lerp(curWidth, tarWidth, m_fCountingTime / m_fIntervalTime);
			if(Mathf.Abs(m_fIntervalTime - m_fCountingTime) < 0.01f || Mathf.Abs(curWidth - tarWidth) < 1.5f)
			{
				m_LeftButtonBG.width = tarWidth;
				
				break;
			}
			
			yield return new WaitForFixedUpdate();
		}
		
		m_fCountingTime = 0.0f;
		if(m_bIsShowFinishBtn)
		{
			m_FinishButtonGO.SetActive(true);
			
			Vector3 temp = m_FinishButtonGO.transform.localPosition;
			// The button spends one fixed step at full scale away from its place, then returns and
			// grows from zero.
			m_FinishButtonGO.transform.localPosition = new Vector3(-999f, -999f, 1.0f);
			m_FinishButtonGO.transform.localScale = Vector3.one;
			
			yield return new WaitForFixedUpdate();
			
			m_FinishButtonGO.transform.localPosition = temp;
			while(true)
			{
				m_fCountingTime += Time.deltaTime;
				
				Vector3 curScale = new Vector3(0.0f, 0.0f, 1.0f);
				Vector3 tarScale = new Vector3(1.0f, 1.0f, 1.0f);
				
				m_FinishButtonGO.transform.localScale = Vector3.Lerp(curScale, tarScale, m_fCountingTime / m_fIntervalTime);
				if(m_fCountingTime > m_fIntervalTime - 0.01f || (curScale - tarScale).magnitude < 0.01f)
				{
					m_FinishButtonGO.transform.localScale = tarScale;
					m_FinishButtonParticle.SetActive(true);
					
					break;
				}
				
				yield return new WaitForFixedUpdate();
			}
		}
		
		StartCoroutine(ShowTip());
	}
	
	IEnumerator ShowTip()
	{
		yield return new WaitForSeconds(0.25f);
		m_TipTS.ResetToBeginning(true);
		m_TipTS.PlayForward();
		yield return new WaitForSeconds(5.0f);
		closeTip();	
	}
	
	/// <summary>
	/// Acts once for the component's life, so later calls after the timed close do nothing.
	/// </summary>
	public void closeTip()
	{
		if(!m_isCloseFinishBtn)
		{
			m_isCloseFinishBtn = true;	
			m_TipTS.PlayReverse();
		}
	}
}
