/*
 * Rescales every particle system under this object by a parent's uniform scale. Awake records each
 * system's transform with its original local scale once. Start multiplies each recorded scale by
 * the x scale of the canvas, or of the game-object root when no canvas is set. The rescale runs
 * only at Start, and OnDestroy drops the records.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO {

    public class ParticleScaler : MonoBehaviour {

        [SerializeField]
        private RectTransform m_Canvas;

        [SerializeField]
        private Transform m_GameObjectRoot;

        List<ScaleData> m_List;

        protected void Awake() {
            if (m_List == null) {
                m_List = new List<ScaleData>();


                // Passing true also collects systems on inactive children.
                ParticleSystem[] pAry = transform.GetComponentsInChildren<ParticleSystem>(true);
                for (int i = 0; i < pAry.Length; i++) {
                    m_List.Add(new ScaleData(pAry[i].transform, pAry[i].transform.localScale));
                }
            }
        }

        protected void Start() {
            Resize();
        }

        protected void OnDestroy() {
            m_List.Clear();
            m_List = null;
        }

        void Resize() {
            for (int i = 0; i < m_List.Count; i++) {
                ScaleData t = m_List[i];
                if (m_Canvas != null) {
                    // Only the x component is used, so a begin scale of (1,2,1) with canvas x 0.5
                    // gives (0.5,1,0.5).
                    t.TargetTrans.localScale = t.BeginScale * m_Canvas.localScale.x;
                }
                else if (m_GameObjectRoot != null) {
                    t.TargetTrans.localScale = t.BeginScale * m_GameObjectRoot.localScale.x;
                }
            }
        }


        class ScaleData {
            public Transform TargetTrans;
            public Vector3 BeginScale = Vector3.one;

            public ScaleData(Transform t, Vector3 s) {
                TargetTrans = t;
                BeginScale = s;
            }
        }
    }
}
