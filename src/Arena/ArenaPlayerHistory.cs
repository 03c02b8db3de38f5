/*
 * Rebuilds a list of history rows from a server reply. It destroys the rows made last time,
 * creates one row per entry of data.history from the item prefab under the grid, shows the no-data
 * object when no rows were made, and lays the grid out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Arena
{
    /// <summary>
    /// The player's arena history window: one ArenaRoomHistoryItem row per entry of the history
    /// reply's data.history; refilled in place when asked again while open.
    /// </summary>
    public class ArenaPlayerHistory : PopUpMessageBase
    {
        [SerializeField] private UIGrid m_Grid;
        [SerializeField] private ArenaRoomHistoryItem m_ItemPrefab;
        [SerializeField] private GameObject m_NoDataObj;

        private readonly List<ArenaRoomHistoryItem> m_Items = new List<ArenaRoomHistoryItem>();

        public void SetData(JSON _reply)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                Destroy(m_Items[i].gameObject);
            }
            m_Items.Clear();
            // A null reply, or one without data or history, gives an empty list, so the no-data
            // object is shown.
            JSON data = _reply != null ? _reply.ToJSON("data") : null;
            JSON[] history = data != null ? data.ToArray<JSON>("history") : null;
            for (int i = 0; history != null && i < history.Length; i++)
            {
                ArenaRoomHistoryItem item = Instantiate(m_ItemPrefab, m_Grid.transform);
                // Each copy is switched on explicitly, so an inactive prefab still gives visible
                // rows.
                item.gameObject.SetActive(true);
                item.SetData(history[i]);
                m_Items.Add(item);
            }
            if (m_NoDataObj != null)
            {
                m_NoDataObj.SetActive(m_Items.Count == 0);
            }
            m_Grid.Reposition();
        }
    }
}
