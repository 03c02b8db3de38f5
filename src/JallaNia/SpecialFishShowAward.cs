/*
 * Turns a special fish's win into a special-declare request and hands it to ShowAwardsManager,
 * which spawns the board and returns it through a callback. The three subclasses only set a static
 * Instance in Awake and forward to the shared Show: the Zalnelin fish passes its crazy level as
 * ExtraType and the others pass 0. In the callback the killed fish id is recorded on the board's
 * PlayerDeclaredBoard. A feature-kill board is then despawned after a delay. Any other board waits
 * 1.25 seconds, refreshes the seat's boards, queues any ball declared info and is marked
 * initialised.
 */
using DG.Tweening;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The declared board of a special fish's win (as DragonFishShowAward does for the dragon): the
    /// board opens through ShowAwardsManager with the fish's id; a feature kill's board goes after
    /// m_FeatureKillShowDeclareBoardTime, any other joins the seat's board list.
    /// </summary>
    public class SpecialFishShowAward : MonoBehaviour
    {
        /// <summary>
        /// Seconds a feature-kill board stays up before SourceManager despawns it. It is
        /// serialized, so each component in a scene can set its own value; the default is 1.5.
        /// </summary>
        [SerializeField] protected float m_FeatureKillShowDeclareBoardTime = 1.5f;

        protected void Show(string Type, int SeatID, int LangID, bool IsMainPlayer, string AudioName, float NarrowDelay, double TotalWin, int TotalOdds,
            double Credits, float ScrollingDelay, int FishID, DeclaredInfo BallDeclaredInfo, bool IsFeatureKill, bool IsReward, int ExtraType)
        {
            // Without the manager nothing is shown and the callback never runs, so the fish id is
            // not recorded on any board either.
            if (ShowAwardsManager.Instance == null)
            {
                return;
            }
            // IsShowMoney is always true on this path. ExtraType carries the subclass's extra
            // value: the crazy level for the Zalnelin fish, 0 for the others.
            SpecialDeclareEventArgs args = new SpecialDeclareEventArgs
            {
                Seat = SeatID,
                LangID = LangID,
                IsMainPlayer = IsMainPlayer,
                IsShowMoney = true,
                NarrowDelay = NarrowDelay,
                TotalWin = TotalWin,
                TotalOdds = TotalOdds,
                PlayerCredits = Credits,
                EffectType = Type,
                AudioName = AudioName,
                ScrollingDelay = ScrollingDelay,
                IsFeatureKill = IsFeatureKill,
                IsReward = IsReward,
                ExtraType = ExtraType,
            };
            // The lambda runs when the manager delivers the spawned object. It captures FishID,
            // SeatID, IsFeatureKill and BallDeclaredInfo from this call, so each board keeps its
            // own values even if Show runs again before the board appears.
            ShowAwardsManager.Instance.ShowSpecialDeclare(args, Obj =>
            {
                // GetComponentInChildren looks at the object itself and then its children, so the
                // board component may sit on either.
                PlayerDeclaredBoard board = Obj.transform.GetComponentInChildren<PlayerDeclaredBoard>();
                board.AddDieFishIDToList(FishID);
                if (IsFeatureKill)
                {
                    // A feature-kill board is only removed after the delay. It never joins the
                    // seat's refresh, never adds declared info and is never marked initialised.
                    DOVirtual.DelayedCall(m_FeatureKillShowDeclareBoardTime, () => SourceManager.Instance.EffectDespawn(Obj.gameObject, false));
                }
                else
                {
                    // The refresh and the declared info wait a fixed 1.25 seconds, independent of
                    // m_FeatureKillShowDeclareBoardTime; the 150 is passed to the manager as
                    // given.
                    DOVirtual.DelayedCall(1.25f, () =>
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 150);
                        if (BallDeclaredInfo != null)
                        {
                            ShowAwardsManager.Instance.AddDeclaredInfoList(BallDeclaredInfo);
                        }
                        // Set last, so isIntial only becomes true after the seat refresh and any
                        // declared info have been handed to the manager.
                        board.isIntial = true;
                    });
                }
            });
        }
    }

    /// <summary>The King Taco's win board.</summary>
    public class KingTacoShowAward : SpecialFishShowAward
    {
        /// <summary>
        /// Points at the most recently awakened component; it stays null until one exists in the
        /// scene.
        /// </summary>
        public static KingTacoShowAward Instance;

        void Awake()
        {
            Instance = this;
        }

        public void ShowDeclaredBoard(string Type, int SeatID, int LangID, bool IsMainPlayer, string AudioName = "", float NarrowDelay = 0.5f, double TotalWin = -1, int TotalOdds = 0,
            double Credits = 0, float ScrollingDelay = 0.0f, int FishID = 0, DeclaredInfo BallDeclaredInfo = null, bool IsFeatureKill = false, bool IsReward = false)
        {
            // Defaults the extra value to 0, so this board never shows a level.
            Show(Type, SeatID, LangID, IsMainPlayer, AudioName, NarrowDelay, TotalWin, TotalOdds, Credits, ScrollingDelay, FishID, BallDeclaredInfo, IsFeatureKill, IsReward, 0);
        }
    }

    /// <summary>The Zalnelin fish's win board, showing its crazy level.</summary>
    public class ZalnelinFishShowAward : SpecialFishShowAward
    {
        public static ZalnelinFishShowAward Instance;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// CrazyLevel has no default and comes before the optional parameters, so every caller must
        /// give all the leading values.
        /// </summary>
        public void ShowDeclaredBoard(string Type, int SeatID, int LangID, bool IsMainPlayer, string AudioName, float NarrowDelay, double TotalWin, int TotalOdds,
            double Credits, float ScrollingDelay, int FishID, int CrazyLevel, DeclaredInfo BallDeclaredInfo = null, bool IsFeatureKill = false, bool IsReward = false)
        {
            // The crazy level travels in Show's last argument, ExtraType, and reaches the board
            // through the request args.
            Show(Type, SeatID, LangID, IsMainPlayer, AudioName, NarrowDelay, TotalWin, TotalOdds, Credits, ScrollingDelay, FishID, BallDeclaredInfo, IsFeatureKill, IsReward, CrazyLevel);
        }
    }

    /// <summary>The gem fish's board (its total is the gems won).</summary>
    public class GemFishShowAward : SpecialFishShowAward
    {
        /// <summary>
        /// Set in Awake like the other boards, so only the latest instance is reachable.
        /// </summary>
        public static GemFishShowAward Instance;

        void Awake()
        {
            Instance = this;
        }

        public void ShowDeclaredBoard(string Type, int SeatID, int LangID, bool IsMainPlayer, string AudioName = "", float NarrowDelay = 0.5f, double TotalWin = -1, int TotalOdds = 0,
            double Credits = 0, float ScrollingDelay = 0.0f, int FishID = 0, DeclaredInfo BallDeclaredInfo = null, bool IsFeatureKill = false, bool IsReward = false)
        {
            // Same forwarding as the King Taco board; the gem total arrives through TotalWin with
            // ExtraType 0.
            Show(Type, SeatID, LangID, IsMainPlayer, AudioName, NarrowDelay, TotalWin, TotalOdds, Credits, ScrollingDelay, FishID, BallDeclaredInfo, IsFeatureKill, IsReward, 0);
        }
    }
}
