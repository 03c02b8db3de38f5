/*
 * Defines the event argument types passed between the protocol processor, the input controller and
 * the game host. GenericGameData and StartGameArgs carry no fields, so their arrival alone is the
 * signal.
 */
using System;
using UnityEngine;

namespace QUAVATO.GenericGameDataSet
{
    public class GenericGameData
    {
    }

    public class StartGameArgs : EventArgs
    {
    }

    public class GameProcessArgs : EventArgs
    {
        public CmdType CmdType ;
    }

    public class SendGPCmdArgs : EventArgs
    {
        public CmdType CmdType;
    }

    public class InputUIArgs : EventArgs
    {
        public InputType InputType;
    }

    public class OutputUIArgs : EventArgs
    {
        public OutputType OutputType;
    }

    public class ShowAwardArgs : EventArgs
    {
        public double ThisWin ;
        public double TotalWin ;
        public double ThisTotalBet ;
        public double ThisLineBet ;
        public GenericGDK.WinType WinType ;
    }
}
