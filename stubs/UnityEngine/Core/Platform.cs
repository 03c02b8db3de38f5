// Stand-in for the Unity engine: Application, Screen, Input (no device: nothing is pressed), SystemInfo.
// The host may set the platform, screen size, version and reachability.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// persistentDataPath, dataPath and streamingAssetsPath are folders under the process's
        /// current directory, created on every read, whereas Unity gives platform-specific
        /// locations.
        /// </summary>
        static string Under(string sub) { var p = Path.Combine(Directory.GetCurrentDirectory(), sub); Directory.CreateDirectory(p); return p; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        /// <summary>
        /// Always true here, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath => Under("PersistentData");
        public static string dataPath => Under("Data");
        public static string streamingAssetsPath => Under("StreamingAssets");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Only logs the URL, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.ApplicationQuit();
        }
        [Obsolete] public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        [Obsolete] public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
        [Obsolete] public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive);
        [Obsolete] public static bool isLoadingLevel => SceneManagement.SceneManager.IsLoading;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// width and height are settable here so the host can choose them, whereas in Unity they
        /// are read-only.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>Turning between portrait and landscape swaps width and height.</summary>
        public static ScreenOrientation orientation
        {
            get { return s_Orientation; }
            set
            {
                bool wasPortrait = s_Orientation == ScreenOrientation.Portrait || s_Orientation == ScreenOrientation.PortraitUpsideDown;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if (value != ScreenOrientation.AutoRotation && wasPortrait != portrait) { var w = width; width = height; height = w; }
                if (value != ScreenOrientation.AutoRotation) s_Orientation = value;
            }
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public float deltaTime { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonDown(int button) => false;
    }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";
        public static string deviceUniqueIdentifier { get; set; } = "00000000-0000-0000-0000-000000000000";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
    }
}
