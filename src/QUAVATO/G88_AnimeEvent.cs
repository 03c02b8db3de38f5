/*
 * Passes animation events on to code that subscribes to its three Action fields; each When method
 * calls its own action only when something has subscribed, and DeactiveSelf turns this object off.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G88_AnimeEvent : MonoBehaviour
    {
        //---------
        public Action Event_AnimeEnd;
        public Action Event_RetriggerFly;
        public Action Event_YouWinLoop;

        //---------
        public void WhenAnimeEnd()
        {
            if (Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
        }
        public void WhenYouWinLoop()
        {
            if (Event_YouWinLoop != null)
            {
                Event_YouWinLoop();
            }
        }
        public void WhenRetriggerFly()
        {
            if (Event_RetriggerFly != null)
            {
                Event_RetriggerFly();
            }
        }
        public void DeactiveSelf()
        {
            gameObject.SetActive(false);
        }
    }
}
