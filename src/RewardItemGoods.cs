/*
 * Holds serialized pairs of goods object and label. InitUI hides the component when the package
 * has the enum's default reward type and otherwise leaves it as it is, and OnDestroy destroys
 * every goods object the array references.
 */
using UnityEngine;
using System;

public class RewardItemGoods : MonoBehaviour
{
    [Serializable]
    class RewardGoods
    {
        public GameObject GoodsGobj;
        public UILabel GoodsLabel;
    }

    private enum REWARDITEMINDEX
    {
        TS_SK_LOCK,
        TS_SK_VIOLENT,
        TS_SK_FREEZE,
    }

    [SerializeField]
    RewardGoods[] m_RewardItemGobj = new RewardGoods[0];

    public void InitUI(RewardPackage PackageData)
    {
        if (PackageData.m_type == default(RewardPackage.RewardType))
        {
            this.gameObject.SetActive(false);
        }
    }

    // 獎勵道具設定
    void SetReward(int iRewardIndex, double dRewardAmount)
    {
        // iRewardIndex must be a valid index into m_RewardItemGobj; the label shows the amount
        // after an x, e.g. x1,000.
        m_RewardItemGobj[iRewardIndex].GoodsGobj.SetActive(true);
        m_RewardItemGobj[iRewardIndex].GoodsLabel.text = "x" + dRewardAmount.ToString("N0");
    }

    // 解除用物件 記憶體洩漏
    void OnDestroy()
    {        
        for (int i = 0; i < m_RewardItemGobj.Length; ++i )
        {            
            UnityEngine.Object.Destroy(m_RewardItemGobj[i].GoodsGobj);
            m_RewardItemGobj[i] = null;
        }            
    }
}
