/*
 * Whenever it is enabled, it plays the Spine clip "Scatter_Start" once, then switches to a looping
 * "Scatter_Loop" after OnAnimeEnd reports that the start clip has finished.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G113_ScatterStopAnimeCtrl : MonoBehaviour
    {
        [SerializeField] private SpineAnimationCtrl m_AnimeCtrl = null;

        private void OnEnable()
        {
            m_AnimeCtrl.m_sAnimationName = "Scatter_Start";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
        }

        private void OnAnimeEnd(string _animeName)
        {
            // Other names are ignored, so only the end of the start clip starts the loop.
            if (_animeName == "Scatter_Start")
            {
                m_AnimeCtrl.m_sAnimationName = "Scatter_Loop";
                m_AnimeCtrl.IsLoop = true;
                m_AnimeCtrl.ResetSpineAnima();
            }
        }
    }
}
