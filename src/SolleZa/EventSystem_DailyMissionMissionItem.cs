namespace SolleZa
{
    using UnityEngine;
    
    /// <summary>
    /// 每日任務 - 物件
    /// </summary>
    public class EventSystem_DailyMissionMissionItem : MonoBehaviour
    {
        #region Serialize:
        [SerializeField] private EventSystem_DailyMissionMainPage   m_MainPage          = null;
        [SerializeField] private UILabel[] m_MissionNameAry             = null;
        [SerializeField] private UISprite m_FinishedSprite              = null;
        [SerializeField] private UILabel m_CurrentAndTargetLabel        = null;
        [SerializeField] private UILabel[] m_NeedColorChangedLabelAry   = null;
        [SerializeField] private Transform m_UnfinishedTf               = null;
        [SerializeField] private Transform m_FinishedTf                 = null;
        #endregion

        #region Const:
        [SerializeField] private Color m_NormalColor    = default(Color);
        [SerializeField] private Color m_FinishedColor  = default(Color);
        #endregion

        #region Variable:
        private DailyMissionMissoinData m_Data = null;
        #endregion

        /// <summary>
        /// Stores the mission data, then fills the name, the progress text and the finished state
        /// in that order; each step reads the stored data.
        /// </summary>
        public void Root(DailyMissionMissoinData _Data)
        {
            this.m_Data = _Data;

            // Mission Name
            this.SetMissionNameLabel();

            // Current / Target Label
            this.SetCurrentAndTargetLabel();

            // Finish or Not
            this.SetMissionFinish();
        }

        /// <summary>
        /// Destroys this whole row, which is how the main page's Clean removes mission rows.
        /// </summary>
        public void Clean()
        {
            Destroy(this.gameObject);
        }

        private void SetMissionNameLabel()
        {
            for(int i = 0; i < m_MissionNameAry.Length; i++)
            {
                // Every name label gets the same text, so each label variant shows the same
                // mission.
                m_MissionNameAry[i].text = m_Data.sName;
            }
        }

        private void SetCurrentAndTargetLabel()
        {
            // Builds text such as "(2/5)" for 2 of 5 done, using the doubles' default string form.
            string sValue = "(" + m_Data.dCurrentTimes + "/" + m_Data.dTargetTimes + ")";
            m_CurrentAndTargetLabel.text = sValue;
        }

        private void SetMissionFinish()
        {
            // The finished and unfinished groups are always set opposite to each other, so exactly
            // one of the two is shown.
            this.m_UnfinishedTf.gameObject.SetActive(!this.m_Data.isFinish);
            this.m_FinishedTf.gameObject.SetActive(this.m_Data.isFinish);

            this.m_FinishedSprite.enabled = this.m_Data.isFinish;

            // Color
            Color _Color = (this.m_Data.isFinish) ? m_FinishedColor : m_NormalColor;
            for (int i = 0; i < this.m_NeedColorChangedLabelAry.Length; i++)
            {
                this.m_NeedColorChangedLabelAry[i].color = _Color;
            }
        }

        public void ClickMission()
        {
            // Passes the mission number and whether the mission is still unfinished back to the
            // main page.
            m_MainPage.ClickMission(this.m_Data.iMissionNo, !this.m_Data.isFinish);
        }
    }
}
