using UnityEngine;

/// <summary>Category title row above a group of achievement rows on the detail page.</summary>
public class AchievementDetailTitle : MonoBehaviour
{
    [SerializeField] public UILabel m_TitleLabel = null;

    public void InitUI(string _sTitle)
    {
        if (m_TitleLabel != null)
            m_TitleLabel.text = _sTitle;
    }
}
