/*
 * Shows a lobby icon with a lock overlay when the player's level is below the unlock level, and
 * with a jackpot amount that a coroutine refreshes every second frame. The amount comes from
 * JackpotNumberCount and selects one of three background looks: no jackpot, a normal jackpot, or a
 * lit jackpot above the secondary threshold. The lit sprite has a separate variant for low-end
 * devices. Start must run first, because it sets the lock state, decides the low-end flag and
 * enables the atlas loaders before it starts the refresh loop.
 */
using UnityEngine;
using System.Collections;

public class HRCIcon : MonoBehaviour
{
    public GameObject m_JackpotBaseObj;
    public GameObject m_JackpotObj;
    public GameObject m_JackpotLightObj;
    public GameObject m_NoJackpotObj;
    public UISprite m_HRCIcon;
    public GameObject m_LockObj;
    public UISprite m_HRCBlackIcon;
    public UILabel m_LockLabel;
    public UILabel m_LockNumberLabel;
    public UILabel m_JackpotNumLabel;
    public UISprite m_JackpotTitleBlack;
    public Transform m_CheckPoint;

    private string sNoJackpotBgSpName = "HRC_Bg_000";
    private string sJackpotBgSpName = "HRC_Bg_JP";
    private string sJackpotBgLightSpName = "HRC_Bg_DoubleJP";
    private string sJackpotBgLightLowEndSpName = "HRC_Bg_DoubleJP_Lightning";
    
    /// <summary>
    /// The reference is read once, when the component is constructed; if it is null then, the field
    /// stays null and the jackpot UI is never updated.
    /// </summary>
    private JackpotNumberCount m_JackpotDataCenter = JackpotNumberCount.MonoRef;

    private double m_dCoin = 0.0d;
    private int m_iDebug = 0;
    private UISpriteLoadAtlas[] m_SpriteLoadAtlas;
    private bool m_bIsLowEndDevice;

    private void Start()
    {
        // 取得解鎖級別資訊
        int _iHRCUnLockLV = ArgsCtrl.Instance.m_iHRCUnlockLv;
        // 現有等級不符合條件
        if ( UserData.Instance.m_iLv < _iHRCUnLockLV )
        {
            // The lock overlay is set only here, so levelling up while this icon exists does not
            // remove it.
            SetGameObjectActive( m_LockObj, true );
            m_LockNumberLabel.text = _iHRCUnLockLV.ToString();
            m_LockLabel.text = string.Format( MultLang.GetText( MultLangSet.Comm, Txt.GAME_BET_CHOISE_UNLOCK_AT ), _iHRCUnLockLV.ToString() );
            m_JackpotTitleBlack.enabled = true;
        }
        else
        {
            SetGameObjectActive( m_LockObj, false );
        }
        // 載入原圖
        m_SpriteLoadAtlas = GetComponents<UISpriteLoadAtlas>();
        // The device counts as not low-end only if its memory in megabytes exceeds the threshold
        // and at least one atlas loader exists; with no loaders it is treated as low-end whatever
        // its memory.
        if ( SystemInfo.systemMemorySize > ArgsCtrl.Instance.m_iLowEndDeviceMemory && m_SpriteLoadAtlas.Length != 0)
        {
            for ( int i = 0; i < m_SpriteLoadAtlas.Length; i++ )
            {
                m_SpriteLoadAtlas[i].enabled = true;
            }
            m_bIsLowEndDevice = false;
        }
        else
        {
            m_bIsLowEndDevice = true;
        }
        // 套用底圖
        m_HRCIcon.spriteName = sNoJackpotBgSpName;

        StartCoroutine( MonoUpdate() );
    }

    #region Update JP數字
    private IEnumerator MonoUpdate()
    {
        while (true)
        {
            if (m_JackpotDataCenter != null)
            {
                ProcessJackpotUI();
            }
            // The two end-of-frame yields make the refresh run every second frame rather than
            // every frame.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
    }

    private void ProcessJackpotUI()
    {
        // A value of zero or less is treated as no jackpot.
        m_dCoin = m_JackpotDataCenter.GetTopbarCoin( JackpotType.HRC_LAYER_A );
        if ( m_dCoin > 0 )
        {
            SetJackpotUIActive( true, m_dCoin );
            // N0 adds group separators and rounds to a whole number; for example, 1234567.8
            // becomes "1,234,568" under an English culture.
            MultLang.SetLabel( m_JackpotNumLabel, (m_dCoin).ToString( "N0" ) );
        }
        else
        {
            SetJackpotUIActive( false, m_dCoin );
        }
    }

    private void SetJackpotUIActive( bool _isActive, double _dJPCoin )
    {
        string _sSpriteName = string.Empty;
        if ( _isActive )
        {
            SetGameObjectActive( m_JackpotBaseObj, true );
            double _dSecondThreshold = m_JackpotDataCenter.GetTopbarSecondaryThreshold( JackpotType.HRC_LAYER_A );
            // The lit state needs a positive threshold and a coin value strictly above it. For
            // example, with a threshold of 1,000,000, a value of 1,500,000 is lit and 1,000,000 is
            // normal; with a threshold of 0, the icon never lights.
            if ( _dJPCoin > _dSecondThreshold && _dSecondThreshold > 0 )
            {
                if( m_bIsLowEndDevice )
                {
                    _sSpriteName = sJackpotBgLightLowEndSpName;
                }
                else
                {
                    _sSpriteName = sJackpotBgLightSpName;
                }
                
                SetGameObjectActive( m_JackpotObj, false );
                SetGameObjectActive( m_JackpotLightObj, true );
            }
            else
            {
                _sSpriteName = sJackpotBgSpName;
                SetGameObjectActive( m_JackpotObj, true );
                SetGameObjectActive( m_JackpotLightObj, false );
            }
            SetGameObjectActive( m_NoJackpotObj, false );
        }
        else
        {
            SetGameObjectActive( m_JackpotBaseObj, false );
            SetGameObjectActive( m_NoJackpotObj, true );
            _sSpriteName = sNoJackpotBgSpName;
        }

        SetBackgroundSprite( _sSpriteName );

    }
    #endregion
    
    private void SetBackgroundSprite( string _sSpriteName )
    {
        // The level is checked again on each refresh, so the dark icon copies the background only
        // while the player is still locked.
        int _iHRCUnLockLV = ArgsCtrl.Instance.m_iHRCUnlockLv;
        // 現有等級不符合條件
        if ( UserData.Instance.m_iLv < _iHRCUnLockLV )
        {
            m_HRCBlackIcon.spriteName = _sSpriteName;
        }
        m_HRCIcon.spriteName = _sSpriteName;
    }

    #region HRC按鈕
    public void Click()
    {
        if ( LobbyHost.MonoRef != null )
        {
            LobbyHost.MonoRef.GotoHRCLobby();
        }
    }
    #endregion

    #region 外部取寬
    public int GetUIWidgetWidth
    {
        // The width is scaled by 1.35 and truncated to an int; for example, a width of 200 gives
        // 270.
        get { return (int)( m_HRCIcon.width * 1.35f ); }
    }
    #endregion

    private void SetGameObjectActive( GameObject _GO, bool _isActive )
    {
        // SetActive is skipped when the hierarchy state already matches, which avoids redundant
        // toggles every second frame.
        if ( _GO != null && _GO.activeInHierarchy != _isActive )
        {
            _GO.SetActive( _isActive );
        }
    }

    private void SetGameObjectActive( Transform _GO, bool _isActive )
    {
        if ( _GO.gameObject != null )
        {
            SetGameObjectActive( _GO.gameObject, _isActive );
        }
    }
}
