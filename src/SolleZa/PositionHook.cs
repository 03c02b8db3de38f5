using UnityEngine;

namespace SolleZa
{
    /// <summary>Anchor points a bar offers to the event icons placed on it, by index.</summary>
    public class PositionHook : MonoBehaviour
    {
        [SerializeField] private Transform[] m_Hooks = new Transform[0];

        /// <summary>Null when there is no such hook.</summary>
        public Transform GetTransformByIndex(int _iIndex)
        {
            return _iIndex >= 0 && _iIndex < m_Hooks.Length ? m_Hooks[_iIndex] : null;
        }
    }
}
