/*
 * Passes the guide condition exactly when ArgsCtrl reports m_isFishRootAvalible as true, reading
 * the flag at check time.
 */
using UnityEngine;

namespace BeginnersGuide
{
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/[CC] Check Ocean King Avalible")]
    public class CheckOceanKingAvalible : IBGuideStepConditionCheck
    {
        protected override bool ConditionCheck()
        {
            return ArgsCtrl.Instance.m_isFishRootAvalible;
        }
    }
}
