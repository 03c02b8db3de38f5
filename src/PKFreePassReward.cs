/*
 * Shows a free-pass reward popup and picks one of three layouts from the reward JSON. A positive
 * pkpass_final_date together with 1 to 3 free_pass_left_days shows the few-days layout with the
 * count and the final date. A positive date otherwise shows the normal layout with the bronze
 * object and the date. No positive date shows the normal layout with the silver object.
 * OpenBuyTicketWindow opens the buy panel and then closes this popup.
 */
using System.Collections;
using UnityEngine;

public class PKFreePassReward : PopUpMessageBase
{
    public GameObject m_BronzeGetFreePassObj;
    public UILabel[] m_LeftTimeLabel;
    public GameObject m_SilverGetFreePassObj;
    public GameObject m_NormalObj;
    public GameObject m_LeftThreeDaysObj;
    public MultLangBehaviour m_FinalDateMultLang;
    public MultLangBehaviour m_LeftDayMultLang;
    public TweenScale m_TweenScale;

    public void InitUI(RewardInfoData _Data)
    {
        StartCoroutine(DelayTweenScale());
        JSON json = _Data.m_JSON;
        #region 最後一張票的效期
        // The final date is Unix seconds; a missing or non-positive value falls through to the
        // no-ticket branch.
        if (json.fields.ContainsKey("pkpass_final_date") && json.ToDouble("pkpass_final_date") > 0)
        {
            if (json.fields.ContainsKey("free_pass_left_days") && json.ToInt("free_pass_left_days") <= 3 && json.ToInt("free_pass_left_days") > 0)
            {
                m_NormalObj.SetActive(false);
                m_LeftThreeDaysObj.SetActive(true);
                int tmpFreeDays = json.ToInt("free_pass_left_days");
                Debug.Log("只剩:" + tmpFreeDays.ToString(), Debug.PrintLevel.all);
                m_LeftDayMultLang.SetLabelStringFormat("free_pass_left_days", tmpFreeDays.ToString());
                // This converts from the Unix epoch; for example, 86400 seconds gives Jan 2, 1970.
                System.DateTime tmpDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                tmpDate = tmpDate.AddSeconds(json.ToDouble("pkpass_final_date"));
                Debug.Log("只至:" + tmpDate.ToString("MMM dd, yyyy"), Debug.PrintLevel.all);
                m_FinalDateMultLang.SetLabelStringFormat("pkpass_final_date", tmpDate.ToString("MMM d, yyyy"));
            }else{
                m_NormalObj.SetActive(true);
                m_LeftThreeDaysObj.SetActive(false);
                m_BronzeGetFreePassObj.SetActive(true);
                m_SilverGetFreePassObj.SetActive(false);
                System.DateTime tmpDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                tmpDate = tmpDate.AddSeconds(json.ToDouble("pkpass_final_date"));
                // The current-language label's own text serves as the format template, and the
                // formatted result overwrites it.
                m_LeftTimeLabel[(int)MultLang.NowLangType].text = string.Format(m_LeftTimeLabel[(int)MultLang.NowLangType].text, tmpDate.ToString("MMM d, yyyy"));
            }            
        }
        else //正常無門票
        {
            m_NormalObj.SetActive(true);
            m_LeftThreeDaysObj.SetActive(false);
            m_BronzeGetFreePassObj.SetActive(false);
            m_SilverGetFreePassObj.SetActive(true);
        }
        #endregion
    }

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    public void OpenBuyTicketWindow()
    {
        JSON json = new JSON();
        // With taco_call set to false, the buy-coin panel is opened before this popup closes.
        json["taco_call"] = false;
        PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, json, true);
        this.ClickXButton();
    }

    private IEnumerator DelayTweenScale()
    {
        // The scale tween starts one frame late, after the frame that called InitUI has finished.
        yield return new WaitForEndOfFrame();
        m_TweenScale.PlayForward();
    }
}
