/*
 * Moves the player's own rank item between two horizontal tracks (main and waiting) and among
 * three x slots (left, center, right), each move running as a coroutine that samples an
 * AnimationCurve. InitData supplies the track y values and slot x values. Start caches the item
 * object and sets the state to main track and center, and SetInitPosition snaps the item to a
 * slot. Vertical state changes when a vertical move begins, while horizontal state changes only
 * when a horizontal move ends, so the next horizontal move starts from the slot last reached.
 * OnDrawGizmos draws the tracks and slots in the editor.
 */
using System.Collections;
using UnityEngine;

namespace Arena
{
    /// <summary>
    /// Duration in seconds, plus a curve that maps normalized time (0 to 1) to the lerp fraction
    /// between the two end positions.
    /// </summary>
    [System.Serializable]
    public class RankAnimation
    {
        public float m_fDuration;
        public AnimationCurve m_AnimationCurve;
    }

    public class RankSelfCtrl : MonoBehaviour
    {
        /// <summary>
        /// Switched as soon as a vertical move starts; horizontal moves read it to decide whether
        /// to wait a frame first.
        /// </summary>
        public enum VerticalState
        {
            MAIN_TRACK = 0,
            WAITING_TRACK = 1,
        }

        /// <summary>
        /// Names the three x slots; the state is used as the start point of the next horizontal
        /// move.
        /// </summary>
        public enum HorizontalState
        {
            LEFT = 0,
            CENTER = 1,
            RIGHT = 2,
        }

        [Header("【Object Reference】")]
        public RankItem m_RankSelfItem;

        [Header("【Parameter Setting】")]
        [Tooltip("物件移出排行榜的動畫控制")]
        public RankAnimation m_MoveOutAnima;

        [Tooltip("物件移入排行榜的動畫控制")]
        public RankAnimation m_MoveInAnima;

        [Tooltip("物件水平移動的動畫控制")]
        public RankAnimation m_MoveHorizonAnima;

        private float m_MainTrackYPos = 0.0f;
        private float m_WaitingTrackYPos = 0.0f;
        private float m_LeftXPos = 0.0f;
        private float m_CenterXPos = 0.0f;
        private float m_RightXPos = 0.0f;
        /// <summary>
        /// Cached in Start, so SetInitPosition and every move need Start to have run first.
        /// </summary>
        private GameObject m_RankSelfGO;
        private VerticalState m_VerticalState = VerticalState.MAIN_TRACK;
        private HorizontalState m_HorizontalState;
        /// <summary>
        /// Elapsed time of the current move of each kind, reset to zero when that move starts.
        /// </summary>
        private float m_MoveOutAnimaCurTime;
        private float m_MoveHorizonAnimaCurTime;
        private float m_MoveInAnimaCurTime;

        //-----------------------------------
        // Component Method
        //-----------------------------------

        public void InitData(float mtYPos, float wtYPos, float lXPos, float cXPos, float rXPos)
        {
            m_MainTrackYPos = mtYPos;
            m_WaitingTrackYPos = wtYPos;
            m_LeftXPos = lXPos;
            m_CenterXPos = cXPos;
            m_RightXPos = rXPos;
        }

        void Start()
        {
            m_RankSelfGO = m_RankSelfItem.gameObject;
            m_VerticalState = VerticalState.MAIN_TRACK;
            m_HorizontalState = HorizontalState.CENTER;
        }

        //--------------------
        // Setter & Getter
        //--------------------   

        public HorizontalState GetHorizontalState
        {
            // During a horizontal move this still reports the starting slot; it changes only once
            // the move finishes.
            get { return m_HorizontalState; }
        }

        public void SetRankItemData(RankItemData _rankItemData)
        {
            m_RankSelfItem.SetData(_rankItemData, false);
        }

        public void SetInitPosition(HorizontalState _hState)
        {
            // Any value other than LEFT or CENTER places the item right; y is always the main
            // track, while the vertical state is left unchanged.
            m_HorizontalState = _hState;

            if (_hState == HorizontalState.LEFT)
            {
                m_RankSelfGO.transform.localPosition = new Vector3(m_LeftXPos, m_MainTrackYPos, 0.0f);
            }
            else if (_hState == HorizontalState.CENTER)
            {
                m_RankSelfGO.transform.localPosition = new Vector3(m_CenterXPos, m_MainTrackYPos, 0.0f);
            }
            else
            {
                m_RankSelfGO.transform.localPosition = new Vector3(m_RightXPos, m_MainTrackYPos, 0.0f);
            }
        }

        public void MoveOut()
        {
            StartCoroutine(MoveOutAnima(0.0f));
        }
        
        public void MoveIn()
        {
            StartCoroutine(MoveInAnima(0.0f));
        }

        public void MoveToLeft()
        {
            StartCoroutine(MoveToLeftAnima(0.0f));
        }

        public void MoveToCenter()
        {
            StartCoroutine(MoveToCenterAnima(0.0f));
        }

