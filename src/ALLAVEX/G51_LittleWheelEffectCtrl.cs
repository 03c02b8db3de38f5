/*
 * Drives the zoomed "little wheel" sequence and its odds table. ZoomToBig tweens the wheel and the
 * odds table into view, then DelayPlayAnima and DelaySpinWheel run the effect animation and start
 * the spin after timed waits. While the wheel is zoomed in, callers show the counted win, bonus
 * pop-ins and flashing award frames. ZoomToSmall tweens everything back, and ShowSmallWheel then
 * hands the result to the small wheel chosen by m_SymbolPos. That field, set by ZoomToBig or
 * SetRecoverySymbol, is the shared state that picks the row and the small wheel for every later
 * step.
 */
using UnityEngine;
using System.Collections;

namespace ALLAVEX
{
    /// <summary>
    /// Hides one grid symbol while the zoomed wheel stands in for it. ShowOriginSymbol reveals it
    /// again when a small wheel raises OnSymbolGetOut.
    /// </summary>
    public class G51_LittleWheelEffectCtrl : MonoBehaviour
    {
        [Header("Object Reference")]
        [SerializeField]
        private GameObject m_WheelRootObj;              //轉輪物件
        [SerializeField]
        private GameObject m_OddsTableObj;              //賠率表物件
        [SerializeField]
        private Wheel_Grid m_WheelGrid;                 //轉輪面板元件
        [SerializeField]
        private TweenPosition m_WheelTweenPos;          //轉輪位置動態物件
        [SerializeField]
        private TweenScale m_WheelTweenScale;           //轉輪大小動態物件
        [SerializeField]
        private TweenPosition m_OddsTweenPos;           //賠率表位置動態物件
        [SerializeField]
        private GameObject m_LineObj;                   //線條物件
        [SerializeField]
        private GameObject m_WinNumObj;                 //帶入數字物件
        [SerializeField]
        private NumberCount m_WinNumCount;                //帶入數字元件
        [SerializeField]
        private Animator m_EffectAnimator;              //效果動畫元件
        [SerializeField]
        private G51_SpecialWheelCtrl[] m_SpecialWheelCtrl;    //列表轉輪元件
        [SerializeField]
        private UILabel[] m_OddsList;                       //賠率表列表
        [SerializeField]
        private AudioManager m_AudioManager;            //音效管理元件
        [SerializeField]
        private GameObject m_OddsAwardFrame;            //賠率表框框物件
        [SerializeField]
        private GameObject m_JpOddsAwardFrame;          //JP賠率表框框物件
        [SerializeField]
        private GameObject m_JpSymbolAnim;              //JP動畫物件
        [SerializeField]
        private GameObject[] m_BonusObj;                //奔放彈出物件
        [SerializeField]
        private GameObject m_CoinEruption;              //金幣噴發特效物件
        [HideInInspector]
        public int[] m_iOddsAry;                        //賠率表

        [Header("Control Parameter")]
        [SerializeField]
        private int m_iLittleWheelID = -1;

        /// <summary>
        /// Start scale of the zoom-in and end scale of the zoom-out. The full-size state is
        /// Vector3.one.
        /// </summary>
        [SerializeField]
        private Vector3 m_WheelScale;                   //轉輪放大大小
        [SerializeField]
        private Vector3 m_WheelOriginalPos;             //轉輪放大位置
        [SerializeField]
        private Vector3 m_WheelOnTopPos;                //轉輪初始進入位置 Top
        [SerializeField]
        private Vector3 m_WheelOnMidPos;                //轉輪初始進入位置 Mid
        [SerializeField]
        private Vector3 m_WheelOnBtmPos;                //轉輪初始進入位置 Btm
        [SerializeField]
        private Vector3 m_OddsOriginalPos;              //賠率表初始進入位置
        [SerializeField]
        private Vector3 m_OddsHidePos;                  //賠率表初始位置，藏起來的位置
        /// <summary>
        /// Vertical step between odds rows, used to place the award frame over the winning row.
        /// </summary>
        [SerializeField]
        private float m_OddsFrameDistance = 94f;        //ODDS框框每個格子的距離

