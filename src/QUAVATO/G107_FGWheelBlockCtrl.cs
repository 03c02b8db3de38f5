/*
 * Runs a block of free-game wheels through spinning, taking in results, and stopping in stages.
 * Init gives each wheel its index and rotate info, and it groups the wheels by
 * StopWheelSequenceAry. SpinAll or SpinSingle start the wheels and subscribe to each wheel's stop
 * event. SpinRequest stores the per-wheel results and prewin flags. StopAll then stops the group
 * whose sort index equals m_StopIndex and moves on to later groups as each stop is issued.
 * m_StopIndex, m_ResultAry and the prewin fields are shared across these calls, so SpinRequest
 * must run before StopAll, which does nothing while no results are stored.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;

#region  UGUI Namespace
namespace QUAVATO
{
    public class G107_FGWheelBlockCtrl : MonoBehaviour
    {

        /// <summary>
        /// Raised with this block's WheelCtrlIndex and a wheel index when that wheel's prewin
        /// begins, either at once or after the delay worked out in DoWheelsStop.
        /// </summary>
        public Action<int, int> Event_PrewinStart;

        /// <summary>
        /// Raised with the same pair once a wheel flagged 1 in m_PrewinAry reports that it has
        /// fully stopped.
        /// </summary>
        public Action<int, int> Event_PrewinFinished;

        /// <summary>
        /// The array position is the wheel index that every per-wheel array here is keyed by:
        /// results, prewin flags and the stop sequence.
        /// </summary>
        public G107_FGWheelEX[] m_FGWheelAry;

        /// <summary>
        /// Entry i is the stop group of wheel i, and wheels that share a value stop in the same
        /// pass. When set in the inspector it needs one entry per wheel, because SortWheelStop and
        /// CallNextWheelReadyToStop index it by wheel.
        /// </summary>
        [Tooltip("執行Stop的Wheel順序，不寫則自動照Wheel的順序去跑")]
        public int[] StopWheelSequenceAry;

        /// <summary>
        /// Set by Init and passed back as the first argument of both prewin events, so listeners
        /// can tell blocks apart.
        /// </summary>
        [NonSerialized]
        public int WheelCtrlIndex;

        /// <summary>
        /// Tween id prefix; the wheel index is appended, so each wheel's pending call has its own
        /// id.
        /// </summary>
        const string c_WheelStopTweenKey = "WheelStopWait";
        const string c_PrewinDelayKey = "PrewinDelay";

        /// <summary>
        /// Stays 0 until Init, so the loops here and AllSymbolAmount do nothing before then.
        /// </summary>
        int m_WheelAmount;
        /// <summary>
        /// The stop group being stopped now; StopAll resets it to 0, and DoWheelsStop and
        /// CallNextWheelReadyToStop advance it.
        /// </summary>
        int m_StopIndex;
        /// <summary>
        /// The highest group value, found by SortWheelStop; DoWheelsStop never advances m_StopIndex
        /// past it by itself.
        /// </summary>
        int m_MaxSortedStopIndex;

        private struct WheelSortItem
        {
            public int WheelIndex;
            public int SortIndex;
        }

        /// <summary>
        /// Per-wheel prewin flags, where 1 means the wheel plays prewin. SpinRequest or
        /// SetPreWinData set it, and ParseWheelResultData hands it out and clears it.
        /// </summary>
        short[] m_PrewinAry;
        List<WheelSortItem> m_SortStopWheelList = new List<WheelSortItem>();
        /// <summary>
        /// Indexes of wheels that were spun and have not yet reported a full stop;
        /// CallNextWheelReadyToStop reads its count.
        /// </summary>
        DynamicList<int> m_RotateWheelAry = new DynamicList<int>();
        bool IsNowRotateWheel = false;

        /// <summary>
        /// 是否旋轉Wheel時正在Prewin
        /// </summary>
        bool m_IsPrewin = false;

        /// <summary>
        /// Replaced on every SpinSingle call; it supplies the default stop gap, the ready-to-stop
        /// delay and the bounce time used when scheduling.
        /// </summary>
        SlotGameEx.WheelRotateInfo NowRotateInfo;

        /// <summary>
        /// Sums SymbolAmount over the initialised wheels; for example, five wheels of three symbols
        /// give 15.
        /// </summary>
        public int AllSymbolAmount
        {
            get
            {
                int tmpAmount = 0;
                for (int i = 0; i < m_WheelAmount; i++)
                {
                    tmpAmount += m_FGWheelAry[i].SymbolAmount;
                }
                return tmpAmount;
            }
        }

        ///<summary>
        /// 設置Wheel的摩擦速度加速度等數值
        ///</summary>
        [HeaderAttribute("Wheel Rotate Info List")]
        [SerializeField]
        public InfoReorderableListTable WheelRotateInfoList = new InfoReorderableListTable();

        [System.Serializable]
        public class InfoReorderableListTable : ReorderableList<SlotGameEx.WheelRotateInfo>
        {

        }

        public void Init(int WheelCtrlNo)
        {
            // The wheel's SetRotateInfo must come before the wheel's own Init, because the wheel
            // works out its symbol spacing from the direction that SetRotateInfo sets.
            WheelCtrlIndex = WheelCtrlNo;
            m_WheelAmount = m_FGWheelAry.Length;

            // If no entry matches SpecialGame, FGGetRotateInfo falls back to the first configured
            // entry.
            NowRotateInfo = FGGetRotateInfo(SlotGameEx.GamePlayMode.SpecialGame);

            //記錄是否有設置順序，沒有則初始化為照Wheel的index順序
            if (StopWheelSequenceAry == null || StopWheelSequenceAry.Length == 0)
            {
                StopWheelSequenceAry = new int[m_WheelAmount];

                for (int i = 0; i < m_WheelAmount; i++)
                {
                    StopWheelSequenceAry[i] = i;
                }
            }

            for (int i = 0; i < m_WheelAmount; i++)
            {
                m_FGWheelAry[i].SetRotateInfo(NowRotateInfo);
                m_FGWheelAry[i].Init(i);
            }

            //依照Stop順序做排序
            SortWheelStop();
        }

        public void PrepareSpin()
        {
            // Clearing the results makes StopAll return early until SpinRequest supplies new ones.
            m_ResultAry = null;
        }

        /// <summary>
        /// 全部 Wheel 進行旋轉
        /// </summary>
        public void SpinAll(SlotGameEx.GamePlayMode PlayMode)
        {
            IsNowRotateWheel = true;
            PrepareSpin();

            for (int i = 0; i < m_WheelAmount; i++)
            {
                SpinSingle(i, PlayMode);
            }
        }

        /// <summary>
        /// 單一Wheel進行旋轉
        /// </summary>
        /// <param name="WheelIndex">旋轉的第幾條</param>
        public void SpinSingle(int WheelIndex, SlotGameEx.GamePlayMode PlayModeName)
        {
            SpinSingle(WheelIndex, FGGetRotateInfo(PlayModeName));
        }

        public void SpinSingle(int WheelIndex, SlotGameEx.WheelRotateInfo TargetRotInfo)
        {
            // Removing the handler before adding it keeps a single subscription even if the wheel
            // is spun again. The wheel ignores Spin unless it is idle or stopped, but its index is
            // still added to m_RotateWheelAry.
            NowRotateInfo = TargetRotInfo;

            //避免若Save出RotateAry中沒有該Mode的RotateInfo，仍然要執行旋轉與停止
            if (NowRotateInfo == null)
                return;

            IsNowRotateWheel = true;
            G107_FGWheelEX TargetWheel = m_FGWheelAry[WheelIndex];

            TargetWheel.Event_WheelStopped -= OnSingleWheelStopped;
            TargetWheel.Event_WheelStopped += OnSingleWheelStopped;
            TargetWheel.Spin(NowRotateInfo);

            m_RotateWheelAry.Add(WheelIndex);
        }

        public SlotGameEx.WheelBlockResultArgs ParseWheelResultData(JSON WheelblockJsonData)
        {
            SlotGameEx.WheelBlockResultArgs ResultArgs = new SlotGameEx.WheelBlockResultArgs();

            // Rows are read from field "4" under keys "0", "1" and so on. The key only advances
            // when it is found, so a gap ends the collection; for example, keys 0, 1 and 3 give
            // two rows.
            if (WheelblockJsonData.fields.ContainsKey("4"))
            {
                JSON wheelResultJSON = WheelblockJsonData.ToJSON("4");
                int detailIndex = 0;
                ResultArgs.ResultAry = new List<short[]>();
                for (int i = 0, length = wheelResultJSON.fields.Count; i < length; i++)
                {
                    string ResultIndex = string.Empty + detailIndex;
                    if (wheelResultJSON.fields.ContainsKey(ResultIndex) == true)
                    {
                        short[] Results = wheelResultJSON.ToArray<short>(ResultIndex);
                        ResultArgs.ResultAry.Add(Results);
                        detailIndex++;
                    }
                }
            }

            // A stored prewin array moves into the result and is cleared, so a second call returns
            // none.
            if (m_IsPrewin || m_PrewinAry != null)
            {
                ResultArgs.PreWinAry = m_PrewinAry;
                m_IsPrewin = false;
                m_PrewinAry = null;
            }
            return ResultArgs;
        }

        List<short[]> m_ResultAry;
        List<short[]> m_StopShowSpecialSymbolIDList;

        public void SpinRequest(SlotGameEx.WheelBlockResultArgs Args)
        {
            // Without results nothing is stored, so a later StopAll stays a no-op.
            if (Args.ResultAry == null)
                return;
            m_StopShowSpecialSymbolIDList = Args.ScatterAry;
            m_PrewinAry = Args.PreWinAry;
            // Prewin is on only for a non-null, non-empty array.
            m_IsPrewin = !(m_PrewinAry == null || m_PrewinAry.Length == 0);

            //滚轴Wheels的Symbols
            m_ResultAry = Args.ResultAry;

        }

        /// <summary>
        /// Wheel 全部停止滾動
        /// </summary>
        public void StopAll()
        {
            if (m_ResultAry == null)
                return;

            // Each stop starts again from group 0, and only that first group waits the
            // ready-to-stop delay.
            m_StopIndex = 0;
            DoAllStop();
        }

        /// <summary>
        /// 執行停止，通知 FGWheelEx 各自可以開始要停止。
        /// </summary>
        public void DoAllStop()
        {
            for (int i = 0; i < m_WheelAmount; i++)
            {
                // Only wheels still Rotating switch to ReadyToStop; wheels already stopping keep
                // their state.
                if (m_FGWheelAry[i].m_Status == G107_FGWheelEX.Status.Rotating)
                {
                    m_FGWheelAry[i].ReadyToStop();
                }
            }

            DoWheelsStop(NowRotateInfo.ReadyToStopDelayTime);
        }

        /// <summary>
        /// Schedules a stop for every wheel in group m_StopIndex. Groups after the first wait
        /// delayTime plus the wheel's stop gap; for example, when called from
        /// CallNextWheelReadyToStop with delayTime 0 and a gap of 0.2, the next group stops 0.2 s
        /// after the previous stop was issued. It recurses to the next group only when the current
        /// group is empty or holds a wheel that is not spinning; otherwise StopSingle triggers the
        /// next group.
        /// </summary>
        public void DoWheelsStop(float delayTime = 0)
        {
            bool NotSync = false;
            List<WheelSortItem> sortItemList = m_SortStopWheelList.FindAll(a => a.SortIndex == m_StopIndex);
            int stopAmount = sortItemList.Count;
            for (int i = 0; i < stopAmount; i++)
            {
                WheelSortItem sortItem = sortItemList[i];

                //將目前的delay Time與Wheel的delayTime與StopTime來判斷下個wheel的stop要delay多久
                float stopDelayTime = NowRotateInfo.WheelStopGapTime;
                // The wheel's own rotate info wins over the block-wide one, since prewin may have
                // swapped it.
                if (m_FGWheelAry[sortItem.WheelIndex].NowRotateInfo != null)
                {
                    stopDelayTime = m_FGWheelAry[sortItem.WheelIndex].NowRotateInfo.WheelStopGapTime;
                }

                float wheelDelayTime = 0;
                if (m_StopIndex > 0)
                {
                    wheelDelayTime = delayTime + stopDelayTime;
                }
                else
                {
                    wheelDelayTime = delayTime;
                }

                //若狀態不是旋轉或準備好停止的wheel，表示目前還未執行下個wheel的停止
                switch (m_FGWheelAry[sortItem.WheelIndex].m_Status)
                {
                    case G107_FGWheelEX.Status.ReadyToStop:
                    case G107_FGWheelEX.Status.Rotating:

                        //若有Prewin且目前wheel要進行停止，播放Prewin效果與未來wheel的停止時間要等Prewin結束
                        bool IsPrewinWithThisWheel = m_IsPrewin && m_PrewinAry[sortItem.WheelIndex] == 1;
                        if (IsPrewinWithThisWheel)
                        {
                            SlotGameEx.WheelRotateInfo newWheelRotateInfo = FGGetRotateInfo(SlotGameEx.GamePlayMode.Prewin);
                            float showDelayTime = wheelDelayTime + NowRotateInfo.BreakAndBoundTime;
                            if (sortItem.WheelIndex - 1 > -1)
                            {
                                showDelayTime += m_FGWheelAry[sortItem.WheelIndex - 1].GetSymbolRotationTime();
                            }

                            ShowPrewin(sortItem.WheelIndex, showDelayTime);
                            m_FGWheelAry[sortItem.WheelIndex].SetRotateInfo(newWheelRotateInfo);
                            wheelDelayTime += newWheelRotateInfo.WheelStopGapTime;
                        }

                        // m_ResultAry needs an entry for every wheel index reached here.
                        StopSingle(wheelDelayTime, sortItem.WheelIndex, m_ResultAry[sortItem.WheelIndex], true);
                        break;
                    default:
                        // A wheel that is already stopping or stopped marks the group out of sync,
                        // which lets the check below move straight on to the next group.
                        NotSync = true;
                        break;
                }
            }

            if (m_StopIndex < m_MaxSortedStopIndex)
            {
                if (NotSync || stopAmount == 0)
                {
                    m_StopIndex++;
                    DoWheelsStop();
                }
            }
        }

        /// <summary>
        /// 單一Wheel進行停止
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="ResultAry"></param>
        public void StopSingle(float DelayTime, int WheelIndex, short[] ResultAry, bool IsCallNextStop = true)
        {
            string tweenName = c_WheelStopTweenKey + WheelIndex;

            // The stop runs on the fixed update under the time scale, tagged with the per-wheel
            // id.
            DOVirtual.DelayedCall(DelayTime, () =>
            {
                StopSingle(WheelIndex, ResultAry, IsCallNextStop);
            }, false)
                .SetUpdate(UpdateType.Fixed)
                .SetId(tweenName);
        }

        public void StopSingle(int WheelIndex, short[] ResultAry, bool IsCallNextStop = true)
        {
            // A fresh int copy is passed because the wheel reverses the array in place for
            // downward wheels, which leaves m_ResultAry untouched.
            int[] resultArray = GetSymbolArrayInfo(ResultAry);

            G107_FGWheelEX TargetWheel = m_FGWheelAry[WheelIndex];

            TargetWheel.Stop(resultArray);

            if (IsCallNextStop)
            {
                CallNextWheelReadyToStop(WheelIndex);
            }
        }

        /// <summary>
        /// Advances only when this wheel belongs to the current group and at least two wheels are
        /// still tracked as spinning. A wheel leaves that list only when fully stopped, so the
        /// stopping wheel counts itself. In a group of several wheels, the first stop issued
        /// advances the index, so the rest of that group no longer match.
        /// </summary>
        public void CallNextWheelReadyToStop(int WheelIndex)
        {
            //判斷是否檢查下個Wheel停止
            if (m_RotateWheelAry.Count - 1 > 0 && StopWheelSequenceAry[WheelIndex] == m_StopIndex)
            {
                m_StopIndex++;

                bool IsPrewinWithThisWheel = m_IsPrewin && m_PrewinAry[WheelIndex] == 1;

                DoWheelsStop();
            }
        }

        private void OnSingleWheelStopped(int WheelIndex, G107_FGSymbolEX[] SortedSymbolAry)
        {
            // The handler removes itself, so each spin gives one callback per wheel.
            m_FGWheelAry[WheelIndex].Event_WheelStopped -= OnSingleWheelStopped;

            // The length check allows a prewin array shorter than the wheel count.
            if (m_PrewinAry != null && m_PrewinAry.Length > WheelIndex && m_PrewinAry[WheelIndex] == 1)
            {
                HidePrewin(WheelIndex);
            }

            m_RotateWheelAry.Remove(WheelIndex);
        }

        private void ShowPrewin(int WheelIndex, float DelayTime)
        {
            // Marks the wheel, cancels any pending start call for it so only the latest delay
            // fires, then raises Event_PrewinStart after DelayTime, or at once when it is zero or
            // negative.
            m_FGWheelAry[WheelIndex].Prewin();

            string tweenName = c_PrewinDelayKey + WheelIndex;

            if (DOTween.IsTweening(tweenName))
            {
                DOTween.Kill(tweenName);
            }

            if (DelayTime > 0)
            {
                DOVirtual.DelayedCall(DelayTime, () =>
                {
                    if (Event_PrewinStart != null)
                    {
                        Event_PrewinStart(WheelCtrlIndex, WheelIndex);
                    }
                }, false)
                .SetId(tweenName);
            }
            else
            {
                if (Event_PrewinStart != null)
                {
                    Event_PrewinStart(WheelCtrlIndex, WheelIndex);
                }
            }
        }

        private void HidePrewin(int WheelIndex)
        {
            // Raised only when a listener is subscribed.
            if (Event_PrewinFinished != null)
            {
                Event_PrewinFinished(WheelCtrlIndex, WheelIndex);
            }
        }

        /// <summary>
        /// 依設定的Stop順序演算出index排序列表
        /// </summary>
        public void SortWheelStop()
        {
            // Rebuilds the groups from StopWheelSequenceAry; for example, {0,1,1,2} puts wheels 1
            // and 2 in group 1 and sets the maximum to 2. DoWheelsStop reads this list, so it must
            // run again after the sequence changes.
            m_SortStopWheelList.Clear();
            m_MaxSortedStopIndex = 0;

            for (int i = 0; i < m_WheelAmount; i++)
            {
                WheelSortItem item;
                item = new WheelSortItem();

                item.WheelIndex = i;
                item.SortIndex = StopWheelSequenceAry[i];

                m_SortStopWheelList.Add(item);

                if (m_MaxSortedStopIndex < StopWheelSequenceAry[i])
                {
                    m_MaxSortedStopIndex = StopWheelSequenceAry[i];
                }
            }
        }

        /// <summary>
        /// 取得指向的GamePlayMode的Rotate Info
        /// </summary>
        /// <param name="PlayModeName"></param>
        /// <returns></returns>
        public SlotGameEx.WheelRotateInfo FGGetRotateInfo(SlotGameEx.GamePlayMode PlayModeName)
        {
            // Returns the first entry whose mode matches; when none matches, the first entry is
            // used.
            SlotGameEx.WheelRotateInfo rotInfo = WheelRotateInfoList.Find((SlotGameEx.WheelRotateInfo info)
            =>
            {
                return info.PlayModeName == PlayModeName;
            });
            if (rotInfo == null)
                rotInfo = WheelRotateInfoList[0];
            return rotInfo;
        }

        /// <summary>
        /// 設置Wheel要顯示的圖示
        /// </summary>
        /// <param name="FakeWheelResultAry"></param>
        /// <param name="NowResultAry"></param>
        public void SetWheelData(List<short[]> FakeWheelResultAry, List<short[]> NowResultAry)
        {
            // Either list may be null to skip it; a non-null list needs one entry per wheel.
            for (int i = 0; i < m_WheelAmount; i++)
            {
                if (FakeWheelResultAry != null)
                {
                    m_FGWheelAry[i].SetFakeWheelSymbolAry(FakeWheelResultAry[i]);
                }

                if (NowResultAry != null)
                {
                    m_FGWheelAry[i].SetResultWheelSymbolAry(NowResultAry[i]);
                }
            }
        }

        /// <summary>
        /// Widens each short to int in a new array of the same length.
        /// </summary>
        public int[] GetSymbolArrayInfo(short[] SymbolIndexAry)
        {
            int ResultLength = SymbolIndexAry.Length;
            int[] tmpSymbolInfoAry = new int[ResultLength];

            for (int i = 0; i < ResultLength; i++)
            {
                tmpSymbolInfoAry[i] = SymbolIndexAry[i];
            }

            return tmpSymbolInfoAry;
        }

        /// <summary>
        /// 設置Prewin參數
        /// </summary>
        /// <param name="_havePreWin">是否要開啟Prewin，要的話在要停止的輪帶上先進行動畫效果</param>
        /// <param name="_preWinWheels">Prewin的輪帶資訊,每個index為一個輪帶，值為0或1,  0:關閉Prewin, 1:開啟Prewin</param>
        public void SetPreWinData(bool _havePreWin, short[] _preWinWheels)
        {
            // The flag is taken as given, unlike SpinRequest, which derives it from the array.
            m_IsPrewin = _havePreWin;
            m_PrewinAry = _preWinWheels;
        }


        /// <summary>
        /// 初始化輪帶符號
        /// </summary>
        /// <param name="_wheelIndex">輪帶號碼</param>
        /// <param name="_wheelAry">輪帶符號陣列</param>
        public void BeginWheelSymbol(int _wheelIndex, short[] _wheelAry)
        {
            // Passes the symbol row straight to the chosen wheel, with no spin.
            m_FGWheelAry[_wheelIndex].BeginWheel(_wheelAry);
        }

        /// <summary>
        /// 初始化Wild符號
        /// </summary>
        /// <param name="_wheelIndex">輪帶號碼</param>
        public void BeginOddsSymbol(int _wheelIndex)
        {
            // Every wheel receives the same _wheelIndex together with its own array position.
            for (int i = 0; i < m_FGWheelAry.Length; i++)
            {
                m_FGWheelAry[i].BeginOdds(_wheelIndex, i);
            }
        }

        public void CloseWildText()
        {
            // Each wheel hides any wild multiplier text it is showing.
            for (int i = 0; i < m_FGWheelAry.Length; i++)
            {
                m_FGWheelAry[i].WildTextEnd();
            }
        }
    }
}
#endregion
