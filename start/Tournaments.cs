// The start's tournaments: the bundles and scenes of the PK lobby, the tournament centre and the arena lobby; the
// content of their windows, of a machine's PK, arena and league bars, and of the group competition's page (see Scenes.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        /// <summary>
        /// The feature scenes' bundles the catalogue lists (the engine stand-in loads them as empty bundles): each
        /// feature scene's own (LoadSceneManager opens "&lt;scene&gt;.assetbundle") and those LoadingHost fetches on the
        /// way to it. The PK lobbies' (slot and fish) come with the lobby's common bundles (nothing fetches it on the way to the PK lobby),
        /// and so does the bundle config (bundle_config.txt, which LoadingHost reads once the lobby's bundles are in: the
        /// bundle files to keep, each with the assets it holds; it deletes the others).
        /// </summary>
        static readonly string[] FeatureBundleNames = { "pk_lobby", "fh_pk_lobby", "tour_center", "arena_lobby", "arena_detail", "game_center" };

        static void FeatureBundles()
        {
            var config = new System.Text.Json.Nodes.JsonObject();
            foreach (string name in FeatureBundleNames)
            {
                s_Server.Bundles["bundle_" + name] = (name.EndsWith("pk_lobby") ? "Common_Lobby" : "Default", System.Text.Encoding.UTF8.GetBytes(name));
                s_Server.BundleFiles["bundle_" + name] = name + ".assetbundle";
                config[name + ".assetbundle"] = new System.Text.Json.Nodes.JsonArray();
            }
            s_Server.Bundles["bundle_bundle_config"] = ("Common_Lobby", System.Text.Encoding.UTF8.GetBytes(config.ToJsonString()));
            s_Server.BundleFiles["bundle_bundle_config"] = "bundle_config.txt";
        }

        // The PK lobby scene: its lobby (room cards, match list, winners, ticket info), the window handler with its
        // windows, the tutorial and the game download check.
        [Scene("PKTournament")]
        static void PkLobbyScene()
        {
            Build("PKTournament", new[] { "PKTournament.PKTourLobby", "PKTournament.PKTourWindowHandler", "PKTournament.PKTourDownloadProc", "TopBarMainRoot", "TopBarManager" });
            NewObject("Message", null).tag = "Message";
        }

        /// <summary>The slot and fish PK lobbies' room cards, one per room type (high, middle, low); a card's colours and backgrounds per room type.</summary>
        [Holds("PKTournament.PKTourRoomsCtrl", "PKTournament.FHPKTourRoomsCtrl")]
        static void PkRooms(Component rooms)
        {
            string itemClass = rooms.GetType().FullName.Replace("RoomsCtrl", "RoomItem");
            if (Entries(rooms, "m_RoomItemObj", 3, itemClass) is Array cards)
                foreach (GameObject card in cards)
                {
                    Component item = card.GetComponent(T(itemClass));
                    SetField(item, "m_RoomNameOutlineColor", new Color[3]);
                    SetField(item, "m_RoomBGSpriteNameAry", new string[3]);
                }
        }

        /// <summary>The slot and fish PK lobbies' match list: its grid and its row prefab (shown as it is copied).</summary>
        [Holds("PKTournament.PKTourMatchesStateCtrl", "PKTournament.FHPKTourMatchesStateCtrl")]
        static void PkMatches(Component matches)
        {
            if (Field(matches, "m_GridObj") != null) return;
            SetField(matches, "m_GridObj", Part(matches.gameObject, "UIGrid").gameObject);
            string rowClass = matches.GetType().FullName.Replace("MatchesStateCtrl", "MatchStateItem");
            GameObject row = NewObject(rowClass.Substring(rowClass.IndexOf('.') + 1), Assets()); // a prefab: its copies (the rows) wake, it doesn't
            Fill(row.AddComponent(T(rowClass)), 1);
            SetField(matches, "m_MatchStatePrefab", row);
        }

        /// <summary>A slot or fish match row's background names, one per room type (low, middle, high).</summary>
        [Holds("PKTournament.PKTourMatchStateItem", "PKTournament.FHPKTourMatchStateItem")]
        static void PkMatchRow(Component row) { SetField(row, "m_RoomTypeSpriteNameList", new string[3]); }

        /// <summary>The winners' grid's item prefab.</summary>
        [Holds("PKTournament.PKTourLeaderBoardCtrl")]
        static void PkWinners(Component winners) { if (Field(winners, "m_LeaderPlayerPrefab") == null) SetField(winners, "m_LeaderPlayerPrefab", Item(winners, "PKTournament.PKTourLeaderBoardItem")); }

        /// <summary>A slot or fish winner row's frames and colours, one per room type (low, middle, high).</summary>
        [Holds("PKTournament.PKTourLeaderBoardItem", "PKTournament.FHPKTourLeaderBoardItem")]
        static void PkWinnerRow(Component row)
        {
            SetField(row, "m_FrameRoomTypeNameList", new string[3]);
            SetField(row, "m_TextOutlineColorList", new Color[3]);
        }

        /// <summary>
        /// The slot and fish PK windows the handler opens by name (in the PK lobbies, and in a battle's PKWindowHandler or
        /// the duel's FHPKWindowHandler): the ticket pay window (its buttons' colliders, the three round panels it lays out,
        /// the first round's frame), the battle result with its four result panels (win, lose, tie, unfinished), the won
        /// prize's collect window, a room's prize list and the how-to-play; beside the slot ones, the PK tutorial. The fish
        /// classes are the slot ones with "FH" before them (the fish result window's name too).
        /// </summary>
        [Holds("PKTournament.PKTourWindowHandler", "PKTournament.FHPKTourWindowHandler")]
        static void PkWindows(Component handler)
        {
            if (Entries(handler, "m_MsgPrefabList", 5) is not Array windows) return;
            string fh = handler.GetType().Name.StartsWith("FH") ? "FH" : "";
            string[] names = { "TicketPay", fh + "BattleResult", "CollectPrize", "PrizeInfo", "HowToPlay" };
            SetField(handler, "m_MsgNameList", names);
            for (int i = 0; i < names.Length; i++)
            {
                ((GameObject)windows.GetValue(i)).name = names[i];
                ((GameObject)windows.GetValue(i)).SetActive(false); // closed until opened
            }
            GameObject pay = (GameObject)windows.GetValue(0), result = (GameObject)windows.GetValue(1);
            Component ticket = pay.AddComponent(T("PKTournament." + fh + "PKTourMsgTicketPay"));
            Entries(ticket, "m_RoundObjAry", 3);
            Entries(ticket, "m_ShinyFrame", 2);
            // The later starting round a room offers (one: the window's second panel): its tickets, its round, its buttons.
            foreach (var (list, type) in new[] { ("m_ExtendRoundNeedTicketsNum", "UILabel"), ("m_ExtendRoundNumber", "UILabel"), ("m_JoinExtendRoundBtnBG", "UISprite"),
                ("m_JoinExtendRoundBtnLabel", "UILabel"), ("m_JoinExtendRoundBtn", "UIButton"), ("m_ExtendRoundFreePassBtn", "UIButton"), ("m_ExtendRoundNeedTicketObj", null),
                ("m_ExtendRoundFreePassObj", null), ("m_ExtendRoundSaleObj", null) })
                Entries(ticket, list, 1, type);
            Fill(ticket, 1);
            foreach (string button in new[] { "m_JoinRoundOneBtn", "m_RoundOneFreePassBtn" }) ((Component)Field(ticket, button)).gameObject.AddComponent<BoxCollider>();
            foreach (string buttons in new[] { "m_JoinExtendRoundBtn", "m_ExtendRoundFreePassBtn" }) ((Component)((Array)Field(ticket, buttons)).GetValue(0)).gameObject.AddComponent<BoxCollider>();
            ((GameObject)Field(ticket, "m_BG1Obj")).AddComponent(T("UISprite"));
            Component battle = result.AddComponent(T("PKTournament." + fh + "PKTourMsgBattleResult"));
            SetField(battle, "m_Window", new[] { "Win", "Lose", "Tie", "Unfinish" }.Select(r => Part(result, "PKTournament." + fh + "PKTourWindow" + r)).ToArray().Cast(T("PKTournament.PKTourResultWindow")));
            foreach (Component panel in (Array)Field(battle, "m_Window")) Fill(panel, 1);
            Fill(battle, 1);
            Fill(((GameObject)windows.GetValue(2)).AddComponent(T("PKTournament." + fh + "PKTourWindowCollect")), 1);
            // A room's prize list (its rounds' prizes, from a row prefab) and the ticket info's how-to-play: one class for both lobbies.
            Component prizes = ((GameObject)windows.GetValue(3)).AddComponent(T("PKTournament.PKTourMsgRoomPrizeInfo"));
            SetField(prizes, "m_RoundPrizeItemPrefab", Template("PKRoundPrizeItem", "PKTournament.PKTourRoundPrizeItem").gameObject);
            Fill(prizes, 1);
            ((GameObject)Field(prizes, "m_RoundPrizeGridObj")).AddComponent(T("UIGrid"));
            Fill(((GameObject)windows.GetValue(4)).AddComponent(T("PKTournament.PKTourMsgHowToPlay")), 1);
            if (fh == "") Fill(Part(handler.gameObject, "PKTournament.PKTutorialCtrl"), 1);
        }

        /// <summary>The top bar's anchor (a machine's PK and arena bars move the main bar out of sight through it).</summary>
        [Holds("TopBarManager")]
        static void TopBarAnchor(Component bar)
        {
            if (Field(bar, "m_UIAnchor") == null) SetField(bar, "m_UIAnchor", bar.gameObject.GetComponent(T("UIAnchor")) ?? bar.gameObject.AddComponent(T("UIAnchor")));
        }

        // The machine's PK parts (MainGameUICloner copies them into a PK battle's machine): the window handler with its
        // windows, and the contest top bar. Their windows go under the machine UI's message root (the copy of the
        // MessageRoot prefab), tagged Message as the PK code looks it up (the PK lobby scene has one of its own).
        [Prefab("PKWindowHandler")] static void PkWindowHandler(GameObject prefab) { Prefab("PKWindowHandler", "PKTournament.PKTourWindowHandler"); }
        [Prefab("PKTopBar2017")] static void PkTopBar(GameObject prefab) { Prefab("PKTopBar2017", "PKTournament.PKTourContestTopBarCtrl"); }
        [Prefab("MessageRoot")] static void MessageRoot(GameObject prefab) { prefab.tag = "Message"; }

        /// <summary>The round light of the contest top bar and of the won battle's panel (its sprite changes with the round).</summary>
        [Holds("PKTournament.PKTourContestTopBarCtrl", "PKTournament.PKTourWindowWin")]
        static void PkRoundLight(Component bar)
        {
            if (Field(bar, "m_RoundLightUI") != null) return;
            GameObject light = NewObject("RoundLight", bar.transform);
            light.AddComponent(T("UISprite"));
            light.AddComponent(T("NGUISpriteChange"));
            SetField(bar, "m_RoundLightUI", light);
        }

        /// <summary>The slot and fish won battle's buttons, each of its own (the panel shows one of next round and get prize).</summary>
        [Holds("PKTournament.PKTourWindowWin", "PKTournament.FHPKTourWindowWin")]
        static void PkWinButtons(Component panel) { if (Field(panel, "m_GetPrizeBtn") == null) Buttons(panel, "m_LobbyBtn", "m_NextRoundBtn", "m_GetPrizeBtn"); }

        /// <summary>The lost battle's buttons, each of its own (the panel shows one of get prize and lobby; their colliders go off
        /// while a request is out); the retry's and the retry-down's each show their round (a label on the button).</summary>
        [Holds("PKTournament.PKTourWindowLose")]
        static void PkLoseButtons(Component panel)
        {
            if (Field(panel, "m_GetBtnObj") != null) return;
            Buttons(panel, "m_LobbyBtn", "m_GetPrizeBtn", "m_RetryBtn", "m_RetryDownBtn");
            foreach (var (obj, button) in new[] { ("m_LobbyBtnObj", "m_LobbyBtn"), ("m_GetBtnObj", "m_GetPrizeBtn"), ("m_RetryBtnObj", "m_RetryBtn"), ("m_RetryDownBtnObj", "m_RetryDownBtn") })
                SetField(panel, obj, ((Component)Field(panel, button)).gameObject);
            foreach (var (rounds, button) in new[] { ("m_RetryRoundNumAry", "m_RetryBtn"), ("m_RetryDownRoundNumAry", "m_RetryDownBtn") })
            {
                Array labels = Array.CreateInstance(T("UILabel"), 1);
                labels.SetValue(Part(((Component)Field(panel, button)).gameObject, "UILabel"), 0);
                SetField(panel, rounds, labels);
            }
        }

        /// <summary>The tug-of-war bar's two sides (each a bar sprite).</summary>
        [Holds("PKTournament.PKTourContestTopBarFightingBar")]
        static void PkFightingBar(Component bar)
        {
            foreach (string side in new[] { "m_YFightingBar", "m_RFightingBar" })
                if (Field(bar, side) == null) SetField(bar, side, New("PKTournament.FightingBar", "m_BarSprite", Part(bar.gameObject, "UISprite")));
        }

        /// <summary>The opponent's feature signs: one per sign type (free game, big, mega and super win).</summary>
        [Holds("PKTournament.PKTourContestTopBarFeatureState")]
        static void PkFeatureSigns(Component state)
        {
            if (Field(state, "m_FeatureSignAry") is Array a && a.Length > 0) return;
            Type sign = T("PKTournament.FeatureSignType");
            SetField(state, "m_FeatureSignAry", Enum.GetValues(sign).Cast<object>().Where(v => (int)v != 0)
                .Select(v => New("PKTournament.FeatureSign", "m_sFeatureSignType", v, "m_FeatureSignGO", NewObject(v + "Sign", state.transform))).Cast(T("PKTournament.FeatureSign")));
        }

        /// <summary>The spins-left counter's label, which bumps (its scale tween) on each change.</summary>
        [Holds("PKTourContestTopBarSpinTimes")]
        static void PkSpinTimes(Component times)
        {
            if (Field(times, "m_LeftSpinTimesLabel") != null) return;
            Component label = Part(times.gameObject, "UILabel");
            label.gameObject.AddComponent(T("TweenScale"));
            SetField(times, "m_LeftSpinTimesLabel", label);
        }

        /// <summary>The ticket info's buy button, one per style (normal, and special while the ticket sale is on).</summary>
        [Holds("PKTournament.TicketInfoCtrl")]
        static void TicketInfo(Component info)
        {
            if (Field(info, "m_BuyButtonDic") != null) return;
            var buttons = (System.Collections.IDictionary)Activator.CreateInstance(T("GameObjectDictionary"));
            foreach (string style in new[] { "Normal", "Special" }) buttons[style] = NewObject(style + "BuyButton", info.transform);
            SetField(info, "m_BuyButtonDic", buttons);
        }

        /// <summary>The PK ticket shop (PopUpMessage/BUY_TICKET_MESSAGE): a product slot for each of the server's three ticket products.</summary>
        [Holds("BuyTicketMessage")]
        static void TicketShop(Component shop) { if (((Array)Field(shop, "m_ProductUIAry"))?.Length is null or 0) SetField(shop, "m_ProductUIAry", Array.CreateInstance(T("PKTournament.ProductUI"), 3)); }

        // The tournament centre scene: its manager (which asks the centre's state on its start) with the entrance tiles.
        [Scene("TournamentCenter")]
        static void TournamentCentreScene() { Build("TournamentCenter", new[] { "TournamentCenter.TournamentCenterManager", "TopBarMainRoot", "TopBarManager" }); }

        /// <summary>The centre's entrance: its PK, arena and fish tournament tiles (a clickable tile, each loading its scene).</summary>
        [Holds("TournamentCenter.TournamentCenterManager")]
        static void CentreTiles(Component manager)
        {
            if (Field(manager, "m_Entrance") != null) return;
            Component entrance = Part(manager.gameObject, "TournamentCenter.TournamentEntrance");
            foreach (var tile in new[] { ("m_PKEntranceItem", "PKTournament"), ("m_ArenaEntranceItem", "Arena"), ("m_FishEntranceItem", "FishHunterPKTournament") })
            {
                GameObject go = NewObject(tile.Item1.Substring(2), entrance.transform);
                go.AddComponent<BoxCollider>();
                Component item = go.AddComponent(T("TournamentCenter.TournamentEntranceItem"));
                SetField(item, "m_TargetEnterScene", Enum.Parse(T("SceneState"), tile.Item2));
                Fill(item, 1);
                SetField(entrance, tile.Item1, item);
            }
            SetField(manager, "m_Entrance", entrance);
        }

        // The arena lobby scene: the lobby (hall tabs, room tiles, champions, ticket info) under the top bar.
        [Scene("Arena")]
        static void ArenaLobbyScene() { Build("Arena", new[] { "Arena.ArenaLobby", "TopBarMainRoot", "TopBarManager" }); }

        /// <summary>The hall tabs' prefab and the room list's tile prefab (a tile's join and resume buttons have colliders).</summary>
        [Holds("Arena.ArenaTabManager")]
        static void ArenaTabs(Component tabs)
        {
            if (Entries(tabs, "m_TabBrefabs", 1, "Arena.ArenaTab") is Array a) ((GameObject)a.GetValue(0)).SetActive(false);
        }

        /// <summary>The champions board's boxes (three), each with its name's outline colour per background (one: skin 0).</summary>
        [Holds("Arena.ArenaLobbyWinnerManager")]
        static void ArenaChampions(Component board)
        {
            if (Entries(board, "m_WinnerBoxes", 3, "Arena.ArenaWinnerPlayerBox") is Array boxes)
                foreach (Component box in boxes) SetField(box, "m_TextOutlineColorList", new Color[1]);
        }

        [Holds("Arena.ArenaLobbyRoomManager")]
        static void ArenaRooms(Component rooms) { if (Field(rooms, "m_ItemPrefab") == null) SetField(rooms, "m_ItemPrefab", Item(rooms, "Arena.ArenaLobbyRoom")); }

        /// <summary>A room tile: its download view (the hint in a group the tile shows while the game downloads) and its buttons.</summary>
        [Holds("Arena.ArenaLobbyRoom")]
        static void ArenaRoomTile(Component tile)
        {
            if (Field(tile, "m_DownloadHintObj") != null) return;
            SetField(tile, "m_DownloadHintObj", NewObject("DownloadHint", NewObject("Download", tile.transform).transform));
            Buttons(tile, "m_JoinBtn", "m_ResumeBtn");
        }

        /// <summary>The room info window: its prize list (a wrap content in a scroll view's panel) and its buttons' colliders.</summary>
        [Holds("Arena.ArenaRoomInfoWindow")]
        static void ArenaRoomInfo(Component window)
        {
            if (Field(window, "m_PrizeScrollView") != null) return;
            WrapContent(window, "m_PrizeScrollView", "m_PrizeGridWrapContent");
            Buttons(window, "m_JoinBtn", "m_ResumeBtn", "m_FreePassBtn");
        }

        /// <summary>The arena bar's prize list: its item (measured with the first prize) and its wrap content.</summary>
        [Holds("Arena.ArenaPrizeListWindow")]
        static void ArenaPrizeList(Component list)
        {
            if (Field(list, "m_ScrollView") != null) return;
            WrapContent(list, "m_ScrollView", "m_GridWrapContent");
            Component item = Part(list.gameObject, "Arena.ArenaPrizeListItem");
            Fill(item, 1);
            SetField(list, "m_PrizeItem", item.gameObject);
        }

        // The machine's arena bar (MainGameUICloner copies it into an arena run's machine).
        [Prefab("ArenaTopBar")] static void ArenaTopBar(GameObject prefab) { Prefab("ArenaTopBar", "Arena.ArenaTopBar"); }

        /// <summary>
        /// The arena's finished window (PopUpMessage/ArenaGameFinishedWindow): its texts (score, rank, the close countdown, the
        /// re-entry fee; the window finds them through the multi-language part on itself) and its bank label.
        /// </summary>
        [Prefab("PopUpMessage/ArenaGameFinishedWindow")]
        static void ArenaFinishedWindow(GameObject prefab)
        {
            prefab.transform.SetParent(Assets(), false);
            LabelTexts(prefab, "{0}", "score", "rank", "secondsText", "re_entry_fee");
            prefab.AddComponent(T("UILabel"));
        }

        // The arena's prize window (opened in the arena lobby for each finished run whose prize waits).
        [Prefab("PopUpMessage/ArenaCollectPrizeWindow")] static void ArenaPrizeWindow(GameObject prefab) { Prefab("PopUpMessage/ArenaCollectPrizeWindow", "Arena.ArenaCollectPrizeWindow"); }

        /// <summary>The prize window's rank text: a label of its own (a format) under a multi-language part of its own.</summary>
        [Holds("Arena.ArenaCollectPrizeWindow")]
        static void ArenaPrizeRank(Component window) { if (Field(window, "m_Rank") == null) SetField(window, "m_Rank", LabelTexts(NewObject("m_Rank", window.transform), "{0}", "Rank")); }

        // The arena lobby's history window (PopUpMessage/ARENA_HISTORY_PLAYER_WINDOW): its row template, hidden (the window copies it).
        [Prefab("PopUpMessage/ARENA_HISTORY_PLAYER_WINDOW")]
        static void ArenaHistoryWindow(GameObject prefab)
        {
            ((Component)Field(Prefab("PopUpMessage/ARENA_HISTORY_PLAYER_WINDOW", "Arena.ArenaPlayerHistory"), "m_ItemPrefab")).gameObject.SetActive(false);
        }

        /// <summary>Rows deep in the arena bar (its rank rows and prize rows) and the history window's row: their own widgets, which
        /// the bar's depth leaves out (the history row's prize too: its currencies' widgets and labels).</summary>
        [Holds("Arena.RankItem", "Arena.ArenaPrizeListItem", "Arena.ArenaRoomHistoryItem")]
        static void ArenaRows(Component row)
        {
            Own(row);
            if (row.GetType().Name == "ArenaRoomHistoryItem") Own((Component)Field(row, "m_Prize"));
        }

        /// <summary>The arena bar's own rank row: its moves (out of the list, into it, sideways), each an animation curve.</summary>
        [Holds("Arena.RankSelfCtrl")]
        static void ArenaRankMoves(Component self)
        {
            foreach (string move in new[] { "m_MoveOutAnima", "m_MoveInAnima", "m_MoveHorizonAnima" })
                if (Field(self, move) == null) SetField(self, move, New("Arena.RankAnimation", "m_AnimationCurve", new AnimationCurve()));
        }

        /// <summary>The coins' path of a coin fountain (from the prize to the top bar's coin).</summary>
        [Holds("FireworkManager")]
        static void CoinPath(Component coins) { Entries(coins, "worldPath", 3); }

        // The machine's league window (MainGameUICloner copies it into a machine for players past level 1).
        [Prefab("LeagueIngameRacingWindow")] static void LeagueWindow(GameObject prefab) { Prefab("LeagueIngameRacingWindow", "League.LGIngameMainWindow"); }

        /// <summary>The league window's "game over" label (shown as a round ends), a child of its own.</summary>
        [Holds("League.LGIngameMainWindow")]
        static void LeagueGameOver(Component window)
        {
            if (Field(window, "m_GameFinishedLabelRoot") == null) SetField(window, "m_GameFinishedLabelRoot", NewObject("GameFinishedLabel", window.transform).transform);
        }

        /// <summary>The league window's pre-race prizes (the master's, the elite's, shown the hour before a round): each count-up
        /// counts on its prize label, in whole coins with separators.</summary>
        [Holds("League.LGIngamePreRacingWindow")]
        static void LeaguePrizes(Component window)
        {
            foreach (string level in new[] { "Master", "Elite" }) WholeCountUp(window, "m_" + level + "PrizeLabel", "m_" + level + "PrizeAnimation");
        }

        /// <summary>The dragon boat race window's accumulated reward: its count-up on its label.</summary>
        [Holds("DragonBoatRacingWindow")]
        static void DragonBoatRaceReward(Component window) { WholeCountUp(window, "m_TeamAcculatedRewardLabel", "m_TeamAcculatedRewardAnimation"); }

        /// <summary>The league window's rank bar and a number's count-up label: their own widgets, which the window's depth leaves out;
        /// the rank's count-up counts on the rank's label for a second (a count-up of no time never plays).</summary>
        [Holds("League.LGIngameRacingBarWindow", "NumberAnimationCurve")]
        static void LeagueRankBar(Component bar)
        {
            Own(bar);
            if (Field(bar, "m_RankLabelAnimation") is not Component rank) return;
            SetField(rank, "m_fAnimationTime", 1f);
            SetField(rank, "m_ActionLabel", Field(bar, "m_RankLabel"));
        }

        /// <summary>
        /// The group competition's page (in the event window): its extra reward tip, its countdowns (children of its own), its accumulated
        /// reward's count-up on its label (a second), its team contribution list and its race; the race
        /// holds one team per group (three) and its flag, each team (and the race) its moving curve.
        /// </summary>
        [Holds("GroupCompetition.EventSystem_GroupCompetitionMainPage")]
        static void GroupCompetitionPage(Component page)
        {
            if (Field(page, "m_ExtraRewardTipObj") == null) SetField(page, "m_ExtraRewardTipObj", NewObject("ExtraRewardTip", page.transform).transform);
            foreach (string part in new[] { "m_EndTimeCountDown", "m_CheerUpTime", "m_CDTimerUIWidgetGrid" }) // its own countdowns (the race's end, the cheer-on's)
                if (Field(page, part) == null) OwnPart(page, part);
            WholeCountUp(page, "m_TeamAcculatedRewardLabel", "m_TeamAcculatedRewardAnimation");
            if (page.GetComponentInChildren(T("GroupCompetition.EventSystem_GroupCompetitionRank"), true) == null) // its team contribution list
                Fill(Part(page.gameObject, "GroupCompetition.EventSystem_GroupCompetitionRank"), 1);
        }

        /// <summary>The competition page's team contribution list (its button opens it, its animator keeps the state): the rows of
        /// the player's team (a wrap content of eight in a scroll view's panel), the player's rank and score.</summary>
        [Holds("GroupCompetition.EventSystem_GroupCompetitionRank")]
        static void GroupCompetitionRank(Component rank)
        {
            if (Field(rank, "m_PlayerListScrollView") != null) return;
            WrapContent(rank, "m_PlayerListScrollView", "m_PlayerListWrapContent");
            Component wrap = (Component)Field(rank, "m_PlayerListWrapContent");
            SetField(wrap, "m_TargetItem", Template("GroupCompetitionRankPlayer", "GroupCompetition.EventSystem_GroupCompetitionRankPlayer").gameObject);
            SetField(wrap, "m_TargetNumber", 8);
            SetField(wrap, "m_TargetInterval", 60);
        }

        [Holds("GroupCompetition.EventSystem_GroupCompetitionRacingCtrl")]
        static void GroupCompetitionRace(Component race)
        {
            if (Field(race, "m_FlagTf") != null) return;
            SetField(race, "m_FlagTf", NewObject("Flag", race.transform).transform);
            SetField(race, "m_MovingCurve", AnimationCurve.Linear(0, 0, 1, 1));
            Entries(race, "m_Team", 3, "GroupCompetition.EventSystem_GroupCompetitionTeam");
        }

        /// <summary>The race's marquee: its text (a name, a team and a cheer-up time) in its multi-language part.</summary>
        [Holds("GroupCompetition.EventSystem_GroupCompetitionMarquee")]
        static void GroupCompetitionMarquee(Component marquee)
        {
            if (Field(marquee, "m_TextMultLang") == null) SetField(marquee, "m_TextMultLang", LabelTexts(NewObject("Text", marquee.transform), "{0} {1} {2}", "MarqueeText"));
        }

        /// <summary>The group competition's lobby announcement (PopUpMessage/XMAS_SLEIGH_RACE_POPUP): its end countdown laid out
        /// by a widget grid, the player's team name and a text colour per team (three).</summary>
        [Holds("GroupCompetition.GroupCompetitionAnnouncement")]
        static void GroupCompetitionAnnouncement(Component window)
        {
            Asset(window, "m_EndTimeCountDown", "CountDownTimer").gameObject.AddComponent(T("UIWidgetGrid"));
            LangTexts(window, "m_GroupNameMultLang", "TeamName");
            SetField(window, "m_TeamTextColor", new Color32[] { new Color32(255, 80, 80, 255), new Color32(80, 160, 255, 255), new Color32(80, 220, 80, 255) });
        }

        [Holds("GroupCompetition.EventSystem_GroupCompetitionTeam")]
        static void GroupCompetitionTeam(Component team) { if (Field(team, "m_MovingCurve") == null) SetField(team, "m_MovingCurve", AnimationCurve.Linear(0, 0, 1, 1)); }

        // ---- helpers for the content above ----
        /// <summary>
        /// Sets an array field of the host to n children of it (objects, or carrying the class: filled as a scene's),
        /// unless it has entries already (content is given once per object); returns the array, or null when it had them.
        /// </summary>
        static Array Entries(Component host, string field, int n, string type = null)
        {
            if (Field(host, field) is Array a && a.Length > 0) return null;
            Type element = FieldOf(host.GetType(), field).FieldType.GetElementType();
            Array entries = Array.CreateInstance(element, n);
            for (int i = 0; i < n; i++)
            {
                GameObject child = NewObject(field.Substring(2) + i, host.transform);
                Component c = type != null ? child.AddComponent(T(type)) : null;
                if (c != null) Fill(c, 1);
                entries.SetValue(element == typeof(GameObject) ? child : (object)(c ?? child.GetComponent(element)), i);
            }
            SetField(host, field, entries);
            return entries;
        }

        /// <summary>The inactive holder of the prefabs (as assets they don't wake; their copies do).</summary>
        static Transform Assets()
        {
            if (s_Assets == null)
            {
                s_Assets = new GameObject("Assets");
                s_Assets.SetActive(false);
                UObject.DontDestroyOnLoad(s_Assets);
            }
            return s_Assets.transform;
        }

        /// <summary>A list's wrap content, inside the panel of its scroll view (the wrap content takes them from its parent).</summary>
        static void WrapContent(Component host, string scrollField, string wrapField)
        {
            Component panel = Part(host.gameObject, "UIPanel");
            panel.name = scrollField.Substring(2);
            SetField(host, scrollField, panel.gameObject.AddComponent(T("UIScrollView")));
            SetField(host, wrapField, Part(panel.gameObject, "UIGridWrapContent"));
        }

        /// <summary>The host's empty object fields, each a child of its own (carrying the field's class), with no further content.</summary>
        static void Own(Component host)
        {
            for (Type t = host.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(host) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (f.FieldType == typeof(GameObject)) f.SetValue(host, NewObject(f.Name, host.transform));
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(host, NewObject(f.Name, host.transform).AddComponent(f.FieldType));
                }
        }

        /// <summary>A multi-language part on the object (its one language object is the object itself) with a label per
        /// text id under it, each holding the format text.</summary>
        static Component LabelTexts(GameObject holder, string format, params string[] ids)
        {
            Component texts = holder.AddComponent(T("MultLangBehaviour"));
            if (Field(texts, "m_ObjList") == null) SetField(texts, "m_ObjList", new List<GameObject>());
            ((System.Collections.IList)Field(texts, "m_ObjList")).Add(holder);
            foreach (string id in ids)
            {
                Component label = Part(holder, "UILabel");
                label.name = id;
                SetField(label, "IsMultLang", true);
                SetField(label, "MultLangID", id);
                label.GetType().GetProperty("text").SetValue(label, format);
            }
            return texts;
        }

        /// <summary>The host's button fields: each a button with its collider (which the code switches off while busy).</summary>
        static void Buttons(Component host, params string[] fields)
        {
            foreach (string field in fields)
            {
                Component b = Part(host.gameObject, "UIButton");
                b.name = field.Substring(2);
                b.gameObject.AddComponent<BoxCollider>();
                SetField(host, field, b);
            }
        }

        /// <summary>The objects as an array of that element type.</summary>
        static Array Cast(this IEnumerable<object> items, Type element)
        {
            object[] all = items.ToArray();
            Array a = Array.CreateInstance(element, all.Length);
            for (int i = 0; i < all.Length; i++) a.SetValue(all[i], i);
            return a;
        }

        /// <summary>An item prefab held by a list (an inactive child carrying the item's class, filled as a scene object's).</summary>
        static GameObject Item(Component list, string type)
        {
            GameObject item = NewObject(type.Substring(type.LastIndexOf('.') + 1), list.transform);
            item.SetActive(false);
            Fill(item.AddComponent(T(type)), 1);
            return item;
        }
    }
}
