/*
 * Overlays pooled rabbit animation objects on the slot wheels and keeps them in step with a
 * per-cell rabbit grid, indexed by wheel and visible row. Awake sizes the grids and caches cell
 * positions. Event_OnStartGame loads the reel strips, bet gates and saved formation per bet, and
 * ResetRabbitByBet swaps formations through ChangeRabbitFormation whenever the bet changes. During
 * play, Event_OnSpin reveals the symbols under rabbits, Event_OnWheelStop turns newly landed
 * rabbit symbols into overlay rabbits, and PlayFeature moves rabbits one wheel left, drops those
 * leaving wheel 0 and brings new ones in past the last wheel. All of these share m_RabbitIndexAry
 * (pool index or -1) and m_RabbitCurrentResult (flags), which must keep the same shape.
 */
using DG.Tweening;
using QUAVATO;
using QUAVATO.SlotGameEx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace QUAVATO
{
    public class G79_FeatureCtrl : FeatureRemoteEx
    {
        /// <summary>
        /// Fade duration used by the one-argument ChangeRabbitFormation, and so by every bet change
        /// after the first.
        /// </summary>
        [SerializeField]
        private float m_fChangeBetFadeTime = 0.5f;

        /// <summary>
        /// Duration of the fade-out applied to every rabbit in FeverGameTransIn.
        /// </summary>
        [SerializeField]
        private float m_fFGTransTime = 0.5f;

        [NonSerializedAttribute]
        public bool m_bIsFevering = false;

        /// <summary>
        /// 滾輪
        /// </summary>
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelBlockCtrl;

        /// <summary>
        /// UI控制元件
        /// </summary>
        [SerializeField]
        private G79_FeatureUICtrl m_UICtrl;

        /// <summary>
        /// 根節點
        /// </summary>
        [SerializeField]
        private GameObject m_RabbitRoot;

        /// <summary>
        /// 預置元件
        /// </summary>
        [SerializeField]
        private GameObject m_RabbitPrefab;

        /// <summary>
        /// 不同Bet的位置資訊紀錄
        /// </summary>
        private Dictionary<double, short[][]> m_RecoveryRabbit;

        /// <summary>
        /// 物件池
        /// </summary>
        private List<G79_RabbitSymbolAnimeCtrl> m_RabbitObjPool;

        /// <summary>
        /// 物件狀態對應
        /// </summary>
        private List<bool> m_RabbitPoolStatus;

        /// <summary>
        /// 轉輪上兔子資訊ID
        /// </summary>
        private int[][] m_RabbitIndexAry;

        /// <summary>
        /// 轉輪上目前兔子資訊(跟表演保持同步)
        /// </summary>
        private short[][] m_RabbitCurrentResult;

        /// <summary>
        /// 吃進去的Symbol數量
        /// </summary>
        private int m_iWheelTopOutSymbolAmount;

        /// <summary>
        /// 轉輪可見Symbol的數量
        /// </summary>
        private int m_iWheelVisibleSymbolAmount;

        /// <summary>
        /// 轉輪的相對位置
        /// </summary>
        private float[] m_fWheelPosX;

        /// <summary>
        /// Local Y of each visible row, read once from wheel 0 and reused for every wheel, so all
        /// wheels are assumed to share one row layout.
        /// </summary>
        private float[] m_fSymbolPosY;

        /// <summary>
        /// 兔子(4)ID
        /// </summary>
        private const int RabbitID = 4;

        /// <summary>
        /// 兔子功能說明中點
        /// </summary>
        private double[] m_dBetGateAry;

        /// <summary>
        /// 任意一般遊戲OR兔子Fever滾輪
        /// </summary>
        private List<short[]> m_OriginMGFakeWheel;

        /// <summary>
        /// Copy of m_OriginMGFakeWheel with each rabbit ID replaced by WildID; ResetRabbitByBet
        /// gives it to wheels past the opened gates, so rabbits cannot land there.
        /// </summary>
        private List<short[]> m_NoRabbitMGFakeWheel;

        /// <summary>
        /// 當前的下注額
        /// </summary>
        private double m_dCurrentTotalBet;

        /// <summary>
        /// Symbol ID that replaces a rabbit, both in the rabbit-free strips and on a cell whose
        /// rabbit is removed by a formation change.
        /// </summary>
        private const int WildID = 1;

        public G79_FeatureCtrl()
            : base()
        {
        }

        /// <summary>
        /// Hooks wheel events in Start; the matching unsubscriptions are in OnDestroy.
        /// </summary>
        private void Start()
        {
            {
                UGUI_WheelBlockControllerEx wheelBlockCtrl;
                wheelBlockCtrl = m_WheelBlockCtrl;
                int i;
                for (i = 0; i < wheelBlockCtrl.WheelAry.Length; i++)
                {
                    // Each wheel reports its own stop, so Event_OnWheelStop runs once per wheel
                    // with that wheel's index.
                    wheelBlockCtrl.WheelAry[i].Event_WheelStopped += Event_OnWheelStop;
                }
                wheelBlockCtrl.Event_AllSpin += Event_OnSpin;
            }
        }

        /// <summary>
        /// Builds both grids to match each wheel's visible symbol count, filling them with -1 (no
        /// rabbit object) and 0 (no rabbit). This must run before the start-game event, because
        /// ResetRabbitByBet sizes its empty formation from m_RabbitCurrentResult.
        /// </summary>
        private void Awake()
        {
            m_RabbitObjPool = new List<G79_RabbitSymbolAnimeCtrl>();
            m_RabbitPoolStatus = new List<bool>();
            UGUI_WheelEx[] wheelAry;
            wheelAry = m_WheelBlockCtrl.WheelAry;
            m_RabbitIndexAry = new int[wheelAry.Length][];
            m_RabbitCurrentResult = new short[wheelAry.Length][];
            {
                int i;
                for (i = 0; i < m_RabbitIndexAry.Length; i++)
                {
                    m_RabbitIndexAry[i] = new int[wheelAry[i].VisibleSymbolAmount];
                    m_RabbitCurrentResult[i] = new short[wheelAry[i].VisibleSymbolAmount];
                    {
                        int j;
                        for (j = 0; j < m_RabbitIndexAry[i].Length; j++)
                        {
                            m_RabbitIndexAry[i][j] = -1;
                            m_RabbitCurrentResult[i][j] = 0;
                        }

                    }
                }

            }
            m_fWheelPosX = new float[wheelAry.Length];
            {
                int k;
                for (k = 0; k < m_fWheelPosX.Length; k++)
                {
                    // Rabbits are placed in the same local space as the wheels, so each wheel's
                    // local X is used directly as the column position.
                    m_fWheelPosX[k] = wheelAry[k].transform.localPosition.x;
                }

            }
            {
                UGUI_WheelEx tmpWheelEx;
                tmpWheelEx = wheelAry[0];
                // Symbols above the visible area are counted by the wheel, so visible row j is
                // symbol j + m_iWheelTopOutSymbolAmount on every wheel. For example, with 1 hidden
                // top symbol, row 0 is symbol 1.
                m_iWheelTopOutSymbolAmount = tmpWheelEx.OutOfTopSymbolAmount;
                m_iWheelVisibleSymbolAmount = tmpWheelEx.VisibleSymbolAmount;
                m_fSymbolPosY = new float[m_iWheelVisibleSymbolAmount];
                {
                    int j;
                    for (j = 0; j < m_fSymbolPosY.Length; j++)
                    {
                        m_fSymbolPosY[j] = tmpWheelEx.GetSymbolEx(j + m_iWheelTopOutSymbolAmount).transform.localPosition.y;
                    }

                }
            }
            // Static and singleton events keep this handler alive, so OnDestroy removes them.
            MainGameHostEx.s_Event_AfterStartGameRequest += Event_OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet += Event_OnChangeBet;
        }

        /// <summary>
        /// 開始執行
        /// </summary>
        public override void StartFeature()
        {
        }

        /// <summary>
        /// 播放結束
        /// </summary>
        public override void PlayEnding()
        {
        }

        /// <summary>
        /// 播放
        /// </summary>
        public override bool PlayFeature(QUAVATO.SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            // Set when any rabbit jumps, so the jumping sound plays at most once per call however
            // many rabbits move.
            bool oIsNeedAudio = false;
            IsPlaying = true;
            m_Data = DataArg;
            // The feature value is a list per wheel of per-row numbers, converted to short[][] and
            // taken as the new rabbit grid before any animation starts.
            IList iaData = (IList)DataArg.Value;
            var alResult = new short[iaData.Count][];
            for (int i = 0; i < iaData.Count; i++)
            {
                IList iaRabbitData = (IList)iaData[i];
                short[] shaRabbitData = new short[iaRabbitData.Count];
                for (int j = 0; j < iaRabbitData.Count; j++)
                {
                    shaRabbitData[j] = Convert.ToInt16(iaRabbitData[j]);
                }
                alResult[i] = shaRabbitData;
            }
            m_RabbitCurrentResult = alResult;
            // Rabbits on wheel 0 have no wheel to their left: they jump out and go back to the
            // pool when their animation calls back with their ID.
            for (int k = 0; k < m_RabbitIndexAry[0].Length; k++)
            {
                if (m_RabbitIndexAry[0][k] >= 0)
                {
                    int _index;
                    _index = m_RabbitIndexAry[0][k];
                    m_RabbitIndexAry[0][k] = -1;
                    G79_RabbitSymbolAnimeCtrl tmpAnimeCtrl;
                    tmpAnimeCtrl = m_RabbitObjPool[_index].GetComponent<G79_RabbitSymbolAnimeCtrl>();
                    tmpAnimeCtrl.JumpOut((_id) =>
                    {
                        DespawnRabbit(_id);
                    });
                    oIsNeedAudio = true;
                }
            }
            // Wheels are walked left to right, so wheel l-1's slot has already been handled before
            // wheel l's rabbit is written into it. A rabbit moves only if the new result marks the
            // destination cell on wheel l-1.
            for (int l = 1; l < m_RabbitIndexAry.Length; l++)
            {
                for (int m = 0; m < m_RabbitIndexAry[l].Length; m++)
                {
                    if (m_RabbitIndexAry[l][m] >= 0 && m_RabbitCurrentResult[(l - 1)][m] > 0)
                    {
                        int _index;
                        _index = m_RabbitIndexAry[l][m];
                        m_RabbitIndexAry[l][m] = -1;
                        {
                            Vector3 tmpThrow;
                            // The target is the same row on the wheel to the left; the symbol
                            // index passed on includes the hidden top symbols.
                            tmpThrow = new Vector3(m_fWheelPosX[(l - 1)], m_fSymbolPosY[m]);
                            m_RabbitObjPool[_index].JumpNext(tmpThrow, (l - 1), m + m_iWheelTopOutSymbolAmount, (_wheel, _symbol) =>
                            {

                            });
                        }
                        m_RabbitIndexAry[(l - 1)][m] = _index;
                        oIsNeedAudio = true;
                    }
                }

            }
            // New rabbits enter only on the last wheel, for every row whose new result is 1 or
            // more. This needs at least two wheels, because the entry offset reads wheel r-1.
            for (int r = m_RabbitCurrentResult.Length - 1, n = 0; n < m_RabbitCurrentResult[r].Length; n++)
            {
                if (m_RabbitCurrentResult[r][n] >= 1)
                {
                    int _spawn;
                    _spawn = GetIdleRabbitIndex();
                    m_RabbitIndexAry[r][n] = _spawn;
                    G79_RabbitSymbolAnimeCtrl tmp_AnimeCtrl;
                    tmp_AnimeCtrl = m_RabbitObjPool[_spawn];
                    GameObject tmp_Object;
                    tmp_Object = tmp_AnimeCtrl.gameObject;
                    {
                        float tmp_fOffsetX;
                        // Starts one wheel spacing beyond the last wheel. For example, with wheel
                        // X values 0 and 200 for the last two wheels, 2*200 - 0 = 400, so the
                        // rabbit enters from 400 and jumps to 200.
                        tmp_fOffsetX = ((m_fWheelPosX[r] * 2f) - m_fWheelPosX[(r - 1)]);
                        {
                            Vector3 _before;
                            _before = new Vector3(tmp_fOffsetX, m_fSymbolPosY[n]);
                            {
                                Vector3 _betweenPos;
                                _betweenPos = new Vector3(m_fWheelPosX[r], m_fSymbolPosY[n]);
                                tmp_Object.transform.localPosition = _before;
                                tmp_Object.transform.localScale = Vector3.one;
                                // The symbol under the rabbit is hidden only once the jump lands,
                                // so it stays visible during the jump.
                                tmp_AnimeCtrl.JumpIn(_betweenPos, r, n + m_iWheelTopOutSymbolAmount, (_wheelIndex, _symbolIndex) =>
                                {
                                    m_WheelBlockCtrl.WheelAry[_wheelIndex].GetSymbolEx(_symbolIndex).Hide();
                                });
                            }
                        }
                    }
                    // Marks the pool slot busy before the next row calls GetIdleRabbitIndex;
                    // otherwise the same index would be handed out twice.
                    SpawnRabbit(_spawn);
                    oIsNeedAudio = true;
                }
            }
            {
                if (oIsNeedAudio)
                {
                    SlotAudioManager.Instance.PlayOnce("jumping", null, true);
                }
            }

            /** !!!注意：動畫使用的是非同步，此時必須將Result清空，完成流程!!! */
            Finish();
            // Returning true after Finish reports the feature done while the jump tweens are still
            // running.
            return true;
        }

        /// <summary>
        /// Leaving the rabbit overlay for the fever game: the grid is dropped, every occupied cell
        /// shows its real symbol again, and each rabbit fades over m_fFGTransTime before returning
        /// to the pool.
        /// </summary>
        public void FeverGameTransIn()
        {
            /** 因為一般遊戲表演的關係，需要將表演結果取消，並執行表演 */
            m_RabbitCurrentResult = null;
            for (int n = 0; n < m_RabbitIndexAry.Length; n++)
            {
                for (int j = 0; j < m_RabbitIndexAry[n].Length; j++)
                {
                    int _removeIndex;
                    _removeIndex = m_RabbitIndexAry[n][j];
                    m_RabbitIndexAry[n][j] = -1;
                    {
                        if (_removeIndex >= 0)
                        {
                            m_WheelBlockCtrl.WheelAry[n].GetSymbolEx(m_iWheelTopOutSymbolAmount + j).Show();
                            m_RabbitObjPool[_removeIndex].FadeOut(m_fFGTransTime, (_id) =>
                            {
                                DespawnRabbit(_id);
                            });
                        }
                    }

                }

            }
        }

        /// <summary>
        /// 變換兔子陣型
        /// </summary>
        public void ChangeRabbitFormation(short[][] _posAry)
        {
            ChangeRabbitFormation(_posAry, m_fChangeBetFadeTime);
        }

        /// <summary>
        /// Diffs the current grid against the target cell by cell. A 0→1 cell gets a pooled rabbit
        /// that fades in and hides the symbol beneath it. A 1→0 cell shows its symbol again, first
        /// changing it to a wild if it is a rabbit symbol, and fades its rabbit out. Values other
        /// than 0 and 1 cause no change.
        /// </summary>
        public void ChangeRabbitFormation(short[][] _posAry, float _fadeTime)
        {
            int i;
            for (i = 0; i < _posAry.Length; i++)
            {
                int j;
                for (j = 0; j < _posAry[i].Length; j++)
                {
                    // A zero fade time, as used at start-up, makes the new formation appear at
                    // once.
                    if (m_RabbitCurrentResult[i][j] == 0 && _posAry[i][j] == 1)
                    {
                        int _fadePosition;
                        _fadePosition = GetIdleRabbitIndex();
                        m_RabbitIndexAry[i][j] = _fadePosition;
                        G79_RabbitSymbolAnimeCtrl anim;
                        anim = m_RabbitObjPool[_fadePosition];
                        GameObject gameObj;
                        gameObj = anim.gameObject;
                        {
                            Vector3 roundPos;
                            roundPos = new Vector3(m_fWheelPosX[i], m_fSymbolPosY[j]);
                            gameObj.transform.localPosition = roundPos;
                            gameObj.transform.localScale = Vector3.one;
                            anim.FadeIn(i, (j + m_iWheelTopOutSymbolAmount), _fadeTime);
                        }
                        SpawnRabbit(_fadePosition);
                        m_WheelBlockCtrl.WheelAry[i].GetSymbolEx(j + m_iWheelTopOutSymbolAmount).Hide();
                    }
                    else if (m_RabbitCurrentResult[i][j] == 1 && _posAry[i][j] == 0)
                    {
                        {
                            UGUI_SymbolEx tmpSymbol;
                            tmpSymbol = m_WheelBlockCtrl.WheelAry[i].GetSymbolEx(j + m_iWheelTopOutSymbolAmount);
                            if (tmpSymbol.m_SymbolInfo.SymbolID == RabbitID)
                            {
                                SymbolInfomation tmpSymbolInfo;
                                tmpSymbolInfo = new SymbolInfomation(
                                    SymbolType.Wild, 10, WildID, 0);
                                tmpSymbol.ChangeSymbol(tmpSymbolInfo);
                            }

                            tmpSymbol.Show();
                        }
                        int _removeIndex;
                        _removeIndex = m_RabbitIndexAry[i][j];
                        m_RabbitIndexAry[i][j] = -1;

                        // The pool slot is freed in the fade callback, so it stays busy and is not
                        // reused until the fade ends.
                        m_RabbitObjPool[_removeIndex].FadeOut(_fadeTime, (_id) =>
                        {
                            DespawnRabbit(_id);
                        });
                    }
                }
            }
            // The target array itself becomes the current grid, so later writes to the grid, such
            // as in Event_OnWheelStop, also change the array stored for that bet in
            // m_RecoveryRabbit.
            m_RabbitCurrentResult = _posAry;
        }

        /// <summary>
        /// 取得閒置的兔子
        /// </summary>
        /// <returns></returns>
        private int GetIdleRabbitIndex()
        {
            // Returns the first pool slot marked idle, or grows the pool by one inactive prefab
            // instance whose ID is its list index. The slot stays marked idle until SpawnRabbit is
            // called on it.
            if (m_RabbitObjPool == null)
            {
                m_RabbitObjPool = new List<G79_RabbitSymbolAnimeCtrl>();
                m_RabbitPoolStatus = new List<bool>();
            }
            else
            {
                int j;
                for (j = 0; j < m_RabbitPoolStatus.Count; j++)
                {
                    if (!m_RabbitPoolStatus[j])
                    {
                        return j;
                    }
                }
            }
            {
                GameObject tempInstance;
                tempInstance = GameObject.Instantiate(m_RabbitPrefab, m_RabbitRoot.transform);
                G79_RabbitSymbolAnimeCtrl rabbitCtrl;
                rabbitCtrl = tempInstance.GetComponent<G79_RabbitSymbolAnimeCtrl>();
                tempInstance.SetActive(false);
                m_RabbitObjPool.Add(rabbitCtrl);
                m_RabbitPoolStatus.Add(false);
                // The animation callbacks pass this ID back to DespawnRabbit, so it must equal the
                // object's position in the pool list.
                rabbitCtrl.ID = m_RabbitObjPool.Count - 1;
            }
            return m_RabbitObjPool.Count - 1;
        }

        private void SpawnRabbit(int _index)
        {
            m_RabbitObjPool[_index].gameObject.SetActive(true);
            m_RabbitPoolStatus[_index] = true;
        }

        private void DespawnRabbit(int _index)
        {
            m_RabbitObjPool[_index].gameObject.SetActive(false);
            m_RabbitPoolStatus[_index] = false;
        }

        /// <summary>
        /// Switches rabbits to the formation stored for the new total bet. Outside start-up, it
        /// first saves the current grid under the previous bet so returning to that bet restores
        /// it. A bet with no saved formation gets an all-zero grid of the same shape, so every
        /// rabbit fades away.
        /// </summary>
        private void ResetRabbitByBet(bool _init = false)
        {
            if (!_init && m_RabbitCurrentResult != null)
            {
                if (m_RecoveryRabbit.ContainsKey(m_dCurrentTotalBet))
                {
                    m_RecoveryRabbit[m_dCurrentTotalBet] = m_RabbitCurrentResult;
                }
                else
                {
                    m_RecoveryRabbit.Add(m_dCurrentTotalBet, m_RabbitCurrentResult);
                }
            }
            // Bets are keyed by exact double value, so the saved formation is found only when the
            // total bet matches a key exactly.
            m_dCurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
            // Called before the fake strips are rebuilt, because it updates NowOpenRabbitWheelMax,
            // which chooses the strips below.
            m_UICtrl.ChangeBet(m_dCurrentTotalBet);

            short[][] tmpPosAry;
            tmpPosAry = null;
            {
                if (!m_RecoveryRabbit.ContainsKey(m_dCurrentTotalBet))
                {
                    tmpPosAry = new short[m_RabbitCurrentResult.Length][];
                    int i;
                    for (i = 0; i < tmpPosAry.Length; i++)
                    {
                        tmpPosAry[i] = new short[m_RabbitCurrentResult[i].Length];
                        {
                            int j;
                            for (j = 0; j < tmpPosAry[i].Length; j++)
                            {
                                tmpPosAry[i][j] = 0;
                            }

                        }
                    }

                }
                else
                {
                    tmpPosAry = m_RecoveryRabbit[m_dCurrentTotalBet];
                }
            }
            if (_init)
            {
                ChangeRabbitFormation(tmpPosAry, 0f);
            }
            else
            {
                ChangeRabbitFormation(tmpPosAry, m_fChangeBetFadeTime);
            }
            {
                /** Reset Wheel FakeWheel */
                List<short[]> shaAry = new List<short[]>();
                for (int i = 0; i < m_WheelBlockCtrl.WheelAry.Length; i++)
                {
                    // Wheels up to the opened gate index plus one keep the rabbit strips. For
                    // example, with no gate reached (-1) only wheel 0 does, and with gate 1
                    // reached wheels 0 to 2 do; the rest get the rabbit-free strips.
                    if (i <= (m_UICtrl.NowOpenRabbitWheelMax + 1))
                    {
                        shaAry.Add(m_OriginMGFakeWheel[i]);
                    }
                    else
                    {
                        shaAry.Add(m_NoRabbitMGFakeWheel[i]);
                    }
                }
                m_WheelBlockCtrl.SetWheelData(shaAry, null);
            }
        }

        private void OnDestroy()
        {
            int i;
            for (i = 0; i < m_WheelBlockCtrl.WheelAry.Length; i++)
            {
                m_WheelBlockCtrl.WheelAry[i].Event_WheelStopped -= Event_OnWheelStop;
            }
            m_WheelBlockCtrl.Event_AllSpin -= Event_OnSpin;
            MainGameHostEx.s_Event_AfterStartGameRequest -= Event_OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet -= Event_OnChangeBet;
        }

        private void Event_OnChangeBet()
        {
            ResetRabbitByBet();
        }

        /// <summary>
        /// Takes the first fake-wheel data set as the base-game strips and derives the rabbit-free
        /// copy. It then passes the rabbit_gate thresholds to the UI, parses rabbit_pos, whose keys
        /// are bet values and whose values are per-wheel row arrays, into m_RecoveryRabbit, and
        /// applies the current bet's formation without fading.
        /// </summary>
        private void Event_OnStartGame(EventArgs _args)
        {
            StartGameExArgs oArgs;
            oArgs = (StartGameExArgs)(object)_args;
            /** Gate設定 */
            {
                /** Wheel 在Result MG的轉輪設定 */
                int l;
                l = 0;
                {
                    /** 取得類型資訊 */
                    m_OriginMGFakeWheel = oArgs.FakeWheelDataList[l].FakeWheelDataAry;
                    m_NoRabbitMGFakeWheel = new List<short[]>();
                    {
                        int i;
                        for (i = 0; i < m_OriginMGFakeWheel.Count; i++)
                        {
                            short[] tmpShortAry;
                            tmpShortAry = new short[m_OriginMGFakeWheel[i].Length];
                            {
                                int j;
                                for (j = 0; j < tmpShortAry.Length; j++)
                                {
                                    if (m_OriginMGFakeWheel[i][j] == RabbitID)
                                    {
                                        tmpShortAry[j] = WildID;
                                    }
                                    else
                                    {
                                        tmpShortAry[j] = m_OriginMGFakeWheel[i][j];
                                    }
                                }
                            }

                            m_NoRabbitMGFakeWheel.Add(tmpShortAry);
                        }

                    }
                }

                double[] tmpGate = oArgs.ExtraInfo.ToArray<double>("rabbit_gate");
                /** 資料儲存 */
                JSON tmpRecord = oArgs.ExtraInfo.ToJSON("rabbit_pos");

                m_UICtrl.Init(tmpGate);
                // A new dictionary is built on every start-game event, so formations saved in an
                // earlier session are replaced by the server's record.
                m_RecoveryRabbit = new Dictionary<double, short[][]>();
                foreach (var _kvp in tmpRecord.fields)
                {
                    double tmpKey = Convert.ToDouble(_kvp.Key);
                    IList data = (IList)_kvp.Value;
                    short[][] alResult = new short[data.Count][];
                    for (int i = 0; i < data.Count; i++)
                    {
                        IList rabbitData = (IList)data[i];
                        short[] shaRabbitData = new short[rabbitData.Count];
                        for (int j = 0; j < rabbitData.Count; j++)
                        {
                            shaRabbitData[j] = Convert.ToInt16(rabbitData[j]);
                        }
                        alResult[i] = shaRabbitData;
                    }
                    m_RecoveryRabbit.Add(tmpKey, alResult);
                    Debug.LogWarning("ADD New Bet Rabbit : " + tmpKey + " !!!" + alResult);
                }
            }
            ResetRabbitByBet(true);
        }

        /// <summary>
        /// At spin start, the real symbol is shown under every cell that holds a rabbit object, so
        /// the spinning strip is visible; ChangeRabbitFormation and the JumpIn callback had hidden
        /// them.
        /// </summary>
        private void Event_OnSpin()
        {
            int l = 0;
            while (l < m_RabbitIndexAry.Length)
            {
                int i = 0;
                while (i < m_RabbitIndexAry[l].Length)
                {
                    {
                        if (m_RabbitIndexAry[l][i] != -1)
                        {
                            m_WheelBlockCtrl.WheelAry[l].GetSymbolEx(i + m_iWheelTopOutSymbolAmount).Show();
                        }
                    }

                    i++;
                }
                l++;
            }
        }

        /// <summary>
        /// Walks the stopped wheel's visible symbols, offsetting by the hidden top symbols. For
        /// example, with 1 hidden and 3 visible, symbols 1 to 3 map to rows 0 to 2. Cells already
        /// marked in the grid are hidden again under their rabbit, and a newly landed rabbit symbol
        /// becomes a pooled rabbit object.
        /// </summary>
        private void Event_OnWheelStop(int _index, UGUI_SymbolEx[] _symbolAry)
        {
            {
                int i;
                i = m_iWheelTopOutSymbolAmount;
                while (i < (m_iWheelTopOutSymbolAmount + m_iWheelVisibleSymbolAmount))
                {
                    if (m_RabbitCurrentResult[_index][i - m_iWheelTopOutSymbolAmount] == 1)
                    {
                        _symbolAry[i].Hide();
                    }
                    else
                    {
                        // 如果停輪表演上是汪汪的話(區域捲軸是兔子) 就生成兔子
                        if (_symbolAry[i].m_SymbolInfo.SymbolID == RabbitID && m_RabbitCurrentResult[_index][i - m_iWheelTopOutSymbolAmount] != 1)
                        {
                            // Recording the landing in the grid makes the next PlayFeature and bet
                            // save treat this cell as a rabbit.
                            m_RabbitCurrentResult[_index][i - m_iWheelTopOutSymbolAmount] = 1;
                            int _spawn;
                            _spawn = GetIdleRabbitIndex();
                            m_RabbitIndexAry[_index][i - m_iWheelTopOutSymbolAmount] = _spawn;
                            G79_RabbitSymbolAnimeCtrl tmp_AnimeCtrl;
                            tmp_AnimeCtrl = m_RabbitObjPool[_spawn];
                            GameObject tmp_Object;
                            tmp_Object = tmp_AnimeCtrl.gameObject;
                            {
                                Vector3 _thrown;
                                _thrown = new Vector3(m_fWheelPosX[_index], m_fSymbolPosY[i - m_iWheelTopOutSymbolAmount]);
                                tmp_Object.transform.localPosition = _thrown;
                                tmp_Object.transform.localScale = Vector3.one;
                                tmp_AnimeCtrl.ShowStop();
                            }
                            SpawnRabbit(_spawn);
                            _symbolAry[i].Hide();
                            {
                                // UI animator i belongs to wheel i+1, so wheel 0 has no effect to
                                // play.
                                if (_index > 0)
                                {
                                    m_UICtrl.SpinRabbitEffect(_index);
                                }
                            }

                            SlotAudioManager.Instance.PlayOnce("rabbit_stop", null, true);
                        }
                    }
                    i++;
                }
            }
        }
    }
}
