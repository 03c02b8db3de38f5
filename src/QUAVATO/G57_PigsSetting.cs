/*
 * Once the host fires s_Init, this raises the stop-button event with false if anything listens,
 * then unsubscribes so it runs only once.
 */
using UnityEngine;

using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G57_PigsSetting : MonoBehaviour
    {
        void Awake()
        {
            MainGameHostEx.s_Init += Init;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Init -= Init;
        }

        public void Init()
        {
            MainGameHostEx.s_Init -= Init;

            if (SlotGDK.Instance.Event_ActiveStopBtn != null)
            {
                SlotGDK.Instance.Event_ActiveStopBtn(false);
            }
        }
    }
}
