/*
 * Plays collect visuals on a canvas: a pooled end effect spawned at a given position, and two
 * reusable move effects. Each move effect flies along a curved path for 0.3 seconds and is hidden
 * 0.6 seconds after it starts. Each move method cancels its own pending hide before restarting, so
 * a repeated call keeps the effect visible for a full 0.6 seconds from the new start.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO {
    public class G95_CollectEffectCtrl : MonoBehaviour {
        [SerializeField]
        private PathologicalGames.SpawnPool m_Pool = null;
        [SerializeField]
        private GameObject m_BeforeDownBarCanvas = null;
        [SerializeField]
        private GameObject m_CollectEndEffectPrefabs = null;
        [SerializeField]
        private GameObject m_FreeSpinCollectMoveEffect = null;
        [SerializeField]
        private GameObject m_FeaturePointsCollectMoveEffect = null;

        public void ShowCollectEndEffect(Vector3 Pos) {
            Transform tObj = m_Pool.Spawn(m_CollectEndEffectPrefabs.transform, m_BeforeDownBarCanvas.transform);
            tObj.transform.position = Pos;
            tObj.GetComponent<AutoDespawnObj>().SetPool(m_Pool);
        }

        const string c_TweenFreeSpinUpKey = "G95ProcessTween";

        public void ShowFreeSpinUpMoveEffect(Vector3 StartPos, Vector3 EndPos, TweenCallback OnComplete) {
            CancelInvoke("HideFreeSpinUpEffect");
            m_FeaturePointsCollectMoveEffect.SetActive(false);

            float Dist = EndPos.y - StartPos.y;
            // The curve's control point sits 50 units to the right of the end and 60% of the
            // vertical way from start to end. For a start y of 100 and an end y of 600, it lies at
            // y 400.
            float MidY = StartPos.y + Dist * 0.6f;
            Vector3 MidPos = new Vector3(EndPos.x + 50, MidY);

            m_FreeSpinCollectMoveEffect.transform.position = StartPos;
            m_FreeSpinCollectMoveEffect.gameObject.SetActive(true);
            // The tween drives t from 0 to 1 over 0.3 seconds, and the caller's callback runs when
            // the path is done.
            DOVirtual.Float(0.0f, 1.0f, 0.3f, (float t) => {
                m_FreeSpinCollectMoveEffect.transform.position = SlotBaseFunc.SquareBezier(t, StartPos, MidPos, EndPos);
            }).OnComplete(OnComplete).SetId(c_TweenFreeSpinUpKey);
            // Hiding at 0.6 seconds leaves the effect resting at the end for about 0.3 seconds
            // after its flight.
            Invoke("HideFreeSpinUpEffect", 0.6f);
        }

        const string c_TweenCollectKey = "G95ProcessTween";

        public void ShowCollectEffect(Vector3 StartPos, Vector3 EndPos, TweenCallback OnComplete) {
            CancelInvoke("HideFeaturePointsEffect");
            m_FeaturePointsCollectMoveEffect.SetActive(false);

            // Here the control point's y is a quarter above the end y, independent of the start;
            // an end y of 400 gives 500.
            float MidY = EndPos.y * 1.25f;
            Vector3 MidPos = new Vector3(EndPos.x + 50, MidY);

            m_FeaturePointsCollectMoveEffect.transform.position = StartPos;
            m_FeaturePointsCollectMoveEffect.SetActive(true);
            DOVirtual.Float(0.0f, 1.0f, 0.3f, (float t) => {
                m_FeaturePointsCollectMoveEffect.transform.position = SlotBaseFunc.SquareBezier(t, StartPos, MidPos, EndPos);
            }).OnComplete(OnComplete).SetId(c_TweenCollectKey);
            Invoke("HideFeaturePointsEffect", 0.6f);
        }

        void HideFeaturePointsEffect() {
            m_FeaturePointsCollectMoveEffect.SetActive(false);
        }

        void HideFreeSpinUpEffect() {
            m_FreeSpinCollectMoveEffect.SetActive(false);
        }
    }
}
