/*
 * Plays a two-part effect when a tile is replaced. A glow ball travels along a path from a fixed
 * start object to the target position in 0.25 s, and the change effect at the target switches on
 * once that time has passed. PlayKamehameha sets the path ends and positions both objects, then
 * runs the two coroutines in parallel. The ball hides half a second after it arrives.
 */
namespace MiniJPGame
{
    using System.Collections;
    using UnityEngine;

    public class MahjongChangeTilePerform : MonoBehaviour
    {
        public TrackPathEditor.SimpleTrack2DPath track;

        public GameObject m_GlowBallGO;
        public GameObject m_ChangeTileEffect;
        public GameObject m_FixStartPositionGO;

        float m_fMovingProgress;

        /// <summary>
        /// Shared by both coroutines so that the ball's arrival and the effect's start line up.
        /// </summary>
        private float m_fDuration = 0.25f;

        public void Start()
        {
        }

        public void PlayKamehameha(Vector3 _endPos)
        {
            track.SetStartControlPoint(m_FixStartPositionGO.transform.position);
            track.SetEndControlPoint(_endPos);

            m_ChangeTileEffect.transform.position = _endPos;
            m_GlowBallGO.transform.position = m_FixStartPositionGO.transform.position;

            StartCoroutine(MovingTrack());
            StartCoroutine(PlayChangeEffect());
        }

        IEnumerator MovingTrack()
        {
            // Waits one frame end before showing the ball, so it appears at the start position set
            // in PlayKamehameha.
            yield return new WaitForEndOfFrame();

            m_fMovingProgress = 0f;
            m_GlowBallGO.SetActive(true);
            while (true)
            {
                m_fMovingProgress += Time.deltaTime / m_fDuration;

                if (m_fMovingProgress > 1.0f)
                {
                    m_fMovingProgress = 1f;
                    m_GlowBallGO.transform.position = track.GetPoint(m_fMovingProgress);
                    break;
                }

                m_GlowBallGO.transform.position = track.GetPoint(m_fMovingProgress);

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.5f);

            m_GlowBallGO.SetActive(false);
        }

        IEnumerator PlayChangeEffect()
        {
            // Switched off first so that enabling it again restarts it, even if a previous call
            // left it on.
            m_ChangeTileEffect.SetActive(false);

            yield return new WaitForSeconds(m_fDuration);

            m_ChangeTileEffect.SetActive(true);
        }
    }
}
