/*
 * Tracks two timed effects on a fish, frozen and paralysed, as seconds left in m_FrozenTime and
 * m_ParalysisTime, where a value above zero means the effect is active. The Add methods start or
 * extend a timer and change the animation of the Fish2D found in Awake; AddFrozen and AddParalysis
 * also show an effect object. Update counts both timers down each frame. When one runs out, Update
 * tells Fish2D to drop that state and hands it whatever time is left on the other. The Remove
 * methods hide the effect, zero the timer and restore swimming animation.
 */
using JallaNia;
using UnitySteer2D.Behaviors;
using UnityEngine;

/// <summary>
/// 處理魚的遮罩狀態模式
/// </summary>
public class FishMaskStatusHandler : MonoBehaviour
{
    public const string SPRITE_MASKS = "SpriteMasks";

    [SerializeField]
    private Transform m_MaskRoot;

    [SerializeField]
    private float m_FrozenTime;

    [SerializeField]
    private float m_ParalysisTime;

    [SerializeField]
    private Fish2D m_Fish2D;

    /// <summary>
    /// Set only by the AddNew methods and cleared by the Remove methods; while set, removal also
    /// switches the animation state back to SWIM.
    /// </summary>
    private bool bNewFrozen = false;
    private bool bNewParalysis = false;

    [SerializeField]
    private GameObject m_FrozenObj;

    [SerializeField]
    private GameObject m_ParalysisObj;

    private void Awake()
    {
        if (m_Fish2D == null)
        {
            // Searched for on this object and then its parents; every Add and Remove method relies
            // on it being found.
            m_Fish2D = GetComponentInParent<Fish2D>();
        }

        // Only the freeze object is looked up, by the direct child name "freeze"; the paralysis
        // object comes solely from the serialized field.
        if (m_FrozenObj == null)
        {
            Transform FrozenObj = transform.Find("freeze");
            if (FrozenObj != null)
            {
                m_FrozenObj = FrozenObj.gameObject;
            }
            else
            {
                Debug.LogError("No Freeze Object");
            }
        }
    }

    #region 冰凍狀態的相關功能

    public bool IsFrozen
    {
        get { return m_FrozenTime > 0; }
    }

    public void AddFrozen(float Time)
    {
        if (m_FrozenTime > 0)
        {
            if (Time > m_FrozenTime)
            {
                m_FrozenTime = Time;
            }
        }

        // The effect object is shown and the animation stopped on every call, whether or not a
        // freeze is already running.
        AttachEffect();
        m_FrozenTime = Time;
        m_Fish2D.SetAnimationSpeed(0);
    }
    #endregion

    #region 麻痺狀態的相關功能

    public void AddParalysis(float Time)
    {
        if (m_ParalysisTime > 0)
        {
            if (Time > m_ParalysisTime)
            {
                m_ParalysisTime = Time;
            }
        }
        else
        {
            // The thunder sound plays only when no paralysis was running, so stacking a paralysis
            // on an active one stays silent.
            JallaNia.AudioManager.Instance.PlayOneShot("Thunder_numb", 1f);
        }

        AttachParalysisEffect();
        m_ParalysisTime = Time;
        // These three kinds are held at animation speed 0 while paralysed; all other fish animate
        // at speed 5.
        if (m_Fish2D.type == Fish2D.enumFishType.enumType_FireDragon || m_Fish2D.IsKingTaco() || m_Fish2D.type == Fish2D.enumFishType.enumType_CHTanabataFish)
        {
            m_Fish2D.SetAnimationSpeed(0.0f);
        }
        else
        {
            m_Fish2D.SetAnimationSpeed(5);
        }
    }
    #endregion
    #region 拔河凍住
    public void AddNewFrozen(float Time)
    {
        bNewFrozen = true;
        // Keeps the longer of the running and requested times, e.g. 3 s left and a request of 2 s
        // leaves 3 s; only a fresh freeze sets the FREEZE animation state, and no effect object is
        // shown on this path.
        if (m_FrozenTime > 0)
        {
            if (Time > m_FrozenTime)
            {
                m_FrozenTime = Time;
            }
        }
        else
        {
            m_FrozenTime = Time;
            m_Fish2D.SetAnimationState(EFishAnimaitonState.FREEZE, true);
        }
    }
    #endregion