        public void MoveToRight()
        {
            StartCoroutine(MoveToRightAnima(0.0f));
        }

        /// <summary>
        /// Move out from main track to waiting track.
        /// </summary>
        private IEnumerator MoveOutAnima(float _startDelay)
        {
            yield return new WaitForSeconds(_startDelay);
            // Switching the state before moving means a horizontal move started meanwhile already
            // sees WAITING_TRACK.
            m_VerticalState = VerticalState.WAITING_TRACK;
            m_MoveOutAnimaCurTime = 0.0f;

            // A duration of zero skips the loop and leaves the item where it is; there is no final
            // snap, so the end y is whatever the last curve sample gives.
            while(m_MoveOutAnimaCurTime < m_MoveOutAnima.m_fDuration)
            {
                m_MoveOutAnimaCurTime += Time.deltaTime;

                var _pos = m_RankSelfGO.transform.localPosition;
                // With a linear curve and a duration of 0.5 s, after 0.25 s y is halfway between
                // the main and waiting tracks.
                _pos.y = Mathf.Lerp(m_MainTrackYPos, m_WaitingTrackYPos, m_MoveOutAnima.m_AnimationCurve.Evaluate(m_MoveOutAnimaCurTime / m_MoveOutAnima.m_fDuration));
                m_RankSelfGO.transform.localPosition = _pos;

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Move in from waiting track to main track.
        /// </summary>
        private IEnumerator MoveInAnima(float _startDelay)
        {
            yield return new WaitForSeconds(_startDelay);
            // Marked as back on the main track at the start, before the item has actually arrived
            // there.
            m_VerticalState = VerticalState.MAIN_TRACK;
            m_MoveInAnimaCurTime = 0.0f;

            while(m_MoveInAnimaCurTime < m_MoveInAnima.m_fDuration)
            {
                m_MoveInAnimaCurTime += Time.deltaTime;

                var _pos = m_RankSelfGO.transform.localPosition;
                // The same sampling as MoveOutAnima with the end points swapped, so the curve runs
                // from the waiting track up to the main track.
                _pos.y = Mathf.Lerp(m_WaitingTrackYPos, m_MainTrackYPos, m_MoveInAnima.m_AnimationCurve.Evaluate(m_MoveInAnimaCurTime / m_MoveInAnima.m_fDuration));
                m_RankSelfGO.transform.localPosition = _pos;

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Move horizontally to specific x Position.
        /// </summary>
        private IEnumerator MoveToLeftAnima(float _startDelay)
        {
            yield return new WaitForSeconds(_startDelay);

            // The timer is reset before the start slot is chosen, because the already-left case
            // overwrites it to skip the loop.
            m_MoveHorizonAnimaCurTime = 0.0f;

            // On the main track the move waits one extra frame before starting; on the waiting
            // track it starts at once.
            if(m_VerticalState == VerticalState.MAIN_TRACK)
            {
                yield return null;
            }

            float _fromXPos = 0.0f;
            float _toXPos = 0.0f;

            _toXPos = m_LeftXPos;

            // The start x comes from the slot last reached; if the item is already left, the timer
            // is set to full duration so the loop is skipped and only the state is reassigned.
            if ( m_HorizontalState == HorizontalState.CENTER){
                _fromXPos = m_CenterXPos;

            }else if ( m_HorizontalState == HorizontalState.RIGHT){
                _fromXPos = m_RightXPos;
            }else{
                m_MoveHorizonAnimaCurTime = m_MoveHorizonAnima.m_fDuration;
            }

            while (m_MoveHorizonAnimaCurTime < m_MoveHorizonAnima.m_fDuration)
            {
                m_MoveHorizonAnimaCurTime += Time.deltaTime;

                var _pos = m_RankSelfGO.transform.localPosition;
                // Only x changes, so this can run alongside a vertical move without undoing its y.
                _pos.x = Mathf.Lerp(_fromXPos, _toXPos, m_MoveHorizonAnima.m_AnimationCurve.Evaluate(m_MoveHorizonAnimaCurTime / m_MoveHorizonAnima.m_fDuration));
                m_RankSelfGO.transform.localPosition = _pos;

                yield return new WaitForEndOfFrame();
            }

            // Updated only after the loop, so another move begun earlier still starts from the old
            // slot.
            m_HorizontalState = HorizontalState.LEFT;
        }

        private IEnumerator MoveToRightAnima(float _startDelay)
        {
            yield return new WaitForSeconds(_startDelay);

            m_MoveHorizonAnimaCurTime = 0.0f;

            if (m_VerticalState == VerticalState.MAIN_TRACK)
            {
                yield return null;
            }

            float _fromXPos = 0.0f;
            float _toXPos = 0.0f;

            _toXPos = m_RightXPos;

            if (m_HorizontalState == HorizontalState.CENTER)
            {
                // The start x comes from the slot last reached; if the item is already right, the
                // loop is skipped.
                _fromXPos = m_CenterXPos;

            }
            else if (m_HorizontalState == HorizontalState.LEFT)
            {
                _fromXPos = m_LeftXPos;
            }
            else
            {
                m_MoveHorizonAnimaCurTime = m_MoveHorizonAnima.m_fDuration;
            }

            while (m_MoveHorizonAnimaCurTime < m_MoveHorizonAnima.m_fDuration)
            {
                m_MoveHorizonAnimaCurTime += Time.deltaTime;

                var _pos = m_RankSelfGO.transform.localPosition;
                _pos.x = Mathf.Lerp(_fromXPos, _toXPos, m_MoveHorizonAnima.m_AnimationCurve.Evaluate(m_MoveHorizonAnimaCurTime / m_MoveHorizonAnima.m_fDuration));
                m_RankSelfGO.transform.localPosition = _pos;

                yield return new WaitForEndOfFrame();
            }

            // Recorded only once the slide ends.
            m_HorizontalState = HorizontalState.RIGHT;
        }

        private IEnumerator MoveToCenterAnima(float _startDelay)
        {
            yield return new WaitForSeconds(_startDelay);

            m_MoveHorizonAnimaCurTime = 0.0f;

            if (m_VerticalState == VerticalState.MAIN_TRACK)
            {
                yield return null;
            }

            float _fromXPos = 0.0f;
            float _toXPos = 0.0f;

            _toXPos = m_CenterXPos;

            if (m_HorizontalState == HorizontalState.RIGHT)
            {
                // The start x comes from the slot last reached; if the item is already centred,
                // the loop is skipped.
                _fromXPos = m_RightXPos;

            }
            else if (m_HorizontalState == HorizontalState.LEFT)
            {
                _fromXPos = m_LeftXPos;
            }
            else
            {
                m_MoveHorizonAnimaCurTime = m_MoveHorizonAnima.m_fDuration;
            }

            while (m_MoveHorizonAnimaCurTime < m_MoveHorizonAnima.m_fDuration)
            {
                m_MoveHorizonAnimaCurTime += Time.deltaTime;

                var _pos = m_RankSelfGO.transform.localPosition;
                _pos.x = Mathf.Lerp(_fromXPos, _toXPos, m_MoveHorizonAnima.m_AnimationCurve.Evaluate(m_MoveHorizonAnimaCurTime / m_MoveHorizonAnima.m_fDuration));
                m_RankSelfGO.transform.localPosition = _pos;

                yield return new WaitForEndOfFrame();
            }

            // Recorded only once the slide ends.
            m_HorizontalState = HorizontalState.CENTER;
        }

        /// <summary>
        /// Draws a red main-track line, a blue waiting-track line, and yellow markers for the three
        /// slots at the y midway between the tracks. Before InitData runs, every value is zero, so
        /// all marks overlap at the object's position.
        /// </summary>
        private void OnDrawGizmos()
        {
            //--- Draw mainTrack line ---
            Vector3 mtPos = this.transform.position + NGUIToUnityPosition(new Vector3(0.0f, m_MainTrackYPos, 0.0f));
            Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
            Gizmos.DrawCube(mtPos, new Vector3(3.0f, 0.01f, 0.01f));

            //--- Draw waitingTrack line ---
            Vector3 wtPos = this.transform.position + NGUIToUnityPosition(new Vector3(0.0f, m_WaitingTrackYPos, 0.0f));
            Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.5f);
            Gizmos.DrawCube(wtPos, new Vector3(3.0f, 0.01f, 0.01f));

            //--- MW Pos Y ---
            float mwPosY = (m_MainTrackYPos + m_WaitingTrackYPos) / 2.0f;


            //--- Draw leftXPos ---
            Vector3 lX_pos = this.transform.position + NGUIToUnityPosition(new Vector3(m_LeftXPos, mwPosY, 0.0f));
            Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.7f);
            Gizmos.DrawCube(lX_pos, new Vector3(0.01f, 0.5f, 0.01f));

            //--- Draw CenterXPos ---
            Vector3 cX_pos = this.transform.position + NGUIToUnityPosition(new Vector3(m_CenterXPos, mwPosY, 0.0f));
            Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.7f);
            Gizmos.DrawCube(cX_pos, new Vector3(0.01f, 0.5f, 0.01f));

            //--- Draw rightXPos ---
            Vector3 rX_pos = this.transform.position + NGUIToUnityPosition(new Vector3(m_RightXPos, mwPosY, 0.0f));
            Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.7f);
            Gizmos.DrawCube(rX_pos, new Vector3(0.01f, 0.5f, 0.01f));
        }

        private Vector3 NGUIToUnityPosition(Vector3 _nguiPos)
        {
            // Scales the NGUI local values by a fixed factor and ignores rotation and parent
            // scale, because the result is simply added to the world position.
            return _nguiPos * 0.0031347962f;
        }
    }
}
