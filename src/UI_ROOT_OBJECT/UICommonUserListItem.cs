using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace UI_ROOT_OBJECT
{
    /// <summary>
    /// Base of a list row about a player: the player's picture (by picture address, or by Facebook
    /// id through the Facebook Graph API) and VIP mark.
    /// </summary>
    public class UICommonUserListItem : MonoBehaviour
    {
        public UITexture m_UserPicture;
        public NGUISpriteChange m_UserVipSprite;

        private string m_sPictureUrl = string.Empty;

        /// <summary>Asks Facebook for the address of the player's picture and shows it; an empty id keeps the picture as it is.</summary>
        public void SetUserPic(string FBID)
        {
            if (string.IsNullOrEmpty(FBID))
            {
                return;
            }

            FB.API(FBID + "/picture?type=square&redirect=false", HttpMethod.GET, Result =>
            {
                if (this == null || !string.IsNullOrEmpty(Result.Error) || Result.ResultDictionary == null)
                {
                    return;
                }
                object _Data;
                IDictionary<string, object> _DataDic;
                object _Url;
                if (Result.ResultDictionary.TryGetValue("data", out _Data) && (_DataDic = _Data as IDictionary<string, object>) != null
                    && _DataDic.TryGetValue("url", out _Url))
                {
                    ChangeUserPicture(_Url as string);
                }
            });
        }

        /// <summary>Downloads the picture at Url and shows it when it arrives (the newest request wins).</summary>
        public void ChangeUserPicture(string Url)
        {
            if (string.IsNullOrEmpty(Url) || m_UserPicture == null || !isActiveAndEnabled)
            {
                return;
            }
            m_sPictureUrl = Url;
            StartCoroutine(DownloadPicture(Url));
        }

        private IEnumerator DownloadPicture(string Url)
        {
            WWW _Www = new WWW(Url);
            yield return _Www;
            if (!string.IsNullOrEmpty(_Www.error) || m_sPictureUrl != Url || m_UserPicture == null)
            {
                yield break;
            }
            m_UserPicture.mainTexture = _Www.texture;
        }
    }
}
