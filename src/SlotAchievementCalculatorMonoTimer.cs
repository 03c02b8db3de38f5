/*
 * Drives the calculator's periodic sync and save. On start it copies both intervals from ArgsCtrl
 * into the shared singleton, then calls the two countdown methods once per second through
 * InvokeRepeating by name. This happens only if goals are already tracked; with an empty list at
 * start, this component never ticks. On destroy the list is saved and cleared, then both repeats
 * are cancelled.
 */
using UnityEngine;

public class SlotAchievementCalculatorMonoTimer : MonoBehaviour
{
	private SlotAchievementCalculator m_Calculator	= SlotAchievementCalculator.Instance;
	
	/// <summary>
	/// Invoke的Function type
	/// </summary>
	private enum InvokeFunction
	{
		TimeCounterSync,
		TimeCounterSave
	}
	
	/// <summary>
	/// Start this instance.
	/// 判斷Update的
	/// </summary>
	private void Start()
	{
		m_Calculator.SyneRate		= ArgsCtrl.Instance.m_iAchievementUpdateRate;
		m_Calculator.SyneTimer		= ArgsCtrl.Instance.m_iAchievementUpdateRate;
		m_Calculator.SaveRate		= ArgsCtrl.Instance.m_iAchievementSaveRate;
		m_Calculator.SaveTimer		= ArgsCtrl.Instance.m_iAchievementSaveRate;

		if( m_Calculator != null && m_Calculator.SlotAchievementDataList != null && m_Calculator.SlotAchievementDataList.Count > 0 )
		{
			// InvokeRepeating finds methods by name, so the enum members must match the method
			// names exactly.
			InvokeRepeating(InvokeFunction.TimeCounterSync.ToString(),1,1);
			InvokeRepeating(InvokeFunction.TimeCounterSave.ToString(),1,1);
		}
	}
	
	/// <summary>
	/// Repeating Function TimeCounterSync
	/// 重複之Function為 TimeCounterSync()
	/// </summary>
	private void TimeCounterSync()
	{
		// With a rate of 120, the sync fires on the 120th tick. SendSyncAllAchievementData then
		// resets the timer to the rate.
		m_Calculator.SyneTimer --;
		if( m_Calculator.SyneTimer <= 0 )
		{
			m_Calculator.SendSyncAllAchievementData();
		}
	}
	
	/// <summary>
	/// Repeating Function TimeCounterSave
	/// 重複之Function為 TimeCounterSave()
	/// </summary>
	private void TimeCounterSave()
	{
		// Saving resets this timer inside SaveSlotAchievementDataToDevice, even when the list is
		// empty.
		m_Calculator.SaveTimer --;
		if( m_Calculator.SaveTimer <= 0 )
		{
			m_Calculator.SaveSlotAchievementDataToDevice();
		}
	}

	private void OnDestroy()
	{
		m_Calculator.SaveSlotAchievementDataToDevice(true);
		CancelInvoke( InvokeFunction.TimeCounterSync.ToString() );
		CancelInvoke( InvokeFunction.TimeCounterSave.ToString() );
	}
}
