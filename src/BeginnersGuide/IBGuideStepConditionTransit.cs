/*
 * Multi-way step base whose DoBeforeTransit maps the index given to Transit onto
 * m_NextStepConditionList.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeginnersGuide 
{
	/// <summary>
	/// 設定顯示訊息的狀態群組
	/// </summary>	
	public abstract class IBGuideStepConditionTransit : IBGuideStep
	{
		/// <summary>
		/// 指定區塊跳轉狀態
		/// </summary>
		public List<IBGuideStep> m_NextStepConditionList = new List<IBGuideStep>();
		
		protected override void DoBeforeTransit()
		{
            // A negative index, such as the default -1, keeps the current next step; Transit(1)
            // picks the list's second entry.
            if (m_conditionStep >= 0)
            {
                m_TransitionNextState = m_NextStepConditionList[m_conditionStep];
            }
		}
	}
}
