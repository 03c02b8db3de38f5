using System;

namespace ALLAVEX
{
    /// <summary>Data of the older framework's award process.</summary>
    public class NewAwardProcessData
    {
        /// <summary>A win the player may share: its amount and how big it is.</summary>
        public class ShareAwardArgs : EventArgs
        {
            public double WinAmount;
            public GameData.WIN_TYPE WinType;
        }
    }
}
