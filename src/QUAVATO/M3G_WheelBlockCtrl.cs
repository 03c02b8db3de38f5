/*
 * Drives a block of reels in a falling-symbol game. Symbol ID grids are turned into setting infos
 * and handed to the wheels inside an active index range, and coroutines stagger each wheel's fall.
 * The caller first stores data with SetSpinFallData or SetEliminateFallData, then starts the
 * matching StartSpinFall or StartEliminateFall. Each falling wheel's Event_SymbolAllFallen is
 * hooked to WheelStopEvent, which counts stops. Once the expected count is reached, it waits the
 * brake time and raises Event_AllWheelFallEnd. The whole block is shown or hidden through one
 * CanvasGroup alpha, faded with DOTween.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 控制整個轉輪、圖標盤BLOCK的操作過程
    /// </summary>
    public class M3G_WheelBlockCtrl : MonoBehaviour
    {
        /// <summary>
        /// 這個BLOCK的CanvasGroup
        /// </summary>
        [SerializeField]
        protected CanvasGroup m_ThisGroup = default;
        /// <summary>
        /// 整個BLOCK的所有轉輪
        /// </summary>
        [SerializeField]
        public M3G_Wheel[] m_WheelAry = default;
        /// <summary>
        /// 轉輪的落下順序，數字越小越早落
        /// </summary>
        [SerializeField]
        protected short[] m_FallSequence = default;
        /// <summary>
        /// 此盤面使用的最左側(最小) 轉輪編號
        /// </summary>
        [SerializeField]
        protected short m_iWheelIndexMin = 0;
        /// <summary>
        /// 此盤面使用的最右側(最大) 轉輪編號
        /// </summary>
        [SerializeField]
        protected short m_iWheelIndexMax = 0;
        /// <summary>
        /// 圖標落下的間隔
        /// </summary>
        [SerializeField]
        protected float m_fSymbolFallInterval = 0f;
        /// <summary>
        /// 每個轉輪開始落下的間隔
        /// </summary>
        [SerializeField]
        protected float m_fWheelFallIntervel = 0f;
        /// <summary>
        /// 圖標由上往下落的參數表
        /// </summary>
        [SerializeField]
        protected FallParamList m_FallParamList = new FallParamList();
        /// <summary>
        /// BLOCK漸層消失花費的時間
        /// </summary>
        [SerializeField]
        protected float m_fBlockFadeOutTime = 0.5f;
        /// <summary>
        /// 圖標落下的煞車效果時間
        /// </summary>
        [SerializeField]
        protected float m_fSymbolBrakeTime = 0.5f;

        /// <summary>
        /// 這次有幾個輪要落下，ex:只落EliminateFallSymbol
        /// </summary>
        protected short m_iFallingWheelAmount = 0;
        /// <summary>
        /// 轉輪自動落下的個數，用來判斷全部轉輪都停下來了
        /// </summary>
        protected short m_iWheelStopCount = 0;

        /// <summary>
        /// These grids are indexed by the wheel's offset from m_iWheelIndexMin, not by its slot in
        /// m_WheelAry; with min 1, wheel 3 reads row 2. They are filled by the Set…Data and
        /// Recovery methods and read again after an elimination fall.
        /// </summary>
        protected M3G_SymbolSetting.SymbolSettingInfo[][] m_aPreFallSymbols = null;
        protected M3G_SymbolSetting.SymbolSettingInfo[][] m_aResultSymbols = null;
        protected M3G_SymbolSetting.SymbolSettingInfo[][] m_aReadyFallSymbols = null;

        /// <summary>
        /// Holds one flag per active wheel, offset-indexed, telling whether that wheel takes part
        /// in the elimination fall.
        /// </summary>
        protected bool[] m_aNeedEliminateFallWheel = null;
        /// <summary>
        /// Lets WheelStopEvent tell an elimination fall from a spin fall, so the per-wheel reset
        /// runs only after eliminations.
        /// </summary>
        protected bool m_bIsEliminateFall = false;

        /// <summary>盤面中所有轉輪全部落下事件</summary>
        public Action Event_AllWheelFallEnd = null;
        /// <summary>開始轉輪流程的事件</summary>
        public Action Event_AllStartSpinFall = null;
        /// <summary>開始消除流程的事件</summary>
        public Action Event_AllStartEliminateFall = null;

        /// <summary>
        /// Gives the generic list a concrete serializable type so it can be edited as a field.
        /// Entries are found later by m_FallingName.
        /// </summary>
        [Serializable] public class FallParamList : ReorderableList<GenericGameDataSet.M3G_FallingParam> { }

        #region 外部Function
        public void Init()
        {
            // With a missing or mismatched sequence, the identity order is built; for 4 wheels it
            // is {0,1,2,3}, so the wheels fall left to right.
            if (m_FallSequence == null || m_FallSequence.Length != m_WheelAry.Length)
            {
                m_FallSequence = new short[m_WheelAry.Length];
                for (int i = 0; i < m_WheelAry.Length; i++)
                {
                    m_FallSequence[i] = (short)i;
                }
            }

            for(int i = 0; i < m_WheelAry.Length; i++)
            {
                m_WheelAry[i].Init();
            }

            // Hides the block at once without a tween, so after Init the block stays invisible
            // until a spin or recovery sets alpha back to 1.
            FadeOutAll(null, false);
        }
        /// <summary>
        /// Rebuilds a board state without animation. Both grids need at least max-min+1 rows, one
        /// per active wheel.
        /// </summary>
        public virtual void Recovery(short[][] _fallSymbol, short[][] _resultSymbol)
        {
            m_aPreFallSymbols = ID2SymbolInfo(_fallSymbol);
            m_aResultSymbols = ID2SymbolInfo(_resultSymbol);

            for (int i = 0; i < m_WheelAry.Length; i++)
            {
                if (i >= m_iWheelIndexMin && i <= m_iWheelIndexMax)
                {
                    m_WheelAry[i].SetUnvisibleSymbolToReady();
                    m_WheelAry[i].ChangeAllSymbol(m_aPreFallSymbols[i - m_iWheelIndexMin], m_aResultSymbols[i - m_iWheelIndexMin]);
                }
                else
                {
                    // Wheels outside the active range are only reset to ready and get no symbols.
                    m_WheelAry[i].SetAllSymbolToReady();
                }
            }

            m_ThisGroup.alpha = 1f;
        }

        /// <summary>
        /// 漸漸變成FadeAlpha
        /// </summary>
        public virtual void FadeOutAll(Action _onFinish = null, bool _beTween = true)
        {
            if (_beTween)
            {
                // The tween always runs from 1 to 0 whatever the current alpha, so a block at 0.4
                // jumps to 1 first. At exactly 0 the callback fires right away.
                if (m_ThisGroup.alpha != 0f)
                {
                    DOVirtual.Float(1f, 0f, m_fBlockFadeOutTime, (value) => m_ThisGroup.alpha = value)
                        .OnComplete(() =>
                        {
                            _onFinish?.Invoke();
                        });
                }
                else
                {
                    _onFinish?.Invoke();
                }
            }
            else
            {
                // Without a tween, alpha is set directly and the callback runs synchronously.
                m_ThisGroup.alpha = 0f;
                _onFinish?.Invoke();
            }
        }

        /// <summary>
        /// Must run before StartSpinFall, because the wheels receive their pre-fall and result
        /// symbols here. Only wheels in the active range are touched.
        /// </summary>
        public virtual void SetSpinFallData(short[][] _preFallSymbols, short[][] _resultSymbols)
        {
            m_aPreFallSymbols = ID2SymbolInfo(_preFallSymbols);
            m_aResultSymbols = ID2SymbolInfo(_resultSymbols);

            for (int i = m_iWheelIndexMin; i <= m_iWheelIndexMax; i++)
            {
                m_WheelAry[i].ChangeAllSymbol(m_aPreFallSymbols[i - m_iWheelIndexMin], m_aResultSymbols[i - m_iWheelIndexMin]);
            }
        }

        public virtual void StartSpinFall()
        {
            Event_AllStartSpinFall?.Invoke();

            // Every wheel is reset and the block made visible before the coroutine starts dropping
            // wheels.
            ReadyToSpinAll();
            StartCoroutine(SpinFallPocess());
        }
        protected virtual IEnumerator SpinFallPocess()
        {
            // If no entry is named "SpinFall", the coroutine ends with no wheel falling, so
            // Event_AllWheelFallEnd is never raised.
            GenericGameDataSet.M3G_FallingParam _param = m_FallParamList.List.Find((data) => {
                return data.m_FallingName == "SpinFall";
            });
            if (_param == null)
            {
                yield break;
            }

            // The expected stop count is the number of active wheels; min 1 and max 3 give 3.
            m_iFallingWheelAmount = (short)(m_iWheelIndexMax - m_iWheelIndexMin + 1);
            m_iWheelStopCount = 0;
            for (int curWheelIndex = 0; curWheelIndex < m_FallSequence.Length; curWheelIndex++)
            {
                // m_FallSequence entries are compared against the active index range, and the
                // wheel that falls is picked by the sequence value.
                if (m_FallSequence[curWheelIndex] < m_iWheelIndexMin || m_FallSequence[curWheelIndex] > m_iWheelIndexMax)
                {
                    continue;
                }

                // The handler is attached before the fall starts, and WheelStopEvent detaches it
                // again, so each wheel reports once.
                m_WheelAry[m_FallSequence[curWheelIndex]].Event_SymbolAllFallen += WheelStopEvent;
                m_WheelAry[m_FallSequence[curWheelIndex]].SpinFallSymbol(_param, m_fSymbolFallInterval);
                // Wheels start m_fWheelFallIntervel seconds apart in sequence order.
                yield return new WaitForSeconds(m_fWheelFallIntervel);
            }
        }

        /// <summary>
        /// 讓圖標有消除效果
        /// </summary>
        /// <param name="_posAry">要消除的POS座標</param>
        /// <param name="_beRecovery">是否恢復盤面上圖標的旋轉、大小狀態</param>
        public virtual void Eliminate(short[][] _posAry, bool _beRecovery = false)
        {
            for (int i = m_iWheelIndexMin; i <= m_iWheelIndexMax; i++)
            {
                // _posAry has one row per active wheel, offset-indexed like the symbol grids.
                m_WheelAry[i].EliminateSymbols(_posAry[i - m_iWheelIndexMin], _beRecovery);
            }
        }
        /// <summary>
        /// 重置因 EliminateFallSymbol() 改變的數值
        /// </summary>
        public virtual void ResetEliminateData()
        {
            for (int i = m_iWheelIndexMin; i < m_iWheelIndexMax + 1; i++)
            {
                m_WheelAry[i].ReadyToEliminate();
            }
        }
        public virtual void SetEliminateFallData(short[][] _fallSymbols, short[][] _preFallSymbols, short[][] _resultSymbols)
        {
            m_aPreFallSymbols = ID2SymbolInfo(_preFallSymbols);
            m_aResultSymbols = ID2SymbolInfo(_resultSymbols);

            m_aNeedEliminateFallWheel = new bool[m_iWheelIndexMax - m_iWheelIndexMin + 1];
            for (int i = m_iWheelIndexMin; i <= m_iWheelIndexMax; i++)
            {
                // The flag comes from the wheel itself. Wheels reporting false are skipped by the
                // elimination coroutine and by the reset in WheelStopEvent.
                m_aNeedEliminateFallWheel[i - m_iWheelIndexMin] = m_WheelAry[i].ChangeFallSymbol(_fallSymbols[i - m_iWheelIndexMin]);
            }
        }

        public virtual void StartEliminateFall()
        {
            Event_AllStartEliminateFall?.Invoke();

            StartCoroutine(EliminateFallProcess());
        }
        protected virtual IEnumerator EliminateFallProcess()
        {
            GenericGameDataSet.M3G_FallingParam _param = m_FallParamList.List.Find((data) => {
                return data.m_FallingName == "EliminateFall";
            });

            // The expected count starts at zero and grows by one as each flagged wheel is started.
            // If no wheel is flagged, no stop event arrives and the end event is not raised.
            m_iFallingWheelAmount = 0;
            m_iWheelStopCount = 0;
            m_bIsEliminateFall = true;
            for (int curWheelIndex = m_iWheelIndexMin; curWheelIndex <= m_iWheelIndexMax; curWheelIndex++)
            {
                if (m_aNeedEliminateFallWheel[curWheelIndex - m_iWheelIndexMin])
                {
                    m_iFallingWheelAmount++;
                    m_WheelAry[curWheelIndex].Event_SymbolAllFallen += WheelStopEvent;
                    // A false return is reported through GG_ErrorProcessor, but the wheel stays
                    // subscribed and counted.
                    if (!m_WheelAry[curWheelIndex].EliminateFallSymbol(_param))
                    {
                        GG_ErrorProcessor.AnnounceError(GG_ErrorProcessor.ErrorCode.ShowAndDataVariance);
                    }

                    // Flagged wheels start one physics step apart rather than after the configured
                    // wheel interval.
                    yield return new WaitForFixedUpdate();
                }
            }
        }
        /// <summary>
        /// A negative argument keeps the current value. (-1, 4, -1, 2) keeps the min wheel, sets
        /// the max to 4, keeps the top-symbol min and sets the visible min to 2 on every wheel.
        /// </summary>
        public virtual void SetWheelVsblSize(short _wheelMin, short _wheelMax, short _topSymbolMin, short _vsblSymbolMin)
        {
            m_iWheelIndexMin = _wheelMin >= 0 ? _wheelMin : m_iWheelIndexMin;
            m_iWheelIndexMax = _wheelMax >= 0 ? _wheelMax : m_iWheelIndexMax;
            for(int i = 0; i < m_WheelAry.Length; i++)
            {
                m_WheelAry[i].m_iVsblSymUsingMinIndex = _vsblSymbolMin >= 0 ? _vsblSymbolMin : m_WheelAry[i].m_iVsblSymUsingMinIndex;
                m_WheelAry[i].m_iTopSymVsblMinIndex = _topSymbolMin >= 0 ? _topSymbolMin : m_WheelAry[i].m_iTopSymVsblMinIndex;
            }
        }

        public virtual M3G_Symbol GetVsblSymbol(int _wheelIndex, int _symbolIndex)
        {
            M3G_Symbol _target = null;

            // _wheelIndex is relative to the active range; with min 1, index 0 reads
            // m_WheelAry[1].
            _target = m_WheelAry[_wheelIndex + m_iWheelIndexMin].GetVsblSymbol(_symbolIndex);

            return _target;
        }
        public virtual M3G_Symbol GetTopSymbol(int _wheelIndex, int _symbolIndex, bool _byVisible = true)
        {
            M3G_Symbol _target = null;

            _target = m_WheelAry[_wheelIndex + m_iWheelIndexMin].GetTopSymbol(_symbolIndex, _byVisible);

            return _target;
        }
        #endregion

        /// <summary>
        /// Resets every wheel in the array, not only the active ones.
        /// </summary>
        protected void ReadyToSpinAll()
        {
            for (int i = 0; i < m_WheelAry.Length; i++)
            {
                m_WheelAry[i].SetAllSymbolToReady();
            }

            m_ThisGroup.alpha = 1f;
        }

        protected virtual void WheelStopEvent(M3G_Wheel _wheel)
        {
            // Detaching first means a wheel that fires again is not counted twice in the same
            // fall.
            _wheel.Event_SymbolAllFallen -= WheelStopEvent;

            m_iWheelStopCount++;
            if (m_iWheelStopCount >= m_iFallingWheelAmount)
            {
                // The false argument is DOTween's ignoreTimeScale, so the brake delay follows
                // Time.timeScale.
                DOVirtual.DelayedCall(m_fSymbolBrakeTime, () =>
                {
                    if (m_bIsEliminateFall)
                    {
                        m_bIsEliminateFall = false;
                        for (int i = m_iWheelIndexMin; i <= m_iWheelIndexMax; i++)
                        {
                            if (m_aNeedEliminateFallWheel[i - m_iWheelIndexMin]) //這個輪有消除效果才需要ReadyToSpin
                            {
                                // Each wheel's symbols are restored to the offset-indexed pre-fall
                                // and result rows stored by SetEliminateFallData.
                                m_WheelAry[i].ResetAfterEliminateFall(m_aPreFallSymbols[i - m_iWheelIndexMin], m_aResultSymbols[i - m_iWheelIndexMin]);
                            }
                        }
                    }

                    // Raised after both kinds of fall and after any elimination reset, so
                    // listeners see the final board.
                    Event_AllWheelFallEnd?.Invoke();

                }, false);
            }
        }

        /// <summary>
        /// Builds a jagged array of the same shape as the input. Each ID is converted by the
        /// M3G_SymbolSetting singleton, so a grid with rows of 3 and 4 IDs yields rows of 3 and 4
        /// infos.
        /// </summary>
        protected M3G_SymbolSetting.SymbolSettingInfo[][] ID2SymbolInfo(short[][] _id)
        {
            M3G_SymbolSetting.SymbolSettingInfo[][] temp = new M3G_SymbolSetting.SymbolSettingInfo[_id.Length][];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = new M3G_SymbolSetting.SymbolSettingInfo[_id[i].Length];
                for (int j = 0; j < temp[i].Length; j++)
                {
                    temp[i][j] = M3G_SymbolSetting.Instance.CreateSymbolInfoByID(_id[i][j]);
                }
            }

            return temp;
        }

        private void OnDestroy()
        {
            // Detaches the handler from every wheel, since the block may be destroyed while a fall
            // is still in progress.
            for (int i = 0; i < m_WheelAry.Length; i++)
            {
                m_WheelAry[i].Event_SymbolAllFallen -= WheelStopEvent;
            }
        }
    }
}
