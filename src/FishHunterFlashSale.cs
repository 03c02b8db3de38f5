/*
 * Keeps the Fish Hunter flash sale switch in step with the server by cycling a state machine. The
 * cycle subscribes, requests, waits up to 20 seconds for the info callback, switches the sale on,
 * auto-pops it up and then stops. UpdateStatus runs on a repeating updater and compares _nowStatus
 * with _lastStatus, so each state's entry action runs only on its first tick. Stop pauses that
 * updater and starts a one-shot resend updater whose trigger calls ResetToInit, which begins the
 * cycle again. A purchase that ends in a Fish Hunter scene restarts it too, and nothing ticks
 * until ResetToInit is first called.
 */
using System;
using ValriZo;
using Ark;
using UnityEngine;
using JallaNia;


public class FishHunterFlashSale : IDisposable
{
    public VoidBoolCallBack OnFHFlashSaleChange;

    private const float c_fWaitTimeOut = 20.0f;

    public enum State
    {
        Start = 0,
        RequestInfo,
        WaitInfo,
        ReceiveInfo,
        WaitToPopUp,
        Stop,
    }

    private State _nowStatus = State.Stop;
    private State _lastStatus = State.Stop;

    private Timer m_waitTimer = new Timer();

    private Updater m_stateUpdater;
    private Updater m_ResendGetFHFlashSaleUpdater;
    /// <summary>
    /// Default resend delay in seconds: 60 * 3.0 = 180. SetResendTime can replace it.
    /// </summary>
    private const float m_cDefaultResendTime = 60 * 3.0f;

    public bool m_bIsNewPlayer = false;

    private float m_fUpdateInterval = 0.1f;

    #region Constructor & Destructor
    public FishHunterFlashSale( float _fUpdateInterval )
    {
        PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;
        FishHunterFlashSalePage.s_ShowCallback += OnFHFlashSalePageShow;
        m_fUpdateInterval = _fUpdateInterval;
        m_stateUpdater = new Updater( m_fUpdateInterval, UpdateStatus, true );
        // One-shot updater: after it fires it stays idle until Start or Resume is called again,
        // and the Stop state calls Start.
        m_ResendGetFHFlashSaleUpdater = new Updater( m_cDefaultResendTime, ResetToInit, false );

        // The player counts as new unless the FH_ENTER_FROM_LOBBY key exists and holds 1, so a
        // stored 0 still means new. New players get the switch turned on but no auto popup.
        if( !Local.HasKey( SaveType.FH_ENTER_FROM_LOBBY ) )
            m_bIsNewPlayer = true;
        else if( Local.HasKey( SaveType.FH_ENTER_FROM_LOBBY ) && Local.GetInt( SaveType.FH_ENTER_FROM_LOBBY ) != 1 )
            m_bIsNewPlayer = true;
    }

    ~FishHunterFlashSale()
    {
        Dispose( false );
    }

    public void Dispose()
    {
        Dispose( true );
        GC.SuppressFinalize( this );
    }

    /// <summary>
    /// The static event subscriptions keep this instance reachable, so the finalizer cannot run
    /// while they hold it. This cleanup therefore needs an explicit Dispose call.
    /// </summary>
    private void Dispose( bool _bDispossing )
    {
        OnFHFlashSaleChange = null;

        PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
        FishHunterFlashSalePage.s_ShowCallback -= OnFHFlashSalePageShow;
        BuyCtrl.FHFlashSaleInfoCallback -= OnReceiveInfo;

        if( m_stateUpdater != null )
        {
            m_stateUpdater.Dispose();
            m_stateUpdater = null;
        }

         if( m_ResendGetFHFlashSaleUpdater != null )
        {
            m_ResendGetFHFlashSaleUpdater.Dispose();
            m_ResendGetFHFlashSaleUpdater = null;
        }
    }

    #endregion

    public State NowStatus
    {
        get{ return _nowStatus; }
    }

    public void ResetToInit()
    {
        // Start or RequestInfo means a cycle is already running and subscribed. In that case
        // ticking is only resumed, so the callback is not added twice.
        if( _nowStatus <= State.RequestInfo )
        {
            m_stateUpdater.Resume();
            return;
        }
        SetFHFlashSaleSwitch( false );
        // Detached here because the RequestInfo entry tick attaches it again.
        BuyCtrl.FHFlashSaleInfoCallback -= OnReceiveInfo;

        _nowStatus = State.Start;

        m_stateUpdater.Start();
    }

