/*
 * Reset hides the bone frame and turns all four sides back on, so the full frame appears the next
 * time it is shown.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary> 骨頭框框 用是否存在判斷是否顯示 </summary>
    public class G55_FeatureBoneBox : MonoBehaviour
    {
        //上右下左
        public GameObject m_TopBone;
        public GameObject m_RightBone;
        public GameObject m_BottomBone;
        public GameObject m_LeftBone;

        public void Reset()
        {
            gameObject.SetActive(false);
            m_BottomBone.SetActive(true);
            m_LeftBone.SetActive(true);
            m_RightBone.SetActive(true);
            m_TopBone.SetActive(true);
        }
    }
}
