/*
 * Step that requests the user's special-bonus info when SpecialBonusCtrl exists, then hands off to
 * the controller without changing the next step.
 */
using UnityEngine;

namespace BeginnersGuide
{
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/Send Get Special Bonus")]
    public class SendGetSpBonus : IBGuideStep
    {
        protected override ActionReturnCode DoAction()
        {
            if (SpecialBonusCtrl.Instance != null)
            {
                SpecialBonusCtrl.Instance.SendGetUserSpecialBonusInfo();
            }
            // Hands off even when no request was sent.
            m_CollectionController.Transit(string.Empty);
            return ActionReturnCode.NONE;
        }

        protected override void DoBeforeTransit() { }
        protected override void DoFinish() { }
    }
}
