using UnitySteer2D.Behaviors;

namespace JallaNia
{
    /// <summary>The FishRules questions about a fish kind, asked of the kind itself.</summary>
    public static class FishKindExtensions
    {
        public static bool IsDoubleFish(this Fish2D.enumFishKind kind)
        {
            return FishRules.IsDoubleFish(kind);
        }

        public static bool IsWinningsFish(this Fish2D.enumFishKind kind)
        {
            return FishRules.IsWinningsFish(kind);
        }
    }
}
