/*
 * Adapts the layout on resize: one object is scaled by the base class's m_RelativeScale, and each
 * listed wheel transform is shifted up by m_MoveDistance in world space.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G107_ScreenResize : ScreenResize
    {
        [SerializeField]
        private Transform m_ChangeScaleObj; //需要改變Scale的物件
        [SerializeField]
        private Transform[] m_MovePosObj; //需要改變Position的物件(輪盤)
        [SerializeField]
        private float m_MoveDistance; //輪盤移動距離

        Vector3 m_OriginScale = Vector3.one;

        private void Awake()
        {
            m_OriginScale = m_ChangeScaleObj.localScale;
        }

        protected override void Resize()
        {
            //改變Scale
            if (m_ChangeScaleObj != null)
            {
                // Scale and position change relative to their current values, so each Resize call
                // applies again on top of the previous one.
                m_ChangeScaleObj.localScale *= m_RelativeScale;
            }

            //改變Position
            if (m_MovePosObj != null)
            {
                for (int i = 0; i < m_MovePosObj.Length; i++)
                {
                    Vector3 _Position = m_MovePosObj[i].position;
                    _Position.y += m_MoveDistance;
                    m_MovePosObj[i].position = _Position;
                }
            }
        }

    }
}
