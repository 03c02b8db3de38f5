/*
 * Passes two public calls on to optional Action handlers and does nothing when no handler is
 * assigned.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G94_AnimeEvent : MonoBehaviour
    {
        /// <summary>
        /// Plain assignment replaces the handler; += adds another.
        /// </summary>
        public Action Event_AnimeEnd;
        public Action Event_AnimeStartLoop;
        public void OnAnimeEndEvent()
        {
            if (Event_AnimeEnd != null)
                Event_AnimeEnd();
        }

        public void OnAnimeStartLoopEvent()
        {
            if (Event_AnimeStartLoop != null)
                Event_AnimeStartLoop();
        }
    }
}
