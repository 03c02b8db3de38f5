// The mahjong jackpot's window (MiniJPGame.MiniJPGameController, opened as PopUpMessage/JP_MINI_GAME by MachineHostEx.JackpotShow
// when a spin's jackpot_win carries Mahjong_mini_game): its modules with the parts their code looks up, the tile prefab its
// boards copy (a tile with its three flight tracks), the collect rows (three slots a suit) and the flying tile; and the machine's
// multi-jackpot bar (MachineMultiJP, Machine.JP.TopBarJP) the game rolls and closes. No art.
using System;
using UnityEngine;

namespace Start
{
    public static partial class Program
    {
        const int TilesInRow = 6, SuitRows = 5, RowSlots = 3;

        [Prefab("PopUpMessage/JP_MINI_GAME")]
        static void MahjongJackpotWindow(GameObject prefab) { prefab.AddComponent(T("MiniJPGame.MiniJPGameController")); }

        [Prefab("MachineMultiJP")]
        static void MultiJackpotBar(GameObject prefab) { prefab.AddComponent(T("TweenPosition")); prefab.AddComponent(T("Machine.JP.TopBarJP")); }

        /// <summary>The announcement (scaled in by its parent's tween, played by its animator) and the black screen's fade.</summary>
        [Holds("MiniJPGame.MiniJPGameController")]
        static void MahjongJackpot(Component game)
        {
            Inner(game, "m_jpAnnouncementGO", "TweenScale", "Animator");
            Inner(game, "m_blackScreenBlockGO", "TweenAlpha");
        }

        /// <summary>The info page's own scale tween (still until the page plays it) and its tile's place per language (five).</summary>
        [Holds("MiniJPGame.MiniJPGameInfoPage")]
        static void MahjongJackpotInfo(Component page)
        {
            ((Behaviour)page.gameObject.AddComponent(T("TweenScale"))).enabled = false;
            SetField(page, "m_MahjongPos", new Vector3[5]);
        }

        /// <summary>The boards that lay out the 18 tiles (six a row), each copying the tile prefab.</summary>
        [Holds("MiniJPGame.MahjongPick", "MiniJPGame.MahjongPreViewPerform", "MiniJPGame.MahjongPostViewPerform")]
        static void MahjongBoard(Component board)
        {
            foreach (string f in new[] { "m_iCountInRow", "m_iPreviewCountInRow", "m_iFinalCountInRow", "m_iPostviewCountInRow" })
                if (FieldOf(board.GetType(), f) != null) SetField(board, f, TilesInRow);
            SetField(board, "m_mahjong", Template("MahjongTile", "MiniJPGame.Mahjong"));
        }

        /// <summary>A tile: its flip frames' suit prefixes (one a suit), a collider for taps, and its flight tracks (from the door, to
        /// the shuffle, to the board; the flying tile takes the first two).</summary>
        [Holds("MiniJPGame.Mahjong")]
        static void MahjongTile(Component tile)
        {
            if (tile.GetComponent<BoxCollider>() == null) tile.gameObject.AddComponent<BoxCollider>();
            SetField(tile.GetComponent(T("MahjongAnimation")), "mLastHalfPrefix", new[] { "G", "R", "W", "I", "F" });
            var tracks = (System.Collections.IList)Field(tile, "m_MovingTrackList");
            for (int i = tracks.Count; i < 3; i++)
                tracks.Add(New("MiniJPGame.MovingTrack", "name", "track" + i, "duration", 0.5f, "track", Part(tile.gameObject, "TrackPathEditor.SimpleTrack2DPath")));
        }

        /// <summary>The collect panel's rows, one a suit (green, red, white, ingot, fu), each of three slots (dark, lit).</summary>
        [Holds("MiniJPGame.CollectPanel")]
        static void MahjongRows(Component panel)
        {
            Array rows = Array.CreateInstance(T("MiniJPGame.SuitCollect"), SuitRows);
            for (int r = 0; r < SuitRows; r++)
            {
                Component row = Part(panel.gameObject, "MiniJPGame.SuitCollect");
                Array slots = Array.CreateInstance(T("MiniJPGame.CollectTile"), RowSlots);
                for (int s = 0; s < RowSlots; s++)
                    slots.SetValue(New("MiniJPGame.CollectTile", "Dark", NewObject("Dark" + s, row.transform), "Light", NewObject("Light" + s, row.transform)), s);
                SetField(row, "m_CollectTilesGOAry", slots);
                SetField(row, "m_ReadyEffectGO", new GameObject[0]);
                SetField(row, "m_mahjongWinGO", NewObject("Win", row.transform));
                rows.SetValue(row, r);
            }
            SetField(panel, "m_SuitCollectAry", rows);
        }

        /// <summary>The flying tile a pick sends to its row: a prefab holding its own tile.</summary>
        [Holds("MiniJPGame.CollectMoveController")]
        static void MahjongFlights(Component flights) { SetField(flights, "m_CollectMovePrefab", Template("MahjongCollectMove", "MiniJPGame.CollectMove").gameObject); }

        [Holds("MiniJPGame.CollectMove")]
        static void MahjongFlight(Component flight)
        {
            Component tile = Part(flight.gameObject, "MiniJPGame.Mahjong");
            MahjongTile(tile);
            SetField(flight, "m_mahjong", tile);
        }
    }
}
