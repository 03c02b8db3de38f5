// Stand-in for the Unity engine (RectTransformUtility): screen points through the camera's plain mapping.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>With no camera (an overlay canvas) world x/y are screen pixels already.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}
