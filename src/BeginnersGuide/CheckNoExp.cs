/*
 * Passes the guide condition while UserData's experience count is zero or below, and fails once it
 * is positive.
 */
using UnityEngine;

namespace BeginnersGuide
{
    [CreateAssetMenu( menuName = "Beginner's Guide/Step/[CC] Check No EXP" )]
    public class CheckNoExp : IBGuideStepConditionCheck
    {
        protected override bool ConditionCheck()
        {
            double CurrentExp = UserData.Instance.m_dExpNum;
            return CurrentExp <= 0;
        }
    }
}
