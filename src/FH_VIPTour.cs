/*
 * Builds and displays a tournament ranking. FH_VIPTourNet sends the rank request, validates the
 * reply, builds one PlayerProfile for each list entry, and hands an FH_TourData to
 * ReceiveTourRank, or null on any failure. FH_VIPTourItem.OnSetData fills one row from a profile,
 * and its player button opens a profile popup for the stored user id.
 */
using UnityEngine;
using System;
using Ark;
using ValriZo;

public class FH_VIPTourItem : MonoBehaviour {
    [SerializeField]
    UILabel m_NameLabel;
    [Header("FB")]
    [SerializeField]
    UserFBPic m_FBPic;

    [Header("Reward")]
    [SerializeField]
    UILabel m_RewardLabel;
    [SerializeField]
    UILabel m_NoRewardLabel;

    [SerializeField]
    UISprite m_CountrySprite;

    [Header("Player")]
    [SerializeField]
    string m_sUsetID = "";

    /// <summary>
    /// Profiles from the parameterless constructor have m_bGetData false and produce a placeholder
    /// row with no user id. An empty user id or nickname in a filled profile keeps whatever the row
    /// held before.
    /// </summary>
    public void OnSetData(PlayerProfile TourPlayerData) {
        if (TourPlayerData.m_bGetData) {
            if (!string.IsNullOrEmpty(TourPlayerData.user_id)) {
                m_sUsetID = TourPlayerData.user_id;
            }
            if (m_NameLabel != null && !string.IsNullOrEmpty(TourPlayerData.nickname)) {
                m_NameLabel.text = TourPlayerData.nickname;
            }

            m_FBPic.SetDefaultPictureVisible(true);
            m_FBPic.SetUserPic(TourPlayerData.thirdPartyid, TourPlayerData.thirdPartytype,
                TourPlayerData.sThirdPartyPicUrl, true);

            if (m_CountrySprite != null) {
                m_CountrySprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(TourPlayerData.country);
            }

            if (0 < TourPlayerData.score) {
                double dScore = TourPlayerData.score;
                // Scores above 999,999,999 are shown in thousands with a K suffix, e.g.
                // 1,234,567,890 becomes 1,234,567.89, which N0 rounds to "1,234,568K".
                if (dScore > 999999999d) {
                    dScore /= 1000;
                    m_RewardLabel.text = dScore.ToString("N0") + "K";
                } else {
                    m_RewardLabel.text = TourPlayerData.score.ToString("N0");
                }
                if (m_NoRewardLabel != null && m_NoRewardLabel.gameObject.activeInHierarchy) {
                    m_NoRewardLabel.gameObject.SetActive(false);
                }
                if (m_RewardLabel != null && !m_RewardLabel.gameObject.activeInHierarchy) {
                    m_RewardLabel.gameObject.SetActive(true);
                }
            } else {
                // A score of zero or less shows the no-reward label in place of the amount.
                if (m_NoRewardLabel != null && !m_NoRewardLabel.gameObject.activeInHierarchy) {
                    m_NoRewardLabel.gameObject.SetActive(true);
                }
                if (m_RewardLabel != null && m_RewardLabel.gameObject.activeInHierarchy) {
                    m_RewardLabel.gameObject.SetActive(false);
                }
            }
        } else {
            // Clearing the id makes _OnPlayerButton do nothing for this placeholder row.
            m_sUsetID = "";
            m_NameLabel.text = "-";
            m_FBPic.SetDefaultPictureVisible(true);
            m_FBPic.SetUserPictureVisible(false);
            if (m_NoRewardLabel != null && !m_NoRewardLabel.gameObject.activeInHierarchy) {
                m_NoRewardLabel.gameObject.SetActive(true);
            }
            if (m_RewardLabel != null && m_RewardLabel.gameObject.activeInHierarchy) {
                m_RewardLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses the row's user id as the friend code for the profile popup.
    /// </summary>
    public void _OnPlayerButton() {
        if (string.IsNullOrEmpty(m_sUsetID)) {
            return;
        }

        FriendData data = new FriendData();
        data.m_sFriendCode = m_sUsetID;
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, data);
    }

    void OnDestroy() {

    }
}

#region FH_VIPTourNet
/// <summary>
/// The rank list is null, not empty, when the reply has no entries.
/// </summary>
public class FH_TourData : EventArgs {
    public PlayerProfile[] current_rank_list;
    public int time_left;
}

/// <summary>
/// m_bGetData tells OnSetData whether the profile was built from server JSON or is a placeholder.
/// </summary>
public class PlayerProfile {
    public string user_id = "";
    public string nickname = "";

    public bool m_bGetData;
    public ThirdPartyType thirdPartytype;
    public string sThirdPartyPicUrl = "";
    public string thirdPartyid = "";

    public string country = "";

    public int vip_level;

    public int rank;
    public double score;

    public PlayerProfile() {
        m_bGetData = false;
    }

    public PlayerProfile(JSON Data) {
        m_bGetData = true;
        user_id = Data.ToString("user_id");
        nickname = Data.ToString("nickname");

        JSON InfoJSON = Data.ToJSON("third_party_info");
        // Unknown type strings leave thirdPartytype at its default value. Three types also fill
        // the picture URL field, two of them with the id value.
        string tempType = InfoJSON.ToString("type");
        if (tempType == "facebook") {
            thirdPartytype = ThirdPartyType.FACEBOOK;
        } else if (tempType == "guest") {
            thirdPartytype = ThirdPartyType.GUEST;
        } else if (tempType == "dalverex") {
            thirdPartytype = ThirdPartyType.DALVEREX;
        } else if (tempType == "qq") {
            thirdPartytype = ThirdPartyType.QQ;
            sThirdPartyPicUrl = InfoJSON.ToString("pic_url");
        } else if (tempType == "twitter") {
            thirdPartytype = ThirdPartyType.TWITTER;
            sThirdPartyPicUrl = InfoJSON.ToString("id");
        } else if (tempType == "wechat") {
            thirdPartytype = ThirdPartyType.WECHAT;
            sThirdPartyPicUrl = InfoJSON.ToString("id");
        }
        
        // Read for every type, including unknown ones.
        thirdPartyid = InfoJSON.ToString("id");
        // When both keys are present, vip overrides vip_level; in the same way, score overrides
        // award below.
        if (Data.fields.ContainsKey("vip_level")) {
            vip_level = Data.ToInt("vip_level");
        }
        if(Data.fields.ContainsKey("vip")) {
            vip_level = Data.ToInt("vip");
        }

        country = Data.ToString("country");
        rank = Data.ToInt("rank");
        if(Data.fields.ContainsKey("award")) {
            score = Data.ToDouble("award");
        }
        if (Data.fields.ContainsKey("score")) {
            score = Data.ToDouble("score");
        }
    }
}

public class FH_VIPTourNet {
    #region RECEIVE_FUNCTION
    /// <summary>
    /// Invoked with null on any request or validation failure, and with an FH_TourData otherwise.
    /// </summary>
    public Action<EventArgs> ReceiveTourRank;
    #endregion

    #region SEND_CMD
    /// <summary>
    /// Sends an empty parameter object; the reply goes to GetFHTourRankCallback.
    /// </summary>
    public void SendGetFHVIPTourRank() {
        JSON ExtraData = new JSON();

        NetCnct.Instance.SendCmd
            (CMD.GET_FH_TOP3, ExtraData, GetFHTourRankCallback, CmdData.LEVEL.IGNORE);
    }

    /// <summary>
    /// Any failed check reports null so listeners can clear their view. Otherwise entries keep
    /// server order and each becomes a filled PlayerProfile.
    /// </summary>
    void GetFHTourRankCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
        bool bContinue = CheckCallbackError(CMD.GET_FH_TOP3, sArkType, status, cmdData, sSN);
        if (!bContinue) {
            if (ReceiveTourRank != null) {
                ReceiveTourRank(null);
            }
            return;
        }

        JSON DataJSON = cmdData.ToJSON("data");
        FH_TourData RecState = new FH_TourData();
        JSON[] playerListArray = DataJSON.ToArray<JSON>("Current_rank_list");
        if (0 < playerListArray.Length) {
            RecState.current_rank_list = new PlayerProfile[playerListArray.Length];
            for (int i = 0; i < RecState.current_rank_list.Length; i++) {
                RecState.current_rank_list[i] = new PlayerProfile(playerListArray[i]);
            }
        } else {
            RecState.current_rank_list = null;
        }
        RecState.time_left = DataJSON.ToInt("time_left");

        if (ReceiveTourRank != null) {
            ReceiveTourRank(RecState);
        }
    }
    #endregion

    #region CHECK_CALLBACK_ERROR
    /// <summary>
    /// Returns false for a non-success status, a null body, a positive status id, or a time_left
    /// below 1. A finished ranking therefore counts as a failure, e.g. time_left 0 yields a null
    /// report even with valid entries. Only the first two cases log a warning.
    /// </summary>
    bool CheckCallbackError(CMD MethodName, string sArkType, ArkClient.ResultStatus status,
            JSON cmdData, string sSN) {
        if (status != Ark.ArkClient.ResultStatus.Success) {
            Debug.LogWarning("[" + MethodName.ToString() + "] sendCmd callback: sArkType=" + sArkType + " arkStatus=" + status.ToString());
            return false;
        }

        if (cmdData == null) {
            Debug.LogWarning("[" + MethodName.ToString() + "] sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=null  sn=" + sSN);
            return false;
        }

        JSON errorJSON = cmdData.ToJSON("status");
        int error_id = errorJSON.ToInt("id");
        if (error_id > 0) {
            return false;
        }

        JSON dataJSON = cmdData.ToJSON("data");
        int time_left = dataJSON.ToInt("time_left");
        int total_time = dataJSON.ToInt("total_time");
        string wait_time_type = dataJSON.ToString("wait_time_type");
        if (time_left < 1) {
            return false;
        }

        return true;
    }
    #endregion
}
#endregion
