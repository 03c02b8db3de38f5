// The start's content for entering machines from the lobby (the bet window) and the scenes of the older-framework and
// generic machines the lobby lists (see Scenes.cs).
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static partial class Program
    {
        /// <summary>
        /// The bet window a machine's tap opens (SELECT_BET_MESSAGE): a bet button per tier the stand-in offers (each
        /// with its on/off and jackpot states, labels and level lock) and the nine jackpot rule widgets it indexes (JP_RULE_*).
        /// </summary>
        [Holds("MachineSelectBetMessageWindow")]
        static void BetWindow(Component window)
        {
            var buttons = (IList)Field(window, "m_SelectButton");
            while (buttons.Count < 6) { Component b = Part(window.gameObject, "SelectBetButton"); Fill(b, 0); buttons.Add(b); }
            SetField(window, "m_JackpotRuleAry", Array.CreateInstance(T("SelectBetMessage_JackpotRule_Base"), 9));
        }

        /// <summary>Taps a machine of the lobby's strip, then its bet window's button of that bet; false when either is not there.</summary>
        static bool TapMachine(object machine, int bet)
        {
            Call(Get("MachineIconMenuManager"), "RemoteStartMachine", machine);
            var window = UnityEngine.Object.FindObjectOfType(T("MachineSelectBetMessageWindow"));
            var button = (Field(window, "m_SelectButton") as IList)?.Cast<Component>().ElementAtOrDefault(bet);
            if (button == null) return false;
            ((GameObject)Field(button, "m_On")).SendMessage("OnClick");
            return true;
        }
    }
}
