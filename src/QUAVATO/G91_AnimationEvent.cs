using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Magic door animation events: the clip calls OnDoorStartLoop when the door opens into its
    /// loop (the bonus number flies) and OnAnimeEnd when it is over; the door then hides itself.
    /// </summary>
    public class G91_AnimationEvent : MonoBehaviour
    {
        public Action Event_DoorStartLoop;
        public Action Event_AnimeEnd;

        public void OnDoorStartLoop()
        {
            if (Event_DoorStartLoop != null)
            {
                Event_DoorStartLoop();
            }
        }

        public void OnAnimeEnd()
        {
            gameObject.SetActive(false);
            if (Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
        }
    }
}
