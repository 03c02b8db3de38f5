/*
 * Drives two NGUI wheels for choosing a month and a day and builds a month-day string from them.
 * Centering callbacks record the label text of the centered month and day. Each time a wheel
 * stops, DayLimit enables the confirm button once both are chosen and, when the month's length
 * changes, hides or restores the day-30 and day-31 entries and recenters the day wheel. The
 * default placeholder entries are removed on the first drag of each wheel, and CheckDay validates
 * the final pair.
 */
using UnityEngine;

    public class DayScrollCtrl : MonoBehaviour
    {
        public GameObject m_DayDefaultObj;
        public GameObject m_MonthDefaultObj;
        public UICenterOnChild m_MonthGrid;
        public UICenterOnChild m_DayGrid;
        public UIButton m_Btn;
        public GameObject m_ThirtyObj, m_ThirtyOneObj;
        public UIScrollView m_MonthScrollView;
        public UIScrollView m_DayScrollView;
        public GameObject m_DayNotUseObj;
        /// <summary>
        /// Text of the centered month and day labels; the value "-" means not chosen yet.
        /// </summary>
        string m_sMonth = string.Empty, m_sDay = string.Empty;
        private string m_sMonthState;
        /// <summary>
        /// Month length in effect after the last DayLimit, starting at "31"; compared with
        /// m_sMonthState to detect a change.
        /// </summary>
        string m_sMonthSwitch = "31";
        public Transform m_DayOneObj;
        [System.NonSerialized]
        public string m_sBirthDate = string.Empty;
        Transform m_NowDayTrans;
        int m_iBtnCount;

        // Use this for initialization
        void Start()
        {
            // Sets the key to 1 on each open; DontShowAgain toggles it.
            PlayerPrefs.SetInt("DontShowLuckyDay", 1);
            // The confirm button stays disabled until DayLimit sees both a month and a day other
            // than "-".
            BaseFunc.SetButtonEnble(m_Btn, false);
            if (DownBarManager.MonoRef != null)
                DownBarManager.MonoRef.SetBirthNoticeDisplay(true);

            m_MonthScrollView.onStoppedMoving += DayLimit;
            m_DayScrollView.onStoppedMoving += DayLimit;
            m_MonthScrollView.onDragStarted += RemoveMonthDefault;
            m_DayScrollView.onDragStarted += RemoveDayDefault;
            m_MonthGrid.onCenter += CenterMon;
            m_DayGrid.onCenter += CenterDay;
        }
        private void OnDestroy()
        {
            m_MonthScrollView.onStoppedMoving -= DayLimit;
            m_DayScrollView.onStoppedMoving -= DayLimit;
            m_MonthScrollView.onDragStarted -= RemoveMonthDefault;
            m_DayScrollView.onDragStarted -= RemoveDayDefault;
            m_MonthGrid.onCenter -= CenterMon;
            m_DayGrid.onCenter -= CenterDay;
        }
        void CenterMon(GameObject center)
        {
            m_sMonth = center.GetComponent<UILabel>().text;
            // Enlarges the centered month label.
            center.GetComponent<UILabel>().fontSize = 80;
        }
        void CenterDay(GameObject center)
        {
            m_sDay = center.GetComponent<UILabel>().text;
            // Kept so SetDayPosition can return to the same day after relayout.
            m_NowDayTrans = center.transform;
        }
        void DayLimit()
        {
            // Refreshes m_sMonthState from the centered month before comparing it with the
            // previous length.
            CheckMonth();

            if (m_sMonth != "-" && m_sDay != "-")
                BaseFunc.SetButtonEnble(m_Btn, true);
            else
                BaseFunc.SetButtonEnble(m_Btn, false);

            // Relayout only when the length category changes: moving from "01" to "03" keeps "31"
            // and does nothing, while "01" to "02" gives "29" and removes days 30 and 31.
            if (m_sMonthSwitch != m_sMonthState)
            {
                switch (m_sMonth)
                {
                    case null:
                        break;
                    // February allows 29 days so that 0229 is accepted.
                    case "02": //月份至2月 長度29天                
                        RemoveDays(m_ThirtyObj);
                        RemoveDays(m_ThirtyOneObj);
                        m_sMonthState = "29";
                        SetDayPosition();
                        break;
                    case "04"://小月 長度30天
                    case "06":
                    case "09":
                    case "11":                     
                        RemoveDays(m_ThirtyOneObj);
                        RecoverDays(m_ThirtyObj);
                        m_sMonthState = "30";
                        SetDayPosition();
                        break;
                    default:// 一、三、五、七、八、十、十二 大月 長度31天
                        RecoverDays(m_ThirtyObj);
                        RecoverDays(m_ThirtyOneObj);
                        m_sMonthState = "31";
                        SetDayPosition();
                        break;
                }
            }
            // Remembered for the next DayLimit comparison.
            m_sMonthSwitch = m_sMonthState;
        }
        void SetDayPosition()
        {
            // Copied first because Recenter centers the grid again and can raise onCenter, which
            // rewrites m_sDay and m_NowDayTrans.
            Transform NowDayTrans = m_NowDayTrans;
            string NowDay = m_sDay;
            m_DayGrid.GetComponent<UIWrapContent>().SortAlphabetically();
            m_DayGrid.Recenter();
            if (m_sMonthState == "29")
            {
                // A day the new month lacks falls back to day one: day "31" with month "04"
                // becomes "01" and the wheel centers on m_DayOneObj.
                if (NowDay == "30" || NowDay == "31")
                {
                    m_sDay = "01";
                    NowDayTrans = m_DayOneObj.transform;
                }
            }
            else if (m_sMonthState == "30")
            {
                if (NowDay == "31")
                {
                    m_sDay = "01";
                    NowDayTrans = m_DayOneObj.transform;
                }
            }
            m_DayGrid.CenterOn(NowDayTrans);
        }
        void SetMonthPosition()
        {
            m_MonthGrid.GetComponent<UIWrapContent>().SortAlphabetically();
            m_MonthScrollView.ResetPosition();
            m_MonthGrid.Recenter();
        }
        void RemoveDayDefault()
        {
            // Unsubscribes itself, so the placeholder is removed only on the first drag.
            m_DayScrollView.onDragStarted -= RemoveDayDefault;
            m_DayDefaultObj.GetComponent<UILabel>().enabled = false;
            // Reparented out of the grid so the wrap content no longer lays it out; re-sorting and
            // recentering then close the gap.
            m_DayDefaultObj.transform.parent = m_DayNotUseObj.transform;
            m_DayGrid.GetComponent<UIWrapContent>().SortAlphabetically();
            m_DayGrid.Recenter();
        }

        void RemoveMonthDefault()
        {
            m_MonthScrollView.onDragStarted -= RemoveMonthDefault;
            m_MonthDefaultObj.GetComponent<UILabel>().enabled = false;
            m_MonthDefaultObj.transform.parent = m_DayNotUseObj.transform;
            m_MonthGrid.GetComponent<UIWrapContent>().SortAlphabetically();
            m_MonthGrid.Recenter();
        }
        void RemoveDays(GameObject Date)
        {
            // Hidden and moved out of the grid so the wrap content and centering skip it;
            // RecoverDays reverses both steps.
            Date.GetComponent<UILabel>().alpha = 0;
            Date.transform.parent = m_DayNotUseObj.transform;
        }
        void RecoverDays(GameObject Date)
        {
            Date.GetComponent<UILabel>().alpha = 1;
            Date.transform.parent = m_DayGrid.transform;
        }
        void CheckMonth()
        {
            switch (m_sMonth)
            {
                case null:
                // An unchosen or empty month is treated as a 31-day month.
                case "-": // 月份還沒轉到歸0
                case "":
                    m_sMonthState = "31";
                    break;
                case "02": //月份至2月 長度29天                
                    m_sMonthState = "29";
                    break;
                case "04": // 小月 長度30天
                case "06":
                case "09":
                case "11":
                    m_sMonthState = "30";
                    break;
                default: // 大月 長度31天
                    m_sMonthState = "31";
                    break;
            }
        }



        public bool CheckDay()
        {
            // Built before validation, so it is set even when false is returned: month "04" with
            // day "31" gives "0431" and false, while "02" with "29" gives "0229" and true.
            m_sBirthDate = m_sMonth + m_sDay;
            switch (m_sMonth)
            {
                case null:
                case "-": // 月份還沒轉到歸0
                case "":
                    return false;
                case "02": //月份至2月 長度29天
                    if (m_sDay == "30" || m_sDay == "31") return false;
                    break;
                case "04": // 小月 長度30天
                case "06":
                case "09":
                case "11":
                    if (m_sDay == "31") return false;
                    break;
            }

            return true;
        }
        public void DontShowAgain()
        {
            // Toggles between 1 and 0; any other stored value becomes 1.
            if (PlayerPrefs.GetInt("DontShowLuckyDay") == 1)
                PlayerPrefs.SetInt("DontShowLuckyDay", 0);
            else
                PlayerPrefs.SetInt("DontShowLuckyDay", 1);
        }
    }
