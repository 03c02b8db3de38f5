/*
 * Reformats a label's numeric text in place, using the comma rule of ChangeThousandToK.CheckMoney:
 * below 100000 the full number is shown with separators, otherwise whole thousands followed by
 * "K". Text that is "0" or not an int is left unchanged.
 */
namespace ExtensionMethods
{
    public static class UILabelExtension 
    {

        public static void CheckMoneyWithComma(this UILabelPlus Label)
        {
            int Money = 0 ;
            string strMoney = Label.text;
            if(strMoney.Equals("0"))
            {
                return;
            }

            Debug.Log("Label [" + Label.name + "] " + strMoney, Debug.PrintLevel.all);
            // Text that is already formatted, such as "1,234" or "123K", fails int parsing and is
            // kept as it is.
            if (int.TryParse(strMoney, out Money)==false)
            {
                return;
            }

            if (Money < 100000)
            {
                Label.text = Money.ToString("N0");
                return;
            }
            
            int NewMoney = Money / 1000;
            Label.text =  NewMoney.ToString("N0") + "K";
     
        }
    }

}
