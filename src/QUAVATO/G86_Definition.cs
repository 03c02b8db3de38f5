/*
 * Maps feature wild IDs 21 to 23 onto the three wild shapes.
 */
namespace QUAVATO
{
    public class G86_Definition
    {
        public const int FeatureWildIDStart = 21;
        public const int FeatureWildIDEnd = 23;

        public enum WildType
        {
            SQUARE,
            CROSS,
            X_CROSS
        }
        public static WildType ID2WildType(int _id)
        {
            // For example, 22 - 21 = 1 gives CROSS.
            WildType type = (WildType)(_id - FeatureWildIDStart);
            return type;
        }
    }

}
