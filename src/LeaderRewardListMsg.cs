/*
 * Rebuilds the leader reward list from a reply. Old rows are destroyed, then one row is
 * instantiated per reward entry under the grid, or under this object when no grid is set. Each row
 * is labelled with the shortened nickname and the coin, and afterwards the empty-state object and
 * the grid layout are updated.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The leader's reward list (GET_LEADER_REWARD_LIST, opened from MemberManager): one row (copy of
/// m_ItemPrefab, first UILabel) per entry of the reply's data "reward_list" (nickname, coin).
/// </summary>
public class LeaderRewardListMsg : MonoBehaviour
{
    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;
    public GameObject m_NoDataObj;

    private readonly List<GameObject> m_ItemList = new List<GameObject>();

    public void SetData(JSON _Data)
    {
        // Rows from the previous call are destroyed first, so calling SetData again replaces the
        // rows instead of stacking them; the null check skips rows already destroyed elsewhere.
        for (int i = 0; i < m_ItemList.Count; i++)
            if (m_ItemList[i] != null)
                Destroy(m_ItemList[i]);
        m_ItemList.Clear();

        JSON[] rewards = _Data.ToArray<JSON>("reward_list");
        // Without a prefab no rows are made, but the empty-state object still follows the reply's
        // count.
        for (int i = 0; i < rewards.Length && m_ItemPrefab != null; i++)
        {
            GameObject rewardItem = Instantiate(m_ItemPrefab) as GameObject;
            rewardItem.transform.parent = m_Grid != null ? m_Grid.transform : transform;
            rewardItem.transform.localScale = Vector3.one;
            UILabel label = rewardItem.GetComponentInChildren<UILabel>();
            if (label != null)
                label.text = BaseFunc.SubName(rewards[i].ToString("nickname")) + "  " + rewards[i].ToDouble("coin").ToString("N0");
            m_ItemList.Add(rewardItem);
        }
        if (m_NoDataObj != null)
            m_NoDataObj.SetActive(rewards.Length == 0);
        if (m_Grid != null)
            m_Grid.Reposition();
    }
}
