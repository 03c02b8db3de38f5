/*
 * Toggles a web button and, when it is clicked with a rank URL configured, logs the event and
 * opens a web view. The query string carries the device language, a location flag and a
 * Base64-encoded JSON of player and third-party login details. The web view reports back to this
 * object by name through setWebviewCallback.
 */
using UnityEngine;
using System.Text;
using Ark;

public class FH_WebBanner : MonoBehaviour 
{
    public GameObject        WebActiveBtn;

    public void SwitchBanner (bool _bIsActive)
    {
        WebActiveBtn.SetActive(_bIsActive);
    }
    
    /// <summary>
    /// Twitter 活動用
    /// </summary>
    public void OnClickWebBtn()
    {
        // An empty or missing URL makes the click do nothing.
        string BaseUrl = ArgsCtrl.Instance.m_sOceanKingWebRankUrl;

        if (!string.IsNullOrEmpty(BaseUrl))
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTERLOBBY_WEBVIEW_EVENT, string.Empty, string.Empty, false);

            JSON UrlJson = new JSON();
            UrlJson["user_id"] = UserData.Instance.m_sArkID;
            UrlJson["nickname"] = UserData.Instance.m_sName;
            UrlJson["country"] = UserData.Instance.m_sCustomCountryKey;

            JSON ThirdPartyJson = new JSON();
            ThirdPartyJson["type"] = UserData.Instance.m_ThirdPartyType.ToString();

            // Only these four login types fill id and name; any other type sends just its type
            // string.
            if (UserData.Instance.m_ThirdPartyType == ArkClient.LoginType.Facebook)
            {
                ThirdPartyJson["id"] = UserData.Instance.m_sFBID;
                ThirdPartyJson["name"] = UserData.Instance.m_sFBName;
            }
            else if (UserData.Instance.m_ThirdPartyType == ArkClient.LoginType.Twitter)
            {
                ThirdPartyJson["id"] = UserData.Instance.m_sTWID;
                ThirdPartyJson["name"] = UserData.Instance.m_sTWName;
            }
            else if (UserData.Instance.m_ThirdPartyType == ArkClient.LoginType.DALVEREX)
            {
                ThirdPartyJson["id"] = UserData.Instance.m_sIGSID;
                ThirdPartyJson["name"] = UserData.Instance.m_sName;
            }
            else if (UserData.Instance.m_ThirdPartyType == ArkClient.LoginType.Guest)
            {
                ThirdPartyJson["id"] = UserData.Instance.m_sArkID;
                ThirdPartyJson["name"] = UserData.Instance.m_sName;
            }

            UrlJson["third_party_info"] = ThirdPartyJson;

            string LocationCode = "0";

            // Only an exact "CN" match sets cn to 1.
            if (UserData.Instance.m_sIPCountry == "CN")
            {
                LocationCode = "1";
            }
            else
            {
                LocationCode = "0";
            }

            // Base64 keeps the JSON text in one parameter, and its '+', '/' and '=' characters are
            // URL-escaped here.
            byte[] str_byte = Encoding.UTF8.GetBytes(UrlJson.serialized);
            string urlstr = System.Uri.EscapeDataString(System.Convert.ToBase64String(str_byte));
            Debug.LogError("has string : " + urlstr);
            // The configured URL is used as a prefix with no separator added, so it must already
            // end in '?' or '&'. For example, a prefix ending in '?' gives
            // ...?lang=xx&cn=0&playerInfo=... with the escaped Base64 text.
            BaseUrl = ArgsCtrl.Instance.m_sOceanKingWebRankUrl + "lang=" +  
                LanguageCtrl.Instance.GetDeviceLangCodeForServer("_") + 
                "&cn=" + LocationCode + 
                "&playerInfo=" + urlstr;

            // The game object's name and the method name let the native web view call back into
            // this component.
            AndroidStub.MonoRef.ShowWebView(BaseUrl, this.gameObject.name, "setWebviewCallback", UserData.Instance.m_sArkID, true);

            Debug.LogError(BaseUrl);
        }
    }
}
