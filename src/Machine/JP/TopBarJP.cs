/*
 * Shows three jackpot prize figures on a sliding top bar and signals whether the current total bet
 * qualifies for the jackpot. Prize values arrive either as an instant set through UpdateAccPrize
 * or as a timed roll through UpdateAccPrizeWithRolling, which restarts one shared coroutine that
 * reads its start point back from the label text. The bar slides between the TweenPosition from
 * (shown) and to (hidden) positions through OnClickToggleJP, and isShow decides which way the next
 * toggle goes. SetMinBetRequired stores the minimum that CheckMinBetRequired compares each total
 * bet against; a crossing starts a fade-in hint that may open a hidden bar and close it again
 * afterwards.
 */
using UnityEngine;
using System.Collections;

namespace Machine.JP
{
    /// <summary>
    /// Start and end value of one rolling jackpot figure.
    /// </summary>
    [System.Serializable]
    public class AccJpData
    {
        /// <summary>
        /// Value the roll starts from; kept equal to endPrice whenever no roll is running.
        /// </summary>
        public double startPrice;
        /// <summary>
        /// Target of the current roll and the value a finished roll leaves on the label.
        /// </summary>
        public double endPrice;
    }
    public class TopBarJP : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so Instance is null before any bar has awakened and points to the last one
        /// awakened after that.
        /// </summary>
        static TopBarJP _Instance;
        public static TopBarJP Instance
        {
            get
            {
                return _Instance;
            }

        }

        public UILabel m_GrandPriceLabel;
        public UILabel m_MajorPriceLabel;
        public UILabel m_MinorPriceLabel;

        public AccJpData m_GrandData;
        public AccJpData m_MajorData;
        public AccJpData m_MinorData;

        public GameObject ToggleBtnLabel;
        public GameObject m_SwitchGO;
        public TweenRotation m_trButtonArrow;
        /// <summary>
        /// Seconds elapsed in the current roll; reset to zero at the start of each roll.
        /// </summary>
        private float m_fAccTime = 0.0f;
        /// <summary>
        /// Roll length in seconds, written by UpdateAccPrizeWithRolling before the coroutine
        /// starts.
        /// </summary>
        private float m_fDuration = 0.0f;
        /// <summary>
        /// True while the bar sits at the shown (from) position or is sliding toward it.
        /// </summary>
        private bool isShow;
        private TweenPosition m_TweenPos;

        private int m_iMinBetRequired;
        /// <summary>
        /// Which side of the minimum the last checked bet was on; starts true.
        /// </summary>
        private bool m_isEnough;
        /// <summary>
        /// Makes the very first CheckMinBetRequired call show a hint whichever side the bet is on.
        /// </summary>
        private bool m_isFirstTime;
        public GameObject m_Jackpot_V;
        public GameObject m_Jackpot_X;
        public GameObject m_Jackpot_Limit;
        public GameObject m_DarkGO;
        public AudioCtrlManager m_audioCtrl;

        [Header("Hint 參數")]
        public AnimationCurve m_HintShowAnimaCurve;//Alpha參數
        public float m_fHintShowDuration;
        private float m_fAlphaTweenAccTime;
        /// <summary>
        /// Set only when a hint opened a hidden bar; any toggle clears it, so a user click during
        /// the fade stops the hint from closing the bar.
        /// </summary>
        private bool isNeedReturnNonShow;
        private bool isTweenAlphaStop;

        /// <summary>
        /// Kept so a new roll can stop the running one before both write the same labels.
        /// </summary>
        Coroutine m_CountingCoroutine;
        /// <summary>
        /// Kept so a new hint can stop an unfinished fade.
        /// </summary>
        Coroutine m_MinBetHintCoroutine;

