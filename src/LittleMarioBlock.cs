using UnityEngine;

/// <summary>One cell of the older bonus board (LittleMarioWindow): shows its reward and lights up when hit.</summary>
public class LittleMarioBlock : MonoBehaviour
{
    public UILabel m_RewardLabel;
    public GameObject m_HitObject;

    public void InitUI(int _iReward)
    {
        if (m_RewardLabel != null)
            m_RewardLabel.text = _iReward.ToString("N0");
        if (m_HitObject != null)
            m_HitObject.SetActive(false);
    }

    public void OpenHitObject()
    {
        if (m_HitObject != null)
            m_HitObject.SetActive(true);
    }
}