        private float m_ZoomTime;                       //動態時間 暫存用
        private float m_AnimaTime;                      //動畫時間 暫存用
        /// <summary>
        /// Row chosen by ZoomToBig or SetRecoverySymbol. Its enum value (0 to 2) also indexes
        /// m_SpecialWheelCtrl.
        /// </summary>
        private SymbolPosition m_SymbolPos;             //放大時是在哪個位置
        private Symbol m_TargetSymbol;                  //參考用的Symbol
        [SerializeField]
        private SymbolPosition testPos = SymbolPosition.TOP;            //測試用的
        [SerializeField]
        private bool testBool = true;
        private int[] m_WheelResult;                    //轉輪結果

        /// <summary>
        /// Per-row flags set by ShowBonusSprite. They persist across calls until ZoomToSmall clears
        /// them.
        /// </summary>
        private int[] m_iHaveBonus = new int[3];        //有多少三角號標誌中獎

        public enum SymbolPosition
        {
            TOP = 0,
            MIDDLE = 1,
            BOTTOM = 2
        }

        void Start()
        {
            // Every small wheel reports through ShowOriginSymbol. OnDestroy removes the same
            // handlers so destroyed controllers are not called back.
            for (int i = 0; i < m_SpecialWheelCtrl.Length; i++)
            {
                m_SpecialWheelCtrl[i].OnSymbolGetOut += ShowOriginSymbol;
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < m_SpecialWheelCtrl.Length; i++)
            {
                m_SpecialWheelCtrl[i].OnSymbolGetOut -= ShowOriginSymbol;
            }
        }

        void Update()
        {
            
        }
#region 示範用 Func
        IEnumerator DelayTest()
        {
            yield return new WaitForSeconds(0.5f);
            OutSideInit();
            yield return new WaitForSeconds(0.1f);

            ZoomToBig(testPos, 0.5f, 2f);
            yield return new WaitForSeconds(4f);
            m_WheelCtrl.StopWheelRequest(m_WheelResult);
            yield return new WaitForSeconds(2f);
            yield return new WaitForSeconds(3.5f);
            ZoomToSmall(m_WheelResult);
        }
#endregion

#region 內部 Func
        IEnumerator DelayPlayAnima()
        {
            // The extra 0.3 s lets the zoom tweens of length m_ZoomTime finish before the effect
            // animation restarts.
            yield return new WaitForSeconds(m_ZoomTime + 0.3f);
            // Rebind resets the Animator to its initial state, so each zoom replays the effect
            // from the start.
            m_EffectAnimator.Rebind();
            m_EffectAnimator.enabled = true;

            #region 四人的從5開始 五人的從6開始
            m_AudioManager.PlaySound(5 + m_iLittleWheelID); //停止後的第一聲音效
            #endregion

            StartCoroutine(DelaySpinWheel());
        }

        IEnumerator DelaySpinWheel()
        {
            // The wait m_AnimaTime comes from ZoomToBig's _animaTime. With 0.5 s zoom and 2 s
            // animation, the spin starts about 2.8 s after ZoomToBig.
            yield return new WaitForSeconds(m_AnimaTime);
            //動畫跑完後開始轉圈
            m_WheelCtrl.StartSpin();
        }
#endregion
        public G51_LittleWheelCtrl m_WheelCtrl;         //轉輪控制元件

        /// <summary>
        /// Fills each odds label with base odds times total bet. Example: odds 50 at bet 400 gives
        /// 20000, which is over 10000 and a multiple of 1000, so the label shows the rounded-down
        /// 20 plus "K". A product of 12500 is not a multiple of 1000 and shows in full.
        /// </summary>
        public void UpdataOddsTable(double _totleBet)
        {
            // A length mismatch logs and leaves every label unchanged.
            if (m_OddsList.Length != m_iOddsAry.Length)
            {
                Debug.LogError("Error Server Data Or Error Object Amont!!  Data Number: " + m_iOddsAry.Length + " Object Number: " + m_OddsList.Length);
                return;
            }
            for (int i = 0; i < m_OddsList.Length; i++)
            {
                double _dOdds = (double)m_iOddsAry[i] * _totleBet;
                if (_dOdds > 10000 && _dOdds % 1000 == 0)
                {
                    _dOdds /= 1000;
                    m_OddsList[i].text = BaseFunc.RoundDownToPositiveIntStrWithComma(_dOdds) + "K";
                }
                else
                {
                    m_OddsList[i].text = BaseFunc.RoundDownToPositiveIntStrWithComma(_dOdds);
                }
            }
        }

