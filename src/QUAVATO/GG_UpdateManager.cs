/*
 * Relays Unity's Update and FixedUpdate to subscribers through two Action events on a static
 * instance.
 */
using UnityEngine;
using System;

namespace QUAVATO
{
    public class GG_UpdateManager : MonoBehaviour
    {
        public static GG_UpdateManager Instance
        {
            get { return _instance; }
        }

        static GG_UpdateManager _instance;

        public Action Event_FixedUpdate;
        public Action Event_Update;


        private void Awake()
        {
            // The last instance to run Awake becomes Instance, and nothing clears the reference
            // when that instance is destroyed.
            _instance = this;
        }

        private void Update()
        {
            if (Event_Update != null)
            {
                Event_Update();
            }
        }

        private void FixedUpdate()
        {
            if (Event_FixedUpdate != null)
            {
                Event_FixedUpdate();
            }
        }
    }
}
