/*
 * Turns fish-kill events into reward presentations. NormalShowAwards receives kill data from the
 * weapon, PK weapon and skill systems. It picks a presentation from the fish kind, the credit type
 * and whether the killer is the main player, then hands off to one of the Show* routines. Those
 * routines pull dead fish to pullback slots with DOTween, spawn coin bursts and declaration boards
 * through SourceManager, and raise the public delegates so listeners draw money text, jump money,
 * boss banners and item drops. Timing comes from coroutine waits keyed on each fish's
 * ShowAwardsTime, DelayAwardsTime and win type. Shared state includes the pullback slot counts,
 * the multi-hit flag, and the lists of open boards and declared infos that RefreshDeclareBoard
 * shifts when a seat needs room.
 */
using ValriZo;
using UnitySteer2D.Behaviors;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// Subclasses can override ShowSpecialDeclare, ShowTacoKingDeclare, RefreshDeclareBoard and
    /// HideSpecialDeclare, which together manage the lifetime of the boards tracked in
    /// m_SpecialDeclareBoardList.
    /// </summary>
    public class ShowAwardsManager : MonoBehaviour
    {
        #region Global

        public delegate void ShowDoubleDelegate(double _win, int _odds, Vector3 _pos, int _count, int _Type);
        /// <summary>
        /// Carries a pullback slot index, while the Local variant below carries a world position
        /// instead; both are raised only through ShowJumpMoney and ShowJumpMoneyLocal, which skip
        /// the call when nothing is subscribed.
        /// </summary>
        public delegate void ShowJumpMoneyDelegate(double _win, int _odds, int kind, int _index, int _seat, float _stayTime, int _pullbackPos, bool IsDoubleFish = true, bool IsFeatureKill = false, bool IsQuickJump = false);
        public delegate void ShowJumpMoneyLocalDelegate(double _win, int _odds, int kind, int _index, int _seat, float _stayTime, Vector3 _pos, bool IsDoubleFish = true, bool IsFeatureKill = false, bool IsQuickJump = false);
        public delegate void ShowMegaDelegate(double _win, float Delay);
        /// <summary>
        /// Raised by ShowAwardsMoneyText once per dead fish; ShowMoneyAward supplies its scale
        /// value (1, 1.5 or 3) in the StayTime position and the wind flag in the IsMoneyFlyEffect
        /// position.
        /// </summary>
        public delegate void ShowNormalDelegate(double _win, Vector3 _pos, bool _isotherplayer, bool IsFeatureKill = false, bool IsMoneyFlyEffect = false, float StayTime = 0.5f);

        /// <summary>
        /// Set by the first Awake and cleared by OnDestroy only when it still points at the object
        /// being destroyed.
        /// </summary>
        public static ShowAwardsManager Instance;
        /// <summary>
        /// Receives the main player's multi-hit fish from DelayShowMutltiFishAward and is placed by
        /// JoinTable.
        /// </summary>
        public TornadoByDoTween m_tornado;
        /// <summary>
        /// Invoked by DelayShowMutltiFishAward with the summed win of all dead fish, the fish
        /// count, a fixed 0.5 and the killer's seat.
        /// </summary>
        public Action<double, int, float, int> ShowMultipleHitEvent;
        public event ShowNormalDelegate ShowNormalEvent;
        /// <summary>
        /// Receives the whole kill args plus a delay that ShowMoneyAward picks from the credit
        /// type; ShowGemFishAward calls it directly with zero delay.
        /// </summary>
        public Action<FishDieEventArgs, float> DropItemEvent;
        /// <summary>
        /// Receives the first fish's Type, a 0.5 delay, the seat and the feature-kill flag;
        /// ShowBossFishAward decides when it is skipped.
        /// </summary>
        public Action<int, float, int, bool> ShowBossEvent;
        public ShowJumpMoneyDelegate ShowJumpMoneyEvent;
        public ShowJumpMoneyLocalDelegate ShowJumpMoneyLocalEvent;
        /// <summary>
        /// Gets the seat and the freshly spawned board object before the board is configured and
        /// shown, so a listener can place it for that seat.
        /// </summary>
        public Action<int, GameObject> CreateSpecialDeclaredEvent;

        private WeaponSystem m_WeaponSystem;
        private ValriZo.FishPK_WeaponSystem m_PKWeaponSystem;
        private GameSystem m_GameSystem;
        /// <summary>
        /// Rebuilt for each main-player multi-hit and read later by DelayShowMutltiFishAward;
        /// m_CurrentIsHitsShowAwards keeps NormalShowAwards from starting another main-player
        /// multi-hit until the flag is cleared.
        /// </summary>
        private MultiHItFishArgs m_MultiHitFishArgs;
        private Camera m_MainCamera;
        [HideInInspector]
        public List<int> m_PullBackFishPosList = new List<int>(); //Index:0:Left// 1:Right// 2:Top
        /// <summary>
        /// Round-robin cursor over slots 0 to 2, used by GetPullBackPositionIndex once none of
        /// those slots has a zero count.
        /// </summary>
        private int m_CurrentPullBackPosIndex;
        /// <summary>
        /// True from the moment a main-player multi-hit starts until one second after its money
        /// award; while it is set, NormalShowAwards sends the main player's multi-fish double kills
        /// to ShowDoubleFishAward instead of another multi-hit.
        /// </summary>
        public bool m_CurrentIsHitsShowAwards;
        /// <summary>
        /// Looked up by tag the first time TacoShaking needs it, then cached.
        /// </summary>
        private GameObject m_TacoPoint;

        /// <summary>
        /// Boards currently on screen, added by the Show*Declare methods and removed by
        /// HideSpecialDeclare or by the null sweep at the end of RefreshDeclareBoard.
        /// </summary>
        protected List<PlayerDeclaredBoard> m_SpecialDeclareBoardList = new List<PlayerDeclaredBoard>();
        /// <summary>
        /// Dragon-ball and other declared objects whose target positions RefreshDeclareBoard shifts
        /// together with the boards of the same seat.
        /// </summary>
        private List<DeclaredInfo> m_DeclaredInfoList = new List<DeclaredInfo>();

        [SerializeField]
        private int m_iMatryoshkaFishDeclaredOdds = 200;
        [SerializeField]
        private int m_iMatryoshkaFishDeclaredDis = 110;

        /// <summary>
        /// Reports the runtime type's name, so a subclass registers under its own name rather than
        /// this class's.
        /// </summary>
        public string RegisterName
        {
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// A second instance only logs; Instance keeps pointing at the first one, and the second
        /// still runs its own Start subscriptions.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogError("ShowAwardManager has more than one file");
            }
        }

        /// <summary>
        /// Runs after every Awake, so the systems fetched from GameClient must exist by then.
        /// NormalShowAwards is hooked to several sources that all feed one router; the PK weapon
        /// system is hooked only in the PK game level, and OnDestroy repeats that test when
        /// unhooking.
        /// </summary>
        private void Start()
        {
            m_WeaponSystem = (WeaponSystem)GameClient.Instance.getSystem("weapon");
            m_GameSystem = GameClient.Instance.getGameSystem();
            m_WeaponSystem.FishDieEvent += NormalShowAwards;

            GameClient.Instance.getSkillSystem().Event_SingleFishAward += NormalShowAwards;
            GameClient.Instance.getGameSystem().OnGameInitAction += JoinTable;

            // Four zeroed slot counters; GetPullBackPositionIndex returns only 0 to 2, and index 3
            // is the slot JoinTable and ShowMultiFishAward ask MainGameHandler for directly.
            for (int i = 0; i < 4; ++i)
            {
                m_PullBackFishPosList.Add(0);
            }

            // Starts each scene with an empty board list.
            if (m_SpecialDeclareBoardList == null)
            {
                m_SpecialDeclareBoardList = new List<PlayerDeclaredBoard>();
            }
            else
            {
                m_SpecialDeclareBoardList.Clear();
            }

            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            {
                m_PKWeaponSystem = GameClient.Instance.getPKWeaponSystem();
                m_PKWeaponSystem.FishDieEvent += NormalShowAwards;
            }
        }

        /// <summary>
        /// Called when the game system finishes initialising. Places the tornado at pullback slot 3
        /// for the main seat, computed unflipped and then mirrored through GetFlipPosWorld for
        /// seats above 1. The same seat test picks flipped layouts and a rotation sign of -1
        /// everywhere else in the class.
        /// </summary>
        void JoinTable()
        {
            bool isPlayerBottom = m_GameSystem.getMainPlayerSeat() > 1;
            Vector3 pos = MainGameHandler.Instance.GetFishPullbackPos(m_GameSystem.getMainPlayerSeat(), 3, false);
            pos = isPlayerBottom ? MainGameHandler.Instance.GetFlipPosWorld(pos) : pos;
            m_tornado.Init(pos, m_GameSystem.getMainPlayerSeat());
        }

        /// <summary>
        /// Clears the singleton only if this object owns it, then removes the same handlers Start
        /// added.
        /// </summary>
        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            m_WeaponSystem.FishDieEvent -= NormalShowAwards;
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            {
                if (m_PKWeaponSystem.FishDieEvent != null)
                {
                    m_PKWeaponSystem.FishDieEvent -= NormalShowAwards;
                }
            }

            GameClient.Instance.getSkillSystem().Event_SingleFishAward -= NormalShowAwards;
            GameClient.Instance.getGameSystem().OnGameInitAction -= JoinTable;
        }

        #endregion Global

        #region Normal Showawards

        /// <summary>
        /// Routes one kill event to a presentation. Only the first fish's kind, odds and sub type
        /// decide the route, so a list holding several fish is presented by the first fish's rules.
        /// Checks run in order and the first match wins, so a kind that passes more than one
        /// FishRules test takes the earlier branch. Kills with ShowUI false go to the shorter lower
        /// chain, where lucky-cat credit is checked before the kind.
        /// </summary>
        public void NormalShowAwards(EventArgs e)
        {
            FishDieEventArgs fishDieEventArgs = e as FishDieEventArgs;
            // An empty list is rejected with an error log before anything reads element 0.
            int DieFishCount = fishDieEventArgs.DieFishDataList.Count;
            if (DieFishCount <= 0)
            {
                Debug.LogError("ShowAwardManager.cs: DieFishDataList.Count = " + DieFishCount);
                return;
            }
            ValriZo.DieFishData DieFishData = fishDieEventArgs.DieFishDataList[0];
            // A negative win on the first fish aborts the whole event.
            if (DieFishData.Wins < 0)
            {
                Debug.LogError("ShowAwardManager.cs: DieFishData.Wins < 0");
                return;
            }
            Fish2D.enumFishKind kind = (Fish2D.enumFishKind)DieFishData.Kind;
            // The killer counts as another player whenever the event seat differs from the main
            // player's seat.
            bool IsOtherPlayer = m_GameSystem.getMainPlayerSeat() == fishDieEventArgs.PlaySeat ? false : true;

            if (fishDieEventArgs.ShowUI)
            {
                // Other players always qualify, while the main player qualifies only when none of
                // their multi-hit presentations is running. Example: the main player kills two
                // double fish while a multi-hit is still playing, so this is false and the pair
                // goes to ShowDoubleFishAward, with each fish pulled back separately.
                bool NeedDouble = IsOtherPlayer ? true : m_CurrentIsHitsShowAwards ? false : true;
                // The tornado multi-hit needs at least two dead fish of a double kind; a single
                // double fish falls through to the next branch.
                if (DieFishCount >= 2 && FishRules.IsDoubleFish(kind) && NeedDouble)
                {
                    ShowMultiFishAward(fishDieEventArgs, IsOtherPlayer);
                }
                else if (FishRules.IsDoubleFish(kind))
                {
                    ShowDoubleFishAward(fishDieEventArgs, false, true);
                }
                else if (FishRules.IsBossFish(kind))
                {
                    ShowBossFishAward(fishDieEventArgs, false);
                }
                else if (FishRules.IsDragonFish(kind))
                {
                    ShowDragonFishAward(fishDieEventArgs, IsOtherPlayer);
                }
                else if (FishRules.IsKingTaco(kind))
                {
                    ShowKingTacoAward(fishDieEventArgs, IsOtherPlayer);
                }
                else if (FishRules.IsZalnelinFish(kind))
                {
                    ShowZalneLinFishAward(fishDieEventArgs, IsOtherPlayer);
                }
                else if (FishRules.IsTreasureFish(DieFishData.SubType))
                {
                    ShowDoubleFishAward(fishDieEventArgs, false, false);
                }
                else if (FishRules.IsMatryoshkaFish(kind))
                {
                    var _Odds = DieFishData.Odds;
                    if (_Odds >= m_iMatryoshkaFishDeclaredOdds)
                    {
                        ShowMatryoshkaFishAward(fishDieEventArgs, IsOtherPlayer);
                    }
                    else
                    {
                        // Below the odds threshold the main player gets a shake, small burst and
                        // sound. Everyone gets money text with the feature-kill flag set, which in
                        // ShowMoneyAward's default credit branch scales the text by 3 and delays
                        // drops by 1.5 seconds.
                        if (!IsOtherPlayer)
                        {
                            TacoShaking();
                            var _Pos = DieFishData.Pos;
                            ShowBurst("burst_coin_small", _Pos, 15);
                            if (AudioManager.Instance != null)
                            {
                                AudioManager.Instance.PlayOneShot("bomb", 1f);
                            }
                        }
                        ShowMoneyAward(fishDieEventArgs, IsOtherPlayer, true, true);
                    }
                }
                else if (FishRules.IsGemFish(kind))
                {
                    ShowGemFishAward(fishDieEventArgs, IsOtherPlayer);
                }
                else if (FishRules.IsGoldenToad(kind))
                {
                    ShowGoldenToadAward(fishDieEventArgs, IsOtherPlayer);
                }
                else if (FishRules.IsWinningsFish(kind))
                {
                    ShowDoubleFishAward(fishDieEventArgs, false, false);
                }
                else
                {
                    ShowMoneyAward(fishDieEventArgs, IsOtherPlayer, false, true);
                }
            }
            else if (fishDieEventArgs.creditType == CreditType.luckyCat)
            {
                // Lucky-cat credit without UI: dragons get the slot-0 pull with the coin routine,
                // and every other kind gets plain money as a feature kill without money text.
                if (FishRules.IsDragonFish(kind))
                {
                    LuckyCatShowDragonAwrad(fishDieEventArgs, true);
                }
                else
                {
                    ShowMoneyAward(fishDieEventArgs, IsOtherPlayer, true, false);
                }
            }
            else if (FishRules.IsDoubleFish(kind))
            {
                // The remaining non-UI kills all pass IsFeatureKill true; the boss test here is
                // IsBossAwardType rather than the IsBossFish test used in the UI chain.
                ShowDoubleFishAward(fishDieEventArgs, true, true);
            }
            else if (FishRules.IsBossAwardType(kind))
            {
                ShowBossFishAward(fishDieEventArgs, true);
            }
            else if (FishRules.IsWinningsFish(kind))
            {
                ShowDoubleFishAward(fishDieEventArgs, true, false);
            }
            else
            {
                ShowMoneyAward(fishDieEventArgs, IsOtherPlayer, true, true);
            }

        }

        /// <summary>
        /// Pulls every dead fish toward a target and schedules one money award for the batch. For
        /// the main player each fish takes the next pullback slot and gets a shake and burst at its
        /// death position. Other players' fish all go to the seat's shared pullback point with slot
        /// -1, which later shrinks them by 0.9. Each entry's Pos is overwritten with its target, so
        /// the delayed money text appears there rather than where the fish died.
        /// </summary>
        private void ShowDoubleFishAward(FishDieEventArgs arg, bool IsFeatureKill = false, bool NeedDouble = true)
        {
            List<DieFishData> FishDataList = arg.DieFishDataList;
            bool isPlayerBottom = m_GameSystem.getMainPlayerSeat() > 1 ? true : false;
            bool IsOtherPlayer = m_GameSystem.getMainPlayerSeat() == arg.PlaySeat ? false : true;

            for (int i = 0; i < FishDataList.Count; i++)
            {
                Vector3 pos;
                int PullBackPos = -1;
                if (!IsOtherPlayer)
                {
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlayOneShot("bomb", 1f);
                    }
                    // The slot is chosen before its count is raised, so the next fish in this loop
                    // sees the slot as occupied and gets a different one while free slots remain.
                    PullBackPos = GetPullBackPositionIndex();
                    m_PullBackFishPosList[PullBackPos]++;
                    pos = MainGameHandler.Instance.GetFishPullbackPos(arg.PlaySeat, PullBackPos, isPlayerBottom);
                    TacoShaking();
                    ShowBurst("burst_coin_small", FishDataList[i].Pos, 15);
                }
                else
                {
                    // Slot stays -1 for other players, so no counter is touched.
                    pos = MainGameHandler.Instance.GetOtherPullBackPos(arg.PlaySeat, IsMoney: false);
                }
                FishDataList[i].Pos = pos;
                // Started once, after the last fish, because the whole arg is passed and covers
                // the coin text of every fish.
                if (i == FishDataList.Count - 1)
                    StartCoroutine(DelayShowMoneyAward(arg, IsOtherPlayer));
                // The sign is -1 for main seats above 1 and 1 otherwise; MoveFishToPerson
                // multiplies its target rotations by it, so 270 becomes -270 for those seats.
                int _Angle = m_GameSystem.getMainPlayerSeat() > 1 ? -1 : 1;
                StartCoroutine(MoveFishToPerson(pos, FishDataList[i], _Angle, arg.PlaySeat, PullBackPos, isDoubleFish: NeedDouble, IsFeatureKill: IsFeatureKill, isQuickJump: arg.IsQuickJump));
            }
        }

        /// <summary>
        /// For the main player, gathers all dead fish into a fresh MultiHItFishArgs for the
        /// tornado, parks their Pos 150 units off slot 3 (downward for seats above 1, upward
        /// otherwise), and sets the multi-hit flag; the money then comes from
        /// DelayShowMutltiFishAward. Other players' fish each move straight to the seat's pullback
        /// point, and the batch gets a normal delayed money award. The banner shows the summed win
        /// in both cases.
        /// </summary>
        private void ShowMultiFishAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            DieFishData FirstDieFishData = arg.DieFishDataList[0];
            if (!IsOtherPlayer)
            {
                TacoShaking();
                // The burst uses the first fish's death position because its Pos has not been
                // overwritten yet at this point.
                ShowBurst("burst_coin_large", FirstDieFishData.Pos, 15);
            }
            bool isPlayerBottom = m_GameSystem.getMainPlayerSeat() > 1 ? true : false;
            double Sumwin = 0;
            if (!IsOtherPlayer)
                m_MultiHitFishArgs = new MultiHItFishArgs();
            int _Angle = m_GameSystem.getMainPlayerSeat() > 1 ? -1 : 1;

            for (int i = 0; i < arg.DieFishDataList.Count; ++i)
            {
                Sumwin += arg.DieFishDataList[i].Wins;
                if (!IsOtherPlayer)
                {
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlayOneShot("bomb", 1f);
                    }
                    // Entries at the same index across fishObj, Wins, Odds, Kinds and StayTimeList
                    // describe the same fish.
                    m_MultiHitFishArgs.fishObj.Add(FishMaintainer.Instance.GetFishBySID(arg.DieFishDataList[i].Sid).gameObject);
                    m_MultiHitFishArgs.Wins.Add(arg.DieFishDataList[i].Wins);
                    m_MultiHitFishArgs.Odds.Add(arg.DieFishDataList[i].Odds);
                    m_MultiHitFishArgs.Kinds.Add(arg.DieFishDataList[i].Kind);
                    m_MultiHitFishArgs.StayTimeList.Add(arg.DieFishDataList[i].ShowAwardsTime);
                    Vector3 offset = isPlayerBottom ? new Vector3(0, -150f, 0) : new Vector3(0, 150f, 0);
                    arg.DieFishDataList[i].Pos = MainGameHandler.Instance.GetFishPullbackPos(arg.PlaySeat, 3, isPlayerBottom) + offset;
                }
                else//Other
                {
                    int PullBackPos = -1;
                    arg.DieFishDataList[i].Pos = MainGameHandler.Instance.GetOtherPullBackPos(arg.PlaySeat, IsMoney: false);
                    StartCoroutine(MoveFishToPerson(MainGameHandler.Instance.GetOtherPullBackPos(arg.PlaySeat, IsMoney: false), arg.DieFishDataList[i], _Angle, arg.PlaySeat, PullBackPos));
                }
            }

            if (!IsOtherPlayer)
            {
                m_CurrentIsHitsShowAwards = true;
            }
            else
            {
                StartCoroutine(DelayShowMoneyAward(arg, IsOtherPlayer));
            }
            // By now the first fish's Pos already holds its rewritten target, so that target is
            // what is passed on here.
            StartCoroutine(DelayShowMutltiFishAward(arg, FirstDieFishData.Pos, Sumwin, arg.DieFishDataList.Count, _Angle));
        }

        /// <summary>
        /// Fires the multi-hit banner at once for any seat. For the main player it then follows a
        /// fixed timeline built from the first fish's ShowAwardsTime: the tornado append after 0.5
        /// s, the money award ShowAwardsTime minus 1 later, and the flag cleared 1 s after that.
        /// Example: ShowAwardsTime 6 gives the append at 0.5 s, the money award at 5.5 s and the
        /// flag cleared at 6.5 s.
        /// </summary>
        private IEnumerator DelayShowMutltiFishAward(FishDieEventArgs arg, Vector3 pos, double wins, int count, int angle)
        {
            bool IsOther = m_GameSystem.getMainPlayerSeat() == arg.PlaySeat ? false : true;
            if (ShowMultipleHitEvent != null)
            {
                ShowMultipleHitEvent(wins, count, 0.5f, arg.PlaySeat);
            }
            else
            {
                Debug.LogError("ShowMegaAward Error");
            }
            if (!IsOther)
            {
                yield return new WaitForSeconds(0.5f);

                m_tornado.AppendTweenObject(m_MultiHitFishArgs, angle);

                float DelayTime = arg.DieFishDataList[0].ShowAwardsTime - 1f;
                yield return new WaitForSeconds(DelayTime);

                // isShowMoneyText is false here, so this raises DropItemEvent but no money text.
                ShowMoneyAward(arg, m_GameSystem.getMainPlayerSeat() == arg.PlaySeat ? false : true, false, false);
                yield return new WaitForSeconds(1f);
                m_CurrentIsHitsShowAwards = false;
            }
        }

        /// <summary>
        /// Waits ShowAwardsTime minus 0.5, plus the win-type delay and DelayAwardsTime, all read
        /// from the first fish, then raises drops without money text. Example: ShowAwardsTime 4, a
        /// default win type (0.5) and no extra delay give a 4 second wait.
        /// </summary>
        private IEnumerator DelayShowMoneyAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {

            float DelayTime = arg.DieFishDataList[0].ShowAwardsTime - 0.5f + GetWinTypeDelayTime(arg.DieFishDataList[0].WinType) + arg.DieFishDataList[0].DelayAwardsTime;
            WaitForSeconds _DelayTime = new WaitForSeconds(DelayTime);

            yield return _DelayTime;
            ShowMoneyAward(arg, IsOtherPlayer, false, false);
        }

        /// <summary>
        /// Picks a text scale and a drop delay from the credit type, then raises per-fish money
        /// text and the item-drop event. Wind and multi-bomb credit use the first fish's
        /// DelayAwardsTime as the drop delay, with multi-bomb also scaling by 1.5. Lucky cat uses
        /// 1.5 s. Any other credit type gets scale 3 and 1.5 s only for feature kills, and
        /// otherwise stays at 1 and 0.
        /// </summary>
        public void ShowMoneyAward(FishDieEventArgs arg, bool IsOtherPlayer, bool IsFeatureKill = false, bool isShowMoneyText = true)
        {
            bool isWind = arg.creditType == CreditType.skWind ? true : false;
            float MoneyScaleValue = 1;
            float Time = 0;
            switch (arg.creditType)
            {
                case CreditType.skWind:
                    Time = arg.DieFishDataList[0].DelayAwardsTime;
                    break;
                case CreditType.skMultiBomb:
                    MoneyScaleValue = 1.5f;
                    Time = arg.DieFishDataList[0].DelayAwardsTime;
                    break;
                case CreditType.luckyCat:
                    Time = 1.5f;
                    break;
                default:
                    if (IsFeatureKill)
                    {
                        MoneyScaleValue = 3f;
                        Time = 1.5f;
                    }
                    break;
            }

            if (isShowMoneyText)
            {
                if (ShowNormalEvent != null)
                {
                    // One coroutine per fish, each waiting that fish's own DelayAwardsTime before
                    // the event fires; the drop event below does not wait for them.
                    for (int i = 0; i < arg.DieFishDataList.Count; i++)
                    {
                        StartCoroutine(ShowAwardsMoneyText(arg.DieFishDataList[i].Wins, arg.DieFishDataList[i].Pos, IsOtherPlayer, IsFeatureKill, isWind, MoneyScaleValue, arg.DieFishDataList[i].DelayAwardsTime));
                    }
                }
                else
                {
                    Debug.LogError("ShowNormalAward Error");
                }
            }

            // The drop event fires even when money text is suppressed.
            if (DropItemEvent != null)
            {
                DropItemEvent(arg, Time);
            }
        }

        #endregion Normal Showawards

        #region Move Fish

        /// <summary>
        /// Returns the first of slots 0 to 2 whose count is zero and falls back to the round-robin
        /// cursor when all three are occupied; the cursor advances mod 3 in both cases. With counts
        /// reset and the caller incrementing each result, calls return 0, 1, 2, and then, with all
        /// three occupied, 0, 1, 2 again from the cursor. Callers must increment the returned
        /// slot's count themselves.
        /// </summary>
        private int GetPullBackPositionIndex()
        {
            int _PullBackPos = -1;

            for (int i = 0; i < 3; i++)
            {
                if (m_PullBackFishPosList[i] == 0)
                {
                    m_CurrentPullBackPosIndex = i;
                    _PullBackPos = i;
                    break;
                }
            }

            if (_PullBackPos == -1)
            {
                _PullBackPos = m_CurrentPullBackPosIndex;
            }

            m_CurrentPullBackPosIndex++;
            m_CurrentPullBackPosIndex %= 3;

            return _PullBackPos;
        }

        /// <summary>
        /// Animates one dead fish to pos and then raises its jump money. The fish is looked up by
        /// sid once; if it is gone, the tweens are skipped but the waits and ShowJumpMoney still
        /// run. The order is: wait, move, optional scale, rotation (awaited for most kinds, so jump
        /// money starts after it), jump money, an optional shake, and for kind 76 a late
        /// animation-state change.
        /// </summary>
        private IEnumerator MoveFishToPerson(Vector3 pos, DieFishData diefishData, int angle, int seat, int pullbackpos, float ScaleValue = 1, bool isDoubleFish = true, bool IsFeatureKill = false, float moveDelaytime = 0, bool isQuickJump = false)
        {
            GameObject fish = null;
            if (FishMaintainer.Instance.GetFishBySID(diefishData.Sid) != null)
            {
                fish = FishMaintainer.Instance.GetFishBySID(diefishData.Sid).gameObject;
            }
            double wins = diefishData.Wins;
            int odds = diefishData.Odds;
            int kind = diefishData.Kind;

            // The starting wait comes from the win type (0.5, 2.5 or 3.5 s); type 133 starts at
            // once, and feature kills add moveDelaytime on top.
            float DelayTime = GetWinTypeDelayTime(diefishData.WinType);

            if (diefishData.Type == 133)//如果是貝雷帽鱼塔可
            {
                DelayTime = 0;
            }

            if (IsFeatureKill)
            {
                DelayTime += moveDelaytime;
            }

            WaitForSeconds delaySec = new WaitForSeconds(DelayTime);
            yield return delaySec;
            if (fish != null)
            {
                if (diefishData.Type == 133)
                {
                    fish.transform.DOMove(pos, 0.5f).SetEase(Ease.Linear);
                }
                else
                {
                    fish.transform.DOMove(pos, 1f).SetEase(Ease.OutCubic);
                }

            }
            // Other players' fish (slot -1) get 0.9 of the requested scale, so 0.7 becomes 0.63;
            // when the result is exactly 1, no scale tween runs.
            float scaleValue = ScaleValue;

            if (pullbackpos == -1)
            {
                scaleValue *= 0.9f;
            }
            if (scaleValue != 1 && fish != null)
            {
                // For the listed kinds the tween ignores scaleValue and shrinks from the current
                // local scale by 0.9; other kinds tween to the uniform scaleValue.
                if (diefishData.Kind == 110 || diefishData.Kind == 111 || diefishData.Kind == 112 || diefishData.Kind == 113 || diefishData.Kind == 115 || diefishData.Kind == 117 || diefishData.Kind == 118 || diefishData.Kind == 120 || diefishData.Kind == 121 || diefishData.Kind == 122 || diefishData.Kind == 133 || diefishData.Kind == 136 || diefishData.Kind == 137 || diefishData.Kind == 139)//基础的章鱼及特别的
                {
                    fish.transform.DOScale(fish.transform.localScale * 0.9f, 1f);
                }
                else
                {
                    fish.transform.DOScale(scaleValue, 1f);
                }
            }

            //暂时拨杆魚種捕獲位置需修正
            if (FishRules.IsTreasureFish(diefishData.SubType))
            {
            }
            else if (fish != null)
            {
                // Each branch tweens to a fixed z angle times the seat sign and waits for it to
                // finish, so ShowJumpMoney below starts only after the 1 s rotation; treasure fish
                // skip rotation entirely. Example: sign -1, main seat 3, kind 110 gives a target
                // of -90 degrees.
                if (diefishData.Kind == 110 || diefishData.Kind == 111 || diefishData.Kind == 113 || diefishData.Kind == 120)
                {
                    if (GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)
                    {
                        yield return fish.transform.DORotate(new Vector3(0, 0, angle * 90), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                    }
                    else
                    {
                        yield return fish.transform.DORotate(new Vector3(0, 0, angle * 270), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                    }
                }
                else if (diefishData.Kind == 117 || diefishData.Kind == 118 || diefishData.Kind == 121 || diefishData.Kind == 122 || diefishData.Kind == 137 || diefishData.Kind == 136 || diefishData.Kind == 139)
                {
                    if (GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)
                    {
                        yield return fish.transform.DORotate(new Vector3(0, 0, angle * 180), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                    }
                    else
                    {
                        // This branch targets a z angle equal to the sign itself, 1 or -1 degree.
                        yield return fish.transform.DORotate(new Vector3(0, 0, angle), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                    }
                }
                else if (diefishData.Kind == 115)
                {
                    if (GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)
                    {
                        yield return fish.transform.DORotate(new Vector3(0, 0, angle * 90), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).OnComplete(() => { fish.GetComponent<Fish2D>().SetAnimationState(EFishAnimaitonState.CATCH, 1f, true); }).WaitForCompletion();
                    }
                    else
                    {
                        yield return fish.transform.DORotate(new Vector3(0, 0, angle * 270), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).OnComplete(() => { fish.GetComponent<Fish2D>().SetAnimationState(EFishAnimaitonState.CATCH, 1f, true); }).WaitForCompletion();
                    }
                }
                else if (diefishData.Kind == 112)
                {
                    // Kind 112 picks its target from the first child's current local z: exactly
                    // 270 there selects angle*90 and anything else selects angle*270, the same in
                    // both seat branches.
                    if (GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2)
                    {
                        if (fish.transform.GetChild(0).transform.localRotation.eulerAngles.z == 270)
                        {
                            yield return fish.transform.DORotate(new Vector3(0, 0, angle * 90), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                        }
                        else
                        {
                            yield return fish.transform.DORotate(new Vector3(0, 0, angle * 270), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                        }
                    }
                    else
                    {
                        if (fish.transform.GetChild(0).transform.localRotation.eulerAngles.z == 270)
                        {
                            yield return fish.transform.DORotate(new Vector3(0, 0, angle * 90), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                        }
                        else
                        {
                            yield return fish.transform.DORotate(new Vector3(0, 0, angle * 270), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                        }
                    }
                }
                else if (diefishData.Kind == 133)
                {
                    yield return fish.transform.DORotate(new Vector3(0, 0, angle * 0), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                }
                else
                {
                    yield return fish.transform.DORotate(new Vector3(0, 0, angle * 270), 1.0f, RotateMode.Fast).SetEase(Ease.OutCubic).WaitForCompletion();
                }
            }
            // The stay time subtracts 1.5 s and any move delay from ShowAwardsTime: ShowAwardsTime
            // 5 with no delay leaves 3.5 s.
            ShowJumpMoney(wins, odds, kind, 0, seat, diefishData.ShowAwardsTime - 1.5f - moveDelaytime, pullbackpos, isDoubleFish: isDoubleFish, IsFeature: IsFeatureKill, isQuickJump: isQuickJump);

            // Three overlapping rotation tweens: a 0.1 s turn to angle*275, then 29 yoyo loops of
            // 0.2 s from 0.1 s to 5.9 s, then a 0.1 s settle to angle*270 that starts at exactly
            // 5.9 s.
            if (FishRules.IsNeedShakeFish((Fish2D.enumFishKind)diefishData.Kind) && fish != null)//带搅拌动作的鱼种
            {
                fish.transform.DORotate(new Vector3(0, 0, angle * 275), 0.1f).SetEase(Ease.OutSine);
                fish.transform.DORotate(new Vector3(0, 0, angle * 265), 0.2f).SetEase(Ease.InOutSine).SetDelay(0.1f).SetLoops(29, LoopType.Yoyo);
                fish.transform.DORotate(new Vector3(0, 0, angle * 270), 0.1f).SetEase(Ease.OutSine).SetDelay(5.9f);
            }

            if (diefishData.Kind == 76)
            {
                // Waits ShowAwardsTime minus 2.4 after the jump money; the fish is checked for
                // null again because this runs much later.
                yield return new WaitForSeconds(diefishData.ShowAwardsTime - 2.4f);
                if (fish != null)
                {
                    fish.GetComponent<Fish2D>().SetAnimationState(EFishAnimaitonState.CAKE_END, 1f, true);
                }
            }
        }

        /// <summary>
        /// Any win type not listed, including values outside the enum, falls back to 0.5 s.
        /// </summary>
        private float GetWinTypeDelayTime(int wintype)
        {
            switch ((ESkillType)wintype)
            {
                case ESkillType.Flash:
                    return 2.5f;

                case ESkillType.Electric:
                case ESkillType.Drill:
                case ESkillType.Bomb:
                case ESkillType.SerialDrill:
                case ESkillType.Ts_skc_electric:
                case ESkillType.Ts_skc_drill:
                    return 3.5f;

                default:
                    return 0.5f;
            }
        }

        /// <summary>
        /// ShowNormalEvent must still have a subscriber when the wait ends, since it is invoked
        /// directly here.
        /// </summary>
        private IEnumerator ShowAwardsMoneyText(double _win, Vector3 _pos, bool _isotherplayer, bool IsFeatureKill = false, bool IsMoneyFlyEffect = false, float StayTime = 0.5f, float DelayTime = 0f)
        {
            yield return new WaitForSeconds(DelayTime);
            ShowNormalEvent(_win, _pos, _isotherplayer, IsFeatureKill, IsMoneyFlyEffect, StayTime);
        }

        #endregion Move Fish

        #region SpecialStuff

        /// <summary>
        /// Uses the same pull and burst setup as ShowBossFishAward, without the delayed money award
        /// or the boss banner. Dragon kinds always use slot 0 and replace the slot just picked,
        /// although GetPullBackPositionIndex has still advanced its cursor. Dragons and the king
        /// taco go to ShowDragonCoin; other kinds move with a 0.7 scale.
        /// </summary>
        public void LuckyCatShowDragonAwrad(FishDieEventArgs arg, bool IsFeatureKill = false)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            bool isPlayerBottom = m_GameSystem.getMainPlayerSeat() > 1 ? true : false;
            bool IsOtherPlayer = m_GameSystem.getMainPlayerSeat() == arg.PlaySeat ? false : true;
            Vector3 pos;
            int PullBackPos = -1;
            if (!IsOtherPlayer)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("bomb", 1f);
                }
                PullBackPos = GetPullBackPositionIndex();
                if (FishRules.IsDragonFish((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind))
                {
                    PullBackPos = 0;
                }
                m_PullBackFishPosList[PullBackPos]++;
                pos = MainGameHandler.Instance.GetFishPullbackPos(arg.PlaySeat, PullBackPos, isPlayerBottom);
                TacoShaking();
                ShowBurst("burst_coin_large", DieFishData.Pos, 15);
            }
            else
            {
                pos = MainGameHandler.Instance.GetOtherPullBackPos(arg.PlaySeat, IsMoney: false);
            }
            // Pos now holds the pull target, which ShowDragonCoin also receives as pos.
            DieFishData.Pos = pos;

            int _Angle = m_GameSystem.getMainPlayerSeat() > 1 ? -1 : 1;

            if (!FishRules.IsDragonFish((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind) && !FishRules.IsKingTaco((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind))
            {
                StartCoroutine(MoveFishToPerson(pos, DieFishData, _Angle, arg.PlaySeat, PullBackPos, ScaleValue: 0.7f, isDoubleFish: true, IsFeatureKill: IsFeatureKill, moveDelaytime: arg.MoveDelayTime, isQuickJump: arg.IsQuickJump));
            }
            else
            {
                Fish2D fish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
                StartCoroutine(ShowDragonCoin(arg, pos, fish, IsOtherPlayer, PullBackPos, IsFeatureKill));
            }
        }

        /// <summary>
        /// Main-player kills claim a slot (slot 0 for dragons), shake and burst. Every kill then
        /// gets a delayed money award, either a 0.7-scale pull or the dragon coin routine, and
        /// possibly the boss banner.
        /// </summary>
        public void ShowBossFishAward(FishDieEventArgs arg, bool IsFeatureKill = false)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            bool isPlayerBottom = m_GameSystem.getMainPlayerSeat() > 1 ? true : false;
            bool IsOtherPlayer = m_GameSystem.getMainPlayerSeat() == arg.PlaySeat ? false : true;
            Vector3 pos;
            int PullBackPos = -1;
            if (!IsOtherPlayer)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("bomb", 1f);
                }
                PullBackPos = GetPullBackPositionIndex();
                if (FishRules.IsDragonFish((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind))
                {
                    PullBackPos = 0;
                }
                m_PullBackFishPosList[PullBackPos]++;
                pos = MainGameHandler.Instance.GetFishPullbackPos(arg.PlaySeat, PullBackPos, isPlayerBottom);
                TacoShaking();
                ShowBurst("burst_coin_large", DieFishData.Pos, 15);
            }
            else
            {
                pos = MainGameHandler.Instance.GetOtherPullBackPos(arg.PlaySeat, IsMoney: false);
            }
            DieFishData.Pos = pos;
            StartCoroutine(DelayShowMoneyAward(arg, IsOtherPlayer));

            int _Angle = m_GameSystem.getMainPlayerSeat() > 1 ? -1 : 1;

            if (!FishRules.IsDragonFish((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind) && !FishRules.IsKingTaco((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind))
            {
                StartCoroutine(MoveFishToPerson(pos, DieFishData, _Angle, arg.PlaySeat, PullBackPos, 0.7f, true, IsFeatureKill, arg.MoveDelayTime, arg.IsQuickJump));
            }
            else
            {
                Fish2D fish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
                StartCoroutine(ShowDragonCoin(arg, pos, fish, IsOtherPlayer, PullBackPos, IsFeatureKill));
            }

            bool _IsOtherFeatureKill = IsOtherPlayer && IsFeatureKill;//BOSS鱼旁路判断

            // The banner is skipped for dragons, for another player's feature kill and for
            // serial-drill hit credit; in those cases the else branch logs an error.
            if (ShowBossEvent != null && !FishRules.IsDragonFish((Fish2D.enumFishKind)arg.DieFishDataList[0].Kind) && !_IsOtherFeatureKill && arg.creditType != CreditType.skSerialDrillHit)
            {
                ShowBossEvent(arg.DieFishDataList[0].Type, 0.5f, arg.PlaySeat, IsFeatureKill);
            }
            else
            {
                Debug.LogError("ShowMegaAward Error");
            }
        }

        /// <summary>
        /// Computes where the dragon ball rests: the seat's board anchor converted to world space,
        /// then pushed 127 units (100 plus 27) for the main player or 100 for others, downward for
        /// seats above 1 and upward otherwise. Example: the main player at seat 0 gets a point 127
        /// units above the anchor.
        /// </summary>
        public void ShowDragonFishAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            Fish2D m_HitFish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);

            AudioManager.Instance.PlaySound("42_dragon_blow");

            Vector3 SpecialDeclaredBorad = PlayerUIManager.Instance.GetPlayerUICtrl(arg.PlaySeat).SpecialDeclaredAnchor.transform.position;
            int BellDis = IsOtherPlayer ? 0 : 27;
            SpecialDeclaredBorad = MainGameHandler.Instance.UIToWorld(SpecialDeclaredBorad) + (arg.PlaySeat > 1 ? new Vector3(0, -100 - BellDis, 0) : new Vector3(0, 100 + BellDis, 0));
            StartCoroutine(ShowDragonBallFly(arg, SpecialDeclaredBorad, m_HitFish, IsOtherPlayer));
        }

        /// <summary>
        /// Hands the board to KingTacoShowAward with the first fish's win and odds; the fish must
        /// still be registered, because its sid is read directly.
        /// </summary>
        public void ShowKingTacoAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            Fish2D m_HitFish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
            Vector3 _Pos = DieFishData.Pos;
            if (!IsOtherPlayer)
            {
                TacoShaking();
                ShowBurst("burst_coin_large", _Pos, 15);
            }

            KingTacoShowAward.Instance.ShowDeclaredBoard
            (
                 "BossKill_Reward",
                 arg.PlaySeat,
                 19,
                 IsOtherPlayer ? false : true,
                 "05_Kingoctopus_catch",
                 0,
                 arg.DieFishDataList[0].Wins,
                 arg.DieFishDataList[0].Odds,
                 0,
                 2.5f,
                 m_HitFish.sid,
                 null,
                 false
            );
        }

        /// <summary>
        /// Reads the fish's level before the board is shown and passes it on along with the reward
        /// flag.
        /// </summary>
        public void ShowZalneLinFishAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            Fish2D m_HitFish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
            Vector3 _Pos = DieFishData.Pos;

            int _CrazyLevel = m_HitFish.GetZalnelinFishLevel();
            if (!IsOtherPlayer)
            {
                TacoShaking();
                ShowBurst("burst_coin_large", _Pos, 15);
            }
            ZalnelinFishShowAward.Instance.ShowDeclaredBoard(
                "SpecialDeclare_ZalnelinFish",
                arg.PlaySeat,
                19,
                IsOtherPlayer ? false : true,
                "06_Zalnelin_get",
                0,
                arg.DieFishDataList[0].Wins,
                arg.DieFishDataList[0].Odds,
                0,
                1f,
                m_HitFish.sid,
                _CrazyLevel,
                null,
                false,
                arg.IsReward
            );
        }

        /// <summary>
        /// At the main seat, a board is spawned under PopWindow_Global after 0.5 s and centred. At
        /// other seats, it is spawned at once and handed to CreateSpecialDeclaredEvent for
        /// placement. Both versions are set with the win, seat and player id.
        /// </summary>
        public void ShowGoldenToadAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            Fish2D m_HitFish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
            Vector3 _Pos = DieFishData.Pos;

            if (!IsOtherPlayer)
            {
                TacoShaking();
                ShowBurst("burst_coin_large", _Pos, 15);
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("bomb", 1f);
                }
            }

            GameObject GoldenToadAward = null;

            if (arg.PlaySeat == m_GameSystem.getMainPlayerSeat())
            {
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    SourceManager.Instance.SpawnEffect("SpecialDeclare_GoldenToad", new Vector3(0, 0), this.transform.rotation, (obj) =>
                    {
                        GoldenToadAward = obj;
                        GoldenToadAward.transform.SetSiblingIndex(0);
                        GoldenToadAward.transform.localPosition = Vector3.zero;
                        GoldenToadAward.transform.SetAsLastSibling();//显示在PopWindow_Global下的最上面
                        GoldenToadAward.SetActive(true);
                        GoldenToadAward.GetComponentInChildren<GoldenToadDeclareBoard>().Set(DieFishData.Wins, arg.PlaySeat, arg.PlayerID, IsOtherPlayer);
                    }, PopWindow_Global.Instance.transform);
                }, true);
            }
            else//单独非主玩家位置
            {
                SourceManager.Instance.SpawnEffect("SpecialDeclare_GoldenToadOther", new Vector3(0, 0), this.transform.rotation, (obj) =>
                 {
                     GoldenToadAward = obj;
                     if (CreateSpecialDeclaredEvent != null)
                     {
                         CreateSpecialDeclaredEvent(arg.PlaySeat, GoldenToadAward);
                     }
                     GoldenToadAward.SetActive(true);
                     GoldenToadAward.GetComponentInChildren<GoldenToadDeclareBoard>().Set(DieFishData.Wins, arg.PlaySeat, arg.PlayerID, IsOtherPlayer);
                 }, PopWindow_Global.Instance.transform);
            }
        }

        /// <summary>
        /// Drops fire at once with zero delay, while the board follows 2.8 s later and shows the
        /// Gem amount rather than the win.
        /// </summary>
        public void ShowGemFishAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            DieFishData DieFishData = arg.DieFishDataList[0];
            Fish2D fish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
            Vector3 _Pos = DieFishData.Pos;

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("bomb", 1f);
            }

            if (DropItemEvent != null)
            {
                DropItemEvent(arg, 0);
            }

            if (!IsOtherPlayer)
            {
                TacoShaking();
                ShowBurst("burst_gem_large", _Pos, 15);
            }

            DOVirtual.DelayedCall(2.8f, () =>
            {
                GemFishShowAward.Instance.ShowDeclaredBoard(
                "SpecialDeclare_GemFish",
                arg.PlaySeat,
                19,
                IsOtherPlayer ? false : true,
                "06_Zalnelin_get",
                0,
                arg.DieFishDataList[0].Gem,
                arg.DieFishDataList[0].Odds,
                0,
                1f,
                fish.sid,
                null,
                false,
                arg.IsReward

                );

            }, true);
        }


        /// <summary>
        /// 出套娃
        /// </summary>
        public void ShowMatryoshkaFishAward(FishDieEventArgs arg, bool IsOtherPlayer)
        {
            // Uses this class's own ShowDeclaredBoard, which routes the Matryoshka type through
            // ShowGemFishDeclare.
            DieFishData DieFishData = arg.DieFishDataList[0];
            Fish2D m_HitFish = FishMaintainer.Instance.GetFishBySID(DieFishData.Sid);
            Vector3 _Pos = DieFishData.Pos;

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("bomb", 1f);
            }

            if (!IsOtherPlayer)
            {
                TacoShaking();
                ShowBurst("burst_coin_large", _Pos, 15);
            }

            ShowDeclaredBoard(
                "SpecialDeclare_Matryoshka",
                arg.PlaySeat,
                19,
                IsMainPlayer: IsOtherPlayer ? false : true,
                AudioName: "06_Zalnelin_get",
                NarrowDelay: 0,
                TotalWin: arg.DieFishDataList[0].Wins,
                TotalOdds: arg.DieFishDataList[0].Odds,
                Credits: 0,
                ScrollingDelay: 1f,
                FishID: m_HitFish.sid,
                IsReward: arg.IsReward
            );
        }

        /// <summary>
        /// Timeline from the call: after 1.7 s, coins spray at every collider of the fish (each
        /// despawned after 2 s). At 2.2 s the ball spawns, at 4.7 s the board appears with the
        /// ball's info, and at 6.2 s the ball starts a 1.5 s flight to its stored position. It is
        /// removed 6 s after arriving, 13.7 s in total.
        /// </summary>
        private IEnumerator ShowDragonBallFly(FishDieEventArgs arg, Vector3 pos, Fish2D fish, bool IsOtherPlayer)
        {
            yield return new WaitForSeconds(1.7f);

            List<RadiusChecker> colliders = fish.ColliderHandler.GetAllCollider();
            for (int i = 0; i < colliders.Count; i++)
            {
                int _index = i;
                SourceManager.Instance.SpawnEffect("KingCrabcoinPrefab", (_Prefab) =>
                {
                    _Prefab.transform.position = colliders[_index].transform.position;
                    SourceManager.Instance.EffectDespawn(_Prefab, 2f, true);
                });
            }

            AudioManager.Instance.PlaySound("41_catch_bigfish");
            yield return new WaitForSeconds(0.5f);

            GameObject Ball = null;
            DeclaredInfo ballDeclaredInfo = new DeclaredInfo();


            SourceManager.Instance.SpawnEffect("GoldenDragonTotem", (_Prefab) =>//创建龙球素材
            {
                _Prefab.transform.ResetLocal();

                if (m_GameSystem.getMainPlayerSeat() > 1)
                {
                    // The quaternion (0, 0, 1, 0) is a 180 degree turn about z, flipping the ball
                    // for seats above 1.
                    _Prefab.transform.localRotation = new Quaternion(0, 0, 1f, 0);
                }

                Ball = _Prefab;
                // The lambda captures the local, so once this callback has run, later code and the
                // board see this replacement instead of the empty info.
                ballDeclaredInfo = new DeclaredInfo(Ball, arg.PlaySeat, pos);
                // With canMove false, RefreshDeclareBoard can update the stored target without
                // tweening the ball while it waits.
                ballDeclaredInfo.canMove = false;
                ballDeclaredInfo.IsDragonBall = true;
            });

            yield return new WaitForSeconds(2.5f);

            DragonFishShowAward.Instance.ShowDeclaredBoard(
                "SpecialDeclare_BlazingDragon",
                arg.PlaySeat,
                19,
                IsOtherPlayer ? false : true,
                string.Empty,
                0,
                arg.DieFishDataList[0].Wins,
                arg.DieFishDataList[0].Odds,
                0,
                2.5f,
                fish.sid,
                ballDeclaredInfo,
                false
            );

            yield return new WaitForSeconds(1.5f);

            // Finishes any pending tween first, then flies to the stored position, which
            // RefreshDeclareBoard may have shifted in the meantime.
            Ball.transform.DOComplete();
            ballDeclaredInfo.canMove = true;
            Ball.transform.DOMove(ballDeclaredInfo.pos, 1.5f).SetEase(Ease.Linear).OnComplete(() => { DOVirtual.DelayedCall(6f, () => { m_DeclaredInfoList.Remove(ballDeclaredInfo); SourceManager.Instance.EffectDespawn(Ball, 0f, true); }); });
        }

        /// <summary>
        /// Entries added here take part in RefreshDeclareBoard's shifting and KillDragonBall's
        /// despawning.
        /// </summary>
        public void AddDeclaredInfoList(DeclaredInfo ballDeclaredInfo)
        {
            m_DeclaredInfoList.Add(ballDeclaredInfo);
        }

        /// <summary>
        /// Sprays coins at 1.7 s and plays the sound; only the four listed win types then get a
        /// ball. With a ball and MoveDelayTime 0, the flight starts at 3.7 s and arrives at 5.2 s
        /// with jump money, the ball shrinks from 7.7 s and is despawned at 8.7 s. Other win types
        /// get no ball and no jump money here.
        /// </summary>
        private IEnumerator ShowDragonCoin(FishDieEventArgs arg, Vector3 pos, Fish2D fish, bool IsOtherPlayer, int pullBackPos, bool isFeatureKill = false)
        {
            yield return new WaitForSeconds(1.7f);

            List<RadiusChecker> colliders = fish.ColliderHandler.GetAllCollider();
            for (int i = 0; i < colliders.Count; i++)
            {
                int _index = i;
                SourceManager.Instance.SpawnEffect("KingCrabcoinPrefab", (_Prefab) =>
                {
                    _Prefab.transform.position = colliders[_index].transform.position;
                    SourceManager.Instance.EffectDespawn(_Prefab, 2f, true);
                });
            }

            AudioManager.Instance.PlaySound("41_catch_bigfish");
            bool isShowDragonBall = (arg.DieFishDataList[0].WinType == 10009 ||
                arg.DieFishDataList[0].WinType == 10007 ||
                arg.DieFishDataList[0].WinType == 10008 ||
                arg.DieFishDataList[0].WinType == 31002);

            if (isShowDragonBall)
            {
                GameObject Ball = null;
                DeclaredInfo ballDeclaredInfo = new DeclaredInfo();

                SourceManager.Instance.SpawnEffect("GoldenDragonTotem", (_Prefab) =>//创建龙球素材
                {
                    _Prefab.transform.ResetLocal();
                    if (m_GameSystem.getMainPlayerSeat() > 1)
                    {
                        _Prefab.transform.localRotation = new Quaternion(0, 0, 1f, 0);
                    }

                    Ball = _Prefab;
                    ballDeclaredInfo = new DeclaredInfo(Ball, arg.PlaySeat, pos);
                });

                // Only the main player's board is shown, 0.5 s after the sound.
                if (!IsOtherPlayer)
                {
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        DragonFishShowAward.Instance.ShowDeclaredBoard(
                            "SpecialDeclare_BlazingDragon",
                            arg.PlaySeat,
                            19,
                            IsOtherPlayer ? false : true,
                            string.Empty,
                            0,
                            arg.DieFishDataList[0].Wins,
                            arg.DieFishDataList[0].Odds,
                            0,
                            2.5f,
                            fish.sid,
                            ballDeclaredInfo,
                            isFeatureKill
                        );
                    }, true);
                }

                // Waits MoveDelayTime plus 2 s after the sound, whether or not the board was
                // shown.
                yield return new WaitForSeconds(arg.MoveDelayTime + 2f);
                Ball.transform.DOMove(pos, 1.5f).SetEase(Ease.OutCubic).OnComplete(() =>
                {
                    // Jump money for the dragon uses a 2.5 s stay, double-fish false and the
                    // feature flag true.
                    ShowJumpMoney(arg.DieFishDataList[0].Wins, arg.DieFishDataList[0].Odds, arg.DieFishDataList[0].Kind, 0, arg.PlaySeat, 2.5f, pullBackPos, false, true);
                    DOVirtual.DelayedCall(2.5f, () =>
                    {
                        Ball.transform.DOScale(Vector3.zero, 1f);
                        DOVirtual.DelayedCall(1f, () =>
                        {
                            SourceManager.Instance.EffectDespawn(Ball, 0f, true);
                        }, true);
                    }, true);
                });
            }
        }

        #endregion SpecialStuff

        #region Other

        /// <summary>
        /// Spawns the effect at Pos, despawns it after 2 s, and shakes the cached main camera for
        /// 0.4 s with strength ShackLv on x and y (15 means 15 units each way), resetting the
        /// camera when the shake ends. The shake starts inside the spawn callback, so it happens
        /// only once the effect exists.
        /// </summary>
        public void ShowBurst(string EFString, Vector3 Pos, int ShackLv)
        {
            SourceManager.Instance.SpawnEffect(EFString, Pos, this.transform.rotation, (bubbleBreak) =>
            {
                SourceManager.Instance.EffectDespawn(bubbleBreak, 2, false);
                Vector3 _Strngth = new Vector3(ShackLv, ShackLv);
                if (m_MainCamera == null)
                {
                    m_MainCamera = Camera.main;
                }
                m_MainCamera.DOShakePosition(0.4f, _Strngth, 22, 90f, false).SetEase(Ease.InOutQuart).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            }, null);
        }

        public void ShowJumpMoney(double wins, int odds, int kind, int _index, int seat, float StayTime, int pullbackPos, bool isDoubleFish = true, bool IsFeature = false, bool isQuickJump = false)
        {
            if (ShowJumpMoneyEvent != null)
            {
                ShowJumpMoneyEvent(wins, odds, kind, _index, seat, StayTime, pullbackPos, isDoubleFish, IsFeature, isQuickJump);
            }
        }

        public void ShowJumpMoneyLocal(double wins, int odds, int kind, int _index, int seat, float StayTime, Vector3 Pos, bool isDoubleFish = true, bool IsFeature = false, bool isQuickJump = false)
        {
            if (ShowJumpMoneyLocalEvent != null)
            {
                ShowJumpMoneyLocalEvent(wins, odds, kind, _index, seat, StayTime, Pos, isDoubleFish, IsFeature, isQuickJump);
            }
        }

        /// <summary>
        /// Spawns the named effect, makes sure it carries a PlayerDeclaredBoard, lets
        /// CreateSpecialDeclaredEvent place it, then configures and shows it. The board is tracked
        /// in the list and removes itself through HideSpecialDeclare when its hide finishes.
        /// </summary>
        public virtual void ShowSpecialDeclare(EventArgs e, Action<PlayerDeclaredBoard> Responder)
        {
            SpecialDeclareEventArgs _Args = e as SpecialDeclareEventArgs;

            SourceManager.Instance.SpawnEffect(_Args.EffectType, new Vector3(0, 0), Quaternion.identity, (go) =>
            {
                PlayerDeclaredBoard m_DeclaredBoard = go.GetComponent<PlayerDeclaredBoard>();
                if (m_DeclaredBoard == null)
                {
                    m_DeclaredBoard = go.AddComponent<PlayerDeclaredBoard>();
                }

                if (CreateSpecialDeclaredEvent != null)
                {
                    CreateSpecialDeclaredEvent(_Args.Seat, go);
                }

                m_DeclaredBoard.IsMainPlayer = _Args.IsMainPlayer;
                m_DeclaredBoard.Event_HideFinished += HideSpecialDeclare;
                m_DeclaredBoard.ZalneLinFishBoardSetting(_Args.TotalOdds, _Args.ExtraType);
                m_DeclaredBoard.Show(_Args.Seat, _Args.LangID, _Args.AudioName, _Args.NarrowDelay, _Args.SkillType, _Args.IsFeatureKill, _Args.IsReward);

                if (_Args.IsShowMoney)
                {
                    // The third value is 60% of the win, so a win of 1000 passes 600.
                    m_DeclaredBoard.SetDeclaredBoardFinalCoin(_Args.TotalWin, _Args.TotalOdds, _Args.TotalWin * 0.6f);
                    m_DeclaredBoard.AddUpdateMoneyToList(_Args.TotalWin, 0, _Args.ScrollingDelay);

                }
                m_SpecialDeclareBoardList.Add(m_DeclaredBoard);
                if (Responder != null)
                {
                    Responder(m_DeclaredBoard);
                }

            }, null);
        }

        /// <summary>
        /// Follows the same flow as ShowSpecialDeclare but skips the ZalneLin settings and
        /// IsReward, passes 0 as the third final-coin value, and forces a 1 s scrolling delay for
        /// other players' boards.
        /// </summary>
        public void ShowGemFishDeclare(EventArgs e, Action<PlayerDeclaredBoard> Responder)
        {
            SpecialDeclareEventArgs _Args = e as SpecialDeclareEventArgs;

            SourceManager.Instance.SpawnEffect(_Args.EffectType, new Vector3(0, 0), Quaternion.identity, (go) =>
            {
                PlayerDeclaredBoard m_DeclaredBoard = go.GetComponent<PlayerDeclaredBoard>();
                if (m_DeclaredBoard == null)
                {
                    m_DeclaredBoard = go.AddComponent<PlayerDeclaredBoard>();
                }
                if (CreateSpecialDeclaredEvent != null)
                {
                    CreateSpecialDeclaredEvent(_Args.Seat, go);
                }


                m_DeclaredBoard.IsMainPlayer = _Args.IsMainPlayer;
                m_DeclaredBoard.Event_HideFinished += HideSpecialDeclare;

                if (!_Args.IsMainPlayer)
                {
                    _Args.ScrollingDelay = 1;
                }

                m_DeclaredBoard.Show(_Args.Seat, _Args.LangID, _Args.AudioName, _Args.NarrowDelay, _Args.SkillType, _Args.IsFeatureKill);
                m_DeclaredBoard.ShowGemFishDeclarePos();

                if (_Args.IsShowMoney)
                {
                    m_DeclaredBoard.SetDeclaredBoardFinalCoin(_Args.TotalWin, _Args.TotalOdds, 0);
                    m_DeclaredBoard.AddUpdateMoneyToList(_Args.TotalWin, 0, _Args.ScrollingDelay);

                }
                m_SpecialDeclareBoardList.Add(m_DeclaredBoard);
                if (Responder != null)
                {
                    Responder(m_DeclaredBoard);
                }

            }, null);
        }

        /// <summary>
        /// Matches ShowGemFishDeclare except that it does not call ShowGemFishDeclarePos.
        /// </summary>
        public virtual void ShowTacoKingDeclare(EventArgs e, Action<PlayerDeclaredBoard> Responder)
        {
            SpecialDeclareEventArgs _Args = e as SpecialDeclareEventArgs;

            SourceManager.Instance.SpawnEffect(_Args.EffectType, new Vector3(0, 0), Quaternion.identity, (go) =>
            {
                PlayerDeclaredBoard m_DeclaredBoard = go.GetComponent<PlayerDeclaredBoard>();
                if (m_DeclaredBoard == null)
                {
                    m_DeclaredBoard = go.AddComponent<PlayerDeclaredBoard>();
                }

                if (CreateSpecialDeclaredEvent != null)
                {
                    CreateSpecialDeclaredEvent(_Args.Seat, go);
                }

                m_DeclaredBoard.IsMainPlayer = _Args.IsMainPlayer;
                m_DeclaredBoard.Event_HideFinished += HideSpecialDeclare;

                if (!_Args.IsMainPlayer)
                {
                    _Args.ScrollingDelay = 1;
                }

                m_DeclaredBoard.Show(_Args.Seat, _Args.LangID, _Args.AudioName, _Args.NarrowDelay, _Args.SkillType, _Args.IsFeatureKill);
                if (_Args.IsShowMoney)
                {
                    m_DeclaredBoard.SetDeclaredBoardFinalCoin(_Args.TotalWin, _Args.TotalOdds, 0);
                    m_DeclaredBoard.AddUpdateMoneyToList(_Args.TotalWin, 0, _Args.ScrollingDelay);

                }
                m_SpecialDeclareBoardList.Add(m_DeclaredBoard);
                if (Responder != null)
                {
                    Responder(m_DeclaredBoard);
                }

            }, null);
        }

        /// <summary>
        /// Makes room at one seat: every initialised board and every declared info of that seat
        /// shifts by 80 plus offset. The duration grows with offset, 0.4 s at 0 and 0.95 s at 110,
        /// and any offset at or below zero also uses 0.4 s.
        /// </summary>
        public virtual void RefreshDeclareBoard(int upDateSeat, float offset = 0)
        {
            float duration = 0.4f + offset / 200f;
            if (offset <= 0)
            {
                duration = 0.4f;
            }
            int mainPlayerSeat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
            for (int i = 0; i < m_SpecialDeclareBoardList.Count; i++)
            {
                if (m_SpecialDeclareBoardList[i] == null)
                    continue;

                if (!(m_SpecialDeclareBoardList[i].isIntial))
                    continue;

                int _seatID = m_SpecialDeclareBoardList[i].SeatID;

                if (_seatID != upDateSeat)
                    continue;

                // OnSmallizeStart runs once per board, because HideSpecialDeclare is what resets
                // the flag.
                if (!(m_SpecialDeclareBoardList[i].isOnSmallizeStart))
                {
                    m_SpecialDeclareBoardList[i].OnSmallizeStart();
                }

                Transform _Transform = m_SpecialDeclareBoardList[i].gameObject.transform;
                // Completing running tweens first makes each shift start from the end of any
                // earlier move, so repeated refreshes add up.
                _Transform.DOComplete();

                // Seats pair as 0-1 and 2-3. With main seat 2, boards of seats 2 and 3 go up and
                // those of seats 0 and 1 go down; with main seat 1, seats 1 and 0 go up.
                if (_seatID == mainPlayerSeat)
                {
                    _Transform.DOMove(new Vector2(_Transform.position.x, _Transform.position.y + 80 + offset), duration);
                }
                else if (mainPlayerSeat % 2 == 0 && _seatID == mainPlayerSeat + 1)
                {
                    _Transform.DOMove(new Vector2(_Transform.position.x, _Transform.position.y + 80 + offset), duration);
                }
                else if (mainPlayerSeat % 2 == 1 && _seatID == mainPlayerSeat - 1)
                {
                    _Transform.DOMove(new Vector2(_Transform.position.x, _Transform.position.y + 80 + offset), duration);
                }
                else
                {
                    _Transform.DOMove(new Vector2(_Transform.position.x, _Transform.position.y - 80 - offset), duration);
                }
            }
            for (int i = 0; i < m_DeclaredInfoList.Count; i++)
            {
                if (m_DeclaredInfoList[i] == null)
                    continue;

                if (m_DeclaredInfoList[i].obj == null)
                    continue;

                int _seatID = m_DeclaredInfoList[i].seatID;

                if (_seatID != upDateSeat)
                    continue;

                Transform _Transform = m_DeclaredInfoList[i].obj.transform;
                _Transform.DOComplete();

                // Dragon balls ignore the main seat and move by their own seat: down for seats
                // above 1, up otherwise.
                if (m_DeclaredInfoList[i].IsDragonBall)
                {
                    if (_seatID > 1)
                    {
                        m_DeclaredInfoList[i].pos = new Vector2(m_DeclaredInfoList[i].pos.x, m_DeclaredInfoList[i].pos.y - 80 - offset);
                    }
                    else
                    {
                        m_DeclaredInfoList[i].pos = new Vector2(m_DeclaredInfoList[i].pos.x, m_DeclaredInfoList[i].pos.y + 80 + offset);
                    }
                }
                else if (_seatID == mainPlayerSeat)
                {
                    m_DeclaredInfoList[i].pos = new Vector2(m_DeclaredInfoList[i].pos.x, m_DeclaredInfoList[i].pos.y + 80 + offset);
                }
                else if (mainPlayerSeat % 2 == 0 && _seatID == mainPlayerSeat + 1)
                {
                    m_DeclaredInfoList[i].pos = new Vector2(m_DeclaredInfoList[i].pos.x, m_DeclaredInfoList[i].pos.y + 80 + offset);
                }
                else if (mainPlayerSeat % 2 == 1 && _seatID == mainPlayerSeat - 1)
                {
                    m_DeclaredInfoList[i].pos = new Vector2(m_DeclaredInfoList[i].pos.x, m_DeclaredInfoList[i].pos.y + 80 + offset);
                }
                else
                {
                    m_DeclaredInfoList[i].pos = new Vector2(m_DeclaredInfoList[i].pos.x, m_DeclaredInfoList[i].pos.y - 80 - offset);
                }
                // The stored pos changes even when canMove is false, so a waiting ball later flies
                // to the shifted target.
                if (m_DeclaredInfoList[i].canMove)
                {
                    _Transform.DOMove(m_DeclaredInfoList[i].pos, duration);
                }
            }
            // The final sweep drops destroyed boards and any info whose object is gone or
            // inactive.
            m_SpecialDeclareBoardList.RemoveAll(item => item == null);
            m_DeclaredInfoList.RemoveAll(item => (item.obj == null) || (item.obj.activeInHierarchy == false));
        }

        /// <summary>
        /// Subscribed by the Show*Declare methods; it undoes that subscription and clears the
        /// smallize flag before despawning, so a reused board object starts without stale handlers.
        /// </summary>
        public virtual void HideSpecialDeclare(PlayerDeclaredBoard Board)
        {
            Board.Event_HideFinished -= HideSpecialDeclare;
            Board.isOnSmallizeStart = false;
            m_SpecialDeclareBoardList.Remove(Board);
            SourceManager.Instance.EffectDespawn(Board.gameObject, false);

        }

        /// <summary>
        /// Despawns every declared object of the seat but leaves the entries in place;
        /// RefreshDeclareBoard's final sweep later drops those whose object is null or inactive.
        /// </summary>
        public void KillDragonBall(int seat)
        {
            for (int j = 0; j < m_DeclaredInfoList.Count; j++)
            {
                if (m_DeclaredInfoList[j].seatID == seat)
                {
                    SourceManager.Instance.EffectDespawn(m_DeclaredInfoList[j].obj, 0, true);
                }
            }
        }

        /// <summary>
        /// Returns the first tracked board matching seat and skill type; a CrabId other than -1
        /// also requires the board id to match, and null comes back when nothing matches.
        /// </summary>
        public PlayerDeclaredBoard FindSpecialDeclare(int SeatID, int SkillType, int CrabId = -1)
        {
            for (int i = 0; i < m_SpecialDeclareBoardList.Count; i++)
            {
                if (CrabId == -1)
                {
                    if (m_SpecialDeclareBoardList[i].SeatID == SeatID && m_SpecialDeclareBoardList[i].SkillType == SkillType)
                    {
                        return m_SpecialDeclareBoardList[i];
                    }
                }
                else
                {
                    if (m_SpecialDeclareBoardList[i].SeatID == SeatID && m_SpecialDeclareBoardList[i].SkillType == SkillType && m_SpecialDeclareBoardList[i].id == CrabId)
                    {
                        return m_SpecialDeclareBoardList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds to the same list as AddDeclaredInfoList.
        /// </summary>
        public void AddToDeclaredInfoList(DeclaredInfo info)
        {
            m_DeclaredInfoList.Add(info);
        }

        /// <summary>
        /// Acts only in the king_taco level. Each shake lasts 0.4 s with strength 90 and snaps the
        /// local position back to zero when done.
        /// </summary>
        private void TacoShaking()
        {
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.king_taco)
            {
                if (m_TacoPoint == null)
                {
                    m_TacoPoint = GameObject.FindGameObjectWithTag("tacopoint");
                }

                if (m_TacoPoint != null)
                {
                    m_TacoPoint.transform.DOShakePosition(0.4f, 90, 22, 90f, false, true).SetEase(Ease.InOutQuart).OnComplete(() => { m_TacoPoint.transform.localPosition = Vector3.zero; });
                }
            }
        }

        /// <summary>
        /// Packs the parameters into SpecialDeclareEventArgs with money shown and dispatches on
        /// Type. For the Matryoshka type, the board records FishID; 1.25 s later it pushes the
        /// other boards at the seat aside by m_iMatryoshkaFishDeclaredDis and then marks itself
        /// initialised.
        /// </summary>
        public void ShowDeclaredBoard(string Type, int SeatID, int LangID, bool IsMainPlayer, string AudioName = "", float NarrowDelay = 0.5f, double TotalWin = -1, int TotalOdds = 0,
            double Credits = 0, float ScrollingDelay = 0.0f, int FishID = 0, DeclaredInfo BallDeclaredInfo = null, bool IsFeatureKill = false, bool IsReward = false)
        {
            PlayerDeclaredBoard m_DeclaredBoard = null;
            SpecialDeclareEventArgs argEventArgs = new SpecialDeclareEventArgs()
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
                IsReward = IsReward
            };
            switch (Type)
            {
          
                case "SpecialDeclare_Matryoshka":
                    Instance.ShowGemFishDeclare(argEventArgs, (Obj) =>
                    {
                        m_DeclaredBoard = Obj.GetComponentInChildren<PlayerDeclaredBoard>();
                        m_DeclaredBoard.AddDieFishIDToList(FishID);
                        m_DeclaredBoard.id = FishID;
                        DOVirtual.DelayedCall(1.25f, () =>
                        {
                            // The refresh runs before isIntial is set, so this board is skipped by
                            // its own refresh and only the boards already at the seat move.
                            Instance.RefreshDeclareBoard(SeatID, m_iMatryoshkaFishDeclaredDis);
                            m_DeclaredBoard.isIntial = true;
                        }, true);
                    });
                    break;
            }
        }
        #endregion Other
    }
}
