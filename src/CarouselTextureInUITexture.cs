using UnityEngine;
using System.Collections.Generic;

using System.Collections;
using UnityEngine.Networking;
/// <summary>
/// Rotates downloaded images through one UITexture on a loading screen. Root starts two coroutines.
/// DownloadTexture fetches each URL in turn into m_TextureQueue, and CarouselShowLoadingTexture
/// shows the queue's next texture every four seconds. OnDestroy stops both and destroys the queued
/// textures.
/// </summary>
public class CarouselTextureInUITexture : MonoBehaviour
{
    //LoadingUITexture 開始的預設圖
    public Texture m_DefaultTexture;
    //LoadingUITexture 要換圖的對象
    public UITexture m_LoadingUITexture;

    Queue<Texture> m_TextureQueue;

    Coroutine m_DownloadCor;
    Coroutine m_ShowTextureCor;

    public void Awake()
    {
        // The default image is shown only while UserData's loading-page picture flag is on.
        if (m_DefaultTexture != null && UserData.Instance.m_IsShowingLoadingPageInfoPic)
        {
            m_LoadingUITexture.mainTexture = m_DefaultTexture;
            m_DefaultTexture = null;
        }
    }

    public void Root(string[] _sUrlAry)
    {
        if(_sUrlAry == null)
        {
            return;
        }

        // Downloading starts first. A coroutine runs up to its first yield at once, so the new
        // queue exists before the carousel's first check. Until a download finishes, the carousel
        // changes nothing.
        StratDownloadTexture(_sUrlAry);
        StartCarouselShowLoadingTexture();
    }

    void StartCarouselShowLoadingTexture()
    {
        if(m_ShowTextureCor != null)
        {
            StopCoroutine(m_ShowTextureCor);
        }
        m_ShowTextureCor = StartCoroutine(CarouselShowLoadingTexture());
    }

    void StratDownloadTexture(string[] _sUrlAry)
    {
        if (m_DownloadCor != null)
            StopCoroutine(m_DownloadCor);

        m_DownloadCor = StartCoroutine(DownloadTexture(_sUrlAry));
    }

    IEnumerator DownloadTexture(string[] _sUrlAry)
    {
        if (_sUrlAry == null || _sUrlAry.Length <= 0)
        {
            yield break;
        }

        // Each call replaces the queue, so textures from an earlier Root call are no longer
        // rotated.
        m_TextureQueue = new Queue<Texture>();

        for (int i = 0; i < _sUrlAry.Length; i++)
        {
            var _sUrl = _sUrlAry[i];
            var _req = UnityWebRequestTexture.GetTexture(_sUrl);
            // Requests run one after another; a failed or too-small response is skipped and the
            // loop moves on.
            yield return _req.SendWebRequest();

            //如果沒有error 也不是假檔案
			if (_req.error == null && _req.downloadedBytes > 50)
            {
                m_TextureQueue.Enqueue(((DownloadHandlerTexture)_req.downloadHandler).texture);
            }
        }

    }

    void SetLoadingTexture(Texture _Texture)
    {
        if (_Texture != null)
        {
            m_LoadingUITexture.mainTexture = _Texture;
        }
    }

    IEnumerator CarouselShowLoadingTexture()
    {
        WaitForSeconds _Wait = new WaitForSeconds(4f);

        while (true)
        {
            if (m_TextureQueue != null && m_TextureQueue.Count > 0)
            {
                // Dequeue then enqueue rotates the queue: [A, B, C] shows A and becomes [B, C, A].
                var _Texture = m_TextureQueue.Dequeue();
                SetLoadingTexture(_Texture);
                m_TextureQueue.Enqueue(_Texture);
            }
            // The loop never ends by itself; only StopCoroutine or destroying the object stops it.
            yield return _Wait;
        }
    }

    private void OnDestroy()
    {
        if (m_DownloadCor != null)
        {
            StopCoroutine(m_DownloadCor);
        }

        if (m_ShowTextureCor != null)
        {
            StopCoroutine(m_ShowTextureCor);
        }

        // Rotation re-enqueues every shown texture, so the one currently on the UITexture is among
        // those destroyed here.
        if (m_TextureQueue != null && m_TextureQueue.Count > 0)
        {
            while (m_TextureQueue != null && m_TextureQueue.Count > 0)
            {
                var _Texture = m_TextureQueue.Dequeue();
                if (_Texture != null)
                {
                    Destroy(_Texture);
                }
            }
            m_TextureQueue.Clear();
            m_TextureQueue = null;
        }
    }
}
