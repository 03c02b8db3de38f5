/*
 * Final guide step: its action terminates the collection controller and returns NONE, and its
 * before-transit and finish hooks do nothing.
 */
using UnityEngine;
using BeginnersGuide;

namespace BeginnersGuide
{
    /// <summary>
    /// 初學者導引步驟 - 正常結束
    /// </summary>
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/Finish")]
    public class BGuideStepFinish : IBGuideStep
    {
        protected override ActionReturnCode DoAction()
        {
            m_CollectionController.Terminate();

            return ActionReturnCode.NONE;
        }

        protected override void DoBeforeTransit()
        {

        }

        protected override void DoFinish()
        {

        }
    }
}
