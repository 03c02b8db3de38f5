/*
 * Downloads a game's listed video files from the patch server into the app's persistent data
 * folder and plays them full screen on request. Start launches one download coroutine per file
 * name, and PlayVideo later reads the file from the same local path. Instance is set in Awake and
 * cleared in OnDestroy.
 */
using System;
using System.Collections;
using ALLAVEX;
using UnityEngine;

namespace ALLAVEX
{
    public class MainGameVideoDownloader : MonoBehaviour
    {
        public static MainGameVideoDownloader Instance = null;

        public string m_sGameName;
        public string[] m_sVideoList;

        private string m_sPatchUrl;
        private string m_sStreamAssetPath;
        private void Awake()
        {
            m_sStreamAssetPath = Application.persistentDataPath;
            Instance = this;
        }

        void Start()
        {
            // Without a game name, no downloads start; m_sVideoList is used only past this point.
            if (m_sGameName == null)
            {
                return;
            }

            // Players whose IP country is "CN" download from the TS patch URL, all others from the
            // S3 one.
            m_sPatchUrl = PlayerData.Instance.m_sIPCountry == "CN" ? ArgsCtrl.Instance.m_sPatchUrl_TS : ArgsCtrl.Instance.m_sPatchUrl_S3;

            foreach (string file in m_sVideoList)
            {
                StartCoroutine(StartDownload(m_sPatchUrl + "/Video/" + m_sGameName + "/" + file, file));
            }
        }

        private void OnDestroy()
        {
            Instance = null;
        }


        /// <summary>
        /// Plays only files that already exist on disk; a missing file or empty path logs an error
        /// and returns without playing.
        /// </summary>
        public void PlayVideo(string videoStr)
        {
            string _sVideoPath = GetVideoPath(videoStr);
            string _sPlayVideoPath = string.Empty;
            Debug.Log("[MainGameVideoDownloader] PlayVideo path = " + _sVideoPath, Debug.PrintLevel.all);

            if (string.IsNullOrEmpty(_sVideoPath) || !System.IO.File.Exists(_sVideoPath))
            {
                Debug.LogError("[MainGameVideoDownliader] PlayVideo --> File not exists! file path = " + _sVideoPath);
                return;
            }
            _sPlayVideoPath = _sVideoPath;

            Handheld.PlayFullScreenMovie(_sPlayVideoPath, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
        }

        private string GetVideoPath(string fileName)
        {
            return m_sStreamAssetPath + "/Video/" + m_sGameName + "/" + fileName;
        }

        /// <summary>
        /// Skips the download if the file is already present, then fetches it with WWW, creates the
        /// Video/&lt;game&gt; folders as needed and writes the bytes. A network error or write
        /// failure is logged and ends the coroutine.
        /// </summary>
        IEnumerator StartDownload(string url, string fileName)
        {
            string _sVideoPath = GetVideoPath(fileName);

            Debug.Log("[MainGameVideoDownloader] StreamingAsset path = " + _sVideoPath, Debug.PrintLevel.all);
            Debug.Log("[MainGameVideoDownloader] Download file name = " + fileName, Debug.PrintLevel.all);

            // An existing file is kept as is and never re-downloaded, whatever its content.
            if (System.IO.File.Exists(_sVideoPath))
            {
                Debug.Log("[MainGameVideoDownloader] StartDownload : File exists! file path = " + _sVideoPath, Debug.PrintLevel.all);
                yield break;
            }

            Debug.Log("[MainGameVideoDownloader] StartDownload : Start! url = " + url + "?" + DateTime.Now.ToString("yyyyMMddHHmmss"), Debug.PrintLevel.all);
            // The appended timestamp changes every second, so each request URL differs from
            // earlier ones.
            WWW www = new WWW(url + "?" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            yield return www;

            if (www.error != null)
            {
                Debug.LogError("www.error != null:" + www.error);
                yield break;
            }
            try
            {
                if (!System.IO.Directory.Exists(m_sStreamAssetPath + "/Video"))
                {
                    System.IO.Directory.CreateDirectory(m_sStreamAssetPath + "/Video");
                }
                if (!System.IO.Directory.Exists(m_sStreamAssetPath + "/Video/" + m_sGameName))
                {
                    System.IO.Directory.CreateDirectory(m_sStreamAssetPath + "/Video/" + m_sGameName);
                }

                Debug.Log("[MainGameVideoDownloader] start write:" + _sVideoPath, Debug.PrintLevel.all);

                // FileMode.Create overwrites any partial file left at this path.
                System.IO.FileStream fs = new System.IO.FileStream(_sVideoPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                fs.Write(www.bytes, 0, www.bytes.Length);
                fs.Close();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                yield break;
            }

            www.Dispose();
        }
    }
}
