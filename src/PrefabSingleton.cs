using UnityEngine;

/// <summary>
/// Singleton of a component that comes from a prefab: Instance is the object in the scene, or else
/// a copy of the prefab Resources/&lt;type name&gt; (given the component when it lacks it), kept across scenes.
/// Null when neither exists.
/// </summary>
public class PrefabSingleton<T> : MonoBehaviour where T : MonoBehaviour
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
            if (s_Instance == null)
            {
                GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
                if (prefab == null)
                {
                    Debug.LogError("PrefabSingleton: no prefab Resources/" + typeof(T).Name);
                    return null;
                }
                if (prefab.GetComponent<T>() == null)
                {
                    prefab.AddComponent<T>();
                }
                GameObject go = Instantiate(prefab);
                DontDestroyOnLoad(go);
                s_Instance = go.GetComponent<T>();
            }
            return s_Instance;
        }
    }
}
