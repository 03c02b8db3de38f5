/*
 * Builds one row per coupon data entry under the grid and remembers each row it creates, so rows
 * can be found by coupon id or destroyed together before the next rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The coupon window's list: one CouponShareItem row per shared coupon, laid out by the grid.</summary>
public class CouponList : MonoBehaviour
{
    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;

    private readonly List<GameObject> m_ItemList = new List<GameObject>();

    public void InitList(List<PlayerCouponListItemData> _DataList)
    {
        // Clearing first makes a repeat call replace the rows instead of appending, and an empty
        // data list leaves the window with no rows.
        RemoveAllListItems();
        // Without a grid, rows go under this object and no reposition runs.
        Transform root = m_Grid != null ? m_Grid.transform : transform;
        for (int i = 0; i < _DataList.Count; i++)
        {
            GameObject itemObj = Instantiate(m_ItemPrefab) as GameObject;
            itemObj.transform.parent = root;
            // Setting transform.parent keeps world scale, so local scale is reset to the prefab's
            // size.
            itemObj.transform.localScale = Vector3.one;
            itemObj.GetComponent<CouponShareItem>().Init(_DataList[i]);
            m_ItemList.Add(itemObj);
        }
        if (m_Grid != null)
            m_Grid.Reposition();
    }

    public GameObject GetItemByCouponID(string _sCouponID)
    {
        // Destroyed rows are skipped; the first match wins, and null comes back when no row
        // matches.
        return m_ItemList.Find(o => o != null && o.GetComponent<CouponShareItem>().CouponID == _sCouponID);
    }

    public void RemoveAllListItems()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
            if (m_ItemList[i] != null)
                Destroy(m_ItemList[i]);
        m_ItemList.Clear();
    }
}
