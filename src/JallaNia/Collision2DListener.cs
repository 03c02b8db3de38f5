/*
 * Forwards each 2D trigger entry to EnterEvent, passing this GameObject and the other collider, so
 * listeners wired in the Inspector can react.
 */
using UnityEngine;

namespace JallaNia
{
    public class Collision2DListener : MonoBehaviour
    {
        [System.Serializable]
        public class Collider2DEvent : UnityEngine.Events.UnityEvent<GameObject,Collider2D>{
        }

        public Collider2DEvent EnterEvent;

        void OnTriggerEnter2D(Collider2D Coll)
        {
            if (EnterEvent != null){
                EnterEvent.Invoke(this.gameObject,Coll);
            }
        }
    }
}
