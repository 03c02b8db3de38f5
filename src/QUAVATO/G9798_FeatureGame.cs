/*
 * Runs a bonus round on a separate grid of five feature wheels, with fifteen blocks laid over
 * their three visible rows. Server replies drive it: GetRequest parses each reply into wheel
 * results, newly locked symbols and an all-x2 flag, plus jackpot and final scores when the state
 * is END. It then spins and stops the wheels, and the wheel-stop events lock symbols, add collect
 * points toward jackpot thresholds and choose the next step. Timed steps are chained with DOTween
 * delayed calls tagged with two ids, which OnDestroy kills. The payout runs as a coroutine that
 * flies each locked score to the bottom bar.
 */
namespace QUAVATO
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using Debug = global::Debug;
	using UnityEngine.UI;

	using DG.Tweening;
	using PathologicalGames;

	/// <summary>
	/// G9798_FeatureGame
	/// </summary>
	public class G9798_FeatureGame : SpecialGameBase
	{

		#region Inspector

		#region Properties
		/// <summary>
		/// Seconds ShowOpening waits after starting the announcement before it calls ShowScenery.
		/// </summary>
		[Header("Properties")]
		[Tooltip("顯示宣告面板後幾秒可以換背景")]
		[SerializeField]
		private float m_DelayToChangeSceneryTime = 4.0f;

		/// <summary>
		/// Used both as the tween time of each score flight and as the wait between flights. The
		/// WaitForSeconds is built only on first use, so a later change here alters the tween but
		/// not the wait.
		/// </summary>
		[Tooltip("Feature的分數飛到DownBar要幾秒")]
		[SerializeField]
		private float m_FlyTextMoveToDownBarDuration = 0.8f;

		/// <summary>
		/// Also drives the cyclone's shrink and the delay of its fade. ShowAllx2 starts 0.25 s
		/// before the move ends, so with 0.3 it starts after 0.05 s.
		/// </summary>
		[Tooltip("全X2的表演，龍捲風飛行速度")]
		[SerializeField]
		private float m_CycloneMoveDuration = 0.3f;
		#endregion

		#region Controller
		[Header("Controller")]
		[SerializeField]
    	private UGUI_WheelBlockControllerEx m_FeatureWheelCtrl = null;

		/// <summary>
		/// Reset before each spin and before the jackpot check. It is initialised only when the
		/// feature ends with a win type of Big or higher.
		/// </summary>
		[SerializeField]
		private AwardControllerEx m_AwardCtrl = null;
		#endregion

		#region Scenery
		[Header("Scenery")]
		[SerializeField]
		private CanvasGroup m_FeatureWheelCanvasGroup = null;

		[SerializeField]
		private Animator m_FeatureBGAnimator = null;
		[SerializeField]
		private CanvasGroup m_FeatureWheelBG = null;
		[SerializeField]
		private CanvasGroup m_FeatureForeground = null;

		/// <summary>
		/// The two respin texts inside always show the same number, written by SetRespinTimes.
		/// </summary>
		[SerializeField]
		private GameObject m_RespinGroup = null;
		/// <summary>
		/// These two return effects are shown for one second whenever a wheel stop locks new
		/// symbols.
		/// </summary>
		[SerializeField]
		private GameObject m_RespinLReturnEffect = null;
		[SerializeField]
		private GameObject m_RespinRReturnEffect = null;
		[SerializeField]
		private Text m_RespinLText = null;
		[SerializeField]
		private Text m_RespinRText = null;

		/// <summary>
		/// Shows m_CollectCount, and its position is where the jackpot collect flight starts.
		/// </summary>
		[SerializeField]
		private Text m_CollectText = null;

		[SerializeField]
		private G9798_FeatureTipCtrl m_TipCtrl = null;

		/// <summary>
		/// Played by state name from m_AnnounceBoardLangStr. Its hide-complete animation event
		/// calls AnimCallFeatureAnnounceHideComplete, which shows the tip.
		/// </summary>
		[SerializeField]
		private Animator m_FeatureAnnounceAnimator = null;
		/// <summary>
		/// Its appear-complete animation event calls AnimCallAllx2AnnounceAppearComplete, which
		/// sends the cyclones.
		/// </summary>
		[SerializeField]
		private Animator m_Allx2AnnounceAnimator = null;
		#endregion

		#region Block Frames
		[Header("Block Frames")]
		[SerializeField]
		private G9798_FeatureFrameCtrl[] m_FeatureBlockAry = null;

		/// <summary>
		/// One frame animator per chosen block, picked by that block's position in
		/// m_ChoosedBlockAry.
		/// </summary>
		[SerializeField]
		private Animator[] m_GetX2ChoosedBlocksAry = null;
		#endregion

		#region Jackpot
		[Header("Jackpot")]
		[SerializeField]
		private G9798_JPUICtrl m_JPUICtrl = null;

		[SerializeField]
		private G9798_JackpotBoard m_JPBoard = null;
		#endregion

		#region Objects
		[Header("Objects")]
		[SerializeField]
		private GameObject m_FlyTextPrefabas = null;
    	[SerializeField]
		private GameObject m_FeatureSymPrefabas = null;
    	[SerializeField]
		private GameObject m_FeatureFinalX2EffectPrefabs = null;
    	[SerializeField]
		private GameObject m_CollectEffectPrefabs = null;
    	[SerializeField]
		private GameObject m_FlyCyclonePrefabs = null;

    	/// <summary>
    	/// A single pool spawns locked symbols, cyclones, fly texts and effects, so
    	/// ShowMainGameScenery can clear all of them with one DespawnAll.
    	/// </summary>
    	[SerializeField]
		private PathologicalGames.SpawnPool m_FeatureSymPool = null;

    	[SerializeField]
		private GameObject m_FrameLayerFeatureRoot = null;

    	[SerializeField]
		private GameObject m_FlyTextRoot = null;

    	[SerializeField]
		private GameObject m_CollectEffectRoot = null;

    	[SerializeField]
		private GameObject m_FlyCycloneRoot = null;

		/// <summary>
		/// Flies from the collect counter to the target jackpot panel, and its completion calls
		/// OnJPPrepareCollectEffectComplete.
		/// </summary>
		[SerializeField]
		private CollectMoveEffectCtrl m_JackpotCollectEffectCtrl = null;
		#endregion

		#endregion

		#region private members

		/// <summary>
		/// Set from "sg_state" in every reply. END makes the round finish with the jackpot check
		/// and payout instead of handing back for another spin.
		/// </summary>
		private SlotGameEx.SpecialGameState m_SGStatus = SlotGameEx.SpecialGameState.INIT;

		/// <summary>
		/// 多少次spin?
		/// </summary>
		private int m_CurrentSpinTimes = 0;

		/// <summary>
		/// These three fields and m_FinalTotalWinVlaue are filled only when the state is END. End
		/// uses them to hand line wins back to the main game.
		/// </summary>
		private JSON[] m_BingoPosAry = null;
		private double m_ThisWinValue = 0.0;
		/// <summary>
		/// Starts at the jackpot award and grows by each score that lands on the bottom bar. It
		/// feeds the win counter and the big-win award.
		/// </summary>
		private double m_TotalWinValue = 0.0;
		/// <summary>
		/// Read from "total_win_amount" and passed to the main game's award controller as the total
		/// in End.
		/// </summary>
		private double m_FinalTotalWinVlaue = 0.0;

		private SlotGameEx.WinType m_LineWinType = SlotGameEx.WinType.Normal;
		/// <summary>
		/// Read from key "10". Big or higher triggers the award controller and a 0.5 s, rather than
		/// 3 s, delay before leaving.
		/// </summary>
		private SlotGameEx.WinType m_FeatureWinType = SlotGameEx.WinType.Normal;

		/// <summary>
		/// Jackpot collect thresholds from key "8". CheckJpCollectPoints reads its first four
		/// entries.
		/// </summary>
		private int[] m_JPPointsAry = null;

		/// <summary>
		/// Jackpot won at the end from key "100", or -1 when none. m_PrewinJPIndex is the preview
		/// index; this one decides the real jackpot show.
		/// </summary>
		private int m_JPIndex = -1;
		/// <summary>
		/// First threshold index the collect count has reached, or -1. During play it is recomputed
		/// only on rounds that bring new symbols.
		/// </summary>
		private int m_PrewinJPIndex = -1;
		private long m_JPAward = 0;

		/// <summary>
		/// Holds the very list inside the reply JSON, because the cast does not copy it. The Clear
		/// in SetArrayRelease therefore empties that list too.
		/// </summary>
		private List<object> m_SecFeatureList = null;
		/// <summary>
		/// Free-game map from key "99", or null when that key is absent. When set, End starts
		/// another special game.
		/// </summary>
		private JSON m_FGJson = null;

		/// <summary>
		/// Locked symbol per block index, where null means the block is not locked.
		/// ShowMainGameScenery nulls the slots when leaving.
		/// </summary>
		private G9798_FeatureSymCtrl[] m_CurrentLockedFeatureSymAry = new G9798_FeatureSymCtrl[15];
		/// <summary>
		/// Positions of this round's new symbols from key "5". It is rebuilt on each reply and
		/// filtered per wheel as each wheel stops.
		/// </summary>
		private List<G9798_FeatureSymData> m_CurrentFeatureSymList = null;
		private List<G9798_FeatureSymData> m_CurrentFeatureSymByWheelList = null;
		/// <summary>
		/// Locked-symbol count per wheel. At 3 every visible row is locked, so WheelSpin leaves
		/// that wheel still.
		/// </summary>
		private int[] m_FeatureLockCountByWheelAry = new int[5];

		/// <summary>
		/// Final score per block from key "7". The payout reads all fifteen indexes, then sets this
		/// to null.
		/// </summary>
		private long[] m_FinalFeatureSymScoreList = null;

		/// <summary>
		/// Tween ids that split the main flow from the jackpot presentation, so each group can be
		/// killed on its own. OnDestroy kills both.
		/// </summary>
		private const string c_MainProcessKey = "G9798_MainProcessKey";
		private const string c_JPProcessKey = "G9798_JPProcessKey";

		/// <summary>
		/// 選爆的鎖定數量
		/// </summary>
		private short m_CollectCount = 0;

		/// <summary>
		/// Picks made so far, from 0 to 3. It is also the next write slot in m_ChoosedBlockAry.
		/// </summary>
		private int m_ChoosedCount = 0;
		/// <summary>
		/// Counts frame-appear animation events. The all-x2 frame effect starts once this reaches
		/// 3.
		/// </summary>
		private int m_SpecialBlockOpenCount = 0;
		/// <summary>
		/// Choosable block indexes from key "9". ShowBlocksAndSymbolDarker sorts and uses them,
		/// then sets this to null.
		/// </summary>
		private int[] m_CanChooseBlockAry = null;
		/// <summary>
		/// Three chosen block indexes, where -1 means empty. They stay in pick order until
		/// HideUnchoosedBlocks sorts them ascending.
		/// </summary>
		private int[] m_ChoosedBlockAry = null;

		/// <summary>
		/// True only when the reply listed at least one new symbol. It gates the jackpot recheck
		/// and adds settle delays in AfterCheckEnd.
		/// </summary>
		private bool m_HaveFeatureSymThisRound = false;
		/// <summary>
		/// Overwritten for each new symbol, so it ends holding the result of the last one
		/// processed. When true, AfterAllWheelsStopped leaves the jackpot flight to the frame
		/// animation event.
		/// </summary>
		private bool m_IsFeatureSymStopOnTargetBlockThisRound = false;
		private bool m_IsNeedShowAllx2 = false;
		/// <summary>
		/// Lets the collect flight run once per threshold reached. CheckJpCollectPoints clears it
		/// on a hit, and ShowFlyCollectJackpot and recovery set it.
		/// </summary>
		private bool m_IsPrewinJPEffectFlying = false;

		private string m_AnnounceBoardLangStr = string.Empty;

		/// <summary>
		/// These four waits are created lazily by the payout coroutine and dropped in OnDestroy.
		/// </summary>
		private WaitForSeconds m_WaitForFlyTextMoveEnd = null;
		private WaitForSeconds m_WaitForDelayPlayX2Time = null;
		private WaitForSeconds m_WaitForx2Disappear = null;
		private WaitForSeconds m_WaitForDelayShowNewScoreTime = null;

		private readonly Vector3 c_CycloneBigScale = new Vector3(1.0f, 1.0f, 1.0f);
		private readonly Vector3 c_CycloneSmallScale = new Vector3(0.4f, 0.4f, 1.0f);

		//遊戲音樂
		private AudioSource m_Music = null;
		/// <summary>
		/// Loop that plays during the all-x2 frame effect and is stopped when the announcement
		/// appears.
		/// </summary>
		private AudioSource m_ShowAllx2LoopAudio = null;
		/// <summary>
		/// Set by any lowering. TweenBGMHigher restores the volume only while this is true.
		/// </summary>
		private bool m_IsMusicLower = false;
		#endregion

		#region Unity methods
		/// <summary>
		/// Unity method : Awake
		/// </summary>
		private void Awake()
		{
			//Tip的事件監聽
			m_TipCtrl.Event_ShowJPUI += OnTipNeedShowJPUI;
			// The hide-complete handler is what sends the chosen blocks to the server.
			m_TipCtrl.Event_HideComplete += OnTipNeedComplete;
			m_TipCtrl.gameObject.SetActive(false);

			//Wheel事件監聽...
			m_FeatureWheelCtrl.Event_Finished += OnWheelsAllStopped;
			// A single wheel stop locks that wheel's new symbols, and the all-stopped event picks
			// the next step.
			m_FeatureWheelCtrl.Event_SingleWheelStopped += OnSingleWheelStopped;

			for(int i = 0; i < 15; i++)
			{
				// Each block receives its own index and ChooseOneBlock as its pick callback.
				m_FeatureBlockAry[i].Init(i, ChooseOneBlock);
				m_FeatureBlockAry[i].Hide();
			}

			for(int i = 0; i < 3; i++)
			{
				m_GetX2ChoosedBlocksAry[i].gameObject.SetActive(false);
			}

			m_FeatureAnnounceAnimator.gameObject.SetActive(false);
		
			m_RespinLReturnEffect.SetActive(false);
			m_RespinRReturnEffect.SetActive(false);

			// Everything starts hidden until an opening or a recovery shows the scenery.
			HideFeatureScenery();
		}
		/// <summary>
		/// Unity method : OnDestroy
		/// </summary>
		private void OnDestroy()
		{
			// Killing without completion means queued delayed calls never run after the object is
			// gone.
			DOTween.Kill(c_JPProcessKey, false);
			DOTween.Kill(c_MainProcessKey, false);
			base.StopAllCoroutines();

			StopBGM();

			m_FeatureWheelCtrl.Event_Finished -= OnWheelsAllStopped;
			m_FeatureWheelCtrl.Event_SingleWheelStopped -= OnSingleWheelStopped;

			m_TipCtrl.Event_ShowJPUI -= OnTipNeedShowJPUI;
			m_TipCtrl.Event_HideComplete -= OnTipNeedComplete;

			// Releases the round's arrays; Initialize recreates the symbol list on the next entry.
			SetArrayRelease();

			m_WaitForFlyTextMoveEnd = null;
			m_WaitForDelayPlayX2Time = null;
			m_WaitForx2Disappear = null;
			m_WaitForDelayShowNewScoreTime = null;
		}
		#endregion

		#region Play methods
		/// <summary>
		/// 進入有開場動畫
		/// </summary>
		/// <param name="JsonData"></param>
		public override void EnterSpecialGameOpening(JSON JsonData)
		{
			// Initialize runs first so counters and the chosen array are reset before the map is
			// read.
			Initialize();

			m_CanChooseBlockAry = JsonData.ToJSON("sg_map").ToArray<int>("9");

			ShowOpening();
		}
		/// <summary>
		/// 斷線迴復
		/// </summary>
		/// <param name="JsonData"></param>
		public override void Recovery(JSON JsonData)
		{
			Initialize();

			// Rebuilds wheels, locks and chosen blocks from the saved map with no opening, then
			// finishes recovery 1.5 s later.
			ReceiveRecoveryData(JsonData);
			ShowFeatureImmediately();
			DOVirtual.DelayedCall(1.5f, FinishRecovery).SetId(c_MainProcessKey);
		}
		/// <summary>
		/// 主要遊戲流程啟動
		/// </summary>
		public override void DoProcess()
		{
			// Each spin clears the award display and restores music that a bingo or alarm event
			// lowered.
			m_AwardCtrl.Reset();

			TweenBGMHigher();
			WheelSpin();

			#region solve network lag
			// The counter drops at once, before the server replies. ReceiveProcessData then
			// overwrites m_CurrentSpinTimes from key "0", but the text is refreshed again only
			// when a wheel locks new symbols.
			m_CurrentSpinTimes--;
			SetRespinTimes();
			
			SendFeverCommand();
			#endregion
		}

		/// <summary>
		/// 特殊遊戲演奏結束後，主遊戲顯示WinAward前的準備動作
		/// </summary>
		public override void DoAfterShowAward()
		{
			// In END, the award was shown by m_AwardCtrl for Big or higher, so leaving waits 0.5
			// s; smaller wins wait 3 s. Before END, control goes back to the base class after 0.5
			// s.
			if(m_SGStatus == SlotGameEx.SpecialGameState.END)
			{
				if(m_FeatureWinType >= SlotGameEx.WinType.Big)
				{
					DOVirtual.DelayedCall(0.5f, ShowMainGameScenery).SetId(c_MainProcessKey);
				}
				else
				{
					DOVirtual.DelayedCall(3.0f, ShowMainGameScenery).SetId(c_MainProcessKey);
				}
			}
			else
			{
				DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess).SetId(c_MainProcessKey);
			}
		}
		#endregion

		#region Initialize & Release & Receive methods
		/// <summary>
		/// 進入Feature的初始化
		/// </summary>
		private void Initialize()
		{
			// Resets the per-feature counters and flags. The symbol list is created only once and
			// reused afterwards.
			IsExecuting = true;
			G9798_FeatureCenter.Instance.CheckFeatureGameTime = true;
			m_IsNeedShowAllx2 = false;
			m_ChoosedCount = 0;
			m_CollectCount = 0;
			m_SpecialBlockOpenCount = 0;

			m_SecFeatureList = null;
			m_FGJson = null;
			if(m_CurrentFeatureSymList == null)
			{
				m_CurrentFeatureSymList = new List<G9798_FeatureSymData>(5);
			}

			if(m_AnnounceBoardLangStr.Contains(string.Empty))
			{
				if(MultLang.NowLangType == MultLang.LangType.ja)
				{
					m_AnnounceBoardLangStr = MultLang.LangType.ja.ToString()+ "_Appear";
				}
				else if(MultLang.NowLangType == MultLang.LangType.zh_Hans)
				{
					m_AnnounceBoardLangStr = MultLang.LangType.zh_Hans.ToString()+ "_Appear";
				}
				else if(MultLang.NowLangType == MultLang.LangType.zh_Hant)
				{
					m_AnnounceBoardLangStr = MultLang.LangType.zh_Hant.ToString()+ "_Appear";
				}
				else
				{
					m_AnnounceBoardLangStr = "en_Appear";
				}
			}


			// ResetTrigger is safe only on an initialised animator. It clears a "Hide" trigger
			// left from FadeOutFeature of an earlier feature.
			if(m_FeatureBGAnimator.isInitialized)
			{
				m_FeatureBGAnimator.ResetTrigger("Hide");
			}
			m_Allx2AnnounceAnimator.gameObject.SetActive(false);

			SlotGDK.Instance.Event_ActiveSpinBtn(true);

			ResetChoosedBlockAry();

			// Stop order goes back to 0..4, undoing the -1 entries that WheelSpin writes for fully
			// locked wheels.
			for(int i = 0; i < 5; i++)
			{
				m_FeatureLockCountByWheelAry[i] = 0;
				m_FeatureWheelCtrl.StopWheelSequenceAry[i] = i;
			}
			m_FeatureWheelCtrl.SortWheelStop();

			for(int i = 0; i < 3; i++)
			{
				m_GetX2ChoosedBlocksAry[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Release arrays
		/// </summary>
		private void SetArrayRelease()
		{
			if(m_CurrentFeatureSymList != null)
				m_CurrentFeatureSymList.Clear();

			m_CurrentFeatureSymList = null;
			
			if(m_SecFeatureList != null)
				m_SecFeatureList.Clear();

			m_SecFeatureList = null;

			m_CurrentFeatureSymByWheelList = null;

			m_JPPointsAry = null;
			m_FinalFeatureSymScoreList = null;
			m_ChoosedBlockAry = null;
			m_CanChooseBlockAry = null;
		}

		/// <summary>
		/// Fever過程的伺服器回復
		/// </summary>
		/// <param name="JsonData"></param>
		public override void GetRequest(JSON JsonData)
		{
			// Only INIT, PROCESS and END are handled; other states leave the flow untouched.
			m_SGStatus = (SlotGameEx.SpecialGameState)(JsonData.ToInt("sg_state"));

			switch(m_SGStatus)
			{
				case SlotGameEx.SpecialGameState.INIT:
					ReceiveInitData(JsonData);
					break;

				case SlotGameEx.SpecialGameState.PROCESS:
				case SlotGameEx.SpecialGameState.END:
					ReceiveProcessData(JsonData);
					break;
			}
		}
		/// <summary>
		/// 接收重新初始化的Feature數據.
		/// </summary>
		/// <param name="JsonData"></param>
		private void ReceiveInitData(JSON JsonData)
		{
			JSON SgMapJson = JsonData.ToJSON("sg_map");

			// Key "0" is the remaining spin count.
			m_CurrentSpinTimes = SgMapJson.ToInt("0");

			SetRespinTimes();

			m_ChoosedCount = 0;

			m_JPPointsAry = SgMapJson.ToArray<int>("8");
			// Tests the thresholds against the collect count so far, which includes the locked
			// blocks counted when the blocks first appeared.
			CheckJpCollectPoints();
			ShowPrewinJPEffect();

			//we add array here for wheel spin
			List<short[]> wheelScatterMapList = new List<short[]>();

			// Per-wheel arrays are keyed "0", "1", …; indexes 0 to field count - 1 are tried. A
			// missing key is skipped, so every later wheel moves one slot down in the list.
			JSON WheelInitJSON = SgMapJson.ToJSON("3");
			short[] iconAry = null;
			int fieldCount = WheelInitJSON.fields.Count;
			for(int i = 0; i < fieldCount; i++)
			{
				string s = "" + i;
				if(WheelInitJSON.fields.ContainsKey(s))
				{
					iconAry = WheelInitJSON.ToArray<short>(s);
					wheelScatterMapList.Add(iconAry);
				}
			}

			m_FeatureWheelCtrl.SetWheelData(wheelScatterMapList);

			m_RespinGroup.gameObject.SetActive(true);

			PlayAudioWithRespinAppear();

			// Gives the respin group and its sound 1.2 s before the base class finishes the
			// opening.
			DOVirtual.DelayedCall(1.2f, FinishEnterGameOpening).SetId(c_MainProcessKey);
		}

		/// <summary>
		/// Receive Recovery Data
		/// </summary>
		/// <param name="JsonData"></param>
		private void ReceiveRecoveryData(JSON JsonData)
		{
			JSON sgMap = JsonData.ToJSON("sg_map");

			m_CurrentSpinTimes = sgMap.ToInt("0");

			SetRespinTimes();

			// Key "4" is a list per wheel of scores per row. A positive score is shown as text;
			// zero or a negative score blanks the row.
			IList targetWheelResult = (IList)sgMap.fields["4"];

			long tempScore = 0;
			for(int i = 0; i < targetWheelResult.Count; i++)
			{
				G9798_WheelEx wheel = m_FeatureWheelCtrl.WheelAry[i] as G9798_WheelEx;
				IList rollResultList = (IList)targetWheelResult[i];

				for(int j = 0; j < rollResultList.Count; j++)
				{
					tempScore = System.Convert.ToInt64(rollResultList[j]);

					if(tempScore > 0)
					{
						wheel.ChangeScore(j, G9798_FeatureCenter.Instance.ChangeScoreToStr(tempScore));
					}
					else
					{
						wheel.ChangeScore(j, string.Empty);
					}
				}
			}

			int tempWheel = -1;
			if(sgMap.fields.ContainsKey("5"))
			{
				JSON[] iconAry = sgMap.ToArray<JSON>("5");
				// Key "5" lists locked positions as x = wheel and y = row. Their count becomes the
				// collect count, and each one is recreated and added to its wheel's lock count.
				m_CollectCount = (short)iconAry.Length;

				for(int i = 0; i < m_CollectCount; i++)
				{
					tempWheel = iconAry[i].ToInt("x");
					CreateLockFeatureSym(tempWheel, iconAry[i].ToInt("y"));
					m_FeatureLockCountByWheelAry[tempWheel]++;
				}
			}

			m_JPPointsAry = sgMap.ToArray<int>("8");
			m_CollectText.text = m_CollectCount.ToString();

			CheckJpCollectPoints();
			ShowPrewinJPEffect();

			// Set after CheckJpCollectPoints, which clears this flag on a hit, so the collect
			// flight does not replay while recovering.
			m_IsPrewinJPEffectFlying = true; //for recovery : wait all symbols stop

			int tempSymIndex = -1;
			// Key "1" is the chosen blocks. A chosen block already locked shows as won and gets
			// its x2 frame; an unlocked one shows its selected loop from time 0.
			m_ChoosedBlockAry = sgMap.ToArray<int>("1");
			for(int i = 0, blockCount = m_ChoosedBlockAry.Length; i < blockCount; i++)
			{
				tempSymIndex = m_ChoosedBlockAry[i];
				if(m_CurrentLockedFeatureSymAry[tempSymIndex] != null)
				{
					m_FeatureBlockAry[tempSymIndex].Hide();
					m_FeatureBlockAry[tempSymIndex].PlayIsChoosedAndGetFeature();
					GetFeatureSymOnTargetBlock(tempSymIndex);
				}
				else
				{
					m_FeatureBlockAry[tempSymIndex].Show();
					m_FeatureBlockAry[tempSymIndex].PlaySelectedState(0);
				}
			}

			// Emptied so that wheel stops during recovery lock no further symbols.
			m_CurrentFeatureSymList.Clear();

			if(sgMap.ToBoolean("6"))
			{
				ShowAllx2();
			}
		}

		/// <summary>
		/// 接收Feature演奏過程的數據
		/// </summary>
		/// <param name="JsonData">JsonData</param>
		private void ReceiveProcessData(JSON JsonData)
		{
			JSON sgMap = JsonData.ToJSON("sg_map");

			m_CurrentSpinTimes = sgMap.ToInt("0");

			int symCountAmount = 0;
			// Wheel results come from key "2" and are held until SpinRequest below.
			SlotGameEx.WheelBlockResultArgs wBRAs = MainGameHostEx.MonoRef.ParseWheelResultData(sgMap.ToJSON("2"));

			ParseFeatureScore(sgMap);
			
			m_CurrentFeatureSymList.Clear();

			// Requires both key "5" and a nonempty array; an empty array counts as no new symbols.
			m_HaveFeatureSymThisRound = sgMap.fields.ContainsKey("5");
			if(m_HaveFeatureSymThisRound)
			{
				JSON[] newFeatureListsJSONAry = sgMap.ToArray<JSON>("5");
				symCountAmount = newFeatureListsJSONAry.Length;
				m_HaveFeatureSymThisRound = symCountAmount > 0;
				G9798_FeatureSymData temp = null;

				for(int i = 0; i < symCountAmount; i++)
				{
					temp = new G9798_FeatureSymData();
					temp.WheelIndex = newFeatureListsJSONAry[i].ToInt16("x");
					temp.SymbolIndex = newFeatureListsJSONAry[i].ToInt16("y");
					m_CurrentFeatureSymList.Add(temp);
				}
			}

			m_IsNeedShowAllx2 = sgMap.ToBoolean("6");

			if(m_SGStatus == SlotGameEx.SpecialGameState.END)
			{
				m_JPIndex = sgMap.ToInt("100");
				m_JPAward = sgMap.ToInt64("101");

				m_FeatureWinType = (SlotGameEx.WinType)sgMap.ToInt("10");

				m_FinalTotalWinVlaue = JsonData.ToDouble("total_win_amount");
				// The payout total starts at the jackpot award, and each flown score is added
				// later.
				m_TotalWinValue = m_JPAward;

				m_LineWinType = (SlotGameEx.WinType)sgMap.ToInt("201");
				m_ThisWinValue = sgMap.ToDouble("202");
				m_BingoPosAry = sgMap.ToArray<JSON>("203");

				m_SecFeatureList = (List<object>)sgMap.fields["200"];

				m_FinalFeatureSymScoreList = sgMap.ToArray<long>("7");

				if(sgMap.fields.ContainsKey("99"))
				{
					m_FGJson = sgMap.ToJSON("99");
				}
				else
				{
					m_FGJson = null;
				}

				// Only a won jackpot, index above -1, starts the jackpot counter.
				if(m_JPIndex > -1)
				{
					G9798_FeatureCenter.Instance.InGameJPExtraCtrl.ShowGetJackpotWithCounter(m_JPIndex, m_JPAward);
				}
			}
			
			// Spin and stop happen last, because the stop events read the symbol list and the
			// result scores filled above.
			m_FeatureWheelCtrl.SpinRequest(wBRAs);

			m_FeatureWheelCtrl.StopAll();
		}

		/// <summary>
		/// Parse Feature Score
		/// </summary>
		/// <param name="SgMapJson"></param>
		private void ParseFeatureScore(JSON SgMapJson)
		{
			// Converts key "4" into score strings per row. For example, rolls [0, 500, 0] become
			// ["", the text for 500, ""]; the wheel shows them as it stops.
			IList WheelResult = (IList)SgMapJson.fields["4"];

			long tempScore = 0;
			for(int i = 0; i < WheelResult.Count; i++)
			{
				IList Rolls = (IList)WheelResult[i];
				string[] score = new string[Rolls.Count];
				
				for(int j = 0; j < Rolls.Count; j++)
				{
					tempScore = System.Convert.ToInt64(Rolls[j]);

					if(tempScore > 0)
					{
						score[j] = G9798_FeatureCenter.Instance.ChangeScoreToStr(tempScore);
					}
					else
					{
						score[j] = string.Empty;
					}
				}
			
				G9798_WheelEx wheel = m_FeatureWheelCtrl.WheelAry[i] as G9798_WheelEx;
				wheel.SetResultScore(score);
			}
		}
		#endregion

		#region Process Step Runtime methods
		/// <summary>
		/// 進入Feature的開場宣告
		/// </summary>
		private void ShowOpening()
		{
			// Copies the symbol ID and score text of rows 0 to 4 of each main-game wheel, so the
			// feature board starts as the same picture.
			for(int i = 0; i < 5; i++)
			{
				G9798_WheelEx featureWheel = G9798_FeatureCenter.Instance.WheelCtrl.WheelAry[i] as G9798_WheelEx;
				G9798_WheelEx wheel = m_FeatureWheelCtrl.WheelAry[i] as G9798_WheelEx;

				for(int j = 0; j < 5; j++)
				{
					wheel.ChangeTargetSymbol(j, (short)(featureWheel.GetSymbolEx(j).m_SymbolInfo.SymbolID));
					wheel.ChangeScore(j, featureWheel.GetScoreStr(j));
				}
			}
			
			m_FeatureAnnounceAnimator.gameObject.SetActive(true);
			//it is language dependency, should not use trigger, use play
			m_FeatureAnnounceAnimator.Play(m_AnnounceBoardLangStr, 0, 0);

			PlayAudioWithAnnounceBoard();

			// BGM starts at 2 s, and the scenery swap follows at m_DelayToChangeSceneryTime, 4 s
			// by default.
			DOVirtual.DelayedCall(m_DelayToChangeSceneryTime, ShowScenery).SetId(c_MainProcessKey);

			DOVirtual.DelayedCall(2.0f, PlayBGM).SetId(c_MainProcessKey);
		}
		/// <summary>
		/// 進入Feature場景
		/// </summary>
		private void ShowScenery()
		{
			ResetChoosedBlockAry();

			FadeInFeatureWhenOpening();
			ShowBlocksAndSymbolDarker();
		}

		/// <summary>
		/// 顯示可翻牌的區塊，
		/// </summary>
		public void ChooseOneBlock(int Index)
		{
			// Picks after the third are ignored. For example, clicks on blocks 7, 2 and 11 fill
			// the array as [7, 2, 11], and the third click schedules ChoosedFinished 1.25 s later.
			if(m_ChoosedCount == 3)
			{
				return;
			}

			PlayAudioWithChooseBlock();

			m_FeatureBlockAry[Index].PlaySelectedTrigger(OnFeatureBlockChangeStyleComplete);
			m_ChoosedBlockAry[m_ChoosedCount] = Index;
			m_TipCtrl.ChangeTimes();

			m_ChoosedCount++;
			if(m_ChoosedCount >= 3)
			{
				DOVirtual.DelayedCall(1.25f, ChoosedFinished).SetId(c_MainProcessKey);
			}
		}

		/// <summary>
		/// 選到滿三個，關閉特殊方塊，形成3 Scatter.
		/// </summary>
		private void ChoosedFinished()
		{
			HideUnchoosedBlocks();
			m_TipCtrl.Hide();

			PlayAudioWithSelectMessageDisappear();

			// Only visible rows 1 to 3 are scanned. Each Special symbol there is locked and
			// counted on its wheel.
			for(int i = 0; i < 5; i++)
			{
				for(int j = 1; j < 4; j++)
				{
					if(m_FeatureWheelCtrl.GetSymbolByIndex(i, j).m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
					{
						CreateLockFeatureSym(i, j);
						m_FeatureLockCountByWheelAry[i]++;
					}
				}
			}
		}

		/// <summary>
		/// 第二階段開獎結束，準備送給Server.
		/// </summary>
		private void AfeterSecondOpeningComplete()
		{
			JSON tempSgJson = new JSON();

			// Chosen blocks go under key "1", the same key recovery reads back.
			tempSgJson["1"] = m_ChoosedBlockAry;

			SendFeverCommand(tempSgJson);
		}

		/// <summary>
		/// 轉動Feature輪帶
		/// </summary>
		private void WheelSpin()
		{
			Debug.Log("[SLOT][FeatureGame] WheelSpin()", Debug.PrintLevel.all);
			bool needResort = false;
			for(int i = 0; i < 5; i++)
			{
				Debug.Log("[SLOT][FeatureGame]<WheelSpin()> m_FeatureLockCountByWheelAry[" + i + "] = " + m_FeatureLockCountByWheelAry[i], Debug.PrintLevel.all);

				// A wheel with three locked rows is not spun, and its stop-order entry becomes -1.
				// Stop order is re-sorted only when an entry changes, so a wheel locked in an
				// earlier round does not cause a resort.
				if(m_FeatureLockCountByWheelAry[i] < 3)
				{
					m_FeatureWheelCtrl.SpinSingle(i, SlotGameEx.GamePlayMode.SpecialGame);
				}
				else
				{
					//重排序
					if(m_FeatureWheelCtrl.StopWheelSequenceAry[i] > -1)
					{
						needResort = true;
					}
					m_FeatureWheelCtrl.StopWheelSequenceAry[i] = -1;
				}
			}

			if(needResort)	m_FeatureWheelCtrl.SortWheelStop();
		}

		/// <summary>
		/// 轉輪停止時，若發現有出現Feature Symbol，則建立鎖定Symbol
		/// </summary>
		/// <param name="WheelIndex"></param>
		private void FindCurrentFeatureSym(int WheelIndex)
		{
			Debug.Log("[SLOT][FeatureGame] FindCurrentFeatureSym(" + WheelIndex + ")", Debug.PrintLevel.all);

			// Keeps only the entries whose wheel index matches the wheel that just stopped.
			m_CurrentFeatureSymByWheelList = m_CurrentFeatureSymList.FindAll(
				delegate(G9798_FeatureSymData f){ return f.WheelIndex == WheelIndex; }
			);

			int symAmount = m_CurrentFeatureSymByWheelList.Count;
			if(symAmount > 0)
			{
				// The lock count rises by the number of new symbols, and the collect counter rises
				// with it.
				m_FeatureLockCountByWheelAry[WheelIndex] += symAmount;

				AddCollectPoints(symAmount);

				int symPos = -1;
				int createIndex = -1;

				m_IsFeatureSymStopOnTargetBlockThisRound = false;

				for(int i = 0; i < symAmount; i++)
				{
					symPos = m_CurrentFeatureSymByWheelList[i].SymbolIndex;
					createIndex = CreateLockFeatureSym(WheelIndex, symPos);

					// When the block reports true it is treated as a chosen target: the symbol
					// moves to the frame layer and gets its x2 frame and sound.
					m_IsFeatureSymStopOnTargetBlockThisRound = m_FeatureBlockAry[createIndex].PlayGetFeature();
					if(m_IsFeatureSymStopOnTargetBlockThisRound)
					{
						GetFeatureSymOnTargetBlock(createIndex);
						PlayAudioWithGetX2();
					}
					else
					{
						PlayAudioWithGetNoramlFeature();
					}

					// An x2 block also puts its locked symbol in the frame layer, even when it was
					// not a chosen target.
					if(m_FeatureBlockAry[createIndex].CheckIsx2)
					{
						m_CurrentLockedFeatureSymAry[createIndex].ChangeToFrameLayer(m_FrameLayerFeatureRoot.transform);
					}
				}

				// Refreshes the respin text, which now shows the server's count from key "0".
				SetRespinTimes();

				m_RespinLReturnEffect.SetActive(true);
				m_RespinRReturnEffect.SetActive(true);
				DOVirtual.DelayedCall(1.0f, HideRespinReturnEffect).SetId(c_MainProcessKey);
			}

			m_CurrentFeatureSymByWheelList.Clear();
		}

		/// <summary>
		/// 由於出現Feature Symblo停在有X2的方塊上，需准備執行Tip兌換X2.
		/// </summary>
		/// <param name="BlockIndex"></param>
		private void GetFeatureSymOnTargetBlock(int BlockIndex)
		{
			Debug.Log("[SLOT][FeatureGame] GetFeatureSymOnTargetBlock(" + BlockIndex + ")", Debug.PrintLevel.all);

			int symIndex = 0;
			// The caller must pass a chosen block. Otherwise the loop ends at 3, past the three
			// frame animators.
			for (symIndex =0; symIndex < 3; symIndex++)
			{
				if(m_ChoosedBlockAry[symIndex] == BlockIndex)
					break;
			}

			m_CurrentLockedFeatureSymAry[BlockIndex].ChangeToFrameLayer(m_FrameLayerFeatureRoot.transform);
			m_GetX2ChoosedBlocksAry[symIndex].gameObject.SetActive(true);
			m_GetX2ChoosedBlocksAry[symIndex].transform.position = m_FeatureBlockAry[BlockIndex].transform.position;
			m_GetX2ChoosedBlocksAry[symIndex].transform.SetAsLastSibling();
		}

		/// <summary>
		/// 所有輪帶停止後
		/// </summary>
		private void AfterAllWheelsStopped()
		{
			Debug.Log("[SLOT][FeatureGame] AfterAllWheelsStopped()", Debug.PrintLevel.all);
			CheckNeedShowPrewinJPEffectThisRound();

			// With neither all-x2 nor a jackpot preview, the round checks its end after 0.5 s.
			// Otherwise the flight starts here unless a symbol hit a chosen block; in that case
			// AllCallSpecialFrameAppearComplete starts it.
			if(!m_IsNeedShowAllx2 && m_PrewinJPIndex == -1)
			{
				DOVirtual.DelayedCall(0.5f, AfterCheckEnd).SetId(c_MainProcessKey);
			}
			else
			{
				if (m_PrewinJPIndex > -1 && !m_IsFeatureSymStopOnTargetBlockThisRound)
				{
					ShowFlyCollectJackpot();
				}
			}
		}

		private void ShowFlyCollectJackpot()
		{
			Debug.Log($"[SLOT][FeatureGame] ShowFlyCollectJackpot() <m_PrewinJPIndex = {m_PrewinJPIndex}> " +
				$"&& m_IsPrewinJPEffectFlying = {m_IsPrewinJPEffectFlying}>");

			if (m_PrewinJPIndex > -1 && m_IsPrewinJPEffectFlying == false)
			{
				m_IsPrewinJPEffectFlying = true;

				// Flight time shrinks as the jackpot index rises: index 0 takes 1.5 s and index 3
				// takes 0.6 s.
				float effectFlySecond = ((5 - m_PrewinJPIndex) * 0.30f);
				m_JackpotCollectEffectCtrl.ShowFly(m_CollectText.transform.position,
					m_JPUICtrl.GetTargetJPPos(m_PrewinJPIndex), effectFlySecond,
					OnJPPrepareCollectEffectComplete);
			}
		}
		
		/// <summary>
		/// Step流程的檢查結束點 --- 判斷Feature是否有作用. end == true
		/// </summary>
        private void AfterCheckEnd()
        {
			Debug.Log("[SLOT][FeatureGame] AfterCheckEnd()", Debug.PrintLevel.all);
			// In END, the jackpot check follows, with 0.5 s added when new symbols landed this
			// round. Before END, control returns to show the award, with 1 s added for new
			// symbols.
			switch(m_SGStatus)
			{
				case SlotGameEx.SpecialGameState.END:
					if(m_HaveFeatureSymThisRound)
					{	//last wheel can not see symbols stopped...
						DOVirtual.DelayedCall(0.5f, CheckShowJackpot).SetId(c_MainProcessKey);
					}
					else
					{
						CheckShowJackpot();
					}
					break;
				default:
					if(m_HaveFeatureSymThisRound)
					{
						DOVirtual.DelayedCall(1f, FinishedToShowAward).SetId(c_MainProcessKey);
					}
					else
					{
						FinishedToShowAward();
					}
					break;
			}
        }

		private void ShowAllx2FrameEffect()
		{
			Debug.Log("[SLOT][FeatureGame]ShowAllx2FrameEffect()");
			for(int i = 0; i < 3; i++)
			{
				m_GetX2ChoosedBlocksAry[i].SetTrigger("Allx2");
			}

			PlayAudioWithAllx2BlockEffect();

			// With a jackpot preview, the announcement is scheduled by
			// OnJPPrepareCollectEffectComplete instead, after the collect flight ends.
			if(m_PrewinJPIndex == -1)
			{
				DOVirtual.DelayedCall(2.05f, ShowAllx2Announce).SetId(c_MainProcessKey);
			}
		}

		private void ShowAllx2Announce()
		{
			Debug.Log("[SLOT][FeatureGame]ShowAllx2Announce()");
			StopAudioWithAllx2BlockEffect();

			for(int i = 0; i < 3; i++)
			{
				m_GetX2ChoosedBlocksAry[i].SetTrigger("StopAllx2");
			}

			m_Allx2AnnounceAnimator.gameObject.SetActive(true);

			PlayAudioWithAllx2Announce();
		}

		/// <summary>
		/// 形成龍捲風飛向尚未X2的方塊
		/// </summary>
		private void ShowCycloneMoveToBlocks()
		{
			Debug.Log("[SLOT][FeatureGame]ShowCycloneMoveToBlocks()");
			Transform child = null;
			CanvasGroup childCanvasG;
			for(int i = 0; i < 15; i++)
			{
				// Only blocks not yet x2 get a cyclone. Each cyclone is despawned 0.5 s after its
				// move ends.
				if(m_FeatureBlockAry[i].CheckIsx2) continue;
				child = m_FeatureSymPool.Spawn(m_FlyCyclonePrefabs.transform, m_FlyCycloneRoot.transform);
				childCanvasG = child.GetComponent<CanvasGroup>();

				child.localScale = c_CycloneBigScale;
				child.position = m_Allx2AnnounceAnimator.transform.position;
				childCanvasG.alpha = 1.0f;
				child.DOMove(m_FeatureBlockAry[i].GetX2Position(), m_CycloneMoveDuration).SetUpdate(false).SetId(c_MainProcessKey);
				child.DOScale(c_CycloneSmallScale, m_CycloneMoveDuration).SetId(c_MainProcessKey);
				childCanvasG.DOFade(0.0f, 0.25f).SetDelay(m_CycloneMoveDuration).SetId(c_MainProcessKey);

				m_FeatureSymPool.Despawn(child, m_CycloneMoveDuration + 0.5f);
			}

			// ShowAllx2 fires just before the cyclones arrive, and the end check follows 1.25 s
			// after that.
			float delayTime = m_CycloneMoveDuration  - 0.25f;
			DOVirtual.DelayedCall(delayTime, ShowAllx2).SetId(c_MainProcessKey);
			DOVirtual.DelayedCall(delayTime + 1.25f, AfterCheckEnd).SetId(c_MainProcessKey);

			m_Allx2AnnounceAnimator.SetTrigger("Hide");
		}

		private void ShowAllx2()
		{
			Debug.Log("[SLOT][FeatureGame]ShowAllx2()", Debug.PrintLevel.all);
			bool createFrameEffect = false;
			for(int i = 0; i < 15; i++)
			{
				// For each block whose x2 play returns true, any locked symbol moves to the frame
				// layer.
				createFrameEffect = m_FeatureBlockAry[i].PlayAllx2();
				if(createFrameEffect && m_CurrentLockedFeatureSymAry[i] != null)
				{
					m_CurrentLockedFeatureSymAry[i].ChangeToFrameLayer(m_FrameLayerFeatureRoot.transform);
				}
			}
		}
		/// <summary>
		/// 創造特徵物件 for 輪帶停止鎖定時
		/// </summary>
		/// <param name="WheelIndex">轉輪Index</param>
		/// <param name="SymbolIndex">轉輪上的Symbol Index</param>
		/// <returns>選爆方塊的Index</returns>
		private int CreateLockFeatureSym(int WheelIndex, int SymbolIndex)
		{
			// Spawns a locked symbol at the wheel symbol's position with its score text and a
			// depth taken from the row. It overwrites whatever the block slot held.
			G9798_WheelEx wheel = m_FeatureWheelCtrl.WheelAry[WheelIndex] as G9798_WheelEx;
			Transform child = m_FeatureSymPool.Spawn(m_FeatureSymPrefabas.transform, G9798_FeatureCenter.Instance.FeatureSymRoot.transform);
			child.transform.localScale = G9798_FeatureCenter.Instance.VectorOne;
			child.transform.position = wheel.GetSymbolEx(SymbolIndex).transform.position;

			G9798_FeatureSymCtrl symCtrl = child.GetComponent<G9798_FeatureSymCtrl>();
			symCtrl.SetScore(wheel.GetScoreStr(SymbolIndex));
			symCtrl.SetNormalFont();
			symCtrl.SetDepth(SymbolIndex);
			symCtrl.ChangeToOriginLayer(G9798_FeatureCenter.Instance.FeatureSymRoot.transform);

			// Wheel 2 row 3 gives 2 * 3 + 3 - 1 = 8, the block the locked symbol is stored under.
			int createIndex = GetBlockIndexByPos(WheelIndex, SymbolIndex);

			m_CurrentLockedFeatureSymAry[createIndex] = symCtrl;

			return createIndex;
		}

		/// <summary>
		/// 創造最後表演X2 Effect
		/// </summary>
		/// <param name="Pos">出現位置</param>
		private void CreateFinalFeatureX2Effect(Vector3 Pos)
		{
			Transform effect = m_FeatureSymPool.Spawn(m_FeatureFinalX2EffectPrefabs.transform, m_CollectEffectRoot.transform);
			effect.transform.localScale = G9798_FeatureCenter.Instance.VectorOne;
			effect.transform.position = Pos;
			// The pool despawns the effect by itself after 1.25 s.
			m_FeatureSymPool.Despawn(effect, 1.25f);
		}

		/// <summary>
		/// 清空之前選擇的方塊Index
		/// </summary>
		private void ResetChoosedBlockAry()
		{
			// The array is created on first use and refilled in place afterwards, keeping the
			// three-slot size that ChooseOneBlock writes into.
			if(m_ChoosedBlockAry == null) m_ChoosedBlockAry = new int[]{-1, -1, -1};
			else
			{
				m_ChoosedBlockAry[0] = -1;
				m_ChoosedBlockAry[1] = -1;
				m_ChoosedBlockAry[2] = -1;
			}
		}

		/// <summary>
		/// 特徵物件，設定Depth
		/// </summary>
		/// <param name="BlockIndex"></param>
		private void SetFeatureSymLayerAndDepth(int BlockIndex)
		{
			// The block's x2 state decides the layer: frame layer when x2, the symbol root
			// otherwise.
			G9798_FeatureSymCtrl temp = m_CurrentLockedFeatureSymAry[BlockIndex];

			if(m_FeatureBlockAry[BlockIndex].CheckIsx2)
			{
				temp.ChangeToFrameLayer(m_FrameLayerFeatureRoot.transform);
			}
			else
			{
				temp.ChangeToOriginLayer(G9798_FeatureCenter.Instance.FeatureSymRoot.transform);
			}

		}

		/// <summary>
		/// 由BlockIndex得到Wheel Index.
		/// </summary>
		/// <param name="BlockIndex"></param>
		/// <returns></returns>
		private int GetBlockWheelIndexByBlockIndex(int BlockIndex)
		{
			// This and the next helper invert GetBlockIndexByPos: block 8 gives wheel 8 / 3 = 2
			// and row 8 % 3 + 1 = 3.
			return BlockIndex / 3;
		}
		/// <summary>
		/// 由BlockIndex得到Symbol Index.
		/// </summary>
		/// <param name="BlockIndex"></param>
		/// <returns></returns>
		private int GetBlockSymbolIndexByBlockIndex(int BlockIndex)
		{
			return (BlockIndex % 3) + 1;
		}

		/// <summary>
		/// 由WheelIndex/symbolIndex得到BlockIndex.
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <param name="SymbolIndex"></param>
		/// <returns></returns>
		private int GetBlockIndexByPos(int WheelIndex, int SymbolIndex)
		{
			return WheelIndex * 3 + SymbolIndex - 1;
		}

		/// <summary>
		/// 增加已鎖定的股票流星數
		/// </summary>
		/// <param name="FeatureSymAmount"></param>
		private void AddCollectPoints(int FeatureSymAmount)
		{
			m_CollectCount += (short)FeatureSymAmount;

			m_CollectText.text = m_CollectCount.ToString();

			if(FeatureSymAmount > 0)
			{
				// The scale snaps to 1.3, then eases to 0.75 over 0.3 s for a pop. A zero amount
				// only refreshes the text.
				m_CollectText.transform.DOScale(1.3f, 0.0f).SetUpdate(false).SetId(c_MainProcessKey);
				m_CollectText.transform.DOScale(0.75f, 0.3f).SetUpdate(false).SetId(c_MainProcessKey);
			}
		}

		/// <summary>
		/// 隱藏Feature的Respin關閉提示
		/// </summary>
		private void HideRespinReturnEffect()
		{
			m_RespinLReturnEffect.SetActive(false);
			m_RespinRReturnEffect.SetActive(false);
		}
		
		/// <summary>
		/// 在此輪檢查有沒有JP要顯示預告
		/// </summary>
		private void CheckNeedShowPrewinJPEffectThisRound()
		{
			m_PrewinJPIndex = -1;
			if(m_HaveFeatureSymThisRound)
			{
				CheckJpCollectPoints();
			}
		}

		/// <summary>
		/// 檢查有沒有JP需要顯示預告
		/// </summary>
		private void CheckJpCollectPoints()
		{
			if(m_JPPointsAry == null)
			{
				m_PrewinJPIndex = -1;
				return;
			}

			m_PrewinJPIndex = -1;

			int i = 0;
			// The first of the four indexes whose threshold is met wins. With thresholds [50, 30,
			// 20, 10] and 25 collected, index 2 is chosen.
			for(i = 0; i < 4; i++)
			{
				if(m_CollectCount >= m_JPPointsAry[i])
				{
					m_PrewinJPIndex = i;
					m_IsPrewinJPEffectFlying = false;
					break;
				}
			}
		}

		/// <summary>
		/// 顯示JP預告效果
		/// </summary>
		private void ShowPrewinJPEffect()
		{
			if(m_PrewinJPIndex > -1)
			{
				m_JPUICtrl.PlayJPPrewin(m_PrewinJPIndex);
			}
		}

		/// <summary>
		/// 檢查Jackpot顯示
		/// </summary>
		private void CheckShowJackpot()
		{
			// The feature music fades out before either the jackpot or the payout starts.
			StopBGM();
			m_AwardCtrl.Reset();
			
			if(m_JPIndex > -1)
			{
				SlotAudioManager.Instance.PlayOnce("bingo_alarm");
				G9798_FeatureCenter.Instance.InGameJPExtraCtrl.ShowGetJackpot(m_JPIndex, m_JPAward);

				// The jackpot sequence runs on its own tween id: UI play at 1.2 s, board at a
				// further 1.5 s, and payout after the board hides.
				DOVirtual.DelayedCall(1.2f, PlayJackpotShow).SetId(c_JPProcessKey);
			}
			else
			{
				ShowFinalScore();
			}
		}

		private void PlayJackpotShow()
		{
			m_JPUICtrl.PlayJP(m_JPIndex);
			DOVirtual.DelayedCall(1.5f, ShowJPBoard).SetId(c_JPProcessKey);
		}

		private void ShowJPBoard()
		{
			m_JPBoard.ShowBoard(m_JPIndex, m_JPAward, OnJPBoardHideStart, OnJPBoardHideComplete);
		}

		private void AfterHideJPBoard()
		{
			ShowFinalScore();
		}

		private void ShowFinalScore()
		{
			StartCoroutine(DoPlayScoreFlyToDownBar());
		}
		/// <summary>
		/// 分數飛到DownBar的表演
		/// </summary>
		/// <returns></returns>
		private IEnumerator DoPlayScoreFlyToDownBar()
		{
			// The waits are cached across features, so they keep the durations read on first use.
			if(m_WaitForFlyTextMoveEnd == null)
				m_WaitForFlyTextMoveEnd = new WaitForSeconds(m_FlyTextMoveToDownBarDuration);

			if(m_WaitForDelayPlayX2Time == null)
				m_WaitForDelayPlayX2Time = new WaitForSeconds(0.4f);

			if(m_WaitForx2Disappear == null)
				m_WaitForx2Disappear = new WaitForSeconds(0.5f);

			if(m_WaitForDelayShowNewScoreTime == null)
				m_WaitForDelayShowNewScoreTime = new WaitForSeconds(0.8f);

			short i = 0;
			long newScore = 0;

			//for sort fyText
			List<short> flyTextSortIDList = new List<short>(15);
			List<short> flyTextNoX2List = new List<short>();
			List<short> flyTextHaveX2List = new List<short>();

			bool isNeedPlayNewScore = false;
			//出現分數改變和X2解鎖表演
			for(i =0; i< 15; i++)
			{
				newScore = m_FinalFeatureSymScoreList[i];
				if(newScore > 0 && m_CurrentLockedFeatureSymAry[i] != null)
				{
					isNeedPlayNewScore = true;
					m_FeatureBlockAry[i].PlayScoreX2Effect();
				}
			}

			for(i=0; i< 3; i++)
			{
				if(m_GetX2ChoosedBlocksAry[i].gameObject.activeInHierarchy)
				{
					m_GetX2ChoosedBlocksAry[i].SetTrigger("End");
				}
			}
			if(isNeedPlayNewScore)
			{
				PlayAudioWithX2Result();
			}
			yield return m_WaitForx2Disappear;

			//更換最後所有分數
			if(isNeedPlayNewScore)
			{
				// Only x2 blocks get the new score text and a burst. Non-x2 blocks keep the text
				// they show but still fly.
				yield return m_WaitForDelayPlayX2Time;
				for(i =0; i< 15; i++)
				{
					newScore = m_FinalFeatureSymScoreList[i];
					if(newScore > 0 && m_CurrentLockedFeatureSymAry[i] != null)
					{
						if(m_FeatureBlockAry[i].CheckIsx2)
						{
							m_CurrentLockedFeatureSymAry[i].SetScore(G9798_FeatureCenter.Instance.ChangeScoreToStr(newScore));
							m_CurrentLockedFeatureSymAry[i].ScaleScoreText();
							CreateFinalFeatureX2Effect(m_CurrentLockedFeatureSymAry[i].transform.position);
							flyTextHaveX2List.Add(i);
						}
						else
						{
							flyTextNoX2List.Add(i);
						}
					}
				}
			}

			yield return m_WaitForDelayShowNewScoreTime;
			// Non-x2 blocks fly first, then x2 blocks, each group in ascending block order. For
			// example, x2 on block 4 and plain blocks 1 and 9 give the order 1, 9, 4.
			for(i=0; i<flyTextNoX2List.Count; i++)
			{
				flyTextSortIDList.Add(flyTextNoX2List[i]);
			}
			for(i=0; i<flyTextHaveX2List.Count; i++)
			{
				flyTextSortIDList.Add(flyTextHaveX2List[i]);
			}

			int flyIndex = -1;
			//產生往下飛(計分)的GameObject
			for(i =0; i< 15; i++)
			{
				// Each flight waits m_FlyTextMoveToDownBarDuration, so five scores take about 4 s
				// at 0.8 s each.
				if(i >= flyTextSortIDList.Count)
				{
					break;
				}
                flyIndex = flyTextSortIDList[i];
                newScore = m_FinalFeatureSymScoreList[flyIndex];
                if (newScore > 0 && m_CurrentLockedFeatureSymAry[flyIndex] != null)
                {
                    Transform textChild = m_FeatureSymPool.Spawn(m_FlyTextPrefabas.transform, m_FlyTextRoot.transform);
                    textChild.transform.localScale = G9798_FeatureCenter.Instance.VectorOne;
                    textChild.transform.position = m_CurrentLockedFeatureSymAry[flyIndex].transform.position;
                    Text flyText = textChild.GetComponentInChildren<Text>();
                    flyText.text = m_CurrentLockedFeatureSymAry[flyIndex].GetSocre();
                    flyText.font = m_CurrentLockedFeatureSymAry[flyIndex].GetFont();
                    flyText.transform.localScale = G9798_FeatureCenter.Instance.GetTextNewScale(flyText.text);
                    textChild.transform.DOMove(SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3, m_FlyTextMoveToDownBarDuration).SetUpdate(false).SetEase(Ease.InCirc).SetId(c_MainProcessKey);
                    PlayAudioWithScoreFlying();

                    // The score text is blanked as it leaves so it is not shown twice.
                    m_CurrentLockedFeatureSymAry[flyIndex].SetScore(string.Empty);

                    yield return m_WaitForFlyTextMoveEnd;

                    m_FeatureSymPool.Despawn(textChild);
                    Transform effectChild = m_FeatureSymPool.Spawn(m_CollectEffectPrefabs.transform, m_CollectEffectRoot.transform);
                    effectChild.transform.localScale = G9798_FeatureCenter.Instance.VectorOne;
                    effectChild.transform.position = SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3;
                    PlayAudioWithScoreFlyingEnd();

                    m_FeatureSymPool.Despawn(effectChild, 1.25f);

                    // Each landed score adds to the total, and the counter animates to the new
                    // sum.
                    m_TotalWinValue += newScore;
                    SlotGDK.Instance.Event_ShowWinAnimCount(m_TotalWinValue, 0.25f);
                }
			}

			m_FinalFeatureSymScoreList = null;

			// Only Big or higher wins get the award controller before control returns.
			if(m_FeatureWinType >= SlotGameEx.WinType.Big)
			{
				m_AwardCtrl.Init(m_TotalWinValue, m_TotalWinValue, m_FeatureWinType, null, null, 2.0f );
			}

			flyTextSortIDList.Clear(); 
			flyTextSortIDList = null;
			flyTextHaveX2List.Clear();
			flyTextHaveX2List = null;
			flyTextNoX2List.Clear();
			flyTextNoX2List = null;


			FinishedToShowAward();
		}

		private void ShowMainGameScenery()
		{
			G9798_FeatureCenter.Instance.CheckFeatureGameTime = false;

			int wheelIndex = -1;
			int symIndex = -1;
			G9798_WheelEx targetWheel = null;
			// Each locked block is written back onto its wheel row as a feature symbol before
			// every pooled object is despawned.
			for(int i=0; i<15; i++)
			{
				if(m_CurrentLockedFeatureSymAry[i] != null)
				{
					wheelIndex = GetBlockWheelIndexByBlockIndex(i);
					symIndex = GetBlockSymbolIndexByBlockIndex(i);
					targetWheel = m_FeatureWheelCtrl.WheelAry[wheelIndex] as G9798_WheelEx;
					targetWheel.ChangeTargetSymbolToFeatureSym(symIndex, string.Empty);
					
					m_CurrentLockedFeatureSymAry[i] = null;
				}
			}
			HideAllBlocks();
			m_FeatureSymPool.DespawnAll();

			// Exit chain: fade out, then FadeOutFeatureSceneryEnd, then after 0.5 s
			// ShowMainGameFeature, which calls End when the main game's feature show finishes.
			FadeOutFeature();
		}

		private void FadeOutFeatureSceneryEnd()
		{
			m_FeatureWheelCtrl.gameObject.SetActive(false);
			DOVirtual.DelayedCall(0.5f,ShowMainGameFeature).SetId(c_MainProcessKey);
		}

    	private void ShowMainGameFeature()
    	{
			for(int i=0; i<5; i++)
			{
				for(int j=1; j<4; j++)
				{
				G9798_FeatureCenter.Instance.CallSetSymbolShowInfo(i, j);
				}
			}

			// Passes the second-feature list from key "200". End is its completion callback.
			G9798_FeatureCenter.Instance.MGFeatureRemote.ShowFeature(m_SecFeatureList, End);
    	}
		
		/// <summary>
		/// 特殊遊戲正常結束
		/// </summary>
		private void End()
       	{
			// Runs only when there is a line win or a free-game map. Otherwise the feature just
			// releases its arrays and finishes.
			if((int)m_LineWinType != 0 || m_FGJson != null)
			{
				List<SlotGameEx.WheelBlockResultArgs> wheelResults = new List<SlotGameEx.WheelBlockResultArgs>();
				SlotGameEx.WheelBlockResultArgs swap = new SlotGameEx.WheelBlockResultArgs();
				SlotGameEx.GameStatusArgs gameStatusArgs = new SlotGameEx.GameStatusArgs();

				if(m_FGJson != null)
				{
					gameStatusArgs.SGState = SlotGameEx.SpecialGameState.INIT;
					gameStatusArgs.SpecialGameID = 0;
					gameStatusArgs.SpecialGameJsonData = new JSON();

					swap.ScatterAry = new List<short[]>();

					// Each free-game wheel array becomes scatter data. Cells equal to 1 also
					// refresh the matching main-game symbol.
					int fieldCount = m_FGJson.fields.Count;
					for(int i = 0; i < fieldCount; i++)
					{
						string s = "" + i;
						if(m_FGJson.fields.ContainsKey(s))
						{
							short[] iconAry = m_FGJson.ToArray<short>(s);
							swap.ScatterAry.Add(iconAry);

							for(int j=0; j<iconAry.Length; j++)
							{
								if(iconAry[j] == 1)
								{
									G9798_FeatureCenter.Instance.CallSetSymbolShowInfo(i, j);
								}
							}
						}
					}
					// The special-game request is set to INIT with ID 0, so the award controller
					// below receives a pending free game.
					MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(gameStatusArgs);
				}

				if((int)m_LineWinType != 0)
				{
					swap.BingoArgsList = new List<SlotGameEx.BingoArgs>();
					int bingoPosLenth = m_BingoPosAry.Length;
					for(int i = 0; i < bingoPosLenth; i++)
					{
						SlotGameEx.BingoArgs temp = new SlotGameEx.BingoArgs(m_BingoPosAry[i]);
						swap.BingoArgsList.Add(temp);
					}
				}

				wheelResults.Add(swap);

				// Hands this win and the final total to the main game's award controller, then
				// marks that the award is shown back in the main game.
				MainGameHostEx.MonoRef.GetAwardController.Init(m_ThisWinValue, m_FinalTotalWinVlaue, m_LineWinType, wheelResults, gameStatusArgs, 2.0f);
				MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToShowAward();
			}

			SetArrayRelease();
			FinishSpecialGame();
        }
		#endregion

		#region Avatar methods
		private void FadeInFeatureWhenOpening()
		{
			m_FeatureBGAnimator.gameObject.SetActive(true);

			DOVirtual.DelayedCall(0.2f, PlayAudioWithTunderAppear).SetId(c_MainProcessKey);

			// The main game scenery hides only after the foreground has faded in over 0.25 s.
			m_FeatureForeground.DOFade(1.0f, 0.25f).SetId(c_MainProcessKey).OnComplete(G9798_FeatureCenter.Instance.CallHideMainGameScenery);

			m_FeatureWheelCtrl.gameObject.SetActive(true);
			m_FeatureWheelCanvasGroup.alpha = 1.0f;
			m_FeatureWheelBG.alpha = 1.0f;
			SetAllSymbolDark();
		}

		/// <summary>
		/// Same end state as the fade-in, set at once: the background starts in its "Loop" state
		/// and the main game hides without waiting.
		/// </summary>
		private void ShowFeatureImmediately()
		{
			m_FeatureBGAnimator.gameObject.SetActive(true);

			DOVirtual.DelayedCall(0.2f, PlayAudioWithTunderAppear).SetId(c_MainProcessKey);

			m_FeatureBGAnimator.Play("Loop", 0, 0);

			m_FeatureWheelBG.alpha = 1.0f;
			m_FeatureForeground.alpha = 1.0f;
			m_RespinGroup.gameObject.SetActive(true);
			m_FeatureWheelCtrl.gameObject.SetActive(true);
			m_FeatureWheelCanvasGroup.alpha = 1.0f;
			SetAllSymbolDark();

			G9798_FeatureCenter.Instance.CallHideMainGameScenery();
		}

    	private void FadeOutFeature()
    	{
			G9798_FeatureCenter.Instance.CallShowMainGameScenery();
			m_FeatureBGAnimator.SetTrigger("Hide");

			m_FeatureWheelBG.DOFade(0.0f, 0.5f).SetId(c_MainProcessKey);
			m_FeatureForeground.DOFade(0.0f, 0.5f).SetId(c_MainProcessKey);

			m_RespinGroup.gameObject.SetActive(false);

			// The wheel object is deactivated only after its group finishes fading over 0.5 s.
			m_FeatureWheelCanvasGroup.DOFade(0.0f, 0.5f).SetId(c_MainProcessKey).OnComplete(FadeOutFeatureSceneryEnd);
   		}

		private void HideFeatureScenery()
		{
			m_FeatureBGAnimator.gameObject.SetActive(false);
			m_FeatureForeground.alpha = 0.0f;
			m_FeatureWheelBG.alpha = 0.0f;
			m_RespinGroup.gameObject.SetActive(false);
			m_FeatureWheelCtrl.gameObject.SetActive(false);
		}

		private void SetRespinTimes()
		{
			m_RespinLText.text = m_CurrentSpinTimes.ToString();
			m_RespinRText.text = m_RespinLText.text;
		}

		private void ShowBlocksAndSymbolDarker()
		{
			int canChooseIndex = 0;
			int canChooseBlocks = 0;
			// Sorting lets one pass match the choosable indexes in order. Every block that does
			// not match is locked and counts one collect point; with 9 choosable, 6 are locked. A
			// duplicate index stalls the match, so later blocks lock.
			Array.Sort(m_CanChooseBlockAry);
			canChooseBlocks = m_CanChooseBlockAry.Length;
			for(int i = 0; i < 15; i++)
			{
				m_FeatureBlockAry[i].Show();
				if(canChooseIndex < canChooseBlocks && m_CanChooseBlockAry[canChooseIndex] == i)
				{
					canChooseIndex++;
					m_FeatureBlockAry[i].PlayWaitingSelect();
				}
				else
				{
					m_FeatureBlockAry[i].PlayLock();
					m_CollectCount++;
				}
			}
			// A zero amount refreshes the counter text without the pop.
			AddCollectPoints(0);
			m_CanChooseBlockAry = null;
		}

		private void SetAllSymbolDark()
		{
			for(int i=0; i<5; i++)
			{
				G9798_WheelEx wheel = m_FeatureWheelCtrl.WheelAry[i] as G9798_WheelEx;
				wheel.AllSymbolChangeToDark();
			}
		}

		private void HideAllBlocks()
		{
			for(int i = 0; i < 15; i++)
			{
				m_FeatureBlockAry[i].Hide();
			}

			for(int i=0; i<3; i++)
			{
				m_GetX2ChoosedBlocksAry[i].gameObject.SetActive(false);
			}
		}

		private void HideUnchoosedBlocks()
		{
			// Sorting lets one pass skip the chosen blocks; after the last match the cursor is -1
			// and every remaining block fades out. The sort also fixes each chosen block's frame
			// slot for GetFeatureSymOnTargetBlock.
			Array.Sort(m_ChoosedBlockAry);
			int blockIndex = 0;
			for(int i = 0; i < 15; i++)
			{
				if( blockIndex > -1 && i == m_ChoosedBlockAry[blockIndex])
				{
					blockIndex++;
					if(blockIndex >= m_ChoosedBlockAry.Length)
					{
						blockIndex = -1;
					}
				}
				else
				{
					m_FeatureBlockAry[i].FadeOutToHide();
				}
			}
		}
		#endregion

		#region Call methods
		//anim event
		public void AnimCallFeatureAnnounceHideComplete()
		{
			m_FeatureAnnounceAnimator.gameObject.SetActive(false);

			m_JPUICtrl.Hide();
			m_TipCtrl.Show();

			PlayAudioWithSelectMessageAppear();
		}

		public void AllCallSpecialFrameAppearComplete(int FrameIndex)
		{
			Debug.Log("[SLOT][FeatureGame] AllCallSpecialFrameAppearComplete(" + FrameIndex + ")");
			// Reverses the sibling order: frame 0 takes slot 2 and frame 2 takes slot 0.
			m_GetX2ChoosedBlocksAry[FrameIndex].transform.SetSiblingIndex(2 - FrameIndex);

			m_SpecialBlockOpenCount++;
			if(m_IsNeedShowAllx2 && m_SpecialBlockOpenCount >= 3)
			{
				ShowAllx2FrameEffect();
			}

			// Also called on each frame appearance, so a jackpot preview delayed by a target-block
			// hit starts here; the flying flag stops repeats.
			ShowFlyCollectJackpot();
		}

		public void AnimCallAllx2AnnounceAppearComplete()
		{
			ShowCycloneMoveToBlocks();
		}

		private void OnSingleWheelStopped(int CtrlIndex, int WheelIndex, UGUI_SymbolEx[] SymbolAry)
		{
			FindCurrentFeatureSym(WheelIndex);
		}

		private void OnWheelsAllStopped(int CtrlIndex)
		{
			AfterAllWheelsStopped();
		}

		private void OnTipNeedShowJPUI()
		{
			m_JPUICtrl.Show();
		}

		private void OnTipNeedComplete()
		{
			m_TipCtrl.gameObject.SetActive(false);
			AfeterSecondOpeningComplete();
		}

		/// <summary>
		/// 收JP的特效飛到目標面版上，顯示和JPUI中心閃動
		/// </summary>
		private void OnJPPrepareCollectEffectComplete()
		{
			// During INIT or RECOVERY the flight only lights up and ends here; the round does not
			// advance.
			if(m_SGStatus == SlotGameEx.SpecialGameState.RECOVERY || m_SGStatus == SlotGameEx.SpecialGameState.INIT)
            {
                return;
            }

            m_JPUICtrl.PlayJPPrewin(m_PrewinJPIndex);

			// Without all-x2 the end check follows after 0.5 s; with all-x2 the announcement
			// follows after 2 s.
			if(!m_IsNeedShowAllx2)
			{
            	DOVirtual.DelayedCall(0.5f, AfterCheckEnd).SetId(c_MainProcessKey);
			}
			else
			{//jp收集到並點亮完後.開始播放X2聚龍捲表演
				DOVirtual.DelayedCall(2.00f, ShowAllx2Announce).SetId(c_MainProcessKey);
			}
		}

		private void OnJPBoardHideStart()
		{
		}

		private void OnJPBoardHideComplete()
		{
			m_JPUICtrl.PlayJPExit();

			// The win counter shows the jackpot award, and the payout starts 0.5 s later on the
			// jackpot tween id.
			SlotGDK.Instance.Event_ShowWinAnimCount(m_JPAward, 0.5f);
			G9798_FeatureCenter.Instance.InGameJPExtraCtrl.ShowJackpotWinComplete();
			DOVirtual.DelayedCall(0.5f, AfterHideJPBoard).SetId(c_JPProcessKey);
		}

		private void OnFeatureBlockChangeStyleComplete(int BlockIndex)
		{
			PlayOneBlockChoosedLoopAnim(BlockIndex);
		}

		/// <summary>
		/// 播放某個選到方塊的Loop動畫
		/// </summary>
		private void PlayOneBlockChoosedLoopAnim(int BlockIndex)
		{
			float nowTime = 0.0f;
			// Later picks start their loop at the first chosen block's normalized time, so the
			// loops stay in sync. The first pick starts at 0.
			if(m_ChoosedBlockAry[0] != BlockIndex)
			{
				nowTime = m_FeatureBlockAry[m_ChoosedBlockAry[0]].GetNowLoopNormalizeTime();
			}

			m_FeatureBlockAry[BlockIndex].PlaySelectedState(nowTime);
		}
		#endregion

		#region BackGround Music
		private void PlayBGM()
		{
			// Plays only when no music is held. The static bingo and alarm events lower it until
			// StopBGM unsubscribes them.
			if(m_Music == null)
			{
				m_IsMusicLower = false;
				m_Music = SlotAudioManager.Instance.PlayLoop("featuregame_music");
				AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
				AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
				MainGameHostEx.MonoRef.SetMainGameBGMPause();
			}
		}

		private void StopBGM()
		{
			AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
			AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
			if(SlotAudioManager.Instance != null && m_Music != null)
			{
				// The volume fades to 0.01 over 0.25 s before the track is stopped and the
				// reference cleared, which lets PlayBGM start again later.
				SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () => {
					SlotAudioManager.Instance.Stop(m_Music);
					m_Music = null;
				});
			}
		}

		private void SetBGMLower()
		{
			if(m_Music != null)
			{
				m_IsMusicLower = true;
				m_Music.volume = 0.2f;
			}
		}

		private void OnTweenBGMLower()
		{
			TweenBGMLower();
		}

		public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
		{
			if(m_Music != null)
			{
				m_IsMusicLower = true;
				SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
			}
		}

		public void TweenBGMHigher(float TweenTime = 0.5f)
		{
			// Only a lowered track is raised back to full volume over the tween time.
			if(m_Music != null && m_IsMusicLower)
			{
				m_IsMusicLower = false;
				SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, TweenTime);
			}
		}
		#endregion

		#region SFX

		private void PlayAudioWithTunderAppear()
		{
			// Each sound method plays one named clip. The loop methods keep the AudioSource so it
			// can be stopped later.
			SlotAudioManager.Instance.PlayOnce("97_feature_thunder", null, true);
		}

		private void PlayAudioWithAnnounceBoard()
		{
			SlotAudioManager.Instance.PlayOnce("97_wavein", null, true);
		}

		private void PlayAudioWithSelectMessageAppear()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_declarein", null, true);
		}

		private void PlayAudioWithSelectMessageDisappear()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_declareout", null, true);
		}

		private void PlayAudioWithRespinAppear()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_respintimes", null, true);
		}

		private void PlayAudioWithChooseBlock()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_choose", null, true);
		}

		private void PlayAudioWithGetNoramlFeature()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_get", null, true);
		}

		private void PlayAudioWithGetX2()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_x2get", null, true);
		}

		private void PlayAudioWithAllx2BlockEffect()
		{
			m_ShowAllx2LoopAudio = SlotAudioManager.Instance.PlayLoop("97_feature_x2loop");
		}

		private void StopAudioWithAllx2BlockEffect()
		{
			if(m_ShowAllx2LoopAudio != null)
			{
				SlotAudioManager.Instance.Stop(m_ShowAllx2LoopAudio);
			}
			m_ShowAllx2LoopAudio = null;
		}

		private void PlayAudioWithAllx2Announce()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_tornadoin", null, true);
		}

		private void PlayAudioWithX2Result()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_x2hit", null, true);
		}
		
		private void PlayAudioWithScoreFlying()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_x2win", null, true);
		}

		private void PlayAudioWithScoreFlyingEnd()
		{
			SlotAudioManager.Instance.PlayOnce("97_feature_x2win2", null, true);
		}
		#endregion
	}
}
