// Stand-in for the Unity engine (AudioSource, AudioClip): keeps what is set; no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>No audio data is loaded here, so clips last no time.</summary>
        public float length { get { return 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        int playFrame;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        /// <summary>Clips have no length here: a looping clip plays until stopped, any other ends with the frame it started in.</summary>
        public bool isPlaying { get { return playing && clip != null && isActiveAndEnabled && (loop || Time.frameCount == playFrame); } }

        public void Play() { playing = true; playFrame = Time.frameCount; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
