/// <summary>
/// 把大於一萬以上的轉成K
/// </summary>
public class ChangeThousandToK
{

    /// <summary>
    /// 把錢轉成K的單位
    /// </summary>
    /// <param name="Money"></param>
    /// <param name="IsComma">是否設定千的單位逗點</param>
    /// <returns></returns>
    public static string CheckMoney(int Money, bool IsComma = true)
    {
        // Amounts below 100000 are shown in full. For example, 99999 gives "99,999" with the
        // culture's group separator, or "99999" without it. Negative values also take this branch.
        if (Money < 100000)
        {
            if (IsComma)
            {
                return Money.ToString("N0");
            }
            return Money.ToString();
        }

        // Integer division drops the remainder. 123456 becomes 123, giving "123K", and 1234567
        // gives "1,234K" with commas.
        int NewMoney = Money / 1000;

        string MoneyStr = string.Empty;
        if (IsComma)
        {
            MoneyStr = NewMoney.ToString("N0") + "K";
        }
        else
        {
            MoneyStr = NewMoney.ToString() + "K";
        }

        return MoneyStr;
    }
}
