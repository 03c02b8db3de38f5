/*
 * Shows the local player's rank entry together with the players just ahead of and just behind
 * them. SetRankData turns the JSON "user", "neighbor_front" and "neighbor_behind" entries into
 * RankItemData and hands them to RankSelfCtrl and RankOthersCtrl. It also picks where the player's
 * own entry sits horizontally, based on how many neighbours exist. The first update places the
 * entries directly; later updates animate only when the player's rank changes and otherwise
 * refresh in place. Both controls share the track positions that Awake reads once from these
 * inspector fields.
 */
using UnityEngine;
using System.Collections;

namespace Arena
{
    public class RankCurrentListCtrl : MonoBehaviour
	{
        [HeaderAttribute("【Object Reference】")]
        public RankSelfCtrl m_RankSelfCtrl;
        public RankOthersCtrl m_RankOthersCtrl;

        [HeaderAttribute("【Parameter Setting】")]
        [Tooltip ("物件在排行榜內的 Y 軸位置")]
        public float           m_MainTrackYPos;
        [Tooltip ("物件在移出排行榜等待的 Y 軸位置")]
        public float           m_WaitingTrackYPos;
        [Tooltip ("物件在排行榜左側的 X 軸位置")]
        public float           m_LeftXPos;
        [Tooltip ("物件在排行榜中間的 X 軸位置")]
        public float           m_CenterXPos;
        [Tooltip ("物件在排行榜右側的 X 軸位置")]
        public float           m_RightXPos;

        /// <summary>
        /// Set after the first SetRankData, so only later updates can animate.
        /// </summary>
        private bool            m_bIsInitRankDataAlready = false;
        private RankItemData[]  m_LastNeighborFront = null;
        private RankItemData[]  m_LastNeighborBehind = null;
        /// <summary>
        /// Holds -1 until data arrives; each new rank is compared with it to decide whether to play
        /// the move animation.
        /// </summary>
        private int             m_iLastRank = -1;

        public void Awake ()
        {
            m_RankSelfCtrl.InitData (m_MainTrackYPos, m_WaitingTrackYPos, m_LeftXPos, m_CenterXPos, m_RightXPos);
            m_RankOthersCtrl.InitData (m_MainTrackYPos, m_WaitingTrackYPos, m_LeftXPos, m_CenterXPos, m_RightXPos);
        }

        public void SetRankData(JSON _jsonData)
        {
            JSON jsonSelf = _jsonData.ToJSON ("user");
            RankItemData rankSelfData = new RankItemData ();
            rankSelfData.m_strUserID = jsonSelf.ToString ("user_id");
            rankSelfData.m_strNickName = jsonSelf.ToString ("nickname");

            JSON jsonSelfThirdParty = jsonSelf.ToJSON("third_party_info");
            // ThirdPartyDataParse fills the three third-party fields through ref arguments.
            BaseFunc.ThirdPartyDataParse(jsonSelfThirdParty, ref rankSelfData.m_strThirdPartyType, ref rankSelfData.m_strThirdPartyID, ref rankSelfData.m_strThirdPartyURL);

            rankSelfData.m_strCountry = jsonSelf.ToString ("country");
            rankSelfData.m_iRank = jsonSelf.ToInt ("rank");
            rankSelfData.m_sScore = jsonSelf.ToString ("score");
            rankSelfData.m_RankType = RankItemType.CURRENT;
			rankSelfData.m_RankOwnedType = RankOwnedType.SELF;
            m_RankSelfCtrl.SetRankItemData (rankSelfData);

            JSON[] arNeighborsFrontJson = _jsonData.ToArray<JSON>("neighbor_front");
            JSON[] arNeighborsBehindJson = _jsonData.ToArray<JSON>("neighbor_behind");

            // The result arrays are sized to match the JSON arrays and are filled index by index
            // in SetRankItemFromJSON.
            RankItemData[] rankNeighborsFrontData = new RankItemData[arNeighborsFrontJson.Length];
            RankItemData[] rankNeighborsBehindData = new RankItemData[arNeighborsBehindJson.Length];
            SetRankItemFromJSON(ref arNeighborsFrontJson, ref rankNeighborsFrontData);
            SetRankItemFromJSON(ref arNeighborsBehindJson, ref rankNeighborsBehindData);
            m_RankOthersCtrl.SetRankData (rankNeighborsFrontData, rankNeighborsBehindData, rankSelfData.m_iRank);

			RankSelfCtrl.HorizontalState horiPos;
			// With no one ahead, the player sits on the left. With no one behind, one player ahead
			// gives CENTER and two or more give RIGHT. Neighbours on both sides give CENTER; for
			// example, two ahead and none behind yields RIGHT.
			if (rankNeighborsFrontData.Length == 0)
				horiPos = RankSelfCtrl.HorizontalState.LEFT;
			else if (rankNeighborsBehindData.Length == 0)
			{
				if (rankNeighborsFrontData.Length == 1)
					horiPos = RankSelfCtrl.HorizontalState.CENTER;
				else
					horiPos = RankSelfCtrl.HorizontalState.RIGHT;
			}
			else
				horiPos = RankSelfCtrl.HorizontalState.CENTER;

            if (m_bIsInitRankDataAlready) {
                // A rank change plays AnimationMove and records the new rank. An unchanged rank
                // refreshes the other entries and snaps the player's entry to its position.
                if (m_iLastRank != rankSelfData.m_iRank) {

                    StartCoroutine (AnimationMove(horiPos));
                    m_iLastRank = rankSelfData.m_iRank;
                } else {
                    m_RankOthersCtrl.ClearAndUpdateOthersRank ();
					m_RankSelfCtrl.SetInitPosition(horiPos);
                }
            } else {
				m_RankSelfCtrl.SetInitPosition(horiPos);
                m_iLastRank = rankSelfData.m_iRank;
                m_bIsInitRankDataAlready = true;
            }
        }