        public void OutSideInit()
        {
            // Disabling the tweens first stops them from overriding the position set below.
            m_WheelTweenPos.enabled = false;
            m_WheelTweenScale.enabled = false;
            m_WheelCtrl.ResetSymbol();
            m_WheelRootObj.transform.localPosition = new Vector3(0f, 400f);
            m_WheelRootObj.SetActive(true);
        }

        //_pos 指對準的哪個賠率  _zoomTime 放大贈間 _animaTime 放大後 Anima 時間
        //特殊的轉輪放大動作
        public void ZoomToBig(SymbolPosition _pos, float _zoomTime, float _animaTime)
        {
            m_ZoomTime = _zoomTime;
            m_AnimaTime = _animaTime;
            m_SymbolPos = _pos;
            // The table is placed at the hide position before its tween starts, so it does not
            // flash at its old spot.
            m_OddsTableObj.transform.localPosition = m_OddsHidePos;
            m_OddsTweenPos.enabled = false;
            m_OddsTweenPos.ResetToBeginning();
            m_OddsTweenPos.duration = m_ZoomTime;
            m_OddsTweenPos.from = m_OddsHidePos;
            m_OddsTweenPos.to = m_OddsOriginalPos;
            m_OddsTweenPos.enabled = true;
            m_OddsTableObj.SetActive(true);
            m_AudioManager.PlaySound(15);
            m_WheelRootObj.transform.localScale = m_WheelScale;
            m_WheelTweenPos.enabled = false;
            m_WheelTweenScale.enabled = false;
            m_WheelTweenScale.ResetToBeginning();
            m_WheelTweenPos.ResetToBeginning();
            // Clearing onFinished drops any ShowSmallWheel left from the last zoom-out, so
            // reaching the big position does not shrink the wheel away.
            m_WheelTweenPos.onFinished.Clear();
            m_WheelTweenPos.duration = m_ZoomTime;
            m_WheelTweenScale.duration = m_ZoomTime;
            m_WheelTweenScale.from = m_WheelScale;
            m_WheelTweenScale.to = Vector3.one;

            // Row order maps to grid slots in reverse: TOP hides single 3, MIDDLE 2, BOTTOM 1.
            // ShowOriginSymbol must keep the same mapping. An unknown value logs, and the wheel
            // then starts from wherever it stands.
            switch (_pos)
            {
                case SymbolPosition.TOP:
                    m_WheelGrid.HideSymbolForSingle(3);
                    m_WheelRootObj.transform.localPosition = m_WheelOnTopPos;
                    m_WheelTweenPos.from = m_WheelOnTopPos;
                    break;
                case SymbolPosition.MIDDLE:
                    m_WheelGrid.HideSymbolForSingle(2);
                    m_WheelRootObj.transform.localPosition = m_WheelOnMidPos;
                    m_WheelTweenPos.from = m_WheelOnMidPos;
                    break;
                case SymbolPosition.BOTTOM:
                    m_WheelGrid.HideSymbolForSingle(1);
                    m_WheelRootObj.transform.localPosition = m_WheelOnBtmPos;
                    m_WheelTweenPos.from = m_WheelOnBtmPos;
                    break;
                default:
                    Debug.LogError("It is Error Position Enum");
                    break;
            }

            m_WheelTweenPos.to = m_WheelOriginalPos;
            m_WheelTweenPos.enabled = true;
            m_WheelTweenScale.enabled = true;
            m_WheelRootObj.SetActive(true);
            StartCoroutine(DelayPlayAnima());
        }

        /// <summary>
        /// Starts a count-up from 0 to _winNumber over _countingTime seconds, updating 30 times a
        /// second, with the given tick and end sounds.
        /// </summary>
        public void ShowCountingAward(double _winNumber, AudioSource _countSound, AudioSource _countEndSound, float _countingTime = 2f)
        {
            m_WinNumObj.SetActive(true);
            m_WinNumCount.m_CountDownAudio = _countSound;
            m_WinNumCount.m_CountEndAudio = _countEndSound;
            m_WinNumCount.SetNumberNow(0);
            m_WinNumCount.totalAnimationTime = _countingTime;
            m_WinNumCount.updateFPS = 30f;
            m_WinNumCount.SetTargetNumberAnimation(_winNumber, false);
        }

