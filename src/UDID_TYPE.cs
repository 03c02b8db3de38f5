/// <summary>
/// Identifier kinds for a device or account, coded from 0 to 6.
/// </summary>
public enum UDID_TYPE
{
    DEFAULT = 0,
    IMEI = 1,
    ANDROID_ID = 2,
    ADVERTISING_ID = 3,
    IDFV = 4,
    PC_MAC = 5,
    FB_ID = 6,
}
