/*
 * Spawns pooled effects for a fever round: a blurred golden fish that flies along a curve to the
 * fish tank line, a ripple where it lands, and a collect effect on a wheel symbol that becomes the
 * golden fish symbol. Start spawns one fish off-screen and, after the frame ends, despawns
 * everything in the pool. CreatBlurGoldenFishMoveToTarget starts an iTween path and returns its
 * duration. When that path finishes, iTween calls BlurGoldenFishGettoTarget by name, which swaps
 * the fish for a ripple that DelayReceive removes later. CollectGoldenFish runs separately, as a
 * coroutine on the symbol.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{

    public class G99_FeverGamePrefabCreator : MonoBehaviour
    {
        [SerializeField] private SpawnPool m_SpawnPool;
        [SerializeField] private UIPanel m_AnimaPrefabPanel;
        [SerializeField] private Transform m_BlurGoldenFishPrefabTform;
        [SerializeField] private Transform m_RippleEffectTform;
        [SerializeField] private Transform m_CollectGoldenFishEffect;
        [SerializeField] private Transform m_WheelBlockTopAlignPointTform;
        [SerializeField] private Transform m_FishTankHorizontalLineTform;
        [SerializeField] private WheelBlockControllerEx m_FishTankWheelBlockControllerEx;
        [SerializeField] private Transform m_Start;

        /// <summary>
        /// These readonly values are fixed in code. Unity does not serialize readonly fields, so
        /// the Inspector cannot change them.
        /// </summary>
        public readonly float m_fBlurGoldenFishMoveTime = 0.5f;
        public readonly float m_fRippleEffectTime = 0.7f;
        public readonly float m_fCollectGoldenFishEffectTime = 0.7f;

        private readonly int m_iGoldenFishSymbolId = 5;

        private readonly float m_GoldenFishMoveBaseTime = 0.5f;
        /// <summary>
        /// These are public and not readonly, so Unity serializes them and Inspector values can
        /// replace the defaults. They lengthen or shorten the flight depending on horizontal
        /// distance.
        /// </summary>
        public float m_fFixAddTime = 0.1f;
        public float m_fFixDecTime = -0.1f;


        private void Start ()
        {
            var _ThemeObj = m_SpawnPool.Spawn(m_BlurGoldenFishPrefabTform, m_AnimaPrefabPanel.transform);
            _ThemeObj.localScale = Vector3.one;
            // This parks the spawned fish far from the visible area until DelayDespawnAll returns
            // it to the pool.
            _ThemeObj.position = new Vector3(100, 100, 100);

            StartCoroutine(DelayDespawnAll());
        }

        //把預設就存在的物件 給Spawned 給管理
        private IEnumerator DelayDespawnAll()
        {
            yield return new WaitForEndOfFrame();
            m_SpawnPool.DespawnAll();
        }


        /// <summary>
        /// The returned value is the flight duration, so callers can wait until the fish lands. The
        /// landing itself happens later, in BlurGoldenFishGettoTarget.
        /// </summary>
        public float CreatBlurGoldenFishMoveToTarget(Vector3 _FromV3)
        {

            var _BlurGoldenFishPrefabTform = m_SpawnPool.Spawn(m_BlurGoldenFishPrefabTform, m_AnimaPrefabPanel.transform);
            _BlurGoldenFishPrefabTform.localScale = Vector3.one;
            _BlurGoldenFishPrefabTform.position = _FromV3;


            Hashtable _MovehashTable = new Hashtable();
            float _RealMoveTime = 0.0f;


            _MovehashTable.Add("easeType", iTween.EaseType.linear);


            int _BezierSectionCount = 3;
            var _PointV3 = new Vector3[_BezierSectionCount];
            List<Vector3> _PointList = new List<Vector3>();

            // Four control points rise from the start to the top-align height, cross over above
            // the tank line and drop onto it. The two middle points use z 0, while the endpoints
            // keep their own z.
            _PointList.Add(_FromV3);
            var _CenterPointV3 = GetCenterPoint(_FromV3, m_FishTankHorizontalLineTform.position);
            _PointList.Add(new Vector3(_CenterPointV3.x, m_WheelBlockTopAlignPointTform.position.y, 0.0f));
            _PointList.Add(new Vector3(m_FishTankHorizontalLineTform.position.x, m_WheelBlockTopAlignPointTform.position.y, 0.0f));
            _PointList.Add(m_FishTankHorizontalLineTform.position);


            for (int k = 0; k < _BezierSectionCount; k++)
            {
                // With three sections, the step is 1/(3-1) = 0.5, so the curve is sampled at t =
                // 0, 0.5 and 1 through SlotBaseFunc.RecursiveBezier.
                _PointV3[k] = SlotBaseFunc.RecursiveBezier(_PointList, (1.0f / (_BezierSectionCount - 1)) * k);
                if (k != 0)
                {
                    _RealMoveTime += Vector3.Distance(
                        _PointV3[k - 1], _PointV3[k]);
                }

            }


            var _Offset = Mathf.Abs(_FromV3.x - m_FishTankHorizontalLineTform.position.x);
            var _TimeOffset = 0.0f;

            // For example, a start 2.0 units to the side gives 0.5 + 0.1 = 0.6 s, and 1.0 unit
            // gives 0.5 - 0.1 = 0.4 s.
            if (_Offset >= 1.4f)
            {
                _TimeOffset = m_fFixAddTime;
            }
            else if (_Offset < 1.4f)
            {
                _TimeOffset = m_fFixDecTime;
            }


            _MovehashTable.Add("time", m_GoldenFishMoveBaseTime + _TimeOffset);
            _MovehashTable.Add("path", _PointV3);

            _MovehashTable.Add("ignoretimescale", false);
            // iTween finds this callback by its name string, so renaming BlurGoldenFishGettoTarget
            // breaks the landing. The target and params route the call to this object with the
            // fish Transform.
            _MovehashTable.Add("oncomplete", "BlurGoldenFishGettoTarget");
            _MovehashTable.Add("oncompleteparams", _BlurGoldenFishPrefabTform);

            _MovehashTable.Add("oncompletetarget", this.gameObject);


            iTween.MoveTo(_BlurGoldenFishPrefabTform.gameObject, _MovehashTable);

            return m_GoldenFishMoveBaseTime + _TimeOffset;
        }

        private void BlurGoldenFishGettoTarget(System.Object _BlurGoldenFishPrefabObj)
        {
            // The parameter is the Transform passed as oncompleteparams, so the cast matches what
            // CreatBlurGoldenFishMoveToTarget sent.
            var _BlurGoldenFishPrefab = ((Transform)_BlurGoldenFishPrefabObj);

            Transform _tform = m_SpawnPool.Spawn(m_RippleEffectTform, m_AnimaPrefabPanel.transform);
            _tform.localScale = Vector3.one;
            // The ripple position is read from the fish before the fish goes back to the pool.
            _tform.position = _BlurGoldenFishPrefab.transform.position;


            m_SpawnPool.Despawn(_BlurGoldenFishPrefab);

            StartCoroutine(DelayReceive(_tform));
        }

        private IEnumerator DelayReceive(Transform _RippleEffectTform)
        {
            SlotAudioManager.Instance.PlayOnce("golden_wild_water", null, true);
            yield return new WaitForSeconds(m_fRippleEffectTime);
            m_SpawnPool.Despawn(_RippleEffectTform);
        }


        /// <summary>
        /// This returns the midpoint A + (B - A) / 2. For example, (0,0,0) and (2,4,0) give
        /// (1,2,0).
        /// </summary>
        private Vector3 GetCenterPoint(Vector3 _AV3, Vector3 _BV3)
        {
            Vector3 _Dis = _BV3 - _AV3;
            Vector3 _HalfDis = 0.5f * _Dis;
            return _HalfDis + _AV3;
        }


        public void CollectGoldenFish(int _iWheelIndex, int _iSortIndex)
        {
            StartCoroutine(CollectGoldenFish_Sub(_iWheelIndex, _iSortIndex));
        }

        private IEnumerator CollectGoldenFish_Sub(int _iWheelIndex, int _iSortIndex)
        {
            var _SymbolEx = m_FishTankWheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, _iSortIndex);
            // Scale zero hides the symbol until the tween below grows it back.
            _SymbolEx.transform.localScale = Vector3.zero;

            yield return new WaitForEndOfFrame();
            var _CollectGoldenFishEffect = m_SpawnPool.Spawn(m_CollectGoldenFishEffect, m_AnimaPrefabPanel.transform);
            _CollectGoldenFishEffect.localScale = Vector3.one;
            _CollectGoldenFishEffect.position = _SymbolEx.transform.position;
            // The scale tweens from 0 to 1 over 0.3 s. The symbol changes to the golden fish in
            // the same frame, while it is still almost invisible.
            DOVirtual.Float(0, 1.0f, 0.3f, (float _Value) =>
            {
                _SymbolEx.transform.localScale = new Vector3(_Value, _Value, _Value);
            });

            var _SymbolExInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iGoldenFishSymbolId, 0);
            _SymbolEx.ChangeSymbol(_SymbolExInfo);

            // The effect stays for m_fCollectGoldenFishEffectTime and is then returned to the
            // pool. The symbol keeps its new look.
            yield return new WaitForSeconds(m_fCollectGoldenFishEffectTime);
            m_SpawnPool.Despawn(_CollectGoldenFishEffect);
        }

    }
}
