/*
 * Holds the shared constants and the argument types this game passes around. The start, process,
 * special-game and recovery argument types extend base types. The feature data carries the level,
 * the collected count, the rainbow-bear table and the wild positions, which
 * G94_FeatureCtrl.SetFeatureData reads.
 */
namespace QUAVATO
{
    namespace GenericGameDataSet
    {
        public class G94_Define
        {
            #region Public Member

            /// <summary>
            /// Named states of a special-game command; None is the default value 0.
            /// </summary>
            public enum SGCmdStatus
            {
                None,
                Init,
                SpinFall,
                EliminateFall,
                SpinEnd,
                EliminateEnd,
                Recovery,
            }

            public const int WildID = 1;
            public const int ScatterID = 2;
            public const int CollectIDMin = 25;
            public const int CollectIDMax = 27;
            #endregion
        }

        public class G94_StartGameArgs : M3G_StartGameArgs
        {
            #region Public Member

            public int FeatureCount;

            /// <summary>
            /// Starts at 1, the lowest level that G94_FeatureCtrl and G94_FeatureLevelBarCtrl
            /// handle.
            /// </summary>
            public int FeatureLevel = 1;

            #endregion
        }

        public class G94_FeatureData
        {
            #region Public Member

            public int FeatureLevel;

            public int FeatureCount;

            /// <summary>
            /// Looked up by key in G94_FeatureCtrl. For a key that is present, each positive entry
            /// at position i sends one particle to the top symbol at i, which then turns wild.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, short[]> RainbowBear;

            /// <summary>
            /// Passed unchanged to G94_AwardCtrl.SetWildPos by G94_FeatureCtrl.SetFeatureData.
            /// </summary>
            public short[][] WildPos;

            #endregion
        }

        public class G94_GameProcessArgs : M3G_GameProcessArgs
        {
            #region Public Member

            public G94_FeatureData FeatureData;

            #endregion
        }


        public class G94_SpecialGameArgs : M3G_SpecialGameArgs
        {
            #region Public Member

            public int CurrentSGTime;

            public int TotalSGTime;

            public int ComboBonusRate = 1;

            public int ComboCount;

            public double AccWin;

            public double InitTotalWin;

            public G94_GameProcessArgs NormalGameArgs;

            #endregion
        }

        public class G94_SpecialGameRecoveryArgs : M3G_SpecialGameArgs
        {
            #region Public Member

            public M3G_MGRecoveryArgs MGRecoveryArgs;

            public int TotalSGTime;

            public int CurrentSGTime;

            public int ComboCount;

            public double TotalWin;

            #endregion
        }
    }
}
