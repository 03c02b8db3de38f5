/*
 * Runs a two-page tutorial pop-up: swipe events from SliceControl reach OnSlice, which moves the
 * page strip and lights the matching one of two page indicators.
 */
namespace InGameCommunity
{
    using UnityEngine;

    public class Tutorial : PopUpMessageBase
    {
        /// <summary>
        /// 整個教學巨集轉動Ｙ軸
        /// </summary>
        [SerializeField]
        GameObject m_PageCollectionGO;

        /// <summary>
        /// 兩個亮亮的物件
        /// </summary>
        [SerializeField]
        GameObject[] m_PageLightGOAry;

        [SerializeField]
        SliceControl m_SliceCtrl;


        Coroutine m_PageCarouselCoroutine;
        bool m_bIsRightPage = false;

        void Start()
        {
            // Starts on the first page with indicator 0 lit.
            m_PageLightGOAry[0].SetActive(true);
            m_PageLightGOAry[1].SetActive(false);

            m_SliceCtrl.OnEventHappening = new SliceControl.EventHappening(OnSlice);
        }

        /// <summary>
        /// Only LEFT and RIGHT swipes act; other slice types and _fWeight are ignored.
        /// </summary>
        public void OnSlice(SliceControl.SliceType _type, float _fWeight)
        {
            if (_type == SliceControl.SliceType.RIGHT)
            {
                m_bIsRightPage = true;
                TweenAnimation();
            }
            else if (_type == SliceControl.SliceType.LEFT)
            {
                m_bIsRightPage = false;
                TweenAnimation();
            }
        }

        /// <summary>
        /// 用唬唬的方式實作翻頁
        /// </summary>
        private void TweenAnimation()
        {
            // A RIGHT swipe shows the first page at x 0, and a LEFT swipe shows the second page at
            // x -734. The flag is flipped afterwards, so it ends up holding the opposite of the
            // swipe just handled.
            if (m_bIsRightPage)
            {
                m_PageCollectionGO.transform.localPosition = Vector3.zero;
                m_PageLightGOAry[0].SetActive(true);
                m_PageLightGOAry[1].SetActive(false);
                m_bIsRightPage = false;
            }
            else
            {
                m_PageCollectionGO.transform.localPosition = new Vector3(-734, 0, 0);
                m_PageLightGOAry[0].SetActive(false);
                m_PageLightGOAry[1].SetActive(true);
                m_bIsRightPage = true;
            }
        }
    }
}
