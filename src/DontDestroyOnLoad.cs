/*
 * Marks its GameObject in Start so that later scene loads do not destroy it.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
    }
}
