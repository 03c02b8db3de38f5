/*
 * Component holding an inspector-assigned UIRoot reference, which Awake checks for null.
 */
using UnityEngine;

    public class WebScale : MonoBehaviour
    {   
        public UIRoot m_Root;
        private void Awake()
        {
            if (m_Root != null)
            {
               
            }
        }
    }
