/*
 * Holds one jackpot prize's coin amount and its prize type.
 */
namespace MiniJPGame
{
    public class JPPrizeData
    {
        public double coin;
        public JPPrizeType type;//獎項種類
    }
}
