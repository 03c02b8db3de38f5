/*
 * Animates one wheel by sliding its whole transform along the spin direction each fixed step. Each
 * time it has moved one symbol spacing, it snaps back to its origin and shifts every symbol sprite
 * one slot, filling the freed slot from a cycling fake list. Spin starts the Rotation coroutine,
 * and Stop queues the final symbols, which are fed in one per shift until the queue is empty.
 * BreakAndBound then overshoots briefly and tweens back to the origin before Stopped raises
 * Event_WheelStopped. Wild sprites carry a multiplier text that follows them down through the
 * slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

#region UGUI Namespace
namespace QUAVATO
{
    public class G107_FGWheelEX : MonoBehaviour
    {
        /// <summary>
        /// Sets the sign of the movement, and which end slot receives the next symbol: slot 0 for
        /// Down, the last slot for Up.
        /// </summary>
        public enum Direction : int
        {
            Up,
            Down
        }

        /// <summary>
        /// A spin goes Rotating, ReadyToStop, Stopping, BreakToBound, Stop; Spin accepts only Idle
        /// or Stop.
        /// </summary>
        public enum Status : int
        {
            Idle = 0,
            /// <summary>旋轉中</summary>
            Rotating,
            /// <summary>即將要停止</summary>
            ReadyToStop,
            /// <summary>停止中</summary>
            Stopping,
            /// <summary>緊急煞車</summary>
            BreakToBound,
            /// <summary>已經停止</summary>
            Stop
        }
        [SerializeField]
        float m_fSymbolAnimaTime = 0.5f;
        /// <summary>
        /// Raised from Stopped with this wheel's index and its symbol components.
        /// </summary>
        public Action<int, G107_FGSymbolEX[]> Event_WheelStopped;

        /// <summary>
        /// Symbol slots in display order; the distance between slots 0 and 1 sets the shift step.
        /// </summary>
        [SerializeField]
        G107_FGSymbolEX[] m_SymbolAryUGUI;
        /// <summary>
        /// One multiplier text per slot, aligned with m_SymbolAryUGUI by index.
        /// </summary>
        [SerializeField]
        Text[] m_SpecialWildAry;

        [NonSerialized]
        public int m_iWheelIndex;

        /// <summary>
        /// Printed after "x" on every wild multiplier text.
        /// </summary>
        [NonSerialized]
        public int m_iWildResult;

        /// <summary>
        /// Starts at -1, so the first GetNextFakeSymbol call returns entry 0.
        /// </summary>
        int m_FakeWheelCurrentIndex = -1;

        [NonSerialized]
        public SlotGameEx.WheelRotateInfo NowRotateInfo;

        /// <summary>
        /// FGWheel的狀態
        /// </summary>
        [NonSerialized]
        public Status m_Status;
        bool m_IsPrewining = false;

        /// <summary>
        /// Once the wheel moves past this point, one symbol spacing has been covered and a shift is
        /// due.
        /// </summary>
        Vector3 m_SymbolChangingPos;

        /// <summary>
        /// 旋轉的移動距離
        /// </summary>
        Vector3 m_RotationDistance;

        /// <summary>
        /// Restored after every shift, and also the end point of the bounce tween.
        /// </summary>
        Vector3 m_OriginWheelPos;
        List<short> m_FakeWheelList;
        Direction m_Direction;

        //FreeGame的WILD上方注意
        const int m_WildID = 15;

        const string c_BreakAndBoundTweenKey = "BreakAndBoundTweenKey";
        /// <summary>
        /// A flag at slot i means the text now at slot i-1 moves into slot i on the next downward
        /// shift. It is sized for three slots.
        /// </summary>
        bool[] m_bCurrentObjPosY = new bool[3];
        bool[] m_bGetTrueSymbol = new bool[3];
        //方向向量
        Vector3 m_DirectVector = Vector3.zero;
        //旋轉速度
        float m_RotationSpeed;
        /// <summary>
        /// Set when a result or BeginWheel places a wild; WildTextEnd only acts while it is set.
        /// </summary>
        bool m_bIsHaveWild = false;
        /// <summary>
        /// Cached copy of the local position, kept in step with the transform on every move.
        /// </summary>
        Vector3 m_ThisLocalPosition;
        Transform m_ThisTransform;
        /// <summary>
        /// The final symbols for the current stop, taken one per shift.
        /// </summary>
        Queue<int> m_ResultQueue;
        /// <summary>
        /// One yield instruction reused for every step.
        /// </summary>
        WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();

        public int SymbolAmount
        {
            get { return m_SymbolAryUGUI.Length; }
        }

        private void Start()
        {
        }

        public void Init(int _index)
        {
            // Needs at least two symbol slots. For Down the spacing is slot 1 minus slot 0; for
            // example, slots at y 100 and 0 give -100, so the change point lies 100 below the
            // origin.
            m_iWheelIndex = _index;
            
            //旋轉中的Symbol Update時候的位置和轉到該為置時要移動到什麼位置
            m_ThisTransform = transform;

            //origin wheel
            m_OriginWheelPos = m_ThisTransform.localPosition;
            switch (m_Direction)
            {
                case Direction.Up:
                    m_RotationDistance = m_SymbolAryUGUI[0].transform.localPosition - m_SymbolAryUGUI[1].transform.localPosition;
                    break;
                case Direction.Down:
                default:
                    m_RotationDistance = m_SymbolAryUGUI[1].transform.localPosition - m_SymbolAryUGUI[0].transform.localPosition;
                    break;
            }

            m_SymbolChangingPos = m_ThisTransform.localPosition + m_RotationDistance;

            m_ThisLocalPosition = m_ThisTransform.localPosition;
        }
        public void Spin(SlotGameEx.WheelRotateInfo _info)
        {
            // Calls made while a spin is running are ignored, so only one Rotation coroutine runs
            // at a time.
            if (m_Status != Status.Idle && m_Status != Status.Stop)
                return;

            SetRotateInfo(_info);
            m_IsPrewining = false;
            m_Status = Status.Rotating;

            StartCoroutine(Rotation());
        }

        private IEnumerator Rotation()
        {
            // The first phase keeps shifting fake symbols until Stop sets Stopping.
            while (m_Status == Status.Rotating || m_Status == Status.ReadyToStop)
            {
                RotationMove();
                if (CheckOverSymbolChangingPos())
                {
                    PassTheSymbol();
                }

                yield return m_WaitForFixedUpdate;

                if (m_Status == Status.Stopping)
                {
                    break;
                }
            }

            // The second phase feeds one queued result per shift; for example, three results need
            // three more spacings of travel.
            while (m_Status == Status.Stopping)
            {
                // An empty queue, such as an empty Stop array, goes straight to the bounce.
                if (m_ResultQueue.Count == 0)
                {
                    break;
                }

                RotationMove();

                if (CheckOverSymbolChangingPos())
                {
                    int info = m_ResultQueue.Dequeue();
                    PassTheSymbol(info);
                }
                yield return m_WaitForFixedUpdate;
            }

            // The bounce runs as its own coroutine once the results are in place.
            StartCoroutine(BreakAndBound());
        }

        /// <summary>
        /// Adds the direction times the per-step speed; at a speed of 30 going down, y drops by 30
        /// each fixed step.
        /// </summary>
        private void RotationMove()
        {
            m_ThisLocalPosition.x += m_DirectVector.x * m_RotationSpeed;
            m_ThisLocalPosition.y += m_DirectVector.y * m_RotationSpeed;
            m_ThisTransform.localPosition = m_ThisLocalPosition;
        }

        /// <summary>
        /// 檢查是否已經超過Symbol切換的位置
        /// </summary>
        /// <returns></returns>
        private bool CheckOverSymbolChangingPos()
        {
            // Down counts as passed when below the change point, Up when above it; other values
            // never shift.
            switch (m_Direction)
            {
                case Direction.Down:
                    return m_ThisLocalPosition.y < m_SymbolChangingPos.y;
                case Direction.Up:
                    return m_ThisLocalPosition.y > m_SymbolChangingPos.y;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Fake Symbol切換位置
        /// </summary>
        private void PassTheSymbol(int _info = -1)
        {
            // Snapping back to the origin while the sprites move one slot keeps the visible
            // content in place. An _info of -1 takes a fake symbol, and any other value places
            // that result symbol.
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;
            switch (m_Direction)
            {
                case Direction.Down:
                    // Walks from the last slot down, so each slot copies its upper neighbour
                    // before that neighbour is overwritten.
                    for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            m_SymbolAryUGUI[i].ChangeSprite(m_SymbolAryUGUI[i - 1].m_iSpriteIndex);
                            // Moves the wild text one slot down and flags the slot below for the
                            // next shift. Because the loop runs downward, that new flag is handled
                            // on the next pass, not this one.
                            if (m_bCurrentObjPosY[i])
                            {
                                m_SpecialWildAry[i].gameObject.SetActive(true);
                                m_SpecialWildAry[i].text = m_SpecialWildAry[i - 1].text;
                                m_SpecialWildAry[i - 1].gameObject.SetActive(false);
                                m_bCurrentObjPosY[i] = false;
                                // On the last slot the text is hidden as soon as it arrives.
                                if (i != m_SpecialWildAry.Length - 1)
                                    m_bCurrentObjPosY[i + 1] = true;
                                else
                                    m_SpecialWildAry[i].gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            if (_info == -1)
                            {
                                m_SymbolAryUGUI[i].ChangeSprite(GetNextFakeSymbol());
                                if (m_SymbolAryUGUI[i].m_iSpriteIndex == m_WildID)
                                {
                                    m_SpecialWildAry[i].text = "x" + m_iWildResult;
                                    m_SpecialWildAry[i].gameObject.SetActive(true);
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                            }
                            else
                            {
                                m_SymbolAryUGUI[i].ChangeSprite(_info);
                                if (m_SymbolAryUGUI[i].m_iSpriteIndex == m_WildID)
                                {
                                    // Only wilds that arrive as results set m_bIsHaveWild; fake
                                    // wilds show text but do not set it.
                                    m_bIsHaveWild = true;
                                    m_SpecialWildAry[i].text = "x" + m_iWildResult;
                                    m_SpecialWildAry[i].gameObject.SetActive(true);
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                            }
                        }
                    }

                    break;
                case Direction.Up:
                    // Walks upward, so each slot copies its lower neighbour before that neighbour
                    // changes. No wild text is tracked in this direction.
                    for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
                    {
                        if (i != m_SymbolAryUGUI.Length - 1)
                            m_SymbolAryUGUI[i].ChangeSprite(m_SymbolAryUGUI[i + 1].m_iSpriteIndex);
                        else
                        {
                            if (_info == -1)
                                m_SymbolAryUGUI[i].ChangeSprite(GetNextFakeSymbol());
                            else
                            {
                                m_SymbolAryUGUI[i].ChangeSprite(_info);
                            }
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        private IEnumerator BreakAndBound()
        {
            //Rotate Break 就是滾輪緊急煞車
            m_Status = Status.BreakToBound;

            if (m_RotationSpeed > 0.001f)
            {
                // Keeps moving for UGUI_BreakSneakingTime fixed steps, unless the speed is nearly
                // zero.
                for (int i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; i++)
                {
                    RotationMove();
                    yield return m_WaitForFixedUpdate;
                }
            }

            //播放停止聲音
            PlaySoundWhenStop();

            // The overshoot from the origin, which the tween scales down to zero.
            Vector3 _Distance = m_ThisLocalPosition - m_OriginWheelPos;

            // Eases the wheel from the overshoot back to the origin over BreakAndBoundTime, then
            // calls Stopped. The id allows the tween to be found per wheel.
            DOVirtual.Float(1f, 0f, NowRotateInfo.BreakAndBoundTime, (float value) =>
            {
                //回彈
                m_ThisLocalPosition.x = m_OriginWheelPos.x + _Distance.x * value;
                m_ThisLocalPosition.y = m_OriginWheelPos.y + _Distance.y * value;
                m_ThisTransform.localPosition = m_ThisLocalPosition;
            })
            .SetEase(Ease.OutQuart)
            .OnComplete(Stopped)
            .SetId(c_BreakAndBoundTweenKey + m_iWheelIndex);
        }

        /// <summary>
        /// 播放Wheel停止時的聲音
        /// </summary>
        void PlaySoundWhenStop()
        {
            // Plays the stop sound once through the shared audio manager.
            SlotAudioManager.Instance.PlayOnce("normal_stop", null, true);
        }

        /// <summary>
        /// 控制Wheel的停止方式是透過傳入的Int Array結果來進行
        /// </summary>
        /// <param name="_result"></param>
        public void Stop(int[] _result)
        {
            // Trace for Down: the results [a,b,c] are queued as c,b,a. The first shift puts c in
            // slot 0, the second gives b,c, and the third gives a,b,c. For Up the queue is a,b,c
            // and each result fills the last slot.
            m_ResultQueue = new Queue<int>();

            if (m_Direction == Direction.Down)
            {
                // The reversal changes the caller's array in place.
                Array.Reverse(_result);
            }

            for (int i = 0, length = _result.Length; i < length; i++)
            {
                m_ResultQueue.Enqueue(_result[i]);
            }

            // Rotation sees this state after its next fixed step and switches to feeding results.
            m_Status = Status.Stopping;
        }

        private void Stopped()
        {
            m_Status = Status.Stop;

            if (Event_WheelStopped != null)
            {
                Event_WheelStopped(m_iWheelIndex, m_SymbolAryUGUI);
            }
            // Notifies the game manager's free-game controller on every stop, after the event.
            G107_GameManager.Instance.FreeGameCtrl.OnWheelStopped();
        }

        public void Prewin()
        {
            // Spin clears this flag again.
            m_IsPrewining = true;
        }

        public void ReadyToStop()
        {
            // Motion carries on unchanged; only Stop changes how the rotation loop runs.
            m_Status = Status.ReadyToStop;
        }
        public void WildTextEnd()
        {
            if (m_bIsHaveWild)
            {
                m_bIsHaveWild = false;
                for (int i = 0; i < m_bCurrentObjPosY.Length; i++)
                {
                    if (m_bCurrentObjPosY[i])
                    {
                        m_bCurrentObjPosY[i] = false;
                        // Flags are only ever set at slot 1 or above, so i-1 is never negative
                        // here.
                        m_SpecialWildAry[i - 1].gameObject.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// 設置Rotation的資訊，進行時間、速度、加速度等初始化
        /// </summary>
        /// <param name="_info"></param>
        public void SetRotateInfo(SlotGameEx.WheelRotateInfo _info)
        {
            // The speed is per fixed step; for example, 1500 × 0.02 gives 30 units per step. The
            // spacing and change point from Init are not recomputed here.
            NowRotateInfo = _info;

            ChangeDirection((int)_info.Direction);
            m_RotationSpeed = _info.WheelRotateSpeed * Time.fixedDeltaTime;
        }

        void ChangeDirection(int _direction)
        {
            // A value that is neither Up nor Down leaves the direction vector as it was.
            m_Direction = (Direction)_direction;
            if (m_Direction == Direction.Down)
            {
                m_DirectVector = Vector3.down;
            }
            else if (m_Direction == Direction.Up)
            {
                m_DirectVector = Vector3.up;
            }
        }

        /// <summary>
        /// 設置FakeSymbol要給的編號列表
        /// </summary>
        /// <param name="_ary"></param>
        public void SetFakeWheelSymbolAry(short[] _ary)
        {
            // Copies the array into a new list; the cycling index is not reset.
            m_FakeWheelList = new List<short>(_ary);
        }

        public List<short> GetFakeWheelSymbolAry()
        {
            // Returns the stored list itself, not a copy.
            return m_FakeWheelList;
        }


        /// <summary>
        /// 設置Wheel滾動的最後結果
        /// </summary>
        /// <param name="_infoAry"></param>
        public virtual void SetResultWheelSymbolAry(short[] _infoAry)
        {
            // Writes sprites directly; the array needs at least as many entries as there are
            // slots.
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
                m_SymbolAryUGUI[i].ChangeSprite(_infoAry[i]);
        }

        /// <summary>
        /// 取得下個假Symbol編號
        /// </summary>
        /// <returns></returns>
        private int GetNextFakeSymbol()
        {
            // Returns -1 for an empty list. Otherwise it wraps to entry 0 past the end, which also
            // covers a replaced, shorter list.
            if (m_FakeWheelList.Count == 0)
                return -1;
            m_FakeWheelCurrentIndex++;

            if (m_FakeWheelCurrentIndex >= m_FakeWheelList.Count)
            {
                m_FakeWheelCurrentIndex = 0;
            }

            return m_FakeWheelList[m_FakeWheelCurrentIndex];
        }

        /// <summary>
        /// 取得Symbol的旋轉時間
        /// </summary>
        /// <returns></returns>
        public virtual float GetSymbolRotationTime()
        {
            // Distance is the spacing times (slots - 1). For example, a spacing of 100 with 3
            // slots at speed 1000 gives 0.2 s, plus the bounce time. Near-zero speed returns only
            // the bounce time, avoiding division by zero.
            float tmpRotationTime = 0;
            if (NowRotateInfo != null)
            {
                float rotDistance = 0.0f;
                switch (m_Direction)
                {
                    case Direction.Up:
                    case Direction.Down:
                        rotDistance = Mathf.Abs(m_RotationDistance.y * (m_SymbolAryUGUI.Length - 1));
                        break;
                }

                if (NowRotateInfo.WheelRotateSpeed > 0.001f)
                {
                    tmpRotationTime = (rotDistance / NowRotateInfo.WheelRotateSpeed) + NowRotateInfo.BreakAndBoundTime;
                }
                else
                {
                    tmpRotationTime = NowRotateInfo.BreakAndBoundTime;
                }
            }
            return tmpRotationTime;
        }

        public void BeginWheel(short[] _wheelAry)
        {
            // Sets sprites and wild texts directly, with no spin, and does not clear earlier wild
            // flags first.
            for (int i = 0; i < _wheelAry.Length; i++)
            {
                m_SymbolAryUGUI[i].ChangeSprite(_wheelAry[i]);
                // Writes one row below the wild's index; a wild on the bottom row sets no flag.
                if (_wheelAry[i] == m_WildID)
                {
                    m_bIsHaveWild = true;
                    m_SpecialWildAry[i].text = "x" + m_iWildResult;
                    m_SpecialWildAry[i].gameObject.SetActive(true);
                    if (i + 1 < m_bCurrentObjPosY.Length)
                        m_bCurrentObjPosY[i + 1] = true;
                }
            }
        }

        public void BeginOdds(int _wheelIndex, int _symbolIndex)
        {
            // Every slot receives the same wheel and symbol pair.
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                m_SymbolAryUGUI[i].ChangeOddsSybmol(_wheelIndex, _symbolIndex);
            }
        }

        public void PlayWheelSymbolAnima(bool _haveJP)
        {
            // Plays one of two states on the Animator of slot 1, chosen by _haveJP.
            if (_haveJP)
            {
                m_SymbolAryUGUI[1].GetComponent<Animator>().Play("FeatureSymbol_jp");
            }
            else
            {
                m_SymbolAryUGUI[1].GetComponent<Animator>().Play("FeatureSymbol_normal");
            }
        }
    }
}
#endregion
