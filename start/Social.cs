// What the lobby's social and HUD windows hold (friends, the down bar's collect window, profile, its flag list and achievements tab, gift windows, mail box, VIP, leaderboard, the jackpot-winner and achievement banners,
// the machine icons' jackpot frames, the bet window's jackpot rules): the children, classes and array entries their
// code looks up, no art. See Scenes.cs; the helpers are in Shop.cs.
using System;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        /// <summary>The friends window: its three tabs (friends, add, members) and the friend list page, whose rows are
        /// copies of a prefab carrying PersonalSocialBox.</summary>
        [Holds("FriendMessageWindow")]
        static void FriendMessageWindow(Component window)
        {
            GameObject go = Shelved(window);
            SetField(window, "m_TabButtonManager", Tabs(window, go, "Tabs", 3, "ClickTab"));
            Component list = NewObject("m_FriendListWindow", window.transform).AddComponent(T("FriendListWindow"));
            SetField(list, "m_FriendPrefab", Prefab("FriendListItem", "PersonalSocialBox").gameObject);
            Fill(list, 0);
            SetField(window, "m_FriendListWindow", list);
        }

        /// <summary>The friends window's member page (the recommend program). Under its root: the leader area (his code, the
        /// new-reward dot, a details button that opens his reward list, whose rows are copies of a prefab carrying a label), the
        /// bind area (the code input whose label the page reads, the bind button), the reward area (the VIP-limit label, the
        /// collect button with its label) and the confirm box (the leader's id, nickname and picture, OK and cancel). Beside it: the
        /// reward panel (its animation, the coin or gem sprite, the value, the message with its close button) and the loading
        /// screen. The list, the box, the panel and the loading screen start hidden. A tap on a button calls the page's method.</summary>
        [Holds("MemberManager")]
        static void MemberPage(Component page)
        {
            Transform Child(string name, Transform parent, bool shown = true)
            {
                GameObject go = NewObject(name, parent);
                go.SetActive(shown);
                if (name.StartsWith("m_")) SetField(page, name, FieldOf(page.GetType(), name).FieldType == typeof(GameObject) ? go : (object)go.transform);
                return go.transform;
            }
            Component Widget(string name, Transform parent, string type)
            {
                Component c = NewObject(name, parent).AddComponent(T(type));
                if (name.StartsWith("m_")) SetField(page, name, c);
                return c;
            }
            void Button(string name, Transform parent, string method)
            {
                Component b = Widget(name, parent, "UIButton");
                b.gameObject.AddComponent<BoxCollider>();
                Widget("Label", b.transform, "UILabel");
                ((System.Collections.IList)Field(b, "onClick")).Add(New("EventDelegate", "mTarget", page, "mMethodName", method));
            }
            Transform root = Child("m_UIRoot", page.transform);
            Child("m_LoadingScreen", page.transform, false);
            Transform leader = Child("m_LeaderArea", root);
            Widget("m_LeaderCode", leader, "UILabel");
            Child("m_RedPointHint", leader);
            Button("DetailsButton", leader, "ClickQueryLeaderRewardList");
            Transform list = Child("m_LeaderRewardMsg", root, false);
            Component rewards = list.gameObject.AddComponent(T("LeaderRewardListMsg"));
            SetField(rewards, "m_ItemPrefab", Prefab("LeaderRewardListItem", "UILabel").gameObject);
            Fill(rewards, 0);
            Button("CloseButton", list, "ClickCloseLeaderRewardMsg");
            Transform bind = Child("m_MemberBindArea", root);
            Component input = Widget("CodeInput", bind, "UIInput");
            input.gameObject.AddComponent<BoxCollider>();
            SetField(input, "label", Widget("m_BindLeaderCodeLabel", input.transform, "UILabel"));
            Button("m_BindLeaderButton", bind, "ClickBindLeader");
            Transform reward = Child("m_MemberRewardArea", root);
            Widget("m_RewardVipLimitLabel", reward, "UILabel");
            Button("m_MemberRewardButton", reward, "ClickCollectMemberReward");
            Transform box = Child("m_WantBindInfoMsg", root, false);
            Widget("m_WantBindIDLabel", box, "UILabel");
            Widget("m_WantBindNicknameLabel", box, "UILabel");
            Fill(Widget("m_WantBindUserPic", box, "UserFBPic"), 0);
            Button("OKButton", box, "ClickBindLeaderOK");
            Button("CancelButton", box, "ClickCancelBindLeader");
            Transform panel = Child("m_BindRewardPanel", page.transform, false);
            Child("m_BindRewardAnimator", panel, false);
            Widget("m_BindRewardValue", panel, "UILabel");
            GameObject sprite = NewObject("m_BindRewardSprite", panel);
            sprite.AddComponent(T("UISprite"));
            Component sprites = sprite.AddComponent(T("NGUISpriteChange"));
            foreach (string s in new[] { "coin", "gem" }) ((System.Collections.IList)Field(sprites, "m_sprites")).Add(s); // by the reward's type
            SetField(page, "m_BindRewardSprite", sprites);
            Button("CloseButton", Child("m_BindRewardMsg", panel, false), "CloseRewardMsg");
        }

        /// <summary>The down bar collect button's window: its coupon page (its own roots), whose list's rows are copies of a prefab
        /// carrying CouponShareItem.</summary>
        [Holds("CollectMessageWindow")]
        static void CollectMessageWindow(Component window)
        {
            Shelved(window);
            Component page = NewObject("m_CouponShareListMessageWindow", window.transform).AddComponent(T("CouponShareListMessageWindow"));
            OwnParts(page);
            Component list = NewObject("m_CouponList", page.transform).AddComponent(T("CouponList"));
            SetField(list, "m_ItemPrefab", Prefab("CouponShareItem", "CouponShareItem").gameObject);
            Fill(list, 0);
            SetField(page, "m_CouponList", list);
            Fill(page, 0);
            SetField(window, "m_CouponShareListMessageWindow", page);
        }

        /// <summary>The profile window: its parts shown or hidden by the player's friend state are children of their own; its
        /// two tabs (profile, achievements) and the achievements page (hidden until its tab), which carries the achievements
        /// window.</summary>
        [Holds("ProfileMessageWindow")]
        static void ProfileMessageWindow(Component window)
        {
            GameObject go = Shelved(window);
            OwnParts(window);
            SetField(window, "m_TabButtonManager", Tabs(window, go, "Tabs", 2, "TabBtnClick"));
            GameObject page = NewObject("m_AchievementPageObj", window.transform);
            page.SetActive(false);
            Fill(page.AddComponent(T("AchievementMessageWindow")), 0);
            SetField(window, "m_AchievementPageObj", page);
        }

        /// <summary>The achievements window: its roots (menu, summary bars, latest icons, detail rows) are children of their own.</summary>
        [Holds("AchievementMessageWindow")]
        static void AchievementWindow(Component window) { OwnParts(window); }

        /// <summary>The achievements window's bundle prefabs: a menu button (a category, a sub-category), a summary bar, a
        /// latest achievement's icon, a detail row and a detail page's category title.</summary>
        [Prefab("AchievementMenuBtn_Prefab"), Prefab("AchievementMenuContentBtn_Prefab")]
        static void AchievementMenuButton(GameObject prefab) { prefab.AddComponent(T("AchievementMenuBtn")); }
        [Prefab("AchievementSummeryBar_Prefab")]
        static void AchievementSummaryBar(GameObject prefab) { prefab.AddComponent(T("AchievementSummeryBar")); }
        [Prefab("AchievementLatestIcon_Prefab")]
        static void AchievementLatestIcon(GameObject prefab) { prefab.AddComponent(T("AchievementLatestIcon")); }
        [Prefab("AchievementDetailBar_Prefab")]
        static void AchievementDetailRow(GameObject prefab) { prefab.AddComponent(T("AchievementDetail")); }
        [Prefab("AchievementDetailTitle_Prefab")]
        static void AchievementDetailTitle(GameObject prefab) { prefab.AddComponent(T("AchievementDetailTitle")); }

        /// <summary>The profile's flag list: its tab manager, whose tabs (the flags, copies of a prefab carrying FlagBtn, added by the
        /// window) message the window's TabButtonPress.</summary>
        [Holds("FlagSelectMessageWindow")]
        static void FlagSelectWindow(Component window)
        {
            GameObject go = Shelved(window);
            SetField(window, "m_TabButtonManager", Tabs(window, go, "Tabs", 0, "TabButtonPress"));
            SetField(window, "m_FlagPrefab", Prefab("FlagBtn", "FlagBtn").gameObject);
        }

        /// <summary>The gift options window: its four option rows (GiftOptionListItem, shown as the server's items come).</summary>
        [Holds("GiftOptionMessageWindow")]
        static void GiftOptionWindow(Component window)
        {
            Shelved(window);
            SetField(window, "m_ItemAry", Parts(window, "GiftOptionListItem", 4, "option"));
        }

        /// <summary>A gift option row: its own shown part, a gift value and a gem cost label.</summary>
        [Holds("GiftOptionListItem")]
        static void GiftOptionRow(Component row)
        {
            OwnParts(row);
            SetField(row, "m_GiftValueLabelAry", Parts(row, "UILabel", 1, "giftValue"));
            SetField(row, "m_CostValueLabelAry", Parts(row, "UILabel", 1, "cost"));
        }

        /// <summary>The gift's confirm window: a coin picture per option position (the chosen one shows).</summary>
        [Holds("SendGifMessageWindow")]
        static void SendGiftWindow(Component window)
        {
            Shelved(window);
            Array coins = Array.CreateInstance(typeof(Transform), 4);
            for (int i = 0; i < coins.Length; i++) coins.SetValue(NewObject("coin" + i, window.transform).transform, i);
            SetField(window, "m_CoinSpriteAry", coins);
        }

        /// <summary>A buff slot of the profile's buff bar (BuffsCtrl copies it from Resources "Buff").</summary>
        [Prefab("Buff")]
        static void Buff(GameObject prefab) { prefab.AddComponent(T("Items.BuffObjCtrl")); }

        /// <summary>The mail box: its two tabs (gifts, messages) and their pages, whose rows are copies of prefabs carrying
        /// GiftListItem and MessageListItem.</summary>
        [Holds("MailBoxMainMessageWindow")]
        static void MailBox(Component window)
        {
            GameObject go = Shelved(window);
            Component tabs = Tabs(window, go, "Tabs", 2, "TabButtonClick");
            SetField(tabs, "m_iDefaultSelectIndex", -1); // none: Start picks the page (its GoIndex messages the window)
            SetField(window, "m_TabButton", tabs);
            Component gifts = NewObject("m_GiftBoxPageWindow", window.transform).AddComponent(T("GiftBoxPageWindow"));
            Component giftList = NewObject("m_ListView", gifts.transform).AddComponent(T("GiftBoxGridListView"));
            SetField(giftList, "m_Item", Prefab("GiftListItem", "GiftListItem").gameObject);
            SetField(giftList, "m_MainWindow", gifts);
            SetField(gifts, "m_ListView", giftList);
            Fill(gifts, 0);
            Fill(giftList, 0);
            SetField(window, "m_GiftBoxPageWindow", gifts);
            Component messages = NewObject("m_MessagePageWindow", window.transform).AddComponent(T("MessagePageWindow"));
            Component messageList = NewObject("m_MessageGridListView", messages.transform).AddComponent(T("MessageGridListView"));
            SetField(messageList, "m_ItemPrefab", Prefab("MessageListItem", "MessageListItem").gameObject);
            SetField(messages, "m_MessageGridListView", messageList);
            Fill(messages, 0);
            Fill(messageList, 0);
            SetField(window, "m_MessagePageWindow", messages);
        }

        /// <summary>Rows of the friend list and mail box: the parts they show or hide are children of their own.</summary>
        [Holds("GiftListItem", "MessageListItem", "PersonalSocialBox")]
        static void ListRow(Component row) { OwnParts(row); }

        /// <summary>The VIP window: its two tabs (VIP, purchase discount) and the VIP page, which carries VipInfoTabPage
        /// (it asks GET_VIP_INFO when it starts): a row per VIP level (1-6), the crowns of the tier now and the next (a
        /// sprite per level), the progress bar and the highlight of the tier now.</summary>
        [Holds("VipAllInfoMessageWindow")]
        static void VipWindow(Component window)
        {
            GameObject go = Shelved(window);
            SetField(window, "m_TabButtonManager", Tabs(window, go, "Tabs", 2, "OnClickTabPage"));
            GameObject pageObject = NewObject("m_VipInfoTabPageGobj", window.transform);
            Component page = pageObject.AddComponent(T("VipInfoTabPage"));
            SetField(page, "m_VipAllInfoMessageWindow", window);
            foreach (Component row in Parts(page, "VipInfoLabel", 6, "row")) ((System.Collections.IList)Field(page, "m_VipInfo")).Add(row);
            foreach (string tier in new[] { "m_NowVipMono", "m_NextVipMono" })
            {
                Component mono = NewObject(tier, page.transform).AddComponent(T("VIPInfoMono"));
                GameObject crown = NewObject("crown", mono.transform);
                crown.AddComponent(T("UISprite"));
                Component sprites = crown.AddComponent(T("NGUISpriteChange"));
                for (int lv = 1; lv <= 6; lv++) ((System.Collections.IList)Field(sprites, "m_sprites")).Add("crown" + lv);
                SetField(mono, "m_SymbolSp", sprites);
                Fill(mono, 0);
                SetField(page, tier, mono);
            }
            Component bar = NewObject("m_ScrollBar", page.transform).AddComponent(T("ScrollBarManager"));
            SetField(bar, "m_isAutoUpdate", true);
            Fill(bar, 0);
            SetField(page, "m_ScrollBar", bar);
            SetField(page, "m_NowVIPBg", NewObject("m_NowVIPBg", page.transform).AddComponent(T("UISprite")).transform);
            Fill(page, 0);
            SetField(window, "m_VipInfoTabPageGobj", pageObject);
        }

        /// <summary>The leaderboard: its range tabs (today, yesterday, total, event) and win-type tabs (league, total win,
        /// single win), a VIP-limit label per language, the tabs and panels it moves or hides (children of their own) and
        /// the lists, whose rows are copies of a prefab carrying LeaderBlock.</summary>
        [Holds("LeaderBoardMessageWindow")]
        static void LeaderBoard(Component window)
        {
            GameObject go = Shelved(window);
            OwnParts(window);
            SetField(window, "m_TabManager", Tabs(window, go, "RangeTabs", 4, "ClickTab"));
            SetField(window, "m_WinTypeTabManager", Tabs(window, go, "WinTypeTabs", 3, "ClickWin"));
            int languages = Enum.GetValues(T("LanguageCtrl+LanguageType")).Length - 1; // NONE aside
            SetField(window, "m_RankingLimitLabelAry", Parts(window, "UILabel", languages, "limit"));
            SetField(window, "m_LeagueRankingLimitLabelAry", Parts(window, "UILabel", languages, "leagueLimit"));
            foreach (string list in new[] { "m_RankGridView", "m_LeagueGridView" })
            {
                Component grid = NewObject(list, window.transform).AddComponent(T(list.Substring(2)));
                SetField(grid, "m_ItemPrefab", Prefab("LeaderBlock", "LeaderBlock").gameObject);
                Fill(grid, 0);
                SetField(window, list, grid);
            }
        }

        /// <summary>The leaderboard's own league rank: a row of its own (not the "LeaderBlock" prefab the lists copy).</summary>
        [Holds("LeagueRankSelf")]
        static void LeagueOwnRank(Component self) { if (Field(self, "m_Block") == null) OwnPart(self, "m_Block"); }

        /// <summary>The HUD manager's banners, each a prefab named as its HUD_MSG_GOBJ_NAME: the jackpot winner's (JackpotHUD) and a
        /// reached goal's (AchievementHUD), queued as the lobby's and shown in a machine as the machine's.</summary>
        [Holds("HUDManager")]
        static void HudBanners(Component hud)
        {
            ((System.Collections.IList)Field(hud, "m_HUDBaseList")).Add(Prefab("JP_WINNER_HUD", "JackpotHUD"));
            foreach (string name in new[] { "LOBBY_ACHIEVEMENT_HUD", "MACHINE_ACHIEVEMENT_HUD" })
                ((System.Collections.IList)Field(hud, "m_HUDBaseList")).Add(Prefab(name, "AchievementHUD"));
        }

        /// <summary>The jackpot winner's banner: its coin label, which its count-up counts the win on.</summary>
        [Holds("JackpotHUD")]
        static void JackpotBannerCoins(Component hud) { WholeCountUp(hud, "m_CoinLabel", "m_NumberAnimationCurve"); }

        /// <summary>Each [Serializable] object of the class's fields, made whole (Unity keeps one for each; see Serialized): a
        /// HUD's enter and exit settings, the top bar jackpot screen's winner slide, coin and tweens.</summary>
        [Holds("HUDBase", "TopbarJackpotScreen")]
        static void SerializedParts(Component host)
        {
            for (Type t = host.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && IsSerializable(f.FieldType)) f.SetValue(host, Serialized(f.FieldType, host.transform, f.GetValue(host)));
        }

        // The jackpot frames a machine icon copies for its pool (MachineIcon.GetJPObj), each carrying the counter that
        // shows its pool: field of the frame: counter class.
        static readonly (string frame, string counter)[] JackpotFrames =
        {
            ("m_JackpotMultiObj", "MachineJackpotCounter_Multi"), ("m_JackpotSmallObj", "MachineJackpotCounter_Base"),
            ("m_JackpotInGameObj", "MachineJackpotCounter_Ingame"), ("m_JackpotInGameProgressiveObj", "MachineJackpotCounter_Ingame"),
            ("m_JackpotMustHitObj", "MachineJackpotCounter_Base"), ("m_JackpotLimitObj", "MachineJackpotCounter_Limit"),
            ("m_JackpotGoldenReelFrameObj", "MachineJackpotCounter_Ingame"), ("m_JackpotDragonGateFrameObj", "MachineJackpotCounter_Base"),
        };

        [Holds("MachineIcon")]
        static void MachineIconJackpots(Component icon)
        {
            foreach (var f in JackpotFrames) SetField(icon, f.frame, Prefab("JackpotFrame/" + f.counter, f.counter).gameObject);
        }

        /// <summary>The bet window's jackpot rule widgets, one per JP_RULE_* index (normal, limit, must hit, in-game, high
        /// roller, multi, progressive and its two frames), shown when chosen.</summary>
        [Holds("MachineSelectBetMessageWindow")]
        static void BetWindowJackpotRules(Component window)
        {
            Array rules = Parts(window, "SelectBetMessage_JackpotRule_Base", 9, "jackpotRule");
            foreach (Component rule in rules) rule.gameObject.SetActive(false);
            SetField(window, "m_JackpotRuleAry", rules);
        }
    }
}
