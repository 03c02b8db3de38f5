/*
 * Loads one activity-board picture and opens its web page when clicked. Init starts polling every
 * 0.1 s, and the poll drives a small state machine. The state starts at READY_TO_DOWNLOAD,
 * launches the download coroutine, and waits up to 7 seconds. It then reports success or failure
 * once to the finish callback and stops polling. Both the coroutine and the timeout move the state
 * to DOWNLOAD_COMPLETE, so the result is reported either way.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;

namespace FH_LeftRoot
{
    public class FH_ActBoardItem : MonoBehaviour
    {
        [SerializeField]
        private UITexture m_PicTexture;

        /// <summary>
        /// Never assigned before the first poll, so it holds the enum's default value,
        /// READY_TO_DOWNLOAD, and the first poll starts the download.
        /// </summary>
        private BoardItemState m_State;

        private string m_sWebURL = string.Empty;
        private string m_sPicURL = string.Empty;

        private BoardItemState m_LastState = BoardItemState.IDLE;

        private Action<FH_ActBoardItem, bool> m_FinisgEvent; 


        /// <summary>
        /// Seconds the download may run before it is abandoned and reported as a failure.
        /// </summary>
        private float m_fLoadDefaultTime = 7.0f;

        private Timer m_downloadTimer = new Timer();

        /// <summary>
        /// Stays false unless the coroutine actually assigned a texture.
        /// </summary>
        private bool m_bSuccess = false;

        private Coroutine m_DownloadRoutine;


        public void Init(WebViewData _Data, Action<FH_ActBoardItem, bool> _FinishEvent)
        {
            m_sWebURL = _Data.m_sWebURL;
            m_sPicURL = _Data.m_sPicURL;
            m_FinisgEvent = _FinishEvent;
            // Polling starts at once and repeats every 0.1 s until the DOWNLOAD_COMPLETE branch
            // cancels it.
            InvokeRepeating("UpdateStatus", 0, 0.1f);
        }

        public void OnClickInfo()
        {
            // Items without a web URL ignore clicks.
            if (string.IsNullOrEmpty(m_sWebURL))
                return;

            GameObject _panel = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null);
            _panel.GetComponentInChildren<NewsWeb>().OpenWebView(m_sWebURL, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
        }


        private void UpdateStatus()
        {
            if(m_State != m_LastState)
            {
                m_LastState = m_State;
            }

            switch(m_State)
            {
                case BoardItemState.READY_TO_DOWNLOAD:
                    {
                        // The timer is reset here so the timeout counts from the start of the
                        // download, not from Init.
                        m_downloadTimer.Reset();
                        m_DownloadRoutine = StartCoroutine(DownloadADPic(m_sPicURL));
                        m_State = BoardItemState.DOWNLOADING;
                        break;
                    }

                case BoardItemState.DOWNLOADING:
                    {
                        if(m_downloadTimer.IsAbove(m_fLoadDefaultTime))
                        {
                            // Stopping the coroutine prevents a late response from assigning a
                            // texture after the item has already been reported as failed.
                            if (m_DownloadRoutine != null)
                                StopCoroutine(m_DownloadRoutine);
                            m_State = BoardItemState.DOWNLOAD_COMPLETE;
                        }
                        break;
                    }

                case BoardItemState.DOWNLOAD_COMPLETE:
                    {
                        // The callback fires on the next poll after completion and only once,
                        // because polling is cancelled right after.
                        if (m_FinisgEvent != null)
                            m_FinisgEvent(this, m_bSuccess);
                        CancelInvoke("UpdateStatus");
                        break;
                    }
            }
        }


        private IEnumerator DownloadADPic(string fileURL)
        {
            UnityWebRequest _req = UnityWebRequestTexture.GetTexture(fileURL);

            yield return _req.SendWebRequest();

            // Responses with a body of 10 bytes or fewer count as failures even when no error is
            // reported.
            if (_req.error == null &&_req.isNetworkError == false &&_req.downloadHandler.data.Length > 10)
            {
                m_PicTexture.mainTexture = ((DownloadHandlerTexture)_req.downloadHandler).texture;
                m_bSuccess = true;
            }

            // Completion is signalled whether or not the download succeeded.
            m_State = BoardItemState.DOWNLOAD_COMPLETE;
        }


        private void OnDestroy()
        {
            StopAllCoroutines();
            // The downloaded texture is destroyed together with the item.
            if (m_PicTexture != null && m_PicTexture.mainTexture != null)
                Destroy(m_PicTexture.mainTexture);
        }

        private enum BoardItemState
        {
            READY_TO_DOWNLOAD = 0,
            DOWNLOADING,
            DOWNLOAD_COMPLETE,

            //Not Use
            IDLE
        }
    }
}
