// Stand-in for the Facebook Unity SDK (Facebook.Unity): initialises at once, is never signed in. A login comes back
// cancelled, a Graph API call comes back with an error, and there is no deferred app link.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
        IDictionary<string, object> Extras { get; }
    }

    class Result : IGraphResult, ILoginResult, IAppLinkResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        /// <summary>
        /// This is always null here. The Facebook SDK parses RawResult into this dictionary, so
        /// code that reads ResultDictionary gets null even when the JSON set below is present.
        /// </summary>
        public IDictionary<string, object> ResultDictionary { get { return null; } }
        public AccessToken AccessToken { get { return null; } }
        public string Url { get { return null; } }
        public string TargetUrl { get { return null; } }
        public IDictionary<string, object> Extras { get { return null; } }
        public override string ToString() { return RawResult; }
    }

    public class AccessToken
    {
        /// <summary>Always null: nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogOut() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null) callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true,\"is_logged_in\":false}" });
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogInWithReadPermissions(permissions, callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            if (callback != null) callback(new Result { Error = "not signed in", RawResult = "{\"error\":{\"message\":\"not signed in\"}}" });
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                if (callback != null) callback(new Result { RawResult = "{}" });
            }
        }
    }
}
