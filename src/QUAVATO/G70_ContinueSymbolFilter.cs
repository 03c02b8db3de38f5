/*
 * Keeps runs of one symbol id on reels of type G70_ContinueSymbolWheel in whole blocks of
 * m_iBigRectSymbolHeight symbols. A record per reel counts the run now scrolling in, using the ids
 * the reel reports as symbols wrap. When a spin is prepared, symbols that complete the block at
 * the top of the stored board are queued on each reel. When a reel receives its stop result, the
 * bottom of that result is either padded with queued symbols or overwritten with the running id.
 * The reel's speed is then raised so the extra symbols arrive in the same time.
 * InitCurrentWheelBlockSymbol must run with the board before spinning, since its records and
 * stored board are read by every later step.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace QUAVATO
{
    public class G70_ContinueSymbolFilter : MonoBehaviour
    {
        /// <summary>
        /// 滾輪控制器
        /// </summary>
        [SerializeField]
        private WheelBlockControllerEx m_WheelBlockControllerEx = null;
        /// <summary>
        /// 跑馬燈總覽圖示設定檔
        /// </summary>
        [SerializeField]
        private SymbolSetting m_SymbolSetting = null;
        /// <summary>
        /// 大Symbol的長度
        /// </summary>
        [Header("大Symbol的長度")]
        public int m_iBigRectSymbolHeight = 0;
        /// <summary>
        /// 紀錄符號連續相同id數量
        /// </summary>
        private Dictionary<int, ContinueSameSymbolIdRecord> m_ContinueSameSymbolIdRecordDic = new Dictionary<int, ContinueSameSymbolIdRecord>();
        /// <summary>
        /// Wheel填符號id參考
        /// </summary>
        private ContinueSameSymbolData[] m_WheelResultTopFillSymbol = null;
        /// <summary>
        /// 面板結果
        /// </summary>
        private List<short[]> m_WheelBlockResultAry = null;
        /// <summary>
        /// 繼承事件
        /// </summary>
        private void Awake()
        {
            // Init hooks the reels' events and creates m_WheelResultTopFillSymbol before the
            // controller events below can fire, since SetResultTopFillSymbol indexes that array on
            // every PrepareSpin.
            Init();
            // PrepareSpin queues top padding from the stored board. GetSpinRequest replaces that
            // board with the new result, which SetResultBottomFillSymbol reads when each reel is
            // told to stop.
            m_WheelBlockControllerEx.Event_PrepareSpin += SetResultTopFillSymbol;
            m_WheelBlockControllerEx.Event_GetSpinRequest += SetResultData;
        }
        /// <summary>
        /// 註銷事件
        /// </summary>
        private void OnDestroy()
        {
            m_WheelBlockControllerEx.Event_PrepareSpin -= SetResultTopFillSymbol;
            m_WheelBlockControllerEx.Event_GetSpinRequest -= SetResultData;
            m_ContinueSameSymbolIdRecordDic.Clear();
            if (m_WheelBlockControllerEx != null)
            {
                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    // Only reels of exactly this type were subscribed in Init, so the same type
                    // test selects the handlers to remove.
                    if (m_WheelBlockControllerEx.WheelAry[i].GetType() == typeof(G70_ContinueSymbolWheel))
                    {
                        m_WheelBlockControllerEx.WheelAry[i].Event_GetWheelResult -= SetResultBottomFillSymbol;
                        m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged -= SymbolIdRecord;
                    }
                }
            }
        }
        /// <summary>
        /// 改變現在面板狀態(要接收資料後執行)
        /// </summary>
        /// <param name="_ResultWheelDataAry">面板狀態</param>
        public void InitCurrentWheelBlockSymbol(List<short[]> _ResultWheelDataAry)
        {
            // Clearing first lets the Add below use the same reel keys again on each call; a
            // second call without it would throw on duplicate keys.
            m_ContinueSameSymbolIdRecordDic.Clear();
            m_WheelBlockResultAry = null;

            if (m_WheelBlockControllerEx != null)
            {
                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    if (m_WheelBlockControllerEx.WheelAry[i].GetType() == typeof(G70_ContinueSymbolWheel))
                    {
                        m_ContinueSameSymbolIdRecordDic.Add(i, new ContinueSameSymbolIdRecord());
                        // The height is used as a modulus here and in CheckResultLackSymbol, so
                        // m_iBigRectSymbolHeight must be set above 0.
                        m_ContinueSameSymbolIdRecordDic[i].Init(m_iBigRectSymbolHeight);
                        // Ids are fed from the last index to index 0, so the record ends
                        // describing the run at index 0. With height 3 and column {7, 5, 5, 9},
                        // feeding 9, 5, 5, 7 leaves id 7 with count 1, so GetCurrentLackAmount is
                        // 2.
                        for (int x = _ResultWheelDataAry[i].Length - 1; x >= 0; x--)
                        {
                            m_ContinueSameSymbolIdRecordDic[i].AddSymbolId(_ResultWheelDataAry[i][x]);
                        }
                    }
                }
            }
            // Stored for SetResultTopFillSymbol, which reads the index-0 end of this board on the
            // next PrepareSpin.
            m_WheelBlockResultAry = _ResultWheelDataAry;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            if (m_WheelBlockControllerEx != null)
            {
                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    if (m_WheelBlockControllerEx.WheelAry[i].GetType() == typeof(G70_ContinueSymbolWheel))
                    {
                        m_WheelBlockControllerEx.WheelAry[i].Event_GetWheelResult += SetResultBottomFillSymbol;
                        m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged += SymbolIdRecord;
                    }
                }
            }
            // Sized to every reel, not only continue reels, so it is indexed directly by reel
            // index.
            m_WheelResultTopFillSymbol = new ContinueSameSymbolData[m_WheelBlockControllerEx.WheelAry.Length];
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                m_WheelResultTopFillSymbol[i] = new ContinueSameSymbolData();
            }
        }
        /// <summary>
        /// 設定結果資料
        /// </summary>
        /// <param name="_WheelBlockResultArgs">結果資料</param>
        private void SetResultData(SlotGameEx.WheelBlockResultArgs _WheelBlockResultArgs)
        {
            // The list is kept by reference, so the entries SetResultBottomFillSymbol later
            // replaces are changed in this same list.
            m_WheelBlockResultAry = _WheelBlockResultArgs.ResultAry;
        }
        /// <summary>
        /// 設定結果前置填充symbol
        /// </summary>
        private void SetResultTopFillSymbol()
        {
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                if (m_WheelBlockControllerEx.WheelAry[i].GetType() == typeof(G70_ContinueSymbolWheel))
                {
                    G70_ContinueSymbolWheel _Wheel = (G70_ContinueSymbolWheel)m_WheelBlockControllerEx.WheelAry[i];
                    // Reads the board stored last, counting the run that starts at index 0 and how
                    // many more of its id would fill a block. With height 3 and {5, 5, 8, …}, one
                    // more 5 is queued.
                    ContinueSameSymbolData _LackData = CheckResultLackSymbol(m_WheelBlockResultAry[i], m_iBigRectSymbolHeight, Direction.Top);
                    if (_LackData.m_iAmount > 0)
                    {
                        // One SymbolInfomation is created, and the same reference is queued once
                        // per missing symbol.
                        SlotGameEx.SymbolInfomation _InfoData = m_SymbolSetting.CreateSymbolInfo(_LackData.m_iSymbolId, 0);
                        for (int x = 0; x < _LackData.m_iAmount; x++)
                        {
                            _Wheel.m_ResultFillSymbolIdQue.Enqueue(_InfoData);
                        }
                    }
                    // A carry left by SetResultBottomFillSymbol on the previous spin is queued
                    // after the lack above. Amounts of zero or less are skipped.
                    if (m_WheelResultTopFillSymbol[i].m_iSymbolId > 0 && m_WheelResultTopFillSymbol[i].m_iAmount > 0)
                    {
                        SlotGameEx.SymbolInfomation _InfoData = m_SymbolSetting.CreateSymbolInfo(m_WheelResultTopFillSymbol[i].m_iSymbolId, 0);
                        for (int x = 0; x < m_WheelResultTopFillSymbol[i].m_iAmount; x++)
                        {
                            _Wheel.m_ResultFillSymbolIdQue.Enqueue(_InfoData);
                        }
                        // Reset so the carry is queued on one spin only.
                        m_WheelResultTopFillSymbol[i].Reset();
                    }
                }
            }
        }
        /// <summary>
        /// 設定結果尾部填充symbol(修改結果樣貌 + 修正Symbol延遲道具)
        /// </summary>
        /// <param name="_iWheelIndex">當下滾輪編號</param>
        /// <param name="_SymbolInfoAry">滾輪結果</param>
        private void SetResultBottomFillSymbol(int _iWheelIndex, SlotGameEx.SymbolInfomation[] _SymbolInfoAry)
        {
            if (m_WheelBlockControllerEx.WheelAry[_iWheelIndex].GetType() == typeof(G70_ContinueSymbolWheel))
            {
                G70_ContinueSymbolWheel _Wheel = (G70_ContinueSymbolWheel)m_WheelBlockControllerEx.WheelAry[_iWheelIndex];
                // Scans the new board from its last index, the end that the reel's current run
                // must join.
                ContinueSameSymbolData _LackData = CheckResultLackSymbol(m_WheelBlockResultAry[_iWheelIndex], m_iBigRectSymbolHeight, Direction.Bottom);
                // Adds what the run now scrolling in still needs (from the record) to what the
                // result's own end run needs. With height 3, 2 + 2 = 4 reaches the height and
                // takes the first branch. A total of 1 + 0 = 1 takes the else branch.
                int _iLackAmount = _LackData.m_iAmount + m_ContinueSameSymbolIdRecordDic[_iWheelIndex].GetCurrentLackAmount;
                int _iShowLackAmount = 0;
                if (_iLackAmount >= m_iBigRectSymbolHeight)
                {
                    // Enough is missing to make a block, so the result's leading run is
                    // overwritten with the id now scrolling in instead of being padded with its
                    // own id.
                    SlotGameEx.SymbolInfomation[] _NewSymbolInfoAry = ChangeWheelResultBottomSymbol(_SymbolInfoAry, m_ContinueSameSymbolIdRecordDic[_iWheelIndex].GetCurrentSymbolId, _LackData.m_iAmount);
                    _Wheel.ChangeResultData(_NewSymbolInfoAry);
                    // ChangeWheelResultBottomSymbol changes and returns the same array, which
                    // ChangeResultData has already queued in this order. Reversing it afterwards
                    // stores the board in the opposite order and also reverses the array that was
                    // passed in.
                    System.Array.Reverse(_NewSymbolInfoAry);
                    m_WheelBlockResultAry[_iWheelIndex] = WheelResultToShortAry(_NewSymbolInfoAry);

                    // With height 3 and a total of 4: 4 % 3 = 1 symbol of the running id is queued
                    // now, and 2 − 1 = 1 copy is carried to the top of the next spin through
                    // m_WheelResultTopFillSymbol.
                    _iLackAmount %= m_iBigRectSymbolHeight;
                    m_WheelResultTopFillSymbol[_iWheelIndex].m_iSymbolId = m_ContinueSameSymbolIdRecordDic[_iWheelIndex].GetCurrentSymbolId;
                    m_WheelResultTopFillSymbol[_iWheelIndex].m_iAmount = _LackData.m_iAmount - _iLackAmount;
                    if (_iLackAmount > 0)
                    {
                        SlotGameEx.SymbolInfomation _InfoData = m_SymbolSetting.CreateSymbolInfo(m_ContinueSameSymbolIdRecordDic[_iWheelIndex].GetCurrentSymbolId, 0);
                        for (int x = 0; x < _iLackAmount; x++)
                        {
                            _Wheel.m_ResultFillSymbolIdQue.Enqueue(_InfoData);
                        }
                    }
                    // A wait of 0 lets NextFakeSymbol take the queued symbols at once.
                    _Wheel.m_iWaitSymbolAmount = 0;
                    _iShowLackAmount = _iLackAmount;
                }
                else
                {
                    // Too few are missing to make a block. The result's own end id is queued to
                    // complete its run, but only after m_iWaitSymbolAmount more strip symbols let
                    // the run now scrolling in finish.
                    if (_LackData.m_iAmount > 0)
                    {
                        SlotGameEx.SymbolInfomation _InfoData = m_SymbolSetting.CreateSymbolInfo(_LackData.m_iSymbolId, 0);
                        for (int x = 0; x < _LackData.m_iAmount; x++)
                        {
                            _Wheel.m_ResultFillSymbolIdQue.Enqueue(_InfoData);
                        }
                    }
                    _Wheel.m_iWaitSymbolAmount = m_ContinueSameSymbolIdRecordDic[_iWheelIndex].GetCurrentLackAmount;
                    _iShowLackAmount = _LackData.m_iAmount + m_ContinueSameSymbolIdRecordDic[_iWheelIndex].GetCurrentLackAmount;
                }
                // The symbol count covers the hidden rows above and below as well as the visible
                // ones. The target adds the symbols this stop inserts.
                int _iCurrentSymbolAmount = _Wheel.OutOfTopSymbolAmount + _Wheel.VisibleSymbolAmount + _Wheel.OutOfBottomSymbolAmount;
                int _iTargetSymbolAmount = _iCurrentSymbolAmount + _iShowLackAmount;
                // The gap is the length of one symbol step.
                float _fGapDistance = Mathf.Abs(Vector3.Magnitude(_Wheel.GetSymbolDistancePoint - Vector3.zero));
                float _fChangeSpeed = GetRotateSpeed(_iCurrentSymbolAmount, _iTargetSymbolAmount, _Wheel.GetMaxSpeed, _fGapDistance);
                _Wheel.ChangeRotateSpeed(_fChangeSpeed);
            }
        }
        /// <summary>
        /// 註記Symbolid
        /// </summary>
        /// <param name="_iWheelIndex">滾輪編號</param>
        /// <param name="_iSymbolIndex">結果位置</param>
        /// <param name="_SymbolEx">結果</param>
        private void SymbolIdRecord(int _iWheelIndex, int _iSymbolIndex, SymbolEx _SymbolEx)
        {
            // Runs for each symbol the reel wraps. Indexing throws if InitCurrentWheelBlockSymbol
            // has not created a record for this reel.
            m_ContinueSameSymbolIdRecordDic[_iWheelIndex].AddSymbolId(_SymbolEx.SymbolInfo.SymbolID);
        }
        /// <summary>
        /// 計算ratatespeed
        /// </summary>
        /// <param name="_iBaseSymbolAmount">目前符號數量</param>
        /// <param name="_iTargetSymbolAmount">目標符號數量</param>
        /// <param name="_fBaseRotateSpeed">目前速度</param>
        /// <param name="_fGapDistance">符號間距</param>
        /// <returns></returns>
        private float GetRotateSpeed(int _iBaseSymbolAmount, int _iTargetSymbolAmount, float _fBaseRotateSpeed, float _fGapDistance)
        {
            // Works out to _fBaseRotateSpeed × (target − 1) / (base − 1), whatever the gap. With
            // base 5, target 7 and speed 10, the time is 4·gap/10 and the new speed is 15.
            float _fCurrentWheelBottomToUpDistance = (_iBaseSymbolAmount - 1) * _fGapDistance;
            float _fTimeLength = _fCurrentWheelBottomToUpDistance / _fBaseRotateSpeed;
            float _fNewSpeed = ((_iTargetSymbolAmount - 1) * _fGapDistance) / _fTimeLength;
            return _fNewSpeed;
        }
        /// <summary>
        /// 檢查result連續相同合完沒結束捲軸(填不滿一個blocksize，回傳剩餘的部位)
        /// </summary>
        /// <param name="_SymbolAry">proto結果</param>
        /// <param name="_iMaxAmount">一個BigRect大小</param>
        /// <param name="_Direction">方向</param>
        private ContinueSameSymbolData CheckResultLackSymbol(short[] _SymbolAry, int _iMaxAmount, Direction _Direction)
        {
            // An id of 0 is never kept as the run id. While m_iSymbolId is 0 it takes the next
            // element, so leading zeros count toward the first nonzero id's run: {0, 5, 5, 7}
            // scanned from the top gives id 5 and a run of 3. An empty array gives amount 0.
            ContinueSameSymbolData _LackData = new ContinueSameSymbolData();
            int _iAmount = 0;
            if (_Direction == Direction.Bottom)
            {
                // The Bottom scan runs down to index 0; like the Top scan, it covers the whole
                // array.
                for (int i = _SymbolAry.Length - 1; i >= 0; i--)
                {
                    if (_LackData.m_iSymbolId == 0)
                    {
                        _LackData.m_iSymbolId = _SymbolAry[i];
                    }
                    if (_SymbolAry[i] == _LackData.m_iSymbolId)
                    {
                        _iAmount++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _SymbolAry.Length; i++)
                {
                    if (_LackData.m_iSymbolId == 0)
                    {
                        _LackData.m_iSymbolId = _SymbolAry[i];
                    }
                    if (_SymbolAry[i] == _LackData.m_iSymbolId)
                    {
                        _iAmount++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // With a height of 3, a run of 1 gives 2, a run of 2 gives 1 and a run of 3 gives 0. A
            // run longer than _iMaxAmount gives what its last partial block lacks.
            _LackData.m_iAmount = (_iMaxAmount - _iAmount % _iMaxAmount) % _iMaxAmount;
            return _LackData;
        }
        /// <summary>
        /// 更改Bottom結果
        /// </summary>
        /// <param name="_SymbolInfoAry">原始結果</param>
        /// <param name="_iSymbolId">想要置換的id</param>
        /// <param name="_iLength">想要置換幾個</param>
        private SlotGameEx.SymbolInfomation[] ChangeWheelResultBottomSymbol(SlotGameEx.SymbolInfomation[] _SymbolInfoAry, int _iSymbolId, int _iLength)
        {
            // Replaces the leading run of entry 0's id, stopping at the first different id or
            // after _iLength + 1 entries. For example, {4, 4, 4, 9} with _iLength 1 becomes {s, s,
            // 4, 9}. The array is changed in place, and each replaced slot shares one created
            // SymbolInfomation.
            int _iChangeId = _SymbolInfoAry[0].SymbolID;
            SlotGameEx.SymbolInfomation _InfoData = m_SymbolSetting.CreateSymbolInfo(_iSymbolId, 0);
            for (int i = 0; i <= _iLength; i++)
            {
                if (_SymbolInfoAry[i].SymbolID == _iChangeId)
                {
                    _SymbolInfoAry[i] = _InfoData;
                }
                else
                {
                    break;
                }
            }
            return _SymbolInfoAry;
        }
        /// <summary>
        /// 轉換proto至ㄅ配表結構
        /// </summary>
        /// <param name="_SymbolInfoAry">原始結果</param>
        private short[] WheelResultToShortAry(SlotGameEx.SymbolInfomation[] _SymbolInfoAry)
        {
            short[] _iResult = new short[_SymbolInfoAry.Length];
            for (int i = 0; i < _SymbolInfoAry.Length; i++)
            {
                // Each SymbolID is cast to short to match the board's element type.
                _iResult[i] = (short)_SymbolInfoAry[i].SymbolID;
            }
            return _iResult;
        }

        /// <summary>
        /// 方向
        /// </summary>
        private enum Direction
        {
            /// <summary>
            /// 上面
            /// </summary>
            Top,
            /// <summary>
            /// 底下
            /// </summary>
            Bottom
        }
        /// <summary>
        /// 紀錄符號id長相
        /// </summary>
        private class ContinueSameSymbolIdRecord
        {
            /// <summary>
            /// 註記的Symbolid
            /// </summary>
            private int m_iSymbolId;
            /// <summary>
            /// Symbolid的數量
            /// </summary>
            private int m_iContinueAmount;
            /// <summary>
            /// 長度
            /// </summary>
            private int m_iMaxAmount;
            /// <summary>
            /// 初始化相關設定
            /// </summary>
            public ContinueSameSymbolIdRecord()
            {

            }
            public int GetCurrentSymbolId
            {
                // Returns 0 right after a block completes, because Reset clears the id.
                get { return m_iSymbolId; }
            }
            public int GetCurrentLackAmount
            {
                // With max 3, a count of 0 gives 0, 1 gives 2 and 2 gives 1. A count of 3 is never
                // seen here, since AddSymbolId resets it at that point.
                get { return (m_iMaxAmount - m_iContinueAmount) % m_iMaxAmount; }
            }
            /// <summary>
            /// 重置
            /// </summary>
            private void Reset()
            {
                m_iSymbolId = 0;
                m_iContinueAmount = 0;
            }
            /// <summary>
            /// 初始化相關設定
            /// </summary>
            /// <param name="_iContinueMaxAmount">一個bigrect的長度</param>
            public void Init(int _iContinueMaxAmount)
            {
                m_iMaxAmount = _iContinueMaxAmount;
            }
            /// <summary>
            /// 新增一個symboldId
            /// </summary>
            /// <param name="_SymbolId">要註記的Id</param>
            public void AddSymbolId(int _SymbolId)
            {
                // A repeat of a nonzero id extends the run, and a full block resets the record to
                // id 0 with count 0, so the next symbol starts a fresh run in the else branch. Any
                // other id, including 0, starts a new run of 1. With max 3, ids 5, 5, 5, 5 give
                // counts 1, 2, reset, then 1.
                if (m_iSymbolId == _SymbolId && m_iSymbolId != 0)
                {
                    m_iContinueAmount++;
                    if (m_iContinueAmount >= m_iMaxAmount)
                    {
                        Reset();
                    }
                }
                else
                {
                    Reset();
                    m_iSymbolId = _SymbolId;
                    m_iContinueAmount++;
                }
            }
        }
        /// <summary>
        /// 紀錄符號id長相
        /// </summary>
        private class ContinueSameSymbolData
        {
            /// <summary>
            /// 註記的Symbolid
            /// </summary>
            public int m_iSymbolId;
            /// <summary>
            /// Symbolid的數量
            /// </summary>
            public int m_iAmount;
            /// <summary>
            /// 更新資料
            /// </summary>
            public void Reset()
            {
                m_iSymbolId = 0;
                m_iAmount = 0;
            }
        }
    }
}
