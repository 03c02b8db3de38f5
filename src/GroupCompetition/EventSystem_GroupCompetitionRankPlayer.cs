/*
 * Fills one recycled row of the ranking list from a JSON entry and opens that player's profile
 * when the row is clicked. A row shows the rank with a color for the top three, the score, the
 * nickname, a country flag and a third-party profile picture. The wrap list reuses row objects, so
 * the row remembers the last user id it showed and reloads the picture only when that id changes.
 * Any field missing from an entry leaves that label as the row last showed it.
 */
using UnityEngine;


namespace GroupCompetition
{
        public class EventSystem_GroupCompetitionRankPlayer : MonoBehaviour
        {
                [Header("Object Reference")]
                [Tooltip("排名的 UI Label")]
                [SerializeField]
                UILabel m_RankLabel;
                [Tooltip("分數的 UI Label")]
                [SerializeField]
                UILabel m_ScoreLabel;
                [Tooltip("玩家名稱的 UI Label")]
                [SerializeField]
                UILabel m_NameLabel;
                [Tooltip("國旗的 UI Sprite")]
                [SerializeField]
                UISprite m_FlagSprite;
                [Tooltip("玩家頭像")]
                [SerializeField]
                UserFBPic m_UserFBPic;

                [Space(10)]
                [Header("Parameters Setting")]
                [Tooltip("第一名 Rank Label 的顏色")]
                [SerializeField]
                Color32 m_1stRankLabelColor32;

                [Tooltip("第二名 Rank Label 的顏色")]
                [SerializeField]
                Color32 m_2ndRankLabelColor32;

                [Tooltip("第三名 Rank Label 的顏色")]
                [SerializeField]
                Color32 m_3rdRankLabelColor32;

                [Tooltip("其他名次 Rank Label 的顏色")]
                [SerializeField]
                Color32 m_otherRankLabelColor32;




                /// <summary>
                /// True when the entry's user_id matches the one this row last showed; it decides
                /// whether the picture is reloaded.
                /// </summary>
                bool m_bIsSameUser = false;

                /// <summary>
                /// User id last shown in this row; it is also the id passed to the profile popup.
                /// </summary>
                string m_strUserID = string.Empty;



                /// <summary>
                /// 設定資料
                /// </summary>
                public void SetData(JSON _data)
                {
                        // Reactivates a row that OnInitializePrizeItem may have hidden earlier.
                        gameObject.SetActive(true);

                        // Without user_id, m_bIsSameUser keeps its value from the previous call,
                        // so the picture decision follows that call.
                        if (_data.fields.ContainsKey("user_id"))
                        {
                                m_bIsSameUser = m_strUserID == _data.ToString("user_id");
                                if (!m_bIsSameUser)
                                {
                                        m_strUserID = _data.ToString("user_id");
                                }
                               
                        }

                        if (m_RankLabel != null)
                        {
                                if (_data.fields.ContainsKey("rank"))
                                {
                                        int rank = _data.ToInt("rank");
                                        m_RankLabel.text = rank.ToString();
                                        // Ranks 1, 2 and 3 get their own colors; every other
                                        // value, including 0 or negatives, uses the other color.
                                        if (rank == 1)
                                        {
                                                m_RankLabel.color = m_1stRankLabelColor32;
                                        }
                                        else if (rank == 2)
                                        {
                                                m_RankLabel.color = m_2ndRankLabelColor32;
                                        }
                                        else if (rank == 3)
                                        {
                                                m_RankLabel.color = m_3rdRankLabelColor32;
                                        }
                                        else
                                        {
                                                m_RankLabel.color = m_otherRankLabelColor32;
                                        }
                                }
                        }
                        
                        if (m_ScoreLabel != null)
                        {
                                if (_data.fields.ContainsKey("score"))
                                {
                                        m_ScoreLabel.text = _data.ToDouble("score").ToString("N0");
                                }
                        }                   
                        
                        if (m_NameLabel != null)
                        {
                                if (_data.fields.ContainsKey("nickname"))
                                {
                                        m_NameLabel.text = _data.ToString("nickname");
                                }
                        } 

                        if (m_FlagSprite != null)
                        {
                                if (_data.fields.ContainsKey("country"))
                                {
                                        string strflagcode = _data.ToString("country");
                                        // The country code is looked up through FlagCtrl to get
                                        // the sprite name.
                                        m_FlagSprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(strflagcode);
                                }
                        }                       

                        // For the same user the picture is not fetched again when the row is
                        // refreshed.
                        if (!m_bIsSameUser && m_UserFBPic != null)
                        {
                                if (_data.fields.ContainsKey("third_party_info"))
                                {
                                        JSON thirdPartyInfo = _data.ToJSON("third_party_info");

                                        // id, pic_url and type come from the nested object, and
                                        // type is lower-cased before the picture info is built.
                                        UserFBPic.ThirdPartyPicInfo thirdPartyPicInfo = new UserFBPic.ThirdPartyPicInfo(thirdPartyInfo.ToString("id"), thirdPartyInfo.ToString("pic_url"), thirdPartyInfo.ToString("type").ToLower());
                                        m_UserFBPic.SetUserPic(thirdPartyPicInfo, true);
                                }
                        }
                }

                /// <summary>
                /// 點擊按鈕執行
                /// </summary>
                public void OnClickButton()
                {
                        FriendData _data = new FriendData();
                        // Uses the id last stored by SetData; it is empty if no entry with user_id
                        // has been shown yet.
                        _data.m_sFriendCode = m_strUserID;

                        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _data, true);
                }
        }
}
