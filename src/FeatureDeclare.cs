/*
 * Drives the on-screen bonus sign as a time-based state machine whose states each show one
 * GameObject from m_AllState. Trigger sets the seat and either starts the local-seat intro
 * (SlideIn, then Loop, then a pull-back toward a bottom corner) or, for another player's seat,
 * jumps straight into the counting state for that seat's corner. TriggerCountingScore stores the
 * win and enters a counting state, where Update counts the corner's label up from 0 to the win
 * over COUNTING_SCORE_TIME before settling in DropCoin. Seat ids are mirrored by
 * UnitySeatIDtoNGUISeatID on a reversed board, and CorrectPosition keeps the sign aligned with the
 * seat's player UI on every frame of the pull-back and counting states.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs a DeclareState with the GameObject that ChangeState shows while that state is current.
/// </summary>
[System.Serializable]
public class StateObj
{
    public DeclareState m_dState;
    public GameObject m_targetGO;   
}

public class FeatureDeclare : MonoBehaviour
{
    List<UnitySteer2D.Behaviors.Fish2D> m_DieFishesList;
    /// <summary>
    /// Scanned by ChangeState on every switch; entries matching the new state are shown and every
    /// other active entry is hidden.
    /// </summary>
    public StateObj[] m_AllState;
    public DeclareState m_CurrentState;
    GameObject m_CurrentActiveObj;
    public int iSeatID;
    
    // 防呆判斷
    bool isStart = false;

    // 計時
    public float COUNTING_SCORE_TIME;
    /// <summary>
    /// Seconds since the last ChangeState, advanced by every Update; each state's timeout and the
    /// count-up are measured against it.
    /// </summary>
    float fCurStateTime = 0.0f;
    /// <summary>
    /// Amount to count up to, set only by TriggerCountingScore; on a fresh instance it is 0 until
    /// then.
    /// </summary>
    int win = 0;

    // NGUI_Label
    public UILabel m_CountingScoreDL;
    public UILabel m_CountingScoreDR;
    public UILabel m_CountingScoreUL;
    public UILabel m_CountingScoreUR;

    public Animator[] m_TriggerStartAnima;

    /// <summary>
    /// Seat index after the reversal mapping, cached by Trigger for the corner choice and for
    /// CorrectPosition in Update.
    /// </summary>
    int iNGUISeatID;
    float m_fWidth, m_fHeight, m_fScale;
    /// <summary>
    /// Resets to the idle Init state with a cleared timer; Update does nothing while in Init.
    /// </summary>
    private void Init()
    {
        m_DieFishesList = new List<UnitySteer2D.Behaviors.Fish2D>();
        m_CurrentState = DeclareState.Init;
        fCurStateTime = 0.0f;
        isStart = false;
    }
    
    public void Trigger(int _iSeatID, Camera _uiCameraObj)
    {
        iSeatID = _iSeatID;
        isStart = true;
        var _isOtherPlayersSeat = PlayerInfoManager.Instance.IsOtherPlayersSeat(iSeatID);
        // The sign must carry a UIAnchor, which is given the caller's camera.
        GetComponent<UIAnchor>().uiCamera = _uiCameraObj;

        // init _iNGUISeatID
        iNGUISeatID = UnitySeatIDtoNGUISeatID(iSeatID);

        if (!_isOtherPlayersSeat)
        {
            // The local player's sign plays the intro, which Update walks through SlideIn, Loop
            // and a pull-back.
            ChangeState(DeclareState.SlideIn);
        }

        // Ratio of screen width to height, for example 1920 by 1080 gives about 1.78.
        m_fWidth = Screen.width;
        m_fHeight = Screen.height;
        m_fScale = m_fWidth / m_fHeight;

        if (_isOtherPlayersSeat)
        {
            // Another player's sign skips the intro and counts at its own corner; win still holds
            // the instance's current value (0 before TriggerCountingScore), so this count shows 0
            // until TriggerCountingScore re-enters the state with the real win. A mapped seat of
            // -1 matches no branch and leaves the state unchanged.
            if (iNGUISeatID == 0)
            {
                ChangeState(DeclareState.CollectScoreAndDLCounting);
            }
            else if (iNGUISeatID == 1)
            {
                ChangeState(DeclareState.CollectScoreAndDRCounting);
            }
            else if (iNGUISeatID == 2)
            {
                ChangeState(DeclareState.CollectScoreAndULCounting);
            }
            else if (iNGUISeatID == 3)
            {
                ChangeState(DeclareState.CollectScoreAndURCounting);
            }

            for (int i = 0; i < m_TriggerStartAnima.Length; i++)
            {
                // IsStart is cleared on every trigger animator for a remote seat;
                // TriggerCountingScore sets it again.
                m_TriggerStartAnima[i].SetBool("IsStart", false);
            }
        }
    }

    public void TriggerCountingScore(int _totalWin)
    {
        win = _totalWin;

        bool _isOtherPlayersSeat = PlayerInfoManager.Instance.IsOtherPlayersSeat(iSeatID);

        // init _iNGUISeatID
        int _iNGUISeatID = UnitySeatIDtoNGUISeatID(iSeatID);

        // Remote seats count at the corner given by the mapped seat; the local seat counts at DL
        // for ids 0 and 3 and at DR otherwise, using the unmapped id.
        if (_isOtherPlayersSeat)
        {
            if (_iNGUISeatID == 0)
            {
                ChangeState(DeclareState.CollectScoreAndDLCounting); // Show DL slideout + this seat win
            }
            else if (_iNGUISeatID == 1)
            {
                ChangeState(DeclareState.CollectScoreAndDRCounting); // Show DR slideout + this seat win
            }
            else if (_iNGUISeatID == 2)
            {
                ChangeState(DeclareState.CollectScoreAndULCounting); // Show UL slideout + this seat win
            }
            else if (_iNGUISeatID == 3)
            {
                ChangeState(DeclareState.CollectScoreAndURCounting); // Show UR slideout + this seat win
            }

            for (int i = 0; i < m_TriggerStartAnima.Length; i++)
            {
                // IsStart is set true on every trigger animator in both branches.
                m_TriggerStartAnima[i].SetBool("IsStart", true);
            }
        }
        else
        {
            if (iSeatID == 0 || iSeatID == 3)
            {
                ChangeState(DeclareState.CollectScoreAndDLCounting);
            }
            else
            {
                ChangeState(DeclareState.CollectScoreAndDRCounting);
            }

            for (int i = 0; i < m_TriggerStartAnima.Length; i++)
            {
                m_TriggerStartAnima[i].SetBool("IsStart", true);
            }
        }
    }

    void Update()
    {
        bool bIsCountingScoreFinish = false;

        fCurStateTime += Time.deltaTime;

        switch (m_CurrentState)
        {
            case DeclareState.Init:
                break;

            case DeclareState.SlideIn:

                // The intro lasts a little over 1.13 s: SlideIn moves to Loop after 0.83 s, and
                // Loop picks a pull-back after a further 0.3 s, because ChangeState zeroes the
                // timer.
                if (fCurStateTime > 0.83f)
                {
                    ChangeState(DeclareState.Loop);
                }

                break;
            case DeclareState.Loop:

                if (fCurStateTime > 0.3f)
                {
                    // 左下，右下共用此方向
                    if (iSeatID == 0 || iSeatID == 3)
                    {
                        ChangeState(DeclareState.PullBackToDLSeat);
                    }
                    else
                    {
                        ChangeState(DeclareState.PullBackToDRSeat);
                    }
                }

                break;
            case DeclareState.PullBackToDLSeat:

                // Pull-back states only keep the sign aligned with the seat UI and stay until
                // TriggerCountingScore changes state.
                CorrectPosition(iNGUISeatID);

                break;
            case DeclareState.PullBackToDRSeat:

                CorrectPosition(iNGUISeatID);

                break;
            case DeclareState.JumpScore:
                break;
            case DeclareState.CollectScoreAndDLCounting:

                CorrectPosition(iNGUISeatID);

                // CountingScore reads fCurStateTime, which ChangeState zeroed on entry, so the
                // count always starts from 0.
                bIsCountingScoreFinish = CountingScore(fCurStateTime);
                if (bIsCountingScoreFinish)
                {
                    // Assigned directly rather than through ChangeState, so the counting state's
                    // GameObject stays shown and the timer is not reset.
                    m_CurrentState = DeclareState.DropCoin;
                }

                break;
            case DeclareState.CollectScoreAndDRCounting:

                CorrectPosition(iNGUISeatID);

                bIsCountingScoreFinish = CountingScore(fCurStateTime);
                if (bIsCountingScoreFinish)
                {
                    m_CurrentState = DeclareState.DropCoin;
                }

                break;

            case DeclareState.CollectScoreAndULCounting:

                CorrectPosition(iNGUISeatID);

                bIsCountingScoreFinish = CountingScore(fCurStateTime);
                if (bIsCountingScoreFinish)
                {
                    m_CurrentState = DeclareState.DropCoin;
                }

                break;

            case DeclareState.CollectScoreAndURCounting:

                CorrectPosition(iNGUISeatID);

                bIsCountingScoreFinish = CountingScore(fCurStateTime);
                if (bIsCountingScoreFinish)
                {
                    m_CurrentState = DeclareState.DropCoin;
                }

                break;
            // DropCoin and JumpScore do nothing; the sign stays as it is until the state is
            // changed again or the object is destroyed.
            case DeclareState.DropCoin:
                break;
        }
    }

    private void CorrectPosition(int iSeatUIID)
    {
        // Takes the world x of the player UI background at iSeatID, keeping the sign's own y and
        // z.
        Vector3 _pos = PlayerInfoManager.Instance.m_PlayerUIs[iSeatID].Bg.transform.position;

        Vector3 _pos2 = this.gameObject.transform.position;
        _pos2.x = _pos.x;

        this.gameObject.transform.position = _pos2;

        float _posBias;
        if (PlayerInfoManager.Instance.IsReverseSeat)
        {
            // The sign is then pushed 680 local units sideways: in the normal layout seats 0 and 2
            // go +680 and seats 1 and 3 go -680, and a reversed board swaps the signs. Because x
            // is copied afresh each frame, the offset does not accumulate.
            _posBias = iSeatID == 0 || iSeatID == 2 ? -680 : 680;
        }
        else
        {
            _posBias = iSeatID == 0 || iSeatID == 2 ? 680 : -680;
        }

        this.gameObject.transform.localPosition += new Vector3(_posBias, 0, 0);
    }

    void ChangeState(DeclareState _targetState, bool isTriggerStart = false)
    {
      
        // Zeroing the timer makes every state's timeout and the count-up start from this switch.
        fCurStateTime = 0.0f;

        m_CurrentState = _targetState; // 不管如何都要切換狀態

        // If several entries share the target state all are shown and the last becomes
        // m_CurrentActiveObj; if none match, every state object ends up hidden.
        for (int i = 0; i < m_AllState.Length; i++)
        {
            if (m_AllState[i].m_dState == _targetState)
            {
                m_CurrentActiveObj = m_AllState[i].m_targetGO;
                m_CurrentActiveObj.SetActive(true);
            }
            else
            {
                if (m_AllState[i].m_targetGO.activeSelf == true)
                {
                    m_AllState[i].m_targetGO.SetActive(false);
                }
            }
        }
    }

    bool CountingScore(float _cTime)
    {
        if (_cTime < COUNTING_SCORE_TIME)
        {
            // Lerp over elapsed / COUNTING_SCORE_TIME, truncated toward zero: with win 1000 and a
            // 2 s count, 0.5 s shows 250 and 1.99 s shows 995. N0 formatting adds group
            // separators, for example 12,345.
            int showCoinValue = (int)Mathf.Lerp(0, win, _cTime / COUNTING_SCORE_TIME);
            if (m_CurrentState == DeclareState.CollectScoreAndDLCounting)
            {
                m_CountingScoreDL.text = string.Format("{0:N0}", showCoinValue);
            }
            else if (m_CurrentState == DeclareState.CollectScoreAndDRCounting)
            {
                m_CountingScoreDR.text = string.Format("{0:N0}", showCoinValue);
            }
            else if (m_CurrentState == DeclareState.CollectScoreAndURCounting)
            {
                m_CountingScoreUR.text = string.Format("{0:N0}", showCoinValue);
            }
            else if (m_CurrentState == DeclareState.CollectScoreAndULCounting)
            {
                m_CountingScoreUL.text = string.Format("{0:N0}", showCoinValue);
            }

            return false;
        }
        else
        {
            // Once the time is up the exact win is written, so truncation never leaves a short
            // final value, and true tells Update to move to DropCoin. A COUNTING_SCORE_TIME of 0
            // or less lands here on the first frame.
            if (m_CurrentState == DeclareState.CollectScoreAndDLCounting)
            {
                m_CountingScoreDL.text = string.Format("{0:N0}", win);
            }
            else if (m_CurrentState == DeclareState.CollectScoreAndDRCounting)
            {
                m_CountingScoreDR.text = string.Format("{0:N0}", win);
            }
            else if (m_CurrentState == DeclareState.CollectScoreAndURCounting)
            {
                m_CountingScoreUR.text = string.Format("{0:N0}", win);
            }
            else if (m_CurrentState == DeclareState.CollectScoreAndULCounting)
            {
                m_CountingScoreUL.text = string.Format("{0:N0}", win);
            }

            return true;
        }
    }

    /// <summary>
    /// With IsReverseSeat the ids are mirrored, 0 and 3 swapping and 1 and 2 swapping; otherwise
    /// they pass through. Under reversal any id outside 0 to 3 returns -1.
    /// </summary>
    int UnitySeatIDtoNGUISeatID(int _unitySeatID)
    {
        int _iNGUISeatID = -1;

        if (PlayerInfoManager.Instance.IsReverseSeat)
        {
            if (_unitySeatID == 0)
            {
                _iNGUISeatID = 3;
            }
            else if (_unitySeatID == 1)
            {
                _iNGUISeatID = 2;
            }
            else if (_unitySeatID == 2)
            {
                _iNGUISeatID = 1;
            }
            else if (_unitySeatID == 3)
            {
                _iNGUISeatID = 0;
            }
        }
        else
        {
            _iNGUISeatID = _unitySeatID;
        }

        return _iNGUISeatID;
    }
}
