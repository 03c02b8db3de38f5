using System;

namespace ALLAVEX.SlotGame
{
    /// <summary>
    /// The machine's symbol table: a symbol id's sprite index is its place in
    /// GameData.sceneData.SymbolIndexTable (the id itself when the table does not name it), and
    /// its type stands at the same place in SymbolTypes (Normal when none is given).
    /// </summary>
    public static class SlotGameData
    {
        public static Symbol.Types[] SymbolTypes = new Symbol.Types[0];

        public static Symbol.Infomation GetSymbolInfo(int SymbolID)
        {
            int _index = Array.IndexOf(GameData.Instance.sceneData.SymbolIndexTable, SymbolID);
            Symbol.Types _type = _index >= 0 && _index < SymbolTypes.Length ? SymbolTypes[_index] : Symbol.Types.Normal;
            return new Symbol.Infomation(_type, _index >= 0 ? _index : SymbolID);
        }

        public static Symbol.Types GetSymbolType(int SymbolID)
        {
            return GetSymbolInfo(SymbolID).Type;
        }

        /// <summary>A face for a spinning reel: any symbol of the table (ids 0 to 9 without one).</summary>
        public static Symbol.Infomation GetRandomInfo()
        {
            int[] _ids = GameData.Instance.sceneData.SymbolIndexTable;
            return GetSymbolInfo(_ids.Length > 0 ? _ids[UnityEngine.Random.Range(0, _ids.Length)] : UnityEngine.Random.Range(0, 10));
        }
    }
}
