using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// A scatter's stop animation: while a feature wild plays over it, its sprites are lifted
    /// above the feature's layer, and put back afterwards.
    /// </summary>
    public class G101_ScatterAnimCtrl : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer[] m_SpriteObjs;
        [SerializeField] private int m_LayerOffset = 100;

        private int[] m_OriginOrders;

        public void ChangeSpriteObjLayer()
        {
            if (m_OriginOrders != null)
            {
                return;
            }
            m_OriginOrders = new int[m_SpriteObjs.Length];
            for (int i = 0; i < m_SpriteObjs.Length; i++)
            {
                m_OriginOrders[i] = m_SpriteObjs[i].sortingOrder;
                m_SpriteObjs[i].sortingOrder += m_LayerOffset;
            }
        }

        public void RecoverySpriteObjLayer()
        {
            if (m_OriginOrders == null)
            {
                return;
            }
            for (int i = 0; i < m_SpriteObjs.Length; i++)
            {
                m_SpriteObjs[i].sortingOrder = m_OriginOrders[i];
            }
            m_OriginOrders = null;
        }
    }
}
