/*
 * Runs the jackpot value panel: an animated jackpot number, a winner list that slides in and out
 * behind a toggle button, a title sprite chosen by language and two lights that blink in turn.
 * ClickWinnerListBtn and ForceAndLockWinnerList share the open flag and the lock flag. While
 * locked, button clicks are ignored until ReleaseLockWinnerList clears the lock. Value changes are
 * passed to a NumberAnimationCurve, which does the counting.
 */
using System.Collections;
using UnityEngine;

public class PurchaseJackpotValueWindow : MonoBehaviour {

    [SerializeField]
    private UIPanel[] m_UIPanelAry;

    [SerializeField]
    private UILabel m_JackpotValueLabel;

    [SerializeField]
    private NumberAnimationCurve m_JackpotValueAnimation;

    [SerializeField]
    private PurchaseJackpotWinnerListWindow m_WinnerList;

    [SerializeField]
    private UITweener m_WinnerListBtnTween;

    [SerializeField]
    private UISprite m_TitleSp;

    [SerializeField]
    private Transform[] m_LightTfAry;

    [SerializeField]
    private Transform m_GoldenMarioDecorate;

    [SerializeField]
    private TweenScale m_TS;

    private double m_JackpotValue;

    private bool m_isNowShowWinnerList = false;

    //強制與彈窗改變為溶解的狀態，在開屏和狀態轉換時避免使用者亂點改按鈕狀態
    private bool m_isForceToLockWinnerList = false;

    void Start () {
        SetTitle();
        StartCoroutine(LightEffect());
    }

    /// <summary>
    /// Passing false leaves the scale tween configured but disabled.
    /// </summary>
    public void SetTweenScale(Vector3 _FromV3, Vector3 _ToV3, float _fDuration , bool _isEnable) {
        m_TS.duration = _fDuration;
        m_TS.from = _FromV3;
        m_TS.to = _ToV3;
        m_TS.enabled = _isEnable;
    }

    /// <summary>
    /// Every 0.5 s the two lights swap: one is moved out to (15000, 15000) and the other back to
    /// its parent's origin, so only one shows at a time.
    /// </summary>
    IEnumerator LightEffect() {
        Vector3 _out = new Vector3(15000.0f, 15000.0f, 0.0f);
        Vector3 _in = new Vector3(0.0f, 0.0f, 0.0f);
        WaitForSeconds _Wait = new WaitForSeconds(0.5f);
        while(true) {
            m_LightTfAry[0].localPosition = _out;
            m_LightTfAry[1].localPosition = _in;
            yield return _Wait;
            m_LightTfAry[0].localPosition = _in;
            m_LightTfAry[1].localPosition = _out;
            yield return _Wait;
        }
    }

    private void SetTitle() {
        // The name is JackpotWinnerList plus the language suffix, e.g. JackpotWinnerList_JA for
        // Japanese.
        m_TitleSp.spriteName = "JackpotWinnerList" + GetMultLang;
    }

    public void SetDecorate(string _sDecorate) {
        // Only the value NONE has an effect: it hides the golden decoration if one is assigned.
        if (_sDecorate.Equals("NONE")) {
            if(m_GoldenMarioDecorate != null) {
                m_GoldenMarioDecorate.gameObject.SetActive(false);
            }
        }
    }

    public void SetPanelDepth(int _iDepth) {
        for(int i=0; i< m_UIPanelAry.Length; ++i) {
            // Panels stack just above the given depth in array order: base 10 with three panels
            // gives 11, 12 and 13.
            m_UIPanelAry[i].depth = _iDepth + i + 1;
        }
    }

    public void SetValueWithAnimation(double _fForm,double _dTo) {
        m_JackpotValueAnimation.Play(_fForm, _dTo);
    }

    public void SetValue(double _dJackpotValue) {
        m_JackpotValueAnimation.SetNumber(_dJackpotValue);
    }

    public void SetValueInTime(double _dFrom,double _dTo, float _fTime) {
        m_JackpotValueAnimation.SetAnimationTime(_fTime);
        // Continues from the shown number when it is nonzero and not above the target, so a rising
        // jackpot does not jump back. Showing 500 with target 800 animates 500 to 800, while
        // showing 900 or 0 restarts from _dFrom.
        if(m_JackpotValueAnimation.GetNowNumber <= _dTo && m_JackpotValueAnimation.GetNowNumber != 0) {
            m_JackpotValueAnimation.Play(m_JackpotValueAnimation.GetNowNumber, _dTo);
        } else {
            SetValueWithAnimation(_dFrom, _dTo);
        }
    }

    /// <summary>
    /// 清除名單用
    /// </summary>
    public void WinnerListClean() {
        m_WinnerList.Clean();
    }

    /// <summary>
    /// 設定用
    /// </summary>
    public void SetWinnerList(JSON _JsData) {
        m_WinnerList.SetData(_JsData);
    }

    /// <summary>
    /// 強制打開 WinnerList 並且鎖住不讓使用者按按鈕打開和關閉。
    /// </summary>
    /// <param name="_isOpenWinnerList"></param>
    public void ForceAndLockWinnerList(bool _isOpenWinnerList) {
        // The toggle runs before the lock is set, because ClickWinnerListBtn does nothing while
        // locked; a call made while already locked leaves the list unchanged.
        if(m_isNowShowWinnerList != _isOpenWinnerList) {
            ClickWinnerListBtn();
        }
        m_isForceToLockWinnerList = true;
    }

    public void ReleaseLockWinnerList() {
        m_isForceToLockWinnerList = false;
    }

    public void ClickWinnerListBtn() {
        if (m_isForceToLockWinnerList) {
            return;
        }
        m_WinnerList.Show(!m_isNowShowWinnerList);
        // The button tween plays forward if the list was open before this click and in reverse if
        // it was closed; the flag flips last.
        if(m_isNowShowWinnerList) {
            m_WinnerListBtnTween.PlayForward();
        } else {
            m_WinnerListBtnTween.PlayReverse();
        }
        m_isNowShowWinnerList = !m_isNowShowWinnerList;
    }

    public void NumberGrowForEmphasis(float _duration) {
        StartCoroutine(NumberGrowAnimation(_duration));
    }

    IEnumerator NumberGrowAnimation(float _duration) {
        float _time = 0.0f;
        while(_time < _duration) {
            _time += Time.deltaTime;
            // Scale eases from 1.7 down to 1 over the duration; halfway through it is 1.35.
            m_JackpotValueLabel.transform.localScale = Vector3.one * Mathf.Lerp(1.7f, 1.0f, _time / _duration);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator AutoCloseWinnerListCor() {
        // After 1.6 seconds the list is closed, but only if it is still open.
        yield return new WaitForSeconds(1.6f);
        if (m_isNowShowWinnerList) {
            this.ClickWinnerListBtn();
        }
    }

    #region Properties
    public string GetMultLang {
        get {
            string multLang;
            // Both Chinese settings use the _CHT suffix, Japanese uses _JA and any other language
            // uses _EN.
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S) {                
                multLang = "_CHT";
            } else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T) {
                multLang = "_CHT";
            } else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP) {
                multLang = "_JA";
            } else {
                multLang = "_EN";
            }
            return multLang;
        }
    }
    #endregion

}
