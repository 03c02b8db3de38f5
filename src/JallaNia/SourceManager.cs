/*
 * Loads prefabs, JSON fish data and scenes out of asset bundles through AssetBundleManager
 * coroutines. It caches prefabs per category in dictionaries keyed by asset name and hands out
 * instances through PoolManagerAssistant pools. Each public spawn, load or preload method answers
 * from its cache when the key is present; otherwise it starts a coroutine that loads the asset,
 * stores it and then calls the responder, so results can arrive in a later frame. A scene change
 * runs in two stages: ChangeScene starts the bundle level load, then Update polls it, starts
 * SceneManager.LoadSceneAsync and reports progress through DownLoadPerc until LoadFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using PathologicalGames;
using FishCore;

namespace JallaNia
{
	public class SourceManager : MonoBehaviour
	{
		/// <summary>
		/// Backing field for Instance. Awake does not set it, and OnDestroy clears it, so the next
		/// Instance access builds a fresh object.
		/// </summary>
		static SourceManager instance;
		/// <summary>
		/// The SceneManager.LoadSceneAsync operation that Update starts once the scene bundle is
		/// ready. Update calls LoadFinish when it is done; ChangeScene and LoadFinish reset it to
		/// null.
		/// </summary>
		AsyncOperation m_Request;
		/// <summary>
		/// True from LoadLevel until LoadFinish. It gates both AssetDownLoadPerc, which stores
		/// progress, and Update, which reports it.
		/// </summary>
		bool loadingFlag;
		/// <summary>
		/// Counts tide loads that got a request and ran to completion, including PRELOAD and failed
		/// parses. It does not count cache hits or loads whose request was null.
		/// </summary>
		public int m_fishTideCount;
		public int m_fishPathCount;
		/// <summary>
		/// Last total and per-file progress received from AssetBundleManager while loadingFlag is
		/// set. Update forces both to 1 once the bundle level operation is done.
		/// </summary>
		float downloadPerc;
		float downloadPerc_one;
		float showPercValue;
		bool isInit;
		/// <summary>
		/// Set by LoadLevel to make Update poll the bundle level operation. It is cleared when that
		/// poll hands off to LoadSceneAsync or finds no operation.
		/// </summary>
		bool isLoadedScene;
		public Action<float, float, string> DownLoadPerc;
		public Action StartDownLoad;
		public Action FinishDownLoad;
		/// <summary>
		/// Set by onDownloadFail and reset by ChangeScene. While it is true, Update keeps polling
		/// but never starts LoadSceneAsync.
		/// </summary>
		bool isDownlodSceneFail;
		/// <summary>
		/// The bundle level operation from LoadLevelAsync. The local variables named request inside
		/// the coroutines shadow it and are separate objects.
		/// </summary>
		AssetBundles.AssetBundleLoadOperation request;
		Coroutine m_LoadFishBundle;
		const string GamesAssetBundleName = "games";
		const string FishPoolName = "FishPool";
		const string BulletPoolName = "Bullet";
		const string EffectPoolName = "Effect";
		const string TriggerPoolName = "TriggerTitle";
		const string FishPKName = "fishpk";
		/// <summary>
		/// Compared with the active scene's name in OnLevelFinishedLoading to choose between
		/// returning to the lobby and firing FinishDownLoad.
		/// </summary>
		string TransitionScene = "Transition";
		string loadingAssetName = string.Empty;
		string downloadName = string.Empty;
		/// <summary>
		/// Substring removed from fish asset names to derive the bundle name.
		/// </summary>
		string Twister = "Twister";
		/// <summary>
		/// Shared by LoadFishBundle and PreLoadFishBundle. Each writes it and reads it before its
		/// first yield, so an overlapping coroutine that overwrites it later cannot change a call
		/// already made.
		/// </summary>
		string fishAssetBundleName = string.Empty;
		/// <summary>
		/// Every bundle name any load has asked for. The Contains check before each Add keeps it
		/// free of duplicates.
		/// </summary>
		List<string> downloadedBundleName = new List<string>();
		string SceneAssetBundleName = string.Empty;
		string SceneAssetLevelName = string.Empty;
		/// <summary>
		/// Prefab caches, one per pool category, keyed by the asset name the caller passed (case
		/// preserved). A stored value can be null if the bundle returned no GameObject.
		/// </summary>
		Dictionary<string, GameObject> FishObjs = new Dictionary<string, GameObject>();
		Dictionary<string, GameObject> BulletObjs = new Dictionary<string, GameObject>();
		Dictionary<string, GameObject> EffectObjs = new Dictionary<string, GameObject>();
		Dictionary<string, GameObject> WeaponObjs = new Dictionary<string, GameObject>();
		Dictionary<string, GameObject> TriggerObjs = new Dictionary<string, GameObject>();
		/// <summary>
		/// Parsed JSON caches keyed by asset name only; the bundle name is not part of the key.
		/// </summary>
		public Dictionary<string, FishDataList> fishTideData = new Dictionary<string, FishDataList>();
		public Dictionary<string, FishPath2D> fishPathData = new Dictionary<string, FishPath2D>();
		Dictionary<string, GameObject> PKObjs = new Dictionary<string, GameObject>();

		/// <summary>
		/// Creates the manager lazily on first access. DontDestroyOnLoad keeps its caches and its
		/// sceneLoaded subscription alive across scene loads.
		/// </summary>
		public static SourceManager Instance {
			get
			{
				if (instance == null) {
					instance = new GameObject ("__SceneManager__").AddComponent<SourceManager> ();
					DontDestroyOnLoad (instance.gameObject);
				}

				return instance;
			}
		}

		/// <summary>
		/// Subscribes to static events. Each must be removed in OnDestroy, since a static event
		/// would otherwise keep calling into a destroyed component.
		/// </summary>
		void Awake()
		{
			AssetBundles.AssetBundleManager.onDownLoadPerc += AssetDownLoadPerc;
            AssetBundles.AssetBundleManager.onDownLoadFail += onDownloadFail;
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
		}

        /// <summary>
        /// Unsubscribes from the three events before clearing state. It nulls instance so Instance
        /// can build a replacement.
        /// </summary>
        void OnDestroy()
		{
			AssetBundles.AssetBundleManager.onDownLoadPerc -= AssetDownLoadPerc;
            AssetBundles.AssetBundleManager.onDownLoadFail -= onDownloadFail;
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
            FishObjs = null;
            EffectObjs = null;
            BulletObjs = null;
            WeaponObjs = null;
            fishTideData = null;
            fishPathData = null;
            PKObjs = null;
            DownLoadPerc = null;
            StartDownLoad = null;
            FinishDownLoad = null;
            instance = null;
        }

        //-----------------
        // 釋放資源
        //-----------------
        public void DestroyPreload()
        {
            // Sets the caches to null rather than clearing them. After this, the spawn, preload
            // and ClearResource paths that reach ContainsKey or Clear on these dictionaries throw
            // NullReferenceException. TriggerObjs is not touched.
            FishObjs = null;
            EffectObjs = null;
            BulletObjs = null;
            WeaponObjs = null;
            fishTideData = null;
            fishPathData = null;
            PKObjs = null;
        }

        //-----------------
        // 讀取AssetBundle
        //-----------------
        public void Load(string assetBundleName, string assetName, Action<UnityEngine.Object> responder)
		{
			// Fire-and-forget: results reach the caller only through the responder, and nothing is
			// cached.
			StartCoroutine(LoadBundle(assetBundleName, assetName, responder));
		}


		IEnumerator LoadBundle(string assetBundleName,string assetName,Action<UnityEngine.Object> responder)
		{
			// Typed as UnityEngine.Object, so any asset type in the bundle can be returned.
			AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync (assetBundleName, assetName,typeof(UnityEngine.Object));
			
			if (!downloadedBundleName.Contains(assetBundleName)){
				downloadedBundleName.Add(assetBundleName);
			}

			// A null operation ends the coroutine without calling the responder, so callers cannot
			// count on a callback.
			if (request == null){
				yield break;
			}

			// The load operation is itself an enumerator; running it as a nested coroutine
			// suspends this one until the asset is ready.
			yield return StartCoroutine (request);

			UnityEngine.Object asset = request.GetAsset<UnityEngine.Object> ();

			responder (asset);
		}

        //-----------------
        // 讀取AssetBundle
        //-----------------
        public void Load(string assetBundleName, string assetName, Action<GameObject> responder)
        {
            StartCoroutine(LoadBundle(assetBundleName, assetName, responder));
        }

        /// <summary>
        /// Same flow as the Object overload, but the asset is read as a GameObject and is not
        /// cached.
        /// </summary>
        IEnumerator LoadBundle(string assetBundleName, string assetName, Action<GameObject> responder)
        {
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(UnityEngine.Object));
            if (!downloadedBundleName.Contains(assetBundleName))
            {
                downloadedBundleName.Add(assetBundleName);
            }

            if (request == null)
            {
                yield break;
            }

            yield return StartCoroutine(request);

            GameObject prefab = request.GetAsset<GameObject>();

            responder(prefab);
        }

        //-----------------
        // 讀取魚
        //-----------------
        public void SpawnFish(string assetName, Action<GameObject> responder)
		{
			// A cache hit spawns within the same call; a miss defers the responder until the
			// bundle load finishes.
			if (FishObjs.ContainsKey (assetName)) {
				responder (PoolManagerAssistant.Spawn (FishObjs [assetName], FishPoolName, Vector3.one * 999999, Quaternion.identity, null));
			} else {
				StartCoroutine (LoadFishBundle (assetName, responder));
			}
		}


		/// <summary>
		/// Derives the bundle name from the asset name. For example, "SharkTwister" becomes
		/// "shark", any name containing "KingTaco" becomes "kingtaco", and "Clownfish" becomes
		/// "clownfish". The asset name itself keeps its case.
		/// </summary>
		IEnumerator LoadFishBundle(string assetName,Action<GameObject> responder)
		{
            if (assetName.IndexOf(Twister) != -1)
            {
                fishAssetBundleName = assetName.Replace(Twister, string.Empty).ToLower();
            }
            else if (assetName.IndexOf("KingTaco") != -1)
            {
                fishAssetBundleName = "KingTaco".ToLower();
            }
            else
            {
                fishAssetBundleName = assetName.ToLower();
            }
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync (fishAssetBundleName, assetName, typeof(GameObject));
			if (!downloadedBundleName.Contains(fishAssetBundleName)){
				downloadedBundleName.Add(fishAssetBundleName);
			}

			if (request == null){
				yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

			// Two calls for the same uncached name both start a load; whichever finishes later
			// overwrites the entry.
			if (FishObjs.ContainsKey (assetName)) {
				FishObjs [assetName] = prefab;
			} else {
				FishObjs.Add (assetName, prefab);
			}
			// Spawns at (999999, 999999, 999999), not at the origin, with no parent.
			responder (PoolManagerAssistant.Spawn (FishObjs [assetName], FishPoolName, Vector3.one * 999999, Quaternion.identity, null));
		}

		//-----------------
		// 預先讀取魚
		//-----------------
		public void FishPreLoad(string assetName, Action<bool> responder = null, bool isPool = false)
		{
			// On a cache hit the responder runs before the optional pool spawn/despawn cycle. On a
			// miss it runs after that cycle.
			if (FishObjs.ContainsKey (assetName)) {
				if (responder != null) {
					responder (true);
				}
				// With isPool set, one spawn and an immediate despawn into FishPoolName runs the
				// prefab through the pool ahead of gameplay.
				if (isPool) {
					GameObject _go = PoolManagerAssistant.Spawn (FishObjs [assetName], FishPoolName, Vector3.one * 999999, Quaternion.identity, null);
					PoolManagerAssistant.Despawn (_go, FishPoolName, false);
				}
			} else {
				StartCoroutine (PreLoadFishBundle (assetName, responder, isPool));
			}
		}


		/// <summary>
		/// Unlike LoadFishBundle, this reports false when no load operation could be created, so
		/// preload callers always hear back. The exception is a destroyed manager, which stops the
		/// coroutine.
		/// </summary>
		IEnumerator PreLoadFishBundle(string assetName, Action<bool> responder, bool isPool = false)
		{
			ValriZo.Global.DebugLog("Start to Preload " + assetName + " at frame " + Time.frameCount+"  isPool :"+isPool);
            // This preload path uses the same bundle rules as LoadFishBundle, so a KingTaco
            // variant is looked up in the shared KingTaco bundle.
            if (assetName.IndexOf(Twister) != -1)
            {
                fishAssetBundleName = assetName.Replace(Twister, string.Empty).ToLower();
            }
            else if (assetName.IndexOf("KingTaco") != -1)
            {
                fishAssetBundleName = "KingTaco".ToLower();
            }
            else
            {
                fishAssetBundleName = assetName.ToLower();
            }
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync (fishAssetBundleName, assetName, typeof(GameObject));
			if (!downloadedBundleName.Contains(fishAssetBundleName)){
				downloadedBundleName.Add(fishAssetBundleName);
			}

			if (request == null){
				if (responder != null) {
					responder (false);
				}
				yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

			if (FishObjs.ContainsKey (assetName)) {
				FishObjs [assetName] = prefab;
			} else {
				FishObjs.Add (assetName, prefab);
			}
			if (isPool) {
				GameObject _go = PoolManagerAssistant.Spawn (FishObjs [assetName], FishPoolName, Vector3.one * 999999, Quaternion.identity, null);
				PoolManagerAssistant.Despawn (_go, FishPoolName, false);
			}
			if (responder != null) {
				responder (true);
			}
		}

		//-----------------
		// 讀取子彈
		//-----------------
		public void SpawnBullet(string assetName, Action<GameObject> responder)
		{
			// All bullets load from the shared "games" bundle and spawn at the origin.
			if (BulletObjs.ContainsKey (assetName)) {
				responder (PoolManagerAssistant.Spawn (BulletObjs [assetName], BulletPoolName, Vector3.zero, Quaternion.identity, null));
			} else {
				StartCoroutine (LoadBulletBundle (assetName, responder));
			}
		}

		IEnumerator LoadBulletBundle(string assetName,Action<GameObject> responder)
		{
			ValriZo.Global.DebugLog("Start to load " + assetName + " at frame " + Time.frameCount);
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(GamesAssetBundleName))
            {
                downloadedBundleName.Add(GamesAssetBundleName);
            }

            if (request == null){
				yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

			if (BulletObjs.ContainsKey (assetName)) {
				BulletObjs [assetName] = prefab;
			} else {
				BulletObjs.Add (assetName, prefab);
			}
			responder (PoolManagerAssistant.Spawn (BulletObjs [assetName], BulletPoolName, Vector3.zero, Quaternion.identity, null));
		}

		//-----------------
		// 讀取Weapon
		//-----------------
		public void LoadWeapon(string assetName, Action<GameObject> responder)
		{
			// Returns the cached prefab itself rather than a pooled instance, so the caller
			// decides how to instantiate it.
			if (WeaponObjs.ContainsKey (assetName)) {
				GameObject go = null;
				if (WeaponObjs.TryGetValue(assetName, out go)) {
					responder (go);
				} else {
					Debug.LogError ("assetName: " + assetName + " = null");
				}
			} else {
				StartCoroutine (LoadWeaponBundle (assetName, responder));
			}
		}

		IEnumerator LoadWeaponBundle(string assetName,Action<GameObject> responder){
			AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
			if (!downloadedBundleName.Contains(GamesAssetBundleName))
			{
				downloadedBundleName.Add(GamesAssetBundleName);
			}

			if (request == null){
				yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();
			if (WeaponObjs.ContainsKey (assetName)) {
				WeaponObjs [assetName] = prefab;
			} else {
				WeaponObjs.Add (assetName, prefab);
			}

			// The prefab is passed on even when null; the cache then holds null for this name, and
			// later calls return it without reloading.
			responder (prefab);
		}

		//--------------------
		// 刪除Weapon Bundle暫時快取
		//--------------------
		public void DeleteWeaponBundle(string assetName)
		{
			// Acts only when the name is cached. It drops the cache entry, then asks
			// AssetBundleManager to unload a bundle of that same name.
			if (WeaponObjs.ContainsKey (assetName)) {
				WeaponObjs.Remove (assetName);
				AssetBundles.AssetBundleManager.UnloadAssetBundle(assetName);
			}
		}

		//-----------------
		// 預先讀取Weapon
		//-----------------
		public void PreLoadWeapon(string assetName, Action<bool> responder)
		{
            
            Debug.LogError("!!!!!! PreLoadWeapon : " + assetName);
            if (WeaponObjs.ContainsKey (assetName)) {
				if (responder != null) {
					responder (true);
				}
			} else {
				StartCoroutine (PreLoadWeaponBundle (assetName, responder));
			}
		}

		/// <summary>
		/// The responder is invoked without a null check here, so a non-null responder is required
		/// on a miss. On a null operation it is never called.
		/// </summary>
		IEnumerator PreLoadWeaponBundle(string assetName, Action<bool> responder)
		{
            Debug.LogError("!!!!!! PreLoadWeaponBundle : " + assetName);

            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
			if (!downloadedBundleName.Contains(GamesAssetBundleName))
			{
				downloadedBundleName.Add(GamesAssetBundleName);
			}

			if (request == null){
				yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

			if (WeaponObjs.ContainsKey (assetName)) {
				WeaponObjs [assetName] = prefab;
			} else {
				WeaponObjs.Add (assetName, prefab);
			}

			responder (true);
		}

        //-----------------
        // 讀取特效
        //-----------------
        public void EffectPreLoad(string assetName, Action<bool> responder = null)
		{
			// Cache hit answers true at once. A miss loads from the "games" bundle and warms the
			// Effect pool before answering.
			if (EffectObjs.ContainsKey (assetName)) {
				if (responder != null) {
					responder (true);
				}
			} else {
				StartCoroutine (PreLoadEffectBundle (assetName, responder));
			}
		}


		IEnumerator PreLoadEffectBundle(string assetName, Action<bool> responder)
		{
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(GamesAssetBundleName))
            {
                downloadedBundleName.Add(GamesAssetBundleName);
            }

            if (request == null){
				if (responder != null) {
					responder (false);
				}
				yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

			if (EffectObjs.ContainsKey (assetName)) {
				EffectObjs [assetName] = prefab;
			} else {
				EffectObjs.Add (assetName, prefab);
			}

			// One spawn and despawn at the origin runs the effect prefab through the Effect pool
			// before its first real use.
			GameObject _go = PoolManagerAssistant.Spawn (EffectObjs [assetName], EffectPoolName, Vector3.zero, Quaternion.identity, null);
			PoolManagerAssistant.Despawn (_go, EffectPoolName, false);

			if (responder != null) {
				responder (true);
			}
		}


		/// <summary>
		/// Spawns at the origin with no parent; the positioned overload below takes placement
		/// instead.
		/// </summary>
		public void SpawnEffect(string assetName, Action<GameObject> responder)
		{
			if (EffectObjs.ContainsKey (assetName)) {
				responder (PoolManagerAssistant.Spawn (EffectObjs [assetName], EffectPoolName, Vector3.zero, Quaternion.identity, null));
			} else {
				StartCoroutine (LoadEffectBundle (assetName, responder));
			}
		}

        IEnumerator LoadEffectBundle(string assetName,Action<GameObject> responder)
		{
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(GamesAssetBundleName))
            {
                downloadedBundleName.Add(GamesAssetBundleName);
            }

            if (request == null)
            {
                yield break;
			}

			yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

			if (EffectObjs.ContainsKey (assetName)) {
				EffectObjs [assetName] = prefab;
			} else {
				EffectObjs.Add (assetName, prefab);
			}
			responder (PoolManagerAssistant.Spawn (EffectObjs [assetName], EffectPoolName, Vector3.zero, Quaternion.identity, null));
		}

		/// <summary>
		/// Position, rotation and parent go straight to the pool on a cache hit and are carried
		/// through the coroutine on a miss.
		/// </summary>
		public void SpawnEffect(string assetName, Vector3 Pos, Quaternion Rotation, Action<GameObject> responder, Transform Parent = null)
		{
			if (EffectObjs.ContainsKey (assetName)) {
				responder (PoolManagerAssistant.Spawn (EffectObjs [assetName], EffectPoolName, Pos, Rotation, Parent));
			} else {
				StartCoroutine (LoadEffectBundle (assetName, Pos, Rotation, responder, Parent));
			}
		}

		IEnumerator LoadEffectBundle(string assetName, Vector3 Pos, Quaternion Rotation, Action<GameObject> responder, Transform Parent = null)
		{
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(GamesAssetBundleName))
            {
                downloadedBundleName.Add(GamesAssetBundleName);
            }

            if (request == null)
            {
                yield break;
            }

            yield return StartCoroutine (request);

			GameObject prefab = request.GetAsset<GameObject> ();

            // A missing prefab stops here without caching or calling the responder, so the next
            // call for that name tries the load again.
            if (prefab == null)
            {
                Debug.LogError("LoadEffectBundle AssetName:" + assetName + " is not Exist!!!!");
                yield break;
            }
			if (EffectObjs.ContainsKey (assetName)) {
				EffectObjs [assetName] = prefab;
			} else {
				EffectObjs.Add (assetName, prefab);
			}
			responder (PoolManagerAssistant.Spawn (EffectObjs [assetName], EffectPoolName, Pos, Rotation, Parent));
		}


		//-----------------
		// PK 分數
		//-----------------
		public void SpawnPKObj(string assetName, Vector3 Pos, Quaternion Rotation, Action<GameObject> responder, Transform Parent = null)
		{
			// The same name serves as both bundle name and pool name for PK objects.
			if (PKObjs.ContainsKey (assetName)) {
				responder (PoolManagerAssistant.Spawn (PKObjs [assetName], FishPKName, Pos, Rotation, Parent));
			} else {
				StartCoroutine (LoadPKBundle (assetName, Pos, Rotation, responder, Parent));
			}
		}

		IEnumerator LoadPKBundle(string assetName, Vector3 Pos, Quaternion Rotation, Action<GameObject> responder, Transform Parent = null)
		{
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(FishPKName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(FishPKName))
            {
                downloadedBundleName.Add(FishPKName);
            }

            if (request == null)
            {
                yield break;
            }

            yield return StartCoroutine(request);

            GameObject prefab = request.GetAsset<GameObject>();

            if (prefab == null)
            {
                Debug.LogError("LoadPKBundle AssetName:" + assetName + " is not Exist!!!!");
                yield break;
            }
            if (PKObjs.ContainsKey(assetName))
            {
                PKObjs[assetName] = prefab;
            }
            else
            {
                PKObjs.Add(assetName, prefab);
            }
            responder(PoolManagerAssistant.Spawn(PKObjs[assetName], FishPKName, Pos, Rotation, Parent));
        }

        //-----------------
        // 讀取特效2
        //-----------------
        public GameObject SpawnEffect(GameObject Prefab, Vector3 Pos, Quaternion Rotation, Transform Parent = null) {

			// Synchronous and cache-free: the caller supplies the prefab, and it only goes through
			// the Effect pool.
			return PoolManagerAssistant.Spawn (Prefab, EffectPoolName, Pos, Rotation, Parent);
		}

		//-----------------
		// 刪除特效2
		//-----------------
		public void EffectDespawn(GameObject Go, bool ReturnPool = false)
		{
			// ReturnPool is passed to PoolManagerAssistant unchanged; pair this with instances
			// from the Effect pool.
			PoolManagerAssistant.Despawn (Go, EffectPoolName, ReturnPool);
		}

        //-----------------
        // 刪除PK物件
        //-----------------
        public void PKDespawn(GameObject Go, bool ReturnPool = false)
        {
            // Counterpart to SpawnPKObj; it uses the same pool name.
            PoolManagerAssistant.Despawn(Go, FishPKName, ReturnPool);
        }

        //-----------------
        // 刪除特效3
        //-----------------
        public void EffectDespawn(GameObject Go, float AfterDelayTime, bool ReturnPool = false)
		{
			// Delayed variant; the delay is handled inside PoolManagerAssistant.
			PoolManagerAssistant.Despawn (Go, EffectPoolName, AfterDelayTime, ReturnPool);
		}
		//-----------------
		// 強制刪除特效
		//-----------------
		public void EffectForceDespawn(GameObject Go, float AfterDelayTime, bool ReturnPool = false)
		{
			// ForceDespawn is an enumerator, so it runs as a coroutine on this component and stops
			// if the manager is destroyed.
			StartCoroutine(PoolManagerAssistant.ForceDespawn (Go, EffectPoolName, AfterDelayTime, ReturnPool));
		}


        //====================
        // 延遲發生特效
        //====================
        public IEnumerator EffectDelaySpawn(string assetName, Vector3 Pos, Quaternion Rotation, Vector3 Scale, float Time, Transform Parent = null)
        {
            yield return new WaitForSeconds(Time);

            // The scale is applied in the responder, after the instance exists, whether it came
            // from the cache or from a fresh bundle load.
            SpawnEffect(assetName, Pos, Rotation, (GameObject _Obj) => { _Obj.transform.localScale = Scale; }, Parent);
        }

        //-----------------
        // 讀取TriggerTitle
        //-----------------
        public void TriggerTitlePreLoad(string assetName, Action<bool> responder = null)
        {
            // Same pattern as EffectPreLoad, but for TriggerObjs and the TriggerTitle pool.
            if (TriggerObjs.ContainsKey(assetName))
            {
                if (responder != null)
                {
                    responder(true);
                }
            }
            else
            {
                StartCoroutine(PreLoadTriggerTitleBundle(assetName, responder));
            }
        }


        IEnumerator PreLoadTriggerTitleBundle(string assetName, Action<bool> responder)
        {
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(GamesAssetBundleName))
            {
                downloadedBundleName.Add(GamesAssetBundleName);
            }

            if (request == null)
            {
                if (responder != null)
                {
                    responder(false);
                }
                yield break;
            }

            yield return StartCoroutine(request);

            GameObject prefab = request.GetAsset<GameObject>();

            if (TriggerObjs.ContainsKey(assetName))
            {
                TriggerObjs[assetName] = prefab;
            }
            else
            {
                TriggerObjs.Add(assetName, prefab);
            }


            // Warms the TriggerTitle pool with one spawn/despawn cycle before the responder
            // reports true.
            GameObject _go = PoolManagerAssistant.Spawn(TriggerObjs[assetName], TriggerPoolName, Vector3.zero, Quaternion.identity, null);
            PoolManagerAssistant.Despawn(_go, TriggerPoolName, false);

            if (responder != null)
            {
                responder(true);
            }
        }


        public void SpawnTriggerTitle(string assetName, Action<GameObject> responder)
        {
            if (TriggerObjs.ContainsKey(assetName))
            {
                responder(PoolManagerAssistant.Spawn(TriggerObjs[assetName], TriggerPoolName, Vector3.zero, Quaternion.identity, null));
            }
            else
            {
                StartCoroutine(LoadTriggerTitletBundle(assetName, responder));
            }
        }

        /// <summary>
        /// Looks only in TriggerObjs. It returns null for names from other categories or titles not
        /// yet loaded.
        /// </summary>
        public GameObject GetPrefab(string assetName)
        {
            if (TriggerObjs.ContainsKey(assetName))
            {
                return TriggerObjs[assetName];
            }
            
            return null;    
        }

        /// <summary>
        /// Same pattern as LoadTriggerTitleBundle's preload twin, except the responder receives a
        /// spawned instance and is skipped when no load operation exists.
        /// </summary>
        IEnumerator LoadTriggerTitletBundle(string assetName, Action<GameObject> responder)
        {
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(GamesAssetBundleName, assetName, typeof(GameObject));
            if (!downloadedBundleName.Contains(GamesAssetBundleName))
            {
                downloadedBundleName.Add(GamesAssetBundleName);
            }

            if (request == null)
            {
                yield break;
            }

            yield return StartCoroutine(request);

            GameObject prefab = request.GetAsset<GameObject>();

            if (TriggerObjs.ContainsKey(assetName))
            {
                TriggerObjs[assetName] = prefab;
            }
            else
            {
                TriggerObjs.Add(assetName, prefab);
            }
            responder(PoolManagerAssistant.Spawn(TriggerObjs[assetName], TriggerPoolName, Vector3.zero, Quaternion.identity, null));
        }


        //--------------------------------
        // Load Scene
        //--------------------------------
        public void ChangeScene(string level)
		{
            // Clears both flags before the new load, so a failure or pending poll from an earlier
            // change cannot leak into this one.
            isLoadedScene = false;
            isDownlodSceneFail = false;
            ValriZo.Global.DebugLog("ChangeScene !!   " + level);

            if (StartDownLoad != null)
				StartDownLoad ();

			m_Request = null;
            // For example, level "Fishing" loads bundle "fishing.scene" and scene "Fishing".
            LoadLevel (level.ToLower() + ".scene", level);
		}

		/// <summary>
		/// Zeroes all progress values, then sets loadingFlag so incoming progress events are stored
		/// from now on.
		/// </summary>
		void LoadLevel (string assetBundleName,string levelName)
		{
			ValriZo.Global.DebugLog("Start to load scene " + levelName + " at frame " + Time.frameCount);

			downloadPerc = 0.0f;
			downloadPerc_one = 0.0f;
			showPercValue = 0.0f;

			loadingFlag = true;
            SceneAssetBundleName = assetBundleName;
            SceneAssetLevelName = levelName;
            request = AssetBundles.AssetBundleManager.LoadLevelAsync (assetBundleName, levelName, false);
			if (!downloadedBundleName.Contains(assetBundleName)){
				downloadedBundleName.Add(assetBundleName);
			}

            // Set even when LoadLevelAsync returned null, so Update's next frame reports the
            // failure through SceneLoading.
            isLoadedScene = true;
        }
		/// <summary>
		/// Clears loadingFlag before sending the final 1, 1 report, so Update stops reporting after
		/// this frame.
		/// </summary>
		void LoadFinish()
		{
			ValriZo.Global.DebugLog("LoadFinish");
			GameLogic_Lobby.Instance.LogLoadFinish ();

			loadingFlag = false;
			m_Request = null;
			SetDownLoadPerc (1f, 1f, "Loading Scene");
		}

		//--------------------------------
		// Clear Resource
		//--------------------------------
		public void ClearResource()
		{
			// Clears only the four prefab caches; PK, trigger, tide and path caches survive.
			// Pooled instances are left alone.
			FishObjs.Clear ();
			EffectObjs.Clear ();
			BulletObjs.Clear ();
			WeaponObjs.Clear ();
		}

        public static int FishSpawnedCount
        {
            get
            {
                // The null check covers a missing pool entry by returning 0.
                SpawnPool sp = PathologicalGames.PoolManager.Pools[FishPoolName];
                if (sp == null)
                    return 0;

                return sp.Count;
            }
        }

        public static int FishTotalCount
        {
            get
            {
                
                SpawnPool sp = PathologicalGames.PoolManager.Pools[FishPoolName];
                if (sp == null)
                    return 0;
                
                int ret = 0;
                // Sums totalCount over every prefab pool in the fish pool. For example, pools
                // holding 3 and 5 instances give 8.
                foreach (KeyValuePair<string, PrefabPool> pair in PathologicalGames.PoolManager.Pools[FishPoolName].prefabPools)
                {
                    ret += pair.Value.totalCount;
                }
                return ret;
            }
        }

        //--------------------------------
        // 場景讀取後
        //--------------------------------
        void OnLevelFinishedLoading (Scene scene , LoadSceneMode mode)
		{
            if (SceneManager.GetActiveScene ().name != TransitionScene) {
				ValriZo.Global.DebugLog ("OnLevelWasLoaded  " + scene.name);

				if (FinishDownLoad != null) {
					FinishDownLoad ();
				}
			} else {
				ValriZo.Global.DebugLog ("OnLevelWasLoaded  " + scene.name);
				ClearResource ();
				GameLogic_Lobby.Instance.GotoLobby ();
			}
			
		}

		/// <summary>
		/// Clamps only the upper bound of the total: 1.3 becomes 1. prec_one is passed on
		/// unclamped.
		/// </summary>
		void SetDownLoadPerc(float perc ,float prec_one,string _name)
		{
			if (perc > 1) {
				perc = 1;
			}

			if (DownLoadPerc != null) {
				DownLoadPerc (perc, prec_one, _name);
			}
		}

		/// <summary>
		/// Progress from asset loads outside a scene change is ignored, so it cannot move the scene
		/// loading bar.
		/// </summary>
		void AssetDownLoadPerc(float totalperc ,float oneperc,string _name)
		{
            if (loadingFlag)
            {
                downloadPerc = totalperc;
                downloadPerc_one = oneperc;
                downloadName = _name;
            }
        }
		public void SetBaseDownloadUrl( string url )
		{
			AssetBundles.AssetBundleManager.SetSourceAssetBundleURL( url );
		}


		//-----------------
		// 魚的流程&路徑
		//-----------------
		public void LoadFishTide(string assetBundleName, string assetName, Action<FishDataList> responder)
		{
			if (!fishTideData.ContainsKey(assetName))
			{
				StartCoroutine(LoadFishTideBundle(assetBundleName, assetName, responder));
			}
			else
			{
				responder(fishTideData[assetName]);
			}
		}


		IEnumerator LoadFishTideBundle(string assetBundleName, string assetName, Action<FishDataList> responder)
		{
			AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));

			if (!downloadedBundleName.Contains(assetBundleName))
			{
				downloadedBundleName.Add(assetBundleName);
			}

			if (request == null)
			{
				yield break;
			}

			yield return StartCoroutine(request);

			FishDataList _FishTide = null;

			// "PRELOAD" loads the bundle but parses and caches nothing, so the responder gets
			// null. Because the entry is never cached, every such call reloads.
			if (assetName != "PRELOAD")
			{
				_FishTide = JsonUtility.FromJson<FishDataList>(request.GetAsset<TextAsset>().text);

				if (_FishTide == null)
				{
					Debug.LogError("[FishTide] " + assetName + " is NULL!!!!!!!!");
				}
				else
				{
					// Checked again because another load of the same name may have finished during
					// the yield; the first stored result is kept.
					if (!fishTideData.ContainsKey(assetName))
					{
						fishTideData.Add(assetName, _FishTide);
					}
				}
			}

			// Incremented after a parse failure too, so the count tracks finished loads, not
			// usable tides.
			m_fishTideCount++;

			if (responder != null)
			{
				responder(_FishTide);
			}
		}


		/// <summary>
		/// The responder is optional here; both paths check it before calling.
		/// </summary>
		public void LoadFishPath(string assetBundleName, string assetName, Action<FishCore.FishPath2D> responder = null)
		{
			if (!fishPathData.ContainsKey(assetName))
			{
				StartCoroutine(LoadFishPathBundle(assetBundleName, assetName, responder));
			}
			else if (responder != null)
			{
				responder(fishPathData[assetName]);
			}
		}


		IEnumerator LoadFishPathBundle(string assetBundleName, string assetName, Action<FishPath2D> responder)
		{
			AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));

			if (!downloadedBundleName.Contains(assetBundleName))
			{
				downloadedBundleName.Add(assetBundleName);
			}

			if (request == null)
			{
				yield break;
			}

			yield return StartCoroutine(request);

			FishPath2D _FishPath = null;

			// Same PRELOAD rule as the tide loader: no parse, no cache entry, and a null result.
			if (assetName != "PRELOAD")
			{
				_FishPath = JsonUtility.FromJson<FishPath2D>(request.GetAsset<TextAsset>().text);

				if (_FishPath == null)
				{
					Debug.LogError("[FishPath] " + assetName + " is NULL!!!!!!!!");
				}
				else
				{
					if (!fishPathData.ContainsKey(assetName))
					{
						fishPathData.Add(assetName, _FishPath);
					}
				}
			}

			// Counts finished path loads, including PRELOAD and failed parses.
			m_fishPathCount++;

			if (responder != null)
			{
				responder(_FishPath);
			}
		}


    /// <summary>
    /// Raised for any failed AssetBundleManager download, whichever load it belonged to. It holds
    /// back the scene handoff until the next ChangeScene.
    /// </summary>
    private void onDownloadFail(string error)
    {
        Debug.LogError("Download fish scene fail " + error);
        isDownlodSceneFail = true;
    }


		/// <summary>
		/// Runs two phases each frame: first it waits on the bundle level operation and hands off
		/// to LoadSceneAsync, then it reports progress and detects completion.
		/// </summary>
		void Update() {
            if (isLoadedScene)
            {
                // No bundle operation means the scene cannot load, so polling stops and
                // SceneLoading is told of the failure.
                if(request == null)
                {
                    Debug.LogError("isLoadedScene : Null");
                    isLoadedScene = false;
                    SceneLoading.instance.DownloadFail("LoadedSceneNull");
                }
                else
                {
                    // Hands off only when the bundle is done, no download has failed and the lobby
                    // reports its preload finished. Until all three hold, polling continues every
                    // frame.
                    if (request.IsDone() && !isDownlodSceneFail && GameLogic_Lobby.Instance.isPreloaded)
                    {
                        isLoadedScene = false;
                        // Forcing the totals to 1 is what later allows the exact showPercValue ==
                        // 1 test to pass.
                        downloadPerc = 1.0f;
                        downloadPerc_one = 1.0f;
                        request = null;
                        m_Request = SceneManager.LoadSceneAsync(SceneAssetLevelName);
                        loadingAssetName = SceneAssetBundleName;

                        ValriZo.Global.DebugLog("Finish loading scene " + SceneAssetLevelName + " at frame " + Time.frameCount);
                    }
                }
                
            }

            if (!loadingFlag)
            {
                return;
            }
            // Progress is pushed every frame while loadingFlag is set, even when it has not
            // changed.
            showPercValue = downloadPerc;
            SetDownLoadPerc(showPercValue, downloadPerc_one, downloadName);
            // LoadFinish requires the scene load to exist and be done, and the shown progress to
            // equal exactly 1. With 1.0f assigned in the handoff above, that holds once isDone
            // turns true.
            if (m_Request != null && showPercValue == 1 && m_Request.isDone)
            {
                LoadFinish();
            }
		}
	}
}
