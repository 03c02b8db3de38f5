/*
 * Fills the text fields for bet levels and bonus multipliers from the golden symbol controller and
 * the feature symbol manager. Awake caches the array lengths, and OnEnable calls Init. Init sets
 * m_IsInited only when the game manager exists, so an enable that comes before the manager retries
 * on later enables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G82_InfoBet : MonoBehaviour 
    {                       
        #region 在Editor設定資訊區
        [SerializeField] private Text[] m_BetTextAry = null;
        [SerializeField] private MultiBonusItem[] m_MultiBonusAry = null;
        #endregion 在Editor設定資訊區

        #region 動態生成相關參數區
        /// <summary>
        /// Lengths cached in Awake; the loops below use them as their bounds.
        /// </summary>
        private int m_BetTextAryLength = 0;
        private int m_BonusTextListLength = 0;
        protected bool m_IsInited = false;

        [System.Serializable]
        private class MultiBonusItem
        {
            /// <summary>
            /// Text fields for one bonus group, filled in order from one array of ShowBonus.
            /// </summary>
            public Text[] BonusTextAry;
        }
        #endregion 動態生成相關參數區

        #region 基礎function區
        private void Awake()
        {
            m_BetTextAryLength = m_BetTextAry.Length;
            m_BonusTextListLength = m_MultiBonusAry.Length;
            m_IsInited = false;
        }

        private void OnEnable()
        {
            Init();
        }
        #endregion 基礎function區

        #region function
        /// <summary>
        /// 初始显示倍数与Bonus
        /// </summary>
        protected virtual void Init()
        {
            if (G82_GameManager.MonoRef != null)
			{
                // Texts are filled only once, on the first enable that finds the game manager.
                if (m_IsInited == false)
                {
                    ShowBetLevel(G82_GameManager.MonoRef.GoldSymbolCtrl.GetTotalBetAry());
                    if (m_BonusTextListLength > 0)
                    {
                        ShowBonus(G82_GameManager.MonoRef.FeatureSymManager.GetGFeatureBonusList());
                    }
                }
                m_IsInited = true;
            }
        }

        /// <summary>
        /// 顯示押注等級
        /// </summary>
        /// <param name="ValueAry">需要顯示的押注金額</param>
        public void ShowBetLevel(double[] ValueAry)
        {
            // The loop runs over the text count, so ValueAry must be at least that long;
            // GetTotalBetAry gives the highest bet first. "N0" drops decimals and groups
            // thousands, e.g. 1500 gives "1,500" under a comma-grouping culture.
            for (int LoopIndex = 0; LoopIndex < m_BetTextAryLength; LoopIndex++)
            {
                m_BetTextAry[LoopIndex].text = ValueAry[LoopIndex].ToString("N0");
            }
        }

        /// <summary>
        /// 顯示Bonus倍數
        /// </summary>
        /// <param name="ValueList">需要顯示的bonus數，第一個為Gbonus，第二個之後為倍數Bonus</param>
        private void ShowBonus(List<double[]> ValueList)
        {
            // ValueList must hold at least as many arrays as there are bonus groups.
            for (int LoopList = 0; LoopList < m_BonusTextListLength; LoopList++)
            {
                for (int LoopIndex = 0; LoopIndex < ValueList[LoopList].Length; LoopIndex++)
                {
                    // Values beyond a group's text count are ignored.
                    if (LoopIndex < m_MultiBonusAry[LoopList].BonusTextAry.Length)
                    {
                        m_MultiBonusAry[LoopList].BonusTextAry[LoopIndex].text = ValueList[LoopList][LoopIndex].ToString();
                    }
                }
            }
        }
        #endregion function
    }
}
