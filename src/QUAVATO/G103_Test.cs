/*
 * Declares an empty MonoBehaviour with no members or behavior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QUAVATO
{
    public class G103_Test : MonoBehaviour
    {
	}
}