        /// <summary>
        /// Shown state starts true, so the first toggle hides the bar.
        /// </summary>
        void Awake()
        {
            _Instance = this;

            //初始化資料
            m_GrandData = new AccJpData();
            m_GrandData.startPrice = 0;
            m_GrandData.endPrice = 0;

            m_MajorData = new AccJpData();
            m_MajorData.startPrice = 0;
            m_MajorData.endPrice = 0;

            m_MinorData = new AccJpData();
            m_MinorData.startPrice = 0;
            m_MinorData.endPrice = 0;

            //JP TopBar 按鈕Tween邏輯
            isShow = true;
            isNeedReturnNonShow = false;
            // The tween on this object supplies both positions used by the toggle and the Forced
            // methods.
            m_TweenPos = this.GetComponent<TweenPosition>();

            m_fAlphaTweenAccTime = 0f;
            isTweenAlphaStop = false;

            m_CountingCoroutine = null;

            //MinBet
            m_isFirstTime = true;
            m_isEnough = true;
        }
        public void Start()
        {
            SetMultiLangJackpotLabelSize();
        }
        //---------update Jackpot---------------
        public void UpdateAccPrize(double _grand, double _major, double _minor)
        {
            // All three zero means no jackpot data; the object is destroyed, but the assignments
            // below still run this frame.
            if (_grand == 0 && _major == 0 && _minor == 0)
            {
                Debug.Log("[MultiJPTopBar] Can not get accumulative Multi-JP prize.", Debug.PrintLevel.all);
                Destroy(this.gameObject);
            }

            // Start and end are set equal, so the data matches what the labels show until the next
            // roll.
            m_GrandData.startPrice = _grand;
            m_MajorData.startPrice = _major;
            m_MinorData.startPrice = _minor;

            m_GrandData.endPrice = _grand;
            m_MajorData.endPrice = _major;
            m_MinorData.endPrice = _minor;

            // N0 rounds to whole numbers with group separators, e.g. 1234567.6 shows as 1,234,568
            // under an English culture.
            m_GrandPriceLabel.text = _grand.ToString("N0");
            m_MajorPriceLabel.text = _major.ToString("N0");
            m_MinorPriceLabel.text = _minor.ToString("N0");
        }
        /// <summary>
        /// 更新上排累積獎金數字
        /// </summary>
        /// <param name="_grand">Grand獎項的將被更新的數值</param>
        /// <param name="_major">Major獎項的將被更新的數值</param>
        /// <param name="_minor">Minor獎項的將被更新的數值</param>
        /// <param name="_duration">累積秒數</param>
        public void UpdateAccPrizeWithRolling(double _grand, double _major, double _minor, float _duration)
        {
            m_GrandData.endPrice = _grand;
            m_MajorData.endPrice = _major;
            m_MinorData.endPrice = _minor;

            // Shared with the coroutine, so a call during a roll also changes the length of the
            // replacement roll.
            m_fDuration = _duration;

            if (m_CountingCoroutine != null)
            {
                // The stopped roll leaves its last intermediate value on the labels, and the new
                // roll parses that as its start.
                StopCoroutine(m_CountingCoroutine);
            }
            m_CountingCoroutine = StartCoroutine(UpdateRollingPrize());
        }


        /// <summary>
        /// Start values are parsed back from the labels, so an interrupted roll continues from what
        /// is shown. The "N0" text carries group separators, which Parse accepts under the same
        /// culture. Lerp works in float, so large values lose precision mid-roll; the final
        /// assignment writes the exact end values. A zero duration divides by zero on the first
        /// pass.
        /// </summary>
        IEnumerator UpdateRollingPrize()
        {
            m_fAccTime = 0;
            m_GrandData.startPrice = double.Parse(m_GrandPriceLabel.text);
            m_MajorData.startPrice = double.Parse(m_MajorPriceLabel.text);
            m_MinorData.startPrice = double.Parse(m_MinorPriceLabel.text);

            // Example: start 1,000, end 2,000, duration 2; at 0.5 seconds the fraction is 0.25 and
            // the label shows 1,250.
            while (m_fAccTime <= m_fDuration)
            {
                double _grandNum = Mathf.Lerp((float)m_GrandData.startPrice, (float)m_GrandData.endPrice, m_fAccTime / m_fDuration);
                double _majorNum = Mathf.Lerp((float)m_MajorData.startPrice, (float)m_MajorData.endPrice, m_fAccTime / m_fDuration);
                double _minorNum = Mathf.Lerp((float)m_MinorData.startPrice, (float)m_MinorData.endPrice, m_fAccTime / m_fDuration);

                m_GrandPriceLabel.text = _grandNum.ToString("N0");
                m_MajorPriceLabel.text = _majorNum.ToString("N0");
                m_MinorPriceLabel.text = _minorNum.ToString("N0");

                m_fAccTime += Time.deltaTime;
                // Waits one frame per step, so deltaTime advances the roll at frame rate.
                yield return new WaitForEndOfFrame();
            }

            // Runs after the loop exits; a roll stopped by a newer call never reaches these lines.
            m_GrandData.startPrice = m_GrandData.endPrice;
            m_MajorData.startPrice = m_MajorData.endPrice;
            m_MinorData.startPrice = m_MinorData.endPrice;

            m_GrandPriceLabel.text = m_GrandData.endPrice.ToString("N0");
            m_MajorPriceLabel.text = m_MajorData.endPrice.ToString("N0");
            m_MinorPriceLabel.text = m_MinorData.endPrice.ToString("N0");
        }
        //----------------------------

