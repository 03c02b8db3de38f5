/*
 * Shows a fish's odds and level: a label that counts up when higher odds arrive, animator states,
 * two colliders switched by level, and level sounds. RefreshOdds is the entry point. Its first
 * call after ZalneLinFishInit sets odds and level directly, while later calls react only to higher
 * odds. Higher odds scroll through ScrollingOdds, which may raise the level via ChangeLevel when
 * it completes. Values that arrive mid-scroll are held in m_ReceiveOdds and m_ReceiveLevel and
 * picked up by a follow-up scroll.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnitySteer2D.Behaviors;

public class ZalneLinFishCtrl : MonoBehaviour
{
    //等級
    public int m_Level;
    
    //畫面上LevelImage GameObject
    [SerializeField]
    private GameObject OddsObject;

    //畫面上的Text
    [SerializeField]
    private Text OddsText;

    //顯示倍率狀態
    [SerializeField]
    private bool m_IsChangeOdds;

    //被捕獲狀態
    [SerializeField]
    private bool m_IsCatched;
    
    //目前倍率
    [SerializeField]
    private int m_Odds = 200;

    //主控腳本
    [SerializeField]
    private Fish2D m_fish2D;

    //更換倍率的速度
    [SerializeField]
    private float m_ChangeOddsSpeed = 0.6f;

    //初始化過倍率資訊
    public bool IsInitOdds;

    //透明
    [SerializeField]
    private bool m_IsTransparent;

    //銅色
    private Color32 OddsTextLv1Color = new Color32(255,204,179,255);
    /// <summary>
    /// All four colors have alpha 255, so assigning one drops any transparency until the alpha is
    /// set again.
    /// </summary>
    private Color32 OddsTextLv2Color = new Color32(255,255,255,255);
    private Color32 OddsTextLv3Color = new Color32(255,247,153,255);
    private Color32 OddsTextLv4Color = new Color32(255,255,255,255);

    //捕獲動畫撥放中
    private bool m_IsPlayingCatching;

    //實際收到的等級
    private int m_ReceiveLevel;

    //實際收到的倍率
    private int m_ReceiveOdds;

    //驅動臉部動畫的主人
    [SerializeField]
    private Animator m_Animator;

    private Camera _CanvasCamera;

    void Start()
    {
        // The camera is found through the "CanvasCamera" tag once, at Start.
        _CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Clears the init, catch and catch-animation flags, so the next RefreshOdds is treated as a
    /// first call. OddsText is re-read from OddsObject when that object is set.
    /// </summary>
    public void ZalneLinFishInit()
    {
        if(OddsObject != null)
        {
            OddsText = OddsObject.GetComponent<Text>();
        }

        IsInitOdds = false;

        m_IsCatched = false;

        m_IsPlayingCatching = false;
    }

    public void RefreshOdds(int Odds, int Level)
    {
        if(IsInitOdds)
        {
            // Only strictly larger odds go on to a scroll; equal or lower odds are dropped. The
            // level is recorded either way for a later follow-up scroll.
            if (Odds > m_Odds)
            {
                ChangeOdds(Odds, Level);
                // Stored even when ChangeOdds returns early because a scroll is running, so
                // ScrollingOdds can catch up later.
                m_ReceiveOdds = Odds;
            }
            m_ReceiveLevel = Level;
        }
        else
        {
                SetOddsAndLevel(Odds, Level);            
            IsInitOdds = true;
        }        
    }
    
    private void SetOddsAndLevel(int odds, int level)
    {
        m_Odds = odds;
        m_Level = level;
        // Animator states count from 1, so level 0 is SwimState 1.
        m_Animator.SetInteger("SwimState", m_Level + 1);
        SetValue();

        // Level 0 closes colliders 0 and 2, level 1 opens only 0, and level 2 and above open both
        // (negative levels fall to default). Colors follow: 0 uses the Lv1 color, 1 the Lv2 color,
        // 2 and 3 the Lv3 color, and the rest Lv4.
        switch (m_Level)
        {
            case 0:
                m_fish2D.ColliderHandler.CloseCollider(0);
                m_fish2D.ColliderHandler.CloseCollider(2);
                OddsText.color = OddsTextLv1Color;
                break;
            case 1:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.CloseCollider(2);
                OddsText.color = OddsTextLv2Color;
                break;
            case 2:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv3Color;
                break;
            case 3:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv3Color;
                break;
            case 4:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv4Color;
                break;
            case 5:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv4Color;
                break;
            default:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv4Color;
                break;
        }
    }

    public void PlayCatchAnimation()
    {
        // Runs once until ZalneLinFishInit clears the flag.
        if(m_IsPlayingCatching)
        {
            return;
        }
        m_IsPlayingCatching = true;
        m_Animator.SetInteger("CatchState", m_Level+1);

        // Moves the label onto the "fish_killed" sorting layer; SetOrderInLayer moves it back to
        // "Fish".
        OddsText.GetComponent<Canvas>().sortingLayerName = "fish_killed";
    }

    public void Transparent(bool isTransparent)
    {
        m_IsTransparent = isTransparent;
        Color TempColor = OddsText.color;
        // Only alpha changes: 0.5 when transparent, 1 otherwise. The animator gets the same flag.
        TempColor.a = m_IsTransparent ? 0.5f : 1f;
        OddsText.color = TempColor;
        m_Animator.SetBool("IsTransparent", m_IsTransparent);
    }

    public void SetOrderInLayer(int layer)
    {
        OddsText.GetComponent<Canvas>().sortingLayerName = "Fish";
        OddsText.GetComponent<Canvas>().sortingOrder = layer;
    }

    public void StopPlaySound()
    {
        JallaNia.AudioManager.Instance.StopSound("01_Zalnelin_copper");
        JallaNia.AudioManager.Instance.StopSound("02_Zalnelin_level up_1");
        JallaNia.AudioManager.Instance.StopSound("03_Zalnelin_silver");
        JallaNia.AudioManager.Instance.StopSound("02_Zalnelin_level up_2");
        JallaNia.AudioManager.Instance.StopSound("05_Zalnelin_gold");
    }

    public void PlaySoundWithLV()
    {
        // Level 0 and level 1 each have their own clip; every higher level plays the same clip.
        switch (m_Level)
        {
            case 0:
                JallaNia.AudioManager.Instance.PlayOneShot("01_Zalnelin_copperup");
                break;
            case 1:
                JallaNia.AudioManager.Instance.PlayOneShot("03_Zalnelin_silver");
                break;
            case 2:
                JallaNia.AudioManager.Instance.PlayOneShot("05_Zalnelin_gold");
                break;
            case 3:
                JallaNia.AudioManager.Instance.PlayOneShot("05_Zalnelin_gold");
                break;
            case 4:
                JallaNia.AudioManager.Instance.PlayOneShot("05_Zalnelin_gold");
                break;
            default:
                JallaNia.AudioManager.Instance.PlayOneShot("05_Zalnelin_gold");
                break;
        }
    }

    public void PlaySound(string soundName = "")
    {
        JallaNia.AudioManager.Instance.PlaySound(soundName);
    }

    private void ChangeLevel(int Level)
    {
        // Uses the same collider and color table as SetOddsAndLevel, and also sets ChangeState and
        // plays a level-up sound for level 1 and above.
        m_Animator.SetInteger("ChangeState", Level+1);
        m_Animator.SetInteger("SwimState", Level+1);
        switch (Level)
        {
            case 0:
                m_fish2D.ColliderHandler.CloseCollider(0);
                m_fish2D.ColliderHandler.CloseCollider(2);
                OddsText.color = OddsTextLv1Color;
                break;
            case 1:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.CloseCollider(2);
                OddsText.color = OddsTextLv2Color;
                PlaySound("02_Zalnelin_level up_1");
                break;
            case 2:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv3Color;
                PlaySound("04_Zalnelin_level up_2");
                break;
            case 3:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv3Color;
                PlaySound("04_Zalnelin_level up_2");
                break;
            case 4:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv4Color;
                PlaySound("04_Zalnelin_level up_2");
                break;
            case 5:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv4Color;
                PlaySound("04_Zalnelin_level up_2");
                break;
            default:
                m_fish2D.ColliderHandler.OpenCollider(0);
                m_fish2D.ColliderHandler.OpenCollider(2);
                OddsText.color = OddsTextLv4Color;
                PlaySound("04_Zalnelin_level up_2");
                break;
        }
        // Alpha is reapplied here because the level colors are opaque.
        Color TempColor = OddsText.color;
        TempColor.a = m_IsTransparent ? 0.5f : 1f;
        OddsText.color = TempColor;
    }

    private void ScrollingOdds(int newOdds, int Level)
    {
        // While a scroll runs, new requests are ignored; the completion handler below catches up.
        if(m_IsChangeOdds)
        {
            return;
        }
        m_IsChangeOdds = true;

        // Tweens the integer odds over m_ChangeOddsSpeed seconds and redraws the label on each
        // update.
        DOTween.To(() => m_Odds, x => m_Odds = x, newOdds, m_ChangeOddsSpeed)
                .OnUpdate(SetValue)  
                .OnComplete(() =>
                {
                    if (OddsText != null)
                    {
                        OddsText.text = "*" + newOdds.ToString("N0");
                        m_IsChangeOdds = false;

                        // The level can only rise here, never drop.
                        if(Level > m_Level)
                        {
                            m_Level = Level;
                            ChangeLevel(m_Level);
                        }

                        //重新檢測倍率 如果偏低則更正
                        if (m_Odds < m_ReceiveOdds)
                        {
                            // For example, a scroll runs from 200 to 300 and 500 arrives
                            // meanwhile. ChangeOdds returns early, but m_ReceiveOdds is 500, so on
                            // completion 300 < 500 starts a second scroll to 500 with the last
                            // received level.
                            ScrollingOdds(m_ReceiveOdds, m_ReceiveLevel);
                        }
                    }
                    else
                    {
                        Debug.LogError("OddsText is NULL!!");
                    }
                });
    }

    private void ChangeOdds(int NewOdds, int Level)
    {
        if (m_IsChangeOdds)
        {
            return;
        }

        // A caught fish keeps its current odds.
        if(m_IsCatched)
        {
            return;
        }

        ScrollingOdds(NewOdds, Level);       
    }

    private void SetValue()
    {
        if (OddsText != null)
        {
            // Shows "*" followed by grouped digits in the current culture, e.g. 1500 becomes
            // "*1,500" under en-US.
            OddsText.text = "*" + m_Odds.ToString("N0");
        }
        else
        {
            Debug.LogError("OddsText is NULL!!");
        }
    }

    void OnDestroy()
    {
        OddsObject = null;
        // The next RefreshOdds after this sets odds directly again.
        IsInitOdds = false;
    }
}
