/*
 * Shared base for machine jackpot icons. SetJackpotCounter stores the jackpot data and enables
 * UISpriteLoadAtlas components on devices above the low-end memory limit. It then starts one
 * coroutine that polls JackpotNumberCount every 0.025 seconds. Each tick sends the amount to
 * OnTriggerDouble and shows it on m_CoinLabelAnimation. A zero or negative amount stops polling,
 * and CloseJackpot destroys the GameObject.
 */
using UnityEngine;
using System.Collections;

public class MachineJackpotCounter_Base : MonoBehaviour
{
	private const float UPDATEUI_DELAY = 0.025f;
	
	public delegate void TriggerDouble ( double _dDouble );
	
	protected MachineIconJPData m_MachineIconJPData = null;
	public TriggerDouble OnTriggerDouble = null;

	public UISprite m_BackgroundSprite;
	public UILabel m_CoinLabelAnimation;

	protected string m_sGameID = string.Empty;
	protected JackpotType m_type;

	private bool m_isUpdateCoin = false;

	[SerializeField]
	private UISpriteLoadAtlas[] spriteLoadAtlas;

	private Vector3 TITLE_SCALE_FOR_JP_V3 { get { return new Vector3( 0.9f , 0.85f ); } }

	public MachineIconJPData GetMachineIconJPData { get { return m_MachineIconJPData; } }

	void Awake()
	{
		// Fills the serialized array with every UISpriteLoadAtlas on this GameObject, replacing
		// what the inspector set.
		spriteLoadAtlas = this.GetComponents<UISpriteLoadAtlas>();
	}
	
	protected virtual void Start()
	{
	}

	protected virtual void InitUI ()
	{
	}

	public virtual void SetJackpotData(MachineIconJPData _Data)
	{
		m_MachineIconJPData = _Data;
		// systemMemorySize is in megabytes; at or below the threshold the atlas loaders keep their
		// current enabled state.
		if( SystemInfo.systemMemorySize > ArgsCtrl.Instance.m_iLowEndDeviceMemory )
		{
			if( spriteLoadAtlas != null )
			{
				for( int i = 0; i < spriteLoadAtlas.Length; ++i )
				{
					spriteLoadAtlas[ i ].enabled = true;
				}
			}
		}
	}
	
	public virtual void SetJackpotCounter( MachineIconJPData _Data )
	{
		if(_Data == null)
			return;
		
		if( SystemInfo.systemMemorySize > ArgsCtrl.Instance.m_iLowEndDeviceMemory )
		{
			if( spriteLoadAtlas != null )
			{
				for( int i = 0; i < spriteLoadAtlas.Length; ++i )
				{
					spriteLoadAtlas[ i ].enabled = true;
				}
			}
		}
		m_MachineIconJPData = _Data;
		m_sGameID = _Data.m_sMachineID;
		m_type = _Data.m_Type;

		if(!m_isUpdateCoin)
		{
			m_isUpdateCoin = true;
			StartCoroutine( UpdateJpCoin( UPDATEUI_DELAY ));
		}
	}
	
	IEnumerator UpdateJpCoin( float _fDelayTime )
	{
		WaitForSeconds _Wait = new WaitForSeconds( _fDelayTime );
		double dGetCoin = 0;
		// The key is built once when the loop starts, for example "123_" plus the JackpotType
		// name. Later SetJackpotCounter calls don't change what a running loop polls.
		string _sKey = m_sGameID + "_" + m_type.ToString();
		while(m_isUpdateCoin)
		{
			yield return _Wait;
			dGetCoin = JackpotNumberCount.MonoRef.GetCoin( _sKey );
			if( OnTriggerDouble != null )
			{
				// Subscribers also receive the final non-positive value before the counter closes.
				OnTriggerDouble( dGetCoin );
			}
			if( dGetCoin > 0 )
			{
				m_CoinLabelAnimation.text = dGetCoin.ToString("N0");
			}
			else
			{
				m_isUpdateCoin = false;
				CloseJackpot();
			}
		}
	}

	public void SetBackgroundSize( int _iWidth )
	{
		m_BackgroundSprite.width = _iWidth;
	}

	protected virtual void CloseJackpot()
	{
		if( this.gameObject != null )
		{
			Destroy( this.gameObject );
		}
	}

	public string GetMachineID { get { return m_sGameID; } }

	public JackpotType GetJackpotType { get { return m_type; } }
}
