/*
 * Switches the screen layout between main game and free game. Each show method sets the wheel
 * block, trace root, symbol show root and frame root to the same scale. It moves the wheel block
 * and trace root, cross-fades the two background images and toggles the matching wheel
 * backgrounds, foregrounds, collect area and feature area.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 控制切換場景：主遊戲、免費遊戲
    /// </summary>
    public class G95_SceneryCtrl : MonoBehaviour
    {
        #region reference

        [SerializeField]
        private GameObject m_WheelBlockObj;

        [SerializeField]
        private GameObject m_TraceRoot;

        [SerializeField]
        private GameObject m_SymbolShowRoot;

        [SerializeField]
        private GameObject m_FrameRoot;

        [Header ("MainGame")]
        [SerializeField]
        private Image m_MGBackground;

        [SerializeField]
        private GameObject m_MGWheelBackground;

        [SerializeField]
        private GameObject m_MGForeground;

        [Header ("FreeGame")]
        [SerializeField]
        private Image m_FGBackground;

        [SerializeField]
        private GameObject m_FGWheelBackground;

        [SerializeField]
        private GameObject m_FGForeground;

        [SerializeField]
        private GameObject m_SymbolCollectArea;

        [SerializeField]
        private GameObject m_FeatureArea;

        #endregion

        #region data

        /// <summary>
        /// The free-game layout shrinks everything to 0.9 and lowers it from y 4 to y -16; the
        /// main-game layout uses full scale.
        /// </summary>
        private readonly Vector3 m_WheelBlockFGScale = new Vector3(0.9f, 0.9f, 0.9f);
        private readonly Vector3 m_WheelBlockMGScale = new Vector3(1f, 1f, 1f);
        private readonly Vector3 m_WheelBlockFGPos = new Vector3(0f, -16f, 0f);
        private readonly Vector3 m_WheelBlockMGPos = new Vector3(0f, 4f, 0f);
        /// <summary>
        /// Trace root positions follow the wheel block's x and y but sit at z 100.
        /// </summary>
        private readonly Vector3 m_TraceRootFGPos = new Vector3(0f, -16f, 100f);
        private readonly Vector3 m_TraceRootMGPos = new Vector3(0f, 4f, 100f);

        #endregion

        #region monobehaviour

        private void Awake()
        {
            // The free-game background stays active with its alpha set to 0 at once, so later
            // CrossFadeAlpha calls can fade it in and out instead of switching the object on and
            // off.
            m_FGBackground.gameObject.SetActive(true);
            m_FGBackground.CrossFadeAlpha(0f, 0f, false);
        }

        #endregion

        #region public function

        /// <summary>
        /// 顯示主遊戲場景資源圖
        /// </summary>
        public void ShowMaingameScenery()
        {
            // 圖層
            m_WheelBlockObj.transform.localScale = m_WheelBlockMGScale;
            m_WheelBlockObj.transform.localPosition = m_WheelBlockMGPos;
            m_TraceRoot.transform.localScale = m_WheelBlockMGScale;
            m_TraceRoot.transform.localPosition = m_TraceRootMGPos;
            // The symbol show root and frame root are only rescaled; their positions are left as
            // they are.
            m_SymbolShowRoot.transform.localScale = m_WheelBlockMGScale;
            m_FrameRoot.transform.localScale = m_WheelBlockMGScale;

            // 背景圖
            m_MGBackground.CrossFadeAlpha(1f, 0f, false);

            // 輪帶置底
            m_FGBackground.CrossFadeAlpha(0f, 0.3f, false);
            // The main background was made opaque instantly, so while the free-game background
            // fades out over 0.3 s the main one shows through beneath it.
            m_MGForeground.SetActive(true);
            m_MGWheelBackground.SetActive(true);

            // 輪帶置面
            m_FGWheelBackground.SetActive(false);
            m_FGForeground.SetActive(false);

            // 特殊圖示吸付區
            m_SymbolCollectArea.SetActive(false);

            // 特殊區
            m_FeatureArea.SetActive(false);
        }

        /// <summary>
        /// 顯示免費遊戲場景資源圖
        /// </summary>
        public void ShowFreeGameScenery()
        {
            // 圖層
            m_WheelBlockObj.transform.localScale = m_WheelBlockFGScale;
            m_WheelBlockObj.transform.localPosition = m_WheelBlockFGPos;
            m_TraceRoot.transform.localScale = m_WheelBlockFGScale;
            m_TraceRoot.transform.localPosition = m_TraceRootFGPos;
            m_SymbolShowRoot.transform.localScale = m_WheelBlockFGScale;
            m_FrameRoot.transform.localScale = m_WheelBlockFGScale;

            // 背景圖
            m_FGBackground.CrossFadeAlpha (1f, 0.3f, false);

            // 輪帶置底
            m_FGWheelBackground.SetActive(true);
            m_FGForeground.SetActive(true);

            // 特殊圖示吸付區
            m_SymbolCollectArea.SetActive(true);

            // 特殊區
            m_FeatureArea.SetActive(true);

            // 輪帶置面
            m_MGForeground.SetActive(false);
            m_MGWheelBackground.SetActive(false);

            // 消除主遊戲背景
            Invoke("DelayToHideMG", 0.3f);
        }
        #endregion

        #region private function

        /// <summary>
        /// Reached only through Invoke by name, 0.3 s after ShowFreeGameScenery, matching the
        /// free-game fade so the main background stays under it until the fade ends; the string
        /// passed to Invoke must match this method's name.
        /// </summary>
        private void DelayToHideMG()
        {
            m_MGBackground.CrossFadeAlpha(0f, 0f, false);
        }

        #endregion
    }
}
