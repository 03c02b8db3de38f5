/*
 * Runs a bonus round that first respins reels 1–4 to scroll extra wild symbols into place, then
 * spins all reels with a stop delay that depends on how many rounds are left. Server replies come
 * in through GetRequest. INIT reads the spin counts and per-reel symbol strips from "sg_map".
 * PROCESS and END pass the result to the award controller and start the reel spin. DoProcess
 * starts the wild coroutine, and the public callbacks OnPandaWildPlus and OnPandaWildShowFinished
 * then add one wild per reel, rebuild the strips, spin and send the next request. The strip lists
 * live across rounds, and Exit pops the added wilds and restores the original strips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//滿版富貴熊
namespace QUAVATO
{
    /// <summary>
    /// Reels 1 to 4 use list slot wheel-1 in every per-reel array and list here; wheel 0 gets no
    /// strip list.
    /// </summary>
    public class G65_FeverGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager = null;
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl = null;
        [SerializeField]
        private SymbolShowPrefabControllerEx m_SymbolShowCtrl = null;
        [SerializeField]
        private G65_ScatterPrewin m_ScatterPanda = null;

        [Header("RotationInfo")]
        [SerializeField]
        private SlotGameEx.WheelRotateInfo m_SGRotateInfo = null;

        [SerializeField]
        private SlotGameEx.WheelRotateInfo m_ReRotateInfo = null;


        [Header("Wild Plus")]
        [SerializeField]
        private GameObject m_WildBonusObj = null;
        [SerializeField]
        private Animator m_WildBonusAni = null;
        [SerializeField]
        private UILabel m_WildCountLabel = null;

        [Header("Effect")]
        [SerializeField]
        private TweenAlpha m_Background = null;
        [SerializeField]
        private GameObject m_DarkBlock = null;
        [SerializeField]
        private GameObject m_FakeSymbolRoot = null;
        [SerializeField]
        private GameObject m_FakeGrayBGRoot = null;


        [SerializeField]
        private GameObject[] m_WildPandaAry = null;
        [SerializeField]
        private NGUISpriteChange[] m_FakeDownSymbolAry = null;
        [SerializeField]
        private GameObject[] m_FakeWildAry = null;

        [Header("Custom Param")]
        /// <summary>
        /// FG中每回合旋轉到停輪的滯留時間
        /// </summary>
        [SerializeField, Tooltip("FG中每回合旋轉到停輪的滯留時間")]
        private float[] m_RotateTimeAry = null;

        /// <summary>
        /// Last state sent by the server; END makes DelayDoAfterShowAward close the round instead
        /// of continuing.
        /// </summary>
        private SlotGameEx.SpecialGameState m_Status = SlotGameEx.SpecialGameState.NO_SG;
        /// <summary>
        /// Read from "sg_map" keys "0" and "1"; m_CurrentTimes counts rounds still left, so rounds
        /// played is m_TotalTimes - m_CurrentTimes.
        /// </summary>
        private int m_CurrentTimes = 0;
        private int m_TotalTimes = 0;
        /// <summary>
        /// Raised by OnSingleWheelStopped; m_WaitUntilAllStop releases once it reaches 4.
        /// </summary>
        private int m_WheelStopCount = 0;

        /// <summary>
        /// Total count of symbol id 1 (the wild) found on reels 1–4 when the strips were parsed;
        /// the per-wheel value is a quarter of it, truncated.
        /// </summary>
        private int m_WildOriginCount = 0;
        private int m_WildOriginCountPerWheel = 0;
        /// <summary>
        /// Grows by one on each OnPandaWildPlus call, so four per round; dividing by four gives the
        /// wilds added to each reel.
        /// </summary>
        private int m_WildPlusCount = 0;

        /// <summary>
        /// Set in OnSymbolNeedChange once reel 4 has swapped in its last scripted symbol; releases
        /// the coroutine to issue the stops.
        /// </summary>
        private bool m_NeedStop = false;
        private bool m_IsPrewined = false;

        /// <summary>
        /// Value returned by SetWild for the last wheel in ChangeFakeWheelData; added to the stop
        /// delay and used in quick stops.
        /// </summary>
        private float m_SlowStartTime = 0f;

        private SlotGameEx.WinType m_ThisWinType = SlotGameEx.WinType.NO_WIN;

        private SlotGameEx.SymbolInfomation m_WildSymbolInfo = null;

        private List<short[]> m_FakeOriginData = null;
        /// <summary>
        /// For each reel, the number of symbols still to swap in during the scripted respin; it
        /// ends at -1, after which changes are ignored.
        /// </summary>
        private int[] m_ChangeCountAry = new int[4];

        /// <summary>
        /// Per-reel symbol strips; each round appends one wild to every list, and
        /// RemoveFakePlusList pops them again.
        /// </summary>
        private List<DynamicList<SlotGameEx.SymbolInfomation>> m_FakePlusDataList = null;
        /// <summary>
        /// Six symbols per reel for the forced stop: the strip's last three followed by its first
        /// three.
        /// </summary>
        private List<SlotGameEx.SymbolInfomation[]> m_FakeStopInfoList = null;

        private Coroutine m_RotateUpCoroutine = null;

        private WaitUntil m_WaitUntilNeedStop = null;
        private WaitUntil m_WaitUntilAllStop = null;
        private WaitForSeconds m_WaitForRotationDuration = null;
        /// <summary>
        /// Shared 0.21 s pause, used both before the drop effect and between the four pandas.
        /// </summary>
        private WaitForSeconds m_WaitForPandaDelayTime = new WaitForSeconds(0.21f);

        /// <summary>
        /// Base number of scripted symbol swaps per reel before the original and added wilds are
        /// counted.
        /// </summary>
        private const int c_InitCount = 7;
        private const string c_FakeDownTweenKey = "FakeDownTweenKey";

        private AudioSource m_Music = null;
        private bool m_IsMusicLower = false;

        #region Monobehaviour

        private void Awake()
        {
            MainGameHostEx.s_Init += Init;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Init -= Init;

            Exit();

            if (m_FakeOriginData != null)
                m_FakeOriginData.Clear();
            m_FakeOriginData = null;
        }

        #endregion Monobehaviour

        #region SpecialGameBase Method
        /// <summary>
        /// Runs once through the host's init event. It must run before any strip parsing, because
        /// ParseFakeDataAndInit appends to the lists created here. Id 1 is taken as the wild
        /// symbol.
        /// </summary>
        public void Init()
        {
            MainGameHostEx.s_Init -= Init;

            m_WildOriginCount = 0;
            m_FakePlusDataList = new List<DynamicList<SlotGameEx.SymbolInfomation>>();
            m_FakeStopInfoList = new List<SlotGameEx.SymbolInfomation[]>();

            m_WildSymbolInfo = m_WheelCtrl.GetSymbolInfo(1);

            m_WaitUntilAllStop = new WaitUntil(() => m_WheelStopCount >= 4);
            m_WaitUntilNeedStop = new WaitUntil(() => m_NeedStop == true);

            m_WildBonusObj.SetActive(false);

            ObjectReset();
        }

        /// <summary>
        /// Undoes everything a round set up. It detaches the wheel and manager handlers, stops the
        /// coroutine and the drop tween, and fades out the music. It then pops the added wilds and
        /// restores the original strips. The restore is skipped when the host reference is already
        /// gone, as can happen from OnDestroy.
        /// </summary>
        private void Exit()
        {
            m_WheelCtrl.Event_DoCustomNextStop -= OnCustomNextStop;
            m_WheelManager.Event_Finished -= OnWheelsStopComplete;
            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                m_WheelCtrl.WheelAry[i].Event_SymbolChanged -= OnSymbolNeedChange;
                m_WheelCtrl.WheelAry[i].Event_WheelStopped -= OnSingleWheelStopped;
            }

            if (m_RotateUpCoroutine != null)
                StopCoroutine(m_RotateUpCoroutine);

            if (DOTween.IsTweening(c_FakeDownTweenKey))
                DOTween.Kill(c_FakeDownTweenKey);

            StopBGM();
            m_WildBonusObj.SetActive(false);
            RemoveFakePlusList();
            if (MainGameHostEx.MonoRef != null)
                m_WheelCtrl.SetWheelData(m_FakeOriginData);
        }

        /// <summary>
        /// Hides the four overlay sets and moves the fake symbol root back from the -95 drop
        /// applied in DoWildRotate.
        /// </summary>
        private void ObjectReset()
        {
            for (int i = 0; i < 4; i++)
            {
                m_FakeDownSymbolAry[i].gameObject.SetActive(false);
                m_FakeWildAry[i].SetActive(false);
                m_WildPandaAry[i].SetActive(false);
            }

            m_FakeGrayBGRoot.SetActive(false);
            m_FakeSymbolRoot.transform.localPosition = new Vector3(0f, 0f);
        }

        /// <summary>
        /// Resets the wild counter and label, fades the background in, and after 1 s sends the
        /// first request; its reply returns through GetRequest with state INIT.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            m_WheelCtrl.Event_DoCustomNextStop += OnCustomNextStop;
            m_Status = SlotGameEx.SpecialGameState.NO_SG;
            m_WildBonusObj.SetActive(true);
            m_WildPlusCount = 0;
            m_WildCountLabel.text = "+0";
            m_SymbolShowCtrl.HideAllPrefab();

            PlayChangeBGAudio();
            TweenBackground(0.01f, 1.0f);
            DOVirtual.DelayedCall(1.0f, () => SendFeverCommand(null));
        }

        /// <summary>
        /// Rebuilds mid-round state from saved data. With total 10 and current 7, three rounds were
        /// played, so three wilds are appended to each reel and the label reads +12.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            TweenBackground(1.0f, 1.0f);
            JSON msgJson = JsonData.ToJSON("sg_map");

            ParseSpinTimesData(msgJson);
            ShowSpinTimes();

            ParseFakeDataAndInit(msgJson.ToJSON("3"));

            int recoveryCount = m_TotalTimes - m_CurrentTimes;
            for (int i = 0; i < recoveryCount; i++)
                AddWildInFakeData();

            m_WildBonusObj.SetActive(true);
            m_WildPlusCount = recoveryCount * 4;

            m_WildCountLabel.text = "+" + m_WildPlusCount;

            m_WheelCtrl.Event_DoCustomNextStop += OnCustomNextStop;
            FinishRecovery();
        }


        /// <summary>
        /// END is handled like PROCESS so the last result still plays. The stored state is what
        /// later decides whether the round ends, and any other state is ignored.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            m_Status = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_Status)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    RecieveInit(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    RecieveProcess(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.END:
                    RecieveProcess(JsonData);
                    break;
            }
        }

        public override void DoProcess()
        {
            PlayBGM();
            MainGameHostEx.MonoRef.GetAwardController.Reset();
            m_SymbolShowCtrl.HideAllPrefab();
            PlayPandaPlusWild();
        }

        /// <summary>
        /// Adds a 0.8 s pause when there was no win. Invoke looks the method up by name, so a
        /// rename of DelayDoAfterShowAward breaks it silently.
        /// </summary>
        public override void DoAfterShowAward()
        {
            m_WheelCtrl.StopSGSymbolsShowAnimation();

            if (m_ThisWinType == SlotGameEx.WinType.NO_WIN)
            {
                Invoke("DelayDoAfterShowAward", 0.8f);
            }
            else
            {
                DelayDoAfterShowAward();
            }
        }

        private void DelayDoAfterShowAward()
        {
            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                Exit();
                TweenBackground(1f, 0.01f);
                FinishSpecialGame();
            }
            else
            {
                ShowSpinTimes();
                FinishedDoAfterProcess();
            }
        }

        #endregion SpecialGameBase Method

        /// <summary>
        /// Skips parsing when strips already exist, such as after Recovery, so the restored wild
        /// additions are kept.
        /// </summary>
        private void RecieveInit(JSON JsonData)
        {
            JSON msgJson = JsonData.ToJSON("sg_map");

            ParseSpinTimesData(msgJson);

            if (m_FakeOriginData == null)
                ParseFakeDataAndInit(msgJson.ToJSON("3"));

            FinishEnterGameOpening();
        }

        /// <summary>
        /// Key "2" of "sg_map" holds the reel result. Scatters on it queue a retrigger request in
        /// PROCESS state, which is handed to the award controller along with the win data.
        /// </summary>
        private void RecieveProcess(JSON JsonData)
        {
            JSON msgJson = JsonData.ToJSON("sg_map");

            ParseSpinTimesData(msgJson);

            double TotalWinScore = JsonData.ToInt64("total_win_amount");
            double ThisWinScore = JsonData.ToInt64("this_win_amount");

            int wintype = JsonData.ToInt("win_type");
            m_ThisWinType = (SlotGameEx.WinType)wintype;

            SlotGameEx.WheelBlockResultArgs resultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(msgJson.ToJSON("2"));
            List<SlotGameEx.WheelBlockResultArgs> ResultArgsList = new List<SlotGameEx.WheelBlockResultArgs>();
            ResultArgsList.Add(resultArgs);

            m_ScatterPanda.CheckScatterPandaShow(resultArgs, m_ThisWinType);

            SlotGameEx.GameStatusArgs ToRetrigger = null;
            if (resultArgs.ScatterAry != null && resultArgs.ScatterAry.Count > 0)
            {
                ToRetrigger = new SlotGameEx.GameStatusArgs();
                ToRetrigger.SpecialGameID = SpecialGameID;
                ToRetrigger.SGState = SlotGameEx.SpecialGameState.PROCESS;
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(ToRetrigger);
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRetrigger(true);
            }

            MainGameHostEx.MonoRef.GetAwardController.Init(ThisWinScore, TotalWinScore, m_ThisWinType, ResultArgsList, ToRetrigger, 2f);

            //播轉輪美術效果
            m_WheelManager.SpinRequest(resultArgs);
        }

        /// <summary>
        /// Keeps every present key in the original data for later restoring, but only wheels 1 and
        /// up get strip, stop and fake-down entries, at slot i-1.
        /// </summary>
        private void ParseFakeDataAndInit(JSON JsonData)
        {
            m_FakeOriginData = new List<short[]>();
            int index = 0;
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                string key = "" + i;
                if (JsonData.fields.ContainsKey(key))
                {
                    short[] wheel = JsonData.ToArray<short>(key);
                    m_FakeOriginData.Add(wheel);

                    index = i - 1;
                    if (index >= 0)
                    {
                        InitPlusList(index);
                        InitStopList(index);
                        InitFakeDownSymbol(index);
                    }
                }
            }

            m_WheelCtrl.SetWheelData(m_FakeOriginData);
        }

        private void ParseFakeWheelData(JSON SgJsonData)
        {
            JSON wheelJSonData = SgJsonData.ToJSON("3");
            List<short[]> WheelCustomData = new List<short[]>();

            for (int i = 0, count = wheelJSonData.fields.Count; i < count; i++)
            {
                string wKey = "" + i;
                if (wheelJSonData.fields.ContainsKey(wKey))
                {
                    short[] data = wheelJSonData.ToArray<short>(wKey);
                    WheelCustomData.Add(data);
                }
            }

            m_WheelCtrl.SetWheelData(WheelCustomData);
        }

        /// <summary>
        /// Handlers left from the scripted respin are detached first. Event_Finished is removed
        /// before it is added so it is never attached twice.
        /// </summary>
        private void WheelSpin()
        {
            TweenBGMHigher();
            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                m_WheelCtrl.WheelAry[i].Event_SymbolChanged -= OnSymbolNeedChange;
                m_WheelCtrl.WheelAry[i].Event_WheelStopped -= OnSingleWheelStopped;
            }

            m_WheelManager.Event_Finished -= OnWheelsStopComplete;
            m_WheelManager.Event_Finished += OnWheelsStopComplete;

            // Indexes the delay table by rounds already played: total 10, current 7 gives index 2.
            // The value is clamped into the table's range.
            int RotateTimeIndex = m_TotalTimes-m_CurrentTimes-1;
            if (RotateTimeIndex < 0)
                RotateTimeIndex = 0;
            else if (RotateTimeIndex >= m_RotateTimeAry.Length)
                RotateTimeIndex = m_RotateTimeAry.Length - 1;

            m_SGRotateInfo.ReadyToStopDelayTime = m_RotateTimeAry[RotateTimeIndex] + m_SlowStartTime;

            m_WheelManager.Spin(m_SGRotateInfo);

            ShowSpinTimes();
        }

        /// <summary>
        /// One-shot: detaches itself so a later manager spin does not report to the award step
        /// twice.
        /// </summary>
        private void OnWheelsStopComplete()
        {
            m_WheelManager.Event_Finished -= OnWheelsStopComplete;
            FinishedToShowAward();
        }

        private void ParseSpinTimesData(JSON mapJson)
        {
            m_CurrentTimes = mapJson.ToInt("0");
            m_TotalTimes = mapJson.ToInt("1");
        }

        /// <summary>
        /// Shows the current round number: total 10 with current 10 left displays 1 of 10.
        /// </summary>
        private void ShowSpinTimes()
        {
            SetFreeGameBar(m_TotalTimes - m_CurrentTimes + 1, m_TotalTimes);
        }

        private void TweenBackground(float StartAlpha, float EndAlpha)
        {
            m_Background.enabled = true;
            m_Background.from = StartAlpha;
            m_Background.to = EndAlpha;
            m_Background.PlayForward();
        }

        /// <summary>
        /// Public so the tween's finish callback can switch the tween off again.
        /// </summary>
        public void OnTweenBackgroundFinished()
        {
            m_Background.enabled = false;
        }

        private void PlayPandaPlusWild()
        {
            m_RotateUpCoroutine = StartCoroutine(DoWildRotate());
        }

        /// <summary>
        /// Each reel's swap count is 7 plus its original wilds. Once more than 16 wilds have been
        /// added, it also gets one extra per four beyond that: plus 24 with one original wild per
        /// reel gives 7+1+2 = 10. The coroutine then respins reels 1–4 and waits for reel 4 to
        /// finish swapping. It stops every reel on its stop list and waits for all four to stop.
        /// After that it drops the fake symbols and shows the four pandas 0.21 s apart. The round
        /// continues only when OnPandaWildShowFinished is called.
        /// </summary>
        private IEnumerator DoWildRotate()
        {
            m_DarkBlock.SetActive(true);
            TweenBGMLower();
            for (int i = 0; i < 4; i++)
            {
                if (m_WildPlusCount > 16)
                {
                    m_ChangeCountAry[i] = c_InitCount + m_WildOriginCountPerWheel + (int)(m_WildPlusCount * .25f - 4);
                }
                else
                {
                    m_ChangeCountAry[i] = c_InitCount + m_WildOriginCountPerWheel;
                }
            }

            m_WheelStopCount = 0;
            m_NeedStop = false;

            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                m_WheelCtrl.WheelAry[i].Event_SymbolChanged += OnSymbolNeedChange;
                m_WheelCtrl.WheelAry[i].Event_WheelStopped += OnSingleWheelStopped;
                m_WheelCtrl.WheelAry[i].Spin(m_ReRotateInfo);
            }

            PlayRotateUpAudio();

            // Only reel 4 sets the flag, so all reels are stopped together when it runs out of
            // swaps.
            yield return m_WaitUntilNeedStop;
            Debug.Log("<color='#b5d87b'>(KILL) Wheel Stop !</color>", Debug.PrintLevel.all);
            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                // The strip tail has just grown, so the first three stop symbols are refreshed
                // before each stop.
                SetStopList(i - 1);
                m_WheelCtrl.WheelAry[i].Stop(m_FakeStopInfoList[i - 1]);
            }

            yield return m_WaitUntilAllStop;

            yield return m_WaitForPandaDelayTime;
            m_DarkBlock.SetActive(false);
            m_FakeGrayBGRoot.SetActive(true);

            for (int i = 0; i < 4; i++)
                m_FakeDownSymbolAry[i].gameObject.SetActive(true);

            m_FakeSymbolRoot.transform.DOLocalMoveY(-95f, 0.35f).SetEase(Ease.OutExpo).SetId(c_FakeDownTweenKey);

            for (int i = 0; i < 4; i++)
            {
                m_WildPandaAry[i].SetActive(true);
                PlayPandaApearAudio();
                yield return m_WaitForPandaDelayTime;
            }
        }

        /// <summary>
        /// Order matters: the wild must be in the lists before they are pushed to the wheels, and
        /// overlays are reset before the real spin and the next request.
        /// </summary>
        private void FinishPandaPlusWild()
        {
            AddWildInFakeData();
            ChangeFakeWheelData();
            ObjectReset();
            WheelSpin();
            SendFeverCommand(null);
        }

        /// <summary>
        /// Wheels 1 and up take their grown strip, with the mapping offset set to Count-4. Every
        /// wheel, wheel 0 included, gets a wild count of rounds played plus original per-wheel
        /// wilds, e.g. plus 8 with one original gives 3.
        /// </summary>
        private void ChangeFakeWheelData()
        {
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                if (i > 0)
                {
                    m_WheelCtrl.WheelAry[i].SetFakeWheelSymbolAry(m_FakePlusDataList[i - 1].ToArray());
                    m_WheelCtrl.WheelAry[i].ChangeAllMappingNode(m_FakePlusDataList[i - 1].Count - 4);
                }
                m_SlowStartTime = ((G65_WheelEx)m_WheelCtrl.WheelAry[i]).SetWild((int)(m_WildPlusCount * .25f + m_WildOriginCountPerWheel));
            }
        }

        /// <summary>
        /// Without quick stop, every wheel stops with no extra offset. With quick stop, a prewin
        /// wheel stops at once and sets m_IsPrewined, so later wheels stop one gap early. Otherwise
        /// the slow-start time minus the gap is used.
        /// </summary>
        private void OnCustomNextStop(int WheelIndex, bool IsDoQuickStop, bool IsWheelHavePrewin)
        {
            if (IsDoQuickStop)
            {
                float DelayTime = m_SlowStartTime - m_ReRotateInfo.WheelStopGapTime;

                if (IsWheelHavePrewin)
                {
                    m_IsPrewined = true;
                    m_WheelCtrl.DoWheelsStop(0f);
                }
                else
                {
                    if (m_IsPrewined)
                    {
                        m_WheelCtrl.DoWheelsStop(-m_SGRotateInfo.WheelStopGapTime);
                    }
                    else
                    {
                        m_WheelCtrl.DoWheelsStop(m_SlowStartTime - m_SGRotateInfo.WheelStopGapTime);
                    }
                }
            }
            else
            {
                m_WheelCtrl.DoWheelsStop(0f);
            }
        }

        /// <summary>
        /// Each recycled symbol on reel w takes strip entry Count-4-remaining, so the swaps walk
        /// toward the tail. With Count 12 and 8 remaining the first swap uses index 0, and the
        /// last, at 0 remaining, uses index 8.
        /// </summary>
        private void OnSymbolNeedChange(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj)
        {
            int index = WheelIndex - 1;
            if (m_ChangeCountAry[index] == 0 && WheelIndex == 4)
            {
                m_NeedStop = true;
            }
            if (m_ChangeCountAry[index] == -1)
            {
                return;
            }

            DynamicList<SlotGameEx.SymbolInfomation> targetPlus = m_FakePlusDataList[index];
            int target = targetPlus.Count - 4 - m_ChangeCountAry[index];
            SymbolObj.ChangeSymbol(targetPlus[target]);
            m_ChangeCountAry[index]--;
        }

        /// <summary>
        /// Detaches itself, so each reel counts only once per respin toward the four needed.
        /// </summary>
        private void OnSingleWheelStopped(int WheelIndex, SymbolEx[] SortedSym)
        {
            m_WheelCtrl.WheelAry[WheelIndex].Event_WheelStopped -= OnSingleWheelStopped;
            m_WheelStopCount++;
        }

        /// <summary>
        /// Sorted slot 4 shows the new wild and slot 5 the strip's first symbol. One call per reel
        /// adds one to the shown total.
        /// </summary>
        public void OnPandaWildPlus(int WheelIndex)
        {
            m_FakeWildAry[WheelIndex - 1].SetActive(true);

            SymbolEx wild = m_WheelCtrl.WheelAry[WheelIndex].GetSymbolBySortedIndex(4);
            wild.ChangeSymbol(m_WildSymbolInfo);

            SymbolEx origin = m_WheelCtrl.WheelAry[WheelIndex].GetSymbolBySortedIndex(5);
            origin.ChangeSymbol(m_FakePlusDataList[WheelIndex - 1][0]);

            m_WildPlusCount++;
            m_WildCountLabel.text = "+" + m_WildPlusCount;
            m_WildBonusAni.Play("PasteWildCount", 0, 0f);
            PlayPandaWildAudio();
        }

        public void OnPandaWildShowFinished()
        {
            Debug.Log("<color='#ffafc1'>(KILL) OnPandaWildShowFinished()</color>", Debug.PrintLevel.all);
            FinishPandaPlusWild();
        }

        /// <summary>
        /// The per-wheel wild count is recomputed on each call, so its final value reflects all
        /// reels: six wilds in total gives 1.
        /// </summary>
        private void InitPlusList(int Index)
        {
            DynamicList<SlotGameEx.SymbolInfomation> plusList = new DynamicList<SlotGameEx.SymbolInfomation>();
            for (int i = 0; i < m_FakeOriginData[Index + 1].Length; i++)
            {
                short itemIndex = m_FakeOriginData[Index + 1][i];
                plusList.Add(m_WheelCtrl.GetSymbolInfo(itemIndex));
                if (itemIndex == 1)
                    m_WildOriginCount++;
            }

            m_FakePlusDataList.Add(plusList);
            m_WildOriginCountPerWheel = (int)(m_WildOriginCount * .25f);
        }

        /// <summary>
        /// The stop layout is the strip's last three symbols above its first three.
        /// </summary>
        private void InitStopList(int Index)
        {
            m_FakeStopInfoList.Add(new SlotGameEx.SymbolInfomation[6]);

            int count = m_FakePlusDataList[Index].Count;
            m_FakeStopInfoList[Index][0] = m_FakePlusDataList[Index][count - 3];
            m_FakeStopInfoList[Index][1] = m_FakePlusDataList[Index][count - 2];
            m_FakeStopInfoList[Index][2] = m_FakePlusDataList[Index][count - 1];
            m_FakeStopInfoList[Index][3] = m_FakePlusDataList[Index][0];
            m_FakeStopInfoList[Index][4] = m_FakePlusDataList[Index][1];
            m_FakeStopInfoList[Index][5] = m_FakePlusDataList[Index][2];
        }

        private void InitFakeDownSymbol(int Index)
        {
            m_FakeDownSymbolAry[Index].ChangeSprite(m_FakePlusDataList[Index][0].SpriteIndex);
        }

        /// <summary>
        /// Only the top three are refreshed; the lower three stay the strip's first symbols.
        /// </summary>
        private void SetStopList(int Index)
        {
            int count = m_FakePlusDataList[Index].Count;
            m_FakeStopInfoList[Index][0] = m_FakePlusDataList[Index][count - 3];
            m_FakeStopInfoList[Index][1] = m_FakePlusDataList[Index][count - 2];
            m_FakeStopInfoList[Index][2] = m_FakePlusDataList[Index][count - 1];
        }

        /// <summary>
        /// Adds one wild at the end of each of the four reel strips.
        /// </summary>
        private void AddWildInFakeData()
        {
            for (int i = 0; i < 4; i++)
                m_FakePlusDataList[i].Add(m_WildSymbolInfo);
        }

        private void ResetWaitForStopTime(int Count)
        {
            m_WaitForRotationDuration = new WaitForSeconds(m_ReRotateInfo.WheelRotateSpeed * Time.fixedDeltaTime * (Count - .5f));
        }

        /// <summary>
        /// Pops one wild per played round from each reel, e.g. plus 12 gives three pops, returning
        /// the strips to their parsed length.
        /// </summary>
        private void RemoveFakePlusList()
        {
            int RemoveCount = (int)(m_WildPlusCount * .25f);

            for (int i = 0; i < RemoveCount; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    m_FakePlusDataList[j].Pop();
                }
            }
        }

        /// <summary>
        /// The loop starts, and the bingo-show handler is attached, only while no music is playing.
        /// The lowered flag is cleared on every call.
        /// </summary>
        private void PlayBGM()
        {
            m_IsMusicLower = false;
            if(m_Music == null)
            {
                AwardControllerEx.s_StartShowBingoEvent += TweenBGMLowerWhenAudio;
                m_Music = SlotAudioManager.Instance.PlayLoop("free_BGM");
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }

        }

        /// <summary>
        /// m_Music is cleared only in the fade's completion callback, after the source has been
        /// stopped.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLowerWhenAudio;
            if(m_Music != null&&SlotAudioManager.Instance !=null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1f, 0.01f, 0.5f, ()=> { SlotAudioManager.Instance.Stop(m_Music); m_Music = null; });
            }

        }

        private void SetBGMLower()
        {
            if(m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        /// <summary>
        /// Fades the loop down while the reels respin; TweenBGMHigher brings it back before the
        /// real spin.
        /// </summary>
        private void TweenBGMLower()
        {
            m_IsMusicLower = true;
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1f, 0.15f, 0.5f, null);
        }

        /// <summary>
        /// Mutes the loop while the award shows its bingo event.
        /// </summary>
        private void TweenBGMLowerWhenAudio()
        {
            m_IsMusicLower = true;
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1f, 0f, 0.5f, null);
        }

        /// <summary>
        /// Fades back up only when a lowering call set the flag, starting from the current volume.
        /// </summary>
        private void TweenBGMHigher()
        {
            if (m_IsMusicLower) SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, 0.5f,null);
            m_IsMusicLower = false;
        }

        private void PlayChangeBGAudio()
        {
            SlotAudioManager.Instance.PlayOnce("free_changesceen");
        }

        private void PlayRotateUpAudio()
        {
            SlotAudioManager.Instance.PlayOnce("free_resetreel");
        }

        private void PlayPandaApearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("free_pandaappear");
        }

        private void PlayPandaWildAudio()
        {
            SlotAudioManager.Instance.PlayOnce("free_pandawild");
        }
    }
}
