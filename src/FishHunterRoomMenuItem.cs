/*
 * Runs one room tile: it keeps the room info given by SetData and shows the player count,
 * maintenance overlay, VIP-open-all badge, level lock icon, own or linked jackpot and holiday snow
 * as the menu calls in. Asset preloading is shared with the preload manager. SetPreload registers
 * the tile, StartDownLoad and UpdateDownLoadRate drive the loading mask and rate label, and local
 * storage records a per-type flag that is 0 while downloading and 1 once complete.
 * EnterRoomBtnClick logs the tap, then either starts the preload, entering automatically when it
 * completes, or enters the room.
 */
using System;
using UnityEngine;

public class FishHunterRoomMenuItem : MonoBehaviour
{
    public UIDragScrollView m_UIDragScrollView;

    [SerializeField]
    private GameObject m_JackpotCounter;
    [SerializeField]
    private GameObject m_JackpotLinking;

    public UILabel m_PlayerNumLabel;

    public FH_RoomMaintainCtrl m_RoomMaintainCtrl;

    public GameObject m_VipOpenAllGobj;

    [Header("LoadingMask")]
    public GameObject m_LoadingMaskRoot;
    public UISprite m_DarkMaskSprite;
    public UISprite m_LoadCircleSprite;
    public GameObject m_LoadImage;
    public UILabel m_LoadRateLabel;
    public Animator m_Animator;

    public GameObject[] m_HideObjects;

    [Header("LockIcon")]
    [SerializeField]
    private GameObject m_LockIconObj;
    [SerializeField]
    private MultLangBehaviour m_LvLimitMult;
    [SerializeField]
    private UILabel m_IconLabel;

    [Header("Event Object")]
    [SerializeField]
    private GameObject m_Snow;
    [SerializeField]
    private GameObject m_SnowJP;

    [Header("Spine")]
    [SerializeField]
    private GameObject m_SpineObj;

    private FishHunterRoomInfo m_roomInfo;
    /// <summary>
    /// Set only by SetData; UpdateData does not replace it, so the type and bet list stay those
    /// first given. The menu matches tiles by this type.
    /// </summary>
    public FishHunterRoomInfo RoomInfo { get { return m_roomInfo; } }

    private double m_dLastJpPrize;
    private PreloadAssetBundleManager m_PreloadAssetBundleManager;
    private bool m_bIsNeedDownLoad;
    /// <summary>
    /// Passed to the maintenance control on each update. It is true from StartDownLoad until
    /// completion, or until SetPreload resets it.
    /// </summary>
    private bool m_bIsDownLoading;
    /// <summary>
    /// Set when a click starts a preload; on completion it makes the tile enter the room by itself.
    /// </summary>
    private bool m_bAutoOpenBet;

    private void Start()
    {
        if (m_SpineObj != null)
        {
            m_SpineObj.SetActive(true);
        }
    }

    public void UpdateData(FishHunterRoomInfo roomInfo, int iVipOpenAll)
    {
        // Maintenance shows when the room is not enabled.
        if (m_RoomMaintainCtrl != null)
        {
            m_RoomMaintainCtrl.EnableMaintain(!roomInfo.m_bEnable, m_bIsDownLoading);
        }
        SwitchVipOpenAllIcon(iVipOpenAll);
    }

    public void SwitchVipOpenAllIcon(int iVipOpenAll)
    {
        if (m_VipOpenAllGobj != null)
        {
            // The badge needs both the flag value 1 and a vip tile. Any other case hides it,
            // calling SetActive only when it is active in the hierarchy.
            if (iVipOpenAll == 1 &&
                m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.vip)
            {
                m_VipOpenAllGobj.SetActive(true);
            }
            else if (m_VipOpenAllGobj.activeInHierarchy)
            {
                m_VipOpenAllGobj.SetActive(false);
            }
        }
    }

    public void SetPlayerCount(int _iCount)
    {
        if (m_PlayerNumLabel != null)
        {
            // Zero or negative counts clear the label. N0 adds the culture's group separators, so
            // 1234 shows as 1,234 under an English culture.
            m_PlayerNumLabel.text = _iCount > 0 ? _iCount.ToString("N0") : string.Empty;
        }
    }

    public void SetData(FishHunterRoomInfo roomInfo, UIScrollView scrollView, int iVipOpenAll)
    {
        m_roomInfo = roomInfo;

        // Links the drag handler to the list so that dragging a tile scrolls the menu.
        m_UIDragScrollView.scrollView = scrollView;

        UpdateData(m_roomInfo, iVipOpenAll);
    }

