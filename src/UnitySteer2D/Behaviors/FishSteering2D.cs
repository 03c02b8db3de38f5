/*
 * Abstract base for fish steering components. Awake caches the Fish2D on the same GameObject for
 * the Fish property, so subclasses that override Awake must call base.Awake.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
    public abstract class FishSteering2D : MonoBehaviour
    {
        [UsedImplicitly]
        private Fish2D _fish;

        protected FishSteering2D()
        {
            
        }

        public Fish2D Fish
        {
            get { return _fish; }
        }

        [UsedImplicitly]
        protected virtual void Awake()
        {
            _fish = GetComponent<Fish2D>();
        }

        [UsedImplicitly]
        protected virtual void Start () {
        
        }
    }
}
