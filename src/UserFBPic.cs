using System.Collections;
using UnityEngine;

/// <summary>
/// A player's picture: shows the default picture, downloads the player's third-party picture from
/// its address and shows it in the UITexture when it arrives. Only a full picture address is
/// downloaded (no picture service is asked for an id).
/// </summary>
public class UserFBPic : MonoBehaviour
{
    /// <summary>Who a picture belongs to: third-party id, picture address and kind.</summary>
    public class ThirdPartyPicInfo
    {
        public string m_sID = string.Empty;
        public string m_sPicUrl = string.Empty;
        public ThirdPartyType m_Type = ThirdPartyType.GUEST;

        public ThirdPartyPicInfo(string sID, string sPicUrl, ThirdPartyType type)
        {
            m_sID = sID ?? string.Empty;
            m_sPicUrl = sPicUrl ?? string.Empty;
            m_Type = type;
        }

        /// <summary>The kind as the server spells it ("facebook", "twitter", ...).</summary>
        public ThirdPartyPicInfo(string sID, string sPicUrl, string sType)
        {
            m_sID = sID ?? string.Empty;
            m_sPicUrl = sPicUrl ?? string.Empty;
            JSON info = new JSON();
            info["type"] = sType ?? string.Empty;
            ThirdPartyType type = ThirdPartyType.GUEST;
            string sUnusedID = string.Empty, sUnusedUrl = string.Empty;
            BaseFunc.ThirdPartyDataParse(info, ref type, ref sUnusedID, ref sUnusedUrl);
            m_Type = type;
        }
    }

    public GameObject m_DefaultUserPicture = null;
    public UITexture m_UserPicture = null;

    private Coroutine m_DownloadCo = null;
    private string m_sShowingUrl = string.Empty;

    public void SetDefaultPictureVisible(bool bVisible)
    {
        if (m_DefaultUserPicture != null)
        {
            m_DefaultUserPicture.SetActive(bVisible);
        }
    }

    public void SetUserPictureVisible(bool bVisible)
    {
        if (m_UserPicture != null)
        {
            m_UserPicture.gameObject.SetActive(bVisible);
        }
    }

    /// <summary>bShowDefault: show the default picture until the player's arrives; bDownload: fetch
    /// the player's picture (else only the default shows).</summary>
    public void SetUserPic(string sThirdPartyID, ThirdPartyType type, string sPicUrl, bool bShowDefault = true, bool bDownload = true, string sUserID = null)
    {
        StopDownloadPic();
        SetDefaultPictureVisible(bShowDefault);
        SetUserPictureVisible(false);
        if (!bDownload || type == ThirdPartyType.GUEST || string.IsNullOrEmpty(sPicUrl) || !sPicUrl.StartsWith("http"))
        {
            SetDefaultPictureVisible(true);
            return;
        }
        if (isActiveAndEnabled)
        {
            m_DownloadCo = StartCoroutine(Download(sPicUrl));
        }
    }

    public void SetUserPic(ThirdPartyPicInfo info, bool bShowDefault = true, bool bDownload = true, string sUserID = null)
    {
        if (info == null)
        {
            SetUserPic(string.Empty, ThirdPartyType.GUEST, string.Empty, bShowDefault, bDownload, sUserID);
            return;
        }
        SetUserPic(info.m_sID, info.m_Type, info.m_sPicUrl, bShowDefault, bDownload, sUserID);
    }

    public void StopDownloadPic()
    {
        if (m_DownloadCo != null)
        {
            StopCoroutine(m_DownloadCo);
            m_DownloadCo = null;
        }
    }

    private IEnumerator Download(string sUrl)
    {
        m_sShowingUrl = sUrl;
        WWW www = new WWW(sUrl);
        yield return www;
        m_DownloadCo = null;
        if (!string.IsNullOrEmpty(www.error) || m_sShowingUrl != sUrl || m_UserPicture == null)
        {
            yield break;
        }
        m_UserPicture.mainTexture = www.texture;
        SetUserPictureVisible(true);
        SetDefaultPictureVisible(false);
    }
}
