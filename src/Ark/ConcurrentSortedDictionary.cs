using System.Collections.Generic;

namespace Lib
{
	public enum SocketProtocalVersion { ver1, ver2 }

	/// <summary>
	/// A SortedDictionary behind one lock, shared by socket threads and the frame loop.
	/// Keys returns a copy.
	/// </summary>
	public class ConcurrentSortedDictionary<TKey, TValue>
	{
		readonly SortedDictionary<TKey, TValue> m_dict = new SortedDictionary<TKey, TValue>();

		public int Count { get { lock (m_dict) { return m_dict.Count; } } }

		public List<TKey> Keys { get { lock (m_dict) { return new List<TKey>(m_dict.Keys); } } }

		public void Add(TKey key, TValue value) { lock (m_dict) { m_dict.Add(key, value); } }

		public bool Remove(TKey key) { lock (m_dict) { return m_dict.Remove(key); } }

		public bool ContainsKey(TKey key) { lock (m_dict) { return m_dict.ContainsKey(key); } }

		public bool TryGetValue(TKey key, out TValue value) { lock (m_dict) { return m_dict.TryGetValue(key, out value); } }
	}
}
