using System;
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
    /// <summary>
    /// The per-kind and per-type tuning tables and the coordinate helpers the other Fish2D parts read.
    /// </summary>
    public partial class Fish2D : MonoBehaviour
    {
        /// <summary>groupType values: 0 is a fish swimming alone.</summary>
        public static class enumFishIsGroup
        {
            public const int enumFishSingle = 0;
        }

        /// <summary>Turns Unity positions (y up) into the ocean's (y down) and back: 180 degrees about X.</summary>
        public static readonly Quaternion Unity2CocosQuaternion = Quaternion.AngleAxis(180f, Vector3.right);
        public static readonly Quaternion Cocos2UnityQuaternion = Quaternion.AngleAxis(180f, Vector3.right);

        /// <summary>
        /// Tuning per fish kind, indexed by (int)enumFishKind. The shipped values are not in the
        /// sources: every kind gets the same body (60 x 120), death steer and stay time.
        /// </summary>
        public static readonly _fishKind[] FishKind = BuildKinds();

        /// <summary>
        /// Tuning per fish type, indexed by (int)enumFishType; type n is of kind n. Thrust 40 (0..72),
        /// steering 20, drag area 1 and priority by type are common values, not shipped ones.
        /// </summary>
        public static readonly _fishType[] FishType = BuildTypes();

        static _fishKind[] BuildKinds()
        {
            string[] names = Enum.GetNames(typeof(enumFishKind));
            _fishKind[] kinds = new _fishKind[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                kinds[(int)Enum.Parse(typeof(enumFishKind), names[i])] = new _fishKind(names[i], 2, 1000, 60f, 120f, 1f, 1.5f, 60f, 60f, 120f, true);
            }
            return kinds;
        }

        static _fishType[] BuildTypes()
        {
            int count = Enum.GetNames(typeof(enumFishKind)).Length;
            _fishType[] types = new _fishType[(int)enumFishType.enumLineOff_Leave + 1];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = new _fishType(((enumFishType)i).ToString(), (enumFishKind)Math.Min(i, count - 1), 1f, i, 40f, 20f, 1f, 1f, 1f, 1f, 50);
            }
            return types;
        }

        // OceanKing table: the hint shown over a special fish, the bet it was caught with, the
        // cameras its win coins are placed with, and the coin burst of its catch.
        public GameObject specialHint;
        public int nBet;
        public Camera m_WorldCam;
        public Camera m_UiCam;
        public GameObject m_ExplosionCoinPrefab;

        /// <summary>A new coin burst for this fish's catch, or null when it has none.</summary>
        public GameObject CreateExplosionCoin()
        {
            return m_ExplosionCoinPrefab != null ? Instantiate(m_ExplosionCoinPrefab) : null;
        }

        /// <summary>A lightning pulled this fish in: it stops, can no longer be hit and dies.</summary>
        public void CatchByLightning()
        {
            CatchByLightningStopMove();
            state = enumFishState.enumFishCatched;
            EnableCollider(false);
            DeadAnimation();
        }

        /// <summary>Seconds the vortex holds a fish it caught (OceanKing table).</summary>
        public static float VortexDuration = 2f;

        /// <summary>The OceanKing vortex caught this fish for seat, worth win at odds.</summary>
        public void CatchByVortexEffect(int seat, int odds, int win)
        {
            FishWin = win;
            CatchByVortexEffect(seat, VortexDuration);
        }

        /// <summary>Plays State, looping.</summary>
        public void SetAnimationState(EFishAnimaitonState State)
        {
            SetAnimationState(State, true);
        }

        /// <summary>Plays State at Speed, looping.</summary>
        public void SetAnimationState(EFishAnimaitonState State, float Speed)
        {
            SetAnimationState(State, Speed, true);
        }

        /// <summary>Edge check that ends (or turns back) a fish leaving the ocean.</summary>
        public bool EdgeCheck(float SizeFactor)
        {
            return EdgeCheck(SizeFactor, true);
        }
    }
}
