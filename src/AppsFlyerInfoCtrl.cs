/// <summary>
/// The marketing attribution SDK's ids for the login request, and the player id handed to it.
/// There is no such SDK here: its ids are empty and the customer id is only kept.
/// </summary>
public static class AppsFlyerInfoCtrl
{
    private static string s_sCustomerID = string.Empty;

    public static string GetAppsFlyerID { get { return string.Empty; } }

    public static string GetAndroidAdvertisingID { get { return string.Empty; } }

    public static void SetCustomerID(string sID)
    {
        s_sCustomerID = sID ?? string.Empty;
    }
}
