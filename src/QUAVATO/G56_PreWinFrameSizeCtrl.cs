/*
 * Shows one prewin frame object, picked by zoom state and visible symbol count, with its Animator
 * enabled; CloseAll hides every one.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G56_PreWinFrameSizeCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_PreWinObjList;

        public void Show(bool _isZoom, int _visibleSymbolNum)
        {
            // Only 4 to 6 visible symbols are accepted. When zoomed they map to entries 1 to 3 (5
            // symbols give index 2); when not zoomed, entry 0 is always used.
            if (_visibleSymbolNum < 4 || _visibleSymbolNum > 6)
            {
                Debug.LogError("G56_PreWinFrameSizeCtrl ShowPreWinFrame() Error _visibleSymbolNum ");
                return;
            }

            if (_isZoom)
            {// 放大
                var _animObj = m_PreWinObjList[_visibleSymbolNum - 3].GetComponent<Animator>();
                m_PreWinObjList[_visibleSymbolNum - 3].SetActive(true);
                _animObj.enabled = true;
            }
            else
            {// 縮小
                var _animObj = m_PreWinObjList[0].GetComponent<Animator>();
                m_PreWinObjList[0].SetActive(true);
                _animObj.enabled = true;
            }
        }

        public void CloseAll()
        {
            for (int i = 0; i < m_PreWinObjList.Length; i++)
            {
                m_PreWinObjList[i].SetActive(false);
            }
        }
    }
}
