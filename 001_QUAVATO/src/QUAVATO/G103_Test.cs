using UnityEngine;
using UnityEngine.SceneManagement;
using GameSystem;

namespace QUAVATO
{
    /// <summary>
    /// Empty MonoBehaviour with no members.
    /// </summary>
    public class G103_Test : MonoBehaviour
    {
	}
}
