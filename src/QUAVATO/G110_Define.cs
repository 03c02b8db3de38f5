using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace QUAVATO
{
    /// <summary>
    /// 放一些開發過程中會使用到的 const int
    /// 避免開發時寫死
    /// </summary>
    public class G110_Define : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// JP最大等級
        /// </summary>
        public const int LevelMax = 10;

        /// <summary>
        /// JP符號的IconID
        /// </summary>
        public const int JpLevelUpID = 4;

        /// <summary>
        /// 增加spin符號的id
        /// </summary>
        public const int AddSpinSymbolID = 5;

        /// <summary>
        /// 增加spin收集符號的id
        /// </summary>
        public const int AddSpinCollectedID = 6;

        /// <summary>
        /// 一般符號ID範圍
        /// </summary>
        public const int NormalSymbolMinID = 10;

        /// <summary>
        /// 一般符號ID範圍
        /// </summary>
        public const int NormalSymbolMaxID = 19;

        /// <summary>
        /// Jp名字順序使用列舉
        /// </summary>
        public enum JpName
        {
            /// <summary>
            /// Enum order sets the jackpot index, so reordering it changes which jackpot each index
            /// means.
            /// </summary>
            DragonGate,


            Grand,
            Major,
            Minor,
            Mini,

            /// <summary>
            /// Max is the count of jackpot names, not a jackpot itself.
            /// </summary>
            Max
        }
    }
}
