using UnityEngine;

/// <summary>
/// One of the latest-achievement icons (summary page, profile). A click on its picture
/// (AchievementPic sends PicOnClick here) shows the achievement's text; ShotUp(true) closes it.
/// </summary>
public class AchievementLatestIcon : MonoBehaviour
{
    [SerializeField] public AchievementPic m_Pic = null;
    [SerializeField] public GameObject m_ContentRoot = null;
    [SerializeField] public UILabel m_ContentLabel = null;

    public void InitUI(AchievementLatestIconData _Data)
    {
        if (_Data == null)
            return;
        if (m_Pic != null)
            m_Pic.SetPic(_Data.m_PicData);
        if (m_ContentLabel != null)
            m_ContentLabel.text = _Data.m_sContent;
        ShotUp(true);
    }

    public void PicOnClick()
    {
        ShotUp(m_ContentRoot != null && m_ContentRoot.activeSelf);
    }

    public void ShotUp(bool _isShotUp)
    {
        if (m_ContentRoot != null)
            m_ContentRoot.SetActive(!_isShotUp);
    }
}
