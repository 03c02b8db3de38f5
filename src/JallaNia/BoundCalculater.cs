/*
 * Works out the part of the world the main orthographic camera shows, as Bounds, and a scale
 * against widths of 1136 and heights of 640 units, for other code to read through static members.
 * A single instance, created on demand by Instance, computes these in Awake and again on every
 * scene load through SceneManager.sceneLoaded. Static helpers test or clamp positions against the
 * view, either in full 3D or in x and y only.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JallaNia
{
    public class BoundCalculater : MonoBehaviour
    {
        /// <summary>
        /// 單例模式 (?
        /// </summary>
        static BoundCalculater m_Instance = null;
        /// <summary>
        /// Every static accessor goes through this, so reading any of them first creates the
        /// manager if none exists, and Awake then computes the bounds at once.
        /// </summary>
        public static BoundCalculater Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject go = new GameObject();
                    m_Instance = go.AddComponent<BoundCalculater>();
                }
                return m_Instance;
            }
            private set { m_Instance = value; }
        }

        public static Bounds WorldBounds
        {
            get { return Instance.m_Bounds; }
        }

        public static Bounds UIBounds
        {
            get { return Instance.m_UIBounds; }
        }

        public static Vector2 WorldScale
        {
            get { return Instance.m_ScaleValue; }
        }

        public static float UIScale
        {
            get { return Instance.m_UIScaleValue; }
        }

        /// <summary>
        /// Uses full 3D Bounds, so z must also lie within the far-clip-deep box centred on the
        /// camera; Contains2D ignores z.
        /// </summary>
        public static bool Contains(Vector3 Pos)
        {
            return WorldBounds.Contains(Pos);
        }

        public static bool Intersects(Bounds Target)
        {
            return WorldBounds.Intersects(Target);
        }

        /// <summary>
        /// Clamps x and y into the target's rectangle; z is not used. Example: with x running from
        /// -568 to 568, an x of 600 becomes 568.
        /// </summary>
        public static Vector2 Back2D(Bounds Target, Vector2 Pos)
        {
            if (Pos.x > Target.max.x)
            {
                Pos.x = Target.max.x;
            }

            if (Pos.x < Target.min.x)
            {
                Pos.x = Target.min.x;
            }

            if (Pos.y > Target.max.y)
            {
                Pos.y = Target.max.y;
            }

            if (Pos.y < Target.min.y)
            {
                Pos.y = Target.min.y;
            }
            return Pos;
        }

        public static bool Contains2D(Vector2 Pos)
        {
            return Contains2D(WorldBounds, Pos);
        }

        /// <summary>
        /// Edges count as inside, since only values strictly beyond min or max fail.
        /// </summary>
        public static bool Contains2D(Bounds Target, Vector2 Pos)
        {
            if (Pos.x > Target.max.x)
            {
                return false;
            }

            if (Pos.x < Target.min.x)
            {
                return false;
            }

            if (Pos.y > Target.max.y)
            {
                return false;
            }

            if (Pos.y < Target.min.y)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 一開始執行
        /// </summary>
        void Awake()
        {
            if (m_Instance != null && m_Instance != this)
            {
                GameObject.Destroy(this.gameObject);
                return; //只能有一個SrcMgr
            }
            m_Instance = this;

            // Paired with the removal in OnDestroy, so the static event does not keep calling a
            // destroyed instance.
            SceneManager.sceneLoaded += OnLevelFinishedLoading;

            this.gameObject.name = this.GetType().Name;
            this.CalculateViewBound();
        }

        /// <summary>
        /// void OnDestroy
        /// </summary>
        void OnDestroy()
        {
            if (m_Instance == this)
            {
                m_Instance = null;
            }

            //注銷事件
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;

        }

        /// <summary>
        /// Height is twice orthographicSize and width is height times aspect, centred on the
        /// camera, with farClipPlane as the depth. Example: orthographicSize 320 and aspect 1.775
        /// give 1136 by 640. A null camera logs an error and returns an empty Bounds at the origin.
        /// </summary>
        public static Bounds CalculateViewBound(Camera Cam)
        {
            if (Cam == null)
            {
                Debug.LogError("BoundCalculater CalculateBound Camera is null!");
                return new Bounds();
            }

            float _OrthographicSizeHeight = Cam.orthographicSize * 2;
            float _OrthographicSizeWidth = _OrthographicSizeHeight * Cam.aspect;
            Vector3 _Size = new Vector3(_OrthographicSizeWidth, _OrthographicSizeHeight, Cam.farClipPlane);
            Vector3 _Pos = Cam.transform.position;

            Bounds _NewBound = new Bounds(_Pos, _Size);
            return _NewBound;
        }

        void CalculateViewBound()
        {
            // A cached camera destroyed with its scene compares equal to null in Unity, so the
            // main camera is looked up again after a scene load.
            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }

            if (m_MainCamera == null)
            {
                // Without a camera the previous values stay, which at first are the 1136 by 640
                // defaults with scale 1.
                return;
            }

            float _OrthographicSizeHeight = m_MainCamera.orthographicSize * 2;
            float _OrthographicSizeWidth = _OrthographicSizeHeight * m_MainCamera.aspect;
            Vector3 _Size = new Vector3(_OrthographicSizeWidth, _OrthographicSizeHeight, m_MainCamera.farClipPlane);
            Vector3 _Pos = m_MainCamera.transform.position;

            m_Bounds = new Bounds(_Pos, _Size);
            // Built from the same camera by the static overload, so it equals m_Bounds.
            m_UIBounds = CalculateViewBound(m_MainCamera);
            // 計算出比例
            m_ScaleValue = new Vector2(_OrthographicSizeWidth / 1136f, _OrthographicSizeHeight / 640f);
            // Example: orthographicSize 5 and aspect 16:9 give height 10 and width about 17.78, so
            // the scale is about (0.0157, 0.0156); the UI scale uses the width ratio only.
            m_UIScaleValue = _OrthographicSizeWidth / 1136f;
        }

        Camera m_MainCamera;

        Bounds m_Bounds = new Bounds(Vector3.zero, new Vector3(1136f, 640f, 1000f));

        Vector2 m_ScaleValue = new Vector2(1f, 1f);

        Bounds m_UIBounds = new Bounds(Vector3.zero, new Vector3(1136f, 640f, 1000f));

        float m_UIScaleValue = 1f;


        void OnLevelFinishedLoading(Scene _scene, LoadSceneMode mode)
        {
            this.CalculateViewBound();
        }

        public static int Height
        {
            get
            {
                // Rounded up to whole units.
                return Mathf.CeilToInt(Instance.m_Bounds.size.y);
            }
        }

        public static int Width
        {
            get
            {
                return Mathf.CeilToInt(Instance.m_Bounds.size.x);
            }
        }


        bool b_IsPK;

        public static void IsPKStatus()
        {
            Instance.b_IsPK = true;
        }
    }
}
