/*
 * Shows at most one object from the serialized array at a time, hiding all the others whenever a
 * different index is selected.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G88_WildAnimeHandle : MonoBehaviour
    {
        [SerializeField]
        GameObject[] m_Anime = null;

        /// <summary>
        /// -1 means no object has been selected yet.
        /// </summary>
        int m_CurrentIndex = -1;

        public void OpenAnime(int _index)
        {
            // Asking again for the current index returns early, so nothing is toggled.
            if (_index == m_CurrentIndex)
            {
                return;
            }

            m_CurrentIndex = _index;
            for (int i = 0; i < m_Anime.Length; i++)
            {
                m_Anime[i].SetActive(false);
            }

            // An index outside the array, such as -1, leaves every object hidden.
            if (m_CurrentIndex >= 0 && m_CurrentIndex < m_Anime.Length)
            {
                m_Anime[m_CurrentIndex].SetActive(true);
            }
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        {
            OpenAnime(m_CurrentIndex);
        }

    }
}
