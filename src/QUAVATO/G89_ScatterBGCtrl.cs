/*
 * Holds serialized references to a wheel controller and one scatter background item, and has no
 * behaviour of its own.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scatter背景控制
    /// </summary>
    public class G89_ScatterBGCtrl : MonoBehaviour
    {
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private G89_ScatterBGItem m_ItemAry;//背景
    }
}
