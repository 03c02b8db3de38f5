/*
 * Builds the jackpot winner list from JSON and opens a profile popup for the winner the user
 * clicks. SetUpData puts the first entry in the fixed top item with a gold frame. Each later entry
 * gets a prefab clone named "_" plus its data index, parented under the panel. An item click sends
 * the item's GameObject name to OnItemClick. OnItemClick maps that name to a data index and places
 * the popup beside the row. For a new user it resets the popup, shows a loading indicator and
 * passes the user id to OnClickAction. Further clicks are ignored until SetWinnerProfiler receives
 * the profile JSON and fills and opens the popup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OceanKing
{
    public class JackpotWinnerItem : MonoBehaviour
    {
        public UILabel m_NameLabel;
        public UILabel m_CoinLabel;
        public UserFBPic m_UserFBPic;

        public UISprite m_FrameSp;
        public string m_GoldFrameSpriteName;
        public string m_NormalFrameSpriteName;

        private string m_strArkID;

        public delegate void OnClickDelegate(string strUserID);
        public OnClickDelegate OnClickAction;

        /// <summary>
        /// Returns false only for null data. Otherwise it fills the labels, the avatar and the
        /// frame.
        /// </summary>
        public bool SetUpData(JSON data, bool showGoldFrame, OnClickDelegate onClickDelegate)
        {
            if (data == null)
            {
                return false;
            }

            MultLang.SetLabel(m_NameLabel, data.ToString("nick_name"));

            double jackpotCoin = data.ToDouble("jp_coin");
            // Formats with group separators and no decimals, e.g. 1234567.4 becomes "1,234,567"
            // under an English culture.
            MultLang.SetLabel(m_CoinLabel, jackpotCoin.ToString("N0"));

            m_strArkID = data.ToString("user_id");

            JSON userProfile = data.ToJSON("third_party_info");
            string userType = userProfile.ToString("type");
            // Any other type leaves the avatar as it was, which matters for the reused top item.
            switch (userType)
            {
                case "guest":
                    m_UserFBPic.SetDefaultPictureVisible(true);
                    m_UserFBPic.SetUserPictureVisible(false);
                    break;
                case "facebook":
                    {
                        string fbId = userProfile.ToString("id");
                        m_UserFBPic.SetUserPic(fbId, ThirdPartyType.FACEBOOK, string.Empty, true, true);
                    }
                    break;
                case "twitter":
                    {
                        string twId = userProfile.ToString("id");
                        string url = userProfile.ToString("pic_url");
                        m_UserFBPic.SetUserPic(twId, ThirdPartyType.TWITTER, url, true, true);
                    }
                    break;
            }

            if (showGoldFrame)
            {
                m_FrameSp.spriteName = m_GoldFrameSpriteName;
            }
            else
            {
                m_FrameSp.spriteName = m_NormalFrameSpriteName;
            }


            // A null delegate keeps the one set earlier.
            if (onClickDelegate != null)
            {
                this.OnClickAction = onClickDelegate;
            }

            return true;
        }

        public void OnClick()
        {
            if (OnClickAction != null)
            {
                // Sends the object's name, not a user id; the list matches this against the top
                // item's name and the "_i" names of its rows.
                OnClickAction(gameObject.name);
            }
        }
    }

    public class JackpotWinnerList : MonoBehaviour
    {
        public delegate void OnClickDelegate(string strUserID);

        public GameObject m_Panel;
        public JackpotWinnerItem m_JackpotWinner_Top;
        public JackpotWinnerItem m_JackpotWinnerItemPrefab;

        public BoxCollider m_TouchPad;

        public OnClickDelegate OnClickAction;

        public OceanKing_UIPlayerInfos m_WinnerProfiler;
        public GameObject m_ProfileLoading;

        /// <summary>
        /// Entries from the last SetUpData; index 0 belongs to the top item.
        /// </summary>
        private JSON[] m_dataAry;
        /// <summary>
        /// Cloned rows for entries after the first, in data order; the top item is not in this
        /// list.
        /// </summary>
        private List<JackpotWinnerItem> m_WinnerItemList;

        /// <summary>
        /// True from sending a profile request until SetWinnerProfiler runs; while it is set, item
        /// clicks do nothing.
        /// </summary>
        private bool m_bIsRequestProfile;

        /// <summary>
        /// Scrolling is on only when the data has more than 4 entries (nulls included): 5 turns it
        /// on, 4 leaves it off.
        /// </summary>
        private int m_CanScrollCntLimit = 4;
        private float m_fWinnerProfilePosX = 400f;

        public void SetActive(bool bActive)
        {
            this.gameObject.SetActive(bActive);
            this.m_TouchPad.enabled = bActive;

            // The panel stays hidden on activation until SetUpData shows it; the profile popup is
            // hidden in both cases.
            if (bActive) m_Panel.SetActive(false);
            m_WinnerProfiler.gameObject.SetActive(false);
        }

        public void SetUpData(JSON jsonData)
        {
            JSON[] dataAry = jsonData.ToArray<JSON>("winner_list");
            // Array Equals compares references, so this returns early only when the very same
            // array instance comes back.
            if (m_dataAry != null && m_dataAry.Equals(dataAry))
            {
                return;
            }
            m_dataAry = dataAry;

            if (m_WinnerItemList == null)
            {
                m_WinnerItemList = new List<JackpotWinnerItem>();
            }
            else
            {
                // Old rows are destroyed before the rebuild, while the top item is reused and
                // overwritten.
                for (int i = 0; i < m_WinnerItemList.Count; i++)
                {
                    Destroy(m_WinnerItemList[i].gameObject);
                    m_WinnerItemList[i] = null;
                }
                m_WinnerItemList.Clear();
            }

            m_Panel.SetActive(true);

            for (int i = 0; i < dataAry.Length; i++)
            {
                if (dataAry[i] == null)
                {
                    continue;
                }

                if (i == 0)
                {
                    m_JackpotWinner_Top.SetUpData(dataAry[i], true, OnItemClick);
                }
                else
                {
                    JackpotWinnerItem item = Instantiate(m_JackpotWinnerItemPrefab) as JackpotWinnerItem;
                    if (item.SetUpData(dataAry[i], false, OnItemClick))
                    {
                        item.transform.SetParent(m_Panel.transform);
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localScale = Vector3.one;
                        // The data index gives the name, e.g. the third entry becomes "_2".
                        item.name = "_" + i.ToString();

                        item.gameObject.SetActive(true);
                        m_WinnerItemList.Add(item);
                    }
                    else
                    {
                        Destroy(item);
                    }
                }
            }

            // Passing true finds the grid even when its GameObject is inactive.
            UIGrid grid = m_Panel.GetComponentInChildren<UIGrid>(true);
            grid.enabled = true;
            grid.ConstrainWithinPanel();

            UIScrollView scrollView = m_Panel.GetComponentInChildren<UIScrollView>(true);
            if(scrollView != null)
            {
                scrollView.enabled = dataAry.Length > m_CanScrollCntLimit ? true : false;
            }
        }

        public void SetUpClickDelegate(OnClickDelegate onClickDelegate)
        {
            if (onClickDelegate != null)
            {
                OnClickAction = onClickDelegate;
            }
        }

        private void OnItemClick(string strNm)
        {
            // Blocks a second request while one is outstanding.
            if (m_bIsRequestProfile) return;

            m_WinnerProfiler.gameObject.SetActive(false);
            int index = -1;

            // 挑訊息
            if (strNm == m_JackpotWinner_Top.name)
            {
                index = 0;
                // The top item's own y places the popup beside it.
                m_WinnerProfiler.transform.localPosition = new Vector3(m_fWinnerProfilePosX, m_JackpotWinner_Top.transform.localPosition.y, 0f);
            }

            for (int i = 0; i < m_WinnerItemList.Count; i++)
            {
                if (strNm == m_WinnerItemList[i].name)
                {
                    // The top winner holds data index 0, so list position i maps to index i + 1.
                    index = i + 1;
                    // Rows are children of the panel, so the panel's y is added to the row's local
                    // y.
                    m_WinnerProfiler.transform.localPosition = new Vector3(m_fWinnerProfilePosX, m_Panel.transform.localPosition.y + m_WinnerItemList[i].transform.localPosition.y, 0f);
                    break;
                }
            }

            // 請求outgame_profile
            if (index < m_dataAry.Length)
            {
                string strArkID = m_dataAry[index].ToString("user_id");
                // When the same user is clicked again, the loaded profile is shown without a new
                // request.
                if (m_WinnerProfiler.m_strArkID != strArkID)
                {
                    m_WinnerProfiler.ResetData();
                    m_ProfileLoading.SetActive(true);
                    if (OnClickAction != null)
                    {
                        OnClickAction(strArkID);
                        // The block is set only when a handler received the request.
                        m_bIsRequestProfile = true;
                    }
                }
            }

            // The popup opens at once, showing the loading indicator until the profile arrives.
            m_WinnerProfiler.gameObject.SetActive(true);
        }

        public void SetWinnerProfiler(JSON data)
        {
            try
            {
                // The block is released first, so clicks work again even if parsing below throws.
                m_bIsRequestProfile = false;

                string arkId = data.ToString("user_id");
                int levelNo = data.ToInt("game_level");
                int vip = data.ToInt("vip_level");
                string nickname = data.ToString("nickname");
                double ticket = data.ToDouble("coin");
                string country = data.ToString("custom_country");
                int friendState = data.ToInt("friend_state");
                JSON profile = data.ToJSON("third_party_info");
                string profileType = profile.ToString("type");

                string thirdpartyID = string.Empty;
                switch (profileType)
                {
                    case "guest":
                        break;
                    case "facebook":
                        {
                            thirdpartyID = profile.ToString("id");
                        }
                        break;
                    case "twitter":
                        // Twitter passes the picture URL as its id, while Facebook passes the
                        // account id.
                        thirdpartyID = profile.ToString("pic_url");
                        break;
                }
                m_WinnerProfiler.InitPlayer(levelNo, vip, nickname, ticket, country, arkId);
                m_WinnerProfiler.SetupThirdpartyInfo(profileType, thirdpartyID);
                m_WinnerProfiler.UpdateAddFriendBtn(friendState);

                m_WinnerProfiler.Open();
                m_ProfileLoading.SetActive(false);
            }
            catch (System.Exception ex)
            {
                // After an error the popup is not opened and the loading indicator stays on, since
                // the code that hides it is not reached.
                Debug.LogError(ex.ToString());
            }
        }

        private void OnDisEnable()
        {
            // Drops the external click handler.
            OnClickAction = null;
        }
    }
}
