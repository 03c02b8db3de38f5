using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// A trace symbol following a feature wild down the reel: it shows the look of its wild type
    /// (square, cross or X cross) and hides the others.
    /// </summary>
    public class G86_SymbolWildHandle : MonoBehaviour
    {
        /// <summary>One object per G86_Definition.WildType, in the enum's order.</summary>
        [SerializeField] private GameObject[] m_WildObjs;

        public void ActiveWild(G86_Definition.WildType Type)
        {
            for (int i = 0; i < m_WildObjs.Length; i++)
            {
                m_WildObjs[i].SetActive(i == (int)Type);
            }
        }
    }
}
