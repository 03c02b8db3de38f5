using System;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The fish table's pointer input: raises the button events each frame the left or right mouse
    /// button goes down or up, and tells whether the left button is held and where the pointer is
    /// (in world coordinates of the main camera).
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

        void Update()
        {
            Raise(Input.GetMouseButtonDown(0), MouseLeftBtnDown);
            Raise(Input.GetMouseButtonUp(0), MouseLeftBtnUp);
            Raise(Input.GetMouseButtonDown(1), MouseRightBtnDown);
            Raise(Input.GetMouseButtonUp(1), MouseRightBtnUp);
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
            return Input.GetMouseButton(0);
        }

        public Vector2 GetMousePos()
        {
            Camera camera = Camera.main;
            return camera != null ? (Vector2)camera.ScreenToWorldPoint(Input.mousePosition) : (Vector2)Input.mousePosition;
        }
    }
}
