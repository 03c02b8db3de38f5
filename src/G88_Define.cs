/// <summary>
/// Defined for Game 88
/// </summary>
public class G88_Define
{
    public enum GodType
    {
        Horus = 20,     //荷魯斯
        Anubis = 22,    //阿努比斯
    }
    /// <summary>
    /// Reel and position indexes follow the reel controller; the god range is 3 inclusive to 8
    /// exclusive.
    /// </summary>
    public const int ShowAllGodIndex = 5;       // 輪軸 index
    public const int VisibleGodPosStart = 3;    // 輪軸盤中 可顯示大神 起始位置
    public const int VisibleGodPosEnd = 8;      // 輪軸盤中 可顯示大神 最大位置
    public const int NormalSymbolIDMin = 10;    // 一般符號 ID 最小值
    public const int NormalSymbolIDMax = 19;    // 一般符號 ID 最大值
    public const int BeetleWheelIndex = 2;      // 中間的輪軸 index
}
