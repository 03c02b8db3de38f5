/*
 * Base asset for one beginner's-guide step, driven from outside in two calls: Action runs the
 * step's work if the current scene matches, and Transit ends it and lets the subclass pick the
 * next step. Subclasses fill in DoAction, DoFinish and DoBeforeTransit, and choose the next step
 * by writing m_TransitionNextState.
 */
using UnityEngine;

namespace BeginnersGuide
{
    [CreateAssetMenu( menuName = "Beginner's Guide/Step/[CC] Check Level" )]
    public class CheckLevel : IBGuideStepConditionCheck
	{
        public enum Compare
        {
            LESS_THAN = 0,
            LESS_THAN_OR_EQUAL,
            GREATER_THAN,
            GREATER_THAN_OR_EQUAL
        }

		public int m_iTargetLevel;
        /// <summary>
        /// Defaults to at-least: with m_iTargetLevel 10, level 10 passes and level 9 fails.
        /// </summary>
        public Compare m_CompareType = Compare.GREATER_THAN_OR_EQUAL;

		protected override bool ConditionCheck()
		{
            int CurrentPlayerLevel = UserData.Instance.m_iLv;

            switch( m_CompareType )
            {
                case Compare.LESS_THAN:
                    return ( CurrentPlayerLevel < m_iTargetLevel );
                case Compare.LESS_THAN_OR_EQUAL:
                    return ( CurrentPlayerLevel <= m_iTargetLevel );
                case Compare.GREATER_THAN:
                    return ( CurrentPlayerLevel > m_iTargetLevel );
                case Compare.GREATER_THAN_OR_EQUAL:
                    return ( CurrentPlayerLevel >= m_iTargetLevel );
            }

            // Reached only for an m_CompareType value outside the four named members, and such a
            // value counts as a failed check.
            return false;
		}
    }
}
