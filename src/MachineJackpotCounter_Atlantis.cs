/*
 * Polls jackpot amounts for an Atlantis machine every 0.025 seconds and writes them to labels:
 * SINGLE shows only the grand amount, while DOUBLE also shows this machine's major and a linked
 * machine's major. SetJackpotCounter, or SetDoubleJackpotCounter after it records the linked
 * machine ID, starts one polling coroutine guarded by m_isMultiUpdateCoin. OnDisable clears that
 * flag. When a watched amount reaches zero or below, polling stops and CloseJackpot removes the
 * counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*蓮哈域 JP*/
public class MachineJackpotCounter_Atlantis : MachineJackpotCounter_Base
{
	public enum AtlantisType{
		SINGLE = 0,
		DOUBLE = 1,
	}
	private const float UPDATEUI_DELAY = 0.025f;

	private bool m_isMultiUpdateCoin = false;

	public AtlantisType m_Type = AtlantisType.SINGLE;
	
	public UILabel m_GrandLabel = null; 
	public UILabel m_MajorLeftLabel = null;
	public UILabel m_MajorRightLabel = null;
	
	private double dGetCoinGrand;
	private double dGetLeftCoinGrand;
	private double dGetRightCoinGrand;

	private string m_sLinkingMachineID = string.Empty;

	protected override void Start()
	{
		InitUI ();
		RegisterEvent ();
	}

	void OnDisable()
	{
		m_isMultiUpdateCoin = false;
		DeRegisterEvent ();
	}

	void RegisterEvent()
	{
	}

	void DeRegisterEvent()
	{
	}
	
	protected override void InitUI ()
	{
		base.InitUI ();
	}
	
	public override void SetJackpotCounter (MachineIconJPData _Data)
	{
		if(_Data == null)
			return;

		SetJackpotData( _Data );
		m_sGameID = _Data.m_sMachineID;
		
		if(!m_isMultiUpdateCoin)
		{
			m_isMultiUpdateCoin = true;
			StartCoroutine( UpdateJpCoin( UPDATEUI_DELAY ));
		}
	}

	/// <summary>
	/// An empty linking ID returns before anything is stored or started. DOUBLE counters read
	/// m_sLinkingMachineID again on each tick, so this method is the only place it gets set.
	/// </summary>
	public void SetDoubleJackpotCounter( MachineIconJPData _Data , string _sLinkingMachineID )
	{
		if( string.IsNullOrEmpty( _sLinkingMachineID ) )
		{
			return;
		}

		m_sLinkingMachineID = _sLinkingMachineID;
		SetJackpotCounter( _Data );
	}
	
	IEnumerator UpdateJpCoin( float _fDelayTime )
	{
		WaitForSeconds _Wait = new WaitForSeconds( _fDelayTime );
		// Concatenating the enum uses its name, so machine "123" polls "123_ATLANTIS_GRAND". The
		// key is built once, so a later game ID doesn't reach a running loop.
		string _sGrand = m_sGameID + "_" + JackpotType.ATLANTIS_GRAND;
		while(m_isMultiUpdateCoin)
		{
			yield return _Wait;
			dGetCoinGrand = JackpotNumberCount.MonoRef.GetCoin( _sGrand );
			
			if( m_Type == AtlantisType.SINGLE )
			{
				if( dGetCoinGrand > 0 )
				{
					m_GrandLabel.text = dGetCoinGrand.ToString("N0");
				}
				
				if( dGetCoinGrand <= 0 )
				{
					m_isMultiUpdateCoin = false;
					CloseJackpot();
				}
			}
			else if( m_Type == AtlantisType.DOUBLE )
			{
				string _sMajor = m_sGameID + "_" + JackpotType.ATLANTIS_MAJOR;
				string _sLinkingMajorKey = m_sLinkingMachineID + "_" + JackpotType.ATLANTIS_MAJOR;
				dGetLeftCoinGrand = JackpotNumberCount.MonoRef.GetCoin( _sMajor );
				dGetRightCoinGrand = JackpotNumberCount.MonoRef.GetCoin( _sLinkingMajorKey );
				
				if( dGetCoinGrand > 0 )
				{
					m_GrandLabel.text = dGetCoinGrand.ToString("N0");
				}
				
				if( dGetLeftCoinGrand > 0 )
				{
					m_MajorLeftLabel.text = dGetLeftCoinGrand.ToString("N0");
				}
				
				if( dGetRightCoinGrand > 0 )
				{
					m_MajorRightLabel.text = dGetRightCoinGrand.ToString("N0");
				}
				
				// In DOUBLE mode all three amounts must stay positive; any one at zero or below
				// ends polling.
				if( dGetCoinGrand <= 0 || dGetLeftCoinGrand <= 0 || dGetRightCoinGrand <= 0 )
				{
					m_isMultiUpdateCoin = false;
					CloseJackpot();
				}
			}
		}
	}
}
