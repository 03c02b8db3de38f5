// The event window's content (SolleZa.EventSystemMessageWindow, opened as PopUpMessage/EVENT_SYSTEM_MESSAGE): its
// menu's item prefab and the event pages it loads by name (BundleCtrl.GetResObject("Event_" + the reply's page)), each
// carrying its page class with the parts its code looks up; and the lobby's mini games. No art.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        /// <summary>A prefab (a blank one at that key) carrying the class, its content filled as a prefab's.</summary>
        static Component Template(string key, string type)
        {
            var go = Resources.Load<GameObject>(key);
            return go.GetComponent(T(type)) ?? go.AddComponent(T(type));
        }

        /// <summary>Sets the component's field to a new part of its prefab carrying the class (a game's class: filled as a prefab's);
        /// a Transform or GameObject field gets the part's.</summary>
        static Component Asset(Component host, string field, string type)
        {
            Component c = Template("start-part/" + host.GetInstanceID() + "/" + field, type);
            c.transform.SetParent(host.transform, false);
            c.name = field;
            Type fieldType = FieldOf(host.GetType(), field).FieldType;
            SetField(host, field, fieldType == typeof(Transform) ? c.transform : fieldType == typeof(GameObject) ? c.gameObject : (object)c);
            return c;
        }

        /// <summary>A multi-language text (MultLangBehaviour) under the parent: its English object, with a label for each text id the
        /// code looks up.</summary>
        static Component LangText(Transform parent, string name, params string[] ids)
        {
            Component text = NewObject(name, parent).AddComponent(T("MultLangBehaviour"));
            GameObject en = NewObject("en", text.transform);
            foreach (string id in ids)
            {
                Component label = NewObject(id, en.transform).AddComponent(T("UILabel"));
                SetField(label, "IsMultLang", true);
                SetField(label, "MultLangID", id);
            }
            SetField(text, "m_ObjList", new System.Collections.Generic.List<GameObject> { en });
            return text;
        }

        static void LangTexts(Component host, string field, params string[] ids) { SetField(host, field, LangText(host.transform, field, ids)); }

        /// <summary>Sets the component's field (a GameObject or component field) to a new child object carrying the classes.</summary>
        static void Inner(Component host, string field, params string[] types)
        {
            GameObject go = NewObject(field, host.transform);
            foreach (string t in types) go.AddComponent(T(t) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + t));
            Type ft = FieldOf(host.GetType(), field).FieldType;
            SetField(host, field, ft == typeof(GameObject) ? (object)go : go.GetComponent(ft));
        }

        /// <summary>Sets the component's array field to n new child objects, each carrying the classes (the array's class first).</summary>
        static void Inners(Component host, string field, int n, params string[] types)
        {
            Array parts = Array.CreateInstance(FieldOf(host.GetType(), field).FieldType.GetElementType(), n);
            for (int i = 0; i < n; i++)
            {
                GameObject go = NewObject(field + i, host.transform);
                foreach (string t in types) go.AddComponent(T(t));
                parts.SetValue(go.GetComponent(parts.GetType().GetElementType()), i);
            }
            SetField(host, field, parts);
        }

        /// <summary>Gives the objects of a component's fields (GameObject or component fields) one more class each.</summary>
        static void With(object host, string type, params string[] fields)
        {
            foreach (string f in fields)
            {
                object v = Field(host, f);
                foreach (object o in v is Array a ? a.Cast<object>() : new[] { v })
                    ((o as GameObject) ?? ((Component)o).gameObject).AddComponent(T(type));
            }
        }

        // The arena's finished window shows the bank (gems or tickets) in a label of its own (a Transform field, now a part of
        // its own rather than the window itself: Resources.FillBlank). Its other content is the tournament area's.
        [Holds("Arena.ArenaGameFinishedWindow")]
        static void ArenaBank(Component window) { Inner(window, "m_BankLabel", "UILabel"); }

        // ---- the event window: its panel, its menu's item prefab ----
        [Holds("SolleZa.EventSystemMessageWindow")]
        static void EventWindow(Component window)
        {
            // The window's panel, the one it sorts (the pages go above it).
            IList panels = (IList)Activator.CreateInstance(FieldOf(window.GetType(), "m_UIPanelSortList").FieldType);
            panels.Add(NewObject("Panel", window.transform).AddComponent(T("UIPanel")));
            SetField(window, "m_UIPanelSortList", panels);
        }

        [Holds("SolleZa.EventSystemEventMenu")]
        static void EventMenu(Component menu)
        {
            SetField(menu, "m_MenuPrefab", Template("EventSystem/MenuItem", "SolleZa.EventSystemEventMenuItem").gameObject);
        }

        // An item tile: its hint pops up with two tweens, over a background, with the item's title.
        [Holds("Items.ItemObjCtrl")]
        static void ItemTile(Component item)
        {
            Inner(item, "m_InfoHint", "TweenPosition", "TweenScale");
            Transform hint = ((GameObject)Field(item, "m_InfoHint")).transform;
            NewObject("Background", hint).AddComponent(T("UISprite"));
            LangText(hint, "Text", "Title");
        }

        // The items' icons: the atlas the item texts (Resources/ItemInfo_<language>) and the coin, gem and ticket tiles name.
        [Prefab("Atlas_Items_System_01")]
        static void ItemIcons(GameObject prefab) { prefab.AddComponent(T("UIAtlas")); }

        // A coin (gem, ticket) flight: from its start through a middle point to its end.
        [Holds("FireworkManager")]
        static void CoinFlight(Component flyer) { Entries(flyer, "worldPath", 3); }

        // The piggy bank's button, placed in a machine while the bank is open: a tap opens the bank's event page.
        [Holds("PiggyBankCtrl")]
        static void PiggyBank(Component ctrl) { SetField(ctrl, "m_PiggyBankPrefab", Template("PiggyBank", "PiggyBankBtn").gameObject); }

        // ---- the pages: Event_<page> ----
        static Component Page(GameObject prefab, string type, string name)
        {
            Component page = prefab.AddComponent(T(type));
            SetField(page, "m_sPageName", name);
            return page;
        }

        // The item tile the pages (and the bag) copy for an item reward.
        [Prefab("Item")]
        static void ItemPrefab(GameObject prefab) { prefab.AddComponent(T("Items.ItemObjCtrl")); }

        [Prefab("Event_DailyMission")]
        static void DailyMissionPage(GameObject prefab)
        {
            Component page = Page(prefab, "SolleZa.EventSystem_DailyMissionMainPage", "DailyMission");
            foreach (object box in (Array)Field(page, "m_RewardBoxAry")) With(box, "UIButton", "m_CollectBtnTf");
        }

        [Holds("SolleZa.EventSystem_DailyMissionMainPage")]
        static void DailyMissionParts(Component page)
        {
            // Five reward boxes (the reward bar has a width for each count reached, 0 to 5); the mission row template.
            SetField(page, "m_RewardBoxAry", Array.CreateInstance(T("SolleZa.EventSystem_DailyMissionRewardItem"), 5));
            SetField(page, "m_MissionGoTemp", Template("Event_DailyMission/Mission", "SolleZa.EventSystem_DailyMissionMissionItem").gameObject);
        }

        [Prefab("Event_ActivityMission")]
        static void ActivityMissionPage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_ActivityMissionPage", "ActivityMission"); }

        [Holds("SolleZa.EventSystem_ActivityMissionPage")]
        static void ActivityMissionParts(Component page)
        {
            SetField(page, "m_MissionItemTemp", Template("Event_ActivityMission/Mission", "SolleZa.EventSystem_ActivityMissionItem").gameObject);
            Banners(page);
        }

        /// <summary>A mission page's banners, the default one and the event's, fade into each other.</summary>
        static void Banners(Component page)
        {
            Inner(page, "m_DefaultTextureTweener", "TweenAlpha");
            Inner(page, "m_EventTextureTweener", "TweenAlpha");
        }

        [Prefab("Event_BattlePassActivityMission")]
        static void BattlePassPage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_BattlePassActivityMissionPage", "Event_BattlePassActivityMission"); }

        [Holds("SolleZa.EventSystem_BattlePassActivityMissionPage")]
        static void BattlePassParts(Component page)
        {
            // The pass's purchase bar twice: locked at the top (0) and in the scrolled list (1).
            SetField(page, "m_BattleInfoBarAry", Array.CreateInstance(T("SolleZa.EventSystem_BattlePassActivityMissionBPInfoBar"), 2));
            SetField(page, "m_MissionItemTemp", Template("Event_BattlePassActivityMission/Mission", "SolleZa.EventSystem_BattlePassActivityMissionItem").gameObject);
            Banners(page);
        }

        // A pass mission row puts a decoration on each pass reward it shows.
        [Holds("SolleZa.EventSystem_BattlePassActivityMissionItem")]
        static void BattlePassRow(Component row)
        {
            Asset(row, "m_RewardItemDeco", "SolleZa.EventSystem_BattlePassActivityMissionRewardItemDeco");
            LangTexts(row, "m_MissionName", "name");
        }

        [Holds("SolleZa.EventSystem_BattlePassActivityMissionBPInfoBar")]
        static void BattlePassBar(Component bar) { LangTexts(bar, "m_UnlockLabel", "text"); }

        [Holds("SolleZa.EventSystem_ActivityMissionItem")]
        static void ActivityMissionRow(Component row) { LangTexts(row, "m_MissionName", "name"); }

        [Holds("SolleZa.EventSystem_ActivityStoreProductItem")]
        static void StoreProduct(Component item)
        {
            LangTexts(item, "m_ProductName", "name");
            LangTexts(item, "m_BuyValueLable", "buyValue");
            LabelFormat(((Component)Field(item, "m_BuyValueLable")).GetComponentsInChildren(T("UILabel"), true)[0], "{0}/{1}"); // left of the day's limit
        }

        [Prefab("Event_ActivityStore")]
        static void ActivityStorePage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_ActivityStoreWindow", "ActivityStore"); }

        [Holds("SolleZa.EventSystem_ActivityStoreWindow")]
        static void ActivityStoreParts(Component page)
        {
            SetField(page, "m_ProductItemTemp", Template("Event_ActivityStore/Product", "SolleZa.EventSystem_ActivityStoreProductItem").transform);
            Asset(page, "m_ActivityStoreCoin", "NumberAnimationCurve"); // the store coins' count-up
        }

        [Prefab("Event_PiggyBank")]
        static void PiggyBankPage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_PiggyBankPage", "PiggyBank"); }

        [Prefab("Event_DragonBoat")]
        static void DragonBoatPage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_DragonBoatMainPage", "DragonBoat"); }

        [Prefab("Event_GroupCompetition")]
        static void GroupCompetitionPage(GameObject prefab) { Page(prefab, "GroupCompetition.EventSystem_GroupCompetitionMainPage", "GroupCompetition"); }

        // The group competition's cheer-on sale (PopUpMessage/XMAS_CHEER_ON_PACK): the day's three packs, the score rate's text.
        [Holds("SolleZa.EventSystem_CheerOnMessageWindow")]
        static void CheerOnWindow(Component window)
        {
            SetField(window, "m_PackAry", Array.CreateInstance(T("SolleZa.EventSystem_CheerOnUnitPack"), 3));
            LangTexts(window, "m_RateText", "RateText");
            LabelFormat(((Component)Field(window, "m_RateText")).GetComponentsInChildren(T("UILabel"), true)[0], "Score x{0}"); // the rate's format
        }

        // A pack's buff flies to the timer as a particle on a curve; its score rate's label holds the rate's format.
        [Holds("SolleZa.EventSystem_CheerOnUnitPack")]
        static void CheerOnPack(Component pack)
        {
            Asset(pack, "m_CollectParticleTempObject", "BezierCurve");
            Inner(pack, "m_ScoreRateLabel", "UILabel");
            LabelFormat((Component)Field(pack, "m_ScoreRateLabel"), "Score x{0}");
            // The flight's curve (linear), to the pack's timer (its animator, whose hit the flight's end plays), above the pack.
            Inner(pack, "m_TimerAnimator", "Animator");
            ((Component)Field(pack, "m_TimerAnimator")).transform.localPosition = new Vector3(0, 200, 0);
            Component flight = ((Transform)Field(pack, "m_CollectParticleTempObject")).GetComponent(T("BezierCurve"));
            SetField(flight, "m_AnimationCurve", AnimationCurve.Linear(0, 0, 1, 1));
            SetField(flight, "m_EndTf", ((Component)Field(pack, "m_TimerAnimator")).transform);
        }

        /// <summary>Sets a label's text: the format its code fills in.</summary>
        static void LabelFormat(Component label, string format) { label.GetType().GetProperty("text").SetValue(label, format); }

        // The dragon boat race (PopUpMessage/DRAGONBOAT_RACING_MESSAGE): a boat for each of the three teams; the boats and the
        // flag move along a curve (linear).
        [Holds("DragonBoatRacing.DragonBoatsMonoCtrl")]
        static void DragonBoats(Component boats)
        {
            SetField(boats, "m_DragonBoats", Array.CreateInstance(T("DragonBoatRacing.DragonBoat"), 3));
            SetField(boats, "m_MovingCurve", AnimationCurve.Linear(0, 0, 1, 1));
            // The river's band of boat positions, x from -600 to 550 all through the event.
            foreach (string f in new[] { "m_InitialRiverAreaMinFrom", "m_InitialRiverAreaMinTo" }) SetField(boats, f, -600);
            foreach (string f in new[] { "m_InitialRiverAreaMaxFrom", "m_InitialRiverAreaMaxTo" }) SetField(boats, f, 550);
        }

        [Holds("DragonBoatRacing.DragonBoat")]
        static void DragonBoat(Component boat) { SetField(boat, "m_MovingCurve", AnimationCurve.Linear(0, 0, 1, 1)); }

        [Prefab("Event_Monopoly")]
        static void MonopolyPage(GameObject prefab) { Page(prefab, "Monopoly.EventSystem_MonopolyWindow", "Monopoly"); }

        // The monopoly board: twenty places for its spaces (each a copy of the space prefab), the token moving along a curve.
        [Holds("Monopoly.MainGame.GameBoard")]
        static void MonopolyBoard(Component board)
        {
            SetField(board, "m_SpaceBase", Template("Event_Monopoly/Space", "Monopoly.MainGame.Space"));
            var places = new System.Collections.Generic.List<Transform>();
            for (int i = 0; i < 20; i++) places.Add(NewObject("Place" + i, board.transform).transform);
            SetField(board, "m_SpaceLocationList", places);
        }

        // A space's look: its tile and golden tile, and the feature on it (coin, gem ...), sprites the code recolours.
        [Holds("Monopoly.MainGame.Space")]
        static void MonopolySpace(Component space)
        {
            Inner(space, "m_SpaceSC", "UISprite", "NGUISpriteChange");
            Inner(space, "m_GoldenSpaceSC", "UISprite", "NGUISpriteChange");
            Inners(space, "m_FeatureObjSCAry", 1, "NGUISpriteChange", "UISprite");
        }

        // The roll button takes taps (and long presses) through its collider.
        [Holds("Monopoly.UI.UICtrl")]
        static void MonopolyRollButton(Component ui) { Inner(ui, "m_RollButton", "UIButton", "BoxCollider", "Monopoly.UI.LongPressBtnWithHint"); }

        [Holds("Monopoly.MainGame.Token")]
        static void MonopolyToken(Component token) { SetField(token, "m_AnimationCurve", AnimationCurve.Linear(0, 0, 1, 1)); }

        // The monopoly page's texts: the pick-a-card tip, a round award's rounds and the rolls left (their formats); a round
        // award's slide.
        [Holds("Monopoly.ShowAward.PickCardAward")]
        static void MonopolyCards(Component cards) { LangTexts(cards, "m_TipMLB", "Tip"); }

        [Holds("Monopoly.UI.Award")]
        static void MonopolyRoundAward(Component award)
        {
            LangTexts(award, "m_PassStartTimesMLB", "FinishRound");
            LabelFormat(((Component)Field(award, "m_PassStartTimesMLB")).GetComponentsInChildren(T("UILabel"), true)[0], "Finish {0} rounds");
            SetField(award, "m_nextTaskChangeAnimaCurve", AnimationCurve.Linear(0, 0, 1, 1));
            Inner(award, "m_CompleteTA", "TweenAlpha"); // (deeper in the page than the prefab's own fill reaches)
            Inner(award, "m_ItemTrans");
        }

        [Holds("Monopoly.UI.DiceFragment")]
        static void MonopolyRolls(Component dice)
        {
            LangTexts(dice, "m_RollTimesMLB", "RollTimes");
            LabelFormat(((Component)Field(dice, "m_RollTimesMLB")).GetComponentsInChildren(T("UILabel"), true)[0], "x{0}"); // the rolls the fragments make
        }

        [Prefab("Event_Announcement")]
        static void AnnouncementPage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_AnnouncementWindow", "Announcement"); }

        [Prefab("Event_MysteryStore")]
        static void MysteryStorePage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_MysteryStoreMainPage", "MysteryStore"); }

        [Prefab("Event_Fifa")]
        static void FifaPage(GameObject prefab) { Page(prefab, "SolleZa.EventSystem_FifaMainPage", "Fifa"); }

        // ---- the lobby's mini games ----

        // The special bonus: the amount collected pops up (a label that scales in).
        [Holds("SpecialBonusWindow")]
        static void SpecialBonus(Component window) { Inner(window, "m_GetCoinNumLabel", "UILabel", "TweenScale"); }

        // The down bar's special bonus button is its special bonus window's (one object): the window turns it on and off with its countdown.
        [Holds("DownBarManager")]
        static void DownBarSpecialBonus(Component bar)
        {
            Component window = (Component)Placeholder(T("SpecialBonusWindow"), "m_SpecialBonusWindow", bar.transform, 0);
            SetField(bar, "m_SpecialBonusWindow", window);
            SetField(bar, "m_SpecialBonusButton", Field(window, "m_SpecialBonusButton"));
        }

        // The special bonus board (PopUpMessage/MARIO_GAME_MESSAGE_V2): eight squares (the server's prizes), lit in turn
        // around the board; two bonus icons.
        const int BoardSquares = 8;

        [Holds("LittleMarioGameWindowV2")]
        static void BonusBoard(Component window)
        {
            SetField(window, "m_SingleBlockAry", Array.CreateInstance(T("LittleMarioGameSingleBlockBase"), BoardSquares));
            SetField(window, "m_BonusIconAry", new GameObject[2]);
        }

        [Holds("LittleMarioGameBlockManager")]
        static void BonusBoardSquares(Component blocks) { SetField(blocks, "m_SingleBlockAry", Array.CreateInstance(T("LittleMarioGameSingleBlockBase"), BoardSquares)); }

        [Holds("LittleMarioTempoCtrl")]
        static void BonusBoardTempo(Component tempo) { SetField(tempo, "m_iSquaresCount", BoardSquares); }

        // The treasure map (TreatureMapCtrl, in the lobby): its lobby button, and the map window (PopUpMessage/TREASURE_MAP): the
        // first map and two middle-map templates, five stages (nodes) each.
        [Prefab("MapBtn")]
        static void TreasureMapButton(GameObject prefab) { prefab.AddComponent(T("TreatureMapBtn")); }

        [Holds("TreatureMapWindow")]
        static void TreasureMapWindow(Component window) { SetField(window, "m_MidMap", Array.CreateInstance(T("TreatureMap"), 2)); }

        // The reward window (PopUpMessage/REWARD_MESSAGE) a stage's coins show in: its title, text and button texts.
        [Holds("RewardMessageWindow")]
        static void RewardWindow(Component window)
        {
            LangTexts(window, "m_TitleLabel", "titlecontent");
            LangTexts(window, "m_ContentLabel", "textcontent");
            LangTexts(window, "m_BtnLabel", "BtnText");
        }

        [Prefab("PopUpMessage/TREASURE_MAP")]
        static void TreasureMapWindowPrefab(GameObject prefab)
        {
            foreach (Component map in (Array)Field(prefab.AddComponent(T("TreatureMapWindow")), "m_MidMap")) map.gameObject.SetActive(false); // templates
        }

        [Holds("TreatureMap")]
        static void TreasureMap(Component map) { SetField(map, "m_Nodes", Array.CreateInstance(T("TreatureNode"), 5)); }

        // The bag (PopUpMessage/BAG_WINDOW): a scrolled panel whose grid copies a row of item tiles, and its skin grid a row of
        // skin tiles.
        [Prefab("PopUpMessage/BAG_WINDOW")]
        static void BagWindow(GameObject prefab)
        {
            prefab.AddComponent(T("UIPanel"));
            prefab.AddComponent(T("UIScrollView"));
            Component bag = prefab.AddComponent(T("Items.BagWindowCtrl"));
            ((GameObject)Field(Field(Field(bag, "m_ItemGrid"), "m_GridWrapContent"), "m_TargetItem")).AddComponent(T("Items.ItemRow"));
            ((GameObject)Field(Field(Field(bag, "m_SkinItemGrid"), "m_SkinGridWrapContent"), "m_TargetItem")).AddComponent(T("Items.SkinItemRow"));
        }

        // The bag's top tabs (TagTpye: all, slots, ocean king, skins), whose taps message the bag (TabButtonPress).
        [Holds("Items.BagWindowCtrl")]
        static void BagTabs(Component bag) { SetField(bag, "m_TopTabManager", Tabs(bag, bag.gameObject, "m_TopTabManager", 4, "TabButtonPress")); }

        // A skin tile (the skin rows copy "SkinItem").
        [Prefab("SkinItem")]
        static void SkinTile(GameObject prefab) { prefab.AddComponent(T("Items.SkinItemObjCtrl")); }

        // The bag's skin detail: its title and info texts, and the period a default skin (and an expired one) shows: the art's
        // label for each language (English here).
        [Holds("Items.BagSkinItemInfo")]
        static void BagSkinDetail(Component info)
        {
            LangTexts(info, "m_Title", "Title");
            LangTexts(info, "m_Info", "Info");
            Inners(info, "m_DefaultLabel", 1, "UILabel");
            LabelFormat(((Array)Field(info, "m_DefaultLabel")).GetValue(0) as Component, "Permanent");
            Inners(info, "m_ExpirationTimeLabel", 1, "UILabel");
            LabelFormat(((Array)Field(info, "m_ExpirationTimeLabel")).GetValue(0) as Component, "Expired");
        }

        // ---- the fish lobby's mini games ----

        // The fish lobby's right-hand buttons (the gashapon's among them), under its hub.
        [Holds("FishHunterLobbyMain")]
        static void FishLobbyRightButtons(Component lobby) { NewObject("RightRoot", lobby.transform).AddComponent(T("FH_LobbyRightRoot")); }

        // The gashapon (PopUpMessage/FH_CACHAPON): its machine and price button prefabs, one machine background material; its
        // animator with the clip event relay on one object: a bought draw ("winend") takes it to its closing clip, whose event
        // (PlayTarget) opens the prize window; the prizes' collect ("winstart") takes it back to its opening state.
        [Prefab("PopUpMessage/FH_CACHAPON")]
        static void GashaponWindow(GameObject prefab) { prefab.AddComponent(T("Cachapon.FH_CachaponWindow")); }

        [Holds("Cachapon.FH_CachaponWindow")]
        static void Gashapon(Component window)
        {
            SetField(window, "m_FHMachinePrefab", Template("FH_CachaponMachine", "Cachapon.FH_CachaponMachineCtrl").gameObject);
            SetField(window, "m_BtnPrefab", Template("FH_CachaponBtn", "Cachapon.FH_CachaponBtnCtrl").gameObject);
            SetField(window, "m_BgParticleMaterial", new Material[1]);
            Animator animator = AnimationEvents(window, "m_WindowAniEvent", "Cachapon.FH_CachaponAniEvent", "m_WindowAni");
            animator.SetTransition("winend", "CachaponUI_end");
            animator.SetTransition("winstart", "CachaponUI_start"); // a collected draw's prizes take it back (the next draw ends it again)
            ClipEvent(animator, "CachaponUI_end", "PlayTarget");
        }

        // The gashapon's info window (PopUpMessage/FH_CachaponInfoWindow, its info button): its how-to-play label and its prize row,
        // a part of the window (inactive: its copies are the rows).
        [Holds("Cachapon.FH_CachaponInfoWindow")]
        static void GashaponInfo(Component window)
        {
            Inner(window, "m_HowToPlayLabel", "UILabel");
            Asset(window, "m_RewardInfoPrefab", "Cachapon.FH_CachaponInfoRewardItem").gameObject.SetActive(false);
        }

        // A prize row: its prize and chance labels.
        [Holds("Cachapon.FH_CachaponInfoRewardItem")]
        static void GashaponInfoRow(Component row)
        {
            Inner(row, "m_RewardContentLabel", "UILabel");
            Inner(row, "m_ProbabilityLabel", "UILabel");
        }

        // A gashapon machine: its animator with the clip event relay; the draw's clip on the machine shows the prizes at its end (MachineEnd).
        [Holds("Cachapon.FH_CachaponMachineCtrl")]
        static void GashaponMachine(Component machine) { ClipEvent(AnimationEvents(machine, "m_AniEvent", "Cachapon.FH_CachaponAniEvent", "m_MachineAni"), "Cachapon_Machine_End", "MachineEnd"); }

        /// <summary>Sets the component's clip event relay (a part of its prefab, of the class) and its animator, on the relay's object; returns the animator.</summary>
        static Animator AnimationEvents(Component host, string relay, string type, string animator)
        {
            Animator a = Asset(host, relay, type).gameObject.AddComponent<Animator>();
            SetField(host, animator, a);
            return a;
        }

        // The prize window of the gashapon and the fishing boats (PopUpMessage/FH_CachaponRewardWindow): its prize card, a part of
        // the window (inactive: its copies are the cards), wired to the window: the card's move tells its end (ItemTweenFinish), its
        // opening clip's event (the relay's PlayTarget) the card's opening (ItemOpenFinish).
        [Holds("Cachapon.FH_CachaponRewardWindow")]
        static void PrizeWindow(Component window)
        {
            Component card = Asset(window, "m_RewardItemPrefab", "Cachapon.FH_CachaponRewardItemCtrl");
            card.gameObject.SetActive(false);
            SetField(Field(card, "m_TweenPos"), "eventReceiver", window.gameObject);
            SetField(Field(card, "m_TweenPos"), "callWhenFinished", "ItemTweenFinish");
            ((UnityEngine.Events.UnityEvent)Field(Field(card, "m_AniEvent"), "m_AnimationTarget")).AddPersistentListener(window, "ItemOpenFinish");
            // The cards' grid: five a line, as the window lays them out (its m_iColume).
            Inner(window, "m_RewardRootGrid", "UIGrid");
            SetField(Field(window, "m_RewardRootGrid"), "maxPerLine", 5);
        }

        // A prize card: its move and scale (still
        // until the window plays them), its animator with the clip event relay: each opening clip ends by PlayTarget.
        [Holds("Cachapon.FH_CachaponRewardItemCtrl")]
        static void PrizeCardItem(Component card)
        {
            foreach ((string field, string type) in new[] { ("m_TweenPos", "TweenPosition"), ("m_TweenScale", "TweenScale") })
            {
                Behaviour tween = (Behaviour)card.gameObject.AddComponent(T(type));
                tween.enabled = false;
                SetField(card, field, tween);
            }
            Animator animator = AnimationEvents(card, "m_AniEvent", "Cachapon.FH_CachaponAniEvent", "m_ItemAni");
            foreach (string open in new[] { "Normal_Open", "Normal_Open_10", "Special_Open", "Special_Open_10" }) ClipEvent(animator, open, "PlayTarget");
        }

        // The fishing boats (PopUpMessage/FH_FISH_GAME_MSG): a mission board per boat, its name and look for each of the
        // three boat kinds (Nemo, Taco, Shark); the window's tip text.
        [Holds("FH_FishBoat.FH_FishBoatWindow")]
        static void FishBoats(Component window)
        {
            SetField(window, "m_BoardPrefab", Template("FH_FishBoatBoard", "FH_FishBoat.FH_FishBoatMissionBoard").gameObject);
            LangTexts(window, "m_TipMult", "tip_text");
        }

        // A boat's board: its name and look per boat kind; its countdown, whose label is the board's timer label; its door's animator
        // with the clip event relay (the door's clip reports its end, DoorOpenOver, after which the board shows a sailing boat's
        // countdown or an arrived one's reward button).
        [Holds("FH_FishBoat.FH_FishBoatMissionBoard")]
        static void FishBoatBoard(Component board)
        {
            SetField(board, "m_BoatNameAry", Array.CreateInstance(T("MultLangBehaviour"), 3));
            SetField(board, "m_BoatSkinAry", new GameObject[3]);
            Inner(board, "m_Timer", "CountDownTimer");
            Component timer = (Component)Field(board, "m_Timer");
            SetField(timer, "m_TimerLabel", Part(timer.gameObject, "UILabel"));
            SetField(board, "m_TimerLabel", Field(timer, "m_TimerLabel"));
            ClipEvent(AnimationEvents(board, "m_AnimationCtrl", "FH_FishBoat.FH_FishBoatBoardAniCtrl", "m_DoorAnimation"), "FishGame_DoorAni", "DoorOpenOver");
        }

        // The layered gift (PopUpMessage/FH_MULT_GIFT): its two gifts and its fortune wheel, eight prizes (an award label and a
        // light each) on eight segments.
        const int GiftWheelPrizes = 8;

        [Prefab("PopUpMessage/FH_MULT_GIFT")]
        static void LayeredGiftWindow(GameObject prefab) { prefab.AddComponent(T("FHMultLayerGift.FHMultLayerGiftWindow")); }

        [Holds("FHMultLayerGift.FHMultLayerGiftWindow")]
        static void LayeredGift(Component window) { SetField(window, "m_GiftUI", Array.CreateInstance(T("FHMultLayerGift.FHMultLayerItem"), 2)); }

        [Holds("FHMultLayerGift.FHMultLayerRouletteCtrl")]
        static void GiftWheel(Component wheel)
        {
            SetField(wheel, "m_AwardLebelAry", Array.CreateInstance(T("UILabel"), GiftWheelPrizes));
            SetField(wheel, "m_AwardEffect", new GameObject[GiftWheelPrizes]);
            Inner(wheel, "m_Wheel", "FortuneWheel.Wheel");
            Component spinner = (Component)Field(wheel, "m_Wheel");
            SetField(spinner, "m_iSegmentsCount", GiftWheelPrizes);
            Array segments = Array.CreateInstance(T("FortuneWheel.Segment"), GiftWheelPrizes);
            for (int i = 0; i < segments.Length; i++)
            {
                Component segment = NewObject("Segment" + i, spinner.transform).AddComponent(T("FortuneWheel.Segment"));
                Inner(segment, "m_DarkSprite", "UISprite"); // the overlay dimming the slices that did not win
                segments.SetValue(segment, i);
            }
            SetField(spinner, "m_SegmentAry", segments);
        }

        // The scratch cards' lobby (the game centre's scratch card entrance, through the Loading scene): its host and top bar, its menu's
        // card tile; a tile's card window (PopUpMessage/SL_CARD_PACKAGE), carrying the card game (the buying and scratching).
        [Scene("ScratchLotteryLobby")]
        static void ScratchCardLobby() { Build("ScratchLotteryLobby", new[] { "ScratchLottory.SLLobbyHost", "TopBarMainRoot", "TopBarManager" }); }

        [Holds("ScratchLottory.SLLobbyCardMenu")]
        static void ScratchCardMenu(Component menu) { SetField(menu, "m_SLCardIconPrefab", Template("SLCardIcon", "ScratchLottory.SLCardIcon").gameObject); }

        // The card window's panels, one for each of its states (INFOSTATE), and the info panel's prize list in English: its row and
        // its rules text; its lower right text's hit rate label (a format).
        [Holds("ScratchLottory.CardInfoWindowManager")]
        static void ScratchCardPanels(Component window)
        {
            Array panels = Array.CreateInstance(T("ScratchLottory.CardInfoWindowManager+WindowGobj"), Enum.GetValues(T("ScratchLottory.INFOSTATE")).Length);
            for (int i = 0; i < panels.Length; i++) panels.SetValue(New("ScratchLottory.CardInfoWindowManager+WindowGobj"), i);
            SetField(window, "m_Window", panels);
        }

        [Holds("ScratchLottory.CardInfoWindow")]
        static void ScratchCardInfo(Component info)
        {
            GameObject templates = NewObject("Templates", info.transform), row = NewObject("PrizeRow", templates.transform), rules = NewObject("HowToPlay", info.transform);
            Component label = row.AddComponent(T("UILabel"));
            label.GetType().GetProperty("text").SetValue(label, "{0} x {1}"); // a row: value, number
            rules.AddComponent(T("UILabel"));
            templates.SetActive(false);
            Array prizes = Array.CreateInstance(T("ScratchLottory.CardInfoWindow+PrizeMultiLan"), 1);
            prizes.SetValue(New("ScratchLottory.CardInfoWindow+PrizeMultiLan", "m_Gobj", row, "m_PlayMethodGobj", rules, "m_ObjectLabel", label), 0);
            SetField(info, "m_PrizeGobj", prizes);
            SetField(info, "m_RightDownLabelFormat", LabelTexts(NewObject("m_RightDownLabelFormat", info.transform), "{0}%", "hit_rate"));
        }

        [Prefab("PopUpMessage/SL_CARD_PACKAGE")]
        static void ScratchCardWindow(GameObject prefab)
        {
            prefab.AddComponent(T("UIPanel")); // the card is laid over its depth
            prefab.AddComponent(T("ScratchLottory.CardInfoWindowManager"));
            prefab.AddComponent(T("ScratchLottory.SLCardGameCtrl"));
        }

        // A bought card (the card window's "ScratchCard"), its numbers' module (type 1, layout 1: six spots), the panels laid
        // beside it (the cards' results and their total, to collect or none won; a single card's draw button: hidden until the
        // window shows them) and a list row.
        [Prefab("ScratchCard")]
        static void ScratchCard(GameObject prefab) { prefab.AddComponent(T("ScratchLottory.ScratchCardCtrl")); }

        [Prefab("ScratchCardType1_1")]
        static void ScratchCardSpots(GameObject prefab) { prefab.AddComponent(T("ScratchLottory.ScratchCardType1")); }

        [Holds("ScratchLottory.ScratchCardType1")]
        static void ScratchCardSpotGroups(Component module) { SetField(module, "m_ScratchCardNumberGroupAry", Array.CreateInstance(T("ScratchCardNumberGroup"), 6)); }

        [Prefab("OtherResult")]
        static void ScratchCardResults(GameObject prefab) { prefab.AddComponent(T("ScratchLottory.CardOtherResult")); prefab.SetActive(false); }

        [Prefab("OtherFinish"), Prefab("OtherSingleFinish")]
        static void ScratchCardCollect(GameObject prefab) { prefab.AddComponent(T("ScratchLottory.CardOtherFinish")); prefab.SetActive(false); }

        [Prefab("OtherFinishNoGain"), Prefab("OtherSingleFinishNoGain")]
        static void ScratchCardNoGain(GameObject prefab) { prefab.AddComponent(T("ScratchLottory.CardOtherNoGain")); prefab.SetActive(false); }

        [Prefab("OtherSingleRedeem")]
        static void ScratchCardDraw(GameObject prefab) { prefab.AddComponent(T("ScratchLottory.CardOtherSingleRedeem")); prefab.SetActive(false); }

        // The big-prize window (PopUpMessage/SL_CARD_GETPRIZE): a card of its own (not the "ScratchCard" prefab the card window
        // copies for each bought card).
        [Holds("ScratchLottory.ScratchCardGetPrize")]
        static void BigPrizeCard(Component window) { Asset(window, "m_Card", "ScratchLottory.ScratchCardCtrl"); }

        [Holds("ScratchLottory.CardOtherFinish")]
        static void ScratchCardCollectButton(Component panel) { Inner(panel, "m_BtnGobj", "UIButton"); }

        [Holds("ScratchLottory.CardResultWindow")]
        static void ScratchCardResultRow(Component window) { SetField(window, "m_ResultItemGobj", Template("SLCardResultItem", "ScratchLottory.CardResultWindowItem").gameObject); }

        // The scratch cards' lucky winners (the lobby's button, PopUpMessage/SL_LUCKY_WINNERS_WINDOW): a panel per card (from
        // its prefab) with its texts (formats) and its winner rows' prefabs (the player's own, the others').
        [Holds("ScratchLottory.SLLuckyWinnersWindowCtrl")]
        static void LuckyWinners(Component window) { SetField(window, "m_LuckyWindowGobj", Template("SLLuckyWinnersCard", "ScratchLottory.SLLuckyWinnersWindow").gameObject); }

        [Holds("ScratchLottory.SLLuckyWinnersWindow")]
        static void LuckyWinnersCard(Component card)
        {
            SetField(card, "m_MultLang", LabelTexts(NewObject("m_MultLang", card.transform), "{0}", "grand_coin", "card_price", "date", "sold_num"));
            SetField(card, "m_OwnItemGobj", Template("SLLuckyWinnerOwn", "ScratchLottory.HonorWindowItem").gameObject);
            SetField(card, "m_OtherItemGobj", Template("SLLuckyWinnerOther", "ScratchLottory.HonorWindowItem").gameObject);
        }

        // ---- the game centre (the lobby's gem centre button, through the Loading scene) ----
        // Its scene: the centre's host, whose entrances are the centre's gem games (the server's), each with its tile prefab, its
        // scene (the game's id: LoadSceneManager opens "dalverex" + it), what it costs and whether it pays gems; and the scratch
        // cards' entrance.
        static readonly object[][] s_CentreGames =
        {
            new object[] { "SuperSeven", "COST_GEM", true }, new object[] { "Wonderland", "COST_COIN", false }, new object[] { "SpinRich", "COST_COIN", true },
        };

        /// <summary>The gem games' bundles (a game's, as a machine's: its scene file "dalverex" + the game's id), the scratch cards' lobby's.</summary>
        static void CentreBundles()
        {
            foreach (string game in GameServer.StandInServer.CentreGames)
            {
                s_Server.Bundles[game] = ("Machine", System.Text.Encoding.UTF8.GetBytes(game));
                s_Server.BundleFiles[game] = "dalverex" + game + ".assetbundle";
            }
            foreach (string name in new[] { "scratch_lottery_lobby", "scratch_lottery_detail" }) // the scratch cards' lobby: its scene, its details
            {
                s_Server.Bundles["bundle_" + name] = ("Default", System.Text.Encoding.UTF8.GetBytes(name));
                s_Server.BundleFiles["bundle_" + name] = name + ".assetbundle";
            }
        }

        [Scene("GameCenterLobby")]
        static void GameCentreScene() { Build("GameCenterLobby", new[] { "GameCenter.GameCenterManager", "TopBarMainRoot", "TopBarManager" }); }

        // A gem game's scene: the top bar, whose back button returns to the centre. The games' own classes are not in the game's code.
        [Scene("SuperSeven"), Scene("Wonderland"), Scene("SpinRich")]
        static void GemGameScene() { Build(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, new[] { "TopBarMainRoot", "TopBarManager" }); }

        [Holds("GameCenter.EntranceCtrl")]
        static void CentreEntrances(Component entrances)
        {
            IList games = (IList)Activator.CreateInstance(FieldOf(entrances.GetType(), "m_GameList").FieldType);
            foreach (object[] g in s_CentreGames)
                games.Add(New("GameCenter.EntranceStaticData", "m_sGameID", g[0], "m_EntranceItemObj", Template("GameCenter/" + g[0], "GameCenter.EntranceItem"),
                    "m_sSceneName", g[0], "m_sCostCurrency", Enum.Parse(T("GameCenter.CostCurrency"), (string)g[1]), "m_bIsGetGems", g[2]));
            SetField(entrances, "m_GameList", games);
        }
    }
}