        public void SetVisible(bool _isVisible)
        {
            if(_isVisible)
                transform.localPosition = new Vector3(0,0,0);
            else
                transform.localPosition = new Vector3(0,1000,0);
        }

        private void SetRankItemFromJSON(ref JSON[] _json, ref RankItemData[] _rid)
        {
            // Each JSON entry becomes one RankItemData marked CURRENT and OTHERS; _rid must be at
            // least as long as _json.
            for (int i = 0; i < _json.Length; ++i) {
                _rid[i] = new RankItemData();
                _rid[i].m_strUserID = _json[i].ToString("user_id");
                _rid[i].m_strNickName = _json[i].ToString("nickname");

                JSON jsonOtherThirdParty = _json[i].ToJSON("third_party_info");
                BaseFunc.ThirdPartyDataParse(jsonOtherThirdParty, ref _rid[i].m_strThirdPartyType, ref _rid[i].m_strThirdPartyID, ref _rid[i].m_strThirdPartyURL);

                _rid[i].m_strCountry = _json[i].ToString("country");
                _rid[i].m_iRank = _json[i].ToInt("rank");
                _rid[i].m_sScore = _json[i].ToString("score");
                _rid[i].m_RankType = RankItemType.CURRENT;
				_rid[i].m_RankOwnedType = RankOwnedType.OTHERS;
            }
        }

        private IEnumerator AnimationMove(RankSelfCtrl.HorizontalState _hHorizonPosType)
        {
            // The sequence lasts about 0.95 seconds. The own entry leaves, neighbours merge 0.25 s
            // later, and 0.2 s after that they move to their new slots while the own entry shifts
            // sideways if needed. After 0.5 s more, the own entry returns and the neighbour ranks
            // refresh.
            m_RankSelfCtrl.MoveOut();
            yield return new WaitForSeconds (0.25f);
            m_RankOthersCtrl.MergeRank ();
            yield return new WaitForSeconds (0.2f);
            m_RankOthersCtrl.MoveToTargetSpace ();

            // The sideways move is skipped when the entry already sits in the target state.
            if (m_RankSelfCtrl.GetHorizontalState != _hHorizonPosType) {
                switch (_hHorizonPosType) {
                case RankSelfCtrl.HorizontalState.LEFT:
                    m_RankSelfCtrl.MoveToLeft ();
                    break;
                case RankSelfCtrl.HorizontalState.CENTER:
                    m_RankSelfCtrl.MoveToCenter ();
                    break;
                case RankSelfCtrl.HorizontalState.RIGHT:
                    m_RankSelfCtrl.MoveToRight ();
                    break;
                default:
                    Debug.Log ("Rank Current List Ctrl : Horizon Position Type is not found!",Debug.PrintLevel.all);
                    break;
                }
            }

            yield return new WaitForSeconds (0.5f);
            m_RankSelfCtrl.MoveIn ();
            m_RankOthersCtrl.ClearAndUpdateOthersRank ();
        }
    }

    /// <summary>
    /// One leaderboard row as parsed from JSON; Serializable lets Unity show and save it in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class RankItemData
    {
		public RankOwnedType	m_RankOwnedType;
        public RankItemType     m_RankType;
        public string           m_strUserID;
        public string           m_strNickName;
        public ThirdPartyType   m_strThirdPartyType;
        public string           m_strThirdPartyID;
        public string           m_strThirdPartyURL;

        public string           m_strCountry;
        public int              m_iRank;
        /// <summary>
        /// The score stays as the server's string and is not parsed to a number.
        /// </summary>
        public string           m_sScore;
    }
}
