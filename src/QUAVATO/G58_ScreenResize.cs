/*
 * Each time the base reports a size change, the select board is placed at local (0, -25, 0).
 */
using UnityEngine;

namespace QUAVATO
{
    public class G58_ScreenResize : ScreenResize
    {
        #region Inspector
        [SerializeField] private Transform m_SelectBoardTform;
        #endregion
        protected override void CustomizedResize()
        {
            if (CheckSizeChange() == true)
            {
                m_SelectBoardTform.localPosition = new Vector3(0, -25, 0);
            }
        }
    }

}
