using UnityEngine;

namespace JallaNia
{
    /// <summary>The system message panel's handler of request messages; SystemMsgManager holds it.</summary>
    public class RequestMsgHandler : MonoBehaviour
    {
    }
}