        public void OnClickToggleJP()
        {
            // PlayForward slides toward the hidden position and turns the arrow; PlayReverse
            // brings both back.
            if (isShow)
            {
                m_TweenPos.PlayForward();
                m_trButtonArrow.PlayForward();
            }
            else
            {
                m_TweenPos.PlayReverse();
                m_trButtonArrow.PlayReverse();
            }
            isNeedReturnNonShow = false;
            isShow = !isShow;
        }
        public void ForcedShow()
        {
            // Hides the switch tab and snaps to the shown position without tweening and without
            // touching isShow.
            m_SwitchGO.SetActive(false);
            this.transform.localPosition = m_TweenPos.from;
        }
        public void ForcedClose()
        {
            // Same as ForcedShow but snaps to the hidden position.
            m_SwitchGO.SetActive(false);
            this.transform.localPosition = m_TweenPos.to;
        }
        /// <summary>
        /// Snaps to the hidden position and slides back in only when the bar should be shown; the
        /// switch tab reappears after 1.5 seconds.
        /// </summary>
        public void ForcedShowFinish()
        {
            this.transform.localPosition = m_TweenPos.to;
            if (isShow)
            {
                m_TweenPos.PlayReverse();
            }

            StartCoroutine(OpenSwitchTag());
        }
        private IEnumerator OpenSwitchTag()
        {
            yield return new WaitForSeconds(1.5f);

            m_SwitchGO.SetActive(true);
        }
        private void SetMultiLangJackpotLabelSize()
        {
            // English, Thai and any other language use 0.35; both Chinese variants use 0.45 and
            // Japanese 0.3.
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    ToggleBtnLabel.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
                    break;
                case LanguageCtrl.LanguageType.CHINESE_T:
                    ToggleBtnLabel.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
                    break;
                case LanguageCtrl.LanguageType.CHINESE_S:
                    ToggleBtnLabel.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
                    break;
                case LanguageCtrl.LanguageType.JP:
                    ToggleBtnLabel.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
                    break;
                case LanguageCtrl.LanguageType.TH:
                    ToggleBtnLabel.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
                    break;
                default:
                    ToggleBtnLabel.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
                    break;
            }
        }

        public void SetMinBetRequired(int _iMinBet)
        {
            // Clears the V and X hints and the dark overlay; the limit hint is cleared only when
            // the next hint starts.
            SetAlphaAll(m_Jackpot_V, 0f);
            SetAlphaAll(m_Jackpot_X, 0f);
            m_DarkGO.SetActive(false);

            // The first-time flag is not reset here, so after the first check a new minimum shows
            // a hint only when the bet changes side.
            m_iMinBetRequired = _iMinBet;
        }
        /// <summary>
        /// A hint plays only on the first check or when the bet crosses the minimum in either
        /// direction, so repeated spins at the same side stay quiet.
        /// </summary>
        public void CheckMinBetRequired(int _iTotalBet)
        {
            // Example: minimum 1,000 and bets 500, 1,500, 2,000 give an X hint, then a V hint,
            // then nothing.
            if (_iTotalBet >= m_iMinBetRequired)//可參與JPB
            {
                if (m_isFirstTime || !m_isEnough)
                {
                    if (m_MinBetHintCoroutine != null)
                    {
                        StopCoroutine(m_MinBetHintCoroutine);
                    }
                    m_MinBetHintCoroutine = StartCoroutine(ShowMinBetRequireHint(true));
                }
                m_isEnough = true;
            }
            else//不可參與JPB
            {
                if (m_isFirstTime || m_isEnough)
                {
                    if (m_MinBetHintCoroutine != null)
                    {
                        StopCoroutine(m_MinBetHintCoroutine);
                    }
                    m_MinBetHintCoroutine = StartCoroutine(ShowMinBetRequireHint(false));
                }
                m_isEnough = false;
            }

            // Cleared after either branch, so only the first call can show a hint without a side
            // change.
            m_isFirstTime = false;
        }

        /// <summary>
        /// A hidden bar is opened for the hint and closed again 1 second after the fade. Enough bet
        /// without jackpot eligibility shows the limit hint and dims like a too-small bet.
        /// </summary>
        IEnumerator ShowMinBetRequireHint(bool _isEnough)
        {
            // The flag is set after the toggle because OnClickToggleJP clears it.
            if (!isShow)
            {
                OnClickToggleJP();
                isNeedReturnNonShow = true;
            }
            
            // All three hints are cleared, so only the chosen one fades in even when a previous
            // fade was cut off.
            SetAlphaAll(m_Jackpot_X, 0f);
            SetAlphaAll(m_Jackpot_V, 0f);
            SetAlphaAll(m_Jackpot_Limit, 0f);

            // A bet at or above the minimum still shows the limit hint and the dark overlay when
            // this is false.
            bool _isVipLimit = LobbyMachineJackpotCtrl.Instance.isCanJackpot;
            GameObject _targetGO;
            if (_isEnough)
            {
                if (!_isVipLimit)
                {
                    _targetGO = m_Jackpot_Limit;
                    m_audioCtrl.PlaySound("CloseJP", true, false);
                    m_DarkGO.SetActive(true);
                }
                else
                {
                    _targetGO = m_Jackpot_V;
                    m_audioCtrl.PlaySound("OpenJP", true, false);
                    m_DarkGO.SetActive(false);
                }

            }
            else
            {
                _targetGO = m_Jackpot_X;
                m_audioCtrl.PlaySound("CloseJP", true, false);
                m_DarkGO.SetActive(true);
            }

            // Reset here so a restarted hint fades in from the curve's start.
            m_fAlphaTweenAccTime = 0;

            // Collected once, so children added during the fade are not faded.
            UISprite[] _targetSprites = _targetGO.GetComponentsInChildren<UISprite>();
            UILabel[] _targetLabels = _targetGO.GetComponentsInChildren<UILabel>();

            // Curve is sampled on normalized time 0..1; the last frame may pass 1 slightly.
            while (m_fAlphaTweenAccTime < m_fHintShowDuration)
            {
                m_fAlphaTweenAccTime += Time.deltaTime;
                
				for(int i=0;i<_targetSprites.Length;i++)
				{
					UISprite _sprite = _targetSprites [i];
					_sprite.alpha = m_HintShowAnimaCurve.Evaluate(m_fAlphaTweenAccTime / m_fHintShowDuration);
				}
				for(int i=0;i<_targetLabels.Length;i++)
				{
					UILabel _label = _targetLabels[i];
					_label.alpha = m_HintShowAnimaCurve.Evaluate (m_fAlphaTweenAccTime / m_fHintShowDuration);
				}
               
                yield return new WaitForEndOfFrame();
            }
            // Checked right after the fade, before the one-second wait; the bar is then toggled
            // back to hidden.
            if (isNeedReturnNonShow)
            {
                yield return new WaitForSeconds(1f);
                OnClickToggleJP();
            }
        }
        /// <summary>
        /// GetComponentsInChildren also returns components on the target object itself, so its own
        /// sprite or label is set too.
        /// </summary>
        private void SetAlphaAll(GameObject _targetGO, float _alpha)
        {
            UISprite[] _targetSprites = _targetGO.GetComponentsInChildren<UISprite>();
            UILabel[] _targetLabels = _targetGO.GetComponentsInChildren<UILabel>();

            for (int i = 0; i < _targetSprites.Length; i++)
            {
                UISprite _sprite = _targetSprites[i];
                _sprite.alpha = _alpha;
            }
            for (int i = 0; i < _targetLabels.Length; i++)
            {
                UILabel _label = _targetLabels[i];
                _label.alpha = _alpha;
            }
        }
    }
}
