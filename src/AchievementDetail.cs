using UnityEngine;

/// <summary>
/// One achievement row on the detail page: picture, title, text, progress and reward, with a
/// collect button while the reached achievement's reward can be collected (GET_ACHIEVEMENT_REWARD through
/// AchievementMessageCtrl). A click on the picture enlarges it; PicScale(false) puts it back.
/// </summary>
public class AchievementDetail : MonoBehaviour
{
    [SerializeField] public AchievementPic m_Pic = null;
    [SerializeField] public UILabel m_TitleLabel = null;
    [SerializeField] public UILabel m_ContentLabel = null;
    [SerializeField] public UILabel m_ProgressLabel = null;
    [SerializeField] public UILabel m_RewardLabel = null;
    [SerializeField] public GameObject m_CollectButton = null;
    [SerializeField] public GameObject m_RewardEffect = null;
    [SerializeField] public float m_fFocusScale = 1.5f;

    public AchievementDetailData m_Data = null;

    /// <summary>Shown, it has the window build the next queued row (the window builds its rows one after another).</summary>
    void Start()
    {
        if (AchievementMessageWindow.MonoRef != null)
            AchievementMessageWindow.MonoRef.CreateNextDetailObj();
    }

    public void InitUI(AchievementDetailData _Data)
    {
        m_Data = _Data;
        if (_Data == null)
            return;
        if (m_Pic != null)
            m_Pic.SetPic(_Data.m_PicData);
        if (m_TitleLabel != null)
            m_TitleLabel.text = _Data.m_sTitle;
        if (m_ContentLabel != null)
            m_ContentLabel.text = _Data.m_sContent;
        if (m_ProgressLabel != null)
            m_ProgressLabel.text = _Data.m_dMax > 0 ? _Data.m_dCurrent.ToString("N0") + "/" + _Data.m_dMax.ToString("N0") : string.Empty;
        if (m_RewardLabel != null)
            m_RewardLabel.text = _Data.m_iReward > 0 ? _Data.m_iReward.ToString("N0") : string.Empty;
        if (m_CollectButton != null)
            m_CollectButton.SetActive(CanCollect());
        if (m_RewardEffect != null)
            m_RewardEffect.SetActive(false);
    }

    public void OnClickCollect()
    {
        if (CanCollect())
            AchievementMessageCtrl.Instance.SendCollectAcReward(m_Data.m_sID);
    }

    /// <summary>Its reward waits: on the player's own profile, reached (progress at its max, as AchievementMessageCtrl puts
    /// it first) and not collected.</summary>
    bool CanCollect()
    {
        return m_Data != null && m_Data.m_isCanCollect && m_Data.m_dCurrent >= m_Data.m_dMax
            && ProfileMessageCtrl.Instance.m_sThisProfileFriendCode == UserData.Instance.m_sArkID;
    }

    /// <summary>The reward was collected: the button goes and the reward effect plays.</summary>
    public void PlayRewardEffect()
    {
        if (m_Data != null)
            m_Data.m_isCanCollect = false;
        if (m_CollectButton != null)
            m_CollectButton.SetActive(false);
        if (m_RewardEffect != null)
        {
            m_RewardEffect.SetActive(false);
            m_RewardEffect.SetActive(true);
        }
    }

    public void PicOnClick()
    {
        PicScale(true);
    }

    public void PicScale(bool _isFocus)
    {
        if (m_Pic != null)
            m_Pic.transform.localScale = Vector3.one * (_isFocus ? m_fFocusScale : 1f);
    }
}
