using UnityEngine;

/// <summary>
/// Singleton access to a component that lives in the scene: Instance is the scene's object of that
/// type (null when the scene holds none).
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance = null;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            return s_Instance;
        }
    }
}
