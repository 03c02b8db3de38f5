/*
 * Runs a one-shot request for the Fish Hunter achievement sale as a small state machine that a
 * repeating Updater ticks. Init sets RequestInfo and starts the ticking, and the first tick sends
 * the request and enters WaitInfo. ReceieveData, called from elsewhere, then moves the machine to
 * ReceiveInfo, or to Stop when the data is null. ReceiveInfo opens the sale view, or fires the
 * info callback, once purchasing is ready and no popup message is showing. The Stop tick then
 * disposes the updater.
 */
using UnityEngine;
using System;


public class FishHunterAchievementSale : IDisposable
{
    /// <summary>
    /// Seconds that WaitInfo waits for ReceieveData before it gives up and moves to Stop.
    /// </summary>
    private const float c_fWaitInfoTimeOut = 20.0f;

    private Updater m_stateUpdater;

    public enum State
    {
        RequestInfo = 0,
        WaitInfo,
        ReceiveInfo,
        Stop,
    }

    private State _nowStatus = State.Stop;

    private Timer m_waitInfoTimer = new Timer();
    private float m_fPopupDelayTime;

    #region Constructor & Destructor
    public FishHunterAchievementSale( float _fUpdateInterval )
    {
        // The updater is created as repeating but is not started here, so ticking begins only when
        // Init calls Start.
        m_stateUpdater = new Updater( _fUpdateInterval, UpdateStatus, true );
    }

    ~FishHunterAchievementSale()
    {
        Dispose( false );
    }

    public void Dispose()
    {
        Dispose( true );
        GC.SuppressFinalize( this );
    }

    private void Dispose( bool _bDispossing )
    {
        if( m_stateUpdater != null )
        {
            m_stateUpdater.Dispose();
            m_stateUpdater = null;
        }
    }

    #endregion

    public State NowStatus
    {
        get{ return _nowStatus; }
    }

    public void Init()
    {
        _nowStatus = State.RequestInfo;

        m_stateUpdater.Start();
    }

    public void StopUpdating()
    {
        _nowStatus = State.Stop;
        if( m_stateUpdater != null )
        {
            m_stateUpdater.Pause();
        }
    }

    public void ReceieveData( ProductInfo _productInfo )
    {
        if( _productInfo == null )
        {
            _nowStatus = State.Stop;
            return;
        }

        _nowStatus = State.ReceiveInfo;
    }

    private void UpdateStatus()
    {
        switch( _nowStatus )
        {
        case State.RequestInfo:
            _nowStatus = State.WaitInfo;

            BuyCtrl.Instance.SendGetFHAchievementSale( false );

            // Reset timer
            m_waitInfoTimer.Reset();        
            break;

        case State.WaitInfo:
            // The timer was reset in the RequestInfo tick, so the 20 second limit counts from the
            // moment the request was sent.
            if( m_waitInfoTimer.IsAbove( c_fWaitInfoTimeOut, false ) )
            {
                _nowStatus = State.Stop;
            }
            break;

        case State.ReceiveInfo:
            // Until both conditions hold, the state stays ReceiveInfo and is checked again on
            // every tick, so the view is not opened during a purchase or on top of another
            // message.
            if( PurchaseManager.NowState == PurchaseManager.State.Ready && !PopUpMessageCtrl.IsNowShowMessage() )
            {
                BuyCtrl.Instance.SetFishHunterAchievementSaleInfo();

                // If the sale page was closed earlier, only the static callback is notified and
                // the view is not reopened.
                if( !BuyCtrl.Instance.m_bIsFHAchievementSalePageClosed )
                    JallaNia.PlayerUIManager.Instance.OnOpenAchievementSaleView();
                else if( BuyCtrl.OnGetFHAchievementSaleInfo != null )
                    BuyCtrl.OnGetFHAchievementSaleInfo();

                _nowStatus = State.Stop;
            }
            break;
        case State.Stop:
            Dispose();
            break;
        }
    }
}
