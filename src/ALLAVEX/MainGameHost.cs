using System;
using System.Collections;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The older framework's main game host (the plain version; the Plus, Ver2 and Grid hosts
    /// build on it). It runs the round: a spin asks GDKLinker for the result, the result's state
    /// (scatter, fever, bonus) and win are taken from NetworkConnt, the win effect plays, and the
    /// round is reported ended and presented. The machine's reels (m_WheelManager) spin with the
    /// request and stop on the reply's view_reels before the win shows.
    /// </summary>
    public class MainGameHost : MonoBehaviour, IMainGameHost
    {
        protected enum RoundState
        {
            ReadyToSpin,
            WaitSpinResult,
            ShowResult,
            FeverGame,
        }

        public event EventHandler StartShowAwardEvent;
        public event EventHandler OpenShareAwardEvent;
        public event EventHandler CloseShareAwardEvent;
        public event EventHandler ShowWinEffectEvent;

        [SerializeField] protected EffectManager m_EffectManager;
        [SerializeField] protected FeatureRemote m_FeatureRemote;
        [SerializeField] protected FreeGameBase m_FreeGame;
        [SerializeField] protected GameObject m_FreeGameBar;
        [SerializeField] protected UILabel m_FreeGameTimesLabel;
        [SerializeField] protected GameObject m_MsgShowPanel;
        [SerializeField] protected UILabel m_WinLabel;
        [SerializeField] protected WheelManager m_WheelManager;
        [SerializeField] protected AwardDisplayControl m_AwardDisplay;

        protected RoundState m_State = RoundState.ReadyToSpin;
        protected NetworkConnt.GameStateArgs m_GameState = new NetworkConnt.GameStateArgs();
        protected bool m_IsStopOnTime;
        private bool m_bScatterStarted;
        private bool m_bScatterEnded;
        private bool m_bWinCounting;
        private int[] m_Result = new int[0];

        public bool ShareLuck { get; set; }
        public bool FreeSpinFinishedShow { get; set; }
        public bool IsFirstPlayAward { get; set; }
        public bool IsScatter { get; set; }
        public bool IsFever { get; set; }
        public bool IsBonus { get; set; }
        public FeatureRemote featureRemote { get { return m_FeatureRemote; } }
        public EffectManager GetEffectController { get { return m_EffectManager; } }

        protected virtual void Awake()
        {
            NetworkConnt.Instance.ReceiveStartGameDataEvent += OnReceiveStartGameData;
            NetworkConnt.Instance.ReceiveSpinDataEvent += OnReceiveSpinData;
            EffectManager.FinishPlayEffectEvent += OnWinEffectFinished;
            if (m_WheelManager != null)
            {
                m_WheelManager.Event_StopAllWheel += OnAllWheelStopped;
            }
        }

        /// <summary>The start game reply that came before the machine's scene (the Loading scene's) sets the machine up.</summary>
        protected virtual void Start()
        {
            NetworkConnt.ReceiveStartGameArgs _pending = NetworkConnt.Instance.TakeStartGameArgs();
            if (_pending != null)
            {
                OnReceiveStartGameData(NetworkConnt.Instance, _pending);
            }
        }

        protected virtual void OnDestroy()
        {
            NetworkConnt.Instance.ReceiveStartGameDataEvent -= OnReceiveStartGameData;
            NetworkConnt.Instance.ReceiveSpinDataEvent -= OnReceiveSpinData;
            EffectManager.FinishPlayEffectEvent -= OnWinEffectFinished;
        }

        public bool IsReadyToSpin() { return m_State == RoundState.ReadyToSpin; }
        public bool IsShowSpinResult() { return m_State == RoundState.ShowResult; }
        public bool IsFeverProccess() { return m_State == RoundState.FeverGame; }
        public bool IsMsgInfront() { return PopUpMessageCtrl.IsNowShowMessage(); }
        public GameObject getMsgShowPanel() { return m_MsgShowPanel; }

        /// <summary>Free spins are over when the server's count has reached its total.</summary>
        public bool CheckFreeSpinFinished()
        {
            return m_GameState.m_iTotalFreeSpins > 0 && m_GameState.m_iCurrentFreeSpin >= m_GameState.m_iTotalFreeSpins;
        }

        public virtual void spinWheelRequest()
        {
            if (!IsReadyToSpin())
            {
                return;
            }
            m_State = RoundState.WaitSpinResult;
            m_IsStopOnTime = false;
            if (m_bWinCounting)
            {
                // A new spin stops the last win's count at its end.
                forceWinNumAnimStop();
            }
            SetWinNumToZero();
            if (m_WheelManager != null)
            {
                m_WheelManager.SpinAll();
            }
            GameData.SceneData _scene = GameData.Instance.sceneData;
            double _bet = _scene.BetIndex >= 0 && _scene.BetIndex < _scene.BetList.Length ? _scene.BetList[_scene.BetIndex] : 0;
            GameData.Instance.CurrentTotalBet = _bet * _scene.Lines; // the round's stake (its win's odds are taken on it)
            GDKLinker.Instance.RoundStarted(_scene.BetIndex, _bet, _scene.Lines, _bet * _scene.Lines, IsScatter ? 1 : 0);
            JSON _spin = new JSON();
            _spin["bet_index"] = _scene.BetIndex;
            GDKLinker.Instance.SendSpinData(_spin);
        }

        public void stopWheelRequest() { stopWheelOnTime(); }

        public void stopWheelOnTime()
        {
            m_IsStopOnTime = true;
            if (m_WheelManager != null)
            {
                m_WheelManager.QuickStop();
            }
        }

        public void CheckChangeFakeWheel(bool _isNeed) { }

        public void SetWinNumToZero()
        {
            GameData.Instance.ThisWinNum = 0;
            if (m_WinLabel != null)
            {
                m_WinLabel.text = "0";
            }
        }

        /// <summary>Stops the win's count at once, on the whole win.</summary>
        public void forceWinNumAnimStop()
        {
            m_bWinCounting = false;
            if (m_WinLabel != null)
            {
                m_WinLabel.text = GameData.Instance.ThisWinNum.ToString("N0");
            }
            if (m_AwardDisplay != null)
            {
                m_AwardDisplay.ForceStopWinNumber();
            }
        }

        public void showFreeGameBar(bool bVisible, int iTimes, int iTotalTimes = -1)
        {
            m_FreeGameBar.SetActive(bVisible);
            m_FreeGameTimesLabel.text = iTotalTimes > 0 ? iTimes + "/" + iTotalTimes : iTimes.ToString();
        }

        public void ShowScatterAward()
        {
            if (m_AwardDisplay != null)
            {
                m_AwardDisplay.ShowScatterAward();
            }
            StartShowAward();
        }

        public void ShowGameResultUI(bool isBonusEnd, bool isFreeSpinEnd) { FreeSpinFinishedShow = isFreeSpinEnd; }
        public void SetMaxlineStatus() { GameData.Instance.sceneData.Lines = GameData.Instance.sceneData.LinesMax; }
        public void showResultMsg(int[] resultBuffer) { }
        public void stopShowBingoLine() { }
        public void ShowBuyCoinsMsg() { TopBarMainRoot.MonoRef.TriggerBuyCoin(); }
        public void ShowBonusAwardAndGotoBonus() { BonusGameManager.Instance.setPotocol(); }
        public void closePropsWindow() { }
        public void chooseProps(PropsInfo.PropsType chooseProps) { }
        public void HideSymbolByWheelIndex(int iWheel, int iRow) { }
        public void ShowSymbolByWheelIndex(int iWheel, int iRow) { }
        public void TutorialNext() { }
        public void SetRoundPresented() { GDKLinker.Instance.RoundPresent(GameData.Instance.m_iAutoPlayTImes > 0, IsScatter ? 1 : 0); }
        public void SendShowWinEffectEvent() { ShowWinEffectEvent?.Invoke(this, EventArgs.Empty); }

        public void OpenShareAwardPanel(NewAwardProcessData.ShareAwardArgs args)
        {
            OpenShareAwardEvent?.Invoke(this, args);
        }

        public IEnumerator FeverGameShowAward(float waitingTime)
        {
            yield return new WaitForSeconds(waitingTime);
            StartShowAward();
        }

        /// <summary>The start game reply: the round state it resumes (free spins, fever, bonus) and its board.</summary>
        protected virtual void OnReceiveStartGameData(object sender, EventArgs e)
        {
            m_GameState = ((NetworkConnt.ReceiveStartGameArgs)e).m_gameStateArgs;
            IsScatter = m_GameState.m_bIsScatter;
            IsFever = m_GameState.m_bIsFever;
            IsBonus = m_GameState.m_bIsBonus;
            m_State = IsFever ? RoundState.FeverGame : RoundState.ReadyToSpin;
            // The reels take the start board at once.
            int[] _view = ((NetworkConnt.ReceiveStartGameArgs)e).m_iViewReels;
            for (int i = 0; m_WheelManager != null && _view.Length > 0 && i < m_WheelManager.TOTAL_REEL_AMOUNT; i++)
            {
                m_WheelManager.StopSingle(i, _view, SlotGame.GamePlayMode.Normal);
            }
        }

        /// <summary>A spin's result: its state and win; the reels stop on it, then the win's show.</summary>
        protected virtual void OnReceiveSpinData(object sender, EventArgs e)
        {
            var _args = (NetworkConnt.ReceiveStartGameArgs)e;
            bool _wasScatter = IsScatter;
            m_GameState = _args.m_gameStateArgs;
            IsScatter = m_GameState.m_bIsScatter;
            IsFever = m_GameState.m_bIsFever;
            IsBonus = m_GameState.m_bIsBonus;
            GameData _data = GameData.Instance;
            _data.FreeSpinTimes = m_GameState.m_iCurrentFreeSpin;
            _data.FreeTotalTimes = m_GameState.m_iTotalFreeSpins;
            _data.ThisWinNum = _args.m_GameJson.ToDouble("win_amount");
            _data.m_WinType = _args.m_GameJson.fields.ContainsKey("win_type") ? (GameData.WIN_TYPE)_args.m_GameJson.ToInt("win_type")
                : _data.ThisWinNum > 0 ? GameData.WIN_TYPE.NormalWin : GameData.WIN_TYPE.NoWin;
            _data.WinTimes = _data.CurrentTotalBet > 0 ? _data.ThisWinNum / _data.CurrentTotalBet : 0;
            if (IsScatter)
            {
                showFreeGameBar(true, _data.FreeTotalTimes - _data.FreeSpinTimes, _data.FreeTotalTimes);
            }
            m_Result = _args.m_iViewReels;
            m_bScatterStarted = IsScatter && !_wasScatter;
            m_bScatterEnded = _wasScatter && !IsScatter;
            if (m_FreeGame != null)
            {
                // Free spins starting or used up switch the free game's show.
                m_FreeGame.IsStarted |= m_bScatterStarted;
                m_FreeGame.IsEnding |= _wasScatter && !IsScatter;
                m_FreeGame.PlayPerform(m_Result);
            }
            m_State = RoundState.ShowResult;
            if (m_WheelManager == null || m_Result.Length == 0)
            {
                OnReelsStopped(m_Result);
                return;
            }
            m_WheelManager.StopAll(m_Result, _args.m_GameJson.ToArray<int>("pre_win_wheels"));
        }

        private void OnAllWheelStopped()
        {
            if (m_State == RoundState.ShowResult)
            {
                OnReelsStopped(m_Result);
            }
        }

        /// <summary>The reels stand on the result: free spins starting show as a scatter award.</summary>
        protected virtual void OnReelsStopped(int[] Result)
        {
            if (m_bScatterStarted)
            {
                ShowScatterAward();
                return;
            }
            StartShowAward();
        }

        protected void StartShowAward()
        {
            StartShowAwardEvent?.Invoke(this, EventArgs.Empty);
            GameData _data = GameData.Instance;
            if (m_WinLabel != null)
            {
                m_WinLabel.text = _data.ThisWinNum.ToString("N0");
            }
            if (m_AwardDisplay != null && _data.ThisWinNum > 0)
            {
                // The win counts up (longer for a big one) while the round goes on.
                m_bWinCounting = true;
                m_AwardDisplay.UpdateWinNumbers(true, _data.IsWinTypeAbove(GameData.WIN_TYPE.SmallWin));
            }
            if (_data.IsWinTypeAbove(GameData.WIN_TYPE.NormalWin) && m_EffectManager != null)
            {
                SendShowWinEffectEvent();
                m_EffectManager.PlayEffect((EffectManager.EffectID)Mathf.Clamp((int)_data.m_WinType - (int)GameData.WIN_TYPE.LightWin, 0, (int)EffectManager.EffectID.SuperWin), _data.ThisWinNum, _data.WinTimes);
                return;
            }
            EndRound();
        }

        private void OnWinEffectFinished(object sender, EventArgs e)
        {
            if (m_State == RoundState.ShowResult)
            {
                EndRound();
            }
        }

        /// <summary>
        /// The round's award has been shown: the award process shows the free game's display after the award that
        /// started free spins, and takes it down after the award of the last one; then the round ends.
        /// </summary>
        protected virtual void EndRound()
        {
            if (NewAwardProcessCtrl.Instance != null && m_bScatterStarted)
            {
                NewAwardProcessCtrl.Instance.SpecialDisplayAfterShowAward();
            }
            if (NewAwardProcessCtrl.Instance != null && m_bScatterEnded)
            {
                NewAwardProcessCtrl.Instance.ShowAwardAfterPlayFreeGame();
            }
            m_bScatterStarted = m_bScatterEnded = false;
            m_State = IsFever ? RoundState.FeverGame : RoundState.ReadyToSpin;
            GDKLinker.Instance.RoundEnded(GameData.Instance.m_iAutoPlayTImes > 0, IsScatter ? 1 : 0);
            SetRoundPresented();
        }
    }
}
