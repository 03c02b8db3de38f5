/*
 * Drives a ring of lit squares through timed phases on each FixedUpdate. It accelerates from rest,
 * then runs at constant speed until Stop supplies targets, and keeps that speed until it reaches a
 * point a few squares before the prize. From there it steps one square at a time on the delays in
 * m_DurationList and marks the prize. Each extra square passed to Stop then gets a pause and a run
 * at m_4thSpeed with extra laps before it is marked. The head is a fractional position wrapped
 * modulo m_iSquaresCount, and a queue of lit indices forms its trailing tail; lights and sounds go
 * out only through the callback fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LittleMarioTempoCtrl : MonoBehaviour {

    [SpaceAttribute(8)]
    [Header("第一階段加速")]
    public int m_1stTotalSquare = 4;
    /// <summary>
    /// Phase one covers m_1stTotalSquare squares in m_1stTotalTime seconds starting from rest;
    /// every tail length counts the lit squares trailing behind the head.
    /// </summary>
    public float m_1stTotalTime = 1;
    public int m_1stTailLength = 4;

    /// <summary>
    /// m_2ndSpeed is in squares per second and is used both for the constant phase and for the
    /// approach toward the stepping start point.
    /// </summary>
    [SpaceAttribute(8)]
    [Header("第二階段等速")]
    public float m_2ndSpeed = 44;
    public int m_2ndTailLength = 2;

    [SpaceAttribute(8)]
    [Header("第三階段逐格調整")]
    //index 0 意義表示的時間，有幾個 index 這一步的百分比，1 等於 100%
    public List<float> m_DurationList = new List<float>();

    [SpaceAttribute(8)]
    [Header("第四階段獎勵射燈")]
    public float m_PauseDuration = 1.5f;
    /// <summary>
    /// Squares per second for each bonus run; m_PauseDuration is the wait in seconds before every
    /// bonus run.
    /// </summary>
    public float m_4thSpeed = 44;
    public int m_4thTailLength = 1;
    //摩天輪轉動的圈數，如果已經在終點，因為不希望一停下來就中獎，多轉一下像遊戲的感覺
    public int m_iMoreRound = 1;
    //Prize 要停在的 SquareIndex
    private int m_iTargetSquareIdx = -1;
    //Respin 要停在的 SquareIndex
    private List<int> m_BonusFreeSquareIdxAry = new List<int>();

    //推進的總格子數，推完到 50 格時 -50%m_iSquaresCount 代表第一格
    //也代表速度和累積的殘影
    private Queue<int> m_LightUpQueue = new Queue<int>(); 
    /// <summary>
    /// Squares still to travel before the current run stops; each run's Start step sets it and each
    /// tick subtracts the distance moved.
    /// </summary>
    private float m_fFinalCountDownSquares = -1;

    //Respin
    private float m_fFreeGameCountDownSquares = -1;

    /// <summary>
    /// Receives a square index and on/off for the normal trail light.
    /// </summary>
    public System.Action<int, bool> OnSquareLightUp;
    /// <summary>
    /// Receives brightness values above 0 and below 0.95 from SetLight.
    /// </summary>
    public System.Action<int, float> OnSquareLightUpAlpha;
    /// <summary>
    /// Marks the prize and each bonus square once it is reached.
    /// </summary>
    public System.Action<int, bool> OnSquareLightUpWinning;
    /// <summary>
    /// Raised once when the Finish state is reached, after which the controller idles.
    /// </summary>
    public System.Action OnFinish;

    //播放音效 type, bool, squarie index, 音效是 loop
    public System.Action<int, bool, int> PlaySound;

    /// <summary>
    /// Every position and index wraps modulo this count, so it needs to be above zero.
    /// </summary>
    public int m_iSquaresCount;
    /// <summary>
    /// Fractional head position kept in [0, m_iSquaresCount); its floor is the square lit at the
    /// head.
    /// </summary>
    private float m_fTotalSquares;

    private State m_State;
    /// <summary>
    /// False right after ChangeState, so a state's first tick runs only its Start step and movement
    /// begins on the following tick.
    /// </summary>
    private bool m_bIsStateInit = false;
    /// <summary>
    /// Seconds in the current state; the stepping phase resets it after each step, so there it
    /// measures the wait for the next step.
    /// </summary>
    private float m_fStateCurDuration;
    private float m_fStateCurSpeed;
    private float m_fStateAcceleration;
    /// <summary>
    /// Index of the m_DurationList entry being waited on, equal to the number of steps already
    /// made.
    /// </summary>
    private int m_PreSquareStateIdx;

    public enum State {
        Idle,
        Acceleration,
        ConstantSpeed,
        ControllPosition,
        PreSquareControll,
        FreeSpinPause,
        FreeSpin,
        Finish,
    }

    public enum Sound {
        StartSpeed,
        FullSpeed,
        PreWin,
        WindowDecideWin,
        SmallWin,
        MidWin,
        BigWin,
    }

    /// <summary>
    /// Index into m_BonusFreeSquareIdxAry of the bonus square currently being run to.
    /// </summary>
    private int m_iFreeGameSquaresIdx;

    /// <summary>
    /// Clears bonus squares left from the previous Stop, since Stop only appends to the list.
    /// </summary>
    public void Spin() {
        m_BonusFreeSquareIdxAry.Clear();
        ChangeState(State.Acceleration);
    }

    /// <summary>
    /// _target[0] is the prize and any further entries are bonus squares visited in order
    /// afterwards; at least one entry is needed. The approach phase begins at once, even if
    /// acceleration has not finished.
    /// </summary>
    public void Stop(int[] _target) {
        m_iTargetSquareIdx = _target[0];
        if (_target.Length > 1) {
            for(int i=1; i< _target.Length; ++i) {
                m_BonusFreeSquareIdxAry.Add(_target[i]);
            }
        }
        ChangeState(State.ControllPosition);
    }

    private void FixedUpdate() {
        if(m_State == State.Idle) {
            return;
        }

        {
            switch(m_State) {
                case State.Acceleration:
                    if (m_bIsStateInit == false) {
                        StateAccelerationStart();
                        m_bIsStateInit = true;
                    } else {
                        StateAccelerationUpdate();
                    }
                    break;
                case State.ConstantSpeed:
                    StateConstantSpeedUpdate();
                    break;
                case State.ControllPosition:
                    if(m_bIsStateInit == false) {
                        StateControllPositionStart();
                        m_bIsStateInit = true;
                    } else {
                        StateControllPositionUpdate();
                    }
                    break;
                case State.PreSquareControll:
                    if (m_bIsStateInit == false) {
                        StatePreSquareControllStart();
                        m_bIsStateInit = true;
                    } else {
                        StatePreSquareControllUpdate();
                    }
                    break;
                case State.FreeSpinPause:
                    StatePause();
                    break;
                case State.FreeSpin:
                    if (m_bIsStateInit == false) {
                        StateFreeSpinStart();
                        m_bIsStateInit = true;
                    } else {
                        StateFreeSpinUpdate();
                    }
                    break;
                // Finish lasts a single tick: the callback fires and the controller stays idle
                // until the next Spin.
                case State.Finish:
                    if (OnFinish != null) {
                        OnFinish();
                    }
                    m_State = State.Idle;
                    break;
            }
        }
    }

    private void StateAccelerationStart() {
        m_fStateCurSpeed = 0;
        // From s = a·t²/2 with zero start speed, a = 2s/t²; 4 squares in 1 second gives 8
        // squares/s², ending at 8 squares/s.
        m_fStateAcceleration = (2 * m_1stTotalSquare) / (m_1stTotalTime * m_1stTotalTime);
    }

    private void StateAccelerationUpdate() {
        if(m_fStateCurDuration < m_1stTotalTime) {
            m_fStateCurDuration += Time.fixedDeltaTime;
            // Speed is raised before it moves the head, so the distance covered over the phase
            // comes out close to m_1stTotalSquare rather than exact.
            m_fStateCurSpeed += m_fStateAcceleration * Time.fixedDeltaTime;
            m_fTotalSquares += m_fStateCurSpeed * Time.fixedDeltaTime;
            m_fTotalSquares = m_fTotalSquares % m_iSquaresCount;

            int squareIdx = Mathf.FloorToInt(m_fTotalSquares);
            // The head spends several ticks on one square, so a square is lit and queued only on
            // the first of them.
            if (m_LightUpQueue.Contains(squareIdx) == false) {
                PlaySoundFX(Sound.StartSpeed, true, squareIdx);
                SetLight(squareIdx, 1);
                m_LightUpQueue.Enqueue(squareIdx);
            }
            // The queue holds the head plus up to m_1stTailLength squares; with 4, the sixth lit
            // square turns off the oldest. Only one light leaves per tick, so a shorter tail in
            // the next phase shrinks over several ticks.
            if (m_LightUpQueue.Count > (m_1stTailLength + 1)) {
                int deIdx = m_LightUpQueue.Dequeue();
                SetLight(deIdx, 0);
            }
        } else {
            // -1 marks a sound that is not tied to any square.
            PlaySoundFX(Sound.FullSpeed, true, -1);
            ChangeState(State.ConstantSpeed);
        }
    }

    private void StateConstantSpeedUpdate() {
        m_fTotalSquares += m_2ndSpeed * Time.fixedDeltaTime;
        m_fTotalSquares = m_fTotalSquares % m_iSquaresCount;
        
        int squareIdx = Mathf.FloorToInt(m_fTotalSquares);
        if (m_LightUpQueue.Contains(squareIdx) == false) {
            SetLight(squareIdx, 1);
            m_LightUpQueue.Enqueue(squareIdx);
        }
        if (m_LightUpQueue.Count > (m_2ndTailLength + 1)) {
            int deIdx = m_LightUpQueue.Dequeue();
            SetLight(deIdx, 0);
        }
    }

    private void StateControllPositionStart() {
        // The approach aims m_DurationList.Count squares before the prize so one step per entry
        // lands on it; with 20 squares, prize 2 and three entries, -1 normalizes to 19.
        int targetStopIdx = GetIndexNormalized(m_iTargetSquareIdx - m_DurationList.Count);
        // Forward distance with wraparound: with 20 squares, head 17.3 and stop point 5 it is 20 -
        // 17.3 + 5 = 7.7; with head 3.2 it is 5 - 3.2 = 1.8.
        if (m_fTotalSquares > targetStopIdx) {
            m_fFinalCountDownSquares = m_iSquaresCount - m_fTotalSquares + targetStopIdx;
        } else {
            m_fFinalCountDownSquares = targetStopIdx - m_fTotalSquares;
        }
    }

    private void StateControllPositionUpdate() {
        // The last tick can overshoot the stop point by up to one tick of movement;
        // StatePreSquareControllStart snaps the head back onto it.
        if (m_fFinalCountDownSquares > 0) {

            m_fTotalSquares += m_2ndSpeed * Time.fixedDeltaTime;
            m_fTotalSquares = m_fTotalSquares % m_iSquaresCount;
            m_fFinalCountDownSquares -= (m_2ndSpeed * Time.fixedDeltaTime);

            int squareIdx = Mathf.FloorToInt(m_fTotalSquares);
            if (m_LightUpQueue.Contains(squareIdx) == false) {
                SetLight(squareIdx, 1);
                m_LightUpQueue.Enqueue(squareIdx);
            }
            if (m_LightUpQueue.Count > (m_2ndTailLength + 1)) {
                int deIdx = m_LightUpQueue.Dequeue();
                SetLight(deIdx, 0);
            }
        } else {
            m_PreSquareStateIdx = 0;
            ChangeState(State.PreSquareControll);
        }
    }
    
    private void StatePreSquareControllStart() {
        // Dequeues from the oldest, leaving only the newest square lit before stepping begins.
        int tail = m_LightUpQueue.Count - 1;
        for(int i=0; i<tail; ++i) {
            int squareIdx = m_LightUpQueue.Dequeue();
            SetLight(squareIdx, 0);
        }
        // Snapping to the whole stop point makes each later +1 land exactly on a square.
        m_fTotalSquares = GetIndexNormalized(m_iTargetSquareIdx - m_DurationList.Count);
    }

    private void StatePreSquareControllUpdate() {
        m_fStateCurDuration += Time.fixedDeltaTime;
        if (m_PreSquareStateIdx < m_DurationList.Count) {
            // Each entry is the wait in seconds before one step; with 0.1, 0.2 and 0.4 from stop
            // point 19 of 20, the head moves to 0, 1 and then the prize 2.
            if (m_fStateCurDuration > m_DurationList[m_PreSquareStateIdx]) {
                m_fTotalSquares += 1;
                m_fTotalSquares = m_fTotalSquares % m_iSquaresCount;
                int squareIdx = Mathf.FloorToInt(m_fTotalSquares);
                if (m_LightUpQueue.Contains(squareIdx) == false) {
                    // The final step reaches the prize, which gets the winning light and
                    // decide-win sound instead of a normal light.
                    if (m_PreSquareStateIdx == m_DurationList.Count - 1) {
                        PlaySoundFX(Sound.WindowDecideWin, true, squareIdx);
                        SetWinningLight(m_iTargetSquareIdx, true);
                    } else {
                        PlaySoundFX(Sound.PreWin, true, squareIdx);
                        SetLight(squareIdx, 1);
                    }
                    m_LightUpQueue.Enqueue(squareIdx);
                }
                // Only one square stays lit during stepping; the previous one is switched off
                // after each move.
                if (m_LightUpQueue.Count > (0 + 1)) {
                    int deIdx = m_LightUpQueue.Dequeue();
                    SetLight(deIdx, 0);
                }

                ++m_PreSquareStateIdx;
                m_fStateCurDuration = 0;
            }
        } else if(m_BonusFreeSquareIdxAry.Count > 0) {
            //Respin
            m_iFreeGameSquaresIdx = 0;
            // Bonus squares from Stop lead into a pause and a bonus run; with none, the spin
            // finishes.
            ChangeState(State.FreeSpinPause);
        } else {
            ChangeState(State.Finish);
        }
    }

    //暫停用的
    private void StatePause() {
        m_fStateCurDuration += Time.fixedDeltaTime;
        // The timer starts at zero from ChangeState; at a 0.02 s fixed step a 1.5 s pause lasts
        // about 75 ticks.
        if(m_fStateCurDuration > m_PauseDuration) {
            ChangeState(State.FreeSpin);
        }
    }

    private void StateFreeSpinStart() {
        int targetStopIdx = m_BonusFreeSquareIdxAry[m_iFreeGameSquaresIdx];

        if (m_fTotalSquares > targetStopIdx) {
            // Same wraparound distance as the approach plus m_iMoreRound full laps, so a bonus
            // square at the current position still takes a full turn; with 20 squares, head 2,
            // bonus 7 and one lap, that is 25.
            m_fFinalCountDownSquares = m_iSquaresCount - m_fTotalSquares + targetStopIdx + m_iSquaresCount * m_iMoreRound;
        } else {
            m_fFinalCountDownSquares = targetStopIdx - m_fTotalSquares + m_iSquaresCount * m_iMoreRound;
        }
        PlaySoundFX(Sound.FullSpeed, true, -1);
    }

    private void StateFreeSpinUpdate() {
        // The run ends once at most one square of distance remains.
        if (m_fFinalCountDownSquares > 1) {

            m_fTotalSquares += m_4thSpeed * Time.fixedDeltaTime;
            m_fTotalSquares = m_fTotalSquares % m_iSquaresCount;
            m_fFinalCountDownSquares -= (m_4thSpeed * Time.fixedDeltaTime);

            int squareIdx = Mathf.FloorToInt(m_fTotalSquares);
            if (m_LightUpQueue.Contains(squareIdx) == false) {
                SetLight(squareIdx, 1);
                m_LightUpQueue.Enqueue(squareIdx);
            }
            if (m_LightUpQueue.Count > (m_4thTailLength + 1)) {
                int deIdx = m_LightUpQueue.Dequeue();
                SetLight(deIdx, 0);
            }
        } else {
            int bonusStopSquareIdx = m_BonusFreeSquareIdxAry[m_iFreeGameSquaresIdx];
            PlaySoundFX(Sound.MidWin, true, bonusStopSquareIdx );
            SetWinningLight(bonusStopSquareIdx, true);
            ++m_iFreeGameSquaresIdx;
            // All trail lights are switched off so the next bonus run starts with none lit.
            int bonusCount = m_LightUpQueue.Count;
            for(int i=0; i<bonusCount; ++i) {
                int squareIdx = m_LightUpQueue.Dequeue();
                SetLight(squareIdx, 0);
            }
            // Further bonus squares loop back through the pause; after the last one the spin
            // finishes.
            if(m_iFreeGameSquaresIdx < m_BonusFreeSquareIdxAry.Count) {
                ChangeState(State.FreeSpinPause);
            } else {
                ChangeState(State.Finish);
            }
        }
    }
    
    /// <summary>
    /// Resetting the flag and timer makes the next FixedUpdate run the new state's Start step with
    /// its timer at zero.
    /// </summary>
    private void ChangeState(State _nextState) {
        m_bIsStateInit = false;
        m_fStateCurDuration = 0;
        m_State = _nextState;
    }

    /// <summary>
    /// Brightness 0 or less turns the light off, 0.95 or more turns it on, and anything between
    /// goes to the alpha callback.
    /// </summary>
    private void SetLight(int _idx, float _value) {
        if(_value <= 0) {
            if(OnSquareLightUp != null) {
                OnSquareLightUp(_idx, false);
            }
        } else if(_value >= 0.95f) {
            if (OnSquareLightUp != null) {
                OnSquareLightUp(_idx, true);
            }
        } else {
            if (OnSquareLightUpAlpha != null) {
                OnSquareLightUpAlpha(_idx, _value);
            }
        }
    }

    private void SetWinningLight(int _idx, bool _isEnable) {
       if(OnSquareLightUpWinning != null) {
            OnSquareLightUpWinning(_idx, _isEnable);
        }
    }

    /// <summary>
    /// Wraps any integer onto the ring, with negatives counted back from the end: -3 with 20
    /// squares gives 17.
    /// </summary>
    private int GetIndexNormalized(int _idx) {
        if(_idx >= 0) {
            return _idx % m_iSquaresCount;
        } else {
            return m_iSquaresCount - (Mathf.Abs(_idx) % m_iSquaresCount);
        }
    }

    /// <summary>
    /// The Sound enum is passed on as its int value.
    /// </summary>
    private void PlaySoundFX(Sound _sound, bool _bIsPlay, int _iSquareIdx) {
        if(PlaySound != null) {
            PlaySound((int)_sound, _bIsPlay, _iSquareIdx);
        }
    }
}
