/*
 * Defines asset-bundle load operations that a Unity coroutine can yield on: MoveNext keeps
 * returning true until IsDone, and Update tells the caller whether polling should go on. The
 * simulation variant hands back a preloaded object and is finished at once. The manifest variant
 * waits for its base request to complete, then stores the loaded AssetBundleManifest in
 * AssetBundleManager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

namespace AssetBundles
{
	/// <summary>
	/// asset bundle 載入asset操作
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		/// <summary>
		/// 間格執行更新
		/// </summary>
		/// <returns>回傳FALSE表示更新結束</returns>
		public abstract bool Update();
		/// <summary>
		/// 是否已經完成
		/// </summary>
		/// <returns></returns>
		public abstract bool IsDone();
		protected AssetBundleLoadOperation()
		{
		}
		public object Current
		{
			get
			{
				return null;
			}
		}
		public bool MoveNext()
		{
			// A coroutine that yields this object resumes each frame until IsDone turns true.
			return !IsDone();
		}
		public void Reset()
		{
		}
	}
	/// <summary>
	/// 讀取固定的Asset操作
	/// </summary>
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	/// <summary>
	/// 模擬讀取asset的操作
	/// </summary>
	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		UnityEngine.Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>()
		{
			// The as cast yields null when the stored object is not a T.
			return m_SimulatedObject as T;
		}

		public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
		}
	}
	/// <summary>
	/// 條一個manifest操作
	/// </summary>
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
			: base(bundleName, assetName, type)
		{
		}

		public override bool Update()
		{
			base.Update();

			if (m_Request != null && m_Request.isDone)
			{
				// The manifest is published only after the base request reports done, and
				// returning false then ends updating.
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}
			else
				return true;
		}
	}
}