        public void ShowJPAnim()
        {
            if (m_JpSymbolAnim != null)
            {
                m_JpSymbolAnim.SetActive(true);
            }
        }

        public void ShowBonusSprite(int[] _result)
        {
            if(m_BonusObj == null || m_BonusObj.Length == 0)
            {
                return;
            }

            // Only the middle entry of each three-entry group is checked (indices 1, 4 and 7).
            // Values 11, 12 or 13 flag that row.
            int _totalBonus = 0;
            for(int i = 0; i < 3; i ++)
            {
                if(_result[i * 3 + 1] == 11 || _result[i * 3 + 1] == 12 || _result[i * 3 + 1] == 13)
                {
                    _totalBonus++;
                    m_iHaveBonus[i] = 1;
                }
            }

            // When all three rows carry the mark, the flags are cleared, so no pop-in plays. A row
            // flagged in an earlier call stays flagged, because flags are only set here.
            if(_totalBonus >= 3)
            {
                m_iHaveBonus = new int[3];
            }

            for (int i = 0; i < 3; i++)
            {
                if(m_iHaveBonus[i] == 1 && m_BonusObj[i] != null)
                {
                    // A TweenScale is added on first use. Each flagged object pops from 0.01 to
                    // full size in 0.1 s.
                    var _tempTweenScale = m_BonusObj[i].GetComponent<TweenScale>();
                    if(_tempTweenScale == null)
                    {
                        _tempTweenScale = m_BonusObj[i].AddComponent<TweenScale>();
                    }
                    _tempTweenScale.enabled = false;
                    _tempTweenScale.ResetToBeginning();
                    _tempTweenScale.duration = 0.1f;
                    _tempTweenScale.from = new Vector2(0.01f, 0.01f);
                    _tempTweenScale.to = Vector3.one;
                    _tempTweenScale.enabled = true;
                }
            }
        }
        //縮小
        public void ZoomToSmall(int[] _result)
        {
            if(m_JpOddsAwardFrame != null)
            {
                m_JpOddsAwardFrame.SetActive(false);
            }

            if(m_CoinEruption != null)
            {
                m_CoinEruption.SetActive(false);
            }

            m_OddsAwardFrame.SetActive(false);
            m_EffectAnimator.enabled = false;
            m_LineObj.SetActive(false);
            if(m_JpSymbolAnim != null)
            {
                m_JpSymbolAnim.SetActive(false);
            }
            // Bonus objects shrink back to 0.01 so the next ShowBonusSprite can pop them in again.
            // Their flags are reset here as well.
            if (m_BonusObj.Length != 0)
            {
                for (int i = 0; i < m_BonusObj.Length; i ++)
                {


                    if (m_BonusObj[i] != null)
                    {
                        m_BonusObj[i].transform.localScale = new Vector2(0.01f, 0.01f);
                    }
                    m_iHaveBonus[i] = 0;
                }
            }
            m_OddsTweenPos.enabled = false;
            m_OddsTweenPos.ResetToBeginning();
            m_OddsTweenPos.duration = m_ZoomTime;
            m_OddsTweenPos.from = m_OddsOriginalPos;
            m_OddsTweenPos.to = m_OddsHidePos;
            m_OddsTweenPos.enabled = true;
            m_AudioManager.PlaySound(15);
            m_WheelTweenPos.enabled = false;
            m_WheelTweenScale.enabled = false;
            m_WheelTweenPos.ResetToBeginning();
            m_WheelTweenScale.ResetToBeginning();
            m_WheelTweenPos.duration = m_ZoomTime;
            m_WheelTweenScale.duration = m_ZoomTime;
            // Clearing first makes ShowSmallWheel the only finish handler, even after repeated
            // zoom-outs.
            m_WheelTweenPos.onFinished.Clear();
            m_WheelTweenPos.AddOnFinished(ShowSmallWheel);
            m_WheelTweenScale.from = Vector3.one;
            m_WheelTweenScale.to = m_WheelScale;
            m_WheelTweenPos.from = m_WheelOriginalPos;

            // The wheel returns to the same row position it entered from, so the shrink lands on
            // that row's symbol.
            switch (m_SymbolPos)
            {
                case SymbolPosition.TOP:
                    m_WheelTweenPos.to = m_WheelOnTopPos;
                    break;
                case SymbolPosition.MIDDLE:
                    m_WheelTweenPos.to = m_WheelOnMidPos;
                    break;
                case SymbolPosition.BOTTOM:
                    m_WheelTweenPos.to = m_WheelOnBtmPos;
                    break;
            }

            m_WheelTweenPos.enabled = true;
            m_WheelTweenScale.enabled = true;
            m_WheelRootObj.SetActive(true);
            // An active win number means a count was shown. Its label text is then passed on so
            // the small wheel keeps showing the amount; otherwise null is passed.
            if (m_WinNumObj.activeSelf)
            {
                m_SpecialWheelCtrl[(int)m_SymbolPos].SetFinalSprite(_result, SortSymbol(m_SymbolPos), m_WinNumCount.GetComponent<UILabel>().text);
            }
            else
            {
                m_SpecialWheelCtrl[(int)m_SymbolPos].SetFinalSprite(_result, SortSymbol(m_SymbolPos), null);
            }
            
        }

