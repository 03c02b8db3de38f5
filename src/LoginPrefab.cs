/*
 * Sets up the login button panel at start: hides or moves buttons for the CN configuration, shows
 * the matching frame, hides guest login for listed countries and fills the bind-reward amount into
 * label templates. An agreement checkbox gates the buttons, and ClickCheckBox flips it and enables
 * or disables each assigned button to match.
 */
using UnityEngine;

public class LoginPrefab : MonoBehaviour
{
    public UISprite m_EmailSprite;

    public UIButton m_FBLoginButton;
    public UIButton m_WeChatButton;
    public UIButton m_TWLoginButton;
    public UIButton m_EmailLoginButton;
    public UIButton m_QQLoginButton;
    public UIButton m_GuestLoginButton;
    public UIButton m_i17LoginButton;

    // Top & Bottom
    public UISprite m_NormalFrameSp;
    public UISprite m_CNFrameSp;

    public UILabel[] m_BindRewardLabelAry;
    public UISprite[] m_DisableBtnSprite;
    public UISprite m_AgreeCheck;
    /// <summary>
    /// Initial agreement state; Start shows the check mark or the disagree object from it.
    /// </summary>
    public bool m_bIsAgree = true;
    public GameObject m_DisagreeGO;

    void Start()
    {
        m_AgreeCheck.gameObject.SetActive(m_bIsAgree);
        m_DisagreeGO.gameObject.SetActive(!m_bIsAgree);

        // Button fields may be unassigned, so each is null-checked before use.
        if (m_i17LoginButton != null)
        {
            m_i17LoginButton.gameObject.SetActive(true);
        }

        if (m_QQLoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_QQLoginButton, false);
        }

        // Queried once; the CN flag hides the FB and TW buttons, swaps the frame sprite and hides
        // the i17 button.
        bool bIsCN = DownloadConfig.MonoRef.GetIsCN();
        if (m_FBLoginButton != null)
        {
            m_FBLoginButton.gameObject.SetActive(!bIsCN);
        }

        // Always true here, so the WeChat button is shown whenever it is assigned.
        bool bIsWeChatEnable = true;
        if (m_WeChatButton != null)
        {
            m_WeChatButton.gameObject.SetActive(bIsWeChatEnable);
        }

        if (m_TWLoginButton != null)
        {
            m_TWLoginButton.gameObject.SetActive(!bIsCN);
        }

        if (bIsCN)
        {
            // With FB and TW hidden, the email and WeChat buttons are placed at fixed x positions
            // on y zero, keeping their current z.
            Vector3 vLocalPos = m_EmailLoginButton.transform.localPosition;
            m_EmailLoginButton.transform.localPosition = new Vector3(-234.5f, 0, vLocalPos.z);

            Vector3 vEmailLocal = m_EmailLoginButton.transform.localPosition;
            if (m_WeChatButton != null)
            {
                m_WeChatButton.transform.localPosition = new Vector3(21.8f, 0, vEmailLocal.z);
            }

            if (m_i17LoginButton != null)
            {
                m_i17LoginButton.gameObject.SetActive(false);
            }
        }

        if (m_NormalFrameSp != null)
        {
            m_NormalFrameSp.gameObject.SetActive(!bIsCN);
        }

        if (m_CNFrameSp != null)
        {
            m_CNFrameSp.gameObject.SetActive(bIsCN);
        }

        // 特殊國家停用訪客登入
        if (ArgsCtrl.Instance.IsDisableGuestLoginCountry(PingHost.MonoRef.m_PlayerCountry)
            && m_GuestLoginButton != null)
        {
            m_GuestLoginButton.gameObject.SetActive(false);
        }

        // 設置送錢的地方
        for (int i = 0; i < m_BindRewardLabelAry.Length; ++i)
        {
            // The label's own text is the format template: "{0}" is replaced by the reward with
            // thousands separators and no decimals, so 5000 becomes "5,000" under an English
            // culture.
            m_BindRewardLabelAry[i].text = string.Format(m_BindRewardLabelAry[i].text, ArgsCtrl.Instance.m_dBindReward.ToString("n0"));
        }
    }

    public void ClickCheckBox()
    {
        // Each assigned button's enabled state follows the new agreement value, and the check mark
        // and disagree object swap visibility.
        m_bIsAgree = !m_bIsAgree;

        if (m_FBLoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_FBLoginButton, m_bIsAgree);
        }

        if (m_WeChatButton != null)
        {
            BaseFunc.SetButtonEnble(m_WeChatButton, m_bIsAgree);
        }

        if (m_TWLoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_TWLoginButton, m_bIsAgree);
        }

        if (m_EmailLoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_EmailLoginButton, m_bIsAgree);
        }

        if (m_QQLoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_QQLoginButton, m_bIsAgree);
        }

        if (m_GuestLoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_GuestLoginButton, m_bIsAgree);
        }

        if (m_i17LoginButton != null)
        {
            BaseFunc.SetButtonEnble(m_i17LoginButton, m_bIsAgree);
        }

        m_AgreeCheck.gameObject.SetActive(m_bIsAgree);
        m_DisagreeGO.gameObject.SetActive(!m_bIsAgree);
    }
}
