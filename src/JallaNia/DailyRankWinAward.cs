/*
 * Shows the daily-rank win panel from a server settlement message and credits its reward to the
 * player. onSettle reads the first promo entry, fills the title, message, coin amount, reward
 * cards and top-three leaderboard, then shows the panel; if the panel was still showing, the
 * earlier pending reward is credited first. Crediting, from the OK button or that automatic path,
 * subscribes onReflashCoinCB to the player system's refresh event, queues the coin and requests a
 * refresh. When the event fires, the callback plays coin, gem and item drops at the main player's
 * seat and clears the click guard. Pending coin, gem and item totals live in fields shared by the
 * settle, click and callback paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValriZo;

namespace JallaNia
{
    public class DailyRankWinAward : MonoBehaviour
    {
        public Image m_TitleTxt;
        public Text m_WinTxt;
        public Text m_WinCoinTxt;
        public Image[] m_RankFlag;
        public Image[] m_RankPic;
        public Text[] m_RankName;
        public Button m_OkBtn;
        public Text m_BtnText;

        public Text m_TitleBoardText;
        public RectTransform m_TitleBoard;

        bool isInit = false;

        /// <summary>
        /// Pending reward from the latest settlement, reset by InitCurrencyData and refilled from
        /// the reward JSON; missing keys leave them at 0.
        /// </summary>
        double m_dWinCoin = 0;
        double m_dGem = 0;
        /// <summary>
        /// Snapshot of the amounts being credited, read by onReflashCoinCB, so a later settlement
        /// resetting m_dWinCoin and m_dGem does not change what is dropped.
        /// </summary>
        double m_dDropCoin = 0;
        double m_dDropGem = 0;

        /// <summary>
        /// Set when OK is clicked and cleared only in onReflashCoinCB, so further clicks are
        /// ignored until the refresh event arrives.
        /// </summary>
        bool isGeting = false;

        public Sprite[] TitleLang;

        float FPSTimeOut = 0f;
        /// <summary>
        /// Number of leaderboard slots; m_RankFlag, m_RankPic and m_RankName are indexed 0 to 2, so
        /// each needs at least three entries.
        /// </summary>
        const int MAXRANK = 3;

        /// <summary>
        /// Item name mapped to total amount to drop; entries with the same name are summed.
        /// </summary>
        Dictionary<string, int> m_DropItemData = new Dictionary<string, int>();
        List<ItemCardData> m_ShowItemData = new List<ItemCardData>();

        /// <summary>
        /// Set only by the click path, so crediting from onSettle does not request achievement sale
        /// data.
        /// </summary>
        bool m_CheckAchievementSale = false;

        public void onSettle(JSON data)
        {
            //get promo_info_list message
            JSON[] list = data.ToArray<JSON>("promo_info_list");

            if (list.Length <= 0)
                return;

            // An active panel means the previous reward was never collected. It is credited here
            // with the old values, which is why this runs before InitCurrencyData resets them.
            if (gameObject.activeInHierarchy)
            {
            GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
            GameClient.Instance.getGameSystem().AddMoneyToList(m_dWinCoin, false, CreditType.None, 0, ItemType.Coin);
            GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.DailyRank, m_dWinCoin, m_dGem, "", 0);

            m_dDropCoin = m_dWinCoin;
            m_dDropGem = m_dGem;
            }

            AudioManager.Instance.PlaySound("IngameTour_result2_v01", false, 1f);

            // Only the first promo entry is shown; any others are ignored.
            JSON PromoJS = list[0].ToJSON("data");
            m_BtnText.text = PromoJS.ToString("btn");

            // The panel must be active before StartCoroutine below, because Unity cannot start a
            // coroutine on an inactive GameObject.
            if (!gameObject.activeInHierarchy)
                gameObject.SetActive(true);

            if (m_TitleBoardText != null)
            {
                m_TitleBoardText.text = MarqueeHandler.ConvertStringColor(PromoJS.ToString("title"));
                StartCoroutine(SetTitleBoard());
            }

            InitCurrencyData();

            if(m_WinTxt != null)
                m_WinTxt.text = MarqueeHandler.ConvertStringColor(PromoJS.ToString("msg"));

            // Without a coin key, m_dWinCoin stays at the 0 set by InitCurrencyData.
            if (PromoJS.ToJSON("reward").fields.ContainsKey("coin"))
                m_dWinCoin = PromoJS.ToJSON("reward").ToDouble("coin");

            if (m_WinCoinTxt != null)
                m_WinCoinTxt.text = "" + m_dWinCoin.ToString("N0");

            SetWeaponReward(PromoJS.ToJSON("reward"));

            JSON[] leader = PromoJS.ToArray<JSON>("leader");

            for (int i = 0; i < MAXRANK; i++)
            {
                if (i < leader.Length)
                {
                    if (m_RankFlag[i] != null)
                    {
                        if (!m_RankFlag[i].enabled)
                            m_RankFlag[i].enabled = true;

                        m_RankFlag[i].sprite = LanguageManager.Instance.GetFlagStrite(leader[i].ToString("country"));
                    }

                    if (m_RankName[i] != null)
                    {
                        m_RankName[i].text = leader[i].ToString("nickname");
                    }

                    // A per-iteration copy for the photo callbacks; a for-loop variable is shared
                    // across iterations, so capturing i would see 3 once the loop ends and index
                    // past the arrays.
                    int _index = i;

                    if (leader[i].ToJSON("third_party_info").ToString("type") == "twitter")
                    {
                        PlayerUIManager.Instance.GetTwitterPhoto(leader[i].ToJSON("third_party_info").ToString("id"), delegate(Sprite s, string fbid)
                        {
                            // The texture of the picture's current material is destroyed before
                            // the downloaded sprite is assigned.
                            DestroyImmediate(m_RankPic[_index].material.mainTexture);
                            m_RankPic[_index].sprite = s;
                        });
                    }
                    else if (leader[i].ToJSON("third_party_info").ToString("type") == "wechat")
                    {
                        // The id is loaded through the same photo loader as the twitter branch
                        // after the literal replacement, e.g. a path ending in "/0" ends in "/132"
                        // instead.
                        string revisePicUrl = leader[i].ToJSON("third_party_info").ToString("id").Replace("/0", "/132");
                        PlayerUIManager.Instance.GetTwitterPhoto(revisePicUrl, delegate (Sprite s, string fbid)
                        {
                            DestroyImmediate(m_RankPic[_index].material.mainTexture);
                            m_RankPic[_index].sprite = s;
                        });
                    }
                    else if (leader[i].ToJSON("third_party_info").ToString("type") == "facebook")
                    {
                        PlayerUIManager.Instance.GetFBSprite(leader[i].ToJSON("third_party_info").ToString("id"), delegate (Sprite s, string fbid)
                        {
                            DestroyImmediate(m_RankPic[_index].material.mainTexture);
                            m_RankPic[_index].sprite = s;
                        });
                    }
                    else
                    {
                        // Unknown or missing account types get the default picture straight away,
                        // with no download.
                        DestroyImmediate(m_RankPic[_index].material.mainTexture);
                        m_RankPic[_index].sprite = PlayerUIManager.Instance.m_defaultPic;
                    }
                }
                else
                {
                    // Empty slots, for fewer than three leaders, are cleared so names and flags
                    // from an earlier settlement do not remain.
                    if (m_RankFlag[i] != null)
                        m_RankFlag[i].enabled = false;

                    if (m_RankName[i] != null)
                        m_RankName[i].text = "";

                    if (m_RankPic[i] != null)
                        m_RankPic[i].sprite = PlayerUIManager.Instance.m_defaultPic;
                }
            }

            // CHT picks sprite 0, CHS picks 1 and every other language picks 2, so TitleLang needs
            // three entries.
            if (LanguageManager.Instance.GetLanguage() == "CHT")
                m_TitleTxt.sprite = TitleLang[0];
            else if (LanguageManager.Instance.GetLanguage() == "CHS")
                m_TitleTxt.sprite = TitleLang[1];
            else
                m_TitleTxt.sprite = TitleLang[2];

            // Resizes the title image to the pixel size of the chosen sprite.
            m_TitleTxt.SetNativeSize();

            // The button listener is added only on the first settlement, so one click invokes
            // onClick once.
            if (!isInit)
            {
                init();
                isInit = true;
            }
        }
        /// <summary>
        /// Waits until the end of the frame so the new title text has been laid out, forces a
        /// rebuild, then widens the board to the text width plus 100 and keeps its height; text 400
        /// wide gives a board 500 wide.
        /// </summary>
        IEnumerator SetTitleBoard()
        {
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_TitleBoardText.rectTransform);
            m_TitleBoard.sizeDelta = new Vector2(m_TitleBoardText.rectTransform.sizeDelta.x + 100, m_TitleBoard.sizeDelta.y);
        }

        void init()
        {
            m_OkBtn.onClick.AddListener(onClick);
        }

        void InitCurrencyData()
        {
            m_dWinCoin = 0;
            m_dGem = 0;
        }

        #region Weapon Reward
        [SerializeField]
        RectTransform m_RewardTrs;
        [SerializeField]
        RectTransform m_WithWeaponTrs;
        [SerializeField]
        RectTransform m_WithoutWeaponTrs;
        [SerializeField]
        ItemCardManager[] m_ItemCardManager;
        /// <summary>
        /// Builds the card list in order, with a gem card first when present and then one card per
        /// bag item, and merges bag items into m_DropItemData for the drop animation. Both
        /// collections are cleared first, so only this reward remains.
        /// </summary>
        void SetWeaponReward(JSON RewardJs)
        {
            m_ShowItemData.Clear();
            m_DropItemData.Clear();

            if (RewardJs.fields.ContainsKey("gem"))
            {
                m_dGem = RewardJs.ToDouble("gem");
                // The card count truncates the gem amount to an int.
                m_ShowItemData.Add(new ItemCardData("gem", "", (int)m_dGem, 0));
            }

            if (RewardJs.fields.ContainsKey("bag_item"))
            {
                JSON[] bag_item = RewardJs.ToArray<JSON>("bag_item");
                for (int i = 0; i < bag_item.Length; i++)
                {
                    // Missing item fields default to empty text or 0, so an item still gets a
                    // card.
                    string itemName = "";
                    string itemLv = "";
                    int itemNum = 0;
                    double itemBet = 0;

                    if (bag_item[i].fields.ContainsKey("named"))
                        itemName = bag_item[i].ToString("named");

                    if (bag_item[i].fields.ContainsKey("level"))
                        itemLv = bag_item[i].ToString("level");

                    if (bag_item[i].fields.ContainsKey("amount"))
                        itemNum = bag_item[i].ToInt("amount");

                    if (bag_item[i].fields.ContainsKey("param"))
                    {
                        double[] itemParam = bag_item[i].ToArray<double>("param");

                        if (itemParam.Length > 0)
                        {
                            // Only the first param value is used, as the card's bet value.
                            itemBet = itemParam[0];
                        }
                    }

                    m_ShowItemData.Add(new ItemCardData(itemName, itemLv, itemNum, itemBet));

                    // Items lacking a name or amount get a card but are not dropped. Two entries
                    // named "x" with amounts 2 and 3 merge into one drop of 5.
                    if (bag_item[i].fields.ContainsKey("named") && bag_item[i].fields.ContainsKey("amount"))
                    {
                        if (m_DropItemData.ContainsKey(bag_item[i].ToString("named")))
                        {
                            m_DropItemData[bag_item[i].ToString("named")] += bag_item[i].ToInt("amount");
                        }
                        else
                        {
                            m_DropItemData.Add(bag_item[i].ToString("named"), bag_item[i].ToInt("amount"));
                        }
                    }
                }
            }

            // Cards beyond the reward count are hidden. Shown cards are reactivated here, so a
            // card hidden earlier is shown again.
            for (int i = 0; i < m_ItemCardManager.Length; i++)
            {
                if (i < m_ShowItemData.Count)
                {
                    m_ItemCardManager[i].gameObject.SetActive(true);
                    m_ItemCardManager[i].SetItemIcon(m_ShowItemData[i].m_strItemName, m_ShowItemData[i].m_strItemLevel, m_ShowItemData[i].m_iItemNum, m_ShowItemData[i].m_dItemBet);
                }
                else
                {
                    m_ItemCardManager[i].gameObject.SetActive(false);
                }
            }

            SetRewardPos(RewardJs);
        }

        /// <summary>
        /// Places the reward block at one of two anchors, and does nothing if any of the three
        /// transforms is unassigned.
        /// </summary>
        void SetRewardPos(JSON RewardJs)
        {
            if (m_RewardTrs == null || m_WithWeaponTrs == null || m_WithoutWeaponTrs == null)
            {
                return;
            }

            // The key test alone decides the layout, so an empty bag_item array still uses the
            // with-weapon anchor, while a coin-only reward uses the other anchor.
            if (RewardJs.fields.ContainsKey("bag_item") || RewardJs.fields.ContainsKey("gem"))
            {
                m_RewardTrs.localPosition = m_WithWeaponTrs.localPosition;
            }
            else
            {
                m_RewardTrs.localPosition = m_WithoutWeaponTrs.localPosition;
            }
        }

        #endregion

        void onClick()
        {
            if (isGeting)
                return;

            isGeting = true;

            // The handler is subscribed before ReflashCoin, so the refresh event is not missed
            // even if it is raised during that call.
            GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
            GameClient.Instance.getGameSystem().AddMoneyToList(m_dWinCoin, false, CreditType.None, 0, ItemType.Coin);
            GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.DailyRank, m_dWinCoin, m_dGem, "", 0);

            m_dDropCoin = m_dWinCoin;
            m_dDropGem = m_dGem;

            m_CheckAchievementSale = true;
            // Hiding the panel means a later onSettle will not credit this reward a second time.
            gameObject.SetActive(false);
        }

        void onReflashCoinCB(double coin, double gem, int vip_level)
        {
            // Unsubscribes first, so each subscription handles exactly one refresh event.
            GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
            DropItemManager.Instance.DropCoins(1000, m_dDropCoin, 0, GameClient.Instance.getGameSystem().getMainPlayerSeat());
            // The gem drop count is truncated to an int.
            DropItemManager.Instance.DropGem(Vector3.zero, GameClient.Instance.getGameSystem().getMainPlayerSeat(), (int)m_dDropGem);

            DropItemManager.Instance.BuyItemDrop(m_DropItemData, GameClient.Instance.getGameSystem().getMainPlayerSeat());
            // Cleared after use so these items are not dropped again by a later callback.
            m_DropItemData.Clear();

            GameClient.Instance.getSkillSystem().SendWeaponCardMessage();
            GameClient.Instance.getSkillSystem().SendSkillItemsMessage();
            // Re-enables the OK button path for the next settlement.
            isGeting = false;

            if(m_CheckAchievementSale)
            {
                // server trigger achievement check 
                BuyCtrl.Instance.GetFishHunterAchievementSaleData();
                m_CheckAchievementSale = false;
            }
        }
    }
}
