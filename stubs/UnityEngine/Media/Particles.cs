// Stand-in for the Unity engine (ParticleSystem): keeps its settings and play state; no particles exist.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>A view onto the system, as in Unity: setting a value on a copy changes the system.</summary>
        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }

        float shapeRadius = 1f;
        bool playing;

        public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
        public bool loop { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; if (withChildren) ForChildren(p => p.playing = true); }
        public void Stop(bool withChildren = true) { playing = false; if (withChildren) ForChildren(p => p.playing = false); }
        public void Clear(bool withChildren = true) { }
        public bool IsAlive(bool withChildren = true) { return isPlaying; }
        public void Simulate(float t) { }

        void ForChildren(System.Action<ParticleSystem> act)
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) act(p);
        }
    }
}
