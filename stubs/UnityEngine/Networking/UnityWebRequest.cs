// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and its handlers over real
// HTTP (see WebTransfer); file:// reads local files. Requests finish on frames.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish() { progress = 1f; Complete(); }
    }

    public class UnityWebRequest : System.IDisposable
    {
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        WebTransfer.Result result;
        UnityWebRequestAsyncOperation operation;

        readonly string url, method;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return result != null; } }
        public bool isNetworkError { get { return result != null && result.networkError != null; } }
        public string error { get { return result == null ? null : result.networkError ?? result.httpError; } }
        public float downloadProgress { get { return result == null ? (operation == null ? -1f : 0f) : 1f; } }
        public ulong downloadedBytes { get { return result == null ? 0UL : (ulong)result.data.Length; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        }

        /// <summary>
        /// No checks here: Unity rejects an empty header name and any header set after the request
        /// was sent.
        /// </summary>
        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public Dictionary<string, string> GetResponseHeaders() { return result == null ? null : new Dictionary<string, string>(result.headers); }

        /// <summary>Starts the request; the returned operation is done on the frame after the response arrives.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation here, whereas Unity throws because the
            // request was already sent.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation();
            WebTransfer.Start(url, method, uploadHandler?.data, uploadHandler?.contentType, requestHeaders, r =>
            {
                result = r;
                if (downloadHandler != null) downloadHandler.Receive(r.data);
                operation.Finish();
            });
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        /// <summary>
        /// Empty body: nothing is aborted or released here, unlike Unity's Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public class DownloadHandler
    {
        byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }

        internal virtual void Receive(byte[] bytes) { m_Data = bytes; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        /// <summary>The downloaded image (size from its header; a 2x2 texture if the data is no PNG/JPEG).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && data != null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(data); }
                return m_Texture;
            }
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle m_Bundle;

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var h = www.downloadHandler as DownloadHandlerAssetBundle;
            if (h == null || h.data == null || www.isNetworkError) return null;
            return h.m_Bundle ?? (h.m_Bundle = AssetBundle.LoadFromMemory(h.data));
        }
    }

    public class UploadHandler
    {
        internal byte[] data { get; set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
