/*
 * Runs a coin-collect bar for a slot game: spin data queues coin counts, bonus points,
 * special-game IDs and a per-wheel coin grid, and coroutines later replay them as animations.
 * OnGetSpinRequest fills the queues, wheel events zero the grid and give each wheel its row, and
 * PlayFeature and ShowCollectCoin animate coins on the reels. CoinGrooveState consumes one queued
 * count to grow or shrink the lit slots. ShowCollectCoin waits on m_bCoinMovedEffect until
 * CoinGrooveState ends. OnBetChange attaches or detaches the spin and wheel handlers as the total
 * bet crosses the feature_bet value.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G102_CoinSystem : FeatureRemoteEx
    {
        [Header("Controller")]
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelBlockControllerEx = null;
        /// <summary>
        /// Indexed by wheel number alongside WheelAry; Activate and Deactivate touch one entry per
        /// wheel up to WheelAmount.
        /// </summary>
        [SerializeField]
        private G102_WheelEx[] m_WheelEX = null;
        /// <summary>
        /// Frames cycled on a flying coin; entry 0 is the resting sprite set once the coin lands.
        /// </summary>
        [SerializeField]
        private Sprite[] m_CoinSpriteAry = null;
        /// <summary>
        /// Coin slots lit in order from index 0; entry 65 also supplies the start point for every
        /// flying coin.
        /// </summary>
        [SerializeField]
        private GameObject[] m_CoinGroove = null;

        [Header("Show Objects")]
        [SerializeField]
        private CanvasGroup m_BetUpToUnlock = null;
        /// <summary>
        /// Prefab instantiated under the collect bar each time a coin lands, tracked in a ten-entry
        /// ring.
        /// </summary>
        [SerializeField]
        private GameObject m_CoinMoveEffectEnd = null;
        [SerializeField]
        private Transform m_BlueEffectOriginPos = null;
        /// <summary>
        /// Marker stepped 7 units right per newly filled slot by BlueEffectMove and reset to
        /// m_BlueEffectOriginPos when the bar is cleared.
        /// </summary>
        [SerializeField]
        private Transform m_BlueEffect = null;
        [SerializeField]
        private Animator m_JPSwitch = null;
        [SerializeField]
        private Animator m_CollectBarAnima = null;
        [SerializeField]
        private Canvas m_CompleteTips = null;
        [SerializeField]
        private Canvas m_SafeIcon = null;
        [SerializeField]
        private Text m_CurrentCoinNumber = null;
        [SerializeField]
        private Text m_ThresholdCoinNumber = null;
        [SerializeField]
        private Text m_CurrentBPNumber = null;

        #region Properties
        [Header("Properties")]
        [SerializeField]
        private float m_fFeatureFinishTime = 2f;
        /// <summary>
        /// 移動特效前動畫秒數
        /// </summary>
        [SerializeField]
        private float m_fShowMoveAnimaTime = 1f;
        /// <summary>
        /// 硬幣間隔時間
        /// </summary>
        [SerializeField]
        private float m_fCoinIntervalTime = 1f;
        /// <summary>
        /// 硬幣移動時間
        /// </summary>
        [SerializeField]
        private float m_fCoinMoveTime = 0.5f;
        /// <summary>
        /// 滿足儲存秒數
        /// </summary>
        [SerializeField]
        private float m_fShowSafeCollectFullTime = 1.5f;
        /// <summary>
        /// 達到解鎖所需押注動畫呈現時間
        /// </summary>
        [SerializeField]
        private float m_fBetUpToUnlockTime = 0.5f;
        /// <summary>
        /// 分數動畫時間
        /// </summary>
        [SerializeField]
        private float m_fBonusPointAnimaTime = 1f;

        /// <summary>
        /// 硬幣收集結果佇列
        /// </summary>
        private Queue<int> m_CollectCoinQueue = new Queue<int>();
        /// <summary>
        /// 收集硬幣門檻
        /// </summary>
        private int m_iCollectThresholdCoin;
        /// <summary>
        /// 現階段已有硬幣數量
        /// </summary>
        private int m_iActivatedCoin;
        /// <summary>
        /// 硬幣佇列裡將要執行的硬幣顯示數量
        /// </summary>
        private int m_iNewActivatedCoin;
        /// <summary>
        /// 現在硬幣獎勵分數
        /// </summary>
        private double m_dCurrentBonusPoints;
        /// <summary>
        /// 免費遊戲中是否有取得收集Bar
        /// </summary>
        private bool m_bSpecialGaming;
        /// <summary>
        /// 是否達可啟動收集bar押注
        /// </summary>
        private bool m_bEnoughtBet;
        /// <summary>
        /// 硬幣收集槽的狀態
        /// </summary>
        private bool m_bCoinMovedEffect;
        /// <summary>
        /// 硬幣代碼
        /// </summary>
        private const int m_CoinID = 1;
        /// <summary>
        /// 硬幣移動編號
        /// </summary>
        private int m_iCoinMoveNumber;
        /// <summary>
        /// 藍色光異動事件編號
        /// </summary>
        private int m_iBlueEffectNumber;
        /// <summary>
        /// 可收集押注
        /// </summary>
        private double m_dCanCollectCoin;
        /// <summary>
        /// 請求轉輪的SGID
        /// </summary>
        private Queue<int> m_SpinRequestSGID = new Queue<int>();
        #endregion

        #region 轉輪結果參數
        /// <summary>
        /// 轉輪的結果
        /// </summary>
        private short[][] m_CoinResult;
        /// <summary>
        /// 轉輪結果參數
        /// </summary>
        private SlotGameEx.SpinResultExArgs m_CoinResultArgs = null;
        #endregion

        #region 遊戲狀態參數
        /// <summary>
        /// 遊戲狀態參數
        /// </summary>
        private SlotGameEx.GameStatusArgs m_GameStatusArgs = new SlotGameEx.GameStatusArgs();
        #endregion

        #region 異動效果
        /// <summary>
        /// 硬幣移動效果
        /// </summary>
        private GameObject[] m_MoveEffectObj = new GameObject[10];
        /// <summary>
        /// 硬幣移動目標
        /// </summary>
        private Vector3[] m_TargetPos = new Vector3[66];
        /// <summary>
        /// 等待硬幣移動結束
        /// </summary>
        private WaitUntil m_WaitForCoinMoveStopped;
        /// <summary>
        /// 硬幣開始移動位置
        /// </summary>
        private Vector3 m_OriginPos;
        #endregion

        /// <summary>
        /// Builds a zeroed coin grid so wheel results can be indexed before any spin data arrives;
        /// both dimensions use the wheel count, and a later 'pos' array or SetCoinResult replaces
        /// the whole grid.
        /// </summary>
        private void Awake()
        {
            // Only the start-game and bet-change handlers attach here; spin and wheel handlers
            // wait for Activate.
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet += OnBetChange;

            m_CoinResult = new short[m_WheelBlockControllerEx.WheelAry.Length][];

            for (int i = 0; i < m_CoinResult.Length; i++)
            {
                m_CoinResult[i] = new short[m_WheelBlockControllerEx.WheelAry.Length];
                for (int j = 0; j < m_CoinResult[i].Length; j++)
                {
                    m_CoinResult[i][j] = 0;
                }
            }
        }

        /// <summary>
        /// Detaches every handler Activate may have attached; removing a delegate that was never
        /// added does nothing, so this holds whether or not the bet ever unlocked the bar.
        /// </summary>
        private void OnDestroy()
        {
            StopCoroutine(CoinGrooveState());
            m_WaitForCoinMoveStopped = null;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
            MainGameHostEx.s_Event_SpinRequest -= OnGetSpinRequest;
            SlotGDK.Instance.Event_ClickChangeBet -= OnBetChange;
            m_WheelBlockControllerEx.Event_AllSpin -= OnWheelAllSpin;
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAmount; i++)
            {
                m_WheelBlockControllerEx.WheelAry[i].Event_GetWheelResult -= OnGetWheelResult;
            }
        }

        public override void StartFeature()
        {
            IsPlaying = true;
        }

        /// <summary>
        /// Stores the feature data, then takes one of two paths by the last spin's status; it
        /// returns true at once and the work continues in a coroutine.
        /// </summary>
        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;
            // In the INIT state with special-game ID 0, this spin's queued coin count is dropped
            // rather than animated, and the coin grid goes to the free-game controller.
            if (m_GameStatusArgs.SGState == SpecialGameState.INIT && m_GameStatusArgs.SpecialGameID == 0)
            {
                m_CollectCoinQueue.Dequeue();
                G102_GameManager.Instance.FreeGameCtrl.GetCoinPosition(m_CoinResult);
                StartCoroutine(CoinCollectFinish(m_fFeatureFinishTime));
            }
            else
            {
                StartCoroutine(ShowCollectCoin());
            }

            return true;
        }

        private IEnumerator CoinCollectFinish(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            Finish();
        }

        public override void PlayEnding()
        {
        }

        /// <summary>
        /// With no bonus game ahead, the oldest queued coin count is dropped so CoinGrooveState
        /// never consumes it.
        /// </summary>
        public void IsHaveBonusGame(bool _haveSG)
        {
            m_bSpecialGaming = _haveSG;
            if (!_haveSG)
            {
                m_CollectCoinQueue.Dequeue();
            }
        }

        /// <summary>
        /// Replaces the whole coin grid and queues one coin count behind any already waiting; the
        /// bonus points overwrite the current value.
        /// </summary>
        public void SetCoinResult(short[][] _coinresult, int _coinValue, double _pointValue)
        {
            m_CoinResult = _coinresult;
            m_CollectCoinQueue.Enqueue(_coinValue);
            m_dCurrentBonusPoints = _pointValue;
        }

        /// <summary>
        /// With true, shows and consumes the oldest queued count plus the current points; with
        /// false, queues a 0 count and resets points, lit slots, counter and blue marker.
        /// </summary>
        public void CoinGrooveRemake(bool _remakeText)
        {
            if (_remakeText)
            {
                // An empty queue first takes the reset path, which queues a 0 so Peek below has an
                // entry.
                if (m_CollectCoinQueue.Count <= 0)
                {
                    CoinGrooveRemake(false);
                }
                m_CurrentCoinNumber.text = m_CollectCoinQueue.Peek().ToString("N0");
                m_CollectCoinQueue.Dequeue();

                m_CurrentBPNumber.text = m_dCurrentBonusPoints.ToString("N0");
                m_CurrentBPNumber.GetComponent<NumberAnimation>().SetNumberNow(m_dCurrentBonusPoints);
            }
            else
            {
                m_CollectCoinQueue.Enqueue(0);
                m_dCurrentBonusPoints = 0;
                m_iActivatedCoin = 0;
                m_iBlueEffectNumber = 0;
                m_BlueEffect.position = m_BlueEffectOriginPos.position;
                for (int i = 0; i < m_CoinGroove.Length; i++)
                {
                    m_CoinGroove[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// 硬幣收集
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoinGrooveState()
        {
            // Held false for the whole run so ShowCollectCoin waits until this coroutine reaches
            // its end.
            m_bCoinMovedEffect = false;

            m_CurrentBPNumber.text = m_dCurrentBonusPoints.ToString("N0");
            m_CurrentBPNumber.GetComponent<NumberAnimation>().SetTargetNumberAnimationEx(m_dCurrentBonusPoints, m_fBonusPointAnimaTime, false);

            // Each run consumes one queued count; the bar then moves from m_iActivatedCoin toward
            // it.
            m_iNewActivatedCoin = m_CollectCoinQueue.Dequeue();

            // Shrinking hides slots from the top down. Example: 5 active and a new count of 2 hide
            // slots 4, 3 and 2.
            if (m_iNewActivatedCoin < m_iActivatedCoin)
            {
                for (int i = m_iActivatedCoin - 1; i >= m_iNewActivatedCoin; i--)
                {
                    m_CoinGroove[i].SetActive(false);
                }
            }
            else
            {
                // Growing launches one coin per interval. Example: 2 active and a new count of 5
                // launch slots 2, 3 and 4, showing 2, 3 and 4 as each starts, then 5 after the
                // loop.
                ChangeCompleteOverrideSortingStatus(true);
                m_iCoinMoveNumber = 0;
                for (int i = m_iActivatedCoin; i < m_iNewActivatedCoin; i++)
                {
                    SlotAudioManager.Instance.PlayOnce("coin_collect", null, true);
                    // Started, not awaited, so flights overlap whenever m_fCoinMoveTime exceeds
                    // m_fCoinIntervalTime.
                    StartCoroutine(ShowMoveEffect(m_CoinGroove[i], i));
                    m_CurrentCoinNumber.text = i.ToString("N0");
                    yield return new WaitForSeconds(m_fCoinIntervalTime);
                }
            }

            m_CurrentCoinNumber.text = m_iNewActivatedCoin.ToString("N0");
            m_iActivatedCoin = m_iNewActivatedCoin;

            
            // A pending free game resumes right after the bar updates; the queued special-game IDs
            // are discarded, so the check below reads 0 and skips the full-bar path.
            if (m_bSpecialGaming)
            {
                m_bSpecialGaming = false;
                m_SpinRequestSGID.Clear();

                G102_GameManager.Instance.FreeGameCtrl.BackFreeGame(true);
            }

            // IDs come one per feature spin from OnGetSpinRequest, so each run takes the oldest in
            // arrival order, or 0 when none is waiting.
            int _ThisSpinSGID = 0;
            if (m_SpinRequestSGID.Count > 0)
            {
                _ThisSpinSGID = m_SpinRequestSGID.Dequeue();
            }

            // ID 1 plays the full-bar sequence: pending counts are cleared, the layered
            // bonus-points animation starts and the feature finishes; any other ID restores normal
            // sorting after one second.
            if (_ThisSpinSGID == 1)
            {
                m_CollectCoinQueue.Clear();
                ChangeCompleteOverrideSortingStatus(true);
                yield return new WaitForSeconds(1f);
                SlotAudioManager.Instance.PlayOnce("coin_open", null, true);
                m_CollectBarAnima.Play("SafeCollectFull");
                PlayBonusPointsAnima(true);
                StartCoroutine(CoinCollectFinish(0f));
            }
            else
            {
                DOVirtual.DelayedCall(1, () => ChangeCompleteOverrideSortingStatus(false), false);
            }

            // Set last, so a waiting ShowCollectCoin resumes only after every step above,
            // including the one-second wait on the ID 1 path.
            m_bCoinMovedEffect = true;

        }

        /// <summary>
        /// Does nothing below the bet threshold; otherwise attaches spin and wheel handlers and
        /// sets m_bOpenFackCoin on each wheel. OnBetChange calls it only when m_bEnoughtBet turns
        /// true, so that path never adds handlers twice.
        /// </summary>
        public void Activate()
        {
            if (m_bEnoughtBet)
            {
                MainGameHostEx.s_Event_SpinRequest += OnGetSpinRequest;
                m_WheelBlockControllerEx.Event_AllSpin += OnWheelAllSpin;
                for (int i = 0; i < m_WheelBlockControllerEx.WheelAmount; i++)
                {
                    m_WheelBlockControllerEx.WheelAry[i].Event_GetWheelResult += OnGetWheelResult;
                    m_WheelEX[i].m_bOpenFackCoin = true;
                }
            }
        }

        public void Deactivate()
        {
            MainGameHostEx.s_Event_SpinRequest -= OnGetSpinRequest;
            m_WheelBlockControllerEx.Event_AllSpin -= OnWheelAllSpin;
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAmount; i++)
            {
                m_WheelBlockControllerEx.WheelAry[i].Event_GetWheelResult -= OnGetWheelResult;
                m_WheelEX[i].m_bOpenFackCoin = false;
            }
        }

        /// <summary>
        /// 開出硬幣獎勵
        /// </summary>
        public IEnumerator ShowCollectCoin()
        {
            // The WaitUntil is built once and reused; the flag is set true on that first call so
            // the first reveal does not wait on a CoinGrooveState that has never run.
            if (m_WaitForCoinMoveStopped == null)
            {
                m_WaitForCoinMoveStopped = new WaitUntil(() => m_bCoinMovedEffect);
                m_bCoinMovedEffect = true;
            }

            yield return m_WaitForCoinMoveStopped;

            bool _showCollectAnima = false;

            // Each grid cell equal to m_CoinID plays its wheel's collect animation at that
            // position.
            for (int i = 0; i < m_CoinResult.Length; i++)
            {
                for (int j = 0; j < m_CoinResult[i].Length; j++)
                {
                    if (m_CoinResult[i][j] == m_CoinID)
                    {
                        m_WheelEX[i].PlayCoinCollectAnima(j);

                        // Sounds and the bar effect are scheduled once per call, on the first coin
                        // found; a grid with no coins schedules nothing and so never reaches
                        // Finish from here.
                        if (!_showCollectAnima)
                        {
                            _showCollectAnima = true;

                            DOVirtual.DelayedCall(0.3f, () => SlotAudioManager.Instance.PlayOnce("coin_fly", null, true));

                            DOVirtual.DelayedCall(1f, () =>
                            {
                                SlotAudioManager.Instance.PlayOnce("coin_count", null, true);
                                m_CollectBarAnima.Play("SafeCollectEfect", 0, 0f);

                                // One second later, a pending free game is resumed; otherwise
                                // Finish runs only when no special game is active.
                                if (m_bSpecialGaming)
                                {
                                    m_bSpecialGaming = false;
                                    G102_GameManager.Instance.FreeGameCtrl.BackFreeGame(false);
                                }
                                else if (m_GameStatusArgs.SGState == SpecialGameState.NONE)
                                {
                                    StartCoroutine(CoinCollectFinish(0f));
                                }
                            }, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移動特效
        /// </summary>
        /// <param name="_moveObj"></param>
        /// <param name="_index"></param>
        /// <returns></returns>
        private IEnumerator ShowMoveEffect(GameObject _moveObj, int _index)
        {
            // Every coin starts at slot 65's position: the slot object itself is moved there and
            // tweened back to its layout position.
            m_OriginPos = m_CoinGroove[65].transform.position;
            // The layout position is saved per slot index before the move, so the tween and the
            // landing snap both use it.
            m_TargetPos[_index] = _moveObj.transform.position;
            _moveObj.transform.position = m_OriginPos;

            _moveObj.SetActive(true);
            _moveObj.transform.DOMove(m_TargetPos[_index], m_fCoinMoveTime).OnComplete(() =>
            {
                BlueEffectMove(_index);

                _moveObj.transform.position = m_TargetPos[_index];
                _moveObj.GetComponent<Image>().sprite = m_CoinSpriteAry[0];
                

                // Landing effects share a ten-entry ring; each instance is destroyed after
                // m_fShowMoveAnimaTime, and the eleventh landing reuses entry 0.
                if (m_iCoinMoveNumber >= m_MoveEffectObj.Length)
                {
                    m_iCoinMoveNumber = 0;
                }
                m_MoveEffectObj[m_iCoinMoveNumber] = Instantiate(m_CoinMoveEffectEnd, _moveObj.transform.position, Quaternion.identity, m_CollectBarAnima.transform);
                Destroy(m_MoveEffectObj[m_iCoinMoveNumber], m_fShowMoveAnimaTime);
                m_iCoinMoveNumber++;
            });

            int _spriteIndex = 0;
            // Cycles one sprite per frame while the coin is right of its slot; the loop exits once
            // its x reaches or passes the target's x.
            while (_moveObj.transform.position.x > m_TargetPos[_index].x)
            {
                _moveObj.GetComponent<Image>().sprite = m_CoinSpriteAry[_spriteIndex];
                _spriteIndex++;

                if (_spriteIndex >= m_CoinSpriteAry.Length)
                {
                    _spriteIndex = 0;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Moves the marker only while the counter is below the index, then bumps the counter.
        /// Example: lighting slots 0, 1 and 2 in order skips 0 and moves twice, leaving the counter
        /// at 2.
        /// </summary>
        private void BlueEffectMove(int _index)
        {
            if (m_iBlueEffectNumber < _index)
            {
                Vector3 _v = Vector3.zero;
                _v = m_BlueEffect.position;
                _v.x += 7f;
                m_BlueEffect.position = _v;

                m_iBlueEffectNumber += 1;
            }
        }

        public void ChangeCompleteOverrideSortingStatus(bool _activate)
        {
            if (_activate)
            {
                m_CompleteTips.overrideSorting = true;
                m_SafeIcon.overrideSorting = true;
            }
            else
            {
                m_CompleteTips.overrideSorting = false;
                m_SafeIcon.overrideSorting = false;
            }
        }

        /// <summary>
        /// Drives animator layer 1: true gives it full weight and plays BonusPointsFull, false
        /// zeroes the weight and plays Null.
        /// </summary>
        public void PlayBonusPointsAnima(bool _start)
        {
            if (_start)
            {
                m_CollectBarAnima.SetLayerWeight(1, 1f);
                m_CollectBarAnima.Play("BonusPointsFull", 1);
            }
            else
            {
                m_CollectBarAnima.SetLayerWeight(1, 0f);
                m_CollectBarAnima.Play("Null", 1);
            }
        }

        //--------Event事件
        private void OnStartGame(EventArgs _args)
        {
            // Reads the start extras: feature_bet is the bet that unlocks the bar, max_coin the
            // shown threshold, current_coin and bonus_points the saved progress.
            StartGameExArgs _data = _args as StartGameExArgs;

            m_dCanCollectCoin = _data.ExtraInfo.ToDouble("feature_bet");
            m_CollectCoinQueue.Enqueue(_data.ExtraInfo.ToInt("current_coin"));
            m_iCollectThresholdCoin = _data.ExtraInfo.ToInt("max_coin");
            m_dCurrentBonusPoints = _data.ExtraInfo.ToDouble("bonus_points");

            // The starting count is shown with Peek and dequeued only after OnBetChange, so it is
            // still queued during that call.
            m_CurrentCoinNumber.text = m_CollectCoinQueue.Peek().ToString("N0");
            m_ThresholdCoinNumber.text = "/ " + m_iCollectThresholdCoin;
            m_CurrentBPNumber.text = m_dCurrentBonusPoints.ToString("N0");
            m_CurrentBPNumber.GetComponent<NumberAnimation>().SetNumberNow(m_dCurrentBonusPoints);

            // Applies the lock state for the current bet right away, so a bet already high enough
            // unlocks the bar at game start.
            OnBetChange();

            m_iActivatedCoin = m_CollectCoinQueue.Dequeue();

            // Restores saved progress without animation, lighting each slot and stepping the
            // marker as in the BlueEffectMove example.
            for (int i = 0; i < m_iActivatedCoin; i++)
            {
                m_CoinGroove[i].SetActive(true);
                BlueEffectMove(i);
            }
        }

        private void OnBetChange()
        {
            // Acts only when the bet crosses the threshold: rising sets the flag and activates,
            // falling clears it and deactivates; a change that stays on one side does nothing.
            if (SlotGameDataEx.s_dTotalBetValue >= m_dCanCollectCoin && !m_bEnoughtBet)
            {
                m_bEnoughtBet = true;
                Activate();

                SlotAudioManager.Instance.PlayOnce("bet_up", null, true);

                //解鎖
                DOVirtual.Float(1f, 0f, m_fBetUpToUnlockTime, (float value) =>
                {
                    m_BetUpToUnlock.alpha = value;
                });
                // Raises all four color channels from 0.58 to 1, so the text grows more opaque as
                // well as lighter.
                DOVirtual.Float(0.58f, 1f, m_fBetUpToUnlockTime, (float value) =>
                {
                    m_CurrentBPNumber.color = new Color(value, value, value, value);
                });

                ChangeCompleteOverrideSortingStatus(true);
                m_JPSwitch.Play("Open");
                m_CollectBarAnima.Play("BetToUnlock");
                // The last argument true makes this delay ignore timeScale.
                DOVirtual.DelayedCall(m_fShowMoveAnimaTime, () => ChangeCompleteOverrideSortingStatus(false), true);
            }
            else if (SlotGameDataEx.s_dTotalBetValue < m_dCanCollectCoin && m_bEnoughtBet)
            {
                m_bEnoughtBet = false;
                // Pending counts are played out before locking, but only when m_bCoinMovedEffect
                // is set (false during CoinGrooveState and before the first reveal) and a count is
                // waiting.
                if (m_bCoinMovedEffect && m_CollectCoinQueue.Count > 0)
                {
                    StartCoroutine(CoinGrooveState());
                }
                Deactivate();

                SlotAudioManager.Instance.PlayOnce("bet_down", null, true);

                //上鎖
                DOVirtual.Float(0f, 1f, m_fBetUpToUnlockTime, (float value) =>
                {
                    m_BetUpToUnlock.alpha = value;
                });
                DOVirtual.Float(1f, 0.58f, m_fBetUpToUnlockTime, (float value) =>
                {
                    m_CurrentBPNumber.color = new Color(value, value, value, value);
                });

                ChangeCompleteOverrideSortingStatus(true);
                m_JPSwitch.Play("Close");
                m_CollectBarAnima.Play("BetToUnlock");
                DOVirtual.DelayedCall(m_fShowMoveAnimaTime, () => ChangeCompleteOverrideSortingStatus(false), true);
            }
        }

        /// <summary>
        /// Copies this spin's status, then takes coin data from the first wheel result with any
        /// feature; a spin with no feature queues nothing.
        /// </summary>
        private bool OnGetSpinRequest(EventArgs _args)
        {
            //收集硬幣獎勵
            SpinResultExArgs _data = _args as SpinResultExArgs;
            m_GameStatusArgs = _data.GameStatusData;

            for (int i = 0; i < _data.WheelResultArgsList.Count; i++)
            {
                // Reads feature 0 of the first wheel that has a feature, once per spin.
                if (_data.WheelResultArgsList[i].FeaturList.Count > 0)
                {
                    GameStatusArgs _statusData = _data.GameStatusData;
                    FeatureData _featureData = _data.WheelResultArgsList[i].FeaturList[0];
                    JSON _JSONData = _featureData.Value as JSON;

                    m_CollectCoinQueue.Enqueue(_JSONData.ToInt16("current_coin"));
                    m_dCurrentBonusPoints = _JSONData.ToDouble("bonus_points");

                    // Queued beside the coin count so CoinGrooveState can check it in arrival
                    // order.
                    m_SpinRequestSGID.Enqueue(_statusData.SpecialGameID);
                    

                    // 'pos' is a list of lists, converted entry by entry into a new jagged grid
                    // that replaces m_CoinResult; without it the grid keeps its previous contents.
                    if (_JSONData.fields.ContainsKey("pos"))
                    {
                        IList _temp = (IList)_JSONData["pos"];
                        short[][] _kk = new short[_temp.Count][];
                        for (int j = 0; j < _temp.Count; j++)
                        {
                            IList _ss = (IList)_temp[j];
                            short[] _masis = new short[_ss.Count];
                            for (int k = 0; k < _ss.Count; k++)
                            {
                                _masis[k] = Convert.ToInt16(_ss[k]);
                            }
                            _kk[j] = _masis;
                        }
                        m_CoinResult = _kk;
                    }
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Hands each wheel its own row of the coin grid when that wheel's result arrives.
        /// </summary>
        private void OnGetWheelResult(int _index, SlotGameEx.SymbolInfomation[] _symbolData)
        {
            m_WheelEX[_index].SetSymbolResult(m_CoinResult[_index]);
        }

        /// <summary>
        /// Zeros every cell in place, so the grid keeps its shape and shows no coins until new
        /// 'pos' data replaces it.
        /// </summary>
        private void OnWheelAllSpin() 
        {
            for (int i = 0; i < m_CoinResult.Length; i++)
            {
                for (int j = 0; j < m_CoinResult[i].Length; j++)
                {
                    if (m_CoinResult[i][j] != 0)
                    {
                        m_CoinResult[i][j] = 0;
                    }
                }
            }
        }
    }
}
