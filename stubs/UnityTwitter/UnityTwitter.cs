// Stand-in for the UnityTwitter sign-in plug-in: never signed in. Each request finishes on its first step and
// calls back unsuccessful.
using System.Collections;

namespace UnityTwitter
{
    /// <summary>
    /// Each API coroutine below reports through one of these delegates, whose second argument is
    /// its response type or a user-info string.
    /// </summary>
    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
    public delegate void GetUserInfoCallback(bool success, string userInfo);

    public class RequestTokenResponse
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    public class AccessTokenResponse
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string UserId { get; set; }
        public string ScreenName { get; set; }
    }

    public static class API
    {
        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback, string callbackUrl)
        {
            yield return null;
            if (callback != null) callback(false, null);
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string verifier, AccessTokenCallback callback)
        {
            yield return null;
            if (callback != null) callback(false, null);
        }

        public static IEnumerator GetUserInfo(string userId, string consumerKey, string consumerSecret, AccessTokenResponse accessToken, GetUserInfoCallback callback)
        {
            yield return null;
            if (callback != null) callback(false, null);
        }
    }
}
