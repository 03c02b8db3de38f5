/*
 * Holds piggy-bank state read from JSON: a countdown in seconds, a picture URL, the maximum
 * reward, and the current reward capped at that maximum. The countdown is anchored to Time.time at
 * construction. The iColdDownTime getter recomputes the remaining time on every read and returns
 * it as a formatted string.
 */
using UnityEngine;

namespace SolleZa
{
    public class PiggyBankData
    {
        private float m_fBaseTime;

        private int m_iColdDownTime;    //總計時間(秒)
        private int m_iShowTime;

        private double m_dBackMoney;
        private double m_dMaxReward;

        private int m_iDays;
        private int m_iHours;
        private int m_iMinutes;
        private int m_iSeconds;

        private string m_sPicUrl = string.Empty;
        private string m_TimeLabel = string.Empty;

        public PiggyBankData(JSON Data)
        {
            // Elapsed time is measured from this moment, not from when the server produced the
            // data.
            m_fBaseTime = Time.time;

            m_iColdDownTime = Data.ToInt("count_down_time");
            m_sPicUrl = Data.ToString("pic_url");
            m_dMaxReward = Data.ToDouble("max_reward");

            m_dBackMoney = Data.ToDouble("current_reward");
            // The current reward is clamped to the max; for example, 1200 with a max of 1000
            // becomes 1000.
            if (m_dBackMoney > m_dMaxReward)
            {
                m_dBackMoney = m_dMaxReward;
            }
        }

        public double dBackMoney
        {
            get
            {
                return this.m_dBackMoney;
            }
        }

        public double dMaxMoney
        {
            get
            {
                return this.m_dMaxReward;
            }
        }

        public string sPicUrl
        {
            get
            {
                return this.m_sPicUrl;
            }
        }

        public string iColdDownTime
        {
            get
            {
                m_iShowTime = (int)(m_iColdDownTime - (Time.time - m_fBaseTime));//倒數計時

                // Once time runs out, the padded all-zero string is returned on every read.
                if (m_iShowTime < 0)
                {
                    return "      00" + ":" + "00" + ":" + "00";
                }
                // Splits the seconds into parts; for example, 90061 gives 1 day, 1 hour, 1 minute
                // and 1 second.
                m_iDays = m_iShowTime / 86400;
                m_iHours = (m_iShowTime / 3600 % 24);
                m_iMinutes = (m_iShowTime / 60 % 60);
                m_iSeconds = (m_iShowTime % 60);

                // Under one day the result is padded with six spaces and shows hh:mm:ss. Otherwise
                // it shows days with suffixes, such as 01d : 01h : 01m : 01s.
                if (m_iDays == 0)
                {
                    return "      " + (m_iHours).ToString("00") + ":" + (m_iMinutes).ToString("00") + ":" + (m_iSeconds).ToString("00");
                }
                else
                {
                    return (m_iDays).ToString("00") + "d : " + (m_iHours).ToString("00") + "h : " + (m_iMinutes).ToString("00") + "m : " + (m_iSeconds).ToString("00") + "s";
                }
            }
        }
    }

}
