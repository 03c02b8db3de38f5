using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    /// <summary>
    /// 第87關 Respin特殊遊戲
    /// </summary>
    public class G87_RespinGame : SpecialGameBase
    {
        #region 此遊戲特化的參數
        /// <summary>Controller: 盤面控制器</summary>
        [Header("Controller")]
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl = null;

        /// <summary>Controller: 贏分控制器</summary>
        [SerializeField]
        private AwardControllerEx m_AwardCtrl = null;

        /// <summary>Show: Respin板子</summary>
        [Header("Show")]
        [SerializeField]
        private G87_BoardCtrl m_RespinBoard = null;

        /// <summary>Show: 鎖定畫面Spine</summary>
        [SerializeField]
        private SpineAnimationCtrl m_LockSpine = null;

        /// <summary>Show: 鎖定畫面黑遮罩動畫</summary>
        [SerializeField]
        private UGUI_TweenAlpha m_LockTweenAlpha = null;

        /// <summary>遊戲進行狀態(Server回傳值)</summary>
        private SlotGameEx.SpecialGameState m_SGStatus;
        /// <summary>本次xx轉盤轉動次數</summary>
        private int m_CurrentSpinTimes;
        /// <summary>累計xx轉盤轉動次數</summary>
        private int m_TotalSpinTimes;
        /// <summary>總贏分</summary>
        private double m_TotalWinValue;
        /// <summary>贏分等級</summary>
        private WinType m_WinType;

        /// <summary>存放假盤面資料</summary>
        private List<short[]> m_FakeWheelDataAry = null;
        /// <summary>出star開始滾動時，提早顯示中獎表演</summary>
        private short[] m_FirstWheelResultAry;
        private int m_RotateCount;

        private bool m_IsRespinShowEnd;

        private WaitForSeconds m_WaitForFewSeconds = null;
        private WaitForSeconds m_WaitForShowRespinStart = null;
        private WaitForSeconds m_WaitForLockAppearEnd = null;
        private WaitUntil m_WaitUntilRespinShowEnd = null;
        private WaitForSeconds m_WaitForWheelNextStop = null;

        private const string c_DelayProcessTweenKey = "G87_RespinDelayTweenKey";
        #endregion

        #region 配音
        /// <summary>主背景音</summary>
        private AudioSource m_Music = null;
        /// <summary>主背景音目前是否被降Volume中</summary>
        private bool m_IsMusicLower = false;
        #endregion

        #region Initial
        private void Awake()
        {
            m_RespinBoard.Event_AppearComplete += OnRespinBoardComplete;
            m_RespinBoard.Event_HideComplete += OnEndShowComplete;

            m_LockTweenAlpha.SetAlpha(0f);
            m_LockSpine.gameObject.SetActive(false);
        }
        #endregion

        private void OnDestroy()
        {
            StopAllCoroutines();
            DOTween.Kill(c_DelayProcessTweenKey);

            m_RespinBoard.Event_AppearComplete -= OnRespinBoardComplete;
            m_RespinBoard.Event_HideComplete -= OnEndShowComplete;

            for (int WheelIndx=0; WheelIndx< m_WheelCtrl.WheelAmount; WheelIndx++)
            {
                m_WheelCtrl.WheelAry[WheelIndx].Event_WheelStopped -= OnWheelStopped;
            }

            m_WaitForFewSeconds = null;
            m_WaitForShowRespinStart= null;
            m_WaitForLockAppearEnd= null;
            m_WaitUntilRespinShowEnd= null;
            m_WaitForWheelNextStop = null;
        }

        #region EnterGameOpening
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            InitSetting();
            SendFeverCommand();
        }
        #endregion

        //Recovery流程
        #region Recovery
        public override void Recovery(JSON JsonData)
        {
            InitSetting();
            m_SGStatus = SpecialGameState.RECOVERY;
            ReceiveRecoveryData(JsonData);
            BeginnerShow();
        }
        #endregion

        /// <summary>
        /// 初始設定
        /// </summary>
        private void InitSetting()
        {
            IsExecuting = true;
            SlotGDK.Instance.Event_ActiveStopBtn(false);
            m_WheelCtrl.CanQuickStop = false;
        }

        /// <summary>
        /// 流程下一步(第一次轉)
        /// </summary>
        public override void DoProcess()
        {
            //強制背景音樂開啟 (修改BGM時記得修改下面的Tween音量!!!)
            PlayBGM();
            //Spin_轉第一次
            WheelSpin();
        }

        #region DoAfter
        public override void DoAfterShowAward()
        {
            //設定S.G贏分面板秒數
            for (int WheelIndx = 0; WheelIndx < m_WheelCtrl.WheelAmount; WheelIndx++)
            {
                m_WheelCtrl.WheelAry[WheelIndx].Event_WheelStopped -= OnWheelStopped;
            }
            m_WheelCtrl.CanQuickStop = true;

            if (m_WinType == WinType.NO)
            {
                //1.5秒後完成
                DOVirtual.DelayedCall(1.5f, FinishSG).SetId(c_DelayProcessTweenKey);
            }
            else if ((int)m_WinType <= (int)WinType.BigWin)
            {
                //1秒後完成
                DOVirtual.DelayedCall(1f, FinishSG).SetId(c_DelayProcessTweenKey);
            }
            else
            {
                FinishSG();
            }
        }

        private void FinishSG()
        {
            G87_GameManager.Instance.WildManager.ClearAll();
            m_WheelCtrl.SetWheelData(m_FakeWheelDataAry);

            StopBGM();

            SlotGDK.Instance.Event_ActiveStopBtn(true);

            FinishSpecialGame();
        }
        #endregion
        #region Request

        public override void GetRequest(JSON JsonData)
        {
            m_SGStatus = (SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_SGStatus)
            {
                case SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SpecialGameState.PROCESS:
                case SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }

        /// <summary>
        /// 接收初始資料
        /// </summary>
        /// <param name="JsonData"></param>
        private void ReceiveInitData(JSON JsonData)
        {
            JSON SGJson = JsonData.ToJSON("sg_map");

            //鎖定Wild資料
            G87_GameManager.Instance.WildManager.ParseLockData(SGJson.ToJSON("4"));

            //假盤面資料
            ParseFakeWheelData(SGJson);
            m_WheelCtrl.SetWheelData(m_FakeWheelDataAry);

            //開始演出
            BeginnerShow();
        }

        /// <summary>
        /// 接收Recovery資料
        /// </summary>
        /// <param name="JsonData"></param>
        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON SGJson = JsonData.ToJSON("sg_map");

            //鎖定Wild資料
            G87_GameManager.Instance.WildManager.ParseLockData(SGJson.ToJSON("4"));

            //假盤面資料
            G87_GameManager.Instance.WildManager.LockRespinWilds();
            ParseFakeWheelData(SGJson);
            m_WheelCtrl.SetWheelData(m_FakeWheelDataAry);
        }

        /// <summary>
        /// 接收進行中的回傳資料
        /// </summary>
        private void ReceiveProcessData(JSON JsonData)
        {
            JSON SGJson = JsonData.ToJSON("sg_map");

            //鎖定Wild資料
            G87_GameManager.Instance.WildManager.ParseLockData(SGJson.ToJSON("4"));

            //當前盤面資料
            WheelBlockResultArgs WheelBlockResult = MainGameHostEx.MonoRef.
                ParseWheelResultData(SGJson.ToJSON("2"));

            if (m_SGStatus == SpecialGameState.END)//最後一結果特別處理
            {
                //假盤面資料
                ParseFakeWheelData(SGJson);

                //贏分結果
                double ThisWinValue = JsonData.ToDouble("this_win_amount");
                m_TotalWinValue = JsonData.ToDouble("total_win_amount");
                m_WinType = (WinType)JsonData.ToInt("win_type");

                //顯示贏分
                List<WheelBlockResultArgs> wheelResultList = new List<WheelBlockResultArgs>();
                wheelResultList.Add(WheelBlockResult);
                m_AwardCtrl.Init(ThisWinValue, m_TotalWinValue, m_WinType, wheelResultList, null);

                m_FirstWheelResultAry = WheelBlockResult.ResultAry[0];
            }

            StartCoroutine(GetRequest(WheelBlockResult.ResultAry));
        }

        /// <summary>
        /// 解析假盤面資料
        /// </summary>
        /// <param name="SgJsonData"></param>
        private void ParseFakeWheelData(JSON SgJsonData)
        {
            JSON FakeWheelAry = SgJsonData.ToJSON("3");
            if (m_FakeWheelDataAry == null)
            {
                m_FakeWheelDataAry = new List<short[]>();
            }
            m_FakeWheelDataAry.Clear();

            for (int i = 0, count = FakeWheelAry.fields.Count; i < count; i++)
            {
                string key = string.Empty + i;
                if (FakeWheelAry.fields.ContainsKey(key))
                {
                    short[] FakeWheelResult = FakeWheelAry.ToArray<short>(key);
                    m_FakeWheelDataAry.Add(FakeWheelResult);
                }
            }
        }
        #endregion

        /// <summary>
        /// 開始演出
        /// </summary>
        private void BeginnerShow()
        {
            StartCoroutine(DoBeginShow());
        }

        private IEnumerator DoBeginShow()
        {
            if (m_SGStatus == SpecialGameState.INIT)//進入特殊遊戲
            {
                if (m_WaitForFewSeconds == null)
                {
                    m_WaitForFewSeconds = new WaitForSeconds(0.6f);
                }
                //延遲0.6秒
                yield return m_WaitForFewSeconds;

                //中獎版清除
                m_AwardCtrl.Reset();

                //延遲0.6秒
                yield return m_WaitForFewSeconds;

                //清除所有演畫面 可依照遊戲狀況clear
                G87_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();

                //第1軸Wild先顯示，第2~5軸先關閉
                for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
                {
                    G87_GameManager.Instance.WildManager.ShowLockWildOnWheel(i, false);
                }

                //觸發Respin
                PlayTriggerAudio();

                //延遲1.5秒
                if (m_WaitForShowRespinStart == null)
                {
                    m_WaitForShowRespinStart = new WaitForSeconds(1.5f);
                }
                yield return m_WaitForShowRespinStart;
            }

            //鎖定Wild
            G87_GameManager.Instance.WildManager.LockRespinWilds();

            if (m_SGStatus == SpecialGameState.INIT)
            {
                //Lock節	
                PlayLockAppear();
                if (m_WaitForLockAppearEnd == null)
                {
                    m_WaitForLockAppearEnd = new WaitForSeconds(0.75f);
                }
                yield return m_WaitForLockAppearEnd;
            }
            else
            {
                PlayLockLoopOnly();
            }

            //Resipn板子出現
            m_IsRespinShowEnd = false;
            m_RespinBoard.ShowBoard();

            //播放Respin
            PlayRespinAudio();

            //等待板子出現動畫完成
            if (m_WaitUntilRespinShowEnd == null)
            {
                m_WaitUntilRespinShowEnd = new WaitUntil(CheckRespinShowEnd);
            }
            yield return m_WaitUntilRespinShowEnd;

            //延遲0.75秒
            yield return m_WaitForLockAppearEnd;

            //第1軸開始Spin
            m_WheelCtrl.SpinSingle(0);

            if (m_SGStatus == SpecialGameState.INIT)//進入特殊遊戲
            {
                FinishEnterGameOpening();
            }
            else//Recovery
            {
                FinishRecovery();
            }
        }
        #region 鎖定Game節
        private void PlayLockAppear()
        {
            m_LockTweenAlpha.Play(0f, 0.65f, 0.5f);
            m_LockSpine.gameObject.SetActive(true);
            m_LockSpine.m_sAnimationName = "01_Appear";
            m_LockSpine.IsLoop = false;
            m_LockSpine.ResetSpineAnima();
            m_LockSpine.AddSpineAnima("02_Loop");

            PlayLockAudio();
        }

        private void PlayLockDisappear()
        {
            m_LockTweenAlpha.Play(0.65f, 0f, 0.5f);
            m_LockSpine.m_sAnimationName = "03_Exit";
            m_LockSpine.IsLoop = false;
            m_LockSpine.ResetSpineAnima();

            PlayEndAudio();
        }

        private void PlayLockLoopOnly()
        {
            m_LockTweenAlpha.Play(0f, 0.65f, 0f);
            m_LockSpine.gameObject.SetActive(true);
            m_LockSpine.m_sAnimationName = "02_Loop";
            m_LockSpine.IsLoop = true;
            m_LockSpine.ResetSpineAnima();
        }
        #endregion

        #region 停輪
        private void WheelSpin()
        {
            m_RotateCount = 4;
            //先轉其他4軸
            m_WheelCtrl.PrepareSpin();
            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                m_WheelCtrl.SpinSingle(i);
            }

            SendFeverCommand();
        }

        private void FirstWheelReadyToStop()
        {
            m_WheelCtrl.WheelAry[0].Event_WheelStopped += OnWheelStopped;
            m_WheelCtrl.StopSingle(0, m_FirstWheelResultAry, false);
        }

        private IEnumerator GetRequest(List<short[]> ResultList)
        {
            for (int WheelIndex = 1; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                m_WheelCtrl.WheelAry[WheelIndex].Event_WheelStopped += OnWheelStopped;
                m_WheelCtrl.StopSingle(WheelIndex, ResultList[WheelIndex], false);

                if (m_WaitForWheelNextStop == null)
                {
                    m_WaitForWheelNextStop = new WaitForSeconds(m_WheelCtrl.NowRotateInfo.WheelStopGapTime);
                }
                yield return m_WaitForWheelNextStop;
            }
        }
        
        private void OneWheelStopped(int WheelIndex, UGUI_SymbolEx[] ResultSymAry)
        {
            if (WheelIndex == 0)
            {
                G87_GameManager.Instance.WildManager.HideAndSettingAll();
                FinishedToShowAward();
            }
            else
            {
                G87_GameManager.Instance.WildManager.ShowLockWildOnWheel(WheelIndex, true);
                m_RotateCount--;
                if (m_RotateCount <= 0)
                {
                    AllOtherWheelStopped();
                }
            }
        }

        private void AllOtherWheelStopped()
        {
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)//最下次的脫離S.G
            {
                DOVirtual.DelayedCall(1.25f, Unlock).SetId(c_DelayProcessTweenKey);
            }
            else//繼續下一次Spin
            {
                float WheelLockMotionTime = 0.5f;
                if (G87_GameManager.Instance.WildManager.CheckLastestWheelHaveLock())
                {
                    WheelLockMotionTime = 1.0f;
                }
                DOVirtual.DelayedCall(WheelLockMotionTime, G87_GameManager.Instance.WildManager.LockRespinWilds).SetId(c_DelayProcessTweenKey);
                DOVirtual.DelayedCall(WheelLockMotionTime + 1.25f, WheelSpin).SetId(c_DelayProcessTweenKey);
            }
        }
        #endregion

        private void Unlock()
        {
            PlayLockDisappear();
            m_RespinBoard.OnClickHide();
        }

        private bool CheckRespinShowEnd()
        {
            return m_IsRespinShowEnd;
        }

        private void OnRespinBoardComplete()
        {
            m_IsRespinShowEnd = true;
        }

        private void OnEndShowComplete()
        {
            DOVirtual.DelayedCall(1.5f, FirstWheelReadyToStop).SetId(c_DelayProcessTweenKey);
        }
        private void OnWheelStopped(int WheelIndex, UGUI_SymbolEx[] ResultSymAry)
        {
            m_WheelCtrl.WheelAry[WheelIndex].Event_WheelStopped -= OnWheelStopped;
            OneWheelStopped(WheelIndex, ResultSymAry);
        }

        #region 背景音效
        private void PlayBGM()
        {
            if (m_Music == null)
            {
                m_IsMusicLower = false;

                m_Music = SlotAudioManager.Instance.PlayLoop("respin_music");

                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;

#if !UNITY_EDITOR
				//從主BGM再暫停
				MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
#endif
            }
        }

        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        /// <summary>
        /// 直接設定BGM音量
        /// </summary>
        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        /// <summary>
        /// 緩慢降低BGM音量
        /// </summary>
        private void OnTweenBGMLower()
        {
            TweenBGMLower();
        }

        /// <summary>
        /// 緩慢降低BGM音量
        /// </summary>
        /// <param name="VolumeValue"> 0~1 </param>
        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        /// <summary>
        /// 緩慢拉高BGM音量
        /// </summary>
        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1.0f, TweenTime);
            }
        }
        #endregion

        #region AudioPlayTable
        private void PlayTriggerAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_feature_trigger");
        }

        private void PlayLockAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_feature_reel_lock");
        }

        private void PlayRespinAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_feature_respin");
        }

        private void PlayEndAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_feature_end");
        }
        #endregion
    }
}
