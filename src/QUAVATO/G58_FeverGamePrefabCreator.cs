/*
 * Spawns pooled UI effect prefabs at world positions and flies coin and extra-free-spin effects
 * along iTween paths to a target. Coins launch from a coroutine, one per gap interval. When each
 * tween finishes, iTween calls back by method name into this component, which spawns a collect
 * particle once and returns the moving object to the pool. The free-spin path is sampled from a
 * Bezier curve through seven control points. The two played flags and the pool contents persist
 * until Reset clears them, and Init runs on the host's init event to place the cover panel above
 * the bottom bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
	//浮動效果的Creat table預置物
	public class G58_FeverGamePrefabCreator : MonoBehaviour
    {
		#region Inspector
		[SerializeField] private SpawnPool m_SpawnPool;
		[SerializeField] private Transform m_SyceeAnimaPrefabTform;
		[SerializeField] private Transform m_CoinAnimaPrefabTform;
		[SerializeField] private Transform m_CoinParticlePrefabTform;
		[SerializeField] private Transform m_AddFreeSpinAnimaPrefabTform;
		[SerializeField] private Transform m_AddFreeSpinEffectPrefabTform;
		[SerializeField] private Transform m_AddFreeSpinCollectEffectPrefabTform;
		[SerializeField] private UIPanel m_AnimaPrefabPanel;
		[SerializeField] private UIPanel m_CoverBottomBarPanel;
		[SerializeField] private UIPanel m_DynamicUIBarPanel;
		[SerializeField] private AnimationClip m_AddFreeSpinAppearAnimationClip;
		[SerializeField] private AnimationClip m_AddFreeSpinEffectAnimationClip;
		#endregion
		/// <summary>
		/// Seconds between coin launches; n coins finish launching after (n-1)*0.1 s, so the last
		/// one lands at about (n-1)*0.1 + duration.
		/// </summary>
		private float m_fCoinCreatGapTime = 0.1f;
        /// <summary>
        /// Set by the first coin arrival, and its twin below by the first free-spin arrival, so
        /// each collect effect spawns once per round; only Reset clears them.
        /// </summary>
        private bool m_bPlayCoinParticle = false;
        private bool m_bPlayAddFreeSpinParticle = false;

        private void Awake()
        {
			// Subscribes to a static event; the matching removal in OnDestroy stops the static
			// delegate from calling Init on a destroyed component.
			MainGameHostEx.s_Init += Init;
		}

        private void OnDestroy()
        {
			MainGameHostEx.s_Init -= Init;
		}

        private void Init()
        {
			// A depth of 0 is treated as not set, so the cover panel falls back to one above the
			// dynamic UI bar; otherwise it sits one above the given bottom depth.
			if(SlotGameDataEx.s_iBottomPanelDepth != 0)
            {
				m_CoverBottomBarPanel.depth = SlotGameDataEx.s_iBottomPanelDepth + 1;
			}
			else
			{
				m_CoverBottomBarPanel.depth = m_DynamicUIBarPanel.depth + 1;
			}
        }

		public void CreatSyceeAnima(Vector3 _PosV3)
        {
			Transform l_SyceeAnimaTform = m_SpawnPool.Spawn(m_SyceeAnimaPrefabTform, m_AnimaPrefabPanel.transform);
			l_SyceeAnimaTform.localScale = Vector3.one;
			l_SyceeAnimaTform.position = _PosV3;
		}

		public void CreatCoinMoveToTarget(Vector3 _FromV3, Vector3 _ToV3, float _fDurationTime, int _iCoinAmount)
        {
			StartCoroutine(CreatCoinMoveToTarget_Sub(_FromV3, _ToV3, _fDurationTime, _iCoinAmount));
		}

		private IEnumerator CreatCoinMoveToTarget_Sub(Vector3 _FromV3, Vector3 _ToV3, float _fDurationTime, int _iCoinAmount)
		{
			// A coin particle shows at the start point once per call, before any coin moves; with
			// _iCoinAmount 0 only this particle appears.
			Transform _CoinParticleTform = m_SpawnPool.Spawn(m_CoinParticlePrefabTform, m_CoverBottomBarPanel.transform);
			_CoinParticleTform.localScale = Vector3.one;
			_CoinParticleTform.position = _FromV3;
			for (int i = 0; i < _iCoinAmount; i++)
            {
				Transform _CoinAnimaTform = m_SpawnPool.Spawn(m_CoinAnimaPrefabTform, m_CoverBottomBarPanel.transform);
				_CoinAnimaTform.localScale = Vector3.one;
				_CoinAnimaTform.position = _FromV3;
				//設定iTween的格式
				Hashtable _ITweenArgs = new Hashtable();
				_ITweenArgs.Add("easeType", iTween.EaseType.easeInBack);
				_ITweenArgs.Add("time", _fDurationTime);
				Vector3[] _MovePath = new Vector3[3];
				_MovePath[0] = _FromV3;
				// The middle waypoint is the midpoint lowered 0.1 units, so each coin bows
				// slightly downward; with easeInBack it first pulls back before speeding toward
				// _ToV3.
				_MovePath[1] = (_FromV3 + _ToV3) / 2 + Vector3.down * 0.1f;
				_MovePath[2] = _ToV3;
				_ITweenArgs.Add("path", _MovePath);
				//結束回呼
				_ITweenArgs.Add("oncomplete", "FlyCoinGettoTarget");
				_ITweenArgs.Add("oncompleteparams", _CoinAnimaTform);
				_ITweenArgs.Add("oncompletetarget", this.gameObject);
				iTween.MoveTo(_CoinAnimaTform.gameObject, _ITweenArgs);
				// The launches are staggered by a coroutine on this component, so deactivating it
				// stops the remaining coins from launching.
				yield return new WaitForSeconds(m_fCoinCreatGapTime);
			}
		}

		private void FlyCoinGettoTarget(object _CoinObj)
        {
			Transform l_CoinAnimaTform = _CoinObj as Transform;
			// Only the first coin to arrive after Reset spawns the collect particle, at that
			// coin's position; every coin is despawned right away.
			if(m_bPlayCoinParticle == false)
            {
				Transform l_CoinParticleTform = m_SpawnPool.Spawn(m_CoinParticlePrefabTform, m_CoverBottomBarPanel.transform);
				l_CoinParticleTform.localScale = Vector3.one;
				l_CoinParticleTform.position = l_CoinAnimaTform.position;
				m_bPlayCoinParticle = true;
			}
			m_SpawnPool.Despawn(l_CoinAnimaTform);
		}

		public void CreatAddFreeSpinAnima(Vector3 _PosV3)
        {
			Transform l_AddFreeSpinAnimaTform = m_SpawnPool.Spawn(m_AddFreeSpinAnimaPrefabTform, m_AnimaPrefabPanel.transform);
			l_AddFreeSpinAnimaTform.localScale = Vector3.one;
			l_AddFreeSpinAnimaTform.position = _PosV3;
		}

		public void CreatAddFreeSpinEffectMoveToTarget(Vector3 _FromV3, Vector3 _ToV3, float _fDurationTime)
        {
			Transform l_AddFreeSpinEffectTform = m_SpawnPool.Spawn(m_AddFreeSpinEffectPrefabTform, m_CoverBottomBarPanel.transform);
			l_AddFreeSpinEffectTform.localScale = Vector3.one;
			l_AddFreeSpinEffectTform.position = _FromV3;
			//設定iTween的格式
			Hashtable _ITweenArgs = new Hashtable();
			_ITweenArgs.Add("easeType", iTween.EaseType.linear);
			_ITweenArgs.Add("time", _fDurationTime);
			// Twenty curve samples: t = i/19 runs from 0 to 1, so the first and last points equal
			// _FromV3 and _ToV3 exactly.
			int iMovePathPointAmount = 20;
			Vector3[] _MovePath = new Vector3[iMovePathPointAmount];
			// These points form a small loop to the lower left of the start: A is 0.3 left and 0.1
			// below, B is the From–A midpoint raised 0.1, C is 0.1 below the start, and D is the
			// C–A midpoint lowered 0.1.
			Vector3 _PointAV3 = new Vector3(_FromV3.x - 0.3f, _FromV3.y - 0.1f, _FromV3.z);
			Vector3 _PointBV3 = GetCenterPoint(_FromV3, _PointAV3) + Vector3.up * 0.1f;
			Vector3 _PointCV3 = new Vector3(_FromV3.x, _FromV3.y - 0.1f,_FromV3.z);
			Vector3 _PointDV3 = GetCenterPoint(_PointCV3,_PointAV3) + Vector3.down * 0.1f;
			// Crossing with Vector3.back turns (x, y) into (-y, x), a perpendicular to the
			// C-to-target direction. It isn't normalized, so E's sideways offset grows with the
			// distance and with half the vertical gap. Example: C (0,0) and target (2,2) give a
			// cross of (-2,2) and a scale of 1, so E = (1,1) + (-2,2) = (-1,3).
			Vector3 _PointCrossProductV3 = Vector3.Cross(_ToV3 - _PointCV3, Vector3.back);
			Vector3 _PointEV3 = GetCenterPoint(_ToV3 , _PointCV3) + _PointCrossProductV3 * Mathf.Abs( _ToV3.y - _PointCV3.y)/2;
			// The curve is pulled toward the points in this order: From, B, A, D, C, E, To. That
			// is seven points, so the curve has degree 6.
			List<Vector3> _PointList = new List<Vector3>();
			_PointList.Add(_FromV3);
			_PointList.Add(_PointBV3);
			_PointList.Add(_PointAV3);
			_PointList.Add(_PointDV3);
			_PointList.Add(_PointCV3);
			_PointList.Add(_PointEV3);
			_PointList.Add(_ToV3);
			for (int i = 0; i < iMovePathPointAmount; i++)
			{
				_MovePath[i] = RecursiveBezier(_PointList, 1.0f/(iMovePathPointAmount-1)*i);
			}
			_ITweenArgs.Add("path", _MovePath);
			//結束回呼
			_ITweenArgs.Add("oncomplete", "AddFreeSpinEffectGettoTarget");
			_ITweenArgs.Add("oncompleteparams", l_AddFreeSpinEffectTform);
			_ITweenArgs.Add("oncompletetarget", this.gameObject);
			iTween.MoveTo(l_AddFreeSpinEffectTform.gameObject, _ITweenArgs);
		}

		private void AddFreeSpinEffectGettoTarget(object _AddFreeSpinEffectObj)
		{
			Transform l_AddFreeSpinEffectTform = _AddFreeSpinEffectObj as Transform;
			// As with the coins, only the first arrival after Reset spawns the collect effect; the
			// moving effect is despawned half a second later.
			if (m_bPlayAddFreeSpinParticle == false)
			{
				Transform l_AddFreeSpinCollectEffectTform = m_SpawnPool.Spawn(m_AddFreeSpinCollectEffectPrefabTform, m_CoverBottomBarPanel.transform);
				l_AddFreeSpinCollectEffectTform.localScale = Vector3.one;
				l_AddFreeSpinCollectEffectTform.position = l_AddFreeSpinEffectTform.position;
				m_bPlayAddFreeSpinParticle = true;
			}
			StartCoroutine(DelayDeSpawn(l_AddFreeSpinEffectTform));
		}

		//計算中點
		public Vector3 GetCenterPoint(Vector3 _AV3, Vector3 _BV3)
        {
			// Equals (A + B) / 2.
			return 0.5f * (_BV3 - _AV3) + _AV3;
		}

		//公式
		public Vector3 RecursiveBezier(List<Vector3> _Points, float t)
		{
			// Only x and y are summed, so every returned point has z = 0 whatever the inputs' z.
			Vector3 _TargetV3 = Vector3.zero;

			// Sums each point weighted by its Bernstein basis B(i, n, t) with n = count - 1; the
			// weights add to 1, so t = 0 gives the first point and t = 1 the last.
			for (int i = 0, n = _Points.Count - 1; i <= n; ++i)
			{
				//调用伯恩斯坦基函数
				float _fCalPointPercent = (float)this.Bernstein(i, n, t);
				//由Vector3公式 _TargetV3 = p[0].x*a1+p[1].x*a2+p[2].x*a3+...
				_TargetV3.x += _Points[i].x * _fCalPointPercent;
				_TargetV3.y += _Points[i].y * _fCalPointPercent;
			}
			return _TargetV3;
		}

		//Bernstein 基函數 Bi, n ( u )
		private double Bernstein(int i, int n, float t)//{(n!/i!(n-i)!}t^i (1-t) ^ (n-i)
		{
			// Example: i = 2, n = 6, t = 0.5 gives 15 * 0.25 * 0.0625 ≈ 0.234.
			return this.BinomialCoefficient(n, i) * System.Math.Pow(t, i) * System.Math.Pow(1 - t, n - i);
		}

		//二項式係數 {(n!/i!(n-i)!)}
		private long BinomialCoefficient(int n, int k)
		{
			if (k < 0 || k > n) return 0L;  //超出範圍
			if (k == 0 || k == n) return 1L;//制定規則
			// Uses the symmetry C(n,k) = C(n,n-k) to shorten the loop.
			k = System.Math.Min(k, n - k);
			long c = 1L;
			for (int i = 0; i < k; ++i)
			{
				// Multiplying before dividing keeps c whole, because after step i it equals C(n,
				// i+1). Example: n = 6, k = 2 gives c = 6, then 6*5/2 = 15.
				c = c * (n - i) / (i + 1);
			}
			return c;
		}

		private IEnumerator DelayDeSpawn(Transform _AddFreeSpinEffectTform)
        {
			yield return new WaitForSeconds(0.5f);
			m_SpawnPool.Despawn(_AddFreeSpinEffectTform);
		}

		/// <summary>
		/// Callers can use these clip lengths to wait for the animations.
		/// </summary>
		public float GetAddFreeSpinAppearAnimationLength()
        {
			return m_AddFreeSpinAppearAnimationClip.length;
		}

		public float GetAddFreeSpinEffectAnimationLength()
		{
			return m_AddFreeSpinEffectAnimationClip.length;
		}

		public void Reset()
		{
			// Clears both once-per-round flags and returns every spawned instance to the pool.
			m_bPlayCoinParticle = false;
			m_bPlayAddFreeSpinParticle = false;
			m_SpawnPool.DespawnAll();
		}
	}
}
