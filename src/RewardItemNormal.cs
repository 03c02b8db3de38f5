/*
 * Activates itself and shows the given amount with thousands grouping and no decimals.
 */
using UnityEngine;

public class RewardItemNormal : MonoBehaviour
{
    public UISprite m_IconSprite;
    public  UILabel m_AmountLabel;

    public void InitUI(double RewardAmount)
    {
        this.gameObject.SetActive(true);
        m_AmountLabel.text = RewardAmount.ToString("N0");
    }
}
