/*
 * Holds the daily-ranking rows and the views that show them. RankData carries one row as sent by
 * the server. DailyRankObj writes a row's texts and loads the Facebook photo asynchronously,
 * discarding any reply that arrives after the row moved on to another player. ScrollViewContrl
 * creates and destroys row objects and forwards the end-of-scroll signal to whoever loads more
 * rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>One player's row of the daily ranking, as the server sends it.</summary>
    public class RankData
    {
        public string id = string.Empty;
        public string nickname = string.Empty;
        public string country = string.Empty;
        public int level;
        public int vip_level;
        public int rank;
        public double score;
        public int reward_coin;
        public double coin;
        public int gem;
        public string FBID = string.Empty;
        public string Twitter = string.Empty;
        public string WeChat = string.Empty;
        /// <summary>The row's reward items.</summary>
        public List<ItemCardData> m_ItemCardList = new List<ItemCardData>();
    }

    /// <summary>Shows one daily-ranking row: rank, name, score, reward and photo.</summary>
    public class DailyRankObj : MonoBehaviour
    {
        [SerializeField] Text m_RankTxt;
        [SerializeField] Text m_NameTxt;
        [SerializeField] Text m_ScoreTxt;
        [SerializeField] Text m_RewardTxt;
        [SerializeField] Image m_PhotoImg;
        string m_FBID;

        public void SetRankData(RankData data)
        {
            // A rank of 0 or below shows "-" instead of a number.
            SetText(m_RankTxt, data.rank > 0 ? data.rank.ToString() : "-");
            SetText(m_NameTxt, data.nickname);
            // "N0" rounds to a whole number with group separators, e.g. 1234567.8 shows as
            // "1,234,568" where the culture groups with commas.
            SetText(m_ScoreTxt, data.score.ToString("N0"));
            SetText(m_RewardTxt, data.reward_coin.ToString("N0"));
            // The photo is touched only when the player changes, so refreshing a row for the same
            // FBID keeps its picture without a new fetch. After ClearData the stored id is null,
            // so the next call always reloads.
            if (m_PhotoImg != null && PlayerUIManager.Instance != null && m_FBID != data.FBID)
            {
                m_FBID = data.FBID;
                // The default picture covers the wait for the download and stays when the row has
                // no FBID.
                m_PhotoImg.sprite = PlayerUIManager.Instance.m_defaultPic;
                if (!string.IsNullOrEmpty(data.FBID))
                {
                    PlayerUIManager.Instance.GetFBSprite(data.FBID, (sprite, fbid) =>
                    {
                        // A reused row may have moved to another player before the download
                        // returns; the id check keeps the older photo off it.
                        if (fbid == m_FBID)
                        {
                            m_PhotoImg.sprite = sprite;
                        }
                    });
                }
            }
        }

        public void ClearData()
        {
            SetText(m_RankTxt, string.Empty);
            SetText(m_NameTxt, string.Empty);
            SetText(m_ScoreTxt, string.Empty);
            SetText(m_RewardTxt, string.Empty);
            // Only the texts and the remembered id are reset; the photo sprite stays until the
            // next SetRankData.
            m_FBID = null;
        }

        static void SetText(Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }
    }

    /// <summary>
    /// A list of rows under Content made from ElementPrefab; ScrollDownEvent asks for more rows when
    /// the list is scrolled to its end (OnScrollToEnd).
    /// </summary>
    public class ScrollViewContrl : MonoBehaviour
    {
        public Transform Content;
        public GameObject ElementPrefab;
        public event Action ScrollDownEvent;
        readonly List<GameObject> m_Elements = new List<GameObject>();

        /// <summary>A new row at the end of the list (at the top when atTop).</summary>
        public GameObject GetElement(bool atTop)
        {
            // Rows go under Content, or under this object when Content is not set.
            GameObject element = Instantiate(ElementPrefab, Content != null ? Content : transform);
            element.SetActive(true);
            if (atTop)
            {
                element.transform.SetAsFirstSibling();
                // Rows are inserted at the front of m_Elements as well, so the list order matches
                // the sibling order.
                m_Elements.Insert(0, element);
            }
            else
            {
                m_Elements.Add(element);
            }
            return element;
        }

        public void ClearElement()
        {
            foreach (GameObject element in m_Elements)
            {
                // Unity destroys the objects at the end of the frame, but the list is emptied at
                // once, so GetElement can add new rows straight away.
                Destroy(element);
            }
            m_Elements.Clear();
        }

        public void JumpTop()
        {
            if (Content != null)
            {
                Content.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Raises ScrollDownEvent only when something has subscribed; the caller decides how many
        /// rows to add.
        /// </summary>
        public void OnScrollToEnd()
        {
            if (ScrollDownEvent != null)
            {
                ScrollDownEvent();
            }
        }
    }
}
