/*
 * Drives the lobby icon for the super-deal gift pack. Start subscribes to SuperDealCtrl's data,
 * window-close and new-gift events, asks for the deal list and hides the icon until a reply comes.
 * A successful reply with entries shows the icon and starts a countdown whose expiry asks again.
 * An empty reply retries after 30 s, and a failed one retries after 5 s a limited number of times.
 * Clicking opens the package, and closing it asks for the list again. A new-gift event plays the
 * tip, or the full intro animation, in CloseTip.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LobbyGiftSale : MonoBehaviour 
{
    [SerializeField]
    Transform[] m_SpriteAry;

    [SerializeField]
    public GameObject m_Tip;

    [SerializeField]
    public GameObject m_ExcessTime;

    [SerializeField]
    CountDownTimer m_CountDownTimer;

    [SerializeField]
    GameObject[] m_OpenEffect;

    /// <summary>
    /// Captured in Start, before any animation moves the icon, and used by CloseTip to tween it
    /// back.
    /// </summary>
    Vector3 m_InitPos = Vector3.zero;

    bool m_bIsOpen;

    /// <summary>
    /// Dimming through SetObjEnable clears this flag, which makes OnClick ignore taps.
    /// </summary>
    bool m_bIsEnable = true;

    SuperDealCtrl m_SuperDealCtrl;

    FlashSaleInfo m_FlashSaleInfo;

    private ALLAVEX.GameData gamedata;

    /// <summary>
    /// Set when the package window closes, so the next new-gift event is used up without playing
    /// the tip.
    /// </summary>
    bool m_isCloseEvent;

    /// <summary>
    /// Set by InitFuBag, and it switches CloseTip from the plain tip to the full intro animation
    /// while in the lobby.
    /// </summary>
    bool m_isLobbyIDLE;

    int m_FailReTryCount;

    bool m_isInit;

    void Start()
    {
        m_isCloseEvent = false;
        m_InitPos = this.transform.localPosition;
        m_SuperDealCtrl = SuperDealCtrl.Instance;
        gamedata = ALLAVEX.GameData.Instance;
        if (m_SuperDealCtrl != null)
        {
            m_SuperDealCtrl.m_OnGetDataCallback += GetSuperDealCallback;
            m_SuperDealCtrl.m_OnWindowCloseCallback += OnClosePage;
            m_SuperDealCtrl.m_OnNewEventGiftSale += OnNewGiftSaleEvent;
            m_SuperDealCtrl.SendSuperDealCmd();
        }

        if (m_Tip != null)
        {
            m_Tip.SetActive(false);
        }

        SetObjActive(false);
    }

    public void SendSuperDealCmd()
    {
        m_SuperDealCtrl.SendSuperDealCmd();
    }

    public void InitFuBag()
    {
        m_isLobbyIDLE = true;
        // The intro plays only once, and only when the object is active and SuperDealCtrl reports
        // a new gift.
        if (m_isInit)
        {
            return;
        }

        if (this.gameObject.activeInHierarchy && m_SuperDealCtrl.m_SuperDealInfoAry != null && m_SuperDealCtrl.m_SuperDealInfoAry.Length > 0 && m_SuperDealCtrl.HasNewGift())
        {
            OnNewGiftSaleEvent();
            m_isInit = true;
        }
    }

    void GetSuperDealCallback(bool bSuccess)
    {
        if (m_SuperDealCtrl == null)
        {
            return;
        }

        if (bSuccess)
        {
            if (m_SuperDealCtrl.m_SuperDealInfoAry != null && m_SuperDealCtrl.m_SuperDealInfoAry.Length > 0)
            {
                SetObjActive(true);
                if (m_CountDownTimer != null)
                {
                    // The countdown uses the first entry's time left minus the time SuperDealCtrl
                    // reports since the reply was received, so a delayed reply does not stretch
                    // the countdown.
                    m_CountDownTimer.SetCountDownTime(m_SuperDealCtrl.m_SuperDealInfoAry[0].m_fLeftTime - SuperDealCtrl.Instance.SubtractReceiveCmdTime(), TimeUp);
                    m_CountDownTimer.StartCounting();
                }

                m_FailReTryCount = 0;
            }
            else
            {
                Debug.LogError("GetFuGift Ary Null !!");
                this.Invoke("SendSuperDealCmd", 30);
                SetObjActive(false);
            }
        }
        else
        {
            Debug.LogError("GetFuGift Fail !!");
            // The counter goes up before the check, so the first through fourth consecutive
            // failures each schedule a retry and the fifth does not. A later success with entries
            // sets it back to 0.
            if (++m_FailReTryCount < 5)
            {
                this.Invoke("SendSuperDealCmd", 5);
            }
            SetObjActive(false);
        }
    }

    void OnApplicationPause(bool bPause)
    {
        if (!bPause)
        {
            // On resume the request lock is released before a fresh request is sent.
            m_SuperDealCtrl.DelayUnlockRequesting();
            this.SendSuperDealCmd();
        }
    }

    void TimeUp()
    {
        m_SuperDealCtrl.DelayUnlockRequesting();
        m_SuperDealCtrl.SendSuperDealCmd();
    }

    void OnDestroy()
    {
        if (m_SuperDealCtrl != null)
        {
            m_SuperDealCtrl.m_OnGetDataCallback -= GetSuperDealCallback;
            m_SuperDealCtrl.m_OnWindowCloseCallback -= OnClosePage;
            m_SuperDealCtrl.m_OnNewEventGiftSale -= OnNewGiftSaleEvent;
            m_SuperDealCtrl.Clear();
        }
    }

    void OnBuyItemComplete(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData,
               string sn, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Third-party cancel or error leaves the icon as it is, success asks for the deal list
        // again, and other statuses do nothing.
        if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel ||
            status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            return;
        }

        if (status == Ark.ArkClient.ResultStatus.Success)
        {
            m_SuperDealCtrl.SendSuperDealCmd();
        }
    }

    private void SetObjActive(bool bActive)
    {
        if (m_SpriteAry != null && m_SpriteAry.Length > 0)
        {
            for (int i = 0; i < m_SpriteAry.Length; i++)
            {
                if (m_SpriteAry[i] != null)
                {
                    m_SpriteAry[i].gameObject.SetActive(bActive);
                }
            }
        }

        // Hiding also hides the tip, but showing never turns the tip on, since CloseTip controls
        // when it appears.
        if (m_Tip != null && bActive == false)
        {
            m_Tip.SetActive(false);
        }

        if (m_ExcessTime != null)
        {
            m_ExcessTime.SetActive(bActive);
        }

        // The gift-bag indicator on the top bar's exp bar follows the same visibility.
        TopBarManager.MonoRef.m_ExpBarManager.SetFuGiftBagActive(bActive);
    }

    public void SetObjEnable(bool bIsEnable)
    {
        m_bIsEnable = bIsEnable;

        if (m_SpriteAry != null && m_SpriteAry.Length > 0)
        {
            for (int i = 0; i < m_SpriteAry.Length; i++)
            {
                if (m_SpriteAry[i] != null)
                {
                    UISprite uiSprite = m_SpriteAry[i].GetComponent<UISprite>();
                    if (uiSprite != null)
                    {
                        if (bIsEnable)
                        {
                            uiSprite.alpha = 1f;
                        }else
                        {
                            // A disabled icon stays visible at 35% alpha. A UISprite is tried
                            // first and a UITexture only when there is none.
                            uiSprite.alpha = 0.35f;
                        }
                    }
                    else
                    {
                        UITexture uiTexture = m_SpriteAry[i].GetComponent<UITexture>();
                        if (uiTexture != null)
                        {
                            if (bIsEnable)
                            {
                                uiTexture.alpha = 1f;
                            }
                            else
                            {
                                uiTexture.alpha = 0.35f;
                            }
                        }
                    }
                }
            }
        }

        if (m_Tip != null && bIsEnable == false)
        {
            m_Tip.SetActive(false);
        }

        if (m_ExcessTime != null)
        {
            m_ExcessTime.SetActive(bIsEnable);
        }
    }

    private void OnClick()
    {
        if (PopUpMessageCtrl.IsNowShowMessage())
        {
            return;
        }
        // In MACHINE the icon can be tapped only while in the main game.
        if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE && !gamedata.isMainGame)
        {
            return;
        }

        if (!m_bIsEnable || m_bIsOpen || m_SuperDealCtrl == null || m_SuperDealCtrl.m_SuperDealInfoAry == null || m_SuperDealCtrl.m_SuperDealInfoAry.Length == 0)
        {
            return;
        }

        StopCoroutine(CloseTip());
        if (m_Tip != null && m_Tip.activeInHierarchy)
        {
            m_Tip.SetActive(false);
        }

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_LOBBY_SUPER_DEAL_PACKAGE, string.Empty, string.Empty);

        // Stays set until OnClosePage, so the package cannot be opened twice.
        m_bIsOpen = true;

        m_SuperDealCtrl.ShowPackage(string.Empty);

        SetObjActive(false);

    }

    void OnClosePage()
    {
        m_isCloseEvent = true;
        m_bIsOpen = false;
        m_SuperDealCtrl.SendSuperDealCmd();
    }

    void OnNewGiftSaleEvent()
    {
        // Only one event is used up for each close, and later events play normally.
        if (m_isCloseEvent)
        {
            m_isCloseEvent = false;
            return;
        }

        StopCoroutine(CloseTip());
        StartCoroutine(CloseTip());
    }

    IEnumerator CloseTip()
    {
        // In the lobby before InitFuBag, the tip is simply shown for 10 s.
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY && !m_isLobbyIDLE)
        {
            if (m_Tip != null && !m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(true);
            }            
            yield return new WaitForSeconds(10f);
            if (m_Tip != null && m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(false);
            }
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY || DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY || DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
        {
            yield return new WaitForSeconds(1f);
            
            if (m_Tip != null && m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(false);
            }
            if (m_ExcessTime != null && m_ExcessTime.activeInHierarchy)
            {
                m_ExcessTime.SetActive(false);
            }
            // The world position is set to the origin at double scale, and the tween below returns
            // to the local m_InitPos, so the icon grows out of the middle and shrinks back.
            this.transform.position = Vector3.zero;
            this.transform.localScale = Vector3.one * 2;
            for (int i = 0; i < m_OpenEffect.Length; i++)
            {
                m_OpenEffect[i].SetActive(true);
            }

            yield return new WaitForSeconds(2f);

            this.transform.DOLocalMove(m_InitPos, 0.5f);
            this.transform.DOScale(Vector3.one, 0.5f);

            // The wait is slightly longer than the 0.5 s tweens, so the tip and timer reappear
            // after the icon has settled.
            yield return new WaitForSeconds(0.55f);

            if (m_Tip != null && !m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(true);
            }
            if (m_ExcessTime != null && !m_ExcessTime.activeInHierarchy)
            {
                m_ExcessTime.SetActive(true);
            }

            yield return new WaitForSeconds(1f);

            for (int i = 0; i < m_OpenEffect.Length; i++)
            {
                m_OpenEffect[i].SetActive(false);
            }

            // Counting from the first wait, the tip goes off about 14.55 s after the sequence
            // starts (1 + 2 + 0.55 + 1 + 10).
            yield return new WaitForSeconds(10f);

            if (m_Tip != null && m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(false);
            }

        }
        else
        {
            // Any other state shows only the tip, for 10 s.
            if (m_Tip != null && !m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(true);
            }
            yield return new WaitForSeconds(10f);
            if (m_Tip != null && m_Tip.activeInHierarchy)
            {
                m_Tip.SetActive(false);
            }
        }
    }

}
