/*
 * Schedules and cancels one local notification per boat from a boat status JSON. A stored flag per
 * boat key means a schedule or cancel for the same boat is skipped when the flag already matches.
 * The single shared instance is created eagerly. Status 0 cancels, status 2 with a wait_time
 * schedules, and other statuses are ignored.
 */
using UnityEngine;

namespace FH_FishBoat
{
    public class FH_FishBoatPushManager
    {
        /// <summary>
        /// Local to this class and separate from the BoatType used by the boards; it has no NON
        /// value.
        /// </summary>
        public enum BoatType
        {
            NORMAL = 0,
            VIP,
        }

        private static FH_FishBoatPushManager _instance = new FH_FishBoatPushManager();
        public static FH_FishBoatPushManager Instance {
            get {
                return _instance;
            }
        }

        private LocalNotificationBuilder m_LocalNotificationBuilder = LocalNotificationBuilder.Ctrl;
        private string m_sPushID = "FH_FishBoatPushID";
        /// <summary>
        /// Added to the wait time; e.g. a wait_time of 600.9 is truncated to 600 and scheduled at
        /// 780.
        /// </summary>
        private int m_iNotificationTime = 3 * 60;

        public void PushNotification(JSON PushJson, BoatType Type = BoatType.NORMAL)
        {
            switch (PushJson.ToInt("status"))
            {
                case 0:
                    CancelNotification(PushJson.ToString("boat_id"));
                    break;
                case 2:
                    if (PushJson.fields.ContainsKey("wait_time"))
                    {
                        // Normal boats get a reminder only below VIP level 3; VIP boats always do.
                        if ((Type == BoatType.NORMAL && UserData.Instance.m_iVIPLv < 3) || Type == BoatType.VIP)
                        {
                            SetNotification(PushJson.ToInt("boat_type"), PushJson.ToString("boat_id"), (int)PushJson.ToDouble("wait_time"));
                        }
                    } 
                    break;
            }
        }

        public void SetNotification(int _iBoatType, string _sBoatID, int _iPushTime)
        {
            // The key is the prefix plus the boat id, e.g. boat 7 gives FH_FishBoatPushID7; a
            // stored 1 means already scheduled.
            string sKey = m_sPushID + _sBoatID;
            if (Local.GetInt(sKey) == 1)
            {
                return;
            }
            _iPushTime += m_iNotificationTime;
            string tem_title = MultLang.GetText(MultLangSet.Comm, Txt.APP_NOTIFY_TITLE);
            string tem_content = GetPushContent(_iBoatType);
            if (m_LocalNotificationBuilder != null)
            {
                Local.SetInt(sKey, 1);
                m_LocalNotificationBuilder.SetNotificationOnSchedule(sKey, tem_title, tem_content, null, null, _iPushTime, 0);
            }
        }

        /// <summary>
        /// Acts only when the stored flag is not 0, then clears it and cancels the notification
        /// under the same key.
        /// </summary>
        public void CancelNotification(string _iBoatID) {
            string sKey = m_sPushID + _iBoatID;           
            if (Local.GetInt(sKey) == 0)
            {
                return;
            }
            if(m_LocalNotificationBuilder != null)
            {
                Local.SetInt(sKey, 0);
                m_LocalNotificationBuilder.CancleNotificationOnSchedule(sKey, 0);
            }
        }

        /// <summary>
        /// Fills the push template with the name for boat type 0 to 3, or the default name for any
        /// other value; a null name yields an empty string.
        /// </summary>
        private string GetPushContent(int _iType)
        {
            string tem_content = MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_PUSH);
            string tem_Name = string.Empty;
            switch (_iType)
            {
                case 0:
                    tem_Name = MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_NEMO);
                    break;
                case 1:
                    tem_Name = MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_TACO);
                    break;
                case 2:
                    tem_Name = MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_SHARK);
                    break;
                case 3:
                    tem_Name = MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_OC_KING);
                    break;
                default:
                    tem_Name = MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_DEFAULT);
                    break;
            }

            if (tem_Name == null) {
                return string.Empty;
            }
            return string.Format(tem_content, tem_Name);                     
        }
    }
}
