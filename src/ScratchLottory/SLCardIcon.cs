/*
 * Drives one scratch-card icon on the mall page. Root stores the card data and builds the UI,
 * which shows placeholder widgets and a loading circle until three textures arrive. SetCardTexture
 * loads the background, cover and logo, either from local cached files or, after
 * StartDownloadTexture, from their URLs. Each successful callback sets a ready flag and calls
 * CheckCardEnabledState, which switches to the real widgets, enables the info button and raises
 * OnDownloadFinsish whenever all three are ready. Sold-out, free-card and level/VIP lock states
 * are layered on top, and RefreshIcon reapplies the first two from server JSON.
 */
using System.Collections;
using UnityEngine;

namespace ScratchLottory
{
  /// <summary>
  /// Icon in mall main page
  /// </summary>
  public class SLCardIcon : MonoBehaviour
  {
    #region Editor inspector properity

    [SerializeField] private Transform m_LoadingCircle;
    [SerializeField] private UITexture m_BackgroundTexture;
    [SerializeField] private UITexture m_CoverTexture;
    [SerializeField] private UISprite m_Default;
    [SerializeField] private Transform m_SoldOutObj;
    [SerializeField] private Transform m_CheckInfoObj;

    [SerializeField] private Transform m_FreeCardObj;
    [SerializeField] private Transform m_FreeCardIsNonCollectedObj;
    [SerializeField] private Transform m_FreeCardIsCollectedObj;
    [SerializeField] private Transform m_FreeCardIsSoltOutObj;
    [SerializeField] private UIWidget[] m_FreeCardUIWidgetAry;

    [SerializeField] private UILabel[] m_PriceLabelAry;
    [SerializeField] private UILabel m_CardID;
    [SerializeField] private NGUISpriteChange[] m_PriceSymbolSpriteChangeAry;

    /// <summary>
    /// Resource name looked up first in bundles and then in Resources when the winner list has to
    /// be created here.
    /// </summary>
    private string m_sWinnerListObjName = "1stPrizeWinners";
    private HonorWindow m_WinnerList;
    [SerializeField] private Transform m_WinnerListCloneRoot;
    
    [SerializeField] private Transform[] m_CardDefaultUIAry;
    [SerializeField] private Transform[] m_CardRealyUIAry;

    [SerializeField] private UIButton m_CheckInfoBen;
    [SerializeField] private UIButton m_FreeCardBen;
    [SerializeField] private NewsTicker m_NewsTicker;

    public System.Action<bool> OnDownloadFinsish;

    [SerializeField] private Color m_WhiteColor = Color.white;
    [SerializeField] private Color m_GrayColor = Color.gray;
    #endregion

    #region varable

    private bool m_isAlreadyDownload;
    public bool isAlreadyDownload
    {
      get { return m_isAlreadyDownload; }
    }

    /// <summary>
    /// Tracks which widget set SetCardActive last showed, so CheckCardEnabledState only toggles on
    /// a real change.
    /// </summary>
    private bool m_isCardEnableNow;
    
    private SLCardIconData m_Data;
    public SLCardIconData Data
    {
      get { return m_Data; }
    }


    private Texture m_LogoTexture;

    /// <summary>
    /// These flags are set only by successful texture callbacks and are never cleared in this
    /// class, so once all are ready the icon stays ready even if a later load fails.
    /// </summary>
    private bool m_isBackgroundTextureReady;
    private bool m_isCoverTextureReady;
    private bool m_isLogoTextureReady;
    public LevelLockBtnCtrl m_LevelLockBtnCtrl;
    public MultLangBehaviour m_VipAndLvMultlanB,m_VipMultlanB,m_LvMultlanB;
    public MultipleVipSpriteSetter m_LvAndVipSetter, m_VipSetter;
    #endregion


    /// <summary>
    /// Must be called before the other members, since most of them dereference m_Data without a
    /// null check.
    /// </summary>
    public void Root(SLCardIconData _Data)
    {
      m_Data = _Data;

      SetUI();
    }

    #region UI

