// Stand-in for the Spine runtime (namespace Spine): skeleton data, skins, bones, animation state and
// track entries. No skeleton file is read, so an animation is known by name only: FindAnimation(name)
// gives an animation of Animation.DefaultDuration (1 s) unless one of that name was made with another
// duration. AnimationState.Update(delta) moves the tracks on (times TimeScale): Start fires when an entry begins,
// Complete each time it reaches its duration (every loop), and a queued entry (AddAnimation) begins after its delay. No skeleton file means no keyed events, so the
// Event delegates are kept but never raised. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : List<T>
    {
        public T[] Items => ToArray();
    }

    public class Animation
    {
        public const float DefaultDuration = 1f;
        public string Name { get; }
        public float Duration { get; set; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class EventData
    {
        public string Name { get; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public Event(float time, EventData data) { Time = time; Data = data; }
    }

    public class SkeletonData
    {
        public string Name { get; set; }
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>The animation of that name; one of the stand-in duration is made when none is known.</summary>
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) return null;
            var a = Animations.Find(x => x.Name == animationName);
            if (a == null) Animations.Add(a = new Animation(animationName, Animation.DefaultDuration));
            return a;
        }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; }
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
    }

    public class Skin
    {
        public string Name { get; }
        public Skin(string name) { Name = name; }
    }

    public class Bone
    {
        public string Name { get; }
        public float X, Y;
        public float WorldX => X;
        public float WorldY => Y;
        public Bone(string name) { Name = name; }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Bone> m_Bones = new Dictionary<string, Bone>();
        public SkeletonData Data { get; }
        public Skin Skin { get; private set; }
        public Skeleton(SkeletonData data) { Data = data; }

        public void SetSkin(string skinName) => Skin = string.IsNullOrEmpty(skinName) ? null : new Skin(skinName);
        /// <summary>The bone of that name (at the skeleton origin: no bone data is read).</summary>
        public Bone FindBone(string boneName)
        {
            if (boneName == null) return null;
            if (!m_Bones.TryGetValue(boneName, out var b)) m_Bones[boneName] = b = new Bone(boneName);
            return b;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        /// <summary>Seconds played; setting it moves the entry there without firing completions.</summary>
        public float TrackTime { get => time; set { time = value; completions = CompletionsAt(value); } }
        public TrackEntry Next { get; internal set; }
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }
        public float AnimationTime
        {
            get
            {
                float len = AnimationEnd - AnimationStart;
                if (Loop && len > 0f) return AnimationStart + TrackTime % len;
                return Math.Min(TrackTime + AnimationStart, AnimationEnd);
            }
        }

        internal float time;
        internal bool started;
        internal int completions;

        internal int CompletionsAt(float t)
        {
            float len = AnimationEnd - AnimationStart;
            return len <= 0f ? 1 : Loop ? (int)(t / len) : t >= len ? 1 : 0;
        }
        public override string ToString() => Animation == null ? "<none>" : Animation.Name;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start, Complete;
        public event TrackEntryEventDelegate Event;

        static readonly Animation s_Empty = new Animation("<empty>", 0f);

        public AnimationStateData Data { get; }
        public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();
        public float TimeScale { get; set; } = 1f;

        public AnimationState(AnimationStateData data) { Data = data; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < Tracks.Count ? Tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var a = Data.SkeletonData.FindAnimation(animationName);
            if (a == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return SetAnimation(trackIndex, a, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var e = NewEntry(trackIndex, animation, loop, 0f);
            while (Tracks.Count <= trackIndex) Tracks.Add(null);
            Tracks[trackIndex] = e;
            Begin(e);
            return e;
        }

        /// <summary>Queues an animation after the last one of the track; a delay &lt;= 0 counts from the
        /// end of the previous animation's first play.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var a = Data.SkeletonData.FindAnimation(animationName);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                var first = SetAnimation(trackIndex, a, loop);
                first.Delay = Math.Max(0f, delay);
                return first;
            }
            while (last.Next != null) last = last.Next;
            if (delay <= 0f) delay += last.Animation.Duration;
            return last.Next = NewEntry(trackIndex, a, loop, Math.Max(0f, delay));
        }

        public void SetEmptyAnimations(float mixDuration)
        {
            for (int i = 0; i < Tracks.Count; i++)
                if (Tracks[i] != null) SetAnimation(i, s_Empty, false);
        }

        public void ClearTracks() => Tracks.Clear();

        /// <summary>Moves every track on by delta seconds (times the state's and the entry's time scale).</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < Tracks.Count; i++)
            {
                var e = Tracks[i];
                if (e == null) continue;
                e.time += delta * TimeScale;
                FireCompletions(e);
                var next = e.Next;
                if (next != null && e.TrackTime >= next.Delay && Tracks[i] == e)
                {
                    float over = e.TrackTime - next.Delay;
                    e.Next = null;
                    Tracks[i] = next;
                    Begin(next);
                    next.time = over;
                    FireCompletions(next);
                }
            }
        }

        TrackEntry NewEntry(int trackIndex, Animation a, bool loop, float delay)
            => new TrackEntry { Animation = a, Loop = loop, Delay = delay, AnimationEnd = a.Duration };

        void Begin(TrackEntry e)
        {
            if (e.started) return;
            e.started = true;
            Start?.Invoke(e);
        }

        /// <summary>Fires the completions passed up to the entry's time.</summary>
        void FireCompletions(TrackEntry e)
        {
            int done = e.CompletionsAt(e.time);
            while (e.completions < done && Tracks.Contains(e))
            {
                e.completions++;
                Complete?.Invoke(e);
            }
        }

        public override string ToString()
        {
            var names = new List<string>();
            foreach (var e in Tracks) if (e != null) names.Add(e.ToString());
            return names.Count == 0 ? "<none>" : string.Join(", ", names);
        }
    }
}
