/*
 * Mirrors the fish jackpot value from the shared data center into a label, polling about every
 * second frame. It shows an effect object while the value is at or above the data center's
 * secondary threshold. OnEnable and Start each stop whatever loop m_CountJPCoroutine holds and
 * start UpdateCoin again, so Start restarts the loop OnEnable began. OnDisable stops the loop and
 * hides the effect. Inside the effect branch, the particle object is hidden while a popup message
 * or the tutorial board is showing, and turned back on otherwise.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 捕魚機 JP 數字控制
/// </summary>
public class MachineJackpotCounter_Fish : MonoBehaviour
{
    /// <summary>
    /// Shown only while the polled value is positive and at or above the secondary threshold; it is
    /// hidden on disable and whenever the value leaves that range.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_JackpotEffectGobj = null;      // 觸發JP時出現的特效

    /// <summary>
    /// Enabled the first time a positive value arrives on a device above the low-end memory limit;
    /// nothing here turns it off again.
    /// </summary>
    [SerializeField]
    private UISpriteLoadAtlas m_JPEffectSpriteLoadAtlas;
    
    [SerializeField]
    private UnityEngine.GameObject m_JackpotParticle = null;        // Jackpot粒子特效
    
    public UILabel m_JackpotLabel;

    /// <summary>
    /// Handle of the running UpdateCoin loop, kept so OnEnable, Start and OnDisable can stop it
    /// before, or instead of, starting another.
    /// </summary>
    private Coroutine m_CountJPCoroutine = null;
    private FishHunterLobbyMain m_LobbyMain = null;

    /// <summary>
    /// The data center reference is taken when the component is created, not looked up again each
    /// frame.
    /// </summary>
    private JackpotNumberCount m_JackpotDataCenter = JackpotNumberCount.MonoRef;
    private double m_dCoin = 0d;
    
    void OnEnable()
    {
        if (m_LobbyMain == null)
        {
            m_LobbyMain = FishHunterLobbyMain.Instance;
        }

        // Any running counter is stopped before starting a new one so OnEnable and Start never
        // leave two loops running.
        if (m_CountJPCoroutine != null)
        {
            StopCoroutine(m_CountJPCoroutine);
        }
        m_CountJPCoroutine = StartCoroutine(UpdateCoin());
    }

    void OnDisable()
    {
        if (m_CountJPCoroutine != null)
        {
            StopCoroutine(m_CountJPCoroutine);
        }

        // Only the effect is hidden here; the label and particle keep their current state until
        // the loop runs again.
        if (m_JackpotEffectGobj != null
            && m_JackpotEffectGobj.activeInHierarchy)
        {
            m_JackpotEffectGobj.SetActive(false);
        }
    }

    void Start()
    {
        if (m_LobbyMain == null)
        {
            m_LobbyMain = FishHunterLobbyMain.Instance;
        }

        // The number stays hidden until the first positive fish jackpot value arrives.
        m_JackpotLabel.gameObject.SetActive(false); // 先關閉 JP 數字
        
        if (m_JackpotEffectGobj != null
            && m_JackpotEffectGobj.activeInHierarchy)
        {
            m_JackpotEffectGobj.SetActive(false);
        }

        if (m_CountJPCoroutine != null)
        {
            StopCoroutine(m_CountJPCoroutine);
        }
        m_CountJPCoroutine = StartCoroutine(UpdateCoin());
    }

    IEnumerator UpdateCoin()
    {
        // One yield instruction object is reused for every wait instead of allocating one per
        // frame.
        WaitForEndOfFrame _Wait = new WaitForEndOfFrame();
        
        while (true)
        {
            // When the data center was null at creation, the loop keeps yielding without touching
            // the UI.
            if (m_JackpotDataCenter != null)
            {
                m_dCoin = m_JackpotDataCenter.GetFishJpCoin();

                if (m_dCoin > 0)
                {
                    if (SystemInfo.systemMemorySize > ArgsCtrl.Instance.m_iLowEndDeviceMemory)
                    {
                        if (m_JPEffectSpriteLoadAtlas != null
                            && !m_JPEffectSpriteLoadAtlas.enabled)
                        {
                            m_JPEffectSpriteLoadAtlas.enabled = true;
                        }
                    }

                    if (!m_JackpotLabel.gameObject.activeInHierarchy)
                    {
                        m_JackpotLabel.gameObject.SetActive(true);
                    }
                    
                    // N0 formats with group separators and no decimals, for example 1234567.8
                    // gives 1,234,568 in an English culture.
                    MultLang.SetLabel(m_JackpotLabel, m_dCoin.ToString("N0"));
                    
                    // A negative secondary threshold disables the effect; a threshold of zero
                    // shows it for every positive value.
                    if (m_JackpotDataCenter.GetFishSecondaryThreshold() >= 0
                        && m_JackpotEffectGobj != null)
                    {
                        // Example: with a threshold of 5000, a value of 5000 shows the effect, and
                        // 4999 hides it through the branch below.
                        if (m_dCoin >= m_JackpotDataCenter.GetFishSecondaryThreshold())
                        {
                            if (!m_JackpotEffectGobj.activeInHierarchy)
                            {
                                m_JackpotEffectGobj.SetActive(true);
                            }

                            if (m_JackpotParticle != null)
                            {
                                // The particle is only switched on a change: it is hidden if it is
                                // showing while a popup or the tutorial board is up, and shown if
                                // it is hidden and neither is up.
                                if (m_JackpotParticle.activeInHierarchy)
                                {
                                    //顯示訊息時隱藏Jackpot 粒子特效 否則會壓在上面
                                    if (PopUpMessageCtrl.IsNowShowMessage())
                                    {
                                        m_JackpotParticle.SetActive(false);
                                    }
                                    else
                                    {
                                        if((FishHunterLobbyMain.Instance != null) && (FishHunterLobbyMain.Instance.m_Tutorial.TutorialBoardActive))
                                        {
                                            m_JackpotParticle.SetActive(false);
                                        }
                                    }
                                }
                                else if (!m_JackpotParticle.activeInHierarchy
                                         && !PopUpMessageCtrl.IsNowShowMessage()
                                         && !FishHunterLobbyMain.Instance.m_Tutorial.TutorialBoardActive)
                                {
                                    m_JackpotParticle.SetActive(true);
                                }
                            }
                        }
                        else if (m_dCoin < m_JackpotDataCenter.GetFishSecondaryThreshold() && m_JackpotEffectGobj.activeInHierarchy)
                        {
                            m_JackpotEffectGobj.SetActive(false);
                        }
                    }
                    else if (m_JackpotEffectGobj != null
                        && m_JackpotEffectGobj.activeInHierarchy)
                    {
                        m_JackpotEffectGobj.SetActive(false);
                    }
                }
                else
                {
                    // With no positive value both the number and the effect are hidden, but
                    // polling continues.
                    if (m_JackpotLabel.gameObject.activeInHierarchy)
                    {
                        m_JackpotLabel.gameObject.SetActive(false);
                    }

                    if (m_JackpotEffectGobj != null
                        && m_JackpotEffectGobj.activeInHierarchy)
                    {
                        m_JackpotEffectGobj.SetActive(false);
                    }
                }
            }
            
            // Waiting two end-of-frame steps means the value is refreshed about every second
            // frame.
            yield return _Wait;
            yield return _Wait;
        }
    }
}
