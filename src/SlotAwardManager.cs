/*
 * Drives the win presentation for one spin. PlayEffect reads the award data, chooses label timing,
 * skip button and sound by win type, spawns the matching effect prefab from the pool and hooks its
 * finish event back to StopEffect. StopEffect ends small wins at once. For big wins it hides the
 * skip button, closes the extra-reward panel and despawns everything after the stay duration, then
 * raises s_FinishEvent. m_WinType is set in PlayEffect and cleared by ResetWinEffect, and both
 * halves read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using SlotGameEx = QUAVATO.SlotGameEx;
using UnityEngine;

public class SlotAwardManager : MonoBehaviour
{
    public static Action s_FinishEvent;

    /// <summary>
    /// Maps a win type to the prefab spawned for it. GetEffectObj takes the first entry whose type
    /// matches.
    /// </summary>
    [Serializable]
    private class EffectObj
    {
        public SlotGameEx.WinType   m_EffectType;
        public GameObject           m_rootObj;
    }

    [SerializeField]
    EffectObj[]             m_EffectObjAry;
    [SerializeField]
    SpawnPool               m_SpawnPool;                
    [Header("Audio")]
    [SerializeField]
    AudioCtrl               m_AudioCtrl;                
    [SerializeField]
    ExtraRewardManager      m_ExtraReward;              // 額外獎勵 UI

    [SerializeField]
    private float           m_fBigWinFinishStayDuration = 2.0f;

    [SerializeField]
    public AudioClipDictionary      m_WinAudioDic = new AudioClipDictionary();
    public bool             SpGameWinSoundLoopEnable { set { m_bSpGameWinSoundLoopEnable = value; } }   
    /// <summary>
    /// When false, small wins in a special game play the odds-based sound instead of the looping
    /// special sound.
    /// </summary>
    private bool            m_bSpGameWinSoundLoopEnable = true;

    /// <summary>
    /// Upper bounds of win odds, each mapped to the sound used below it. GetWinSoundStr picks the
    /// first bound greater than the odds.
    /// </summary>
    private readonly Dictionary<float, string>
                            m_WinSoundSetDic = new Dictionary<float, string>
    {
        { 0.5f,         "normal_win01" },
        { 1.0f,         "normal_win02" },
        { 2.5f,         "normal_win03" },
        { 5.0f,         "normal_win04" },
        { 7.5f,         "normal_win05" },
        {    10f,       "normal_win06" },
        { 12.5f,        "big_win01"    },
        { 17.5f,        "big_win02"    },
        { 22.5f,        "big_win03"    },
        {    25f,       "big_win04"    },
        {      50,      "mega_win"     },
        {     100,      "super_win"    },
        {    float.MaxValue,    "golden_win"   },
    };

    QUAVATO.WinEffectBase    m_WinEffectCtrl;
    private SlotGameEx.WinType      m_WinType;
    private bool                    m_bIsSpecailGame;
    /// <summary>
    /// Kept so OnForceStopBigWinEffect can cancel the pending despawn.
    /// </summary>
    private Coroutine               m_DespawnAllEffectCor;

    //總累積的額外資訊
    public int      m_iExtraLevel;
    /// <summary>
    /// Filled from outside. For big wins, PlayEffect hands the extra win and multiple to the
    /// extra-reward UI and then zeroes them, leaving level and times as they are.
    /// </summary>
    public double   m_dExtraWin;
    public int      m_iExtraMultiple;
    public int      m_iExtraTimes;
    #region Monobehavior
    void OnDestroy()
    {
        SlotGDK.Instance.Event_ForceStopBigWinEffect -= OnForceStopBigWinEffect;
        SlotGDK.Instance.Event_ClickSkipButton -= OnSkipBtnClick;
    }
    #endregion
    public void Init()
    {

    }
    public float GetDelayStopEffectDuration()
    {
        return m_fBigWinFinishStayDuration;
    }

    public void PlayEffect(QUAVATO.AwardControllerEx.AwardData AwardData)
    {
        m_bIsSpecailGame = AwardData.m_bIsSpecialGame;
        m_WinType = AwardData.m_WinType;

        double dThisWin = AwardData.m_dThisWin;
        double dTotalWin = AwardData.m_dTotalWin;
        float fWinLabelAniTime = AwardData.m_fWinLabelAniTime;
        float fSkipBtnShowDelay = AwardData.m_fSkipBtnShowDelay;
        float fWinOdds = AwardData.m_fWinOdds;

        bool bIsEnterSpecialGame = AwardData.m_bIsEnterSpecialGame;
        bool bHaveSpSymobolWin = AwardData.m_bHaveSpSymobolWin;

        //根據獎項類別 設定 (等級提示延遲時間)與 (跳過按鈕根據類別有不同的延遲出現時間)
        switch (m_WinType)
        {
            case SlotGameEx.WinType.NormalWin:
            case SlotGameEx.WinType.LightWin:
            case SlotGameEx.WinType.SmallWin:

                // Small wins use a fixed 1.5 s label time in place of the award data's value, and
                // they get no skip button.
                fWinLabelAniTime = 1.5f;
                PlayWinSoundByMode(fWinOdds);

                break;

            case SlotGameEx.WinType.BigWin:
            case SlotGameEx.WinType.MegaWin:
            case SlotGameEx.WinType.SuperWin:
            case SlotGameEx.WinType.GoldenWin:

                StartCoroutine(ActiveSkipBtn(true, fSkipBtnShowDelay));
                PlayWinSound(fWinOdds);

                break;
       
            // Types not listed above take the big-win path. For them, PlayWinSound only stops the
            // current sound.
            default:

                StartCoroutine(ActiveSkipBtn(true, fSkipBtnShowDelay));
                PlayWinSound(fWinOdds);

                break;
        }

        #region 根據獎項 Prefab 生成 並撥出自己的獎項音效
        if (m_WinType != SlotGameEx.WinType.NoWin)
        {
            var obj = GetEffectObj(m_WinType);
            if (obj != null)
            {
                SpawnPool pool = m_SpawnPool;
                Transform root = pool.Spawn(obj.m_rootObj, transform);
                // Places the spawned effect at the prefab's own local position, shifted by the
                // shared screen offset.
                root.localPosition = obj.m_rootObj.transform.localPosition + new Vector3(SlotGameEx.SlotGameDataEx.s_ScreenOffsetV2.x, SlotGameEx.SlotGameDataEx.s_ScreenOffsetV2.y, 0);
                root.localScale = obj.m_rootObj.transform.localScale;
                m_WinEffectCtrl = root.gameObject.GetComponent<QUAVATO.WinEffectBase>();
                // Assignment replaces any earlier listener, so the effect's finish routes only to
                // this manager's StopEffect.
                m_WinEffectCtrl.Event_WinNumberAnimFinish = OnWinAwardCountFinished;
                // The last argument is true when entering or already in the special game, or when
                // a special symbol won.
                m_WinEffectCtrl.PlayEffect(dThisWin, fWinLabelAniTime,
                    m_fBigWinFinishStayDuration, m_WinType, bIsEnterSpecialGame || m_bIsSpecailGame || bHaveSpSymobolWin);
                #region Extra Reward
                // Compares underlying enum values, so it covers BigWin and every type declared
                // after it.
                if (m_WinType >= SlotGameEx.WinType.BigWin)
                {
                    ShowMaskBG();

                    if (m_dExtraWin > 0 && m_ExtraReward != null)
                    {
                        m_ExtraReward.SetExtraData(m_dExtraWin, m_iExtraMultiple, m_iExtraLevel, bIsEnterSpecialGame);

                        //確認完額外獎勵後收尾
                        m_dExtraWin = 0;
                        m_iExtraMultiple = 0;

                        // Raised only when an extra reward was shown.
                        if (SlotGDK.Instance.Event_ExtraTimes != null)
                        {
                            SlotGDK.Instance.Event_ExtraTimes(m_iExtraTimes, m_iExtraLevel);
                        }
                    }
                }
                #endregion
            }
            if (SlotGDK.Instance.Event_ShowWinEffectTxtAnim != null)
            {
                // The text animation gets the total win, while the effect itself counts only this
                // win.
                SlotGDK.Instance.Event_ShowWinEffectTxtAnim(dTotalWin, fWinLabelAniTime);
            }
        }
        else//什麼都沒贏
        {
            // With no win there is no effect to finish, so the finish event goes out here.
            SendFinishEvent();
        }

        #endregion
    }
    public void StopEffect()
    {
        //等待時間結束後開始停止相關動畫
        switch (m_WinType)
        {
            // NoWin already sent its finish event in PlayEffect.
            case SlotGameEx.WinType.NoWin:
                break;

            case SlotGameEx.WinType.NormalWin:
            case SlotGameEx.WinType.LightWin:
            case SlotGameEx.WinType.SmallWin:

                StopSpecialWinSound();
                SendFinishEvent();
                break;

            case SlotGameEx.WinType.BigWin:
            case SlotGameEx.WinType.MegaWin:
            case SlotGameEx.WinType.SuperWin:
            case SlotGameEx.WinType.GoldenWin:
            default:

                // The extra-reward panel is closed only if it is showing.
                if (m_ExtraReward != null && m_ExtraReward.gameObject.activeInHierarchy)
                {
                    m_ExtraReward.Close(m_fBigWinFinishStayDuration);
                }
                // The skip button is hidden after one frame, and its click subscription is
                // removed then.
                StartCoroutine(ActiveSkipBtn(false, Time.deltaTime));
                // The handle is stored so a forced stop can cancel this despawn.
                m_DespawnAllEffectCor = StartCoroutine(DespawnAllWinEffect(m_fBigWinFinishStayDuration));
                break;
        }

    }

    public void ResetWinEffect()
    {
        // Setting NoWin makes a later StopEffect do nothing.
        m_WinType = SlotGameEx.WinType.NoWin;
        m_SpawnPool.DespawnAll();
        StopWinSound();
    }

    #region AudioCtrl
    //AudioCtrl的封裝 可以透過改變此處的播放公式來改變音效播放的執行方式
    void PlaySound(string sAudioKey,bool bIsLoop)
    {
        bool bSoundSwitch = true;

        bSoundSwitch = SoundCtrl.Instance.SoundSwitch;

        // When the global sound switch is off, nothing plays and the current clip is left alone.
        if (bSoundSwitch)
        {
            AudioClip ac = m_WinAudioDic[sAudioKey];
            m_AudioCtrl.setAudioClip(ac, AudioCtrl.Type.Sound);
            if (bIsLoop)
            {
                m_AudioCtrl.PlayLoop();
            }
            else
            {
                m_AudioCtrl.Play(1f, 1f);
            }
        }
    }
    /// <summary>
    /// In a special game with looping enabled, small wins keep one loop going until
    /// StopSpecialWinSound replaces it with the end clip.
    /// </summary>
    void PlayWinSoundByMode(float fWinOdds)
    {
        if (m_bIsSpecailGame && m_bSpGameWinSoundLoopEnable)
        {
            StopWinSound();
            PlaySound("sp_win_loop", true);
        }
        else
        {
            PlayWinSound(fWinOdds);
        }
    }
    void StopSpecialWinSound()
    {
        if (m_bIsSpecailGame && m_bSpGameWinSoundLoopEnable)
        {
            StopWinSound();
            PlaySound("sp_win_end", false);
        }
    }
    /// <summary>
    /// Small types play once. Big types loop until StopWinSound runs from DespawnAllWinEffect,
    /// OnForceStopBigWinEffect or ResetWinEffect. Other types only stop the current sound.
    /// </summary>
    void PlayWinSound(float fWinOdds)
    {
        StopWinSound();
        switch (m_WinType)
        {
            case SlotGameEx.WinType.NormalWin:
            case SlotGameEx.WinType.LightWin:
            case SlotGameEx.WinType.SmallWin:

                PlaySound(GetWinSoundStr(fWinOdds), false);

                break;

            case SlotGameEx.WinType.BigWin:
            case SlotGameEx.WinType.MegaWin:
            case SlotGameEx.WinType.SuperWin:
            case SlotGameEx.WinType.GoldenWin:

                PlaySound(GetWinSoundStr(fWinOdds), true);

                break;
        }
    }
    void StopWinSound()
    {
        m_AudioCtrl.Stop();
    }
    string GetWinSoundStr(float fWinOdds)
    {
        // Walks the keys in enumeration order and returns the sound of the first key above the
        // odds. With the keys in their listed order, odds 3.0 is not below 0.5, 1.0 or 2.5 but is
        // below 5.0, giving normal_win04. Odds of 100 or more reach golden_win.
        foreach (float fKey in m_WinSoundSetDic.Keys)
        {
            if (fWinOdds < fKey)
            {
                return m_WinSoundSetDic[fKey];
            }
        }

        return string.Empty;
    }
    #endregion

    void SendFinishEvent()
    {
        if (s_FinishEvent != null)
        {
            s_FinishEvent();
        }
    }
    IEnumerator DespawnAllWinEffect(float fDelay)
    {
        // After the stay delay, sound, mask and pooled effects are cleared before the finish
        // event, so listeners see the screen already reset.
        yield return new WaitForSeconds(fDelay);

        StopWinSound();
        HideMaskBG();
        m_SpawnPool.DespawnAll();
        SendFinishEvent();
    }
    IEnumerator ActiveSkipBtn(bool bActive, float fWaitTime)
    {
        yield return new WaitForSeconds(fWaitTime);

        SlotGDK.Instance.Event_ClickSkipButton -= OnSkipBtnClick;
        if (bActive)
        {
            // Any earlier subscription is removed first, so at most one is held while active.
            // OnSkipBtnClick removes it on click.
            SlotGDK.Instance.Event_ClickSkipButton += OnSkipBtnClick;
        }

        // Tells the UI to show or hide the button after the same delay as the subscription change.
        if (SlotGDK.Instance.Event_ActiveSkipBtn != null)
        {
            SlotGDK.Instance.Event_ActiveSkipBtn(bActive);
        }
    }

    #region 相關輔助函式
    EffectObj GetEffectObj(SlotGameEx.WinType type)
    {
        foreach (var item in m_EffectObjAry)
        {
            if (item.m_EffectType == type)
                return item;
        }
        // Returns null when no entry matches, in which case PlayEffect spawns nothing.
        return null;
    }
    
    void ShowMaskBG()
    {
        if (SlotGDK.Instance.Event_SlotMaskBG != null)
        {
            SlotGDK.Instance.Event_SlotMaskBG(true, 0.5f,0.58F);
        }
    }
    void HideMaskBG()
    {
        if (SlotGDK.Instance.Event_SlotMaskBG != null)
        {
            SlotGDK.Instance.Event_SlotMaskBG(false, 0.5f, 0.58F);
        }
    }
    #endregion
    void OnForceStopBigWinEffect()
    {
        // Unsubscribes itself, so the handler runs at most once per subscription.
        SlotGDK.Instance.Event_ForceStopBigWinEffect -= OnForceStopBigWinEffect;

        //強制勝利等級動畫停止  DespawnAllEffect協同程序 停止
        if (m_DespawnAllEffectCor != null)
        {
            // Cancelling the pending despawn keeps the finish event from being sent twice.
            StopCoroutine(m_DespawnAllEffectCor);
        }

        StopWinSound();
        m_SpawnPool.DespawnAll();
        HideMaskBG();
        SendFinishEvent();
    }
    #region Event assign/ trigger
    void OnWinAwardCountFinished(QUAVATO.WinEffectBase WinEffect)
    {
        // Bridges the spawned effect's finish event to StopEffect.
        StopEffect();
    }

    public void OnSkipBtnClick()
    {
        // Unsubscribed before skipping, so further clicks are ignored until ActiveSkipBtn
        // subscribes again.
        SlotGDK.Instance.Event_ClickSkipButton -= OnSkipBtnClick;

        m_WinEffectCtrl.ForceSkipEffect();
    }

    #endregion

}
