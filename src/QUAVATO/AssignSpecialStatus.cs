/*
 * Each public handler has no parameters, so it can be picked as a UI button's click target, and
 * each passes one fixed SendSpinDevelopMode value to the private Assign method.
 */
using UnityEngine;
namespace QUAVATO
{
    public class AssignSpecialStatus : MonoBehaviour
    {
        /// <summary>
        /// The values are set explicitly and are not in declaration order (Fever is 8 and comes
        /// before Prewin 6, and CheckSymbol is 103), so casting a mode to int gives these numbers,
        /// not its position.
        /// </summary>
        private enum SendSpinDevelopMode
        {
            None = 0,
            Megawin = 1,
            Scatter = 2,
            Bonus = 3,
            Feature = 4,
            Fever = 8,
            Prewin = 6,
            CheckSymbol = 103			
        }

        private void Assign(SendSpinDevelopMode ModeValue)
        {   				
        }

        public void OnClickAssignMagaWin()
        {
            Assign(SendSpinDevelopMode.Megawin);			
        }

        public void OnClickAssignScatter()
        {
            Assign(SendSpinDevelopMode.Scatter);
        }

        public void OnClickAssignBonus()
        {
            Assign(SendSpinDevelopMode.Bonus);
        }

        public void OnClickAssignFeature()
        {
            Assign(SendSpinDevelopMode.Feature);
        }

        public void OnClickAssignFever()
        {
            Assign(SendSpinDevelopMode.Fever);
        }

        public void OnClickAssignPrewin()
        {
            Assign(SendSpinDevelopMode.Prewin);
        }

        public void OnClickAssignCheckSymbol()
        {
            Assign(SendSpinDevelopMode.CheckSymbol);
        }
    }
}
