/*
 * Popup for the scratch-card notice. SetData sets the title and content and downloads the cover
 * and background images through SLCtrl, and the card view appears only once both textures have
 * arrived, with a loading block shown until then. The buttons depend on DragonCtrl.State: in the
 * scratch-lottery lobby an OK button, elsewhere a button that loads the lobby scene. ClickXButton
 * and OnDestroy call SLCtrl.OnFinishFreeCardNotice at most once between them, and outside the
 * lobby destroying the window also cleans SLCtrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ScratchLottory
{
    public class SLNoticeWindow : PopUpMessageBaseData
    {
        [SerializeField] private UILabel m_TitleLabel;
        [SerializeField] private UILabel m_ContentTextLabel;
        [SerializeField] private UITexture m_CoverUITexture;
        [SerializeField] private UITexture m_BackgroundUITexture;
        [SerializeField] private GameObject m_CardNumberGobj;
        [SerializeField] private GameObject m_GoToSLLobbyBtnGobj;
        [SerializeField] private GameObject m_OkBtnGobj;

        Texture m_CoverTextureImg;
        Texture m_BackgroundTextureImg;

        /// <summary>
        /// This guard stops the close path and the destroy path from both calling
        /// OnFinishFreeCardNotice.
        /// </summary>
        bool _bFinishFreeCardNotice = false;

        #region binding method

        // Use this for initialization
        void Start()
        {
            Init();
        }

        void OnDestroy()
        {
            if (SLCtrl.Instance.OnFinishFreeCardNotice != null && !_bFinishFreeCardNotice)
            {
                SLCtrl.Instance.OnFinishFreeCardNotice();
                _bFinishFreeCardNotice = true;
            }

            if (DragonCtrl.State != DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY) 
            {
                // Inside the lobby this cleanup is left to SLLobbyHost, which cleans SLCtrl when
                // it is destroyed.
                SLCtrl.Instance.Clean();
            }
        }

        #endregion

        public void Init()
        {
            //data 只會有1個
            SortPanelDepth();
            // The loading block stays on until both textures are in place.
            ShowLoadingScreenBlock(true);

            if (DragonCtrl.State == DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY) 
            {
                //Lobby
                m_OkBtnGobj.SetActive(true);
                m_GoToSLLobbyBtnGobj.SetActive(false);
            }
            else
            {
                //Game
                m_OkBtnGobj.SetActive(false);
                m_GoToSLLobbyBtnGobj.SetActive(true);
            }
            ShowRoot();
        }

        private void ShowRoot()
        {
            ShowBlackScreenBlock(true);
            ShowUIRoot(true);
        }

        public override void SetData(JSON _DataJson)
        {
            try
            {
                m_TitleLabel.text = _DataJson.ToString("title");
                m_ContentTextLabel.text = _DataJson.ToString("content");

                string Cover_Pic_Url = _DataJson.ToString("cover_pic");
                string Background_Pic_Url = _DataJson.ToString("background_pic");

                // Both downloads share one callback, which tells them apart by texture type.
                DownloadTextureData.OnLoadTextureFinish _Delegate = DownloadTextureCallback;

                // The download folders are set to the persistent data path before either download
                // starts.
                Downloader.s_sDocumentFolder = Application.persistentDataPath;
                Downloader.s_sCacheFolder = Application.persistentDataPath;

                DownloadTextureData coverData = new DownloadTextureData(Cover_Pic_Url, SLTextureType.COVER, _Delegate, 3);
                StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(coverData));

                DownloadTextureData backgroundData = new DownloadTextureData(Background_Pic_Url, SLTextureType.BACKGROUND, _Delegate, 3);
                StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(backgroundData));

            }
            catch (System.Exception exc)
            {
                Debug.LogError(exc.ToString());
            }
        }

        #region Button event
        /// <summary>
        /// Click property button to Scratch Card lobby
        /// </summary>
        public void ClickGoToScratchCardLobby()
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.ScratchLotteryLobby, true, string.Empty);
        }


        IEnumerator CheckDownloadTime()
        {
            yield return new WaitForSeconds(5);
            if (SLCtrl.Instance.OnFinishFreeCardNotice != null)
            {
                SLCtrl.Instance.OnFinishFreeCardNotice();
            }
            base.ClickXButton(null);
        }
        #endregion


        #region Download Picture method
        private void DownloadTextureCallback(bool _isSuccess, DownloadTextureData _Data)
        {
            // A failed download leaves its texture null, so the card view never shows and the
            // loading block stays on.
            if (_isSuccess == false) return;

            switch (_Data.m_TextureType)
            {
                case SLTextureType.BACKGROUND:
                    // Uses the texture already on the data if there is one, otherwise the one held
                    // by the request's texture download handler.
                    m_BackgroundTextureImg = _Data.m_Texture != null ? _Data.m_Texture : ((DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
                    break;
                case SLTextureType.COVER:
                    m_CoverTextureImg = _Data.m_Texture != null ? _Data.m_Texture : ((DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
                    break;
            }

            CheckCardEnabledState();
        }

        private void CheckCardEnabledState()
        {
            // Textures can arrive in either order, and only the second arrival shows the card.
            if (m_BackgroundTextureImg != null && m_CoverTextureImg != null)
            {
                ShowLoadingScreenBlock(false);
                
                m_CoverUITexture.mainTexture = m_CoverTextureImg;
                m_BackgroundUITexture.mainTexture = m_BackgroundTextureImg;

                m_CardNumberGobj.SetActive(true);
            }
        }
        #endregion

        public override void ClickXButton(JSON js = null)
        {
            if (SLCtrl.Instance.OnFinishFreeCardNotice != null && !_bFinishFreeCardNotice)
            {
                SLCtrl.Instance.OnFinishFreeCardNotice();
                _bFinishFreeCardNotice = true;
            }

            // The base close runs after the notice callback, so the callback fires before the
            // window closes.
            base.ClickXButton(js);
        }
    }
}
