/*
 * Declares an empty MonoBehaviour that has only an explicit parameterless constructor.
 */
using UnityEngine;

public class NetBase : MonoBehaviour
{
    public NetBase()
    {
    }
}
