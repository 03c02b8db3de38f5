/*
 * Declares an empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
namespace QUAVATO
{
    using UnityEngine;

    public class G77_Test : MonoBehaviour
    {
        #region === Private Var ===
        #endregion === Private Var ===

        #region === Private Function ===
        #endregion === Private Function ===

        #region === Public Function ===
        #endregion === Public Function ===
    }
}