        /// <summary>
        /// Puts a small wheel straight into its final state without any zoom. _index must be 0 to 2
        /// and becomes m_SymbolPos, so later calls such as SetNewWinNumber target the same wheel.
        /// </summary>
        public void SetRecoverySymbol(int _index, int[] _result, string _winNum)
        {
            m_SymbolPos = (SymbolPosition)_index;
            if(_winNum != null)
            {
                m_SpecialWheelCtrl[(int)m_SymbolPos].SetFinalSprite(_result, SortSymbol(m_SymbolPos), _winNum);
            }
            else
            {
                m_SpecialWheelCtrl[(int)m_SymbolPos].SetFinalSprite(_result, SortSymbol(m_SymbolPos), null);
            }
            
            m_SpecialWheelCtrl[(int)m_SymbolPos].gameObject.SetActive(true);
        }

        /// <summary>
        /// Rounds the win down to a comma-grouped integer string and sends it to the small wheel of
        /// the current row.
        /// </summary>
        public void SetNewWinNumber(double _win)
        {
            var _strWinNum = BaseFunc.RoundDownToPositiveIntStrWithComma(_win);
            m_SpecialWheelCtrl[(int)m_SymbolPos].SetNumberAdd(_strWinNum);
        }

        /// <summary>
        /// Slides the award frame from y 0 to the winning row, then flashes it. Example: 8 odds
        /// rows and _index 2 give a target y of (8 - 1 - 2) * 94 = 470.
        /// </summary>
        public void ShowOddsAwardFrame(int _index, float _time , bool _isJackpot, bool _isBigWin = false)
        {
            if(m_CoinEruption != null && _isBigWin)
            {
                m_CoinEruption.SetActive(true);
            }
            TweenPosition _tempTween = m_OddsAwardFrame.GetComponent<TweenPosition>();

            if (_tempTween == null)
            {
                _tempTween = m_OddsAwardFrame.AddComponent<TweenPosition>();
            }
            m_OddsAwardFrame.transform.localPosition = new Vector2(m_OddsAwardFrame.transform.localPosition.x, 0f);
            _tempTween.enabled = false;
            _tempTween.ResetToBeginning();
            _tempTween.from = new Vector2(m_OddsAwardFrame.transform.localPosition.x, 0f);
            _tempTween.to = new Vector2(m_OddsAwardFrame.transform.localPosition.x, (m_OddsList.Length - 1 - _index) * m_OddsFrameDistance);
            _tempTween.duration = 0.3f;
            _tempTween.enabled = true;
            

            m_OddsAwardFrame.SetActive(true);

            // Four hide/show pairs. With _time 0.2 the frame hides at 0.5, 0.9, 1.3 and 1.7 s and
            // shows at 0.7, 1.1, 1.5 and 1.9 s, so it ends visible.
            for (int j = 0; j < 4; j ++)
            {
                StartCoroutine(AwardFrameFlash(m_OddsAwardFrame, 0.5f + (j * 2) * _time, false));
                StartCoroutine(AwardFrameFlash(m_OddsAwardFrame, 0.5f + (j * 2 + 1) * _time, true));
            }

            // The jackpot frame flashes on the same schedule only when _isJackpot is set and the
            // frame is assigned.
            if(m_JpOddsAwardFrame != null && _isJackpot)
            {
                m_JpOddsAwardFrame.SetActive(true);
                for (int j = 0; j < 4; j++)
                {
                    StartCoroutine(AwardFrameFlash(m_JpOddsAwardFrame, 0.5f + (j * 2) * _time, false));
                    StartCoroutine(AwardFrameFlash(m_JpOddsAwardFrame, 0.5f + (j * 2 + 1) * _time, true));
                }
            }
        }

