/*
 * Plays a jackpot symbol animation by activating the object and remembering which wheel and symbol
 * it belongs to. When the animation event fires, the object hides itself and reports that pair.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G110_JpSymbolAnimeEvent : MonoBehaviour
    {
        public System.Action<int, int> Event_WhenAnimeEnd;

        #region// Variables

        private int m_iWheelIndex;
        private int m_iSymbolIndex;

        #endregion//

        #region// Public Function

        public void PlayAnime(int _wheel, int _symbol)
        {
            m_iWheelIndex = _wheel;
            m_iSymbolIndex = _symbol;
            gameObject.SetActive(true);
        }

        #endregion//

        #region// Animation Event

        public void AnimeEnd()
        {
            // The object is hidden before the callback, so a listener may reactivate it through
            // PlayAnime.
            gameObject.SetActive(false);
            if(Event_WhenAnimeEnd != null)
            {
                Event_WhenAnimeEnd(m_iWheelIndex, m_iSymbolIndex);
            }
        }

        #endregion//
    }
}