    private void SetUI()
    {
      // Starts on the placeholder set with the loading circle on; texture callbacks switch to the
      // real widgets later.
      SetCardActive(false);

      SetCardID();

      // Without the download flag this loads the cached local files right away, with no frame
      // waits between them.
      StartCoroutine(SetCardTexture());

      SetPriceUI();

      // Order matters: SetFreeCardUI runs after SetSoldOutUI because a free card hides the
      // sold-out and info objects that SetSoldOutUI has just set.
      SetSoldOutUI(m_Data.isSoldOut);
      SetFreeCardUI(m_Data.isFree, m_Data.isFreeCardToUse, m_Data.isSoldOut);
      CheckCanBuyLimit();
    }

    public bool CheckNumberModuleExist()
    {
      return SLCtrl.Instance.IsNumberModuleExist(m_Data.iType, m_Data.iLayout);
    }

    public void StartDownloadTexture()
    {
      // Set before the loads start, so isAlreadyDownload reads true while they are in flight, and
      // even if they fail.
      m_isAlreadyDownload = true;

      StartCoroutine(SetCardTexture(true));
    }

    public void RefreshIcon(JSON _JsData)
    {
      if(_JsData == null)
        return;

      // Payloads without sold_out are ignored entirely, so is_free and free_card_to_use are only
      // read together with it.
      if (!_JsData.fields.ContainsKey("sold_out"))
        return;

      m_Data.SetIsSoldOut = _JsData.ToBoolean("sold_out");
      m_Data.SetIsFree = _JsData.ToBoolean("is_free");
      m_Data.SetIsFreeCardToUse = _JsData.ToBoolean("free_card_to_use");

      SetSoldOutUI(m_Data.isSoldOut);
      SetFreeCardUI(m_Data.isFree, m_Data.isFreeCardToUse, m_Data.isSoldOut);
    }
    #endregion
    private void SetLoadingCircleEnabled(bool _isEnabled)
    {
      if (m_LoadingCircle.gameObject.activeInHierarchy != _isEnabled)
      {
        m_LoadingCircle.gameObject.SetActive(_isEnabled);

      }
    }

    private void SetCardID()
    {
      m_CardID.text = m_Data.sID;
    }

    private void SetPriceUI()
    {
      // The coin price wins when it is positive; otherwise the gem price is shown. For example,
      // coin 0 and gem 50 shows "50" with sprite index 1. N0 adds group separators and drops
      // decimals.
      double fPrice = (m_Data.dPriceCoin > 0) ? m_Data.dPriceCoin : m_Data.dPriceGem;
      for (int i = 0; i < m_PriceLabelAry.Length; i++)
      {
        m_PriceLabelAry[i].text = fPrice.ToString("N0");
      }

      int iSpriteIndex = (m_Data.dPriceCoin > 0) ? 0 : 1;
      for (int i = 0; i < m_PriceSymbolSpriteChangeAry.Length; i++)
      {
        m_PriceSymbolSpriteChangeAry[i].ChangeSprite(iSpriteIndex);
      }
    }

    private void SetSoldOutUI(bool _isSoldOut)
    {
      SetWinnerListActive(_isSoldOut);

      m_SoldOutObj.gameObject.SetActive(_isSoldOut);
      m_CheckInfoObj.gameObject.SetActive(!_isSoldOut);

      // Dimming goes one way only: a later refresh to not sold out does not restore the colors.
      if (_isSoldOut)
      {
          Color c = new Color(0.6f, 0.6f, 0.6f);
          m_BackgroundTexture.color = c;
          m_CoverTexture.color = c;
          m_Default.color = c;
      }
    }

