/*
 * Shows a jackpot win popup. It starts music and a sound, counts the label up from 0 to the prize
 * and reveals the collect button after one second. Clicking the button snaps the label to the
 * final value and disables the button. It then plays a coin reward effect if a Monopoly controller
 * and window exist, and closes the popup one second later. The stored callback runs when the popup
 * is destroyed.
 */
using System.Collections;
using UnityEngine;

public class PurchaseJackpotWinMessage : PopUpMessageBaseData {

    [SerializeField]
    private NumberAnimationCurve m_LabelAnimation;

    [SerializeField]
    private UIButton m_Btn;

    [SerializeField]
    private AudioCtrlManager m_AudioCtrl;


    private Coroutine m_CollectBtnShowCor;

    private System.Action OnFinish;

    private double m_TargetValue;

    public void SetJackpotWinValue(double _dValue, System.Action _CallbackFunc = null) {

        m_AudioCtrl.PlayMusic(0, true, 0.8f, 1.0f, true);
        m_AudioCtrl.PlaySound(0, true, false);

        OnFinish = _CallbackFunc;
        m_LabelAnimation.Play(0, _dValue);
        m_TargetValue = _dValue;
        // A new value restarts the one-second delay so an earlier pending reveal does not fire
        // early.
        if (m_CollectBtnShowCor != null) {
            StopCoroutine(m_CollectBtnShowCor);
            m_CollectBtnShowCor = null;
        }
        m_CollectBtnShowCor = StartCoroutine(ShowCollectBtn());

        
    }

    IEnumerator ShowCollectBtn() {
        yield return new WaitForSeconds(1);
        m_Btn.gameObject.SetActive(true);
    }

    public void ClickOkBtn() {
        m_LabelAnimation.SetNumber(m_TargetValue);
        BaseFunc.SetButtonEnble(m_Btn, false);
        StartCoroutine(CloseCor());
    }

    IEnumerator CloseCor() {
        MonopolyJackpotEffect();
        yield return new WaitForSeconds(1.0f);
        ClickXButton(null);
    }

    private void MonopolyJackpotEffect() {
        if (Monopoly.MonopolyCtrl.Instance != null && Monopoly.MonopolyCtrl.Instance.m_Window != null) {
            Monopoly.UI.AwardInfo _a = new Monopoly.UI.AwardInfo();
            JSON _js = new JSON();
            _js["type"] = "coin";
            _a.JsonToPassStartAwardInfoParser(_js, Monopoly.UI.AwardInfo.TaskType.NONE);
            Monopoly.MonopolyCtrl.Instance.GetRewardAndUpdateUserData(_a, m_Btn.transform);
        }
    }

    void OnDestroy() {
        if(OnFinish != null) {
            OnFinish();
        }
    }
}
