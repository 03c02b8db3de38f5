/*
 * Runs the sequence after a large-payout fish is caught, one frame per Process call. The steps are
 * a coin burst, then after a second a large counting-score object, an eased drag of the fish and
 * score toward the killing player's seat, a pause at a stopping place, an optional wait, and
 * finally coin drops and release. Create resets the instance and must come before Process.
 * SetParameter may follow Create to register a state callback, a wait flag, an extra UI offset and
 * a goal angle. Besides Create, only Process and GotoEnd change the state, and End raises the
 * static OnReleaseEnd with the stopping-place index.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;
using OceanKing;
public class FishCatched
{
    /// <summary>
    /// Raised from End with this catch's stopping-place index and the instance itself.
    /// </summary>
    public delegate void ReleaseBuilderResource(int stoppingPlaceIdx, FishCatched _fishCatched);
    public static event ReleaseBuilderResource OnReleaseEnd;
    /// <summary>
    /// The callback gets each state once, on the first Process call after that state is entered.
    /// </summary>
    public delegate void StateChangeCallback(int placeIdx, FishCatched _fishCatched, enumFishCatchedState state);

    private event StateChangeCallback OnStateChange;
    private GameObject big_coin_number_go;
    private FishCatchedBuilder m_builder;
    public Fish2D m_Fish2D = null;
    public OceanKing_FeatureKind m_KillByFeatureType = OceanKing_FeatureKind.NON;
    /// <summary>
    /// Stopping place this catch uses; its position is an offset from the player's seat, applied in
    /// CreateCountingNumber.
    /// </summary>
    private int m_stoppingPlaceIdx = 0;
    private Vector3 m_stoppingPlacePos = Vector3.zero;
    private float countingTime = 0f;
    /// <summary>
    /// Time spent in the current state; it is zeroed on transitions, and the state thresholds in
    /// Process compare against it.
    /// </summary>
    private float stageTime = 0f;
    public enum enumFishCatchedState
    {
        enumImmediately = 0,
        enumCreateCountingNum,
        enumCountingAndDragBack,
        enumOnStoppingPlace,
        enumWaitEnd,
        enumGotoEnd,
        enumEnd,
        enumEndStop,
        TOTAL_COUNT
    }
    enumFishCatchedState curState = enumFishCatchedState.enumImmediately;
    /// <summary>
    /// TOTAL_COUNT never equals a real state, so the first Process call always reports
    /// enumImmediately to the callback.
    /// </summary>
    enumFishCatchedState lastState = enumFishCatchedState.TOTAL_COUNT;

    //parameters to be revised by notifier
    private bool m_isNeedWaitEnd = false;

    //parameters relative to staring game
    private Vector3 PlayerPos = Vector3.zero;

    //parameters relative to overlay control
    private Vector3 NGUIPlayerPos = Vector3.zero;
    /// <summary>
    /// Seconds the eased drag takes to reach its goal.
    /// </summary>
    public float MOVE_DRAG_TIME = 1f;
    /// <summary>
    /// Start of the drag (fish world position, its UI counterpart and orientation when counting
    /// begins) and its extra UI goal offset and final angle.
    /// </summary>
    private Vector3 TriggerHitPosition
    {
        get;
        set;
    }
    private Vector3 TriggerHitPositionNGUI
    {
        get;
        set;
    }
    private float TriggerHitOrientation
    {
        get;
        set;
    }
    private Vector3 GoalPositionNGUIoffset
    {
        get;
        set;
    }
    private float GoalOrientation
    {
        get;
        set;
    }
    public void Create(FishCatchedBuilder _builder, Fish2D _fish2D, int _stoppingPlaceIdx, Vector3 _stoppingPlacePos, OceanKing_FeatureKind _KillByFeatureType = OceanKing_FeatureKind.NON)
    {
        m_Fish2D = _fish2D;
        m_stoppingPlaceIdx = _stoppingPlaceIdx;
        m_stoppingPlacePos = _stoppingPlacePos;
        m_builder = _builder;
        m_KillByFeatureType = _KillByFeatureType;
        countingTime = 0f;
        stageTime = 0f;
        curState = enumFishCatchedState.enumImmediately;
        lastState = enumFishCatchedState.TOTAL_COUNT;
        GoalPositionNGUIoffset = Vector3.zero;
        int seatID = PlayerInfoManager.Instance.m_iSeatID;
        // Default goal angle depends on the local seat: -90 for seats above 1 and 90 for seats 0
        // and 1; SetParameter may override it.
        GoalOrientation = (seatID > 1) ? -90 : 90;
    }
    public void SetParameter(StateChangeCallback callback, bool needWaitEnd, Vector3 offsetPos, float fOrientation)
    {
        // Replaces any earlier callback rather than adding to it.
        OnStateChange = callback;
        m_isNeedWaitEnd = needWaitEnd;
        GoalPositionNGUIoffset = offsetPos;
        GoalOrientation = fOrientation;
    }

    public void Process()
    {
        countingTime += Time.deltaTime;
        // The notification comes before the switch, so the callback sees a state on the frame
        // after it was set, before that state's own work runs.
        if (lastState != curState)
        {
            lastState = curState;
            if (OnStateChange != null)
            {
                OnStateChange(m_stoppingPlaceIdx, this, curState);
            }
        }
        switch (curState)
        {
            // Lasts a single frame: the burst is fired and the state moves on.
            case enumFishCatchedState.enumImmediately:
                CoinExplosion();
                curState = enumFishCatchedState.enumCreateCountingNum;
                stageTime = 0f;
                break;
            case enumFishCatchedState.enumCreateCountingNum:
                stageTime += Time.deltaTime;
                // About one second passes before the counting number appears.
                if (stageTime > 1f)
                {
                    CreateCountingNumber();
                    curState = enumFishCatchedState.enumCountingAndDragBack;
                    stageTime = 0f;
                }

                break;
            case enumFishCatchedState.enumCountingAndDragBack:
                stageTime += Time.deltaTime;
                // Returns true at once for a fish that is not large-odds or has no counting
                // object, so such catches pass through this state in one frame.
                bool isTargetPos = MoveToTargetPosition();
                //計分結束並返回右方player位置
                if (isTargetPos)
                {
                    curState = enumFishCatchedState.enumOnStoppingPlace;
                    stageTime = 0f;
                }

                break;
            case enumFishCatchedState.enumOnStoppingPlace:
                stageTime += Time.deltaTime;
                // A fish that is not large-odds, or a failed ShowLargeCountingScore, leaves the
                // number object null; counting is then treated as finished.
                bool is_finish_counting = big_coin_number_go == null || big_coin_number_go.GetComponentInChildren<OceanKing_StageCountingScore>().bIsFinish;
                //計分結束並返回右方player位置
                if (stageTime > 1f && is_finish_counting)
                {
                    // With m_isNeedWaitEnd the catch stays here until at least 6 seconds have
                    // passed and counting is done, then enters the wait. Without it, the catch
                    // ends once more than 1 second has passed and counting is done.
                    if (m_isNeedWaitEnd)
                    {
                        if (stageTime >= 6f)
                        {
                            stageTime = 0;
                            curState = enumFishCatchedState.enumWaitEnd;
                        }
                    }
                    else
                    {
                        stageTime = 0f;
                        curState = enumFishCatchedState.enumEnd;
                    }
                }
                break;
            case enumFishCatchedState.enumWaitEnd:
                stageTime += Time.deltaTime;
                // The wait lasts at most 30 seconds; GotoEnd can end it sooner.
                if (stageTime > 30f)
                {
                    curState = enumFishCatchedState.enumEnd;
                    stageTime = 0f;
                }
                break;
            // Reached through GotoEnd; End runs on the next frame.
            case enumFishCatchedState.enumGotoEnd:
                curState = enumFishCatchedState.enumEnd;
                break;
            case enumFishCatchedState.enumEnd:
                End();
                curState = enumFishCatchedState.enumEndStop;
                stageTime = 0f;
                break;
            // Terminal state: Process does nothing more.
            case enumFishCatchedState.enumEndStop:
                break;
            default:
                break;
        }

    }

    #region Waiting for End Function
    /// <summary>
    /// Lets an owner find catches parked in the wait state and release them with GotoEnd.
    /// </summary>
    public bool IsWaitToEnd()
    {
        return (curState == enumFishCatchedState.enumWaitEnd) ? true : false;
    }
    /// <summary>
    /// Overwrites whatever state is current, so calling this earlier also jumps straight to End on
    /// the following frames.
    /// </summary>
    public void GotoEnd()
    {
        curState = enumFishCatchedState.enumGotoEnd;
    }
    #endregion

    #region Private Function
    /// <summary>
    /// Only the local player's large-odds catches get the burst. It is overlaid at the fish's
    /// screen spot, parented to the UI camera, given z 0 and unit scale.
    /// </summary>
    private void CoinExplosion()
    {
        if (m_Fish2D.isLargeOddFish)
        {
            bool isOtherPlayer = PlayerInfoManager.Instance.IsOtherPlayersSeat(m_Fish2D.KillPlayerSeatID);
            if (!isOtherPlayer)
            {
                Vector3 vPosition = m_Fish2D.craft.vShiftPosition;
                GameObject coin_explosion = m_Fish2D.CreateExplosionCoin();        // add
                if (coin_explosion != null)
                {
                    OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._coin_bomb, 1, false);
                    NGUIMath.OverlayPosition(coin_explosion.transform, vPosition, m_Fish2D.m_WorldCam, m_Fish2D.m_UiCam);
                    coin_explosion.transform.parent = m_Fish2D.m_UiCam.transform;
                    coin_explosion.transform.localPosition = new Vector3(coin_explosion.transform.localPosition.x, coin_explosion.transform.localPosition.y, 0);
                    coin_explosion.transform.localScale = new Vector3(1, 1);
                }
            }
        }
    }
    /// <summary>
    /// Records where the drag starts and computes its world and UI goals. This runs for large-odds
    /// fish of any seat; whether the killer is another player only changes the goals.
    /// </summary>
    private void CreateCountingNumber()
    {
        if (m_Fish2D.isLargeOddFish)
        {
            bool isOtherPlayer = PlayerInfoManager.Instance.IsOtherPlayersSeat(m_Fish2D.KillPlayerSeatID);
            {
                Vector3 vPosition = m_Fish2D.craft.vShiftPosition;
                TriggerHitPosition = vPosition;
                float orientation = m_Fish2D.craft.fOrientation;
                TriggerHitOrientation = orientation;
                int selfSeatID = PlayerInfoManager.Instance.m_iSeatID;
                // The UI start point is mirrored when the local seat is above 1.
                TriggerHitPositionNGUI = (selfSeatID > 1) ? -vPosition : vPosition;
                try
                {
                    // On an exception the error is logged and big_coin_number_go keeps its earlier
                    // value (null on a fresh instance), so the drag is skipped and counting counts
                    // as finished.
                    big_coin_number_go = OceanKing_CoinNumHandler.Instance.ShowLargeCountingScore(m_Fish2D.FishWin, m_Fish2D.nBet, isOtherPlayer, m_KillByFeatureType);
                }catch (System.Exception excp)
                {
                    Debug.LogError(excp.ToString());
                }

                int seatID = m_Fish2D.KillPlayerSeatID;
                Transform playerPos = PlayerInfoManager.Instance.GetPlayerPosition(seatID);
                Transform playerPos_NGUI = PlayerInfoManager.Instance.GetNGUIPlayerPosition(seatID);
                PlayerPos = playerPos.position;
                NGUIPlayerPos = playerPos_NGUI.localPosition;
                if (!isOtherPlayer)
                {
                    // For the local player's own catch, the stopping offset is added for seats 0
                    // and 1 and subtracted for higher seats. The UI goal also includes
                    // GoalPositionNGUIoffset and flips sign once more when seats are reversed.
                    PlayerPos += (seatID <= 1) ? m_stoppingPlacePos : -m_stoppingPlacePos;
                    if (!PlayerInfoManager.Instance.IsReverseSeat)
                    {
                        NGUIPlayerPos += (seatID <= 1) ? m_stoppingPlacePos + GoalPositionNGUIoffset : -(m_stoppingPlacePos + GoalPositionNGUIoffset);
                    }
                    else
                    {
                        NGUIPlayerPos += (seatID <= 1) ? -(m_stoppingPlacePos + GoalPositionNGUIoffset) : (m_stoppingPlacePos + GoalPositionNGUIoffset);
                    }
                }
                else
                {
                    // Other players' catches use a fixed vertical offset instead of a stopping
                    // place. Seat 0 moves 250 up in world and UI; seat 2 moves 250 down in world
                    // and 130 down in UI when seats are not reversed.
                    PlayerPos += new Vector3(0, ((seatID <= 1) ? 250 : -250), 0); 
                    if (!PlayerInfoManager.Instance.IsReverseSeat)
                    {
                        NGUIPlayerPos += new Vector3(0, ((seatID <= 1) ? 250 : -130), 0);
                    }
                    else
                    {
                        NGUIPlayerPos += new Vector3(0, ((seatID <= 1) ? -130 : 250), 0);
                    }
                }
             }
        }
    }

    private bool MoveToTargetPosition()
    {
        // Eased interpolation: k is stageTime / MOVE_DRAG_TIME clamped to 1, then sin(k·π/2). With
        // MOVE_DRAG_TIME 1 and stageTime 0.5, k is 0.5 and the eased value about 0.707, so motion
        // starts fast and slows near the goal.
        if (m_Fish2D.isLargeOddFish && big_coin_number_go != null)
        {
            //counting + moving along with sine-eased dragging
            float fKValue = stageTime / MOVE_DRAG_TIME;
            if (fKValue > 1f)
            {
                fKValue = 1f;
            }
            fKValue = Mathf.Sin(fKValue * Mathf.PI / 2);
            Vector3 vPos = Vector3.Lerp(TriggerHitPosition, PlayerPos, fKValue);
            Vector3 vPosLocal = Vector3.Lerp(TriggerHitPositionNGUI, NGUIPlayerPos, fKValue);
            float orientation = Mathf.Lerp(TriggerHitOrientation, GoalOrientation, fKValue);

            Vector3 pos;
            {
                pos = new Vector3();
                // Converts the world point into craft coordinates by shifting by half the ocean
                // size and flipping y; a world x of 0 becomes half the ocean width.
                pos.x = vPos.x + (OceanKingGameData.conOceanWidth) / 2;
                pos.y = -vPos.y + OceanKingGameData.conOceanHeight / 2;

            }
            bool finishMoving = false;
            // Movement counts as finished when a frame computes the same position already written,
            // which happens the frame after the eased value reaches 1.
            if (m_Fish2D.craft.vPosition == pos)
            {
                finishMoving = true;
            }
            m_Fish2D.craft.vPosition = pos;
            big_coin_number_go.transform.localPosition = vPosLocal;
            big_coin_number_go.transform.localScale = new Vector3(1f, 1f, 1f);
            m_Fish2D.craft.fOrientation = orientation;
            return finishMoving;
        }
        return true;
    }
    /// <summary>
    /// Drops coins from the fish's current position, closes the counting object if there is one,
    /// and raises OnReleaseEnd.
    /// </summary>
    private void End()
    {
        bool isOtherPlayer = PlayerInfoManager.Instance.IsOtherPlayersSeat(m_Fish2D.KillPlayerSeatID);
        OceanKing_DropItemSystem.Instance.DropCoins(m_Fish2D.craft.vShiftPosition, m_Fish2D.nBet, isOtherPlayer, m_Fish2D.KillPlayerSeatID, m_Fish2D.FishWin, true);
        if (big_coin_number_go != null)
            OceanKing_CoinNumHandler.Instance.FinishedLargeCountingScore(big_coin_number_go);
        OnReleaseEnd(m_stoppingPlaceIdx, this);
    }
    #endregion
}