    private void SetFreeCardUI(bool _isFree, bool _isCanCollect, bool _isSoldOut)
    {
      m_FreeCardObj.gameObject.SetActive(_isFree);

      if (_isFree)
      {
        m_SoldOutObj.gameObject.SetActive(false);
        m_CheckInfoObj.gameObject.SetActive(false);
        // A free card shows exactly one of the collected, collectable or sold-out badges. The
        // collect button is enabled only when the card is collectable and not sold out.
        if (!_isSoldOut)
        {
          m_FreeCardIsCollectedObj.gameObject.SetActive(!_isCanCollect);
          m_FreeCardIsNonCollectedObj.gameObject.SetActive(_isCanCollect);
          m_FreeCardIsSoltOutObj.gameObject.SetActive(_isSoldOut);
          m_FreeCardBen.isEnabled = _isCanCollect;
        }
        else
        {
          m_FreeCardIsSoltOutObj.gameObject.SetActive(_isSoldOut);
          m_FreeCardIsCollectedObj.gameObject.SetActive(false);
          m_FreeCardIsNonCollectedObj.gameObject.SetActive(false);
          m_FreeCardBen.isEnabled = false;
        }


        // Like the sold-out dimming, this graying is not undone when the state changes back.
        if (_isSoldOut || !_isCanCollect)
        {
          for (int i = 0; i < m_FreeCardUIWidgetAry.Length; i++)
          {
            m_FreeCardUIWidgetAry[i].color = m_GrayColor;
          }
        }
      }
    }

    /// <summary>
    /// When all textures are ready, this marks the icon downloaded and raises OnDownloadFinsish on
    /// every call, but calls SetCardActive only if the real widgets are not already showing. When
    /// not ready, it only acts if the real widgets are currently showing.
    /// </summary>
    private void CheckCardEnabledState()
    {
      bool isActive = false;

      if (IsTextureReady)
      {
        m_isAlreadyDownload = true;

        if (OnDownloadFinsish != null)
        {
          OnDownloadFinsish(true);
        }

        if (m_isCardEnableNow == false)
        {
          isActive = true;
        }
        else
        {
          return;
        }
      }
      else
      {
        if (m_isCardEnableNow == true)
        {
          isActive = false;
        }
        else
        {
          return;
        }
      }

      SetCardActive(isActive);
    }

    private void SetCardActive(bool _isActive)
    {
      m_isCardEnableNow = _isActive;

      for (int i = 0; i < m_CardDefaultUIAry.Length; i++)
      {
        m_CardDefaultUIAry[i].gameObject.SetActive(!_isActive);
      }

      for (int i = 0; i < m_CardRealyUIAry.Length; i++)
      {
        m_CardRealyUIAry[i].gameObject.SetActive(_isActive);
      }

   
      // The info button follows texture readiness alone; the lock and sold-out checks happen on
      // click.
      m_CheckInfoBen.isEnabled = _isActive;

      SetLoadingCircleEnabled(!_isActive);
    }

    public bool IsTextureReady
    {
      get
      {
        // The logo texture is never assigned to a widget; only the success of its load counts
        // toward readiness.
        bool isReady = (m_isBackgroundTextureReady && m_isCoverTextureReady && m_isLogoTextureReady);

        return isReady;
      }
    }

    private void SetWinnerListActive(bool _isActive)
    {
      //如果前面載入失敗會沒有攜帶物件，嘗試自己load
      if (m_WinnerList == null) 
      {
        GameObject honorWindow = null;

        honorWindow = BundleCtrl.Instance.GetResObject(m_sWinnerListObjName) as GameObject;
        if (honorWindow == null)
        {
          honorWindow = Resources.Load(m_sWinnerListObjName) as GameObject;
        }

        if (honorWindow != null)
        {
          // Scale is reset to one after parenting under the clone root.
          honorWindow = Instantiate(honorWindow, m_WinnerListCloneRoot);
          honorWindow.transform.localScale = Vector3.one;
          m_WinnerList = honorWindow.GetComponent<HonorWindow>();
        }
      }

      if (m_WinnerList != null)
      {
        m_WinnerList.gameObject.SetActive(_isActive);
        // The card id is pushed every time, even when the list is being hidden.
        m_WinnerList.SetData(m_Data.sID);
      }
    }

    #region UI callback

    public void ClickCheckInfoBtn()
    {
      LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SCRATCH_CARD_CLICK_CARD);

