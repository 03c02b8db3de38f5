/*
 * Builds and maintains the scratch-card icon list in the lobby. CreateIcon instantiates one icon
 * per data entry, one per frame, then downloads icon textures one at a time and requests the news
 * ticker. RefreshIcon and UpdateNewTickers route server data to the icon whose Data.sID matches
 * the card id, and each ticker reply schedules the next ticker request. Clean stops icon creation
 * and the download timeout, then destroys every icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ScratchLottory
{
    public class SLLobbyCardMenu : MonoBehaviour
    {
        //--Constant value---------------------------------------------
        static float DEFAULT_NEWS_TICKER_UPDATE_FREQUENCY = 60f;
        /// <summary>
        /// Interval passed to each icon's ticker when its entry has no interval_time.
        /// </summary>
        static float DEFAULT_NEWS_TICKER_INTERVAL_TIME = 3f;
        //--Serilize field---------------------------------------------
        [SerializeField] private Transform m_IconCreateRoot;
        [SerializeField] private GameObject m_SLCardIconPrefab;
        [SerializeField] private UIPanel m_CardMenuScrollView;
        [SerializeField] private UIGrid m_Grid;
        //--Variable---------------------------------------------

        private SLCardIcon[] m_IconAry;
        private Coroutine m_CreateIconCor;

        //SL Icon download time out coroutine
        private Coroutine m_DownloadTextureTimeOutCor; 

        public void Init()
        {
            SetScrollViewSize();
        }

        public void RefreshIcon(JSON _JsData)
        {
            if (_JsData == null || m_IconAry == null) return;
            // Accepts either the reply wrapper or its inner data object.
            if (_JsData.fields.ContainsKey("data")) _JsData = _JsData.ToJSON("data");
            string sCardID = _JsData.ToString("card_id");
            SLCardIcon TargetSLCard = findSLCard(sCardID);
            if (TargetSLCard != null) TargetSLCard.RefreshIcon(_JsData);
        }

        private SLCardIcon findSLCard(string _sCardID)
        {
            for (int i = 0; i < m_IconAry.Length; ++i)
            {
                if (m_IconAry[i] == null) continue;
                // This is a linear search by id: with duplicate ids the first icon wins, and null
                // slots are skipped because creation may still be running.
                if (_sCardID == m_IconAry[i].Data.sID)
                {
                    return m_IconAry[i];
                }
            }

            return null;
        }

        public void UpdateNewTickers(JSON _JsData)
        {
            if (_JsData == null || m_IconAry == null) return;
            if (_JsData.fields.ContainsKey("data")) _JsData = _JsData.ToJSON("data");

            //News
            if (_JsData.fields.ContainsKey("cards"))
            {
                JSON js = _JsData.ToJSON("cards");
                foreach (string sCardID in js.fields.Keys)
                {
                    SLCardIcon slCard = findSLCard(sCardID);
                    JSON jsNews = js.ToJSON(sCardID);
                    string[] newsAry = jsNews.ToArray<string>("content");
                    // A card whose content array is empty is skipped and keeps its current ticker.
                    if(newsAry.Length <= 0) continue;//Jump Empty Ticker data

                    float interval = DEFAULT_NEWS_TICKER_INTERVAL_TIME;
                    if (jsNews.fields.ContainsKey("interval_time"))
                    {//Custom set interval
                        interval = jsNews.ToFloat("interval_time");
                    }

                    // Card ids with no matching icon are ignored.
                    if (slCard != null) slCard.SetNewsTicker(newsAry, interval);
                }
            }

            //News Frequency
            float updateFrequency = DEFAULT_NEWS_TICKER_UPDATE_FREQUENCY;
            if (_JsData.fields.ContainsKey("frequency"))
            {//Custom set frequency
                updateFrequency = _JsData.ToFloat("frequency");
            }

            //Call next Announce
            StartCoroutine(NewTickersRecall(updateFrequency));
        }

        IEnumerator NewTickersRecall(float frequency)
        {
            yield return new WaitForSeconds(frequency);
            SLCtrl.Instance.GetSLCardNewsTicker();
        }

        public void Clean()
        {
            if (m_CreateIconCor != null) StopCoroutine(m_CreateIconCor);
            if (m_DownloadTextureTimeOutCor != null) StopCoroutine(m_DownloadTextureTimeOutCor);

            if(m_IconAry != null)
            {
                for (int i = 0; i < m_IconAry.Length; ++i)
                {
                    if (m_IconAry[i] != null)
                    {
                        m_IconAry[i].Clean();
                        Destroy(m_IconAry[i].gameObject);
                    }
                }

                m_IconAry = null;
            }
            
        }

        public void CreateIcon(SLCardIconData[] _DataAry)
        {
            if (_DataAry == null)
            {
                Debug.LogError("SL Menu data is null");
                return;
            }

            if (m_CreateIconCor != null) StopCoroutine(m_CreateIconCor);
            m_CreateIconCor = StartCoroutine(CreateIconCor(_DataAry));
        }

        private IEnumerator CreateIconCor(SLCardIconData[] _DataAry)
        {
            // The array exists before any icon does, so lookups during creation can meet null
            // slots.
            m_IconAry = new SLCardIcon[_DataAry.Length];
            for (int i = 0; i < _DataAry.Length;)
            {
                // One icon is created per frame, and i advances only after that icon is set up.
                yield return new WaitForEndOfFrame();
                GameObject _GO = Instantiate(m_SLCardIconPrefab, m_IconCreateRoot);
                _GO.transform.localScale = Vector3.one;
                _GO.name = _DataAry[i].sID;
                m_IconAry[i] = _GO.GetComponent<SLCardIcon>();

                m_IconAry[i].Root(_DataAry[i]);
                // The grid is repositioned after each icon so the list grows in place.
                m_Grid.Reposition();
                ++i;
            }
            
            yield return new WaitForEndOfFrame();
            StartIconDownload();
            
            // The ticker is requested only after every icon exists, so its reply can reach each
            // card.
            SLCtrl.Instance.GetSLCardNewsTicker();
        }

        /// <summary>
        /// Downloads run one at a time in array order. The first icon not yet downloaded gets the
        /// finish callback, starts its download and arms a 3 s timeout, then the loop stops; icons
        /// already downloaded have their callback cleared. The next scan comes from a successful
        /// finish or from the timeout, and a timeout scan starts the same icon again if it is still
        /// not downloaded.
        /// </summary>
        private void StartIconDownload()
        {
            //Start download icon texture by order
            if (m_IconAry != null)
            {
                for (int i = 0; i < m_IconAry.Length; ++i)
                {
                    if (m_IconAry[i] != null)
                    {
                        if (m_IconAry[i].isAlreadyDownload == false)
                        {
                            m_IconAry[i].OnDownloadFinsish += IconDownloadFinishCallback;
                            m_IconAry[i].StartDownloadTexture();
                            StartDownloadTimeOutCor();
                            break;
                        }
                        else
                        {
                            m_IconAry[i].OnDownloadFinsish = null;
                        }
                    }
                }
            }
        }

        private void StartDownloadTimeOutCor()
        {
            // Any running timeout is stopped first, so only one timeout runs at a time.
            if(m_DownloadTextureTimeOutCor != null) StopCoroutine(m_DownloadTextureTimeOutCor);
            m_DownloadTextureTimeOutCor = StartCoroutine(DownloadTextureTimeOutCor());
        }

        IEnumerator DownloadTextureTimeOutCor()
        {
            yield return new WaitForSeconds(3f);
            StartIconDownload();
        }

        private void IconDownloadFinishCallback(bool _isSuccess)
        {
            // A failed download does nothing here, and the running timeout triggers the next scan
            // instead.
            if (_isSuccess)
            {
                if (m_DownloadTextureTimeOutCor != null) StopCoroutine(m_DownloadTextureTimeOutCor);
                StartIconDownload();
            }
        }

        private void SetScrollViewSize()
        {
            float shadeRate = BaseFunc.GetResizeRate(1.5f);
            // The clip width follows the screen width converted into UI units, while the height is
            // a fixed 1500.
            float fTrueScreenWidth = (Screen.width / BaseFunc.GetRootPixelMultiplier()) / shadeRate * BaseFunc.s_f1136x640ScaleSize;
            float fScreenHeightLimit = 1500f;

            m_CardMenuScrollView.baseClipRegion = new Vector4(0f, 0f, fTrueScreenWidth, fScreenHeightLimit);
        }
    }
}
