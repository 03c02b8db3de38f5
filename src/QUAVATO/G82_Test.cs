/*
 * Component with no members; attaching it adds no behaviour.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G82_Test : MonoBehaviour
    {
    }
}
