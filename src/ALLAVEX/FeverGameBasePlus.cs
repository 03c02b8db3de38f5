using System;
using System.Collections;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// A fever game of the grid machines. The host enters it with the fever data of a resumed
    /// round (or none, for a new one); the game asks the server for its levels (each reply
    /// comes back as NetworkConnt.ReceiveFeverNextLevelDataEvent), counts this and the total
    /// win, and is over once IsEnding is true after it has started.
    /// </summary>
    public abstract class FeverGameBasePlus : MonoBehaviour
    {
        [SerializeField] protected AwardDisplayControl m_AwardControl;

        protected bool m_bIsStarted;
        protected double m_CurrentWin;
        protected double m_TotalWin;

        public bool IsStarted { get { return m_bIsStarted; } }
        public abstract bool IsEnding { get; }

        public abstract void EnterFeverGame(IDictionary dataDic);

        /// <summary>Asks for the next level; a choice of the player, when the level has one, goes as "selection".</summary>
        protected void FeverSendNextLevel(int iSelection)
        {
            JSON _data = new JSON();
            _data["game_id"] = DragonCtrl.s_sNowMachineID;
            if (iSelection >= 0)
            {
                _data["selection"] = iSelection;
            }
            GDKLinker.Instance.SendEnterFeverNextLevel(_data);
        }

        /// <summary>The win's size from its ratio to the total bet (the fever replies name no win type).</summary>
        protected void SetWinType(double dWin)
        {
            GameData _data = GameData.Instance;
            _data.WinTimes = _data.CurrentTotalBet > 0 ? dWin / _data.CurrentTotalBet : 0;
            _data.m_WinType = dWin <= 0 ? GameData.WIN_TYPE.NoWin : _data.WinTimes < 5 ? GameData.WIN_TYPE.NormalWin
                : _data.WinTimes < 10 ? GameData.WIN_TYPE.LightWin : _data.WinTimes < 15 ? GameData.WIN_TYPE.SmallWin
                : _data.WinTimes < 25 ? GameData.WIN_TYPE.BigWin : _data.WinTimes < 50 ? GameData.WIN_TYPE.MegaWin : GameData.WIN_TYPE.SuperWin;
        }

        /// <summary>The win the round shows (its ratio to the total bet with it).</summary>
        protected void SetWinNum(double dWin, bool bIsFeverWin)
        {
            GameData.Instance.ThisWinNum = dWin;
            GameData.Instance.WinTimes = GameData.Instance.CurrentTotalBet > 0 ? dWin / GameData.Instance.CurrentTotalBet : 0;
        }

        /// <summary>After a win effect of the fever game, a big win may be shared.</summary>
        protected void onFinishShareCoupon(object sender, EventArgs e)
        {
            IMainGameHost _host = MainGameAgent.Instance != null ? MainGameAgent.Instance.getMainGameHostInstance() : null;
            if (m_bIsStarted && _host != null && _host.ShareLuck && GameData.Instance.IsWinTypeAbove(GameData.WIN_TYPE.SmallWin))
            {
                _host.OpenShareAwardPanel(new NewAwardProcessData.ShareAwardArgs { WinAmount = GameData.Instance.ThisWinNum, WinType = GameData.Instance.m_WinType });
            }
        }
    }
}
