/*
 * Slides the object left from where it started while m_Play is true, wrapping back to the start
 * every Size units.
 */
using UnityEngine;

namespace JallaNia
{
    public class BGScroller : MonoBehaviour
    {
        public float ScrollSpeed;
        public float Size;
        public bool m_Play = false;                 

        Vector3 m_StartPosition;                    

        void Start()
        {
            m_StartPosition = transform.position;  
        }

        void Update()
        { 
            if (m_Play)
            {
                // Position comes from Time.time, not from accumulated movement, so after Stop and
                // Play it jumps to where the current time puts it. Example: ScrollSpeed 2, Size 10
                // and Time.time 7 give 14 wrapped to 4, so 4 units left of the start.
                float _NewPosition = Mathf.Repeat(Time.time * ScrollSpeed, Size);
                transform.position = m_StartPosition + Vector3.left * _NewPosition;
            }
        }

        public void Stop()
        {
            m_Play = false;
        }

        public void Play()
        {
            m_Play = true;  
        }
    }
}
