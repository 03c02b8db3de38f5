/*
 * Drives the consecutive-login bonus panel. It shows per-day odds labels, toggles the dice button
 * between its normal and gold variants, and plays a timed sequence that moves the head icon from
 * one day slot to another while filling the day path and playing sounds. SetLoginDaysData is the
 * single table of per-day fill, position and sound that every animation step reads. The sequence
 * coroutine writes the shared target fill that PlayDayPath reads each frame, and it invokes the
 * stored finish callback partway through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusVer2LoginCombo : MonoBehaviour
{
    /// <summary>
    /// Target fill for PlayDayPath. It is set just before that coroutine starts and read on every
    /// frame of its loop.
    /// </summary>
    private float m_fToDayPathFillAmount;
    private Vector3 m_ToHeadIconPosV3 = Vector3.zero;
    /// <summary>
    /// Only one callback is held, so a later Play call replaces it before an earlier run reaches
    /// its callback step.
    /// </summary>
    private System.Action m_DisplayFinished;
    public Animator m_TitleBgLightAnimator;
    public Animator m_HeadIconWaveAnimator;
    public Animator m_HeadIconFlickerAnimator;
    public Transform m_TitleTform;
    public Transform m_HeadIconParentTform;
    public GameObject m_HeadIconAnima;
    public GameObject m_PointLightGobj;
    public UISprite m_DayPathUISprite;
    public UILabel[] m_iLoginComboOdds;
    public TweenAlpha m_TitleEffectMaskTweenAlpha;
    public Animator m_DiceBtnParentAnimator;
    public GameObject m_DiceBtn;
    public GameObject m_AutoPlayTipGobj;
    public AudioCtrlManager m_AudioCtrlManager;
    [SerializeField]
    private Animator m_HeadIconAni;
    [Header("黃金版UI")]
    [SerializeField]
    private Transform m_GoldDiceBtn;
    [SerializeField]
    private Animator m_GoldDiceBtnParentAnimator;
    [SerializeField]
    private Transform m_GoldDiceBtnArrow;
    /// <summary>
    /// Set only by ChangeNormalUiRefToGoldUiRef. It picks whether the dice button shows the
    /// auto-play tip or the gold arrow.
    /// </summary>
    bool m_isGoldType;

    /// <summary>
    /// One row of the per-day table built by SetLoginDaysData. A new instance is created on each
    /// call.
    /// </summary>
    private class LoginDaysEffectData
    {
        public float m_fDayPathFillAmount;
        public DailyBonusVer2MessageWindow.AUDIO_SEQUENCE m_AudioSequence;
        public Vector3 m_HeadIconPosV3 = Vector3.zero;
    }
    void OnDestroy()
    {
        m_DisplayFinished = null;
    }
    // 更新 + xx% 設定
    public void UpdateLoginComboOdds(int[] _iLoginComboOddsAry)
    {
        // Iterates over the label count, so the input array needs at least as many entries as
        // there are labels. For example, a value of 15 renders as "+15%".
        for (int i = 0; i < m_iLoginComboOdds.Length; i++)
        {
            MultLang.SetLabel(m_iLoginComboOdds[i], "+" + _iLoginComboOddsAry[i].ToString() + "%");//ex: 3天-->15%
        }
    }
    //按鈕恢復點擊
    public void SetDiceBtnActive(bool _bDiceBtnActive)
    {
        // Turning the button on shows it. Turning it off leaves it visible but freezes its own
        // Animator and hands control to the parent animator, which OpenDiceBtnAnimator later
        // reverses.
        if (_bDiceBtnActive == true)
        {
            m_AudioCtrlManager.PlaySound(23);
            m_DiceBtn.SetActive(true);
            if (!m_isGoldType)
            {
                m_AutoPlayTipGobj.SetActive(true);
            }
            else
            {
                m_GoldDiceBtnArrow.gameObject.SetActive(true);
            }

        }
        else
        {
            //按鈕淡化不能點
            m_DiceBtn.GetComponent<Animator>().enabled = false;
            m_DiceBtnParentAnimator.enabled = true;
            // The tip is hidden in both variants, but only the gold arrow is hidden for the gold
            // type.
            m_AutoPlayTipGobj.SetActive(false);
            if (m_isGoldType)
            {
                m_GoldDiceBtnArrow.gameObject.SetActive(false);
            }
        }
    }

    public void OpenDiceBtnAnimator()
    {
        m_DiceBtn.GetComponent<Animator>().enabled = true;     
    }

    // 播放遊戲時，關閉訊息視窗後，再播放連續登入天數。
    public void PlayDailyBonusDayEffect(int _iDay, System.Action DisplayFinishedEvent)
    {
        // For example, day 3 gives 2, so the icon starts on the day-2 slot and moves to day 3. Day
        // 9 stays 9, and since days 8 and up share the day-7 slot, the icon does not move.
        int iCurrentDay = (_iDay > 7) ? _iDay : _iDay - 1;  //若連續登入達7日以上，只播放第7日的特效 

        //A.初始化天位置
        m_HeadIconParentTform.localPosition = SetLoginDaysData(iCurrentDay).m_HeadIconPosV3;

        //B.建立多餘的天數光圈
        CreatLoginDaysPointLight(_iDay);

        //C.結束動畫完成通知。
        m_DisplayFinished = DisplayFinishedEvent;

        StartCoroutine(PlayDailyBonusDayEffect_Sub(iCurrentDay, _iDay));
    }

    /// <summary>
    /// Same sequence as PlayDailyBonusDayEffect, but the caller chooses both the start and target
    /// days directly.
    /// </summary>
    public void PlayDailyBonusGodHead(int _iCurrentDay,int _iTargetDay, System.Action DisplayFinishedEvent)
    {

        //A.初始化天位置
        m_HeadIconParentTform.localPosition = SetLoginDaysData(_iCurrentDay).m_HeadIconPosV3;


        //B.建立多餘的天數光圈
        CreatLoginDaysPointLight(_iTargetDay);


        //C.結束動畫完成通知。
        m_DisplayFinished = DisplayFinishedEvent;

        StartCoroutine(PlayDailyBonusDayEffect_Sub(_iCurrentDay, _iTargetDay));
        
    }

    /// <summary>
    /// Runs the fixed timeline. Reset, then a 1s wait, then the title mask and flicker. At about
    /// 2.8s the target-day sound plays and the path fill and icon move start. At about 3.3s the
    /// mask fades and the icon shrinks. The callback fires at about 4.1s and the shake starts at
    /// about 4.9s.
    /// </summary>
    IEnumerator PlayDailyBonusDayEffect_Sub(int _iCurrentDay,int _iTargetDay)
    {
        m_HeadIconAni.SetBool("Flash", false);
        m_HeadIconAni.SetBool("Shrink", false);
        m_HeadIconAni.SetBool("Shake",false);
        // Clears the three bools and restarts from the Empty state so that a replay does not
        // continue from the previous run's pose.
        m_HeadIconAni.Play("Empty");
        yield return new WaitForSeconds(1f);


        TitleEffectMask(true);
        ResetTitleFlickerEffect();
        yield return new WaitForSeconds(0.3f);
        ResetTitleFlickerEffect();
        yield return new WaitForSeconds(0.5f);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.NOT);

        m_HeadIconAni.SetBool("Flash", true);
        yield return new WaitForSeconds(1f);
        // Plays MOVE1 for targets up to day 6, MOVE2 for day 7, and MOVE3 for day 8 and above.
        m_AudioCtrlManager.PlaySound((int)SetLoginDaysData(_iTargetDay).m_AudioSequence);


        // Must be assigned before PlayDayPath starts, because its loop condition reads this field
        // immediately.
        m_fToDayPathFillAmount = SetLoginDaysData(_iTargetDay).m_fDayPathFillAmount;

        m_ToHeadIconPosV3 = SetLoginDaysData((_iTargetDay > 7) == true ? _iTargetDay : _iTargetDay - 1).m_HeadIconPosV3;
        StartCoroutine(PlayDayPath());

        TweenPosition _HeadIconParentTformTweenPosition = m_HeadIconParentTform.GetComponent<TweenPosition>();
        _HeadIconParentTformTweenPosition.from = SetLoginDaysData(_iCurrentDay).m_HeadIconPosV3;
        _HeadIconParentTformTweenPosition.to = SetLoginDaysData(_iTargetDay).m_HeadIconPosV3;
        _HeadIconParentTformTweenPosition.duration = 1f;
        // Resets the tween before playing forward, so each run starts from the current day's slot
        // instead of where the last tween stopped.
        _HeadIconParentTformTweenPosition.ResetToBeginning();
        _HeadIconParentTformTweenPosition.enabled = true;
        _HeadIconParentTformTweenPosition.PlayForward();

        yield return new WaitForSeconds(0.5f);
        TitleEffectMask(false);

        m_HeadIconAni.SetBool("Shrink", true);

        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.TOUCH);

        yield return new WaitForSeconds(0.8f);
        if (m_DisplayFinished != null)
        {
            m_DisplayFinished();
        }
        yield return new WaitForSeconds(0.8f);
        m_HeadIconAni.SetBool("Shake",true);
    }
    void TitleEffectMask(bool _bIsOn)
    {
        // Returns without effect when no mask tween is assigned.
        if (m_TitleEffectMaskTweenAlpha == null)
        {
            return;
        }
        if (_bIsOn)
        {
            m_TitleEffectMaskTweenAlpha.enabled = true;
            m_TitleEffectMaskTweenAlpha.from = 0;
            m_TitleEffectMaskTweenAlpha.to = 0.5f;
            m_TitleEffectMaskTweenAlpha.ResetToBeginning();
        }
        else
        {
            m_TitleEffectMaskTweenAlpha.enabled = true;
            m_TitleEffectMaskTweenAlpha.from = 0.5f;
            m_TitleEffectMaskTweenAlpha.to = 0;
            m_TitleEffectMaskTweenAlpha.ResetToBeginning();
        }
    }

    // 建立多餘的連續登入天數光圈。
    private void CreatLoginDaysPointLight(int _iDay)
    {
        // Runs from day 2 up to _iDay - 1. For example, _iDay = 4 places lights on the day-2 and
        // day-3 slots, and _iDay of 2 or less places none.
        for (int i = 1; i < _iDay - 1; i++)
        {
            GameObject _PointLightGobjTemp = Instantiate(m_PointLightGobj) as GameObject;
            _PointLightGobjTemp.transform.parent = m_TitleTform;
            _PointLightGobjTemp.transform.localScale = Vector3.one;
            _PointLightGobjTemp.transform.localPosition = SetLoginDaysData(i + 1).m_HeadIconPosV3;
        }
    }

    // 重置標頭燈光效果
    private void ResetTitleFlickerEffect()
    {
        m_TitleBgLightAnimator.enabled = true;
        // Restarts the state on layer 0 at normalized time 0. Calling it twice 0.3s apart makes
        // the light play from the start twice.
        m_TitleBgLightAnimator.Play("TitleBgLight", 0, 0);
    }

    IEnumerator PlayDayPath()
    {

        // Runs until the sprite's fill reaches the target within 0.001. Each frame the loop moves
        // fillAmount toward the target, so a full path takes at most one second.
        while (Mathf.Abs(m_fToDayPathFillAmount - m_DayPathUISprite.fillAmount) > 0.001f)
        {
            // Time.deltaTime caps the step size. For example, moving from 0.23 to 0.385 at 60
            // frames per second takes about 10 frames.
            m_DayPathUISprite.fillAmount = Mathf.MoveTowards(m_DayPathUISprite.fillAmount, m_fToDayPathFillAmount, Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    // 視窗各天數進度圖片、天數圖片、第7天效果，資料初始化。
    private LoginDaysEffectData SetLoginDaysData(int _iDay)
    {
        float _fDayPathFillAmount = 0.0f;
        Vector3 _HeadIconPosV3 = Vector3.zero;
        DailyBonusVer2MessageWindow.AUDIO_SEQUENCE _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.NOT;


        // Days of 1 or less, including 0 and negatives, fall back to the day-1 slot. Each later
        // day moves x by about 94 and alternates y between 5 and 0.
        if (_iDay <= 1)
        {
            _fDayPathFillAmount = 0.081f;
            _HeadIconPosV3.Set(-180, 5, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE1;
        }
        else if (_iDay == 2)
        {
            _fDayPathFillAmount = 0.23f;
            _HeadIconPosV3.Set(-86, 0, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE1;
        }
        else if (_iDay == 3)
        {
            _fDayPathFillAmount = 0.385f;
            _HeadIconPosV3.Set(8, 5, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE1;
        }
        else if (_iDay == 4)
        {
            _fDayPathFillAmount = 0.538f;
            _HeadIconPosV3.Set(102, 0, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE1;
        }
        else if (_iDay == 5)
        {
            _fDayPathFillAmount = 0.685f;
            _HeadIconPosV3.Set(196, 5, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE1;
        }
        else if (_iDay == 6)
        {
            _fDayPathFillAmount = 0.840f;
            _HeadIconPosV3.Set(290, 0, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE1;
        }
        else if (_iDay == 7)
        {
            _fDayPathFillAmount = 1f;
            _HeadIconPosV3.Set(384, 5, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE2;
        }
        else if (_iDay >= 8)
        {
            _fDayPathFillAmount = 1f;
            _HeadIconPosV3.Set(384, 5, 0);
            _AudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.MOVE3;
        }

        return new LoginDaysEffectData()
        {
            m_fDayPathFillAmount = _fDayPathFillAmount,
            m_HeadIconPosV3 = _HeadIconPosV3,
            m_AudioSequence = _AudioSequence,
        };
    }

    /// <summary>
    /// Must run before SetDiceBtnActive or OpenDiceBtnAnimator so that those calls act on the gold
    /// button and its parent animator.
    /// </summary>
    public void ChangeNormalUiRefToGoldUiRef()
    {
        m_isGoldType = true;
        m_DiceBtn = m_GoldDiceBtn.gameObject;
        m_DiceBtnParentAnimator = m_GoldDiceBtnParentAnimator;
    }
}
