/*
 * Turns on the pre-win variant picked by the curtain open value, and turns every variant off when
 * the pre-win ends.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G75_PreWinItem : MonoBehaviour {

        [SerializeField]
        private GameObject[] m_PreWinObj;

        /// <summary>
        /// The value indexes m_PreWinObj directly, so it must lie within the array.
        /// </summary>
        public void ShowPreWin(int _curtainOpenValue)
        {
            m_PreWinObj[_curtainOpenValue].SetActive(true);
        }

        public void ClosePreWin()
        {
            for(int i = 0;i < m_PreWinObj.Length;i ++)
            {
                m_PreWinObj[i].SetActive(false);
            }
        }
    }
}
