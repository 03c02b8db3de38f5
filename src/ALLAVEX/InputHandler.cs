using System;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The older framework's bet and spin controls: the bet index (and its labels), its bet buttons, and the
    /// spin, stop and start presses, each acted on only when the main game host is in the
    /// state for it. A spin press is announced through SpinCallBackEvent.
    /// </summary>
    public class InputHandler : MonoBehaviour
    {
        public static InputHandler MonoRef = null;
        /// <summary>A developer trigger ID sent with the next spin as dev_mode (empty: none).</summary>
        public static string s_sTriggerID = string.Empty;
        public static event EventHandler SpinCallBackEvent;

        public UILabel totalBetLabelUI;
        public UILabel betLabelUI;
        public UILabel lineLabelUI;
        public UILabel arenaBalanceLabelUI;
        public GameObject startButton;
        public GameObject StopButton;
        public QUAVATO.UIComboButton FastSpinButton;
        public QUAVATO.UIComboButton[] userControlButtons;
        public GameObject m_FastSpinToggle;
        public AudioSource m_FastSpinTurnOnSound;
        public AudioSource m_FastSpinTurnOffSound;
        public UISprite BetInfoBG;
        public GameObject LeagueHinObj;
        public GameObject m_BetTip;
        public GameObject m_BetTipBronze;
        public NGUISpriteChange[] m_GemList;
        public AwardDisplayControl awardDiaplayControl;

        private void Awake()
        {
            MonoRef = this;
        }

        private System.Collections.IEnumerator Start()
        {
            // The bet chosen in the bet window shows on the labels the down bar handed over, once the scene's starts ran
            // (MachineHost's sets the bets and lines).
            yield return null;
            UpdateBetAndCallbackToGDKLinker();
        }

        private void OnDestroy()
        {
            if (MonoRef == this)
            {
                MonoRef = null;
            }
        }

        private IMainGameHost Host
        {
            get { return MainGameAgent.Instance != null ? MainGameAgent.Instance.getMainGameHostInstance() : null; }
        }

        public void SetBetIndex(int BetIndex)
        {
            GameData.Instance.sceneData.BetIndex = BetIndex;
            UpdateBetAndCallbackToGDKLinker();
        }

        /// <summary>Shows the chosen bet and total bet and tells the platform the stake changed.</summary>
        public void UpdateBetAndCallbackToGDKLinker()
        {
            GameData.SceneData _scene = GameData.Instance.sceneData;
            if (_scene.BetIndex < 0 || _scene.BetIndex >= _scene.BetList.Length)
            {
                return;
            }
            double _bet = _scene.BetList[_scene.BetIndex];
            double _total = _bet * _scene.Lines;
            GameData.Instance.CurrentTotalBet = _total;
            if (betLabelUI != null)
            {
                betLabelUI.text = _bet.ToString("N0");
            }
            if (totalBetLabelUI != null)
            {
                totalBetLabelUI.text = _total.ToString("N0");
            }
            if (lineLabelUI != null)
            {
                lineLabelUI.text = _scene.Lines.ToString();
            }
            GDKLinker.Instance.StakeChanged(_scene.BetIndex, _bet, _scene.Lines, _total);
        }

        public void UpdateArenaBalanceLabelUI(string Balance)
        {
            if (arenaBalanceLabelUI != null)
            {
                arenaBalanceLabelUI.text = Balance;
            }
        }

        public void SetLeagueHintEnable(bool bEnable)
        {
            if (LeagueHinObj != null)
            {
                LeagueHinObj.SetActive(bEnable);
            }
        }

        /// <summary>Hides the bet tips.</summary>
        public void OnHideTip()
        {
            if (m_BetTip != null)
            {
                m_BetTip.SetActive(false);
            }
            if (m_BetTipBronze != null)
            {
                m_BetTipBronze.SetActive(false);
            }
        }

        public void SpinRequestIfAvailable()
        {
            IMainGameHost _host = Host;
            if (_host == null || !_host.IsReadyToSpin())
            {
                return;
            }
            SpinCallBackEvent?.Invoke(this, EventArgs.Empty);
            _host.spinWheelRequest();
        }

        /// <summary>A stop press stops the reels while they turn, and the win's count while the result shows.</summary>
        public void StopRequestIfAvailable()
        {
            IMainGameHost _host = Host;
            if (_host != null && !_host.IsReadyToSpin() && !_host.IsShowSpinResult())
            {
                _host.stopWheelRequest();
            }
            else if (_host != null && _host.IsShowSpinResult())
            {
                _host.forceWinNumAnimStop();
            }
        }

        /// <summary>The bet buttons: one bet up or down, or the highest bet open (the scene's BetIndexMin..BetIndexMax), while the machine is ready to spin.</summary>
        public void AddBetIfAvailable()
        {
            ChangeBetIfAvailable(GameData.Instance.sceneData.BetIndex + 1);
        }

        public void DecBetIfAvailable()
        {
            ChangeBetIfAvailable(GameData.Instance.sceneData.BetIndex - 1);
        }

        public void MaxBetIfAvailable()
        {
            ChangeBetIfAvailable(GameData.Instance.sceneData.BetIndexMax);
        }

        private void ChangeBetIfAvailable(int BetIndex)
        {
            IMainGameHost _host = Host;
            GameData.SceneData _scene = GameData.Instance.sceneData;
            if (_host != null && _host.IsReadyToSpin() && BetIndex >= _scene.BetIndexMin && BetIndex <= _scene.BetIndexMax && BetIndex != _scene.BetIndex)
            {
                SetBetIndex(BetIndex);
            }
        }

        /// <summary>Presses the start button (of a bonus or fever game) when it is shown.</summary>
        public void StartPressIfAvailable()
        {
            if (startButton != null && startButton.activeInHierarchy)
            {
                startButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
