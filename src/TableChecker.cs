/*
 * Declares a Unity MonoBehaviour component with an empty Awake callback.
 */
using UnityEngine;

public class TableChecker : MonoBehaviour
{
    void Awake()
    {
    }
}
