// Stand-in for the Unity engine (WWW, WWWForm): real HTTP like UnityWebRequest (see WebTransfer);
// file:// reads local files. The download finishes on a frame, so a coroutine can yield on it.
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>A form to post; no caller adds fields, so it posts an empty body.</summary>
    public sealed class WWWForm
    {
        internal byte[] data { get { return new byte[0]; } }
    }

    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        WebTransfer.Result result;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, "GET", null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? "GET" : "POST", form?.data) { }

        WWW(string url, string method, byte[] body)
        {
            WebTransfer.Start(url, method, body, body == null ? null : "application/x-www-form-urlencoded", null, r => result = r);
        }

        public bool isDone { get { return result != null; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>Null when the download worked; otherwise the network error or "404 Not Found" style status.</summary>
        public string error
        {
            get
            {
                if (result == null) return null;
                if (result.networkError != null) return result.networkError;
                return result.httpError == null ? null : result.httpError.Substring(result.httpError.IndexOf(' ') + 1);
            }
        }

        public byte[] bytes { get { return result == null ? new byte[0] : result.data; } }
        public int size { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>Header names in upper case, with STATUS holding the status line, as Unity's WWW gives them.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var d = new Dictionary<string, string>();
                if (result == null) return d;
                if (result.status != null) d["STATUS"] = result.status;
                foreach (var h in result.headers) d[h.Key.ToUpperInvariant()] = h.Value;
                return d;
            }
        }

        /// <summary>A new texture from the downloaded image each time.</summary>
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        public AssetBundle assetBundle
        {
            get { return m_Bundle ?? (m_Bundle = isDone && error == null ? AssetBundle.LoadFromMemory(bytes) : null); }
        }

        public void Dispose() { }
    }
}
