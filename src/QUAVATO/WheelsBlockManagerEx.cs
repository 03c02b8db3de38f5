/*
 * Coordinates several wheel-block controllers as one reel set. Init sorts the controllers by
 * SpinIndex and hooks their finish and prewin events. Spin starts them at once when there is one
 * controller, or group by group with a spin gap, and counts how many are turning. SpinRequest
 * hands each controller its result and stops it: directly for a single result, or group by group
 * through a stop coroutine that QuickStop can cut short. Each controller's finish event lowers the
 * turning count, and Event_Finished fires when the count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

namespace QUAVATO
{
    public class WheelsBlockManagerEx : MonoBehaviour
    {
        /// <summary>
        /// One Inspector row: a controller, the id used to route fake data and results to it, and
        /// the group in which it starts.
        /// </summary>
        [Serializable]
        public class WheelCtrlItem
        {
            //Wheel Controller ID，唯一值
            [Tooltip("Wheel Controller ID，唯一值")]
            public int WheelIndex; 
            //Wheel Controller (請注意 Wheel Controller ID 需相同)
            public WheelblockCtrlExBase WheelBlock;
            //Spin的順序，同時Spin請設置0
            [Tooltip("Spin的順序，同時Spin請設置0")]
            public int SpinIndex;
            /// <summary>
            /// For inactive rows, Init hides the GameObject, and the rows are skipped by spinning,
            /// stopping and quick-stopping.
            /// </summary>
            public bool ActiveOnStart = true;
        }

        [Serializable]
        public class CtrlReorderableListTable : ReorderableList<WheelCtrlItem>
        { }

        /// <summary>
        /// 轉軸的控制畫面列表
        /// </summary>
        public CtrlReorderableListTable WheelControllerList = new CtrlReorderableListTable();
    
        //旋轉間隔
        [SerializeField]
        float m_WheelCtrlSpinGapTime = 0.5f, m_WheelCtrlStopGapTime = 0.5f;

        //旋轉開始通知.  給 Controller
        public System.Action<int> Event_SpinWheelController;
        //提前出獎
        public System.Action<int> Event_PrewinStart;

    
        //======各直行完成結果
        int m_WheelBlockCount = 0;          //Wheel Block数量
        /// <summary>
        /// Incremented for each controller that Spin actually starts and decremented by each finish
        /// event. Event_Finished fires when it drops to zero or below.
        /// </summary>
        int m_SpiningWheelControllerCount;  //再旋轉中Wheel Block数量
        public System.Action Event_Finished;
        //======

        List<SlotGameEx.WheelBlockResultArgs> m_ResultList;
        /// <summary>
        /// Used by the multi-controller spin path, and by a single controller when no RotInfo is
        /// given.
        /// </summary>
        private SlotGameEx.GamePlayMode m_GamePlayMode;
        WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();
        /// <summary>
        /// Shared by the spin and stop coroutines. Each reassigns it with its own gap before
        /// starting, so a coroutine that is still running uses whichever gap was set last.
        /// </summary>
        WaitForSeconds m_WaitForSeconds;
        /// <summary>
        /// Set by QuickStop so that it acts only once per spin; Spin clears it.
        /// </summary>
        private bool m_IsDoQuickStop = false;
        public bool CheckIsDoQuickStop { get { return m_IsDoQuickStop; } }
        private Coroutine m_DoWheelSpinCoroutine, m_DoWheelStopCoroutine;

        /// <summary>
        /// Unsubscribes only the first m_WheelBlockCount rows, which are the ones Init subscribed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_DoWheelSpinCoroutine != null) { StopCoroutine(m_DoWheelSpinCoroutine); }
            if (m_DoWheelStopCoroutine != null) { StopCoroutine(m_DoWheelStopCoroutine); }
            for (int i = 0; i < m_WheelBlockCount; i++)
            {
                var _item = WheelControllerList[i];
                _item.WheelBlock.Event_Finished -= OnWheelCtrlFinished;
                _item.WheelBlock.Event_PrewinStart -= OnPrewinStart;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            m_WheelBlockCount = WheelControllerList.Count;

            // Sorting first puts rows with equal SpinIndex next to each other and orders the
            // groups ascending. Both sequence coroutines rely on this order when they walk the
            // list by index.
            WheelControllerList.List.Sort((a, b) => a.SpinIndex.CompareTo(b.SpinIndex));
            for (int i = 0; i < m_WheelBlockCount; i++)
            {
                var _item = WheelControllerList[i];
                _item.WheelBlock.ThisGameObject.SetActive(_item.ActiveOnStart);
                _item.WheelBlock.Init(_item.WheelIndex);

                _item.WheelBlock.Event_Finished += OnWheelCtrlFinished;
                _item.WheelBlock.Event_PrewinStart += OnPrewinStart;

            }
        }

        /// <summary>
        /// 設置 Fake Wheel Data (WeightedTableGenerator的結果，用來Fake轉軸時的物件序列) 之後所有WheelCtrlIndex一致
        /// </summary>
        /// <param name="Args"></param>
        public void SetFakeWheelsData(List<SlotGameEx.WheelDataArgs> Args)
        {
            // With one controller, the first argument goes to it whatever its WheelCtrlIndex.
            // Otherwise each argument is routed by matching WheelCtrlIndex to WheelIndex, and
            // arguments with no match are dropped.
            if (m_WheelBlockCount == 1)
            {
                var _argData = Args[0];
                SetFakeWheelsData(_argData);
                return;
            }
            for (int i = 0, n = Args.Count; i < n; i++)
            {
                var _argData = Args[i];
                var _wheelItem = WheelControllerList.Find(obj => obj.WheelIndex == _argData.WheelCtrlIndex);
                if (_wheelItem != null)
                {
                    _wheelItem.WheelBlock.SetWheelData(_argData.FakeWheelDataAry, _argData.ResultWheelDataAry);
                }
            }
        }

        /// <summary>
        /// 設置 Fake Wheel Data (WeightedTableGenerator的結果，用來Fake轉軸時的物件序列) 之後所有WheelCtrlIndex一致
        /// </summary>
        /// <param name="ArgData"></param>
        public void SetFakeWheelsData(SlotGameEx.WheelDataArgs ArgData)
        {
            var _wheelItem = WheelControllerList[0];
            _wheelItem.WheelBlock.SetWheelData(ArgData.FakeWheelDataAry, ArgData.ResultWheelDataAry);
        }

        /// <summary>
        /// 遊戲模式
        /// </summary>
        /// <param name="Mode"></param>
        public void SetPlayMode(SlotGameEx.GamePlayMode Mode)
        {
            // Once FastSpin has been set, later calls leave the mode unchanged.
            if (m_GamePlayMode == SlotGameEx.GamePlayMode.FastSpin)
            {
                return;
            }
            m_GamePlayMode = Mode;
        }

        /// <summary>
        /// 開始 Spin
        /// </summary>
        public void Spin(SlotGameEx.WheelRotateInfo RotInfo = null)
        {
            // Clear empties the same list object the caller passed to SpinRequest, because it was
            // stored by reference. Setting the field to null then makes QuickStop do nothing until
            // the next results arrive.
            if (m_ResultList != null)
            {
                m_ResultList.Clear();
                m_ResultList = null;
            }
            if (m_WheelBlockCount > 0)
            {
                var _wheelItem = WheelControllerList[0];
                // Only the first sorted row's status is checked, to reject a spin while the reels
                // are still turning or ready to stop.
                if (_wheelItem.WheelBlock.GameStatus == SlotGameEx.WheelStatus.Rotate || _wheelItem.WheelBlock.GameStatus == SlotGameEx.WheelStatus.ReadyToStop)
                {
                    return;
                }
                m_SpiningWheelControllerCount = 0;
                m_IsDoQuickStop = false;
                
                // A single controller can take a custom RotInfo. With several controllers RotInfo
                // is ignored, and each row spins with m_GamePlayMode.
                if (m_WheelBlockCount == 1)
                {
                    if (_wheelItem.ActiveOnStart)
                    {
                        if (RotInfo == null)
                        {
                            _wheelItem.WheelBlock.SpinAll(m_GamePlayMode);
                        }
                        else
                        {
                            _wheelItem.WheelBlock.SpinAll(RotInfo);
                        }

                        // The count goes up only when the controller is started, so an inactive
                        // single controller leaves it at 0.
                        m_SpiningWheelControllerCount++;
                    }
                }
                else
                {
                    //只有一個直行不會計時。
                    m_WaitForSeconds = new WaitForSeconds(m_WheelCtrlSpinGapTime);
                    m_DoWheelSpinCoroutine = StartCoroutine(DoSpinSequence(m_GamePlayMode));
                }
            }
        }

        /// <summary>
        /// Walks the sorted rows and starts every active row whose SpinIndex equals the current
        /// group. On the first row of a later group it advances the group number, waits the spin
        /// gap and re-examines the same row (i--). Example with SpinIndex 0,0,1,3 and a 0.5 s gap:
        /// rows 0 and 1 start at once, row 2 starts at 0.5 s, and row 3 starts at 1.5 s, because
        /// each skipped group number costs one more wait.
        /// </summary>
        IEnumerator DoSpinSequence(SlotGameEx.GamePlayMode Mode)
        {
            int nowSpinIndex = 0;
            for (int i = 0; i < m_WheelBlockCount; i++)
            {
                var _Item = WheelControllerList[i];
                if (_Item.SpinIndex == nowSpinIndex)
                {
                    if (_Item.ActiveOnStart)
                    {
                        _Item.WheelBlock.SpinAll(Mode);
                        m_SpiningWheelControllerCount++;
                    }
                }
                else
                {
                    nowSpinIndex++;
                    yield return m_WaitForSeconds;
                    i--;
                }
            }
        }

        public void SpinRequest(List<SlotGameEx.WheelBlockResultArgs> Args)
        {
            m_ResultList = Args;

            // A single result goes through the single-argument overload, which stops its
            // controller at once with no stop gap.
            if (Args.Count == 1)
            {
                var _argData = m_ResultList[0];
                SpinRequest(_argData);
            }
            else
            {
                for (int i = 0; i < Args.Count; i++)
                {
                    var _argData = Args[i];

                    // Every controller receives its result first; the actual stops are then
                    // staggered by DoStopSequence.
                    var _wheelItem = WheelControllerList.Find(w => w.WheelIndex == _argData.WheelCtrlIndex);
                    _wheelItem.WheelBlock.SpinRequest(_argData);
                }
                m_WaitForSeconds = new WaitForSeconds(m_WheelCtrlStopGapTime);
                m_DoWheelStopCoroutine = StartCoroutine(DoStopSequence());
            }
        }
        
        /// <summary>
        /// Stores the argument as the result list only when none is set yet, so QuickStop has data
        /// to check. When called from the list overload, the list is already stored.
        /// </summary>
        public void SpinRequest(SlotGameEx.WheelBlockResultArgs ArgData)
        {
            if (m_ResultList == null)
            {
                m_ResultList = new List<SlotGameEx.WheelBlockResultArgs>();
                m_ResultList.Add(ArgData);
            }
            
            var _wheelItem = WheelControllerList.Find(w => w.WheelIndex == ArgData.WheelCtrlIndex);
            if (_wheelItem != null)
            {
                _wheelItem.WheelBlock.SpinRequest(ArgData);
                // The matched controller gets its result first and is then stopped. An unknown
                // WheelCtrlIndex does nothing.
                _wheelItem.WheelBlock.StopAll();
            }

        }

        /// <summary>
        /// Same group walk as the spin sequence, but each block is polled every fixed update until
        /// it reports Rotate, so a stop is never sent before the spin has actually begun. An
        /// inactive block in a group is skipped.
        /// </summary>
        IEnumerator DoStopSequence()
        {
            int nowSpinIndex = 0;

            for (int i = 0; i < m_WheelBlockCount; i++)
            {
                var item = WheelControllerList[i];
                if (item.SpinIndex == nowSpinIndex)
                {
                    var isSendRequest = !item.ActiveOnStart;
                    while (!isSendRequest)
                    {
                        if (item.ActiveOnStart && item.WheelBlock.GameStatus == SlotGameEx.WheelStatus.Rotate)
                        {
                            item.WheelBlock.StopAll();
                            isSendRequest = true;
                        }
                        // The yield also runs after the stop is sent, so within one group each
                        // following row is stopped at least one fixed update later.
                        yield return m_WaitForFixedUpdate;

                    }
                }
                else
                {
                    // Advances the group and retries the row the same way DoSpinSequence does, but
                    // with the stop gap.
                    nowSpinIndex++;
                    yield return m_WaitForSeconds;
                    i--;
                }
    
            }
        }
        
        /// <summary>
        /// 等待停輪時按下快轉（在WGSController中使用，後面如果有換遊戲的時候，有可能也會需要此功能，因此把它寫到Wheelblock）
        /// </summary>
        public void QuickStop()
        {
            //如果尚未提供停輪結果給wheel
            if (m_ResultList == null) { return; }

            //有快轉請求。
            if (m_IsDoQuickStop) { return; }

            m_IsDoQuickStop = true;

            //終止換輪時間計算。
            if (m_DoWheelStopCoroutine != null)
            {
                // Cancels the staggered stop walk, so the sequence issues no further StopAll
                // calls.
                StopCoroutine(m_DoWheelStopCoroutine);
            }

            //同步停輪。
            for (int i = 0; i < m_WheelBlockCount; i++)
            {
                var _item = WheelControllerList[i];
                var _needNextStopData = m_ResultList.Find(Data => Data.WheelCtrlIndex == _item.WheelIndex);
                if (_item.ActiveOnStart)
                {
                    // Only controllers that are turning or ready to stop are quick-stopped; all
                    // others are left as they are.
                    if (_item.WheelBlock.GameStatus == SlotGameEx.WheelStatus.Rotate || _item.WheelBlock.GameStatus == SlotGameEx.WheelStatus.ReadyToStop)
                    {
                        _item.WheelBlock.QuickStop();
                    }
                }


            }
        }

        void OnWheelCtrlFinished(int WheelCtrlIndex)
        {
            m_SpiningWheelControllerCount--;

            //出結果
            if (m_SpiningWheelControllerCount <= 0)
            {
                if (Event_Finished != null)
                {
                    Event_Finished();
                }
            }
        }

        /// <summary>
        /// Forwards only the controller index; the wheel index inside the block is dropped.
        /// </summary>
        void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            if (Event_PrewinStart != null)
            {
                Event_PrewinStart(CtrlIndex);
            }
        }

        /// <summary>
        /// Returns null when no row has that WheelIndex.
        /// </summary>
        public WheelblockCtrlExBase GetWheelBlock(int CtrlIndex)
        {
            var _item = WheelControllerList.Find(w => w.WheelIndex == CtrlIndex);
            if (_item != null)
            {
                return _item.WheelBlock;
            }
            return null;
        }

        public void SetWheelBlocksHideOverFrameSymbol()
        {
            for (int i = 0; i < m_WheelBlockCount; i++)
            {
                WheelControllerList[i].WheelBlock.HideOverFrameSymbol();
            }
        }
    }
}
