/*
 * Card layout that fills its number groups from a "result" array and drives their bingo marks.
 * ReceiveNumberData must run first: it records which groups won, and ShowBingo, HideBingo and the
 * animation coroutine act only on those indexes. Each public bingo call stops a running staggered
 * sequence first, so it does not keep going alongside the new call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ScratchLottory
{
	public class ScratchCardType1 : ScratchCardTypeBase
	{
		[SerializeField]
		private ScratchCardNumberGroup[] m_ScratchCardNumberGroupAry;
		private Coroutine m_ShowBingoAnimaCoroutine;

		private float m_fBingoAnimaGapDelayTime = 0.5f;
		
		private List<int> m_iBingoIndexAry = new List<int>();

		public override void ReceiveNumberData (JSON _DataJson)
		{
			try {
				// Clearing first keeps wins from earlier data from carrying over.
				m_iBingoIndexAry.Clear();

				JSON[] InfoJsonAry = _DataJson.ToArray<JSON>("result");

				for(int i = 0 ; i < m_ScratchCardNumberGroupAry.Length ; i++)
				{
					m_ScratchCardNumberGroupAry[i].RandomPos();
					// Each entry uses string keys: "0" is the number text, "1" the prize text and
					// "2" whether the group won.
					m_ScratchCardNumberGroupAry[i].SetNumber(InfoJsonAry[i].ToString("0"));
					m_ScratchCardNumberGroupAry[i].SetPrize(InfoJsonAry[i].ToString("1"));
					
					if(InfoJsonAry[i].ToBoolean("2"))
						m_iBingoIndexAry.Add(i);
				}
			} catch (System.Exception) {
			}


		}
		
		public override void ShowBingo ()
		{
			if (m_ShowBingoAnimaCoroutine != null) {
				StopCoroutine(m_ShowBingoAnimaCoroutine);
			}
			
			for (int i = 0; i < m_iBingoIndexAry.Count; i++) {
				m_ScratchCardNumberGroupAry[m_iBingoIndexAry[i]].ShowBingo(true);
			}
		}
		
		public override void ShowBingoAnima (System.Action _CallBack = null)
		{
			if (m_ShowBingoAnimaCoroutine != null) {
				StopCoroutine(m_ShowBingoAnimaCoroutine);
			}
			
			m_ShowBingoAnimaCoroutine = StartCoroutine(ShowBingoAnimaCoroutine(_CallBack));
		}
		
		public override void HideBingo()
		{
			if (m_ShowBingoAnimaCoroutine != null) {
				StopCoroutine(m_ShowBingoAnimaCoroutine);
			}
			
			for (int i = 0; i < m_iBingoIndexAry.Count; i++) {
				m_ScratchCardNumberGroupAry[m_iBingoIndexAry[i]].ShowBingo(false);
			}
		}

		IEnumerator ShowBingoAnimaCoroutine(System.Action _CallBack = null)
		{
			for (int i = 0; i < m_iBingoIndexAry.Count; ++i) 
			{
				m_ScratchCardNumberGroupAry[m_iBingoIndexAry[i]].ShowBingoAnima();

				SLCtrl.Instance.AudioManager.PlaySound(12);
				
				// Groups light up one at a time, 0.5 seconds apart, each with a sound; e.g. three
				// wins take 1.5 seconds before the callback runs.
				yield return new WaitForSeconds(m_fBingoAnimaGapDelayTime);
			}
			
			if(_CallBack != null)
			{
				_CallBack();
			}
		}
	}
}