        public void ShowJPAwardAnim(float _time)
        {
            if (m_JpOddsAwardFrame != null)
            {
                m_JpOddsAwardFrame.SetActive(true);
                for (int j = 0; j < 4; j++)
                {
                    StartCoroutine(AwardFrameFlash(m_JpOddsAwardFrame, 0.5f + (j * 2) * _time, false));
                    StartCoroutine(AwardFrameFlash(m_JpOddsAwardFrame, 0.5f + (j * 2 + 1) * _time, true));
                }
            }
        }

        /// <summary>
        /// Each call sets the alpha once after _time, either to 0.01 or to 1. Zero duration makes
        /// the change a jump rather than a fade, which gives the blink effect.
        /// </summary>
        IEnumerator AwardFrameFlash(GameObject _target, float _time, bool _show)
        {
            yield return new WaitForSeconds(_time);

            TweenAlpha _tweAlp = _target.GetComponent<TweenAlpha>();

            if (_tweAlp == null)
            {
                _tweAlp = _target.AddComponent<TweenAlpha>();
            }

            _tweAlp.enabled = false;
            _tweAlp.ResetToBeginning();
            _tweAlp.duration = 0f;

            if (_show == true)
            {
                _tweAlp.from = 0.01f;
                _tweAlp.to = 1f;
            }
            else
            {
                _tweAlp.from = 1f;
                _tweAlp.to = 0.01f;
            }

            _tweAlp.enabled = true;
        }

        /// <summary>
        /// Runs as the zoom-out position tween's finish callback. It hides the big wheel, odds
        /// table and win number, and shows the row's small wheel in their place.
        /// </summary>
        private void ShowSmallWheel()
        {
            m_OddsTableObj.SetActive(false);
            m_WheelRootObj.SetActive(false);
            m_WinNumObj.SetActive(false);
            m_WinNumCount.SetNumberNow(0);
            m_SpecialWheelCtrl[(int)m_SymbolPos].gameObject.SetActive(true);
        }

        /// <summary>
        /// Finds the grid symbol with the highest local y, then steps 1 + row past it, wrapping
        /// modulo 5. Example: top at index 2 and row MIDDLE give (2 + 1 + 1) % 5 = 4.
        /// </summary>
        Symbol SortSymbol(SymbolPosition _pos)
        {
            int _topNum = 0;
            for(int i = 1; i < m_WheelGrid.Symbols.Length; i ++)
            {
                if (m_WheelGrid.Symbols[_topNum].transform.localPosition.y < m_WheelGrid.Symbols[i].transform.localPosition.y)
                {
                    _topNum = i;
                }
            }
            _topNum = (_topNum + 1 + (int)_pos) % 5;
            return m_WheelGrid.Symbols[_topNum];
        }

        /// <summary>
        /// Called through OnSymbolGetOut. It reveals the grid slot that ZoomToBig hid for the
        /// current row, using the same TOP 3, MIDDLE 2, BOTTOM 1 mapping.
        /// </summary>
        private void ShowOriginSymbol()
        {
            switch (m_SymbolPos)
            {
                case SymbolPosition.TOP:
                    m_WheelGrid.ShowSymbolForSingle(3);
                    break;
                case SymbolPosition.MIDDLE:
                    m_WheelGrid.ShowSymbolForSingle(2);
                    break;
                case SymbolPosition.BOTTOM:
                    m_WheelGrid.ShowSymbolForSingle(1);
                    break;
            }
        }
    }
}
