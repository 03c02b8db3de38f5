using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Per-download state: the WWW handle, a timer and the last recorded progress.
	/// </summary>
	public class DownLoadData
	{

		/// <summary>
		/// 下載計時器
		/// </summary>
		public float m_FTime; 
		/// <summary>
		/// 下載百分比紀錄
		/// </summary>
		public float m_OldPer;
		/// <summary>
		/// 下載包
		/// </summary>
		public WWW m_AssetBundle;

	}
}
