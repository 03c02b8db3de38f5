/*
 * Holds a wheel index, a symbol position and the score for it.
 */
namespace QUAVATO
{
    /// <summary>
    /// 取特色玩法用的資訊
    /// </summary>
    public class G9798_FeatureSymData
    {
        public short WheelIndex;
        public short SymbolIndex;
        public long Score;
    }
}
