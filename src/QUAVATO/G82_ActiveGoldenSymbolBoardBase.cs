using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// A board showing the active golden symbol level (one object per level, level 1 first);
    /// subclasses show and hide it.
    /// </summary>
    public abstract class G82_ActiveGoldenSymbolBoardBase : MonoBehaviour
    {
        [SerializeField] protected GameObject[] m_LevelObjs;

        public abstract void ShowBoard();
        public abstract void HideBoard();

        public void ChangeGoldenSymbolLevel(int Level)
        {
            for (int i = 0; i < m_LevelObjs.Length; i++)
            {
                m_LevelObjs[i].SetActive(i == Level - 1);
            }
        }
    }
}
