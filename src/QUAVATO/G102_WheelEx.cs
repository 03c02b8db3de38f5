/*
 * Extends a reel so that overlays travel with the symbols as the reel steps one slot at a time.
 * The overlays are multiplier texts for special wilds (ID 4) and coin sprites. Each PassTheSymbol
 * call shifts the symbol contents, feeding fake symbols while the reel spins and the real results
 * at the end. It moves overlays using m_bCurrentObjPosY, where a set entry i marks an overlay in
 * slot i-1 waiting to move into slot i. Stopped resets the result index and lights the coin slots.
 * PlayCoinCollectAnima, followed by ExecutionCoinFly, plays and clears a collected coin.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/****************************************************
 * 轉輪控制擴展
 ***************************************************/

namespace QUAVATO
{
    /** @brief <b style="color:#AA00FF;" >輪軸控制擴充</b> */
    public class G102_WheelEx : UGUI_WheelEx
    {
        /** @brief <b style="color:#00FF00;" >錢幣ID</b> */
        private const int m_CoinID = 1;
        /** @brief <b style="color:#00FF00;" >特殊牛ID</b> */
        private const int m_SpecialWildID = 4;

        [Header("CoinController")]
        [SerializeField] private Canvas m_CoinRootCanvas;
        /** @brief <b style="color:blue" >特殊牛數值</b> */
        [SerializeField]
        private Text[] m_SpecialWildAry;
        /** @brief<b style="color:#00FF00" >普通錢幣物件</b> */
        [SerializeField]
        private GameObject[] m_CoinSymbolAry;
        /** @brief <b style="color:blue" >普通錢幣發亮物件</b> */
        [SerializeField]
        private Animator[] m_CoinLightSymbolAry;
        /** @brief <b style="color:blue" >大錢幣物件</b> */
        [SerializeField]
        private GameObject[] m_FGCoinSymbolAry;
        /** @brief <b style="color:blue" >錢幣收集特效</b> */
        [SerializeField]
        private G102_CoinFlyCtrl[] m_CoinFlyEffect;
        /** @brief <b style="color:blue" >假獎項數</b> */
        [Header("Properties")]
        [SerializeField]
        private int m_FakeWheelObjRandomMax = 6;
        /** @brief <b style="color:blue" >錢幣停止時間(蓋錢幣用)</b> */
        [SerializeField]
        private float m_DelayedCollectTime = 0.4f;

        /** @brief <b style="color:orange" >結果是不是特殊牛</b> */
        [System.NonSerialized]
        public bool m_bToSpecialWild;
        /** @brief <b style="color:orange" >結果是不是錢幣</b> */
        [System.NonSerialized]
        public bool m_bOpenFackCoin;

        /** @brief <b style="color:orange" >結果索引</b> */
        private int m_iReslutIndex;
        /** @brief <b style="color:orange" >輪軸結果位置與回彈數值值</b> */
        /// <summary>
        /// m_sSymbolResultPos = 輪軸結果位置
        ///                      0 = 正常訊號
        ///                      1 = 給錢幣用
        /// </summary>
        private short[] m_sSymbolResultPos;
        /** @brief <b style="color:orange" >輪軸是不是有錢幣</b> */
        private bool m_bIsHaveCoin;
        /** @brief <b style="color:orange" >拿過真實圖案陣列</b> */
        private bool[] m_bGetTrueSymbol = new bool[5];
        /** @brief <b style="color:orange" >輪軸位置</b> */
        private bool[] m_bCurrentObjPosY = new bool[5];

        #region Start

        private void Start()
        {
            // One entry per symbol slot, with 0 for none. The value 1 marks a coin: OpenCoinSymbol
            // sets it, and Stopped and ExecutionCoinFly test for it.
            m_sSymbolResultPos = new short[m_SymbolAryUGUI.Length];
            for (int i = 0; i < m_sSymbolResultPos.Length; i++)
            {
                m_sSymbolResultPos[i] = 0;
            }
        }
        #endregion

        #region SetSymbolResult

        /** @brief <b style="color:orange" >設定圖案結果資訊</b> */
        public void SetSymbolResult(short[] _result)
        {
            if (m_Direction == SlotGameEx.RotateDirection.Down
                || m_Direction == SlotGameEx.RotateDirection.Right)
            {
                for (int i = 0; i < _result.Length; i++)
                {
                    System.Array.Reverse(_result);
                }
            }
            // The array is kept by reference, and OpenCoinSymbol, CloseCoinSymbol and
            // PassTheSymbol write to it later.
            m_sSymbolResultPos = _result;
        }
        #endregion

        #region PassTheSymbol..BreakAndBound

