/*
 * A popup that, on start, sorts its panel depth, blocks the screen behind it and plays its sound.
 * InitUI picks the recovery-success or failure text from the machine's static fever state.
 */
using UnityEngine;
using System;

public class RecoveryMessage : PopUpMessageBase 
{
	public UILabel m_MsgLabel;

	void Start()
	{
		SortPanelDepth();
		ShowBlackScreenBlock(true);
		StartSound();
	}

	public void InitUI(JSON json)
	{
		try
		{
			if( DragonCtrl.s_NowMachineFeverState == DragonCtrl.FeverState.FEVER_RECOVERY )
				MultLang.SetLabel(m_MsgLabel, Txt.RECOVERY_RECORD );
			else
				MultLang.SetLabel(m_MsgLabel, Txt.RECOVERY_FAIL );
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}
}