    #region 拔河麻痺
    public void AddNewParalysis(float Time)
    {
        // Changes only the timer, with no effect object, sound or animation change.
        bNewParalysis = true;
        if (m_ParalysisTime > 0)
        {
            if (Time > m_ParalysisTime)
            {
                m_ParalysisTime = Time;
            }
        }
        else
        {
            m_ParalysisTime = Time;
        }
    }
    #endregion
    #region old
    public void RemoveFrozen()
    {
        RemoveFrozenEffect();
        if (bNewFrozen)
        {
            if (m_Fish2D.type == Fish2D.enumFishType.enumType_FireDragon || m_Fish2D.type == Fish2D.enumFishType.enumType_CHTanabataFish)
            {
                m_Fish2D.SetAnimationState(EFishAnimaitonState.SWIM, false);
            }
            else
            {
                m_Fish2D.SetAnimationState(EFishAnimaitonState.SWIM, true);
            }
            bNewFrozen = false;
        }
        
        // Humpback whales return to animation speed 1.2 and all other fish to 1, whichever freeze
        // path applied.
        if (m_Fish2D.type == Fish2D.enumFishType.enumType_HumpbackWhale)
        {
            m_Fish2D.SetAnimationSpeed(1.2f);
        } 
        else
        {
            m_Fish2D.SetAnimationSpeed(1);
        }
    }

    public void RemoveParalysis()
    {
        RemoveParalysisEffect();
        if (bNewParalysis)
        {
            if (m_Fish2D.type == Fish2D.enumFishType.enumType_FireDragon || m_Fish2D.type == Fish2D.enumFishType.enumType_CHTanabataFish)
            {
                m_Fish2D.SetAnimationState(EFishAnimaitonState.SWIM, false);
            }
            else
            {
                m_Fish2D.SetAnimationState(EFishAnimaitonState.SWIM, true);
            }
            bNewParalysis = false;
        }

        if (m_Fish2D.type == Fish2D.enumFishType.enumType_HumpbackWhale)
        {
            m_Fish2D.SetAnimationSpeed(1.2f);
        }
        else
        {
            m_Fish2D.SetAnimationSpeed(1);
        }
    }
    #endregion
    private void Update()
    {
        // The freeze block runs before the paralysis block, so both timers tick in the same frame.
        // Example: with 0.5 s of freeze and 2 s of paralysis, Fish2D is handed about 1.5 s of
        // paralysis when the freeze ends. The paralysis block likewise re-applies a freeze that
        // outlasts it.
        if (m_FrozenTime > 0)
        {
            m_FrozenTime -= Time.deltaTime;
            if (m_FrozenTime <= 0)
            {
                m_Fish2D.RemoveFrozenState();
                if (m_ParalysisTime > 0)
                {
                    m_Fish2D.SetParalysisState(m_ParalysisTime);
                }
            }
        }
        if (m_ParalysisTime > 0)
        {
            m_ParalysisTime -= Time.deltaTime;

            if (m_ParalysisTime <= 0)
            {
                m_Fish2D.RemoveParalysisState();
                if(m_FrozenTime > 0)
                {
                    m_Fish2D.SetFrozenState(m_FrozenTime);
                }
            }
        }
    }

    /// <summary>
    /// 顯示特效 
    /// </summary>
    public void AttachEffect()
    {
        m_FrozenObj.SetActive(true);
    }

    public void AttachParalysisEffect()
    {
        m_ParalysisObj.SetActive(true);
    }

    public void RemoveFrozenEffect()
    {
        m_FrozenObj.SetActive(false);
        m_FrozenTime = 0;
    }

    /// <summary>
    /// 移除麻痺狀態
    /// </summary>
    public void RemoveParalysisEffect()
    {
        if (m_ParalysisObj)
        {
            m_ParalysisObj.SetActive(false);
        }
        m_ParalysisTime = 0;
    }

    /// <summary>
    /// 物件停用時移除特效
    /// </summary>
    private void OnDisable()
    {
        // Clears only effects still counting down, so a re-enabled fish does not resume a leftover
        // timer in Update.
        if (m_FrozenTime > 0)
        {
            RemoveFrozenEffect();
        }
        if (m_ParalysisTime > 0)
        {
            RemoveParalysisEffect();
        }
    }
}