    public void StopUpdating()
    {
        _nowStatus = State.Stop;
        m_stateUpdater.Pause();

        m_ResendGetFHFlashSaleUpdater.Pause();
    }

    /// <summary>
    /// The Updater setter clamps negative values to 0.
    /// </summary>
    public void SetResendTime( float _iTime )
    {
        m_ResendGetFHFlashSaleUpdater.m_fTriggerTime = _iTime;
    }

    private void UpdateStatus()
    {
        // True only on the first tick after _nowStatus has changed, including changes made from
        // outside by OnReceiveInfo or ResetToInit.
        bool isFromOtherState = false;
        if ( _lastStatus != _nowStatus )
        {
            isFromOtherState = true;
            _lastStatus = _nowStatus;
        }
        switch( _nowStatus )
        {
        case State.Start:
            {
                _nowStatus = State.RequestInfo;
            }
            break;

        case State.RequestInfo:
            // The callback is attached on the entry tick and the request is sent on the next tick,
            // so the callback is in place before the request goes out.
            if ( isFromOtherState )
            {
                BuyCtrl.FHFlashSaleInfoCallback += OnReceiveInfo;
            }
            else
            {
                BuyCtrl.Instance.SendGetFHFlashSale(false);
                _nowStatus = State.WaitInfo;
                break;
            }
    
            break;

        case State.WaitInfo:
            if ( isFromOtherState )
            {
                m_waitTimer.Reset();
            }
            // On timeout the switch is turned off and the callback is detached, so a late reply is
            // not handled.
            if( m_waitTimer.IsAbove(c_fWaitTimeOut, false) )
            {
                SetFHFlashSaleSwitch( false );
                BuyCtrl.FHFlashSaleInfoCallback -= OnReceiveInfo;
                _nowStatus = State.Stop;
            }
            break;

        case State.ReceiveInfo:
            if ( isFromOtherState )
            {
                BuyCtrl.FHFlashSaleInfoCallback -= OnReceiveInfo;
                // Listeners are told true only if BuyCtrl reports the sale as available; otherwise
                // they are told false.
                SetFHFlashSaleSwitch( true );

                _nowStatus = State.WaitToPopUp;
            }
            break;

        case State.WaitToPopUp:
            if ( PurchaseManager.NowState == PurchaseManager.State.Ready && !PopUpMessageCtrl.IsNowShowMessage() )
            {
                // New players skip the automatic popup but still reach Stop and the resend cycle.
                if( !m_bIsNewPlayer )
                {
                    BuyCtrl.Instance.FHFlashSaleAutoPopUp();
                }
                _nowStatus = State.Stop;
            }
            break;

        case State.Stop:
            m_stateUpdater.Pause();
            // Start resets the resend countdown, so the next request comes one resend time after
            // the machine stops.
            m_ResendGetFHFlashSaleUpdater.Start();
            break;
        }
    }

    private void OnPurchaseEnd( object o, EventArgs e )
    {
        if ( DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY || DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER )
            ResetToInit();
    }

    private void OnReceiveInfo( object o, EventArgs e )
    {
        // Replies that arrive in any other state are ignored, so only an outstanding request can
        // move the machine forward.
        if( _nowStatus != State.WaitInfo )
            return;

        _nowStatus = State.ReceiveInfo;
    }

    private void SetFHFlashSaleSwitch( bool _isOn )
    {
        if( OnFHFlashSaleChange != null )
        {
            if( _isOn && BuyCtrl.Instance.IsFHFlashSaleAvailable() )
            {
                OnFHFlashSaleChange( true );
            }
            else
                OnFHFlashSaleChange( false );
        }
    }

    private void OnFHFlashSalePageShow( bool _bShow )
    {
        // Hiding the page while purchasing is ready resumes the resend countdown. Resume does
        // nothing if the countdown is already running.
        if ( !_bShow && PurchaseManager.NowState == PurchaseManager.State.Ready )
        {
            m_ResendGetFHFlashSaleUpdater.Resume();
        }
    }
}
