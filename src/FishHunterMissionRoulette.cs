/*
 * Runs a one-shot request for the Fish Hunter mission roulette and opens its UI when the data
 * arrives. Init starts a repeating Updater that ticks UpdateStatus. RequestInfo sends the request
 * and resets both timers, and WaitInfo gives up after 20 seconds. ReceieveData, called from
 * elsewhere, moves the machine to ReceiveInfo, or logs an error and stops when the data is null.
 * ReceiveInfo opens the roulette after the popup delay once the main player's seat has no Lock or
 * Violent skill, and the Stop tick then disposes the updater.
 */
using UnityEngine;
using System;
using ValriZo;
using JallaNia;


public class FishHunterMissionRoulette : IDisposable
{
    private const float c_fPopupDelay = 2.5f;
    private const float c_fWaitInfoTimeOut = 20.0f;

    private Updater m_stateUpdater;

    private ValriZo.GameSystem m_gameSys;
    private JallaNia.SkillSystem m_skillSys;

    public enum State
    {
        RequestInfo = 0,
        WaitInfo,
        ReceiveInfo,
        Stop,
    }

    private State _nowStatus = State.Stop;

    private Timer m_popupDelayTimer = new Timer();
    private Timer m_waitInfoTimer = new Timer();

    #region Constructor & Destructor
    public FishHunterMissionRoulette( float _fUpdateInterval )
    {
        m_stateUpdater = new Updater( _fUpdateInterval, UpdateStatus, true );
        // The game and skill systems are fetched once here. ReceiveInfo uses them to find the main
        // player's seat and the skills active on it.
        m_gameSys = GameClient.Instance.getGameSystem();
        m_skillSys = GameClient.Instance.getSkillSystem();
    }
    
    ~FishHunterMissionRoulette()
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
            Debug.LogError( "Fish Hunter Mission Roulette Data is Null!" );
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

            BuyCtrl.Instance.SendGetFHMissionRouletteData( false );

            // Reset timer
            m_popupDelayTimer.Reset();
            m_waitInfoTimer.Reset();        
            break;

        case State.WaitInfo:
            if( m_waitInfoTimer.IsAbove( c_fWaitInfoTimeOut, false ) )
            {
                _nowStatus = State.Stop;
            }
            break;

        case State.ReceiveInfo:
            // The 2.5 second delay counts from the request tick, not from when the data arrived. A
            // reply that takes longer than 2.5 seconds therefore opens the roulette with no
            // further wait.
            if( m_popupDelayTimer.IsAbove( c_fPopupDelay, false ) )
            {
                int iSeat = m_gameSys.getMainPlayerSeat();
                bool bIsOtherUsingSkill = m_skillSys.FindSkill( JallaNia.ESkillType.Lock, iSeat ) != null || m_skillSys.FindSkill( JallaNia.ESkillType.Violent, iSeat ) != null;

                // While either skill is found, the state stays ReceiveInfo and is checked again on
                // every tick.
                if( !bIsOtherUsingSkill )
                {
                    if( PlayerUIManager.Instance != null )
                    {
                        PlayerUIManager.Instance.OnOpenFHMissionRoulette();
                    }

                    // Stop is reached even when PlayerUIManager.Instance is null, in which case
                    // the roulette is skipped for this run.
                    _nowStatus = State.Stop;
                }
            }
            break;
        case State.Stop:
            Dispose();
            break;
        }
    }
}
