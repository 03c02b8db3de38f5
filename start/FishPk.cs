// The start's fish PK duel (see Scenes.cs): the fish lobby's PK entrance tile; the fish PK lobby scene (FishHunterPKTournament, from the fh_pk_lobby bundle of
// Tournaments.cs) with its room cards, match list and windows; and the duel's table: the FishHunter scene (Fish.cs) in the
// "pk" room holds the PK host and weapons, the duel's top bar and time panel, and the root of the PK result windows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Program
    {
        /// <summary>The fish lobby's PK entrance tile (the room menu copies it into its grid): its button's collider.</summary>
        [Holds("FishHunterRoomMenu")]
        static void FishPkEntrance(Component menu) { if (Field(menu, "m_PKEntranceItem") == null) SetField(menu, "m_PKEntranceItem", Item(menu, "FishHunterPKRoomMenuItem")); }

        // The fish PK lobby: the lobby (room cards, match list, winners, ticket info), the window handler with its windows, the tutorial.
        [Scene("FishHunterPKTournament")]
        static void FishPkLobbyScene()
        {
            Build("FishHunterPKTournament", new[] { "PKTournament.FHPKTourLobby", "PKTournament.FHPKTourWindowHandler", "PKTournament.FHPKTutorialCtrl", "TopBarMainRoot", "TopBarManager" });
        }

        /// <summary>The winners' row prefab (the match list's and the rows' content are the slot PK lobby's, Tournaments.cs).</summary>
        [Holds("PKTournament.FHPKTourLeaderBoardCtrl")]
        static void FishPkWinners(Component winners) { if (Field(winners, "m_LeaderPlayerPrefab") == null) SetField(winners, "m_LeaderPlayerPrefab", Item(winners, "PKTournament.FHPKTourLeaderBoardItem")); }

        /// <summary>The ticket info's buy buttons (as the slot PK lobby's).</summary>
        [Holds("PKTournament.FHTicketInfoCtrl")]
        static void FishPkTicketInfo(Component info) { TicketInfo(info); }

        /// <summary>The won duel's round light and the lost duel's buttons (as the slot PK's panels).</summary>
        [Holds("PKTournament.FHPKTourWindowWin")] static void FishPkRoundLight(Component panel) { PkRoundLight(panel); }
        [Holds("PKTournament.FHPKTourWindowLose")] static void FishPkLoseButtons(Component panel) { PkLoseButtons(panel); }

        // The duel table's PK window handler (FHPKTourCtrl puts a copy under the table's FishPK_ResultWindowRoot).
        [Prefab("FHPKWindowHandler")] static void FishPkWindowHandler(GameObject prefab) { Prefab("FHPKWindowHandler", "PKTournament.FHPKTourWindowHandler"); }

        // ---- the duel's table: the FishHunter scene in the "pk" room ----
        /// <summary>
        /// The table scene's objects for the room the fish game plays (GameLogic_Lobby's level). In the "pk" room: the PK host
        /// and weapons, the top bar (bullets, both scores) and the time panel (both sides' time left, the final scores), no
        /// jackpot banner (a duel's game has no jackpot: PK's init never enables it), and the root the PK result windows go
        /// under (a MessageRoot named FishPK_ResultWindowRoot), there before the table wakes.
        /// </summary>
        static string[] FishPkTable(IEnumerable<string> objects)
        {
            if (Field(T("JallaNia.GameLogic_Lobby").GetProperty("Instance").GetValue(null), "gameLevel")?.ToString() != "pk") return objects.ToArray();
            GameObject root = NewObject("FishPK_ResultWindowRoot", null);
            root.tag = "MessageRoot";
            root.SetActive(true);
            var pk = new Dictionary<string, string> { { "ValriZo.FishHunter", "ValriZo.FishPK_FishHunter" }, { "JallaNia.WeaponManager", "JallaNia.FishPK_WeaponManager" } };
            return objects.Where(o => o != "JallaNia.JackpotManager").Select(o => pk.TryGetValue(o, out string c) ? c : o).Concat(new[] { "JallaNia.FishPK_TopBar", "JallaNia.FishPK_TimeLeft" }).ToArray();
        }

        /// <summary>The time panel's "done" word, one per language (default, CHT, CHS), shown on each side's done hint.</summary>
        [Holds("JallaNia.FishPK_TimeLeft")]
        static void FishPkTimeLeft(Component time)
        {
            SetField(time, "m_DonePlayerWord", new Sprite[3]);
            foreach (string hint in new[] { "m_LDoneHint", "m_RDoneHint" }) SetField(time, hint, NewObject(hint.Substring(2), time.transform).AddComponent<Image>().gameObject);
        }

        /// <summary>The top bar's score bar (its fill is my share of both scores).</summary>
        [Holds("JallaNia.FishPK_TopBar")]
        static void FishPkScoreBar(Component bar) { SetField(bar, "m_YellowBar", NewObject("m_YellowBar", bar.transform).AddComponent<RectTransform>().gameObject.AddComponent<Image>().gameObject); }

        /// <summary>The flags the table shows by the players' country codes (the server's players are all "US").</summary>
        [Holds("JallaNia.LanguageManager")]
        static void Flags(Component language)
        {
            Sprite flag = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            flag.name = "US";
            SetField(language, "m_FlagSprites", new[] { flag });
        }

        /// <summary>The duel's host is the table's "FishHunter" object (as the loading page finds it).</summary>
        [Holds("ValriZo.FishPK_FishHunter")]
        static void FishPkHost(Component host) { host.gameObject.name = "FishHunter"; }
    }
}
