/*
 * Two-way branch step: DoAction evaluates the subclass's ConditionCheck, stores m_PassNextStep or
 * m_FailNextStep as the next step, and then hands off at once to the collection controller's
 * Transit.
 */
using UnityEngine;

namespace BeginnersGuide
{
    /// <summary>
    /// 條件檢查type, 通過條件跳轉
    /// </summary>
    public abstract class IBGuideStepConditionCheck : IBGuideStep
    {
        public IBGuideStep m_PassNextStep;
        public IBGuideStep m_FailNextStep;

        /// <summary>
        /// 條件判定
        /// </summary>
        protected abstract bool ConditionCheck();

        protected override ActionReturnCode DoAction()
        {
            if ( ConditionCheck() )
            {
                m_TransitionNextState = m_PassNextStep;
            }
            else
            {
                m_TransitionNextState = m_FailNextStep;
            }

            // Transit
            m_CollectionController.Transit( string.Empty );
            // Returns NONE after the handoff; the finish and before-transit hooks are empty
            // because the branch has already been chosen.
            return ActionReturnCode.NONE;
        }

        protected override void DoBeforeTransit(){}
        protected override void DoFinish(){}
    }
}
