/*
 * Places and scales this transform for the main-game and free-game layouts, on top of the base
 * ScreenResize's relative offsets. It waits for MainGameHostEx.s_Init, records the starting
 * transform as the main-game origin, then applies the layout for whichever game is pending. Resize
 * is overridden to do nothing, so only these methods move the transform. Every adjustment applies
 * only when CheckSizeChange returns true.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G60_ScreenResize : ScreenResize
    {
        [Header("FG")]
        [SerializeField] private Vector3 m_FGRelativePosition = default;
        [SerializeField] private float   m_FGRelativeScale = 1;
        
        Vector3 m_MGOriginPosition = default;
        Vector3 m_MGOriginScale = default;

        void Awake()
        {
            MainGameHostEx.s_Init += Init;
        }

        void OnDestroy()
        {
            MainGameHostEx.s_Init -= Init;
        }

        void Init()
        {
            // Unsubscribes so the origin is recorded only once.
            MainGameHostEx.s_Init -= Init;

            m_MGOriginPosition = this.transform.localPosition;
            m_MGOriginScale = this.transform.localScale;
            // A result above -1 means a special game is pending.
            if (MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckNextSpecialGame() > -1)
            {
                // Special Game
                SetFreeGameSize();
            }
            else
            {
                // Main Game
                SetMainGameSize();
            }
        }
        protected override void Resize()
        {
            //Do not override base.
        }

        public void SetMainGameSize()
        {
            var isChange = CheckSizeChange();

            if (isChange)
            {
                // Computed from the recorded origin, so calling this again gives the same result.
                this.transform.localPosition = m_MGOriginPosition + m_RelativePosition;
                this.transform.localScale    = m_MGOriginScale * m_RelativeScale;
            }
        }

        public void SetFreeGameSize()
        {
            var isChange = CheckSizeChange();

            if (isChange)
            {
                // Applied to the current transform, so repeated calls compound, e.g. a scale of
                // 0.8 applied twice gives 0.64.
                this.transform.localPosition += m_FGRelativePosition;
                this.transform.localScale    *= m_FGRelativeScale;
            }
        }

        /// <summary>
        /// Returns the free-game offset, or zero when no size change applies.
        /// </summary>
        public Vector3 GetFreeGamePos()
        {
            var isChange = CheckSizeChange();

            if (isChange)
            {
                return m_FGRelativePosition;
            }
            else
            {
                return Vector3.zero;
            }            
        }

        /// <summary>
        /// Returns the free-game scale factor, or the neutral 1 when no size change applies.
        /// </summary>
        public float GetFreeGameScale()
        {
            var isChange = CheckSizeChange();

            if (isChange)
            {
                return m_FGRelativeScale;
            }
            else
            {
                return 1;
            }
        }

    }
}
