// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by builders the start
// registers; loading destroys what was not kept with DontDestroyOnLoad and calls the scene's builder.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, System.Action> builders = new Dictionary<string, System.Action>();
        static readonly List<SceneLoadOperation> pending = new List<SceneLoadOperation>();
        static Scene active = new Scene { sceneName = "" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            EngineHost.FrameStarted += OnFrame;
            EngineHost.Resetting += () => { builders.Clear(); pending.Clear(); active = new Scene { sceneName = "" }; };
        }

        /// <summary>Non-Unity: the start registers how a scene is built (its objects created by code).</summary>
        public static void RegisterBuilder(string sceneName, System.Action build) { builders[sceneName] = build; }

        public static Scene GetActiveScene() { return active; }

        /// <summary>For Application.isLoadingLevel: a load has been asked for and is not finished.</summary>
        internal static bool IsLoading { get { return pending.Count > 0; } }

        /// <summary>As in Unity, the load happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) { pending.Add(new SceneLoadOperation(sceneName, LoadSceneMode.Single, 0)); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new SceneLoadOperation(sceneName, mode, 2);
            pending.Add(op);
            return op;
        }

        static void OnFrame()
        {
            foreach (var op in pending.ToArray())
            {
                if (!op.Step()) continue;
                pending.Remove(op);
                Load(op.sceneName, op.mode);
                op.Finish();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            var scene = new Scene { sceneName = sceneName };
            Scene old = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.RootGameObjects())
                    if (!go.m_DontDestroyOnLoad) Engine.DestroyNow(go);
                active = scene;
                if (sceneUnloaded != null && !string.IsNullOrEmpty(old.name)) sceneUnloaded(old);
            }
            System.Action build;
            // A scene with no registered builder loads here as an empty scene and only a plain
            // message is logged; Unity instead logs an error and loads nothing for a scene that is
            // not in the build.
            if (builders.TryGetValue(sceneName, out build))
            {
                try { build(); } catch (System.Exception e) { Debug.LogException(e); }
            }
            else Debug.Log("SceneManager: no builder registered for scene '" + sceneName + "'; loaded empty.");
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }

        /// <summary>Counts frames of "loading", stops at 0.9 until allowSceneActivation, then loads.</summary>
        sealed class SceneLoadOperation : AsyncOperation
        {
            internal readonly string sceneName;
            internal readonly LoadSceneMode mode;
            readonly int frames;
            int framesDone;

            internal SceneLoadOperation(string sceneName, LoadSceneMode mode, int frames)
            {
                this.sceneName = sceneName; this.mode = mode; this.frames = frames;
            }

            internal bool Step()
            {
                if (framesDone < frames) framesDone++;
                progress = 0.9f * framesDone / System.Math.Max(1, frames);
                return framesDone >= frames && allowSceneActivation;
            }

            internal void Finish() { progress = 1f; Complete(); }
        }
    }
}
