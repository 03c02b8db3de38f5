// Stand-in for the Unity engine: the host's handle on the player loop (not a Unity API). The start program
// and the tests drive frames with it.
using System;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;
        /// <summary>Folders holding the game's Resources (what the player packs): Resources.Load finds files there.</summary>
        public static System.Collections.Generic.List<string> ResourceFolders { get; } = new System.Collections.Generic.List<string>();
        /// <summary>What the project's prefab files hold, from the host: called with each new blank prefab (its
        /// Resources path or bundle asset key), and with each component added to a prefab or to an object in one,
        /// before its empty fields are filled blank. Kept across Reset.</summary>
        public static Action<string, GameObject> PrefabContent { get; set; }
        public static Action<Component> ComponentContent { get; set; }
        /// <summary>The host's widget classes (and their subclasses), besides the engine's components: a prefab's blank field of
        /// one is a part of that prefab, never another prefab's root. Kept across Reset.</summary>
        public static Type[] Widgets { get; set; } = Type.EmptyTypes;
        /// <summary>Raised at the start of every frame, before FixedUpdate.</summary>
        public static event Action FrameStarted;
        /// <summary>Raised by Reset before objects are destroyed (scene builders clear themselves).</summary>
        public static event Action Resetting;

        /// <summary>The host's servers on this machine still working on what the game sent them (set by the host).</summary>
        public static Func<bool> ServersBusy { get; set; }

        /// <summary>Runs one frame once the network has caught up: the simulated clock does not run on while a web
        /// transfer (for up to 5 real seconds) or the host's servers are still at work, as on a fast network, so the
        /// game's timers see the replies however slow the machine is.</summary>
        public static void RunFrame()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while ((Networking.WebTransfer.Busy(TimeSpan.FromSeconds(5)) || (ServersBusy?.Invoke() ?? false)) && clock.Elapsed.TotalSeconds < 5)
                System.Threading.Thread.Sleep(1);
            Engine.RunFrame(FrameTime, FrameStarted);
        }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
        /// <summary>Runs frames until done() holds (checked before each frame) or maxFrames ran; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                RunFrame();
            }
            return done();
        }
        /// <summary>Destroys every object, clears time, PlayerPrefs in memory and pending work.</summary>
        public static void Reset()
        {
            try { Resetting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            Engine.Reset();
            Time.Reset();
            PlayerPrefs.ResetMemory();
            Resources.Reset();
            FrameTime = 1f / 60f;
        }
    }
}
