/*
 * Runs the jackpot mahjong mini game from trigger to exit as a chain of coroutines. Start checks
 * the inspector modules, subscribes to static events and begins the announcement, which closes and
 * reopens the door and shows the info page. InitUI parses the server JSON into prize data, the
 * player's tile string and the change index, and the pick stage later reads all three. The info
 * page's start event runs the preview and then picking. Each tile click either collects the tile
 * or, at the change index, plays the tile change first. After the last pick, Cheer opens the
 * jackpot win popup, whose finish event starts the exit coroutine and then s_FinishCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniJPGame
{
    public class MiniJPGameController : PopUpMessageBase
    {
        /// <summary>
        /// Must carry a TweenAlpha, which the announcement fades in and OpenTheDoor fades back out.
        /// </summary>
        public GameObject m_blackScreenBlockGO;
        /// <summary>
        /// Needs an Animator with a JPAnnouncement state on itself, and a TweenScale on itself or a
        /// parent, since GetComponentInParent searches upward from this object.
        /// </summary>
        public GameObject m_jpAnnouncementGO;
        [Header("===== 模組設定 =====")]
        [Tooltip("音效模組")]
        public AudioCtrlManager m_audioMgr;
        [Tooltip("背景 & 3D場景模組(門)")]
        public BackgroundController m_bgCtrl;
        [Tooltip("預覽表演動畫模組")]
        public MahjongPreViewPerform m_PreviewPerform;
        [Tooltip("說明頁模組")]
        public MiniJPGameInfoPage m_GameInfoPage;
        [Tooltip("麻將選擇模組")]
        public MahjongPick m_PickControll;
        [Tooltip("麻將收集面板模組")]
        public CollectPanel m_CollectPanel;
        [Tooltip("麻將收集特效模組")]
        public CollectMoveController m_CollectMoveCtrl;
        [Tooltip("計數器模組")]
        public CountdownTimer m_CountDownTimer;
        [Tooltip("財爺表演控制模組")]
        public WealthManCtrl m_WealthManCtrl;
        [Tooltip("變牌表演模組")]
        public MahjongChangeTilePerform m_ChangeTilePerform;
        [Tooltip("選完牌後的剩餘牌顯示表演模組")]
        public MahjongPostViewPerform m_PostviewPerform;
        /// <summary>
        /// Singleton instance taken in InitUI; it stays null until then, so every use below is
        /// guarded.
        /// </summary>
        private Machine.JP.TopBarJP m_TopBarJP;

        [Header("宣告的時間")]
        public float m_fTriggerToAnnounceInterval = 4;
        [Tooltip("從宣告出現到關門中間間隔的時間")]
        public float m_fAnnounceToCloseDoorInterval = 2;

        [Header("開門的時間")]
        [Tooltip("從關門到開門中間間隔的時間")]
        public float m_fOpenDoorDelayTime = 1.5f;

        [Header("前置預覽表演設定")]
        [Tooltip("從開門到牌從背景門進場中間間隔的時間")]
        public float m_fPreviewStartInterval = 1;
        [Tooltip("從讓玩家看所有的牌到將牌蓋回去中間間隔的時間")]
        public float m_fPreviewCloseTilesInterval = 1;
        [Tooltip("從牌蓋回去到將牌回收到財爺手上洗牌中間間隔的時間")]
        public float m_fPreviewCollectInterval = 1;
        [Tooltip("從財爺手上洗牌到將牌放回去的中間間隔的時間")]
        public float m_fPreviewFinalInterval = 1;
        [Tooltip("從牌放回去到收集面板出現的中間間隔的時間")]
        public float m_fPreviewEndAndClose = 1;

        [Header("收集軌跡動畫")]
        public float m_fCollectDelayTime = 2;
        public float m_fAddSuitDelayTime = 3;

        [Header("顯靈變牌設定")]
        [Tooltip("玩家翻牌到財爺顯靈發功的間隔時間")]
        public float m_fStartPowerInterval = 1;
        [Tooltip("財爺顯靈到發功射牌的間隔時間")]
        public float m_fPowerInterval = 2;
        [Tooltip("變牌完到回到預設值的間隔時間")]
        public float m_fPowerToOriInterval = 1;

        [Header("結束設定")]
        public float m_fCheerToLeaveInterval = 1;
        public float m_fCollectCoinToCloseDoor = 1.5f;

    [Header("Server 資料")]
        public string m_strPlayerHands;
        /// <summary>
        /// Pick number at which the tile change plays; -1 when the server sends none, which no pick
        /// count ever equals because counting starts at 0.
        /// </summary>
        public int m_iChangeIndex;
        public string m_strChangeTile;
        /// <summary>
        /// Number of tiles picked so far; each click compares it with m_iChangeIndex before
        /// incrementing it.
        /// </summary>
        private int m_iCurrentPickIdx;

        /// <summary>
        /// Keys that InitUI reads from the mini game JSON and stores in m_jpPrizeData; the lookups
        /// for mini, bonus, grand, major and minor elsewhere depend on these names.
        /// </summary>
        private string[] m_jpTypeNameList = new string[] { "mini", "major", "bonus", "grand", "minor" };
        private Dictionary<string, JPPrizeData> m_jpPrizeData = new Dictionary<string, JPPrizeData>();

        /// <summary>
        /// Clicked tile's world position, saved so ChangeTileCollect can start the collect flight
        /// from it after the change effect.
        /// </summary>
        private Vector3 m_vecChangeTilePos;
        private Vector3 m_CharacterControllerPos;

        /// <summary>
        /// Keeps the Ready music from restarting each time the collect panel reports ready.
        /// </summary>
        private bool m_bIsPlayReadyMusic;

        /// <summary>
        /// Whole server JSON, kept so Cheer can mark it and pass it to the jackpot win popup.
        /// </summary>
        private JSON m_JPSpinJson;

        /// <summary>
        /// Grand, major and minor coin values, resent to the top bar each time the remaining time
        /// is recalculated.
        /// </summary>
        private double m_dGrandPrize;
        private double m_dMajorPrize;
        private double m_dMinorPrize;

        /// <summary>
        /// Static, so subscribers are not tied to this instance; s_StartCallback fires when the
        /// announcement appears and s_FinishCallback at the end of the exit sequence.
        /// </summary>
        public static event VoidEmptyCallBack s_StartCallback;
        public static event VoidEmptyCallBack s_FinishCallback;
        private void Start()
        {
            // Stops here if a module is missing, before any module is used or any event
            // subscribed.
            SortPanelDepth();
            bool bInitStatus = DataChecking();
            if (!bInitStatus)
            {
                return;
            }

            // The pick board stays hidden until ShowPickControll runs after the preview.
            m_PickControll.gameObject.SetActive(false);
            // Static events need the matching unsubscribe in OnDestroy, or they would keep calling
            // a destroyed controller.
            RegisterDelegateFunction();
            m_CollectPanel.ResetData(m_audioMgr);

            m_iCurrentPickIdx = 0;
            m_bIsPlayReadyMusic = false;

            m_CountDownTimer.Init(m_audioMgr);

            // The lobby announce is stopped for the length of the mini game and restarted in
            // OnDestroy.
            StartCoroutine(TriggerAnnouncement());
            StopLobbyAnnounce();
        }

        private void StopLobbyAnnounce()
        {
            AnnounceCtrl.Instance.StopAnnounce();
        }

        private void StartLobbyAnnounce()
        {
            AnnounceCtrl.Instance.StartAnnounce();
        }

        /// <summary>
        /// Returns false if any of the eleven modules checked below is unassigned, and logs a
        /// highlighted error in that case.
        /// </summary>
        private bool DataChecking()
        {
            string str = string.Empty;
            bool bCheckData = true;
            if (m_audioMgr == null)
            {
                str = "[JP Mini Game] Audio Contorl Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_bgCtrl == null)
            {
                str = "[JP Mini Game] Backgounrd Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_PreviewPerform == null)
            {
                str = "[JP Mini Game] Preview Prefoem Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_GameInfoPage == null)
            {
                str = "[JP Mini Game] Game Info Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_PickControll == null)
            {
                str = "[JP Mini Game] Pick Controll Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_CollectPanel == null)
            {
                str = "[JP Mini Game] Collect Panel Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_CollectMoveCtrl == null)
            {
                str = "[JP Mini Game] Collect Move Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_CountDownTimer == null)
            {
                str = "[JP Mini Game] Coun Down Timer Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_WealthManCtrl == null)
            {
                str = "[JP Mini Game] Wealth Man Action Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_ChangeTilePerform == null)
            {
                str = "[JP Mini Game] Change Tile Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (m_PostviewPerform == null)
            {
                str = "[JP Mini Game] Postview Perform Module Error! The module does not assign\n";
                bCheckData = false;
            }
            if (str != string.Empty)
            {
                Debug.LogError(string.Format("<color=yellow><size=18>{0}</size></color>", str));
            }
            return bCheckData;
        }

        private void OnDestroy()
        {
            UnregisterDelegateFunction();
            StartLobbyAnnounce();
        }

        /// <summary>
        /// With default values: trigger sound at 0 s, announcement and black overlay at 4 s, door
        /// closing at 6 s, and OpenTheDoor opens it at 7.5 s.
        /// </summary>
        private IEnumerator TriggerAnnouncement()
        {
            // Tweens are rewound first so the PlayForward calls below start from the beginning.
            m_jpAnnouncementGO.GetComponentInParent<TweenScale>().ResetToBeginning();
            m_blackScreenBlockGO.GetComponent<TweenAlpha>().ResetToBeginning();

            m_bgCtrl.gameObject.SetActive(false);
            m_jpAnnouncementGO.gameObject.SetActive(false);
            m_audioMgr.PlaySound("Trigger");
            yield return new WaitForSeconds(m_fTriggerToAnnounceInterval);

            m_audioMgr.PlaySound("Announce");
            m_jpAnnouncementGO.gameObject.SetActive(true);
            m_jpAnnouncementGO.GetComponent<Animator>().Play("JPAnnouncement");
            m_blackScreenBlockGO.GetComponent<TweenAlpha>().PlayForward();

            // Subscribers are told when the announcement appears, not when the game ends.
            if (s_StartCallback != null)
            {
                s_StartCallback();
            }

            yield return new WaitForSeconds(m_fAnnounceToCloseDoorInterval);

            m_bgCtrl.gameObject.SetActive(true);
            m_bgCtrl.CloseDoor(false);
            m_audioMgr.PlaySound("Door");
            m_jpAnnouncementGO.GetComponentInParent<TweenScale>().PlayForward();

            // The sequence continues in a separate coroutine; this one ends here.
            StartCoroutine(OpenTheDoor());
        }

        private IEnumerator OpenTheDoor()
        {
            yield return new WaitForSeconds(m_fOpenDoorDelayTime);

            m_jpAnnouncementGO.SetActive(false);
            m_blackScreenBlockGO.GetComponent<TweenAlpha>().PlayReverse();

            if (m_TopBarJP != null)
            {
                m_TopBarJP.ForcedShow();
            }
            m_bgCtrl.OpenDoor();
            m_audioMgr.PlayMusic("Preview");

            double ingotBonus=0;
            double fuBonus=0;
            // If InitUI has not filled the prize data yet, both bonuses stay 0 on the info page.
            if (m_jpPrizeData != null && m_jpPrizeData.Count>0)
            {
                ingotBonus = m_jpPrizeData["mini"].coin;
                fuBonus = m_jpPrizeData["bonus"].coin;
            }

            m_GameInfoPage.EnterScene(ingotBonus, fuBonus);
        }

        /// <summary>
        /// 註冊事件委派
        /// </summary>
        private void RegisterDelegateFunction()
        {
            // Wires tile clicks, timeouts and the info page start to this controller, and the end
            // of the jackpot win popup to the exit sequence.
            MahjongPick.OnClickTile += OnClickTileAction;
            CountdownTimer.OnCountDownTimeUp += OnCountDownTimeUp;
            MiniJPGameInfoPage.OnClickStart += OnClickInfoStart;
            JackPotWinMsg.s_FinishCallback += LeaveMiniGame;
        }

        /// <summary>
        /// 取消註冊事件委派
        /// </summary>
        private void UnregisterDelegateFunction()
        {
            MahjongPick.OnClickTile -= OnClickTileAction;
            CountdownTimer.OnCountDownTimeUp -= OnCountDownTimeUp;
            MiniJPGameInfoPage.OnClickStart -= OnClickInfoStart;
            JackPotWinMsg.s_FinishCallback -= LeaveMiniGame;
        }

        /// <summary>
        /// 初始化資料
        /// 1. 財爺的手牌
        /// 2. 財爺要變牌的 Index(若沒有則為 -1)
        /// 3. 變牌後的結果
        /// </summary>
        /// <param name="_jsonData"></param>
        public void InitUI(JSON _jsonData)
        {
            // 如果 Server 沒有給我們想要的資料
            if (!_jsonData.fields.ContainsKey("jackpot_win") || _jsonData["jackpot_win"] == null)
            {
                // Without jackpot_win the controller calls ClickCancelButton and parses nothing,
                // so the fields below keep their previous values.
                ClickCancelButton();
                return;
            }

            var _JPSpin = _jsonData.ToJSON("jackpot_win");
            // The outer JSON is kept, not the jackpot_win part, because the win popup receives it.
            m_JPSpinJson = _jsonData;
            if (!_JPSpin.fields.ContainsKey("Mahjong_mini_game") || _JPSpin["Mahjong_mini_game"] == null)
            {
                ClickCancelButton();
                return;
            }
            var _mjSpinJson = _JPSpin.ToJSON("Mahjong_mini_game");

            // 解析每種類型的jackpot資料
            m_jpPrizeData.Clear();
            // Each of the five types is read in turn; any type string other than progressive is
            // stored as FIXED.
            for (int i=0; i<m_jpTypeNameList.Length;i++)
            {
                string type = m_jpTypeNameList[i];
                var json = _mjSpinJson.ToJSON(type);
                double _prize = json.ToDouble("coin");
                string _prizeTypeStr = json.ToString("type");
                JPPrizeType _prizeType = JPPrizeType.FIXED;
                if (_prizeTypeStr == "fixed")
                {
                    _prizeType = JPPrizeType.FIXED;
                }
                else if (_prizeTypeStr == "progressive") {
                    _prizeType = JPPrizeType.PROGRESSIVE;
                }

                JPPrizeData _jpData = new JPPrizeData();
                _jpData.coin = _prize;
                _jpData.type = _prizeType;

                m_jpPrizeData.Add(type, _jpData);
            }

            // 解析玩家要撿牌的牌
            m_strPlayerHands = string.Empty;
            string[] _Temp_strPlayerHands = _mjSpinJson.ToArray<string>("player_hands");
            for (int i = 0; i < _Temp_strPlayerHands.Length; ++i)
                m_strPlayerHands += _Temp_strPlayerHands[i];

            if (_mjSpinJson.fields.ContainsKey("change_index"))
            {
                m_iChangeIndex = _mjSpinJson.ToInt("change_index");
            }
            else
            {
                m_iChangeIndex = -1;
            }

            // 解析財爺變牌的結果
            if (_mjSpinJson.fields.ContainsKey("change_tile"))
            {
                m_strChangeTile = _mjSpinJson.ToString("change_tile");
            }
            else
            {
                m_strChangeTile = string.Empty;
            }


            // The prize values are read here so AdjustMultiJPRollingSpeed can resend them; this
            // first call adds the 30 s entry time.
            m_TopBarJP = Machine.JP.TopBarJP.Instance;
            m_dGrandPrize = m_jpPrizeData["grand"].coin;
            m_dMajorPrize = m_jpPrizeData["major"].coin;
            m_dMinorPrize = m_jpPrizeData["minor"].coin;

            AdjustMultiJPRollingSpeed(true);
        }

        /// <summary>
        /// 當玩家培打完文宣說明並選擇開始後會觸發這一個事件
        /// </summary>
        public void OnClickInfoStart()
        {
            // 告訴Preview同事，當前玩家端的牌張資訊
            m_PostviewPerform.m_strPlayerHands = m_strPlayerHands;
            // The post view gets the player hands first so it can show the remaining tiles after
            // picking.
            StartPreviewPerform();
        }

        public void StartPreviewPerform()
        {
            StartCoroutine(PreviewPerform());
        }

        /// <summary>
        /// 開始表演最開始的預覽表演
        /// </summary>
        /// <returns></returns>
        private IEnumerator PreviewPerform()
        {
            // 檢查是否有 Preview 表演的模組
            if (m_PreviewPerform != null)
            {
                // With defaults, about 7.8 s pass from music start to the pick board: waits of 1,
                // 1, 1, 1, 0.8, 1, 1 and 1 s, plus one physics step and one frame.
                m_audioMgr.PlayMusic("PlayAndPick", true, true);
                // Waits one physics step before placing the tiles.
                yield return new WaitForFixedUpdate();
                m_PreviewPerform.InitMahjongPosition(m_audioMgr);
                yield return new WaitForSeconds(m_fPreviewStartInterval);

                m_PreviewPerform.PerformPreviewFromDoor();
                m_audioMgr.PlaySound("CYEnter");
                m_WealthManCtrl.PlayComeIn();
                yield return new WaitForSeconds(1);

                m_WealthManCtrl.PlayCollect();
                yield return new WaitForSeconds(m_fPreviewCloseTilesInterval);

                m_audioMgr.PlaySound("MJTurnOver");
                m_PreviewPerform.PerformPreview(false);
                yield return new WaitForSeconds(m_fPreviewCollectInterval);

                m_audioMgr.PlaySound("MJCollect");
                m_PreviewPerform.PerformCollect();
                m_WealthManCtrl.PlayShuffle();
                yield return new WaitForSeconds(0.8f);

                m_audioMgr.PlaySound("MJShuffle");
                yield return new WaitForSeconds(m_fPreviewFinalInterval);

                m_audioMgr.PlaySound("MJPutBack");
                m_PreviewPerform.PerformFinal();
                m_WealthManCtrl.PlayThrow();

                double ingotBonus = 0;
                double fuBonus = 0;
                if (m_jpPrizeData != null && m_jpPrizeData.Count > 0)
                {
                    ingotBonus = m_jpPrizeData["mini"].coin;
                    fuBonus = m_jpPrizeData["bonus"].coin;
                }

                m_CollectPanel.EnterScene(ingotBonus, fuBonus);
                yield return new WaitForSeconds(1);

                m_WealthManCtrl.PlayWaiting();
                yield return new WaitForSeconds(m_fPreviewEndAndClose);
                ShowPickControll();
                // PerformEnd is deferred to the end of the frame in which the pick board was
                // activated.
                yield return new WaitForEndOfFrame();
                m_PreviewPerform.PerformEnd();
            }
        }

        /// <summary>
        /// Needs InitUI to have run, because it passes the parsed hands, change index and change
        /// tile to the pick board before the idle countdown starts.
        /// </summary>
        public void ShowPickControll()
        {
            m_PickControll.gameObject.SetActive(true);
            m_PickControll.InitPickingData(m_strPlayerHands, m_iChangeIndex, m_strChangeTile);
            m_PickControll.InitMahjongPosition();
            PlayerIdleCountDown();
        }

        private void PlayerIdleCountDown()
        {
            // Restarted after each unfinished pick, so the timeout measures idle time since the
            // last click.
            m_CountDownTimer.StartCountDown();
        }

        /// <summary>
        /// 計時器倒數到0後會執行的動作
        /// </summary>
        public void OnCountDownTimeUp()
        {
            bool bFinishAll = m_PickControll.RandomAutoPick();
        }

        /// <summary>
        /// 玩家點擊挑牌選擇時發生的事件
        /// 1. 調用函式通知收集面板牌被點擊，讓它可以找到相對應的位置，以供做收集表演使用
        /// 2. 通知底下收集的橘子牌種加一
        /// 3. 表演橘子牌收集效果
        /// 4. 如果是變牌動作，則特殊表演
        /// </summary>
        /// <param name="_suit">牌的花色</param>
        /// <param name="_TilePos">點擊的牌事件發生時的世界座標位置</param>
        /// <param name="_index">玩家現在撿牌到第幾個</param>
        public void OnClickTileAction(Mahjong.Suit _suit, Vector3 _TilePos, int _index)
        {
            m_audioMgr.PlaySound("MJPickSelect");
            // 1. 記錄點擊的牌的資訊
            m_PostviewPerform.RecordIndex(_index);

            // The same flag decides whether the idle timer restarts or stops, and is passed to the
            // collect panel for a normal pick.
            bool bIsFollowing = m_PickControll.IsPickingFinish();

            // 2. 看一下是否挑選完成
            if(!bIsFollowing)
            {// 如果没有挑選完成
                // 再次開始讀秒，同時按下按鈕後讀秒需要重置
                PlayerIdleCountDown();
            }
            else
            {// 如果已經挑選好所有的牌
                // 停止讀秒
                m_CountDownTimer.StopCountDown();
            }

            // 3. 根據當前撿拾的數量來判斷說是否處於變牌狀態
            if (m_iCurrentPickIdx == m_iChangeIndex)
            {// 變牌
                // The pick count, not the tile's position, selects the change: with m_iChangeIndex
                // 2 the third click plays it. The coroutine stops at its first yield, so
                // m_vecChangeTilePos is set on the next line well before ChangeTileCollect reads
                // it.
                StartCoroutine(ChangeTileProcess(_TilePos));
                m_vecChangeTilePos = _TilePos;
            }
            else
            {// 一般撿牌
                // 通知收集面板此牌被點擊，在相對應的地方+1
                Vector3 _vecEndPos = m_CollectPanel.AddSuitCollect((int)_suit, m_fAddSuitDelayTime, bIsFollowing);
                // 生成收集動畫
                Vector3 _vecStartPos = _TilePos;
                // 表演撿牌特效表演
                StartCoroutine(CreateCollectMove(_vecStartPos, _vecEndPos, _suit));
                // 撿牌到一定次數後要將所有撿起的麻將放在一起
                StartCoroutine(AfterCollectSuitAction(m_fAddSuitDelayTime));
            }

            // Incremented after the coroutines start but before their delayed steps run, so
            // AfterCollectSuitAction and the time estimate see the count including this pick.
            m_iCurrentPickIdx++;
        }
        /// <summary>
        /// 當挑牌選擇最後一個的時候
        /// 先根據最後一隻是什麼牌選擇歡呼方式
        /// 1. 前三個Y的情況下，撿牌的動畫和聲音
        /// 2. 後兩個產生綠色NG的動畫
        /// </summary>
        /// <returns></returns>
        public IEnumerator Cheer()
        {
            // The pose depends on the last tile: INGOT or FU ends in the listen pose with no
            // pause, while any other suit gets the cheer, a laugh and 2 s more.
            Mahjong.Suit _finalSuit = ConvertCharToMJSuit(m_strPlayerHands[m_strPlayerHands.Length - 1]);
            if (_finalSuit == Mahjong.Suit.INGOT || _finalSuit == Mahjong.Suit.FU)
            {
                m_WealthManCtrl.PlayListen();
            }
            else
            {
                m_WealthManCtrl.PlayYahoo();
                m_audioMgr.PlaySound("CYHaHa");
                yield return new WaitForSeconds(2);
            }

            // The post view shows the remaining tiles before the character leaves.
            m_PostviewPerform.Create();
            yield return new WaitForSeconds(m_fCheerToLeaveInterval);
            m_WealthManCtrl.PlayLeave();
            yield return new WaitForSeconds(1.5f);

            m_CollectPanel.CloseAllEffect();
            m_audioMgr.StopAllMusic();
            // Marks the stored JSON before it goes to the jackpot win popup; that popup's
            // s_FinishCallback is subscribed to LeaveMiniGame.
            m_JPSpinJson["is_from_mini_game"] = true;
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(
                PopUpMessageCtrl.MachineEffectMessageType.JACKPOT_WIN_MESSAGE,
                m_JPSpinJson);
        }

        /// <summary>
        /// 撿牌後生成收集動畫直到撿牌結束
        /// </summary>
        /// <param name="_startPos">起始位置</param>
        /// <param name="_endPos">終止位置(牌該擺放的位置)</param>
        /// <param name="_suit">牌的花色: 磁區編號下標要和麻將牌型列舉值相同</param>
        /// <returns></returns>
        public IEnumerator CreateCollectMove(Vector3 _startPos, Vector3 _endPos, Mahjong.Suit _suit)
        {
            // The flight starts m_fCollectDelayTime after the click, toward the slot that
            // AddSuitCollect returned.
            yield return new WaitForSeconds(m_fCollectDelayTime);
            m_audioMgr.PlaySound("MJPickMove");
            // 生成收集移動動畫
            m_CollectMoveCtrl.CreateCollectMove(_startPos, _endPos, _suit);
        }

        /// <summary>
        /// 表演變牌時要表演的內容，以及結束後要呼叫的函式通知
        /// 1. 停止作用時間讀秒
        /// 2. 禁止使用者觸碰挑牌介面
        /// 3. 財府星君法術表演
        /// 4. 表演Kamehameha
        /// 5. 變牌
        /// 6. 停止表演法術
        /// 7. 開啟作用時間讀秒
        /// 8. 允許使用者觸碰挑牌介面
        /// </summary>
        /// <param name="_TilePos">牌所在的三維世界空間位置(以表演位置為主)</param>
        /// <returns></returns>
        public IEnumerator ChangeTileProcess(Vector3 _TilePos)
        {
            // Input and timer are held from the end of the click frame until the change is
            // collected; with defaults that is 1 + 2 + 1.5 + 0.75 + 1 = 6.25 s.
            yield return new WaitForEndOfFrame();
            m_CountDownTimer.SetPause(true);
            m_PickControll.SetBlock(true);

            yield return new WaitForSeconds(m_fStartPowerInterval);

            m_audioMgr.PlaySound("CYChange");
            m_WealthManCtrl.GetPowerLock();
            m_WealthManCtrl.PlayPower();
            yield return new WaitForSeconds(m_fPowerInterval);

            m_WealthManCtrl.PlayDown();
            yield return new WaitForSeconds(1.5f);
            m_ChangeTilePerform.PlayKamehameha(_TilePos);
            yield return new WaitForSeconds(0.75f);

            // The tile swap lands 0.75 s after the blast starts.
            m_PickControll.ChangeTile();
            yield return new WaitForSeconds(m_fPowerToOriInterval);

            // Collection waits until after the swap.
            ChangeTileCollect();

            m_CountDownTimer.SetPause(false);
            m_PickControll.SetBlock(false);
            m_WealthManCtrl.ReleasePowerLock();
            m_WealthManCtrl.PlayCollect();

            // Same follow-up as a normal pick, but started after the change instead of at the
            // click.
            StartCoroutine(AfterCollectSuitAction(m_fAddSuitDelayTime));
        }

        /// <summary>
        /// 決定撿完一張牌後合成牌或終局的動作
        /// 當在挑牌時能做集起來牌的類型只有收集或準聽牌的動作，集合後需要播出歡呼或等待的動作
        /// 兩者的共通動作就是在收集麻將後，必須連停四秒的Cheer Or Wait動作，
        /// </summary>
        /// <param name="_delayTime">延遲時間，主要用來同步撿牌特效的收集特效</param>
        /// <returns></returns>
        private IEnumerator AfterCollectSuitAction(float _delayTime)
        {
            // The finish state is read before the delay, so the branch matches the moment of this
            // pick even if another click lands during the wait.
            bool _isFinish = m_PickControll.IsPickingFinish();
            yield return new WaitForSeconds(_delayTime);
            if (_isFinish)
            {
                StartCoroutine(Cheer());
            }
            else
            {
                // If not finished, the listen pose plays when the panel reports ready and the
                // collect pose otherwise; the Ready music starts only the first time.
                if (m_CollectPanel.IsReady())
                {
                    m_WealthManCtrl.PlayListen();
                    if (!m_bIsPlayReadyMusic)
                    {
                        m_bIsPlayReadyMusic = true;
                        m_audioMgr.PlayMusic("Ready");
                    }
                }
                else
                {
                    m_WealthManCtrl.PlayCollect();
                }
            }
            // Runs at the end of each pick's follow-up, using the updated pick count.
            AdjustMultiJPRollingSpeed();
        }

        /// <summary>
        /// 當前動作是觸發變牌的挑牌動作，此時不能單純播放收集特效，因爲會變牌
        /// </summary>
        private void ChangeTileCollect()
        {
            // The suit comes from m_strPlayerHands at the change index, not from the clicked tile,
            // so the collected tile matches the server string.
            bool _isFinish = m_PickControll.IsPickingFinish();
            Mahjong.Suit _TileSuit = ConvertCharToMJSuit(m_strPlayerHands[m_iChangeIndex]);

            Vector3 _endPos = m_CollectPanel.AddSuitCollect((int)_TileSuit, m_fAddSuitDelayTime, _isFinish);
            Vector3 _startPos = m_vecChangeTilePos;

            StartCoroutine(CreateCollectMove(_startPos, _endPos, _TileSuit));
        }

        /// <summary>
        /// 委派事件，當面板沒有要顯示數字的動作，背後動畫表演都做完了要離開迷你遊戲場景
        /// </summary>
        public void LeaveMiniGame()
        {
            // Triggered by the jackpot win popup's finish event.
            StartCoroutine(LeaveMiniGameAnima());
        }
        private IEnumerator LeaveMiniGameAnima()
        {
            // With defaults, the door closes 1.5 s in and reopens at 3 s, and cancel and the
            // finish callback follow 3 s later.
            yield return new WaitForSeconds(m_fCollectCoinToCloseDoor);
            m_audioMgr.PlaySound("Door");
            m_bgCtrl.CloseDoor();

            yield return new WaitForSeconds(m_fOpenDoorDelayTime);
            m_bgCtrl.OpenDoor(false);
            m_CollectPanel.gameObject.SetActive(false);
            m_PickControll.gameObject.SetActive(false);
            m_PostviewPerform.gameObject.SetActive(false);
            // m_TopBarJP is set only in InitUI, so it is checked for null as in OpenTheDoor.
            if (m_TopBarJP != null)
            {
                m_TopBarJP.ForcedClose();
            }

            yield return new WaitForSeconds(3);
            // s_FinishCallback fires only after ClickCancelButton has run.
            ClickCancelButton();
            if (s_FinishCallback != null)
                s_FinishCallback();
        }

        /// <summary>
        /// 轉換從麻將玩家撿牌String轉換成對應到Mahjong裡的Suit來使用，主要是為了方便控制迴圈
        /// </summary>
        /// <param name="c">轉換的麻將牌的花色型態</param>
        public static Mahjong.Suit ConvertCharToMJSuit(char c)
        {
            // Maps one server character to a suit, e.g. 'G' to GREEN and 'F' to FU; any other
            // character is logged and treated as INGOT.
            switch (c)
            {
                case 'G':
                    return Mahjong.Suit.GREEN;
                case 'R':
                    return Mahjong.Suit.RED;
                case 'W':
                    return Mahjong.Suit.WHITE;
                case 'I':
                    return Mahjong.Suit.INGOT;
                case 'F':
                    return Mahjong.Suit.FU;
                default:
                    Debug.LogError("[MahjongPick] The string of player hands from server has invalid character : " + c);
                    return Mahjong.Suit.INGOT;
            }
        }

        /// <summary>
        /// 依多JP遊戲的進度、和進場退場時間，結合計算出JP框變換速度
        /// </summary>
        private void AdjustMultiJPRollingSpeed(bool _init=false)
        {
            // Estimates the seconds left for the top bar's rolling: 30 for the entry when _init is
            // set, 15 per tile after the current one, 10 if the change is still ahead, plus 3 +
            // m_fCheerToLeaveInterval. For example, with five tiles, change index 2, init and
            // count 0 this gives 30 + 60 + 10 + 4 = 104 s; at count 1 it gives 45 + 10 + 4 = 59 s.
            float _accTime = 0;
            string _accMsg = string.Empty;

            // 運算:進場動畫
            if(_init)
            {
                _accTime += 30; // 進場秒數
                _accMsg += "進場(30s) + ";
            }

            // 運算:撿牌與推牌時間
            if ((m_strPlayerHands.Length - m_iCurrentPickIdx - 1) > 0)
            {
                // The current tile is excluded; with five tiles and count 4 the result is 0 and
                // nothing is added.
                _accTime += (m_strPlayerHands.Length - m_iCurrentPickIdx - 1) * 15;
                _accMsg += string.Format("剩下{0}張牌({1}s)",
                    m_strPlayerHands.Length - m_iCurrentPickIdx - 1,
                    ((m_strPlayerHands.Length - m_iCurrentPickIdx - 1) * 15));
            }

            // 變牌動畫時間
            if (m_iChangeIndex != -1 && m_iCurrentPickIdx < m_iChangeIndex)
            {
                // Added only while fewer tiles have been picked than the change index.
                _accTime += 10; // 變牌時間
                _accMsg += " + 變牌(10s)";
            }

            // 歡呼與退場動畫
            _accTime += (3 + m_fCheerToLeaveInterval); // 歡呼 + 等待 + 退場時間
            _accMsg += string.Format(" + 最後退場({0}s)", (3 + m_fCheerToLeaveInterval));

            _accMsg += string.Format(" = {0}s", _accTime);

            // The total goes to the top bar with the three prize values; without a top bar
            // instance nothing is sent.
            if (m_TopBarJP != null)
            {
                m_TopBarJP.UpdateAccPrizeWithRolling(
                    m_dGrandPrize,
                    m_dMajorPrize,
                    m_dMinorPrize,
                    _accTime);
            }
        }
    }
}
