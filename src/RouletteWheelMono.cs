/*
 * Animates a ring of lit triangles that spins and stops on a chosen slot. InitData builds the
 * tempo list from the paired interval and step-count lists, sums their steps and lights every
 * triangle. TurnOn then works out how many full-speed steps make the run end on the target index,
 * and starts the spin after timed setup calls. FixedUpdate advances one light per tick during the
 * full-speed phase, then one light per tempo interval until every tempo's steps are used. After
 * that, SetHit marks the slot and starts the bulbs blinking, and the finish callback is called.
 * Until a spin starts, the bulb decorations alternate on a 2 s loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RouletteWheelMono : MonoBehaviour 
{
    public AudioCtrlManager m_AudioMager;

    public List<RouletteTriangleMono> m_TriangleList;

    public Animator                   m_BulbAniLoop;
    public AutoActive                 m_BulbCycle;
    public GameObject                 m_LitBulbCycle;

    public List<int>                  m_iIntervalList;
    public List<int>                  m_iStepNumList;

    /// <summary>
    /// Minimum number of one-tick steps before the timed tempos begin; TurnOn adds the extra steps
    /// needed to land on the target.
    /// </summary>
    public int                      m_iFullSpeedGate = 64;

    private List<RouletteTempo>       m_TempoList = new List<RouletteTempo>();

    private int                       m_iTarget;
    private int                       m_iTempoIndex;
    private int                       m_iAcumFrameToNextStepNum;
    private int                       m_iAcumStepNum;
    private int                       m_iEachLightIndex;
    private int                       m_iLightMax;

    private int                       m_iTotalFirstStepNum;
    private int                       m_iTotalSecondStepNum;
    private bool                      m_bIsOn;

    private VoidEmptyCallBack         m_FinishCallBack;
    

    

    /// <summary>
    /// Must run before every TurnOn, because it resets the light index to 0, which the landing
    /// calculation assumes. argsList needs at least one entry per triangle, and m_iStepNumList at
    /// least as many entries as m_iIntervalList.
    /// </summary>
    public void InitData( List<RouletteArgs> argsList )
    {
        m_iTempoIndex             = 0;
        m_iAcumFrameToNextStepNum = 0;
        m_iAcumStepNum            = 0;
        m_iEachLightIndex         = 0;

        m_iTotalFirstStepNum      = 0;
        m_iTotalSecondStepNum     = 0;

        m_iLightMax               = m_TriangleList.Count;

        m_TempoList.Clear();
        
        for( int i = 0; i < m_iIntervalList.Count; i++ )
        {
            m_TempoList.Add( new RouletteTempo( m_iIntervalList[i], m_iStepNumList[i] ) );
            m_iTotalSecondStepNum += m_TempoList[i].m_iStepNum;
        }

        Debug.LogError( "m_iTotalSecondStepNum: " + m_iTotalSecondStepNum );

        for( int i = 0; i < m_iLightMax; i++ )
        {
            m_TriangleList[i].Init( argsList[i] );
            m_TriangleList[i].SetBright( true );
        }


        if ( m_iIntervalList.Count != m_iStepNumList.Count )
        {
            Debug.LogError( "m_iIntervalList.Count(" + m_iIntervalList.Count + ") != m_iStepNumList.Count(" + m_iStepNumList.Count + ")" );
            return;
        }

        m_BulbAniLoop.gameObject.SetActive( true );

        
    }

    void Start()
    {
        InvokeRepeating( "BultLoopActive", 0f, 2f );
    }

    void FixedUpdate()
    {
        if ( m_bIsOn == false )
            return;

        // Full-speed phase: one light per physics tick until the index reaches
        // m_iTotalFirstStepNum.
        if ( m_iEachLightIndex < m_iTotalFirstStepNum )
        {
            TurnOnNextLight();
        }       
        else 
        {
            // Timed phase: a step fires once the counter has reached the interval, so each step
            // takes interval + 1 ticks; interval 2 steps on every third tick, and interval 0 on
            // every tick.
            if ( m_iAcumFrameToNextStepNum < m_TempoList[ m_iTempoIndex ].m_iInterval )
            {
                m_iAcumFrameToNextStepNum++;
            }
            else 
            {
                if ( m_iTempoIndex < m_TempoList.Count )
                {
                    m_iAcumFrameToNextStepNum = 0;
                    TurnOnNextLight();
                    m_iAcumStepNum++;

                    if ( m_iAcumStepNum >= m_TempoList[ m_iTempoIndex ].m_iStepNum )
                    {
                        m_iAcumStepNum = 0;
                        m_iTempoIndex++;

                        // After the last tempo the light sits on the target slot; SetHit and the
                        // callback run once and stepping stops.
                        if ( m_iTempoIndex >= m_TempoList.Count )
                        {
                            SetHit();
                            m_FinishCallBack();

                            m_bIsOn = false;
                        }
                    }
                    
                }
                else 
                {
                    Debug.LogWarning( "End" );
                }
            }

        }
    }



    /// <summary>
    /// Moves the light one slot forward, wrapping with modulo. Below interval 2, the old current
    /// slot gets SetBlur and the slot before it SetBlur2, leaving a trail while the one two behind
    /// goes dark; otherwise all three go dark. The sound is picked by interval: under 3, under 20,
    /// or 20 and above.
    /// </summary>
    void TurnOnNextLight()
    {
        if ( m_TempoList[ m_iTempoIndex ].m_iInterval < 2 )
        {
            if ( m_iEachLightIndex >= 2 )
            {
                int iFor2StepsAgoDarkLightIndex = ( m_iEachLightIndex - 2 ) % m_iLightMax;
                m_TriangleList[ iFor2StepsAgoDarkLightIndex ].SetBright( false );
            }

            if ( m_iEachLightIndex >= 1 )
            {
                int iFor1StepsAgoDarkLightIndex = ( m_iEachLightIndex - 1 ) % m_iLightMax;
                m_TriangleList[ iFor1StepsAgoDarkLightIndex ].SetBlur2();
            }
            
            int cur = m_iEachLightIndex % m_iLightMax;
            m_TriangleList[ cur ].SetBlur();
        }
        else 
        {
            if ( m_iEachLightIndex >= 2 )
            {
                int iFor2StepsAgoDarkLightIndex = ( m_iEachLightIndex - 2 ) % m_iLightMax;
                m_TriangleList[ iFor2StepsAgoDarkLightIndex ].SetBright( false );
            }

            if ( m_iEachLightIndex >= 1 )
            {
                int iFor1StepsAgoDarkLightIndex = ( m_iEachLightIndex - 1 ) % m_iLightMax;
                m_TriangleList[ iFor1StepsAgoDarkLightIndex ].SetBright( false );
            }

            int cur = m_iEachLightIndex % m_iLightMax;
            m_TriangleList[ cur ].SetBright( false );
        }

        m_iEachLightIndex++;
        m_TriangleList[ m_iEachLightIndex % m_iLightMax ].SetBright( true );

        if ( m_TempoList[ m_iTempoIndex ].m_iInterval < 3 )
        {
            m_AudioMager.PlaySound( 1, true );
        }
        else if ( m_TempoList[ m_iTempoIndex ].m_iInterval < 20 )
        {
            m_AudioMager.PlaySound( 2, true );
        }
        else 
        {
            m_AudioMager.PlaySound( 3, true );
        }
    }

    


    //給予停在某個角標的輪盤跑動，然後停下，角標的號碼為 iHitIndex
    public void TurnOn( int iHitIndex, VoidEmptyCallBack FinishCallBack )
    {
        m_iTarget = iHitIndex;
        m_FinishCallBack = FinishCallBack;

        // The total step count must equal the target modulo the light count. With a gate of 64, 30
        // timed steps, 16 lights and target 5: 94 % 16 = 14, gap = 16 - 14 + 5 = 7, so the first
        // phase is 71 steps, and 71 + 30 = 101 ends on 101 % 16 = 5.
        int iBlurLightChainNum  = m_iFullSpeedGate + m_iTotalSecondStepNum;
        int iBlurLastIndexGap   = iBlurLightChainNum % m_iLightMax;
        int iBlur2toTargetGap   = m_iLightMax - iBlurLastIndexGap + m_iTarget;
        m_iTotalFirstStepNum    = m_iFullSpeedGate + iBlur2toTargetGap;

        // Setup order: all lights go dark at 0.5 s, slot 0 is lit at 0.9 s, and stepping is
        // enabled at 1.5 s, matching the light index of 0 set by InitData.
        Invoke( "DarkAllLight",    0.5f );
        Invoke( "SetFirstBright",  0.9f );
        Invoke( "TurnOnRoulette",  1.5f );

        m_AudioMager.PlaySound( 0, true );   // 輪盤旋轉

        CancelInvoke( "SwitchBulb" );
        CancelInvoke( "BultLoopActive" );

        ShowLitBulb();
    }


    void DarkAllLight()
    {
        for( int i = 0; i < m_iLightMax; i++ )
        {
            m_TriangleList[ i ].SetBright( false );
        }
    }

    void SetFirstBright()
    {
        m_TriangleList[ 0 ].SetBright( true );
    }

    void TurnOnRoulette()
    {
        m_bIsOn = true;
    }




    /// <summary>
    /// Called every 2 s from Start until TurnOn cancels it; each call flips between the animator
    /// loop and all bulbs shown statically.
    /// </summary>
    void BultLoopActive()
    {
        m_LitBulbCycle.SetActive( false );

        if ( m_BulbAniLoop.enabled )
        {
            m_BulbAniLoop.enabled = false;
            m_BulbCycle.AllActive( true );
        }
        else 
        {
            m_BulbAniLoop.enabled = true;
            m_BulbCycle.AllActive( false );
        }   
    }


    //閃爍
    void SwitchBulb()
    {
        m_BulbAniLoop.enabled = false;

        if ( m_LitBulbCycle.activeSelf )
        {
            m_BulbCycle.AllActive( true );
            m_LitBulbCycle.SetActive( false );
        }
        else 
        {
            m_BulbCycle.AllActive( false );
            m_LitBulbCycle.SetActive( true );
        }
    }


    void ShowLitBulb()
    {
        m_BulbAniLoop.enabled = false;
        m_BulbCycle.AllActive( false );
        m_LitBulbCycle.SetActive( true );
    }



    /// <summary>
    /// Marks the slot the light stopped on and starts blinking every 0.5 s through SwitchBulb,
    /// which alternates the static bulbs and the lit bulb object.
    /// </summary>
    void SetHit()
    {
        m_TriangleList[ m_iEachLightIndex % m_iLightMax ].SetHit( true );

        InvokeRepeating( "SwitchBulb", 0f, 0.5f );   //閃爍

        m_AudioMager.PlaySound( 4, true );           //命中
    }

    
}
