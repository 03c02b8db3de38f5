/*
 * Shows the lobby top-bar jackpot amount. A repeating 0.05 s poll reads the GRAND value, falls
 * back to JACKPOT, and shows the panel only while the value is positive, hiding the title sprite
 * meanwhile. Static MonoRef points at the latest awakened instance and is cleared on destroy.
 * SetHrcJackpotShow forces the panel visible or hidden and restarts or stops the poll.
 */
using UnityEngine;

public class LobbyTopJackpot : MonoBehaviour
{
    public GameObject m_JackpotUI;
    public UILabel m_HrcLobbyJackpotCoinLabel;
    public UISprite m_HrcJackpotSprite;
    public UISprite m_HrcTitleSprite;
    bool m_isInit = false;
    int m_iLifeTime = -1;

    /// <summary>
    /// Reads the data center's MonoRef when the component is constructed. If that is null then,
    /// every poll returns at once.
    /// </summary>
    JackpotNumberCount m_JackpotDataCenter = JackpotNumberCount.MonoRef;

    // 全局引用
    private static LobbyTopJackpot s_monoRef = null;
    public static LobbyTopJackpot MonoRef
    {
        get
        {
            return s_monoRef;
        }
    }

    void Awake()
    {
        s_monoRef = this;
        m_JackpotUI.SetActive(false);
    }

    void Start()
    {
        // Polls 20 times per second, with the first call at once.
        InvokeRepeating("InvokeUpdate", 0, 0.05f);        
    }

    void OnDestroy()
    {
        s_monoRef = null;
    }

    void InvokeUpdate()
    {
        if (m_JackpotDataCenter == null) { return; }

        double dGrand = m_JackpotDataCenter.GetTopbarCoin(JackpotType.GRAND);
        // Example: GRAND 0 and JACKPOT 5000 give a label of 5,000 from the N0 format, with the
        // separator following the current culture.
        if(dGrand <= 0)
        {
            dGrand = m_JackpotDataCenter.GetTopbarCoin(JackpotType.JACKPOT);
        }
        if (dGrand <= 0)
        {
            SetJackpopDisplay(false);
            return;
        }
        SetJackpopDisplay(true);
        m_HrcLobbyJackpotCoinLabel.text = dGrand.ToString("N0");
    }

    void SetJackpopDisplay(bool _isOn)        
    {
        // SetActive is called only when the state changes, not on every tick. The title sprite is
        // still set each time.
        if (m_JackpotUI.activeInHierarchy != _isOn)
        {
            m_JackpotUI.SetActive(_isOn);
        }
        m_HrcTitleSprite.enabled = !_isOn;
    }

    public void SetHrcJackpotShow(bool _isShow)
    {
        Debug.LogError("SetHrcJackpotShow ======== " + _isShow);
        m_JackpotUI.SetActive(_isShow);
        m_HrcTitleSprite.enabled = !_isShow;
        // Cancelling first keeps repeated calls from stacking a second repeating poll.
        CancelInvoke("InvokeUpdate");
        if (_isShow)
        {
            InvokeRepeating("InvokeUpdate", 0, 0.05f);
        }
        else
        {
            CancelInvoke("InvokeUpdate");
        }
    }
}
