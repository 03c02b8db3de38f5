/*
 * Holds the announcement list behind a carousel: ParserData turns a server JSON object into
 * AnnouncementMessageData entries and reports through ParserDataSuccess, and GetNextData and
 * GetPreviousData step a shared cursor around the list in both directions, wrapping at either end.
 * The cursor starts at -1, so the first GetNextData call returns entry 0. ParserData only appends,
 * so callers run Reset first to destroy old picture textures and empty the list. Clean differs
 * from Reset: it asks each entry to clean itself but keeps the list and the cursor.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SolleZa
{
    public class EventSystem_AnnouncementCtrl
    {
        /// <summary>
        /// Raised once at the end of ParserData with true only if at least one entry was added;
        /// ParserData does nothing at all while this has no subscriber.
        /// </summary>
        public System.Action<bool> ParserDataSuccess;
        private List<AnnouncementMessageData> m_AnnounceDataList = new List<AnnouncementMessageData>();
        /// <summary>
        /// Cursor into m_AnnounceDataList; -1 means nothing has been shown since the last Reset.
        /// </summary>
        private int m_iNowDataIndex = -1;
        /// <summary>
        /// Seconds between automatic page turns; replaced on every parse, and 4 is used when the
        /// data gives 0 or omits it.
        /// </summary>
        private float m_fCarouselTime = 4f;

        public float fCarouselTime => m_fCarouselTime;

        public List<AnnouncementMessageData> AnnounceDataList { get { return m_AnnounceDataList; } }

        public int iAnnounceCount
        {
            get
            {
                if (m_AnnounceDataList != null)
                {
                    return m_AnnounceDataList.Count;
                }

                return 0;
            }
        }

        public int iNowDataIndex { get { return m_iNowDataIndex; } }

        /// <summary>
        /// Destroys each entry's downloaded texture before clearing, so the textures are not left
        /// alive after their entries are dropped, and rewinds the cursor so the next GetNextData
        /// starts at entry 0.
        /// </summary>
        public void Reset()
        {
            m_iNowDataIndex = -1;
            for (int i = 0; i < m_AnnounceDataList.Count; i++)
            {
                if (m_AnnounceDataList[i].m_Pic != null)
                {
                    UnityEngine.Object.Destroy(m_AnnounceDataList[i].m_Pic);
                }
            }

            m_AnnounceDataList.Clear();
        }
        /// <summary>
        /// Moves forward with wrap-around: with 3 entries and the cursor at 2, it becomes 3, which
        /// is out of range, so it goes back to 0.
        /// </summary>
        public AnnouncementMessageData GetNextData()
        {
            if (m_AnnounceDataList == null)
            {
                return null;
            }

            m_iNowDataIndex++;
            if (m_iNowDataIndex >= m_AnnounceDataList.Count)
            {
                m_iNowDataIndex = 0;
            }

            return m_AnnounceDataList[m_iNowDataIndex];
        }

        /// <summary>
        /// Moves backward with wrap-around: from 0 (or from -1 after Reset) the cursor becomes
        /// negative and is set to Count - 1, the last entry.
        /// </summary>
        public AnnouncementMessageData GetPreviousData()
        {
            if (m_AnnounceDataList == null)
            {
                return null;
            }

            m_iNowDataIndex--;
            if (m_iNowDataIndex < 0)
            {
                m_iNowDataIndex = m_AnnounceDataList.Count - 1;
            }

            return m_AnnounceDataList[m_iNowDataIndex];
        }

        public void ParserData(JSON _JsData)
        {
            // With no listener the parse result could not be reported, so the data is not read.
            if (ParserDataSuccess == null) { return; }
            bool isSucc = false;
            if (_JsData == null)
            {
                ParserDataSuccess(isSucc);
                return;
            }

            // An object with no fields counts as a failed parse, and no carousel time is read.
            if (_JsData.fields == null || _JsData.fields.Count <= 0)
            {
                ParserDataSuccess(isSucc);
                return;
            }
            AnnouncementMessageData data;

            var ary = _JsData.ToArray<JSON>("announcement_data");
            // A carousel time of 0, including a missing key, falls back to the default of 4
            // seconds.
            if (_JsData.ToFloat("carousel_time") != 0)
            {
                m_fCarouselTime = _JsData.ToFloat("carousel_time");
            }
            else
            {
                m_fCarouselTime = 4f;
            }
            if (ary != null && ary.Length > 0)
            {
                for (int i = 0; i < ary.Length; i++)
                {
                    JSON js = ary[i];
                    data = new AnnouncementMessageData();

                    data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NONE;

                    // The type is upper-cased before matching, so "web" and "Web" both give WEB;
                    // an unknown value gives NONE, which later hides the page button and makes a
                    // click do nothing.
                    switch (js.ToString("type").ToUpper())
                    {
                        case "MACHINE":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.MACHINE;
                            break;

                        case "WEB":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.WEB;
                            break;

                        case "PRODUCT":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.PRODUCT;
                            break;

                        case "SCRATCH_LOTTERY":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.SCRATCH_LOTTERY;
                            break;

                        case "HR_LOBBY":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.HR_LOBBY;
                            break;

                        case "FISH_HUNTER_LOBBY":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.FISH_HUNTER_LOBBY;
                            break;

                        case "TOURNAMENT_LOBBY":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.TOURNAMENT_LOBBY;
                            break;

                        case "GAME_CENTER_LOBBY":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.GAME_CENTER_LOBBY;
                            break;

                        case "MYSTERY_STORE":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.MYSTERY_STORE;

                            break;
                        case "PIGGY_BANK":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.PIGGY_BANK;
                            break;

                        case "DRAGON_BOAT":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.DRAGON_BOAT;
                            break;

                        case "NOVICE_LOGIN_MISSION":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NOVICE_LOGIN_MISSION;
                            break;

                        case "NOVICE_LOGIN_MISSION_2":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NOVICE_LOGIN_MISSION_2;
                            break;

                        case "NOVICE_LEVEL_MISSION":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NOVICE_LEVEL_MISSION;
                            break;

                        case "FIFA_WORLD_CUP":
                            data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.FIFA_WORLD_CUP;
                            break;

                        default: data.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NONE; break;

                    }

                    data.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTOM_CENTER;


                    // Unlike the type, the button position is matched case-sensitively; anything
                    // other than the two exact strings centres the button.
                    switch (js.ToString("btn_pos"))
                    {
                        case "BOTTOM_RIGHT":
                            data.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTOM_RIGHT;
                            break;

                        case "BOTTOM_LEFT":
                            data.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTON_LEFT;
                            break;
                        default: data.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTOM_CENTER; break;

                    }

                    data.m_sBtnMsg = js.ToString("btn_msg");
                    data.m_sPicUrl = js.ToString("pic_url");
                    data.m_sWebUrl = js.ToString("web_url");
                    data.m_iMachineName = js.ToString("machine_name");
                    data.m_sID = js.ToString("announce_id");

                    // Entries keep the JSON array order, which is also the order of carousel pages
                    // and picture downloads.
                    m_AnnounceDataList.Add(data);
                    isSucc = true;
                }
            }

            if (ParserDataSuccess != null)
            {
                ParserDataSuccess(isSucc);
            }
        }

        /// <summary>
        /// Leaves the list and cursor intact; Reset is what empties them.
        /// </summary>
        public void Clean()
        {
            for (int i = 0; i < m_AnnounceDataList.Count; i++)
            {
                if (m_AnnounceDataList[i] != null)
                {
                    m_AnnounceDataList[i].Clean();
                }
            }
        }
    }
}