        /** @brief <b style="color:#555555;" >將輪盤上的物件互換</b> */
        protected override void PassTheSymbol(SlotGameEx.SymbolInfomation _info = null)
        {
            // The reel returns to its origin position before its contents shift by one slot.
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;

            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Down:
                case SlotGameEx.RotateDirection.Right:
                    // Descending order matters here. Moving an overlay into slot i sets flag i+1,
                    // which this pass has already visited, so each overlay advances only one slot
                    // per call.
                    for (int i = (m_SymbolAryUGUI.Length - 1); i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);

                            if (m_bCurrentObjPosY[i])
                            {
                                // A multiplier text follows its symbol from slot i-1 into slot i,
                                // and its flag moves on to i+1. Slot 4 has no next flag, so the
                                // text is hidden there instead.
                                if (m_bToSpecialWild)
                                {
                                    m_SpecialWildAry[i].gameObject.SetActive(true);
                                    m_SpecialWildAry[i].text = m_SpecialWildAry[i - 1].text;

                                    m_SpecialWildAry[i - 1].gameObject.SetActive(false);

                                    m_bCurrentObjPosY[i] = false;
                                    if (i == 4)
                                    {
                                        m_SpecialWildAry[i].gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        m_bCurrentObjPosY[i + 1] = true;
                                    }
                                }
                                else if (i > 3 && m_bGetTrueSymbol[i - 1])
                                {
                                    // At the last slot, the coin in slot 3 stays when entry 3 of
                                    // m_bGetTrueSymbol is set and is hidden otherwise. Either way
                                    // the flag clears.
                                    m_bCurrentObjPosY[i] = false;
                                }
                                else if (i > 3)
                                {
                                    m_CoinSymbolAry[i - 1].SetActive(false);
                                    m_bCurrentObjPosY[i] = false;
                                }
                                else
                                {
                                    // Coins in slots 1 to 3 move down one slot and pass their flag
                                    // on, the same way the texts do.
                                    m_CoinSymbolAry[i].SetActive(true);
                                    m_CoinSymbolAry[i - 1].SetActive(false);
                                    m_bCurrentObjPosY[i] = false;
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                            }
                        }
                        else if (_info == null)
                        {
                            // Slot 0 takes a new fake symbol while no real result is being fed.
                            m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());

                            if (m_bToSpecialWild)
                            {
                                UGUI_SymbolEx _Symbol = GetSymbolEx(i);

                                if (_Symbol.m_SymbolInfo.SymbolID == m_SpecialWildID)
                                {
                                    //不能按照表，要固定數字，不然會爆炸
                                    var _multiple = "x" + Random.Range(2, 6);
                                    // The int overload of Random.Range excludes its upper bound,
                                    // so fake multipliers run from x2 to x5.
                                    m_SpecialWildAry[i].text = _multiple;
                                    m_SpecialWildAry[i].gameObject.SetActive(true);
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                            }
                            else if (m_bOpenFackCoin)
                            {
                                // With the default max of 6 this draws 0 to 5, so about one fake
                                // symbol in six gets a coin.
                                int _fakeCoinRandom = Random.Range(0, m_FakeWheelObjRandomMax);
                                if (_fakeCoinRandom == 1)
                                {
                                    m_CoinSymbolAry[i].SetActive(true);
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                            }
                        }
                        else
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(_info);
                            // Real symbols are counted through m_iReslutIndex, which Stopped
                            // resets to 0, so results are read in the order they arrive.
                            m_bGetTrueSymbol[m_iReslutIndex] = true;

                            // A non-zero value becomes a multiplier text or a coin, depending on
                            // the mode. With neither mode on, the value is cleared to 0 and no
                            // overlay is carried.
                            if (m_sSymbolResultPos[m_iReslutIndex] != 0)
                            {
                                if (m_bToSpecialWild)
                                {
                                    // POP文字
                                    int _multiple = m_sSymbolResultPos[m_iReslutIndex];
                                    m_SpecialWildAry[i].text = "x" + _multiple;
                                    m_SpecialWildAry[i].gameObject.SetActive(true);
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                                else if (m_bOpenFackCoin)
                                {
                                    m_CoinSymbolAry[i].SetActive(true);
                                    m_bCurrentObjPosY[i + 1] = true;
                                }
                                else
                                {
                                    m_bCurrentObjPosY[i + 1] = false;
                                    m_sSymbolResultPos[m_iReslutIndex] = 0;
                                }
                            }
                            m_iReslutIndex++;
                        }
                    }
                    break;

                case SlotGameEx.RotateDirection.Up:
                case SlotGameEx.RotateDirection.Left:
                    // Upward and leftward reels shift the other way and carry no overlays.
                    for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
                    {
                        if (i != (m_SymbolAryUGUI.Length - 1))
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i + 1].m_SymbolInfo);
                        }
                        else if (_info == null)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                        }
                        else
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(_info);
                        }
                    }
                    break;
                default:
                    break;
            }

            // Fires after every shift with this reel's index and its symbols.
            if (Event_SymbolChanged != null)
            {
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
            }
        }

        protected override IEnumerator BreakAndBound()
        {
            for (int i = 0; i < m_sSymbolResultPos.Length; i++)
            {
                System.Array.Reverse(m_sSymbolResultPos);
            }
            return base.BreakAndBound();
        }
        #endregion

        #region Special Wild

        /** @brief <b style="color:orange" >關閉特殊牛數字</b> */
        public void CloseSpecialWildText(int _symbolAry)
        {
            // Clearing the flag too stops PassTheSymbol from carrying the hidden text.
            m_bCurrentObjPosY[_symbolAry] = false;
            m_SpecialWildAry[_symbolAry].gameObject.SetActive(false);
        }
        #endregion

        #region Open and Close FGCoinSymbol 大錢幣

        /** @brief <b style="color:orange" >開啟大錢幣</b> */
        public void OpenFGCoinSymbol(int _symbolAry)
        {
            m_FGCoinSymbolAry[_symbolAry].SetActive(true);
        }
        /** @brief <b style="color:orange" >關閉大錢幣</b> */
        public void CloseFGCoinSymbol(int _symbolAry)
        {
            m_FGCoinSymbolAry[_symbolAry].SetActive(false);
        }
        #endregion

        #region Open and Close CoinSymbol 小錢幣

        /** @brief <b style="color:orange" >開啟錢幣圖樣，並開啟下層Canvas</b> */
        public void OpenCoinSymbol(int _symbolAry)
        {
            // Marking the slot with 1 makes Stopped relight it and ExecutionCoinFly launch its fly
            // effect.
            m_sSymbolResultPos[_symbolAry] = 1;
            m_CoinSymbolAry[_symbolAry].SetActive(true);
            m_CoinLightSymbolAry[_symbolAry].gameObject.SetActive(true);
            m_CoinRootCanvas.overrideSorting = true;
            if (!m_bIsHaveCoin)
            {
                m_bIsHaveCoin = true;
                m_CoinRootCanvas.overrideSorting = true;
            }
        }
        /** @brief <b style="color:orange" >關閉錢幣圖樣，並關閉下層Canvas</b> */
        public void CloseCoinSymbol(int _symbolAry)
        {
            // Undoes OpenCoinSymbol, turns canvas sorting off and also clears the slot's carry
            // flag.
            if (m_bIsHaveCoin)
            {
                m_bIsHaveCoin = false;
                m_CoinRootCanvas.overrideSorting = false;
            }
            m_CoinSymbolAry[_symbolAry].SetActive(false);
            m_CoinLightSymbolAry[_symbolAry].gameObject.SetActive(false);
            m_sSymbolResultPos[_symbolAry] = 0;
            m_bCurrentObjPosY[_symbolAry] = false;
        }
        #endregion

        #region CoinCollectAnima ExecutionCoinFly

        /** @brief <b style="color:orange" >播放錢幣蓋章總動畫方法</b> */
        public void PlayCoinCollectAnima(int _symbolAry)
        {
            // The coin and its glow both play their Collect state. After m_DelayedCollectTime
            // seconds (0.4 by default), the coin is hidden and its fly effect runs. Passing false
            // to DOTween makes the delay follow Time.timeScale.
            m_CoinSymbolAry[_symbolAry].GetComponentInChildren<Animator>().Play("Collect");
            m_CoinLightSymbolAry[_symbolAry].Play("Collect");
            DOVirtual.DelayedCall(m_DelayedCollectTime, () => ExecutionCoinFly(_symbolAry), false);
        }

        /** @brief <b style="color:orange" >實行錢幣蓋章總動畫方法</b> */
        private void ExecutionCoinFly(int _symbolAry)
        {
            m_CoinSymbolAry[_symbolAry].SetActive(false);
            m_CoinLightSymbolAry[_symbolAry].gameObject.SetActive(false);
            if (m_bIsHaveCoin)
            {
                m_bIsHaveCoin = false;
                m_CoinRootCanvas.overrideSorting = false;
            }
            if (m_sSymbolResultPos[_symbolAry] == 1)
            {
                // The fly effect array is offset by one from the slot index, so slot 2 uses effect
                // 1 and the slot must be at least 1.
                m_CoinFlyEffect[_symbolAry - 1].gameObject.SetActive(true);
            }
            // If the coin was still set to be carried into the next slot, both flags are cleared
            // so PassTheSymbol leaves it alone.
            if (m_bCurrentObjPosY[_symbolAry + 1])
            {
                m_bCurrentObjPosY[_symbolAry] = false;
                m_bCurrentObjPosY[_symbolAry + 1] = false;
            }
        }
        #endregion

        #region Stopped
        /** @brief <b style="color:orange" >輪軸停止後，看哪裡需要有錢幣光暈</b> */
        protected override void Stopped()
        {
            // Resetting the index lets the next stop read results from entry 0 again.
            m_iReslutIndex = 0;
            
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                // Slots marked 1 get their glow and raise the coin canvas. m_bGetTrueSymbol is
                // cleared for every slot before the base stop logic runs.
                if (m_sSymbolResultPos[i] == 1)
                {
                    if (!m_bIsHaveCoin)
                    {
                        m_bIsHaveCoin = true;
                        m_CoinRootCanvas.overrideSorting = true;
                    }
                    m_CoinLightSymbolAry[i].gameObject.SetActive(true);
                }
                m_bGetTrueSymbol[i] = false;
            }
            base.Stopped();
        }
        #endregion
    }
}
