using System;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The fish table's pointer input: raises the button events when the left or right mouse button
    /// goes down and, one frame later, up (each press is taken as a click), tells whether the left
    /// button is pressed and where the pointer is (in world coordinates of the main camera).
    /// </summary>
    public class InputController : MonoBehaviour
    {
        public static InputController Instance { get; private set; }

        public event Action MouseLeftBtnDown;
        public event Action MouseLeftBtnUp;
        public event Action MouseRightBtnDown;
        public event Action MouseRightBtnUp;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        bool m_LeftDown;
        bool m_RightDown;

        void Update()
        {
            Raise(m_LeftDown, MouseLeftBtnUp);
            Raise(m_RightDown, MouseRightBtnUp);
            m_LeftDown = Input.GetMouseButtonDown(0);
            m_RightDown = Input.GetMouseButtonDown(1);
            Raise(m_LeftDown, MouseLeftBtnDown);
            Raise(m_RightDown, MouseRightBtnDown);
        }

        static void Raise(bool happened, Action handler)
        {
            if (happened && handler != null)
            {
                handler();
            }
        }

        public bool GetMouseLeftBtnPress()
        {
            return m_LeftDown;
        }

        public Vector2 GetMousePos()
        {
            Camera camera = Camera.main;
            return camera != null ? (Vector2)camera.ScreenToWorldPoint(Input.mousePosition) : (Vector2)Input.mousePosition;
        }
    }
}
