/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace QUAVATO
{
    public class FakePlatformGUIBtn : MonoBehaviour
    {
    }
}
