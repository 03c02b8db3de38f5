/*
 * Pairs a loaded AssetBundle with a reference count that starts at 1 for its first user.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;
		
		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
			m_ReferencedCount = 1;
		}
	}
}