      // Locked cards only play the lock animation and open no popup.
      if(!m_Data.bCanBuy)
      {
        m_LevelLockBtnCtrl.DoTweenLockScale();
        return;
      }
      else if(!CheckNumberModuleExist())
      {
        // The popup calls back "ReLogin" on this object, which reloads the login scene.
        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.SL_CARD_NEED_UPDATE_NEW_BUNDLE), gameObject, "ReLogin", false, true);
      }
      else
      {
        if (IsTextureReady && !m_Data.isSoldOut)
        {
          PopupInfoWindow();
        }
      }
    }
    public void ReLogin()
    {
      if (LoadSceneManager.Instance != null)
      {
        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login, true, string.Empty);
      }
    }

    #endregion
    #region Texture

    private IEnumerator SetCardTexture(bool _isDownload = false)
    {
      //主線程優先處理UI
      if(_isDownload)
        yield return new WaitForEndOfFrame();
      
      // Background, cover and logo are requested in that order, but no completion order is
      // assumed; readiness needs all three flags.
      SetTexture(SLTextureType.BACKGROUND, _isDownload);

      // 再次讓開主線
      if (_isDownload)
        yield return new WaitForEndOfFrame();

      SetTexture(SLTextureType.COVER, _isDownload);

      //主線程優先處裡UI
      if (_isDownload)
        yield return new WaitForEndOfFrame();

      SetTexture(SLTextureType.LOGO, _isDownload);
    }

    private void SetTexture(SLTextureType _TextureType, bool _NeedDownload)
    {
      string sPicFileName = string.Empty;
      string sPicUrl = string.Empty;
      DownloadTextureData.OnLoadTextureFinish onFinish = new DownloadTextureData.OnLoadTextureFinish(DownloadTextureCallBackFunc);

      switch (_TextureType)
      {
        case SLTextureType.BACKGROUND:
          sPicFileName = m_Data.GetBackgroundPicFileName;
          sPicUrl = m_Data.sBackgroundPicUrl;
          break;
        case SLTextureType.COVER:
          sPicFileName = m_Data.GetCoverPicFileName;
          sPicUrl = m_Data.sCoverPicUrl;
          break;
        case SLTextureType.LOGO:
          sPicFileName = m_Data.GetLogoPicFileName;
          sPicUrl = m_Data.sLogoPicUrl;
          break;
      }

      // Both branches go through LoadTextureByNetURL and differ only in the source: the remote URL
      // from the data, or a local URL built from the cached file name.
      if(_NeedDownload)
      {
        DownloadTextureData loadInfo = new DownloadTextureData(sPicUrl, _TextureType, onFinish);
        StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(loadInfo));
      }
      else
      {
        string sFullPath = Downloader.GetLocalPath(Downloader.FileType.CRMPic, sPicFileName);
        sFullPath = Downloader.GetLocalURL(Downloader.FileType.CRMPic, sPicFileName);

        DownloadTextureData loadInfo = new DownloadTextureData(sFullPath, _TextureType, onFinish);
        StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(loadInfo));
      }
    }

    private void DownloadTextureCallBackFunc(bool _isSuccess, DownloadTextureData _Data)
    {
      // A failure leaves the ready flag false, so the icon stays on placeholders with the loading
      // circle showing.
      if(!_isSuccess)
        return;

      switch (_Data.m_TextureType)
      {
        case SLTextureType.BACKGROUND:
          // Uses the texture carried in the data if it is set; otherwise it uses the one held by
          // the request's texture download handler.
          m_BackgroundTexture.mainTexture = _Data.m_Texture != null ? _Data.m_Texture : ((UnityEngine.Networking.DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
          m_isBackgroundTextureReady = true;
          break;
        case SLTextureType.COVER:
          m_CoverTexture.mainTexture = _Data.m_Texture != null ? _Data.m_Texture : ((UnityEngine.Networking.DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
          m_isCoverTextureReady = true;
          break;
        case SLTextureType.LOGO:
          m_isLogoTextureReady = true;
          break;
      }

      CheckCardEnabledState();
    }
    #endregion

    public void SetNewsTicker(string[] contents, float interval)
    {
      // Sold-out cards keep their ticker unchanged.
      if (!m_Data.isSoldOut)
        m_NewsTicker.SetContents(contents, interval);
    }

    /// <summary>
    /// Sends the card id, picture URLs, both prices and buy limits to the package popup.
    /// </summary>
    private void PopupInfoWindow()
    {
      JSON js = new JSON();

      js["card_id"] = m_Data.sID;

      //顯示用
      js["background_pic"] = m_Data.sBackgroundPicUrl;
      js["cover_pic"] = m_Data.sCoverPicUrl;
      js["logo_pic"] = m_Data.sLogoPicUrl;

      JSON js_p = new JSON();
      js_p["coin"] = m_Data.dPriceCoin;
      js_p["gem"] = m_Data.dPriceGem;
      js["price"] = js_p;
      js["is_free"] = m_Data.isFree;
      js["can_buy"] = m_Data.bCanBuy;
      js["can_buy_lv"] = m_Data.iCanBuyLv;
      js["can_buy_vip_lv"] = m_Data.iCanBuyVipLv;
      PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SL_CARD_PACKAGE, js, true, true, false);
    }

    #region MonoBehaviour Call Funtion
    /// <summary>
    /// Drops the download listener and the texture references; the ready flags and m_Data are left
    /// as they are.
    /// </summary>
    public void Clean()
    {
      OnDownloadFinsish = null;

      m_BackgroundTexture.mainTexture = null;
      m_CoverTexture.mainTexture = null;
    }

    #endregion
    #region LevelBtn
    private void CheckCanBuyLimit() 
    {
      if (m_Data == null)
      {
        Debug.LogError("CheckCanBuyLimit fail, data is null");
        return;
      }
      // The lock UI applies only when the card cannot be bought and both thresholds are nonzero.
      // For example, with Lv 20 and VIP 3 required, a player at Lv 10 VIP 1 gets the combined
      // label, while a player at Lv 25 VIP 2 gets the VIP label with sprite index 2.
      if (!m_Data.bCanBuy && m_Data.iCanBuyLv != 0 && m_Data.iCanBuyVipLv != 0)
      {
        int iCanBuyLv = m_Data.iCanBuyLv;
        int iCanBuyVipLv = m_Data.iCanBuyVipLv;
        if (UserData.Instance.m_iLv <iCanBuyLv && UserData.Instance.m_iVIPLv < iCanBuyVipLv)
        {
          m_VipAndLvMultlanB.SetLabelString("label_lv", iCanBuyLv.ToString());
          m_VipAndLvMultlanB.gameObject.SetActive(true);
          m_VipMultlanB.gameObject.SetActive(false);
          m_LvMultlanB.gameObject.SetActive(false);
          // VIP sprite indices start at zero, hence the minus one.
          m_LvAndVipSetter.SetSpriteVip(iCanBuyVipLv - 1);
          m_LvAndVipSetter.gameObject.SetActive(true);
          m_VipSetter.gameObject.SetActive(false);

        }
        else if (UserData.Instance.m_iVIPLv < iCanBuyVipLv)
        {
          m_VipMultlanB.gameObject.SetActive(true);
          m_LvMultlanB.gameObject.SetActive(false);
          m_VipAndLvMultlanB.gameObject.SetActive(false);
          m_VipSetter.SetSpriteVip(iCanBuyVipLv - 1);
          m_LvAndVipSetter.gameObject.SetActive(false);
          m_VipSetter.gameObject.SetActive(true);
        }
        else if (UserData.Instance.m_iLv < iCanBuyLv)
        {
          // The level-only branch leaves both VIP sprite setters as they were.
          m_LvMultlanB.SetLabelString("label_lv", iCanBuyLv.ToString());
          m_LvMultlanB.gameObject.SetActive(true);
          m_VipMultlanB.gameObject.SetActive(false);
          m_VipAndLvMultlanB.gameObject.SetActive(false);
        }
        // The lock control is shown whenever the outer condition holds, even if the player already
        // meets both thresholds.
        m_LevelLockBtnCtrl.gameObject.SetActive(true);
        m_LevelLockBtnCtrl.Set(iCanBuyLv, iCanBuyVipLv);
      }
      else 
      {
        m_LevelLockBtnCtrl.gameObject.SetActive(false);
      }
    }
    #endregion
  }
}
