/*
 * Runs a reel-based free game. Server state messages are read, and a Poseidon wild object is
 * placed over each scatter cell. On each free spin those wilds are moved, merged and given higher
 * multiples before the reels stop on the server result. GetRequest routes data by its sg_state:
 * INIT sets the spin counts and transition reels and shows the opening board, while PROCESS and
 * END store the spin result, start the wild moves and prime the award controller. The wild phases
 * are chained by the shared m_PoseidonAtionCount countdown (moves, then merges, then
 * PoseidonWildShowEnd stops the reels). After the win board hides, the wild cells are written onto
 * the main reels, and the wilds are cleared on the next main game spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
	/// <summary>
	/// G97 免費遊戲.
	/// </summary>
	public class G97_FreeGame : SpecialGameBase
	{
		[Header("Controller")]
		/// <summary>
		/// 輪盤控制腳本.
		/// </summary>
		[SerializeField]
		private WheelsBlockManagerEx m_WheelManager;

		/// <summary>
		/// Award 控制腳本.
		/// </summary>
		[SerializeField]
		private AwardControllerEx m_AwardCtrl;
		
		[Header("Scenery")]
		/// <summary>
		/// 免費遊戲背景元件.
		/// </summary>
		[SerializeField]
		private CanvasGroup m_FGBackground;

		/// <summary>
		/// 免費遊戲輪盤背景元件.
		/// </summary>
		[SerializeField]
		private CanvasGroup m_FGWheelBackground;

		/// <summary>
		/// 免費遊戲前景元件.
		/// </summary>
		[SerializeField]
		private CanvasGroup m_FGForeground;

		/// <summary>
		/// 顯示免費遊戲開場板面.
		/// </summary>
		[SerializeField]
		private G97_FreeGameBoard m_OpeningBoard;

		/// <summary>
		/// YouWin 板面.
		/// </summary>
		[SerializeField]
		private G9798_YouWinBoard m_YouWinBoard;

		/// <summary>
		/// FreeSpin 數值提升板面.
		/// </summary>
		[SerializeField]
		private GameObject m_FreeSpinPlusOneBoard;

		/// <summary>
		/// FreeSpin 數值提升 飛行光效控制腳本.
		/// </summary>
		[SerializeField]
		private G97_FreeGamePlusSpinCtrl m_FlyPlusEffectCtrl;

		[Header("Objects")]
		/// <summary>
		/// Poseidon 圖騰 Root.
		/// </summary>
		[SerializeField]
		private GameObject m_WildRoot;

		/// <summary>
		/// Poseidon 圖騰物件池.
		/// </summary>
		[SerializeField]
		private SpawnPool m_WildPool;

		/// <summary>
		/// Poseidon 圖騰預製物件-一般 .
		/// </summary>
		[SerializeField]
		private GameObject m_WildNormalPrefabs;

		/// <summary>
		/// Poseidon 圖騰預製物件-PlusOne .
		/// </summary>
		[SerializeField]
		private GameObject m_WildPlusOnePrefabs;

		/// <summary>
		/// Poseidon 圖騰預製物件-合併 .
		/// </summary>
		[SerializeField]
		private GameObject m_WildMergePrefabs;

		/// <summary>
		/// Poseidon 圖騰預製物件-中獎 .
		/// </summary>
		[SerializeField]
		private GameObject m_WildWinPrefabs;

		/// <summary>
		/// Duration in seconds of each wild's DOMove tween in PoseidonWildMoving.
		/// </summary>
		[Header("Properties")]
		/// <summary>
		/// 波塞登移動速度.
		/// </summary>
		[SerializeField]
		private float m_PoseidonWildMoveDuration = 0.5f;

		/// <summary>
		/// 子遊戲起始或結束.
		/// </summary>
		private SlotGameEx.SpecialGameState m_SGStatus;

		/// <summary>
		/// 目前 FreeSpin 次數.
		/// </summary>
		private int m_CurrentSpinTimes;

		/// <summary>
		/// 最大 FreeSpin 次數.
		/// </summary>
		private int m_TotalSpinTimes;

		/// <summary>
		/// 獲得的總贏得值.
		/// </summary>
		private long m_TotalWinValue;

		/// <summary>
		/// 贏得的類型.
		/// </summary>
		private SlotGameEx.WinType m_WinType;

		/// <summary>
		/// 免費遊戲過場輪盤資料.
		/// </summary>
		private List<short[]> m_FakeWheelDataAry;

		/// <summary>
		/// Bouns Game 執行後的表演結果直.
		/// </summary>
		private SlotGameEx.WheelBlockResultArgs m_ResultArgs;

		/// <summary>
		/// 展示 award 的資料列表.
		/// </summary>
		private List<SlotGameEx.WheelBlockResultArgs> m_WheelBlockResultArgsList;

		/// <summary>
		/// 波塞登一般圖騰物件 List.
		/// </summary>
		private List<G97_PoseidonWildCtrl> m_PoseidonNormalWildList;

		/// <summary>
		/// 波塞登消失的圖騰物件 List.
		/// </summary>
		private List<G97_PoseidonWildCtrl> m_PoseidonDisposableWildList;

		/// <summary>
		/// 合併波塞登圖騰的資料.
		/// </summary>
		private JSON[] m_PoseidonMergeJsonAry;

		/// <summary>
		/// 波塞登圖騰+1倍的資料.
		/// </summary>
		private JSON[] m_PoseidonPlusMultipleJsonAry;

		/// <summary>
		/// 波塞登運算動作計數.
		/// </summary>
		private int m_PoseidonAtionCount;

		/// <summary>
		/// 每個 Symbol 的座標清單.
		/// </summary>
		private List<Vector3[]> m_SymbolsPosList;

		/// <summary>
		/// 多少倍的數值.
		/// </summary>
		private short m_OriginWildMultiple = 1;

		/// <summary>
		/// 需要判斷是否顯示 Retrigger 的板面.
		/// </summary>
		private bool m_IsNeedShowRetrigger;

		/// <summary>
		/// Poseidon 圖騰 SymbolInformation.
		/// </summary>
		private SymbolInfomation m_PoseidonWildSymInfo;

		/// <summary>
		/// Poseidon 圖騰移動 Tween KEY.
		/// </summary>
		private const string c_PoseidonTweenKey = "G97PoseidonWildTween";

		#region BGM處理

		/// <summary>
		/// BGM.
		/// </summary>
		private AudioSource m_Music;

		/// <summary>
		/// BGM 是否為降低狀態.
		/// </summary>
		private bool m_IsMusicLower;

		#endregion

		#region Unity Functions

		/// <summary>
		/// Unity' s Awake function.
		/// </summary>
		private void Awake()
		{
			// The plus-one board starts hidden; only CheckFreeSpinPlusOne turns it on and only
			// AnimCallFreeSpinPlusOneHideComplete turns it off.
			m_FreeSpinPlusOneBoard.SetActive(false);
			// Subscribed once for the object's whole life, so every hide of the win board leads to
			// AfterHideWinBoard; OnDestroy removes it.
			m_YouWinBoard.Event_HideComplete += AfterHideWinBoard;
		}

		/// <summary>
		/// Unity' s OnDestroy function.
		/// </summary>
		private void OnDestroy()
		{			
			// Kills only the wild move tweens tagged with c_PoseidonTweenKey; the delayed calls in
			// this class carry the game manager's TweenKey instead.
			DOTween.Kill(c_PoseidonTweenKey);
			StopAllCoroutines();
			StopBGM();
			// Removing a handler that was never added does nothing on a C# event, so these
			// removals hold whatever phase the object is destroyed in.
			m_WheelManager.Event_Finished -= OnWheelManagerFinished;
			m_YouWinBoard.Event_HideComplete -= AfterHideWinBoard;
			SlotGDK.Instance.Event_Spin -= OnMainGameSpin;
			m_ResultArgs = null;
			if(m_PoseidonNormalWildList != null)
			{
				m_PoseidonNormalWildList.Clear();
			}
			m_PoseidonNormalWildList = null;
			if(m_PoseidonDisposableWildList != null)
			{
				m_PoseidonDisposableWildList.Clear();
			}
			m_PoseidonDisposableWildList = null;
			if(m_SymbolsPosList != null)
			{
				m_SymbolsPosList.Clear();
			}
			m_SymbolsPosList = null;
		}

		/// <summary>
		/// Unity' s Start function.
		/// </summary>
		private void Start()
		{			
			// Cell positions are captured once from the reel controller here; Initialized rebuilds
			// them only when the list is null.
			GetSymbolPosition();
		}

		#endregion

		#region 子遊戲進入

		/// <summary>
		/// 遊戲開始時流程.
		/// </summary>
		/// <param name="JsonData">Json data.</param>
		public override void EnterSpecialGameOpening(JSON JsonData)
		{
			// Initialized must run first so the wild lists and cell positions exist before any
			// server data creates wilds in them.
			Initialized();
			SendFeverCommand(null);
		}

		/// <summary>
		/// 遊戲Reload.
		/// </summary>
		/// <param name="JsonData">Json data.</param>
		public override void Recovery(JSON JsonData)
		{
			// Order matters: Initialized builds the lists that ReceiveRecoveryData fills. The
			// scenery is then switched instantly with no fade, and FinishRecovery runs one second
			// later.
			Initialized();
			ReceiveRecoveryData(JsonData);
			ShowFreeGameScenery();
			DOVirtual.DelayedCall(1f, FinishRecovery).SetId(G97_GameManager.Instance.TweenKey);
		}

		#endregion

		#region DoProcess 階段

		/// <summary>
		/// 遊戲子遊戲正常結束 DoProcess 階段.
		/// </summary>
		public override void DoProcess()
		{
			// Per free spin, the award controller is reset, the music is started or raised back,
			// the reels spin and the counter bar is updated before the command is sent.
			m_AwardCtrl.Reset();
			PlayBGM();
			WheelSpin();
			SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
			SendFeverCommand(null);
		}

		/// <summary>
		/// 遊戲子遊戲正常結束 DoAfterShowAward 階段.
		/// </summary>
		public override void DoAfterShowAward()
		{
			m_AwardCtrl.Reset();
			// Wilds hidden by CallShowBingoPoseidon during the win display are made visible again
			// here.
			ShowAllWild();
			// On the last spin (END), the win board follows after the shared delay; otherwise the
			// wilds gain multiples and the retrigger check follows.
			if (m_SGStatus == SlotGameEx.SpecialGameState.END)
			{
				DOVirtual.DelayedCall(SlotGameEx.SlotGameDataEx.s_fWinBoardShowDelayTime, ShowWinBoard).SetId(G97_GameManager.Instance.TweenKey);
			}
			else
			{
				PoseidonWildPlusMultiple();
				// The 2.5 second wait leaves time for the plus animations started just above; with
				// no plus entries, 1.5 seconds is used.
				if(m_PoseidonPlusMultipleJsonAry.Length > 0)
				{
					DOVirtual.DelayedCall(2.5f, CheckFreeSpinPlusOne).SetId(G97_GameManager.Instance.TweenKey);
				}
				else
				{
					DOVirtual.DelayedCall(1.5f, CheckFreeSpinPlusOne).SetId(G97_GameManager.Instance.TweenKey);
				}
			}
		}

		#endregion

		#region 進入子遊戲-開場

		/// <summary>
		/// Initialized Function.
		/// </summary>
		private void Initialized()
		{
			// Removing the finish handler first means WheelSpin, which adds it, never leaves it
			// subscribed twice.
			IsExecuting = true;
			m_WheelManager.Event_Finished -= OnWheelManagerFinished;
			G97_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
			// AfterHideWinBoard reverses this with SetFreeGameTime(false) when the free game ends.
			G97_GameManager.Instance.SymbolShowCtrl.SetFreeGameTime(true);

			if(m_PoseidonNormalWildList == null)
			{
				m_PoseidonNormalWildList = new List<G97_PoseidonWildCtrl>(5);
			}
			if(m_PoseidonDisposableWildList == null)
			{
				m_PoseidonDisposableWildList = new List<G97_PoseidonWildCtrl>(5);
			}
			m_FreeSpinPlusOneBoard.SetActive(false);
			if(m_SymbolsPosList == null)
			{
				GetSymbolPosition();
			}
		}

		/// <summary>
		/// 取得每個 Symbol 座標.
		/// </summary>
		private void GetSymbolPosition()
		{
			// Builds a 5 by 3 table of world positions indexed [reel][visible row 0..2]. Callers
			// pass 1-based rows and subtract one, so row 1 of reel 2 reads m_SymbolsPosList[2][0].
			m_SymbolsPosList = new List<Vector3[]>(5);
			for(int _a = 0; _a < 5; _a++)
			{
				Vector3[] symbolPosAry = new Vector3[3];
				for(int _b = 0; _b < 3; _b++)
				{
					symbolPosAry[_b] = G97_GameManager.Instance.WheelCtrl.GetSymbolTransByVisibleSortedIndex(_a, _b).position;
				}
				m_SymbolsPosList.Add(symbolPosAry);
			}
		}

		/// <summary>
		/// 取得及轉換伺服器送來的訊息.
		/// ACT:EnterSpecialGameOpening
		/// </summary>
		/// <param name="JsonData">Json data.</param>
		public override void GetRequest(JSON JsonData)
		{
			// The state is kept in m_SGStatus, which ReceiveProcessData and DoAfterShowAward read
			// to tell the last spin apart; states other than the three listed are ignored.
			m_SGStatus = (SpecialGameState)JsonData.ToInt("sg_state");
			switch(m_SGStatus)
			{
				case SlotGameEx.SpecialGameState.INIT:
					ReceiveInitData(JsonData);
					break;

				case SlotGameEx.SpecialGameState.PROCESS:
				case SlotGameEx.SpecialGameState.END:
					ReceiveProcessData(JsonData);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// 收到伺服器送來 Init 時資訊.
		/// </summary>
		/// <param name="JsonData">Json data.</param>
		private void ReceiveInitData(JSON JsonData)
		{
			JSON sgMapAry = JsonData.ToJSON("sg_map");

			// On entry the current count equals the total, so the bar starts at 1 (for 8 spins: 8
			// - 8 + 1 = 1).
			m_TotalSpinTimes = sgMapAry.ToInt("1");
			m_CurrentSpinTimes = m_TotalSpinTimes;
			SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
			// The starting multiple given to every wild created from a scatter in
			// SetPoseidonWildsWhenEnterGame.
			m_OriginWildMultiple = sgMapAry.ToInt16("8");

			// 解析伺服器送來的輪軸資料
			ParseFakeWheelData(sgMapAry);
			// The transition reels are loaded before the opening board is shown.
			G97_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);

			// 秀過場板面.
			ShowOpeningBoard();
		}

		/// <summary>
		/// 斷線還原時資料.
		/// </summary>
		/// <param name="JsonData">Json data.</param>
		private void ReceiveRecoveryData(JSON JsonData)
		{
			JSON sgMapAry = JsonData.ToJSON("sg_map");
			
			// The bar is given current plus one here, unlike DoProcess: with 10 total and 7
			// current it shows 10 - 8 + 1 = 3.
			ParseSpinTimes(sgMapAry);
			SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);
			// Each entry of key "9" rebuilds one wild from its id, reel x, 1-based row y and
			// multiple. The reel symbol under the wild is hidden so only the wild shows.
			JSON[] poseidonWildAry = sgMapAry.ToArray<JSON>("9");
			JSON poseidonWildJson = null;

			short wheelIndex;
			short symbIndex;
			for(int _a = 0, _b = poseidonWildAry.Length; _a < _b; _a++)
			{
				poseidonWildJson = poseidonWildAry[_a];
				wheelIndex = poseidonWildJson.ToInt16("x");
				symbIndex = poseidonWildJson.ToInt16("y");
				CreateNormalPoseidonWild(poseidonWildJson.ToInt16("id"), wheelIndex, symbIndex,
					m_SymbolsPosList[wheelIndex][symbIndex - 1], poseidonWildJson.ToInt16("multiple"));
				G97_GameManager.Instance.WheelCtrl.GetSymbolByIndex(wheelIndex, symbIndex).Hide();
			}
		}

		/// <summary>
		/// 收到伺服器送來 Process 時資訊.
		/// </summary>
		/// <param name="JsonData">Json data.</param>
		private void ReceiveProcessData(JSON JsonData)
		{
			JSON sgMapAry = JsonData.ToJSON("sg_map");
			ParseSpinTimes(sgMapAry);
			// The result is parsed before PoseidonWildMoving because that call can end the wild
			// phase at once, and PoseidonWildShowEnd then spins the reels with m_ResultArgs.
			m_ResultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(sgMapAry.ToJSON("2"));

			// The merge and plus arrays are stored before the move call for the same reason: when
			// no move animation starts, m_PoseidonMergeJsonAry is read immediately.
			m_PoseidonMergeJsonAry = sgMapAry.ToArray<JSON>("5");
			m_PoseidonPlusMultipleJsonAry = sgMapAry.ToArray<JSON>("6");
			PoseidonWildMoving(sgMapAry.ToArray<JSON>("4"));
			// Stored now, but read only after the awards, in CheckFreeSpinPlusOne.
			m_IsNeedShowRetrigger = sgMapAry.ToBoolean("7");

			// This spin's win and the running total both go to the award controller, while
			// m_TotalWinValue is kept for the final win board.
			long win_amount = JsonData.ToInt64("this_win_amount");
			m_TotalWinValue = JsonData.ToInt64("total_win_amount");
			m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

			if(m_WheelBlockResultArgsList == null)
			{
				m_WheelBlockResultArgsList = new List<SlotGameEx.WheelBlockResultArgs>();
			}
			// The list is reused across spins and holds only this spin's single result.
			m_WheelBlockResultArgsList.Clear();
			m_WheelBlockResultArgsList.Add(m_ResultArgs);
			m_AwardCtrl.Init(win_amount, m_TotalWinValue, m_WinType, m_WheelBlockResultArgsList);

			// 在結束時存下最後一次送伺服器的輪軸資料當主輪軸資料使用
			if(m_SGStatus == SlotGameEx.SpecialGameState.END)
			{
				// Only the last spin's reel data replaces the stored reels; AfterHideWinBoard
				// loads it onto the main reels after the free game.
				ParseFakeWheelData(sgMapAry);
			}
		}

		/// <summary>
		/// 解析 Spin 次數.
		/// </summary>
		/// <param name="SgJsonData">Sg json data.</param>
		private void ParseSpinTimes(JSON SgJsonData)
		{
			// Key "0" fills the current count, which counts down from the total, and key "1" fills
			// the total.
			m_CurrentSpinTimes = SgJsonData.ToInt("0");
			m_TotalSpinTimes = SgJsonData.ToInt("1");
		}

		/// <summary>
		/// 遊戲進行時顯示目前 Spin 次數.
		/// </summary>
		/// <param name="CurrentTimes">Current times.</param>
		/// <param name="TotalTimes">Total times.</param>
		protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
		{
			// Turns the remaining count into a 1-based spin number: 10 total with 10 remaining
			// shows 1, and with 1 remaining shows 10.
			int realCur = TotalTimes - CurrentTimes + 1;
			base.SetFreeGameBar(realCur, TotalTimes);
		}
		
		/// <summary>
		/// 解析過場的輪軸資料.
		/// </summary>
		/// <param name="SgJsonData">Sg json data.</param>
		private void ParseFakeWheelData(JSON SgJsonData)
		{
			// Keys are looked up as "0", "1", ... up to the field count minus one, so reels are
			// added in numeric key order whatever the JSON order is. The list is cleared first, so
			// repeated calls never append.
			JSON wheelJsonAry = SgJsonData.ToJSON("3");
			if(m_FakeWheelDataAry == null)
			{
				m_FakeWheelDataAry = new List<short[]>();
			}
			m_FakeWheelDataAry.Clear();
			short[] wheelAry;
			string arrayID;
			for(int _a = 0, _b = wheelJsonAry.fields.Count; _a < _b; _a++)
			{
				arrayID = string.Empty + _a;
				if(wheelJsonAry.fields.ContainsKey(arrayID))
				{
					wheelAry = wheelJsonAry.ToArray<short>(arrayID);
					m_FakeWheelDataAry.Add(wheelAry);
				}
			}
		}

		/// <summary>
		/// 顯示過場開場.
		/// </summary>
		private void ShowOpeningBoard()
		{
			// Closing the board leads to FinishEnterGameOpening through
			// OnOpeningBoardHideComplete; separately, after 1.2 seconds the scenery fades in and
			// the wilds are placed.
			m_OpeningBoard.ShowBoard(m_TotalSpinTimes, OnOpeningBoardHideComplete);
			DOVirtual.DelayedCall(1.2f, DelayToChangeOpening).SetId(G97_GameManager.Instance.TweenKey);
		}

		/// <summary>
		/// 過場效果後開始更換背景與輪軸狀態.
		/// </summary>
		private void DelayToChangeOpening()
		{
			FadeInFreeGameScenery();
			SetPoseidonWildsWhenEnterGame();
		}

		/// <summary>
		/// 遊戲進入時設定波塞登物件在輪盤上.
		/// </summary>
		private void SetPoseidonWildsWhenEnterGame()
		{
			// Scans rows 1 to 3 of all 5 reels. Each scatter becomes a wild at the symbol's world
			// position, using the reel index as its id, and the symbol is hidden under it.
			for(short _w = 0; _w < 5; _w++)
			{
				for(short _s = 1; _s < 4; _s++)
				{
					UGUI_SymbolEx targetSymbol = G97_GameManager.Instance.WheelCtrl.GetSymbolByIndex(_w, _s);
					if(targetSymbol.m_SymbolInfo.Type == SymbolType.Scatter)
					{
						CreateNormalPoseidonWild(_w, _w, _s, targetSymbol.transform.position, m_OriginWildMultiple);
						targetSymbol.Hide();
					}
				}
			}
		}

		#endregion
		
		#region 開始轉動輪盤

		/// <summary>
		/// 輪盤開始轉動.
		/// </summary>
		private void WheelSpin()
		{
			// Symbols hidden under wilds are shown again before the spin.
			for(short _w = 0; _w < 5; _w++)
			{
				for(short _s = 1; _s < 4; _s++)
				{
					UGUI_SymbolEx targetSymbol = G97_GameManager.Instance.WheelCtrl.GetSymbolByIndex(_w, _s);
					targetSymbol.Show();
				}
			}
			// OnWheelManagerFinished removes this handler itself, so it fires once per spin.
			m_WheelManager.Event_Finished += OnWheelManagerFinished;
			m_WheelManager.SetPlayMode(GamePlayMode.SpecialGame);
			m_WheelManager.Spin();
		}

		#endregion

		#region Poseidon 圖騰移動/合併/+1

		/// <summary>
		/// 波塞登圖騰通知移動時處理.
		/// </summary>
		/// <param name="MoveDataAry">Move data ary.</param>
		private void PoseidonWildMoving(JSON[] MoveDataAry)
		{
			short id;
			// The countdown starts at the number of moves; OnPoseidonMoveAinmEnd subtracts one as
			// each started move animation ends.
			m_PoseidonAtionCount = MoveDataAry.Length;
			short nextWheelID;
			short nextSymbolID;
			for(int _a = 0; _a < MoveDataAry.Length; _a++)
			{
				JSON actionData = MoveDataAry[_a];
				id = actionData.ToInt16("id");
				nextWheelID = actionData.ToInt16("next_x");
				nextSymbolID = actionData.ToInt16("next_y");

				// A wild whose id is not in the list is not moved, and its pending count is taken
				// off the total at once.
				G97_PoseidonWildCtrl tempFindCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
				{
					return w.WildID == id;
				});

				if(tempFindCtrl != null)
				{
					// The target cell is recorded at once, before the tween ends, so lookups by
					// cell already see the new place.
					tempFindCtrl.WheelIndex = nextWheelID;
					tempFindCtrl.SymbolIndex = nextSymbolID;
					tempFindCtrl.PlayMoveAnim(OnPoseidonMoveAinmEnd);
					// The tween target is the stored position of the 1-based row; SetUpdate(false)
					// keeps it on scaled time, and the id lets OnDestroy kill it.
					tempFindCtrl.transform.DOMove(m_SymbolsPosList[nextWheelID][nextSymbolID - 1], m_PoseidonWildMoveDuration).SetUpdate(false).SetId(c_PoseidonTweenKey);
				}
				else
				{
					m_PoseidonAtionCount--;
				}
			}
			// The move sound plays once per call, even when no wild was found to move.
			PlayAudioWithWildMove();
			// Taken only when no move animation was started (an empty array or no matching ids);
			// otherwise the last OnPoseidonMoveAinmEnd makes the same choice.
			if(m_PoseidonAtionCount == 0)
			{
				if(m_PoseidonMergeJsonAry.Length == 0)
				{
					PoseidonWildShowEnd();
				}
				else
				{
					PoseidonWildMerging();
				}
			}
		}

		/// <summary>
		/// 波塞登圖騰合併動作.
		/// </summary>
		private void PoseidonWildMerging()
		{
			short finalID;
			short[] mergeAry = null;
			short multiple;
			JSON actionData;
			G97_PoseidonWildCtrl tempBaseCtrl = null;
			G97_PoseidonWildCtrl tempDisposableCtrl = null;
			// The countdown is reset to the number of merge entries; DoAfterPoseidonMerge
			// subtracts one as each merge animation ends.
			m_PoseidonAtionCount = m_PoseidonMergeJsonAry.Length;

			for(int _a = 0; _a < m_PoseidonAtionCount; _a++)
			{
				actionData = m_PoseidonMergeJsonAry[_a];
				finalID = actionData.ToInt16("final_id");
				multiple = actionData.ToInt16("multiple");
				mergeAry = actionData.ToArray<short>("merge");

				tempBaseCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
				{
					return w.WildID == finalID;
				});
				// The wild with final_id survives: a merge-style copy plays on its cell, while the
				// survivor takes the new multiple and stays hidden until the copy's animation
				// ends.
				tempDisposableCtrl = CreateOtherPoseidonWild(finalID, tempBaseCtrl.WheelIndex, tempBaseCtrl.SymbolIndex, multiple, false);
				tempDisposableCtrl.PlayMergeAnim(multiple, OnPoseidonMergeAinmEnd);
				tempBaseCtrl.SetValue(multiple);
				tempBaseCtrl.Hide();

				// Every other id in merge is removed from the list and returned to the pool; ids
				// that are not found are skipped.
				for(int _b = 0; _b < mergeAry.Length; _b++)
				{
					if(mergeAry[_b] != finalID)
					{
						tempBaseCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
						{
							return w.WildID == mergeAry[_b];
						});
						if(tempBaseCtrl != null)
						{
							m_PoseidonNormalWildList.Remove(tempBaseCtrl);
							m_WildPool.Despawn(tempBaseCtrl.transform);
						}
					}
				}
			}
			if(m_PoseidonAtionCount > 0)
			{
				PlayAudioWithMerge();
			}
		}
		
		/// <summary>
		/// 波塞登圖騰行為全部結束.
		/// </summary>
		private void PoseidonWildShowEnd()
		{
			// All 5 reels have their result lists emptied, then are given m_ResultArgs and
			// stopped; the wheel manager's finish event leads on to AfterAllWheelsStopped.
			for(int _a = 0; _a < 5; _a++)
			{
				((G9798_WheelEx)G97_GameManager.Instance.WheelCtrl.WheelAry[_a]).SetResultEmptyList();
			}
			G97_GameManager.Instance.WheelCtrl.SpinRequest(m_ResultArgs);
			G97_GameManager.Instance.WheelCtrl.StopAll();
		}

		/// <summary>
		/// 輪軸全部停止.
		/// </summary>
		private void AfterAllWheelsStopped()
		{
			// Ends the spin phase so the award display can begin.
			FinishedToShowAward();
		}

		/// <summary>
		/// 秀出全部 Wild 並播放待機動畫.
		/// </summary>
		private void ShowAllWild()
		{
			// Every normal wild is shown and returned to its idle animation.
			for(int _a = 0; _a < m_PoseidonNormalWildList.Count; _a++)
			{
				G97_PoseidonWildCtrl tempCtrl = m_PoseidonNormalWildList[_a];
				tempCtrl.Show();
				tempCtrl.PlayIdleAnim();
			}
		}

		/// <summary>
		/// 處理波塞登圖騰倍數+1.
		/// </summary>
		private void PoseidonWildPlusMultiple()
		{
			JSON actionData;
			short targetID;
			short multiple;
			G97_PoseidonWildCtrl tempBaseCtrl = null;
			G97_PoseidonWildCtrl tempDisposableCtrl = null;

			// For each entry, the wild with that id takes the new multiple and is hidden while a
			// plus-style copy plays on its cell. Unknown ids are skipped.
			for(int _a = 0; _a < m_PoseidonPlusMultipleJsonAry.Length; _a++)
			{
				actionData = m_PoseidonPlusMultipleJsonAry[_a];
				targetID = actionData.ToInt16("id");
				multiple = actionData.ToInt16("multiple");

				tempBaseCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
				{
					return w.WildID == targetID;
				});
				if(tempBaseCtrl != null)
				{
					tempBaseCtrl.SetValue(multiple);
					tempBaseCtrl.Hide();
					tempDisposableCtrl = CreateOtherPoseidonWild(targetID, tempBaseCtrl.WheelIndex, tempBaseCtrl.SymbolIndex, tempBaseCtrl.GetValue(), true);
					tempDisposableCtrl.PlayPlusOneAnim(multiple, OnPoseidonPlusOneAinmEnd);
				}
			}
			// The sound plays once per batch, not once per wild.
			if(m_PoseidonPlusMultipleJsonAry.Length > 0)
			{
				PlayAudioWithPlus();
			}
		}
		
		/// <summary>
		/// 波塞登圖騰運算完畢後檢查是否要顯示 +1 板面.
		/// </summary>
		private void CheckFreeSpinPlusOne()
		{
			// With a retrigger the board is shown, and the phase ends through
			// AnimCallFreeSpinPlusOneHideComplete; otherwise it ends at once.
			if (m_IsNeedShowRetrigger)
			{
				m_FreeSpinPlusOneBoard.SetActive(true);
				PlayAudioWithSpinPlusOne();
			}
			else
			{
				FinishedDoAfterProcess();
			}
		}

		/// <summary>
		/// 顯示 FreeSpin 增加板面後.
		/// </summary>
		private void AfterShowFreeSpinPlus()
		{
			// One second pause after the board hides before the phase is finished.
			DOVirtual.DelayedCall(1f, FinishedDoAfterProcess).SetId(G97_GameManager.Instance.TweenKey);
		}

		#endregion

		#region YouWin 板面

		/// <summary>
		/// 顯示 YouWin.
		/// </summary>
		private void ShowWinBoard()
		{
			// The music fades out before the board appears; hiding the board leads to
			// AfterHideWinBoard.
			StopBGM();
			m_YouWinBoard.ShowBoard(m_TotalWinValue);
		}

		/// <summary>
		/// Win 板面隱藏後恢復盤面狀態.
		/// </summary>
		private void AfterHideWinBoard()
		{
			// The symbol info is fetched once and kept for later calls.
			if(m_PoseidonWildSymInfo == null)
			{
				m_PoseidonWildSymInfo = G97_GameManager.Instance.WheelCtrl.GetSymbolInfo(5);
			}
			// Each reel cell under a remaining wild is changed to that symbol, so the main reels
			// keep those cells after the wild objects are cleared.
			for(int _a = 0; _a < m_PoseidonNormalWildList.Count; _a++)
			{
				UGUI_SymbolEx targetSymbol = G97_GameManager.Instance.WheelCtrl.GetSymbolByIndex(m_PoseidonNormalWildList[_a].WheelIndex, m_PoseidonNormalWildList[_a].SymbolIndex);
				targetSymbol.ChangeSymbol(m_PoseidonWildSymInfo);
			}
			// Loads the reels saved from the END spin as the main reel data.
			G97_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
			G97_GameManager.Instance.SymbolShowCtrl.SetFreeGameTime(false);
			FadeOutFreeGameScenery();
			// Removing before adding keeps exactly one handler; the next main game spin then
			// clears the wilds.
			SlotGDK.Instance.Event_Spin -= OnMainGameSpin;
			SlotGDK.Instance.Event_Spin += OnMainGameSpin;
			FinishSpecialGame();
		}
		
		#endregion

		#region 場景控制

		/// <summary>
		/// 免費遊戲場景淡入.
		/// </summary>
		private void FadeInFreeGameScenery()
		{
			// All three layers fade in over 0.3 seconds. The main scenery is hidden only when the
			// foreground fade completes, so both sceneries overlap during the fade.
			m_FGBackground.DOFade(1f, 0.3f).SetId(G97_GameManager.Instance.TweenKey);
			m_FGWheelBackground.DOFade(1f, 0.3f).SetId(G97_GameManager.Instance.TweenKey);
			m_FGForeground.DOFade(1f, 0.3f).SetId(G97_GameManager.Instance.TweenKey).OnComplete(HideMainGameScenery);
		}

		/// <summary>
		/// 隱藏主遊戲場景.
		/// </summary>
		private void HideMainGameScenery()
		{
			G97_GameManager.Instance.ChangeMainGameBGAlpha(0f);
			G97_GameManager.Instance.ChangeMainGameFGAlpha(0f);
			G97_GameManager.Instance.ChangeMainGameWheelBGAlpha(0f);
		}

		/// <summary>
		/// 顯示主遊戲場景.
		/// </summary>
		private void ShowFreeGameScenery()
		{
			// Recovery path: alphas are set at once with no tween.
			m_FGBackground.alpha = 1f;
			m_FGForeground.alpha = 1f;
			m_FGWheelBackground.alpha = 1f;
			HideMainGameScenery();
		}

		/// <summary>
		/// 淡出免費遊戲場景.
		/// </summary>
		private void FadeOutFreeGameScenery()
		{
			// The free game layers fade out over 0.3 seconds while the main scenery is set fully
			// visible at once.
			m_FGBackground.DOFade(0f, 0.3f).SetId(G97_GameManager.Instance.TweenKey);
			m_FGWheelBackground.DOFade(0f, 0.3f).SetId(G97_GameManager.Instance.TweenKey);
			m_FGForeground.DOFade(0f, 0.3f).SetId(G97_GameManager.Instance.TweenKey);
			G97_GameManager.Instance.ChangeMainGameBGAlpha(1f);
			G97_GameManager.Instance.ChangeMainGameFGAlpha(1f);
			G97_GameManager.Instance.ChangeMainGameWheelBGAlpha(1f);
		}

		#endregion

		#region 波塞登圖騰生成

		/// <summary>
		/// 建立一般波塞登圖騰.
		/// </summary>
		/// <param name="ID">I.</param>
		/// <param name="WheelIndex">Wheel index.</param>
		/// <param name="SymbolIndex">Symbol index.</param>
		/// <param name="Pos">相對於 FG root 的座標.</param>
		/// <param name="MultipleValue">Multiple value.</param>
		private void CreateNormalPoseidonWild(short ID, short WheelIndex, short SymbolIndex, Vector3 Pos, short MultipleValue)
		{
			// Taken from m_WildPool under m_WildRoot and added to the normal list, which every id
			// and cell lookup searches.
			Transform tempWild = m_WildPool.Spawn(m_WildNormalPrefabs.transform, m_WildRoot.transform);
			tempWild.position = Pos;
			tempWild.gameObject.SetActive(true);
			G97_PoseidonWildCtrl tempCtrl = tempWild.GetComponent<G97_PoseidonWildCtrl>();
			tempCtrl.WildID = ID;
			tempCtrl.WheelIndex = WheelIndex;
			tempCtrl.SymbolIndex = SymbolIndex;
			tempCtrl.ChangeDepth(GetPlusDepth(WheelIndex, SymbolIndex));
			tempCtrl.SetValue(MultipleValue);
			m_PoseidonNormalWildList.Add(tempCtrl);
		}

		/// <summary>
		/// 建立其他波塞登圖騰.
		/// </summary>
		/// <param name="ID">I.</param>
		/// <param name="WheelIndex">Wheel index.</param>
		/// <param name="SymbolIndex">Symbol index.</param>
		/// <param name="MultipleValue">Multiple value.</param>
		/// <param name="IsPlusStyle">If set to <c>true</c> is plus style.</param>
		private G97_PoseidonWildCtrl CreateOtherPoseidonWild(short ID, short WheelIndex, short SymbolIndex, short MultipleValue, bool IsPlusStyle)
		{
			Transform tempWild = null;
			if(IsPlusStyle)
			{
				tempWild = m_WildPool.Spawn(m_WildPlusOnePrefabs.transform, m_WildRoot.transform);
			}
			else
			{
				tempWild = m_WildPool.Spawn(m_WildMergePrefabs.transform, m_WildRoot.transform);
			}
			// The position comes from the stored table using row minus one, whereas normal wilds
			// receive an explicit position.
			tempWild.position = m_SymbolsPosList[WheelIndex][SymbolIndex - 1];
			tempWild.gameObject.SetActive(true);
			G97_PoseidonWildCtrl tempCtrl = tempWild.GetComponent<G97_PoseidonWildCtrl>();
			tempCtrl.WildID = ID;
			tempCtrl.WheelIndex = WheelIndex;
			tempCtrl.SymbolIndex = SymbolIndex;
			tempCtrl.SetValue(MultipleValue);
			tempCtrl.ChangeDepth(GetPlusDepth(WheelIndex, SymbolIndex));
			// Kept in the disposable list; the animation-end handlers return these copies to the
			// pool.
			m_PoseidonDisposableWildList.Add(tempCtrl);

			return tempCtrl;
		}

		/// <summary>
		/// 取得 FreeGame Root 底下的 Depth.
		/// </summary>
		/// <returns>The depth.</returns>
		/// <param name="WheelIndex">Wheel index.</param>
		/// <param name="SymbolIndex">Symbol index.</param>
		private int GetPlusDepth(int WheelIndex, int SymbolIndex)
		{
			// Steps of 10 per reel and per row: reel 0 row 1 gives 20 + 10 = 30, reel 2 row 2
			// gives 0, and reel 4 row 3 gives -20 - 10 = -30.
			int tempDepth = (2 - WheelIndex) * 10;
			if(SymbolIndex == 1)
			{
				tempDepth += 10;
			}
			else if(SymbolIndex == 3)
			{
				tempDepth -= 10;
			}
			return tempDepth;
		}

		/// <summary>
		/// 分離一般波塞登與消失的波塞登圖騰的表演結束後處理.
		/// </summary>
		/// <param name="Ctrl">Ctrl.</param>
		private IEnumerator DoAfterPoseidonMerge(G97_PoseidonWildCtrl Ctrl)
		{
			G97_PoseidonWildCtrl moveCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
			{
				return w.WildID == Ctrl.WildID;
			});
			// The surviving wild is shown at zero scale and only restored after the end of the
			// frame, when the merge copy is despawned.
			moveCtrl.transform.localScale = new Vector3(0f, 0f);
			moveCtrl.Show();
			moveCtrl.PlayIdleAnim();
			yield return new WaitForEndOfFrame();
			moveCtrl.transform.localScale = new Vector3(1f, 1f);
			m_WildPool.Despawn(Ctrl.transform);
			// When the last merge finishes, the reels are stopped on the result.
			m_PoseidonAtionCount--;
			if(m_PoseidonAtionCount == 0)
			{
				PoseidonWildShowEnd();
			}
		}

		#endregion
		
		#region 機檯呼叫方法

		/// <summary>
		/// 當中獎且 Bingo 時隱藏 Poseidon 一般圖騰並呼叫生成中獎圖騰.
		/// </summary>
		/// <returns>The show bingo poseidon.</returns>
		/// <param name="WheelIndex">Wheel index.</param>
		/// <param name="SymbolIndex">Symbol index.</param>
		public Transform CallShowBingoPoseidon(int WheelIndex, int SymbolIndex)
		{
			// The win copy comes from the symbol show controller's pool rather than m_WildPool,
			// and its transform is returned. Null is returned when no normal wild sits on that
			// cell.
			if(m_PoseidonNormalWildList != null && m_PoseidonNormalWildList.Count > 0)
			{
				G97_PoseidonWildCtrl tempCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
				{
					return w.WheelIndex == WheelIndex && w.SymbolIndex == SymbolIndex;
				});
				if(tempCtrl != null)
				{
					Transform makeTrans = G97_GameManager.Instance.SymbolShowCtrl.GetSymbolShowPool().Spawn(m_WildWinPrefabs.transform, m_WildRoot.transform);
					makeTrans.position = tempCtrl.transform.position;
					G97_PoseidonWildCtrl makeCtrl = makeTrans.GetComponent<G97_PoseidonWildCtrl>();
					makeCtrl.SetValue(tempCtrl.GetValue());
					makeCtrl.Show();
					makeCtrl.PlayWinAnim();
					// The normal wild stays hidden while the win copy plays; ShowAllWild shows it
					// again.
					tempCtrl.Hide();
					return makeTrans;
				}
			}
			return null;
		}

		/// <summary>
		/// 呼叫碩定的一般圖騰 Show 並播放練習動畫.
		/// </summary>
		/// <returns><c>true</c>, if show target normal poseidon was called, <c>false</c> otherwise.</returns>
		/// <param name="WheelIndex">Wheel index.</param>
		/// <param name="SymbolIndex">Symbol index.</param>
		public bool CallShowTargetNormalPoseidon(int WheelIndex, int SymbolIndex)
		{
			// Returns true only when a normal wild sits on that reel and row.
			if(m_PoseidonNormalWildList != null && m_PoseidonNormalWildList.Count > 0)
			{
				G97_PoseidonWildCtrl tempCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
				{
					return w.WheelIndex == WheelIndex && w.SymbolIndex == SymbolIndex;
				});
				if(tempCtrl != null)
				{
					tempCtrl.Show();
					tempCtrl.PlayIdleAnim();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 當表演函數呼叫時連接執行個體執行飛行光效.
		/// </summary>
		public void AnimCallFreeSpinPlusOneNeedFlyEffect()
		{
			// When the fly effect completes, OnFlyEffectComplete updates the counter bar.
			m_FlyPlusEffectCtrl.ShowFly(OnFlyEffectComplete);
		}

		/// <summary>
		/// 當表演函數呼叫時連接執行個體執行者個函數隱藏 FreeSpinPlusOne 板面.
		/// </summary>
		public void AnimCallFreeSpinPlusOneHideComplete()
		{
			m_FreeSpinPlusOneBoard.SetActive(false);
			AfterShowFreeSpinPlus();
		}

		#endregion

		#region 接收機台函數

		/// <summary>
		/// 當機台執行 Spin 則清除波塞登 Wild.
		/// </summary>
		public void CallClearOnSpinOrReStart()
		{
			// The handler is removed so a clear runs once per subscription. DespawnAll returns
			// every object of m_WildPool, both normal and copy wilds, but only when the normal
			// list exists.
			SlotGDK.Instance.Event_Spin -= OnMainGameSpin;
			if(m_PoseidonNormalWildList != null)
			{
				m_PoseidonNormalWildList.Clear();
				m_WildPool.DespawnAll();
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// 入場板面隱藏時完成.
		/// </summary>
		private void OnOpeningBoardHideComplete()
		{
			FinishEnterGameOpening();
		}

		/// <summary>
		/// Poseidon 圖騰單一移動結束.
		/// </summary>
		/// <param name="Ctrl">Ctrl.</param>
		private void OnPoseidonMoveAinmEnd(G97_PoseidonWildCtrl Ctrl)
		{
			// The depth is recomputed for the new cell once the move ends; the final decrement
			// chooses between merging and ending the wild phase.
			Ctrl.ChangeDepth(GetPlusDepth(Ctrl.WheelIndex, Ctrl.SymbolIndex));
			m_PoseidonAtionCount--;
			if(m_PoseidonAtionCount == 0)
			{
				if(m_PoseidonMergeJsonAry.Length == 0)
				{
					PoseidonWildShowEnd();
				}
				else
				{
					PoseidonWildMerging();
				}
			}
		}

		/// <summary>
		/// Poseidon 圖騰單一合併結束.
		/// 圖騰合併表演結束後判斷剩餘合併計數來判斷是否全部合併表演行為皆完成.
		/// 若完成則回頭接後面的動作(加珠等)、根據表演需求做等待處理.
		/// </summary>
		/// <param name="Ctrl">Ctrl.</param>
		private void OnPoseidonMergeAinmEnd(G97_PoseidonWildCtrl Ctrl)
		{
			// Run as a coroutine because the cleanup waits for the end of a frame.
			StartCoroutine(DoAfterPoseidonMerge(Ctrl));
		}

		/// <summary>
		/// Poseidon 圖騰單一 +1 結束.
		/// </summary>
		/// <param name="Ctrl">Ctrl.</param>
		private void OnPoseidonPlusOneAinmEnd(G97_PoseidonWildCtrl Ctrl)
		{
			// The wild with the copy's id is shown again, then the plus copy goes back to the
			// pool.
			G97_PoseidonWildCtrl moveCtrl = m_PoseidonNormalWildList.Find((G97_PoseidonWildCtrl w) =>
			{
				return w.WildID == Ctrl.WildID;
			});
			moveCtrl.Show();
			moveCtrl.PlayIdleAnim();
			m_WildPool.Despawn(Ctrl.transform);
		}

		/// <summary>
		/// 輪盤停止後完成判斷.
		/// </summary>
		private void OnWheelManagerFinished()
		{
			// The handler removes itself so a later reel stop outside this flow does not repeat
			// the award step.
			m_WheelManager.Event_Finished -= OnWheelManagerFinished;
			AfterAllWheelsStopped();
		}

		/// <summary>
		/// FreeSpin 增加飛行光效結束.
		/// </summary>
		private void OnFlyEffectComplete()
		{
			// Passing current plus one gives, for 10 total and 4 current, 10 - 5 + 1 = 6.
			SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);
		}

		// 同步清除波塞登圖枯與消失的波塞登圖騰 
		// 因為實際顯示中獎用波塞登圖騰時會隱藏一般圖騰
		// 若遇老虎機台停止轉動較慢會發生還沒停止前就收到拉桿觸動表演執行造成隱藏的波塞登圖騰無法顯示
		// 因此在機台拉桿時先全部清除所有波塞登圖騰.

		/// <summary>
		/// 接收到 MainHost 拉中.
		/// </summary>
		private void OnMainGameSpin()
		{
			CallClearOnSpinOrReStart();
		}

		#endregion

		#region BGM 音控處理

		/// <summary>
		/// BGM 開始.
		/// </summary>
		private void PlayBGM()
		{
			// The first call starts the looping music, subscribes two award events that lower it,
			// and pauses the main game music. Later calls, one per free spin, only raise the
			// volume back.
			if(m_Music == null)
			{
				m_IsMusicLower = false;
				m_Music = SlotAudioManager.Instance.PlayLoop("fg_music");
				AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
				AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
				MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
			}
			else
			{
				TweenBGMHigher();
			}
		}

		/// <summary>
		/// BGM 停止.
		/// </summary>
		private void StopBGM()
		{
			// The handlers are removed even when no music plays. The volume fades to 0.01 over
			// 0.25 seconds, then the music stops and m_Music is nulled so the next PlayBGM starts
			// afresh.
			AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
			AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
			if(SlotAudioManager.Instance != null && m_Music != null)
			{
				SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
				{
					SlotAudioManager.Instance.Stop(m_Music);
					m_Music = null;
				});
			}
		}

		/// <summary>
		/// 降低 BGM 音量.
		/// </summary>
		private void SetBGMLower()
		{
			if(m_Music != null)
			{
				m_IsMusicLower = true;
				m_Music.volume = 0.2f;
			}
		}

		/// <summary>
		/// 中獎中及取得 Bingo 時降低背景音.
		/// </summary>
		private void OnTweenBGMLower()
		{
			TweenBGMLower();
		}

		/// <summary>
		/// 漸小 FG BGM.
		/// </summary>
		/// <param name="VolumeValue">Volume value.</param>
		/// <param name="TweenTime">Tween time.</param>
		public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
		{
			if(m_Music != null)
			{
				// The flag lets TweenBGMHigher act only after a lowering.
				m_IsMusicLower = true;
				SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
			}
		}

		/// <summary>
		/// 漸大 FG BGM.
		/// </summary>
		/// <param name="TweenTime">Tween time.</param>
		public void TweenBGMHigher(float TweenTime = 0.5f)
		{
			if(m_Music != null && m_IsMusicLower)
			{
				m_IsMusicLower = false;
				// Raises the volume to full over TweenTime and clears the lowered flag so repeated
				// calls do nothing.
				SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
			}
		}

		#endregion

		#region 音效

		/// <summary>
		/// WildMove 音效.
		/// </summary>
		private void PlayAudioWithWildMove()
		{
			SlotAudioManager.Instance.PlayOnce("97_free_wildmove");
		}

		/// <summary>
		/// WildMerge 音效.
		/// </summary>
		private void PlayAudioWithMerge()
		{
			SlotAudioManager.Instance.PlayOnce("97_free_wildmerge");
		}

		/// <summary>
		/// WildPlus 音效.
		/// </summary>
		private void PlayAudioWithPlus()
		{
			SlotAudioManager.Instance.PlayOnce("97_free_wildadd");
		}

		/// <summary>
		/// Spin Plus One 音效.
		/// </summary>
		private void PlayAudioWithSpinPlusOne()
		{
			SlotAudioManager.Instance.PlayOnce("97_free_nowin_panel");
		}

		#endregion
	}
}
