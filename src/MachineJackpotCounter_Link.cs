/*
 * Linked-jackpot icon that polls its amount every 0.025 seconds and applies a theme to its title,
 * decoration and background sprites. It switches between normal and secondary effect objects when
 * the amount passes a threshold. SetJackpotCounter copies the data, calls SetTheme and starts the
 * poll loop, without using the base SetJackpotData. An optional bridge set through SetBridge
 * receives the same effect switch.
 */
using System.Collections;
using UnityEngine;

// 連線JP圖示
public class MachineJackpotCounter_Link : MachineJackpotCounter_Base
{
    [SerializeField]
    private UnityEngine.Transform m_LinkingJpBridgeTf = null;   // 橋標及隕石標的Y軸座標要跟著反映移動

    [SerializeField]
    private UnityEngine.GameObject[] m_NormalEffectObjAry;      // 一般JP依JP值的改變loop切換的特效
    [SerializeField]
    private UnityEngine.GameObject[] m_SecondaryEffectObjAry;   // 特別JP依JP值的改變loop切換的特效

    [SerializeField]
    private UISprite[] m_TitleThemeSpriteAry;

    [SerializeField]
    private UISprite[] m_DecoThemeSpriteAry;                    // 桂花樹、火苗

    [SerializeField]
    private UISprite[] m_BgThemeSpriteAry;                      // 背景橋

    private const float UPDATEUI_DELAY = 0.025f;
    private MachineJackpotCounter_LinkBridge m_Bridge = null;
    private bool m_isSecondaryEffectEnable = false;
    private double m_dSecondaryThresholdValue = -1;

    public UnityEngine.Transform GetLinkingJpBridgeTf { get { return m_LinkingJpBridgeTf; } }

	public override void SetJackpotCounter( MachineIconJPData _Data )
	{
		if( _Data == null )
			return;

        m_dSecondaryThresholdValue = _Data.m_dSecondaryThresholdValue;
        m_MachineIconJPData = _Data;
        m_sGameID = _Data.m_sMachineID;
        m_type = _Data.m_Type;
        
        SetTheme(_Data.m_sLinkingTheme);
        
        // Every call starts another UpdateJpCoin coroutine; there is no running flag here as there
        // is in the base class.
        StartCoroutine( UpdateJpCoin( UPDATEUI_DELAY ));
	}

    void SetTheme(string _sTheme)
    {
        if(string.IsNullOrEmpty(_sTheme))
        {
            return;
        }

        // Each format inserts the theme, so theme "Fu" yields Bet_FuLinkingJP, ICON_Fu and
        // HRLinkLightningBg_Fu.
        string _sTitleSpriteName = "Bet_{0}LinkingJP";
        string _sDecoSpriteName = "ICON_{0}";
        string _sBgSpriteName = "HRLinkLightningBg_{0}";

        for ( int i = 0 ; i < m_TitleThemeSpriteAry.Length ; ++i )
        {
            m_TitleThemeSpriteAry[i].spriteName = string.Format(_sTitleSpriteName, _sTheme);
        }
        for (int i = 0; i < m_DecoThemeSpriteAry.Length; ++i)
        {
            m_DecoThemeSpriteAry[i].spriteName = string.Format(_sDecoSpriteName, _sTheme);
        }
        for (int i = 0; i < m_BgThemeSpriteAry.Length; ++i)
        {
            m_BgThemeSpriteAry[i].spriteName = string.Format(_sBgSpriteName, _sTheme);
        }
        CheckThemeSprite();
    }

    
    
    /// <summary>
    /// Prevent theme sprite not update normally
    /// </summary>
    void CheckThemeSprite()
    {
        StartCoroutine(CheckThemeSpriteCor());
    }

    IEnumerator CheckThemeSpriteCor()
    {
        // After two end-of-frame waits, any sprite whose name has no entry in its atlas falls back
        // to the same pattern with theme Fu. Sprites that resolve are left alone.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        string _sTitleSpriteName = "Bet_{0}LinkingJP";
        string _sDecoSpriteName = "ICON_{0}";
        string _sBgSpriteName = "HRLinkLightningBg_{0}";
        string _sDefaultTheme = "Fu";

        for (int i = 0; i < m_TitleThemeSpriteAry.Length; ++i)
        {
            if (m_TitleThemeSpriteAry[i].GetAtlasSprite() == null)
            {
                m_TitleThemeSpriteAry[i].spriteName = string.Format(_sTitleSpriteName, _sDefaultTheme);
            }
        }
        for (int i = 0; i < m_DecoThemeSpriteAry.Length; ++i)
        {
            if (m_DecoThemeSpriteAry[i].GetAtlasSprite() == null)
            {
                m_DecoThemeSpriteAry[i].spriteName = string.Format(_sDecoSpriteName, _sDefaultTheme);
            }
        }
        for (int i = 0; i < m_BgThemeSpriteAry.Length; ++i)
        {
            if (m_BgThemeSpriteAry[i].GetAtlasSprite() == null)
            {
                m_BgThemeSpriteAry[i].spriteName = string.Format(_sBgSpriteName, _sDefaultTheme);
            }
        }
    }
    
    public void SetBridge( MachineJackpotCounter_LinkBridge _Bridge )
    {
        m_Bridge = _Bridge;
    }

    IEnumerator UpdateJpCoin( float _fDelayTime )
	{
		WaitForSeconds _Wait = new WaitForSeconds( _fDelayTime );
		// The loop has no exit condition of its own; it runs until the GameObject is destroyed or
		// disabled, which stops its coroutines.
		while( true )
		{
			yield return _Wait;
			// Uses the GetCoin lookup by game ID and type rather than a built key string.
			double dGetCoin = JackpotNumberCount.MonoRef.GetCoin( m_sGameID , m_type );
			if( dGetCoin > 0 )
			{
                if(m_CoinLabelAnimation != null)
                {
                    MultLang.SetLabel(m_CoinLabelAnimation, dGetCoin.ToString("N0"));
                }
                // Effects are re-evaluated only for positive amounts; a non-positive amount closes
                // the counter instead.
                SetSceondaryEffectEnabled( CheckSecondaryEffectEnabled( dGetCoin ) );
			}
			else
			{
				CloseJackpot();
			}
		}
	}

    bool CheckSecondaryEffectEnabled( double _dValue )
    {
        // A threshold of zero or below keeps secondary effects off. With a threshold of 1000, an
        // amount of 1000 stays normal and 1000.5 switches.
        if(m_dSecondaryThresholdValue > 0
            && _dValue > m_dSecondaryThresholdValue )
        {
            return true;
        }
        return false;
    }

    void SetSceondaryEffectEnabled( bool _isEnabled )
    {
        // Acting only on transitions keeps SetActive from running every tick. Because the flag
        // starts false, a first false call leaves the effect objects in their scene state.
        if( m_isSecondaryEffectEnable == _isEnabled )
        {
            return;
        }
        m_isSecondaryEffectEnable = _isEnabled;
        if( m_SecondaryEffectObjAry != null )
        {
            for( int i = 0 ; i < m_SecondaryEffectObjAry.Length ; ++i )
            {
                m_SecondaryEffectObjAry[ i ].SetActive( _isEnabled );
            }

            for( int i = 0 ; i < m_NormalEffectObjAry.Length ; ++i )
            {
                m_NormalEffectObjAry[i].SetActive( !_isEnabled );
            }

            // The bridge is told only inside this block, after both local arrays have been
            // toggled.
            if( m_Bridge != null )
            {
                m_Bridge.SetSceondaryEffectEnabled( _isEnabled );
            }
        }
    }
}
