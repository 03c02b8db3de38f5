/*
 * Declares enumerations for play mode, feature state, bingo kind and rotation direction.
 */
using UnityEngine;

namespace QUAVATO.SlotGameEx
{
    //GamePlayMode
    public enum GamePlayMode
    {
        /// <summary>
        /// Because None is -1, Normal is 0 and is therefore the default value.
        /// </summary>
        None = -1,
        Normal,
        SpecialGame,
        FastSpin,
        Prewin,
    }

    public enum FeatureType
    {
        Rotating,
        End,
        SingleEnd
    }

    public enum BingoType
    {
        Lines = 0,
        Costs = 1
    }

    public enum RotateDirection
    {
        Up, Down, Left, Right
    }
}
