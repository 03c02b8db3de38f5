using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// A reel feature of the older framework, played by its host: the host asks whether it
    /// changes or checks the result, prepares it, starts it, hands it the server's feature data
    /// and ends it. IsEnding is true once it has nothing more to show.
    /// </summary>
    public abstract class FeatureRemote : MonoBehaviour
    {
        public abstract bool IsPlaying { get; }
        public abstract bool IsEnding { get; }
        public abstract bool NeedChangeResult { get; }
        public abstract bool NeedCheckResult { get; }

        public abstract void PlayShowTimeByResult(int[,] iFeatureResultAry, int[] iResultAry);
        public abstract void PlayPrepare();
        public abstract void StartFeature();
        public abstract bool PlayFeature(SlotGame.FeatureData Data);
        public abstract void PlayEnding();
    }
}
