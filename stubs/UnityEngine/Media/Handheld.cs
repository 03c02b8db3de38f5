// Stand-in for the Unity engine (Handheld): no device here; movies are not played.
namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Hidden = 3 }
    public enum FullScreenMovieScalingMode { Fill = 3 }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: no movie player here (" + path + ")");
            return false;
        }
    }
}
