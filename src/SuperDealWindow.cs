/*
 * Shows a pop-up carousel of timed sale offers read from
 * SuperDealCtrl.Instance.m_SuperDealInfoAry. Init blocks the screen and logs the offers to the
 * server. It then runs LoadAllPic alongside a 10-second LoadTimeOut. Once every background texture
 * has loaded, it spawns either one SuperDealMsg or three slots laid out around the requested first
 * page. Swipes and arrow buttons move m_iCurrentSuperDealIndex and play a slide that recycles
 * slots through the spawn pool. A buy click on the centred offer places an order through BuyCtrl,
 * and the purchase result closes the window through ClickXButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ark;
using System;

public class SuperDealWindow : PopUpMessageBase {
    /// <summary>
    /// 一次可從後台接受幾個特賣
    /// </summary>
    readonly int m_DisplayMsgMaxAmount = 3;
    /// <summary>
    /// Horizontal distance between neighbouring slots. The three slots sit at x = -850, 0 and 850,
    /// and an incoming slot starts two spacings out, at ±1700.
    /// </summary>
    readonly float  m_MsgSpacing = 850f;
    /// <summary>
    /// Scale given to the side slots; the centred slot is scaled to Vector3.one.
    /// </summary>
    public Vector3 m_DecScaleV3 = new Vector3(0.5f, 0.5f, 0.5f);
    
    /// <summary>
    /// Index into m_SuperDealInfoAry of the offer in the centre slot. Buy clicks read their
    /// products from this entry, so it must stay in step with what the carousel shows.
    /// </summary>
    int m_iCurrentSuperDealIndex = 0;
    int m_iSuperDealAmount;
    /// <summary>
    /// Set for the whole slide animation; it blocks further slides and buy clicks until the slot
    /// array has been reordered.
    /// </summary>
    bool m_bIsMoveProcess;
    /// <summary>
    /// Set from sending an order until BuyProductCallback runs, so a second buy click is ignored in
    /// between.
    /// </summary>
    bool m_bIsBuyProcess;
    float m_fMsgRootChangeAnimaDuration = 0.5f;
    ProductInfo m_ProductInfo;
    /// <summary>
    /// One texture per offer, in the same order as m_SuperDealInfoAry; this window destroys them in
    /// OnDestroy.
    /// </summary>
    Texture2D[] m_SuperDealTextureAry;
    Coroutine m_ChangeSuperDealCoroutine;
    Coroutine m_DownloadADPicCoroutine;

    [SerializeField] GameObject m_LeftArrowGobj;
    [SerializeField] GameObject m_RightArrowGobj;
    [SerializeField] Transform m_SuperDealMsgRoot;
    [SerializeField] Transform m_SuperDealMsgPrefab;
    [SerializeField] PathologicalGames.SpawnPool m_SuperDealMsgPool;
    /// <summary>
    /// Slots currently shown, from left to right; in carousel mode index 1 is the centre.
    /// </summary>
    SuperDealMsg[] m_DisplaySuperDealMsgAry;

    [HideInInspector]
    public System.Action m_OnWindowClose;

    float m_fSliceStart = 0;
    int m_FirstIndex = 0;
    /// <summary>
    /// True only while LoadAllPic is running; LoadTimeOut checks it to decide whether to give up.
    /// </summary>
    bool m_isLoading = false;
    List<Items.ItemObjCtrl> _RefItemList = new List<Items.ItemObjCtrl>();
    /// <summary>
    /// Event name of the offer to centre first; if no offer matches, the carousel starts at index
    /// 0.
    /// </summary>
    string m_FirstPageName = string.Empty;

    /// <summary>
    /// Swipe handling records the touch x on press and compares it on release. A move of more than
    /// 10 pixels picks a direction: pressing at 500 and releasing at 480 gives 20, so the next
    /// offer slides in from the right. Nothing happens with one texture or none.
    /// </summary>
    void OnPress(bool bPress) {
        if(m_SuperDealTextureAry == null || m_SuperDealTextureAry.Length <= 1) {
            return;
        }

        if(bPress) {
            m_fSliceStart = Input.GetTouch(0).position.x;
        }
        else {
            float CatchPos = m_fSliceStart;
            CatchPos = Input.GetTouch(0).position.x;
            if(m_fSliceStart - CatchPos > 10) {
                ChangeNextSuperDeal();
            }
            else if(CatchPos - m_fSliceStart > 10) {
                ChangePreviousSuperDeal();
            }
        }
    }

    //Remove Listener
    void OnDestroy() {
        // Unhooks the handlers this window added, so BuyCtrl and the slots stop holding this
        // window's methods.
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        if(m_DisplaySuperDealMsgAry != null) {
            for(int i = 0; i < m_DisplaySuperDealMsgAry.Length; i++) {
                m_DisplaySuperDealMsgAry[i].ClickBuyBtn -= ClickBuyBtnMakeOrder;
            }
        }
        // Textures produced by WWW are not freed along with the window, so each loaded one is
        // destroyed here.
        if (m_SuperDealTextureAry != null) {
            for (int i = 0, iLength = m_SuperDealTextureAry.Length; i < iLength; i++) {
                Destroy(m_SuperDealTextureAry[i]);
            }
        }
        
        for (int i = 0; i < _RefItemList.Count; i++) {
            Destroy(_RefItemList[i].gameObject);
        }
        _RefItemList.Clear();

        // Runs for a normal close. The early-close paths clear the delegate after invoking it, so
        // it does not run a second time here.
        if(m_OnWindowClose != null) {
            m_OnWindowClose();
        }
    }

    /// <summary>
    /// 初始化特賣介面，因應先後順序，對缺圖片，同缺buyID，資料異常，皆不做任何操作，否則會藏一個沒資料的特賣介面蓋住後續流程
    /// </summary>
    public void Init(string _FirstPage) {
        SortPanelDepth();

        // The screen is blocked and the UI root hidden until the textures finish loading, so an
        // empty panel is never shown.
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
        ShowUIRoot(false);
        m_FirstPageName = _FirstPage;
        // With no offers the window closes at once, and the close callback is fired and cleared
        // here.
        if (SuperDealCtrl.Instance.m_SuperDealInfoAry == null || SuperDealCtrl.Instance.m_SuperDealInfoAry.Length <= 0)
        {
            ClickXButton();
            if (m_OnWindowClose != null)
            {
                m_OnWindowClose();
                m_OnWindowClose = null;
            }
            return;
        }
        m_iSuperDealAmount = SuperDealCtrl.Instance.m_SuperDealInfoAry.Length;

        // Loading and the timeout run side by side; if loading is still marked as running after 10
        // seconds, LoadTimeOut closes the window.
        StartCoroutine(LoadAllPic());
        StartCoroutine(LoadTimeOut());
        SetLog();
    }

    /// <summary>
    /// Reports each offer's event name, plus the flash-sale id of its first product, to the server
    /// under CMD.SUPER_DEAL_POP_UP, along with the device language. Every offer needs at least one
    /// product, or indexing [0] throws.
    /// </summary>
    private void SetLog()
    {
        JSON _SendSuperDealListCmdData = new JSON();
        JSON[] SaleInfoList = new JSON[SuperDealCtrl.Instance.m_SuperDealInfoAry.Length];
        for(int i = 0; i < SaleInfoList.Length; i++)
        {
            JSON SaleInfo = new JSON();
            SaleInfo["sale_event"] = SuperDealCtrl.Instance.m_SuperDealInfoAry[i].m_Event;
            var flashSaleId = SuperDealCtrl.Instance.m_SuperDealInfoAry[i].m_ProductInfoAry[0].m_sFlashSaleID;
            SaleInfo["flash_sale_id"] = flashSaleId;
            SaleInfoList[i] = SaleInfo;
            // The per-offer Appier call is guarded, so a failure is only logged and the loop and
            // server command still go ahead.
            try
            {
                //Appier
                DeviceInfo.SendGiftboxGivenToAppier(UserData.Instance.m_sUserCurrency, flashSaleId);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString(), Debug.PrintLevel.all);
            }
        }

        _SendSuperDealListCmdData["sale_info_list"] = SaleInfoList;
        _SendSuperDealListCmdData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();

        NetCnct.Instance.SendCmd(CMD.SUPER_DEAL_POP_UP, _SendSuperDealListCmdData, CallBack);
    }

    private void CallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {

    }

    /// <summary>
    /// After 10 seconds, if LoadAllPic is still marked as loading, closes the window and fires and
    /// clears the close callback.
    /// </summary>
    IEnumerator LoadTimeOut()
    {
        yield return new WaitForSeconds(10f);
        if (m_isLoading)
        {
            StopCoroutine(LoadAllPic());
            ClickXButton();
            if (m_OnWindowClose != null)
            {
                m_OnWindowClose();
                m_OnWindowClose = null;
            }
        }
    }
    /// <summary>
    /// Loads the offers' background images one after another. A locally cached file is used when
    /// DragonCtrl.GetLocalFilename returns a name; otherwise the URL itself is used.
    /// </summary>
    IEnumerator LoadAllPic()
    {
        m_SuperDealTextureAry = new Texture2D[SuperDealCtrl.Instance.m_SuperDealInfoAry.Length];
        m_isLoading = true;
        for (int i = 0; i < SuperDealCtrl.Instance.m_SuperDealInfoAry.Length; i++)
        {
            string _sLocalFileName = DragonCtrl.GetLocalFilename(SuperDealCtrl.Instance.m_SuperDealInfoAry[i].m_sBgUrl);
            string _sFilePath = string.Empty;
            if (string.IsNullOrEmpty(_sLocalFileName))
            {
                _sFilePath = SuperDealCtrl.Instance.m_SuperDealInfoAry[i].m_sBgUrl;
            }
            else
            {
                _sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, _sLocalFileName);
            }
            var _www = new WWW(_sFilePath);

            yield return _www;

            if (BaseFunc.IsJPG(_www))
            {
                Debug.LogError(" super deal download error ");
            }

            // A result is kept only when there is no error and it has more than 10 bytes. Any
            // single failure closes the whole window instead of showing the remaining offers.
            if (string.IsNullOrEmpty(_www.error) && _www.size > 10)
            {
                m_SuperDealTextureAry[i] = _www.texture;
            }
            else
            {
                ClickXButton();
                if (m_OnWindowClose != null)
                {
                    m_OnWindowClose();
                    m_OnWindowClose = null;
                }
                m_isLoading = false;
                yield break;
            }
        }
        m_isLoading = false;
        ShowLoadingScreenBlock(false);
        ShowUIRoot(true);

        // With one offer, a single centred slot is shown with no arrows, and
        // m_iCurrentSuperDealIndex stays 0.
        if (m_SuperDealTextureAry.Length <= 1) {

            Transform MsgTF = m_SuperDealMsgPool.Spawn(m_SuperDealMsgPrefab, m_SuperDealMsgRoot);
            MsgTF.localPosition = Vector3.zero;
            MsgTF.localScale = Vector3.one;
            m_DisplaySuperDealMsgAry = new SuperDealMsg[1];
            m_DisplaySuperDealMsgAry[0] = MsgTF.GetComponent<SuperDealMsg>();
            m_DisplaySuperDealMsgAry[0].ChangeSuperDealInfo(m_SuperDealTextureAry[0], SuperDealCtrl.Instance.m_SuperDealInfoAry[0], SuperDealCtrl.Instance.SubtractReceiveCmdTime());
            m_DisplaySuperDealMsgAry[0].ClickBuyBtn += ClickBuyBtnMakeOrder;
            m_DisplaySuperDealMsgAry[0].SortUIWidget(0);
            m_DisplaySuperDealMsgAry[0].SetBGTC(Color.white, Color.white, 0f);

            // Buttons stay blocked once the offer's time is up.
            if (!m_DisplaySuperDealMsgAry[0].bIsTimeUp) {
                m_DisplaySuperDealMsgAry[0].BlockAllBtn(false);
            }
            else {
                m_DisplaySuperDealMsgAry[0].BlockAllBtn(true);
            }
        }
        else
        {
            m_FirstIndex = 0;
            // Finds the first offer whose event matches the requested page.
            for (int i = 0; i < m_iSuperDealAmount; i++)
            {
                if (SuperDealCtrl.Instance.m_SuperDealInfoAry[i].m_Event == m_FirstPageName)
                {
                    m_FirstIndex = m_iCurrentSuperDealIndex = i;
                    break;
                }
            }

            m_LeftArrowGobj.SetActive(true);
            m_RightArrowGobj.SetActive(true);

            m_DisplaySuperDealMsgAry = new SuperDealMsg[m_DisplayMsgMaxAmount];
            for (int i = 0; i < m_DisplayMsgMaxAmount; i++) {
                Transform MsgTF = m_SuperDealMsgPool.Spawn(m_SuperDealMsgPrefab, m_SuperDealMsgRoot);
                // Slots 0, 1 and 2 go to x = -850, 0 and 850. They show offers m_FirstIndex-1,
                // m_FirstIndex and m_FirstIndex+1, wrapped round; with 4 offers and m_FirstIndex 0
                // they show 3, 0 and 1.
                MsgTF.localPosition = new Vector3(m_MsgSpacing * i - m_MsgSpacing, 0, 0);
                m_DisplaySuperDealMsgAry[i] = MsgTF.GetComponent<SuperDealMsg>();
                m_DisplaySuperDealMsgAry[i].ChangeSuperDealInfo(m_SuperDealTextureAry[GetLoopIndex(m_FirstIndex + i - 1, m_SuperDealTextureAry.Length)], SuperDealCtrl.Instance.m_SuperDealInfoAry[GetLoopIndex(m_FirstIndex + i - 1, SuperDealCtrl.Instance.m_SuperDealInfoAry.Length)], SuperDealCtrl.Instance.SubtractReceiveCmdTime());
                m_DisplaySuperDealMsgAry[i].ClickBuyBtn += ClickBuyBtnMakeOrder;
                // Only the middle slot is full size, white, drawn at depth 0 and clickable. The
                // side slots are shrunk, grey, at depth -200 and blocked.
                if ((i - 1) == 0) {
                    MsgTF.localScale = Vector3.one;
                    m_DisplaySuperDealMsgAry[i].SortUIWidget(0);
                    m_DisplaySuperDealMsgAry[i].SetBGTC(Color.white, Color.white, 0f);
                    if (!m_DisplaySuperDealMsgAry[i].bIsTimeUp) {
                        m_DisplaySuperDealMsgAry[i].BlockAllBtn(false);
                    }
                    else {
                        m_DisplaySuperDealMsgAry[i].BlockAllBtn(true);
                    }
                }
                else {
                    MsgTF.localScale = m_DecScaleV3;
                    m_DisplaySuperDealMsgAry[i].SortUIWidget(-200);
                    m_DisplaySuperDealMsgAry[i].SetBGTC(Color.gray, Color.gray, 0f);
                    m_DisplaySuperDealMsgAry[i].BlockAllBtn(true);
                }
            }
        }
    }
    /// <summary>
    /// Wraps any index into 0..length-1. The modulo brings it into (-length, length) and adding
    /// length makes it positive. With length 4, -1 gives 3, and 5 gives 4+1=5, less 4, which is 1.
    /// Length must not be zero.
    /// </summary>
    int GetLoopIndex(int _iAdd, int _iLength)
    {
        _iAdd %= _iLength;//若數種過大歸0
        int _iIndex = _iLength + _iAdd;

        if (_iIndex >= _iLength)
        {
            _iIndex -= _iLength;
        }
        else if (_iIndex < 0)
        {
            _iIndex += _iLength;
        }
        return _iIndex;
    }

    /// <summary>
    /// Restarts the slide coroutine; _Direction is Vector3.left for next and Vector3.right for
    /// previous.
    /// </summary>
    void ChangeSuperDeal(int _iIndex,Vector3 _Direction) {//-1次項,1下項
        if (m_ChangeSuperDealCoroutine != null) {
            StopCoroutine(m_ChangeSuperDealCoroutine);
        }
        m_ChangeSuperDealCoroutine = StartCoroutine(ChangeSuperDeal_Sub(_iIndex, _Direction));
    }
    /// <summary>
    /// Slides all slots one spacing in _Direction over m_fMsgRootChangeAnimaDuration while a new
    /// slot enters from two spacings away. Depth and button blocking swap at the halfway point, and
    /// the slot array is reordered at the end.
    /// </summary>
    IEnumerator ChangeSuperDeal_Sub(int _iIndex, Vector3 _Direction) {
        
        m_bIsMoveProcess = true;
        float _fDurationHalf = m_fMsgRootChangeAnimaDuration / 2f;
        //正負標準化至1
        _Direction.x = _Direction.x > 0 ? 1 : -1;
             
       
        Transform _TempSuperDealMsg = m_SuperDealMsgPool.Spawn(m_SuperDealMsgPrefab, m_SuperDealMsgRoot);
        _TempSuperDealMsg.localScale = m_DecScaleV3;
        SuperDealMsg _NewSuperDealMsg = _TempSuperDealMsg.GetComponent<SuperDealMsg>();
        // The new slot shows the offer one beyond the new centre, on the side it enters from. For
        // next (x = -1) that is _iIndex + 1, moving from x = 1700 to 850; for previous it is
        // _iIndex - 1, moving from -1700 to -850.
        _NewSuperDealMsg.ChangeSuperDealInfo(m_SuperDealTextureAry[GetLoopIndex(_iIndex - (int)_Direction.x, m_SuperDealTextureAry.Length)], SuperDealCtrl.Instance.m_SuperDealInfoAry[GetLoopIndex(_iIndex - (int)_Direction.x, SuperDealCtrl.Instance.m_SuperDealInfoAry.Length)], SuperDealCtrl.Instance.SubtractReceiveCmdTime());
        _NewSuperDealMsg.BlockAllBtn(true);
        _NewSuperDealMsg.ClickBuyBtn += ClickBuyBtnMakeOrder;
        _NewSuperDealMsg.SetTP(-(_Direction * m_MsgSpacing * 2), -(_Direction * m_MsgSpacing * 2) + (_Direction * m_MsgSpacing), m_fMsgRootChangeAnimaDuration);
        _NewSuperDealMsg.SetBGTC(Color.gray, Color.gray, 0f);
        // Drawn below the side slots (-200), so it passes behind them while entering.
        _NewSuperDealMsg.SortUIWidget(-400);
        
        for (int i = 0; i < m_DisplaySuperDealMsgAry.Length; i++) {
            m_DisplaySuperDealMsgAry[i].SetTP(m_DisplaySuperDealMsgAry[i].transform.localPosition, m_DisplaySuperDealMsgAry[i].transform.localPosition + (_Direction * m_MsgSpacing), m_fMsgRootChangeAnimaDuration);
            // The slot that ends in the centre is the left one when moving right and the right one
            // when moving left. It grows to full size and turns white while the others shrink and
            // turn grey.
            if ((_Direction.x > 0 && i == 0) || (_Direction.x < 0 && i == (m_DisplaySuperDealMsgAry.Length - 1))) {
                m_DisplaySuperDealMsgAry[i].SetTS(m_DisplaySuperDealMsgAry[i].transform.localScale, Vector3.one, m_fMsgRootChangeAnimaDuration);
                m_DisplaySuperDealMsgAry[i].SetBGTC(m_DisplaySuperDealMsgAry[i].GetBGColor(), Color.white, m_fMsgRootChangeAnimaDuration);
            }
            else {
                m_DisplaySuperDealMsgAry[i].SetTS(m_DisplaySuperDealMsgAry[i].transform.localScale, m_DecScaleV3, m_fMsgRootChangeAnimaDuration);
                m_DisplaySuperDealMsgAry[i].SetBGTC(m_DisplaySuperDealMsgAry[i].GetBGColor(), Color.gray, m_fMsgRootChangeAnimaDuration);
            }
        }
        
        // Depth and button state switch at the halfway point of the slide.
        yield return new WaitForSeconds(_fDurationHalf);

        for (int i = 0; i < m_DisplaySuperDealMsgAry.Length; i++) {
            if ((_Direction.x > 0 && i == 0) || (_Direction.x < 0 && i == (m_DisplaySuperDealMsgAry.Length - 1))) {
                m_DisplaySuperDealMsgAry[i].SortUIWidget(0);
                if (!m_DisplaySuperDealMsgAry[i].bIsTimeUp) {
                    m_DisplaySuperDealMsgAry[i].BlockAllBtn(false);
                }
                else {
                    m_DisplaySuperDealMsgAry[i].BlockAllBtn(true);
                }
            }
            else {
                m_DisplaySuperDealMsgAry[i].SortUIWidget(-200);
                m_DisplaySuperDealMsgAry[i].BlockAllBtn(true);
            }
        }

        yield return new WaitForSeconds(_fDurationHalf);

        
        
        // The slot pushed out on the far side is unhooked and despawned. The others shift one
        // place in the array and the new slot fills the free end, so index 1 is again the centre.
        SuperDealMsg[] _TempSuperDealMsgAry = new SuperDealMsg[m_DisplaySuperDealMsgAry.Length];
        if (_Direction.x > 0) {
            m_DisplaySuperDealMsgAry[m_DisplaySuperDealMsgAry.Length - 1].ClickBuyBtn -= ClickBuyBtnMakeOrder;
            m_SuperDealMsgPool.Despawn(m_DisplaySuperDealMsgAry[m_DisplaySuperDealMsgAry.Length - 1].transform);
            Array.Copy(m_DisplaySuperDealMsgAry, 0, _TempSuperDealMsgAry,  1, m_DisplaySuperDealMsgAry.Length - 1);
            _TempSuperDealMsgAry[0] = _NewSuperDealMsg;
        }
        else {
            m_DisplaySuperDealMsgAry[0].ClickBuyBtn -= ClickBuyBtnMakeOrder;
            m_SuperDealMsgPool.Despawn(m_DisplaySuperDealMsgAry[0].transform);
            Array.Copy(m_DisplaySuperDealMsgAry, 1, _TempSuperDealMsgAry, 0, m_DisplaySuperDealMsgAry.Length - 1);
            _TempSuperDealMsgAry[m_DisplaySuperDealMsgAry.Length - 1] = _NewSuperDealMsg;
        }
                
        m_DisplaySuperDealMsgAry = _TempSuperDealMsgAry;
        _TempSuperDealMsgAry = null;
        m_bIsMoveProcess = false;
    }

    /// <summary>
    /// Ignored during a slide or while an order is pending. Builds the order from the centred
    /// offer's product at the clicked button index. The offer's m_Event must name a
    /// ProductInfo.EventKind, or Enum.Parse throws. The result handler is hooked just before the
    /// order is sent.
    /// </summary>
    void ClickBuyBtnMakeOrder(int _iBuyBtnIndex) {
        if (m_bIsMoveProcess || m_bIsBuyProcess) {
            return;
        }

        m_bIsBuyProcess = true;
        SuperDealCtrl.SDProductInfo _SDProductInfo = SuperDealCtrl.Instance.m_SuperDealInfoAry[m_iCurrentSuperDealIndex].m_ProductInfoAry[_iBuyBtnIndex];
        m_ProductInfo = new ProductInfo(_SDProductInfo.m_sFlashSaleID, _SDProductInfo.m_PayId, _SDProductInfo.m_sProductID, (ProductInfo.EventKind)Enum.Parse(typeof(ProductInfo.EventKind), SuperDealCtrl.Instance.m_SuperDealInfoAry[m_iCurrentSuperDealIndex].m_Event), _SDProductInfo.m_CurrencyId, _SDProductInfo.m_dPrice);
        ShowLoadingScreenBlock(true);
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;
        BuyCtrl.Instance.SendMakeOrder(m_ProductInfo);
    }

    /// <summary>
    /// Clears the pending flag and unhooks itself first. A third-party cancel or error just closes
    /// the window. Otherwise the product data, if present, goes to PurchaseManager.PurchaseSuccess
    /// before closing.
    /// </summary>
    public void BuyProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
        m_bIsBuyProcess = false;
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;

        if (status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError) {
            //（此处应该就是拉起支付又关闭支付）
            ShowLoadingScreenBlock(false);
            ClickXButton();
            return;
        }
        //Process IAP

        GetProductData _GPD = BuyCtrl.Instance.ObtainProductData;
        if(_GPD != null) {
            PurchaseManager.PurchaseSuccess(_GPD);
        }
        
        ShowLoadingScreenBlock(false);
        ClickXButton();
    }


    /// <summary>
    /// Button Event
    /// </summary>
    public void ChangeNextSuperDeal() {
        if (m_bIsMoveProcess) {
            return;
        }

        // Wraps past the last offer back to 0; with 3 offers, index 2 becomes 0.
        m_iCurrentSuperDealIndex++;
        if (m_iCurrentSuperDealIndex >= m_iSuperDealAmount) {
            m_iCurrentSuperDealIndex = 0;
        }
        ChangeSuperDeal(m_iCurrentSuperDealIndex, Vector3.left);
    }

    /// <summary>
    /// Button Event
    /// </summary>
    public void ChangePreviousSuperDeal() {
        if (m_bIsMoveProcess) {
            return;
        }

        // Wraps below 0 to the last offer.
        m_iCurrentSuperDealIndex--;
        if (m_iCurrentSuperDealIndex < 0) {
            m_iCurrentSuperDealIndex = m_iSuperDealAmount - 1 ;
        }
        ChangeSuperDeal(m_iCurrentSuperDealIndex, Vector3.right);
    }

    /// <summary>
    /// 關閉禮物面板 (付費禮物入口網頁跳轉用)
    /// 一開始的需求有都折疊福袋禮物盒，後面要求移除，但Code保留
    /// </summary>
    public void CloseFuGiftWindow() {
        m_BlackScreenBlock.gameObject.SetActive(false);
        // Shrinks the window toward the top bar's sale icon over 0.5 s; DelayClose closes it at
        // 0.4 s, before the tween ends.
        TweenPosition.Begin(gameObject, 0.5f, TopBarManager.MonoRef.m_FuBagSale.transform.position, true);
        TweenScale.Begin(gameObject, 0.5f, Vector3.zero);
        StartCoroutine(DelayClose());
    }
    public IEnumerator DelayClose() {
        yield return new WaitForSeconds(0.4f);
        ClickXButton();
    }
}
