/*
 * Stretches and rotates a lightning sprite so it spans two points. PlayThunder with positions sets
 * the angle and the Y scale, and PlayThunder with objects stores both ends. When tracing is on,
 * Update recomputes the line each frame until either end is gone or inactive; the line then hides
 * itself, and Update stops tracing it.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnitySteer2D.Behaviors;
using UnityEngine;
using ValriZo;

namespace JallaNia
{
    public class ThunderLine : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_ThunderLine;

        /// <summary>
        /// Length of the sprite along its own Y axis at scale 1; when left at 0, Init reads it from
        /// the sprite bounds.
        /// </summary>
        [SerializeField]
        private float m_Lenth;

        [System.NonSerialized]
        public float RotateValue;

        public bool m_bTrace;

        public GameObject FromObj;

        public GameObject ToObj;

        void Awake()
        {
            Init();
        }

        private void Update()
        {
            if (IsActive())
            {
                TraceThunder();
            }
        }

        private void Init()
        {
            if (m_ThunderLine == null)
            {
                // With no line object set, this component's own object is the line.
                m_ThunderLine = this.gameObject;
            }

            if (m_Lenth == 0)
            {
                SpriteRenderer Render = m_ThunderLine.GetComponent<SpriteRenderer>();
                if (Render != null)
                {
                    if (Render.sprite != null)
                    {
                        m_Lenth = Render.sprite.bounds.size.y;
                    }
                    else
                    {
                        Debug.LogWarning("Thunder Line don't have deafault sprite!.");
                    }
                }
                else
                {
                    Debug.LogWarning("Thunder Line don't have SpriteRenderer.");
                }
            }
        }

        public void SetActive(bool IsActive)
        {
            if (m_ThunderLine)
            {
                m_ThunderLine.SetActive(IsActive);
            }
        }

        public bool IsActive()
        {
            if (m_ThunderLine)
            {
                return m_ThunderLine.activeInHierarchy;
            }
            return false;
        }

        public void PlayThunder(Vector3 StartPos, Vector3 Target)
        {
            Init();

            Vector2 dir = new Vector2(Target.x - StartPos.x, Target.y - StartPos.y);
            // The angle is taken from the exact components with Atan2. The sprite points along +Y.
            RotateValue = Mathf.Atan2(-1 * dir.x, dir.y) * Mathf.Rad2Deg;
            // A target 300 units away with a sprite length of 100 gives a Y scale of 3; position
            // is not changed here. If m_Lenth stayed 0, the rate is infinite.
            float Lenth = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
            float Rate = Lenth / m_Lenth;
            // For a target straight to the right, dir (1, 0) gives Atan2(-1, 0) = -90 degrees,
            // which turns the sprite's +Y to point along +X.
            m_ThunderLine.transform.rotation = Quaternion.Euler(0, 0, RotateValue);
            m_ThunderLine.transform.localScale = new Vector3(1, Rate, 1);
        }

        public void PlayThunder(GameObject From, GameObject To, bool Trace = false)
        {
            FromObj = From;
            ToObj = To;
            m_bTrace = Trace;
            TraceThunder();
        }

        private void TraceThunder()
        {
            // Without tracing, the object overload only stores the two ends and draws nothing.
            if (!m_bTrace)
                return;

            if (FromObj == null || FromObj.activeInHierarchy == false)
            {
                SetActive(false);
                return;
            }

            if (ToObj == null || ToObj.activeInHierarchy == false)
            {
                SetActive(false);
                return;
            }

            PlayThunder(FromObj.transform.position, ToObj.transform.position);
        }
    }
}
