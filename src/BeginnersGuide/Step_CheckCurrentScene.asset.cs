/*
 * Guide step condition that compares the current DragonCtrl state with the chosen TargetScene.
 * With m_bIsEqual set, it passes only when they match; cleared, it passes only when they differ.
 */
using UnityEngine;
using BeginnersGuide;

namespace BeginnersGuide
{
    /// <summary>
    /// 初學者導引步驟管理 - 檢查當前場景是否正確
    /// </summary>
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/[CC] Check Current Scene")]
    public class CheckCurrentScene : IBGuideStepConditionCheck
    {
        public DragonCtrl.DragonState TargetScene;

        /// <summary>
        /// Defaults to true, so a newly created asset checks for equality.
        /// </summary>
        public bool m_bIsEqual = true;

        protected override bool ConditionCheck()
        {
            if (m_bIsEqual)
            {
                //是目標場景回傳true
                if (DragonCtrl.State == TargetScene)
                {
                    return true;
                }
                //不是目標場景回傳false
                else
                {
                    return false;
                }
            }
            else
            {
                if (DragonCtrl.State != TargetScene)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
