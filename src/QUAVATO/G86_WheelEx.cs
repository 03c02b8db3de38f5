/*
 * Extends the UGUI wheel so that, while it spins, symbols with IDs 21 to 23 are hidden and
 * replaced by pooled overlay objects that follow their cells. Each time a symbol passes the
 * changing position, ChangeTraceSymbolIndex shifts the cell-to-overlay map down one cell. It also
 * retires the overlay that drops off the last cell and spawns one for the new top symbol if
 * needed. Rotation, BreakAndBound and the bounce tween call TraceSymbolFollowing on every step,
 * and Stopped returns every overlay to the pool before the base stop logic. Start must have run
 * before spinning, since it builds the pool and fills the map with -1.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G86_WheelEx : UGUI_WheelEx
    {
        //限制輪帶符號只能是  Wild\2倍Wild\3倍Wild 符號的特化產物，只能再此類型實現
        [SerializeField]
        private GameObject m_TraceSymbolPrefab;
        [SerializeField]
        private Transform m_TraceSymbolRoot;

        [SerializeField]
        private float m_fDelayDisableTraceTime = 1f;

        /// <summary>
        /// Inactive entries are free for reuse; entries are only ever appended, so indexes stored
        /// in m_TraceSymbolIndex keep pointing at the same object.
        /// </summary>
        private List<G86_SymbolWildHandle> m_TraceSymbolPool;
        /// <summary>
        /// Has one slot per entry of m_SymbolAryUGUI, sized in Start.
        /// </summary>
        private int[] m_TraceSymbolIndex; //紀錄輪帶符號與追蹤物件的關聯性，如果是沒有追蹤物件就是-1

        //覆蓋原本改變符號的動作
        private void ChangeTraceSymbolIndex()
        {
            // Read before the shift below overwrites the last slot. That overlay is deactivated
            // only after m_fDelayDisableTraceTime seconds; passing false makes the delay follow
            // Unity's time scale.
            int _lastIndex = m_TraceSymbolIndex[m_TraceSymbolIndex.Length - 1];
            if(_lastIndex >= 0)
            {
                DOVirtual.DelayedCall(m_fDelayDisableTraceTime, () =>
                {
                    DespawnTraceSymbol(_lastIndex);
                }, false);
            }

            //實現符號是依序往下一位換位子，如果是一般符號就subject enable、wild追蹤物件disable
            for (int i = m_TraceSymbolIndex.Length - 1; i > 0; --i)
            {
                // The loop runs from the end down to 1 so each cell copies its upper neighbour
                // before that neighbour is overwritten. For example, [3,-1,5] becomes [3,3,-1]
                // here, and 5 was already scheduled for despawn above; an ascending loop would
                // copy slot 0 into every cell.
                m_TraceSymbolIndex[i] = m_TraceSymbolIndex[i - 1];
                if (m_TraceSymbolIndex[i] >= 0)
                {
                    m_SymbolAryUGUI[i].Hide();
                }
                else
                {
                    m_SymbolAryUGUI[i].Show();
                }
            }

            //獲取現在的符號ID
            int _symbolID = m_SymbolAryUGUI[0].m_SymbolInfo.SymbolID;

            //額外判斷是否需要生成提示物件
            if (_symbolID >= 21 && _symbolID <= 23)
            {
                // For IDs 21 to 23 inclusive, the real symbol is hidden and an overlay showing the
                // mapped wild type takes its place.
                m_SymbolAryUGUI[0].Hide();

                // Either reactivates a free pooled overlay or instantiates a new one; the returned
                // pool index is stored in cell 0.
                int _index = SpawnTraceSymbol();
                m_TraceSymbolIndex[0] = _index;
                // Only the starting position is set here; TraceSymbolFollowing keeps the overlay
                // on the cell's world position on every later step.
                m_TraceSymbolPool[_index].transform.localPosition = m_SymbolAryUGUI[0].transform.localPosition;
                m_TraceSymbolPool[_index].ActiveWild(G86_Definition.ID2WildType(_symbolID));
            }
            else
            {
                // Any other ID leaves cell 0 without an overlay, so nothing follows it.
                m_TraceSymbolIndex[0] = -1;
                m_SymbolAryUGUI[0].Show();
            }
        }

        //追逐板面停留的提示物件，會自己校正位置
        private void TraceSymbolFollowing()
        {
            // Copies each tracked cell's world position onto its overlay; cells holding -1 are
            // skipped.
            for (int i = 0; i < m_TraceSymbolIndex.Length; ++i)
            {
                int _index = m_TraceSymbolIndex[i];
                if(_index >= 0)
                {
                    m_TraceSymbolPool[_index].transform.position = m_SymbolAryUGUI[i].transform.position;
                }
            }
        }

        //重寫旋轉動作，把追蹤物件加上去
        protected override IEnumerator Rotation()
        {
            // In the first phase, passing null to PassTheSymbol lets the base wheel choose filler
            // symbols until the status changes.
            while (m_Status == Status.Rotating || m_Status == Status.ReadyToStop)
            {
                RotationMove();
                TraceSymbolFollowing();

                if (CheckOverSymbolChangingPos())
                {
                    PassTheSymbol(null);
                    ChangeTraceSymbolIndex();
                }

                yield return new WaitForFixedUpdate();
                // Checked after the wait, so a switch to Stopping during the frame exits without
                // another move.
                if (m_Status == Status.Stopping)
                    break;
            }

            while (m_Status == Status.Stopping)
            {
                // Each queued result is consumed on one symbol pass. An empty queue ends spinning
                // and goes straight to the bounce, so the number of extra passes equals the queue
                // length.
                if (m_ResultQueue.Count == 0)
                    break;

                RotationMove();
                TraceSymbolFollowing();

                if (CheckOverSymbolChangingPos())
                {
                    SlotGameEx.SymbolInfomation _info = m_ResultQueue.Dequeue();
                    PassTheSymbol(_info);
                    ChangeTraceSymbolIndex();
                }

                yield return new WaitForFixedUpdate();
            }

            //Bounce Section
            StartCoroutine(BreakAndBound());
        }

        //重寫停下的彈跳動作，把追蹤物件加上去
        protected override IEnumerator BreakAndBound()
        {
            m_Status = Status.BreakToBound;

            // Keeps moving for UGUI_BreakSneakingTime fixed steps before the bounce starts.
            for (int i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; ++i)
            {
                RotationMove();
                TraceSymbolFollowing();
                yield return new WaitForFixedUpdate();
            }
            PlaySpeicialShow();

            //彈跳回最正確的停格位置(利用WheelEx記錄初次的位置)
            Vector3 _Distance = m_ThisLocalPosition - m_OriginWheelPos;
            DOVirtual.Float(1.0f, 0.0f, NowRotateInfo.BreakAndBoundTime, (value) =>
            {
                m_ThisLocalPosition.x = m_OriginWheelPos.x + _Distance.x * value;
                m_ThisLocalPosition.y = m_OriginWheelPos.y + _Distance.y * value;
                m_ThisTransform.localPosition = m_ThisLocalPosition;

                // Overlays are realigned on every tween update so they stay on their cells during
                // the bounce; the tween id includes WheelIndex, so each wheel's bounce has its own
                // id.
                TraceSymbolFollowing();
            }).SetEase(Ease.OutQuart).OnComplete(Stopped).SetId(c_BreakAndBoundTweenKey + WheelIndex);

            //停下來的事件
            if (Event_WheelBreakAndBound != null)
                Event_WheelBreakAndBound(m_iWheelIndex, m_SymbolAryUGUI);
        }

        //重寫停下時的處理，回收追蹤物件
        protected override void Stopped()
        {
            // Every cell that still has an overlay gets its real symbol shown again, the overlay
            // deactivated and its slot reset to -1 before the base stop runs.
            for(int i = 0; i < m_TraceSymbolIndex.Length; ++i)
            {
                if(m_TraceSymbolIndex[i] >= 0)
                {
                    m_SymbolAryUGUI[i].Show();
                    DespawnTraceSymbol(m_TraceSymbolIndex[i]);
                    m_TraceSymbolIndex[i] = -1;
                }
            }

            base.Stopped();
        }

        private int SpawnTraceSymbol()
        {
            int _index = -1;
            bool _use = false;
            // Takes the first inactive overlay in pool order.
            for (int i = 0; i < m_TraceSymbolPool.Count; ++i)
            {
                if(!m_TraceSymbolPool[i].gameObject.activeSelf)
                {
                    m_TraceSymbolPool[i].gameObject.SetActive(true);
                    _use = true;
                    _index = i;
                    break;
                }
            }

            if(!_use)
            {
                // When none is free, a new instance is created under m_TraceSymbolRoot and
                // appended, so its index is the last one in the pool.
                var _info = GameObject.Instantiate(m_TraceSymbolPrefab, m_TraceSymbolRoot);
                _info.transform.localPosition = Vector3.zero;
                _info.SetActive(true);

                var _handle = _info.GetComponent<G86_SymbolWildHandle>();
                m_TraceSymbolPool.Add(_handle);

                _index = m_TraceSymbolPool.Count - 1;
            }
            return _index;
        }

        private void DespawnTraceSymbol(int _index)
        {
            m_TraceSymbolPool[_index].gameObject.SetActive(false);
        }

        private void Start()
        {
            // Every cell starts with -1, meaning no overlay.
            m_TraceSymbolPool = new List<G86_SymbolWildHandle>();
            m_TraceSymbolIndex = new int[m_SymbolAryUGUI.Length];
            for(int i = 0; i < m_TraceSymbolIndex.Length; ++i)
            {
                m_TraceSymbolIndex[i] = -1;
            }
        }
    }
}
