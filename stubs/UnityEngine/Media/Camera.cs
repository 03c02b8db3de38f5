// Stand-in for the Unity engine (Camera): keeps its settings; points map with a plain orthographic
// projection (camera position at the screen centre, orthographicSize = half the screen height in units).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        float? m_Aspect;

        static Camera() { EngineHost.Resetting += () => all.Clear(); }

        public Camera() { all.Add(this); }

        /// <summary>The first live, enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c == null);
                return all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get { return m_Aspect ?? (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f); } set { m_Aspect = value; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfH = Screen.height / 2f, halfW = Screen.width / 2f;
            return new Vector3((position.x - p.x) / (orthographicSize * aspect) * halfW + halfW,
                               (position.y - p.y) / orthographicSize * halfH + halfH,
                               position.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfH = Screen.height / 2f, halfW = Screen.width / 2f;
            return new Vector3(p.x + (position.x - halfW) / halfW * orthographicSize * aspect,
                               p.y + (position.y - halfH) / halfH * orthographicSize,
                               p.z + position.z);
        }
    }
}
