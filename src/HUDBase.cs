/*
 * Shows one pooled HUD banner at a time and hides it again on a timed enter, stay and exit cycle.
 * A manager calls PlayHUD with a HUD kind and a close callback. InitHUD then sets the stay time by
 * GameObject name, adds tween components only when some enter or exit setting needs them,
 * activates the object and plays the enter tweens. StayToExit waits for the longest enter tween
 * plus the stay time, and then HUDExit plays the exit tweens. CloseHUD is invoked once the longest
 * exit tween has run; it reports back through the callback and deactivates the object. Subclasses
 * receive their data through ReceiveHUDMsg and can end a HUD early with PlayHUDExitToClose.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 類別:HUDBase
/// 描述:所有HUD項目的母類別
/// </summary>
[RequireComponent(typeof(UIWidget))]
public abstract class HUDBase : MonoBehaviour
{
    /// <summary>
    /// Receives the kind and the instance of the HUD that is closing, so the receiver can tell
    /// which pool the object belongs to.
    /// </summary>
    public delegate void DisableCallBackFunction(HUDManager.HUD_MSG_GOBJ_NAME _HUDGobjName, HUDBase _HUDBase);
    [HideInInspector]
    public HUDManager.HUD_MSG_GOBJ_NAME m_HUDGobjName;
    /// <summary>
    /// InitHUD overwrites this on every play with a value from ArgsCtrl, so a value set in the
    /// Inspector is replaced.
    /// </summary>
    public float m_fStayTime;


    /// <summary>
    /// 此HUD關閉時的回傳函式
    /// </summary>
    public DisableCallBackFunction OnDisableCallBackFunction;

    private TweenAlpha m_TweenAlpha;    //透明效果
    private TweenPosition m_TweenPosition;  //移動效果
    private UIWidget _UIWidget;
    /// <summary>
    /// False while a play is waiting to exit. Whichever of StayToExit or PlayHUDExitToClose sets it
    /// true first runs HUDExit, so the exit runs once per play.
    /// </summary>
    private bool m_bPlayExitAnima = true;

    //播放模式,寫兩種不一樣的,自己切換
    public AnimationOption m_EnterAnimation = new AnimationOption();    //進入場景時的模式
    public AnimationOption m_ExitAnimation = new AnimationOption(); //離開場景時的模式

    /// <summary>
    /// Handle to the FixDisPlayIssue loop, kept so the loop can be stopped on restart, exit and
    /// close.
    /// </summary>
    private Coroutine m_ToggleAlphaCor;
    [System.Serializable]
    public class TweenAlphaSetting
    {
        public float m_fFrom;   //起始
        public float m_fTo; //終點
        public AnimationCurve m_AnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// A negative duration turns this tween off for the phase. A value of 0 or more turns it on
        /// and also makes InitHUD add the tween component.
        /// </summary>
        public float m_fDuration = -1f;//持續時間
    }
    [System.Serializable]
    public class TweenPositionSetting
    {
        public Vector3 m_FromV3 = Vector3.zero; //起始
        public Vector3 m_ToV3 = Vector3.zero;   //終點
        public AnimationCurve m_AnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float m_fDuration = -1f;//持續時間
    }
    [System.Serializable]
    public class AnimationOption
    {
        public TweenAlphaSetting m_TweenAlphaSetting;   //透明的Class
        public TweenPositionSetting m_TweenPositionSetting;    //移動的Class
    }

    /// <summary>
    /// 給HUDManager啟動的進入點,HUDManger會把文字丟進來給此Monobehaviorr腳本
    /// </summary>
    /// <param name="_HUDData"></param>
    public abstract void ReceiveHUDMsg(JSON _HUDData);



    /// <summary>
    /// Stores the name and the callback before InitHUD runs, because CloseHUD reads both when the
    /// HUD ends.
    /// </summary>
    public void PlayHUD(HUDManager.HUD_MSG_GOBJ_NAME _HUDGobjName, DisableCallBackFunction _CallBack)
    {

        m_HUDGobjName = _HUDGobjName;
        OnDisableCallBackFunction = _CallBack;
        InitHUD();
    }
    /// <summary>
    /// 將被關閉時要執行的動作
    /// </summary>
    public void CloseHUD()
    {
        // Stops the alpha toggling so that it does not keep running on an object that is about to
        // be deactivated.
        if (m_ToggleAlphaCor != null)
        {
            StopCoroutine(m_ToggleAlphaCor);
        }
        // The callback runs while the object is still active, before SetActive(false).
        if (OnDisableCallBackFunction != null)
        {
            OnDisableCallBackFunction(m_HUDGobjName, this);
        }
        this.gameObject.SetActive(false);
    }

    #region 實作
    /// <summary>
    /// 當從回收庫拿出來使用前的初始設定動作
    /// </summary>
    void InitHUD()
    {
        // Compares against the enum name. This only matches because the pool strips "(Clone)" from
        // instance names.
        if (gameObject.name == HUDManager.HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD.ToString())
        {
            m_fStayTime = ArgsCtrl.Instance.m_fLobbyAchievementHUDDisappearTime;
        }
        else if (gameObject.name == HUDManager.HUD_MSG_GOBJ_NAME.MACHINE_ACHIEVEMENT_HUD.ToString())
        {
            m_fStayTime = ArgsCtrl.Instance.m_fMachineAchievementHUDDisappearTime;
        }
        else
        {
            // Any other HUD name falls back to the jackpot winner stay time.
            m_fStayTime = ArgsCtrl.Instance.m_fJackpotWinnerHUDStayTime;
        }
        // The object is pooled and replayed, so the components are added once and reused on later
        // plays.
        if (m_TweenAlpha == null)
        {
            // Added when either phase uses alpha. If both durations are negative there is no
            // component, and UseTweenAlpha returns without doing anything.
            if (m_EnterAnimation.m_TweenAlphaSetting.m_fDuration >= 0 || m_ExitAnimation.m_TweenAlphaSetting.m_fDuration >= 0)
            {
                m_TweenAlpha = this.gameObject.AddComponent<TweenAlpha>();
            }
        }


        if (m_TweenPosition == null)
        {
            if (m_EnterAnimation.m_TweenPositionSetting.m_fDuration >= 0 || m_ExitAnimation.m_TweenPositionSetting.m_fDuration >= 0)
            {
                m_TweenPosition = this.gameObject.AddComponent<TweenPosition>();
            }
        }



        // Activates the object before HUDEnter, because StartCoroutine needs an active GameObject.
        this.gameObject.SetActive(true);
        HUDEnter(); //播放進入animation
    }

    /// <summary>
    /// 進入時的動畫與動畫曲線
    /// </summary>
    private void HUDEnter()
    {
        if (m_EnterAnimation.m_TweenAlphaSetting.m_fDuration >= 0)
        {
            UseTweenAlpha(m_EnterAnimation.m_TweenAlphaSetting);
        }

        if (m_EnterAnimation.m_TweenPositionSetting.m_fDuration >= 0)
        {
            UseTweenPosition(m_EnterAnimation.m_TweenPositionSetting);
        }

        // The exit is scheduled from here, so each play schedules exactly one exit wait.
        StartCoroutine(StayToExit());
    }

    private IEnumerator StayToExit()
    {
        m_bPlayExitAnima = false;
        // Example: an alpha duration of 0.3 and a position duration of 0.5 give 0.5. With a stay
        // time of 3, the exit begins 3.5 seconds after entry.
        float _fEnterAnimationMaxTime = Mathf.Max(m_EnterAnimation.m_TweenAlphaSetting.m_fDuration, m_EnterAnimation.m_TweenPositionSetting.m_fDuration);
        if (m_ToggleAlphaCor != null)
        {
            StopCoroutine(m_ToggleAlphaCor);
        }
        // Restarts the toggle loop so that a replay does not leave two loops running.
        m_ToggleAlphaCor = StartCoroutine(FixDisPlayIssue());
        yield return new WaitForSeconds(_fEnterAnimationMaxTime);
        yield return new WaitForSeconds(m_fStayTime);
        // Skipped when a subclass has already started the exit through PlayHUDExitToClose during
        // the wait.
        if (m_bPlayExitAnima == false)
        {
            m_bPlayExitAnima = true;
            HUDExit();
        }
    }

    /// <summary>
    /// 離開時的動畫
    /// </summary>
    private void HUDExit()
    {
        if (m_ToggleAlphaCor != null)
        {
            StopCoroutine(m_ToggleAlphaCor);
        }
        if (m_ExitAnimation.m_TweenAlphaSetting.m_fDuration >= 0)
        {
            UseTweenAlpha(m_ExitAnimation.m_TweenAlphaSetting);
        }

        if (m_ExitAnimation.m_TweenPositionSetting.m_fDuration >= 0)
        {
            UseTweenPosition(m_ExitAnimation.m_TweenPositionSetting);
        }
        float _fExitAnimationMaxTime = Mathf.Max(m_ExitAnimation.m_TweenAlphaSetting.m_fDuration, m_ExitAnimation.m_TweenPositionSetting.m_fDuration);
        // Calls CloseHUD by name after the longer of the two exit durations.
        Invoke("CloseHUD", _fExitAnimationMaxTime);
    }

    private void UseTweenAlpha(TweenAlphaSetting _TweenAlphaSetting)
    {
        if (m_TweenAlpha == null)
        {
            return;
        }
        m_TweenAlpha.from = _TweenAlphaSetting.m_fFrom;
        m_TweenAlpha.to = _TweenAlphaSetting.m_fTo;
        m_TweenAlpha.animationCurve = _TweenAlphaSetting.m_AnimationCurve;
        m_TweenAlpha.duration = _TweenAlphaSetting.m_fDuration;
        // Resets first so each play starts from the from value, not from where the last tween
        // ended.
        m_TweenAlpha.ResetToBeginning();
        m_TweenAlpha.PlayForward();
    }

    private void UseTweenPosition(TweenPositionSetting _TweenPositionSetting)
    {
        if (m_TweenPosition == null)
        {
            return;
        }
        m_TweenPosition.from = _TweenPositionSetting.m_FromV3;
        m_TweenPosition.to = _TweenPositionSetting.m_ToV3;
        m_TweenPosition.animationCurve = _TweenPositionSetting.m_AnimationCurve;
        m_TweenPosition.duration = _TweenPositionSetting.m_fDuration;
        m_TweenPosition.ResetToBeginning();
        m_TweenPosition.PlayForward();
    }


    /// <summary>
    /// For older HUD managers that place the banner themselves: it is destroyed _fTime seconds
    /// from now.
    /// </summary>
    public void SetDestroyTime(float _fTime)
    {
        // Destroys the GameObject after the delay instead of returning it to a pool.
        Destroy(gameObject, _fTime);
    }

    /// <summary>
    /// Lets a subclass start the exit early. Does nothing if the exit has already begun.
    /// </summary>
    protected void PlayHUDExitToClose()
    {
        if (m_bPlayExitAnima == true)
        {
            return;
        }
        else
        {
            m_bPlayExitAnima = true;
            HUDExit();
        }

    }

    /// <summary>
    /// Runs until it is stopped. Each fixed step it flips the widget alpha between 0.99 and 1. If
    /// there is no UIWidget, it ends at once.
    /// </summary>
    private IEnumerator FixDisPlayIssue()
    {
        if (_UIWidget == null)
        {
            _UIWidget = GetComponent<UIWidget>();
        }
        if (_UIWidget != null)
        {
            bool TempSwitch = false;
            while (true)
            {
                TempSwitch = !TempSwitch;
                if (TempSwitch)
                {
                    _UIWidget.alpha = 0.99f;
                }
                else
                {
                    _UIWidget.alpha = 1;
                }

                yield return new WaitForFixedUpdate();
            }
        }
    }
    #endregion


}
