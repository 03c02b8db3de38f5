/*
 * Holds an item ID string that the constructor sets.
 */
using UnityEngine;

public class Item 
{
    public string m_sItemID = string.Empty;

    public Item(string _sItemId)
    {
        m_sItemID = _sItemId;
    }
}
