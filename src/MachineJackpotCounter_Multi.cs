/*
 * Shows the grand, major and minor jackpot values of one machine in three labels, polling every
 * UPDATEUI_DELAY seconds. SetJackpotCounter stores the data and starts one loop, guarded by
 * m_isMultiUpdateCoin; OnDisable clears the flag so the loop ends at its next check. When all
 * three values are zero or below, the loop stops and CloseJackpot refreshes the machine's menu
 * icon before destroying the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*頂部四種jp*/
public class MachineJackpotCounter_Multi : MachineJackpotCounter_Base
{
	private const float UPDATEUI_DELAY = 0.025f;
	
	public UILabel m_GrandLabel = null;
	public UILabel m_MajorLabel = null;
	public UILabel m_MinorLabel = null;
	
	private bool m_isMultiUpdateCoin = false;

	private double dGetCoinGrand;
	private double dGetCoinMajor;
	private double dGetCoinMinor;

	void OnDisable()
	{
		m_isMultiUpdateCoin = false;
	}

	public override void SetJackpotCounter (MachineIconJPData vData)
	{
		if(vData == null)
			return;
		
		// Unlike the base SetJackpotCounter, this does not set m_type, since the keys below name
		// their tiers directly.
		SetJackpotData(vData);
		m_sGameID = vData.m_sMachineID;
		
		if(!m_isMultiUpdateCoin)
		{
			m_isMultiUpdateCoin = true;
			StartCoroutine( UpdateJpCoin( UPDATEUI_DELAY ));
		}
	}
	
	IEnumerator UpdateJpCoin( float _fDelayTime )
	{
		WaitForSeconds _Wait = new WaitForSeconds( _fDelayTime );
		// Keys are fixed at loop start; machine "7" gives "7_GRAND", "7_MAJOR" and "7_MINOR".
		string _sGrand = m_sGameID + "_" + JackpotType.GRAND;
		string _sMajor = m_sGameID + "_" + JackpotType.MAJOR;
		string _sMinor = m_sGameID + "_" + JackpotType.MINOR;
		while(m_isMultiUpdateCoin)
		{
			yield return _Wait;
			dGetCoinGrand = JackpotNumberCount.MonoRef.GetCoin( _sGrand );
			// A non-positive tier leaves its label showing its last positive number.
			if( dGetCoinGrand > 0 )
			{
				m_GrandLabel.text = dGetCoinGrand.ToString("N0");
			}

			dGetCoinMajor = JackpotNumberCount.MonoRef.GetCoin( _sMajor );
			if( dGetCoinMajor > 0 )
			{
				m_MajorLabel.text = dGetCoinMajor.ToString("N0");
			}

			dGetCoinMinor = JackpotNumberCount.MonoRef.GetCoin( _sMinor );
			if( dGetCoinMinor > 0 )
			{
				m_MinorLabel.text = dGetCoinMinor.ToString("N0");
			}

			// The icon closes only when all three values are zero or below; one positive tier
			// keeps it open.
			if( dGetCoinGrand <= 0 && dGetCoinMajor <= 0 && dGetCoinMinor <= 0 )
			{
				m_isMultiUpdateCoin = false;
				CloseJackpot();
			}
		}
	}

    protected override void CloseJackpot ()
    {
		// The machine icon is reset before this object is destroyed so the menu icon is rebuilt
		// for this machine.
		ResetMachineIcon();
        base.CloseJackpot ();
    }

    private void ResetMachineIcon()
    {
    	if (MachineIconMenuManager.MonoRef != null)
		{
			// If no icon exists for this machine, nothing is refreshed.
			MachineIcon _MachineIcon = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.GetMachineIcon( m_sGameID );
			if( _MachineIcon != null )
			{
                _MachineIcon.SetMachineIcon();
			}
		}
    }
}