    public void SwitchLockIcon(bool _bIsShow)
    {
        if (m_LockIconObj != null)
        {
            // The level-limit text is refreshed from the fish bag level limit on every call, even
            // when the icon is hidden.
            m_LockIconObj.SetActive(_bIsShow);
        }
        if (m_LvLimitMult != null)
        {
            m_LvLimitMult.SetLabelString("lv_limit", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.GAME_BET_CHOISE_UNLOCK_AT),
                ArgsCtrl.Instance.m_iFishBagItemLvLimit.ToString()));
        }
        if (m_IconLabel != null)
        {
            m_IconLabel.text = ArgsCtrl.Instance.m_iFishBagItemLvLimit.ToString();
        }
    }

    /// <summary>
    /// Keeps the two displays exclusive: true shows the linked jackpot and hides the counter, and
    /// false does the reverse. Each is toggled only when its state differs.
    /// </summary>
    public void SwitchJackpot(bool _bIsShowLinkingJp)
    {
        if (m_JackpotCounter != null &&
            m_JackpotCounter.activeInHierarchy == _bIsShowLinkingJp)
        {
            m_JackpotCounter.SetActive(!_bIsShowLinkingJp);
        }
        if (m_JackpotLinking != null &&
            m_JackpotLinking.activeInHierarchy != _bIsShowLinkingJp)
        {
            m_JackpotLinking.SetActive(_bIsShowLinkingJp);
        }
    }

    public void SetPreload(PreloadAssetBundleManager preloadMgr)
    {
        // Both flags are reset before registering with the manager, and the mask below follows
        // whatever m_bIsNeedDownLoad holds afterwards.
        m_bIsDownLoading = false;
        m_bIsNeedDownLoad = false;
        m_PreloadAssetBundleManager = preloadMgr;
        if(m_PreloadAssetBundleManager != null)
        {
            m_PreloadAssetBundleManager.SetRoomMenuItem(this);
        }
        

        if(m_bIsNeedDownLoad)
        {
            if (m_LoadingMaskRoot != null)
            {
                m_LoadingMaskRoot.SetActive(true);
            }
            if (m_DarkMaskSprite != null)
            {
                m_DarkMaskSprite.fillAmount = 0f;
            }
            if (m_LoadCircleSprite != null)
            {
                m_LoadCircleSprite.fillAmount = 0f;
            }
            if(m_LoadImage != null)
            {
                m_LoadImage.SetActive(true);
            }
            if (m_LoadRateLabel != null)
            {
                m_LoadRateLabel.gameObject.SetActive(false);
                m_LoadRateLabel.text = "00%";
            }
        }
        else
        {
            if (m_LoadingMaskRoot != null)
            {
                m_LoadingMaskRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the download start state: a fully dark mask, an empty circle, the rate label at 00%,
    /// the animator paused and the listed objects hidden, so the tile looks disabled while loading.
    /// </summary>
    public void StartDownLoad()
    {
        if (m_LoadingMaskRoot != null)
        {
            m_LoadingMaskRoot.SetActive(true);
        }
        if (m_DarkMaskSprite != null)
        {
            m_DarkMaskSprite.fillAmount = 1f;
        }
        if (m_LoadCircleSprite != null)
        {
            m_LoadCircleSprite.fillAmount = 0f;
        }
        if (m_LoadImage != null)
        {
            m_LoadImage.SetActive(false);
        }
        if (m_LoadRateLabel != null)
        {
            m_LoadRateLabel.gameObject.SetActive(true);
            m_LoadRateLabel.text = "00%";
        }

        if(m_Animator != null)
        {
            m_Animator.enabled = false;
        }
        if(m_HideObjects != null && m_HideObjects.Length > 0)
        {
            for(int a = 0; a < m_HideObjects.Length; a++)
            {
                if(m_HideObjects[a] != null)
                {
                    m_HideObjects[a].SetActive(false);
                }
            }
        }

        // The preload flag is stored per room type: rookie and king_taco have their own keys and
        // all others share one. It stays 0 if the download never finishes.
        if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.rookie)
        {
            Local.SetInt(SaveType.FH_ROOKIE_IS_PRELOAD_ASSETBUNDLE, 0);
        }
        else if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
        {
            Local.SetInt(SaveType.FH_TACO_IS_PRELOAD_ASSETBUNDLE, 0);
        }
        else
        {
            Local.SetInt(SaveType.FH_IS_PRELOAD_ASSETBUNDLE, 0);
        }
        m_bIsDownLoading = true;
    }

    public void UpdateDownLoadRate(float fCompleteRate)
    {
        // Clamped so the fills stay in 0..1. A rate of 0.37 gives a dark mask of 0.63, a circle of
        // 0.37 and the label 37%.
        fCompleteRate = Mathf.Clamp01(fCompleteRate);
        if(m_DarkMaskSprite != null)
        {
            m_DarkMaskSprite.fillAmount = 1f - fCompleteRate;
        }
        if(m_LoadCircleSprite != null)
        {
            m_LoadCircleSprite.fillAmount = fCompleteRate;
        }
        if(m_LoadRateLabel != null)
        {
            MultLang.SetLabel(m_LoadRateLabel, (fCompleteRate * 100f).ToString("00") + "%");
        }

        // The exact comparison works because any rate of 1 or more clamps to exactly 1. All
        // completion steps sit inside the mask-root check, so they run only when that root is
        // assigned.
        if(fCompleteRate == 1f)
        {
            if (m_LoadingMaskRoot != null)
            {
                m_LoadingMaskRoot.SetActive(false);

                if (m_Animator != null)
                {
                    m_Animator.enabled = true;
                }
                if (m_HideObjects != null && m_HideObjects.Length > 0)
                {
                    for (int a = 0; a < m_HideObjects.Length; a++)
                    {
                        if (m_HideObjects[a] != null)
                        {
                            m_HideObjects[a].SetActive(true);
                        }
                    }
                }
                if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.rookie)
                {
                    Local.SetInt(SaveType.FH_ROOKIE_IS_PRELOAD_ASSETBUNDLE, 1);
                }
                else if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
                {
                    Local.SetInt(SaveType.FH_TACO_IS_PRELOAD_ASSETBUNDLE, 1);
                }
                else
                {
                    Local.SetInt(SaveType.FH_IS_PRELOAD_ASSETBUNDLE, 1);
                }

                m_bIsNeedDownLoad = false;
                m_bIsDownLoading = false;

                // Enters the room 0.1 seconds after completion by calling EnterRoomBtnClick by
                // name; OnDestroy cancels this if the tile goes away first.
                if (m_bAutoOpenBet)
                {
                    Invoke("EnterRoomBtnClick", 0.1f);
                }
            }
        }
    }

    public void CheckEventObject()
    {
        if (m_Snow != null)
        {
            if (ArgsCtrl.Instance.m_bIsXmas)
            {
                m_Snow.SetActive(true);

                // During the holiday the jackpot snow mirrors the counter, which SwitchJackpot
                // hides when the jackpot is linked. Outside the holiday, m_SnowJP is left as is.
                if (m_JackpotCounter != null && m_SnowJP != null)
                {
                    if (m_JackpotCounter.activeInHierarchy)
                    {
                        m_SnowJP.SetActive(true);
                    }
                    else
                    {
                        m_SnowJP.SetActive(false);
                    }
                }
            }
            else
            {
                m_Snow.SetActive(false);
            }
        }
    }

    public void CheckEventObjectTest(bool open)
    {
        if (m_Snow != null)
        {
            m_Snow.SetActive(open);
        }
    }

    /// <summary>
    /// Logs the tap per room type, with unknown types logged as normal, then either starts the
    /// matching preload or enters the room.
    /// </summary>
    void EnterRoomBtnClick()
    {
        if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.normal)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_FISHHUNTER_NORMAL);
        }
        else if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.vip)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_FISHHUNTER_VIP);
        }
        else if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.rookie)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_FISHHUNTER_ROOKIE);
        }
        else if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_FISHHUNTER_KING_TACO);
        }
        else
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_FISHHUNTER_NORMAL);
        }

        // While assets still need downloading, the click only starts the preload and marks
        // auto-open, so UpdateDownLoadRate calls back into this method at 100%.
        if (m_bIsNeedDownLoad)
        {
            m_bAutoOpenBet = true;
            if(m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.rookie)
            {
                m_PreloadAssetBundleManager.StartRookiePreload();
            }
            else if(m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
            {
                m_PreloadAssetBundleManager.StartTacoPreload();
            }
            else
            {
                m_PreloadAssetBundleManager.StartPreload();
            }
        }
        else
        {
            if (m_roomInfo.m_RoomType == FishHunterRoomInfo.RoomType.rookie)
            {
                if (DragonCtrl.sFishHunterData == null)
                {
                    DragonCtrl.sFishHunterData = new FishHunterData();
                }
                DragonCtrl.sFishHunterData.sChooseRoom = m_roomInfo.m_RoomType.ToString();
                // Defaults to 50, and the loop leaves the last bet entry: bets [10, 20, 40] give
                // 40, while an empty list keeps 50.
                DragonCtrl.sFishHunterData.iChooseBet = 50;
                for (int a = 0; a < m_roomInfo.m_BetInfoAry.Length; a++)
                {
                    DragonCtrl.sFishHunterData.iChooseBet = m_roomInfo.m_BetInfoAry[a].m_iBetValue;
                }

                // The rookie room skips the lobby and loads the FishHunter_Init scene directly,
                // with the room and bet just stored.
                LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
            }
            else
            {
                // Other rooms go through the lobby controller, and nothing happens when it is
                // absent.
                if (FishHunterLobbyMain.Instance != null)
                {
                    FishHunterLobbyMain.Instance.EnterRoom(m_roomInfo);
                }
            }
        }
    }

    /// <summary>
    /// Cancels any pending auto-enter Invoke so that it cannot fire on a destroyed tile.
    /// </summary>
    private void OnDestroy()
    {
        CancelInvoke();
    }
}
