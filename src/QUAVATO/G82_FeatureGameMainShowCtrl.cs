/*
 * Drives the feature-game effects over a reel grid of five wheels by three rows, kept in three
 * fifteen-slot arrays (scatter, green, gold) indexed wheel*3+row. Enter locks the visible
 * scatters, or Recovery rebuilds all three arrays from saved data. SetFlyFeatureSymbols queues new
 * green and gold targets, and CheckPlayAllFeatureSymbolShow plays them one at a time: each target
 * collects the values of the existing effects through pooled fly effects, then is written into its
 * grid slot. ShowFinal flies every value into the total text, and Exit writes the values back onto
 * the reel symbols and despawns everything. Init must run first, since it stores the wheel
 * controller and builds the wait the fly coroutine uses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
	public class G82_FeatureGameMainShowCtrl : MonoBehaviour
	{
		/// <summary>
		/// Raised by ShowAllComplete once both target queues are empty.
		/// </summary>
		public System.Action Event_FlyShowFinished;
		/// <summary>
		/// Raised at the end of DoShowFinal, after the last text is sent and one more text delay
		/// has passed.
		/// </summary>
		public System.Action Event_MoveTextShowFinished;
		private UGUI_WheelBlockControllerEx m_WheelCtrl;

		/// <summary>
		/// Every effect, fly object and text is spawned from this pool and returned to it; Exit and
		/// OnDestroy despawn all of it at once.
		/// </summary>
		[SerializeField] private SpawnPool m_Pool = null;

		[SerializeField] private GameObject m_ScatterEffectPrefabs = null;
		[SerializeField] private GameObject m_GreenSymbolEffectPrefabs = null;
		[SerializeField] private GameObject m_GoldSymbolEffectPrefabs = null;
		[SerializeField] private GameObject m_FlyEffectPrefabs = null;

		[Header("Fly Text")]
		[SerializeField] private Text m_ShowValueText = null;
		[SerializeField] private Transform m_FlyTextRoot = null;
		[SerializeField] private GameObject m_FlyTextPrefabs = null;
		[SerializeField] private GameObject m_FlyTextEndPrefabs = null;

		/// <summary>
		/// Each array holds 15 slots at index wheel*3+row, so wheel 2, row 1 is slot 7. A null slot
		/// means no effect of that kind on that cell.
		/// </summary>
		private G82_FeatureEffectCtrl[] m_ScatterDataAry;
		private G82_FeatureEffectCtrl[] m_GreenSymbolDataAry;
		private G82_FeatureEffectCtrl[] m_GoldSymlbolDataAry;

		/// <summary>
		/// Loop cursors shared across methods. CreateFeatureEffect reads them to stamp WheelIndex
		/// and VisSymbolIndex, and ParseSingleObject overwrites them, so they must hold the current
		/// cell when those run.
		/// </summary>
		private int m_TempX;
		private int m_TempY;

		private double m_TempValue;

		/// <summary>
		/// Targets waiting to be shown. SetFlyFeatureSymbols fills them and
		/// CheckPlayAllFeatureSymbolShow consumes them front first, playing every green before any
		/// gold.
		/// </summary>
		private DynamicList<G82_FeatureEffectCtrl> m_FlyToGreenSymbolList = new DynamicList<G82_FeatureEffectCtrl>();
		private DynamicList<G82_FeatureEffectCtrl> m_FlyToGoldSymbolList = new DynamicList<G82_FeatureEffectCtrl>();

		/// <summary>
		/// Number of sends still in flight. It rises once per PlaySendStart and falls when the
		/// target's PlayGetEnd callback fires; the fly coroutine waits for it to reach zero.
		/// </summary>
		private int m_FlyEffectCount;

		#region Tween Properties
		/// <summary>
		/// Shared DOTween id, so OnDestroy can kill every fly, text-move and scale tween in one
		/// call.
		/// </summary>
		private const string c_TweenFlyEffectKeyName = "G82_FeatureSymFlyTween";

		[Header("Tween Properties")]
		[Tooltip("Delay多久做下一個Fly動畫")]
		[SerializeField] private float m_DelayNextFlyTime = 0.6f;
		[Tooltip("Delay多久下一個顏色的圈圈作動畫")]
		[SerializeField] private float m_DelayNextFeatureFlyTime = 1f;
		[Tooltip("要隔多久後執行下一個Symbol要獲得獎金的動畫")]
		[SerializeField] private float m_DelayNextGetAwardSymbolShowDuration = 1f;
		[SerializeField] private float m_FlySpeed = 0.4f;
		[SerializeField] private float m_FlyTextSpeed = 0.6f;
		#endregion

		/// <summary>
		/// These waits are built lazily on first use, so changing the serialized delays after that
		/// has no effect on them.
		/// </summary>
		private WaitForSeconds m_WaitForDelayToNextSendSymbolPlay;
		private WaitForSeconds m_WaitForDelayToNextOtherSymbolPlay;
		private WaitUntil m_WaitForAllFlyComplete;
		private WaitForSeconds m_WaitForNextGetSymbolPlayMoreSeconds;
		private WaitForSeconds m_WaitForEndEffectFinished = new WaitForSeconds(1.2f);
		private WaitForSeconds m_WaitForGrandShowNextSymbolPlay;

		private float m_AudioLevel;
		/// <summary>
		/// Text scale captured in Init. Each arriving value grows it by that text's AddScale step,
		/// and it then tweens back to this scale.
		/// </summary>
		private Vector3 m_OriginFuxingPrizeTextScale;
		private Vector3 m_NowFuxingPrizeTextScale;
		private double m_FuxingPrizeTotalValue;

		/// <summary>
		/// The target currently collecting values. OnPlaySendStartComplete adds to its award and
		/// OnPlayFlyEffectOnTarget plays its receive animation.
		/// </summary>
		private G82_FeatureEffectCtrl m_NowShowTarget;

		private void OnDestroy()
		{
			// Coroutines stop first so none resumes into the lists and arrays cleared below.
			StopAllCoroutines();
			m_FlyToGreenSymbolList.Clear();
			m_FlyToGoldSymbolList.Clear();
			m_FlyToGoldSymbolList = null;
			m_FlyToGreenSymbolList = null;
			m_ScatterDataAry = null;
			m_GreenSymbolDataAry = null;
			m_GoldSymlbolDataAry = null;

			DOTween.Kill(c_TweenFlyEffectKeyName);
			m_Pool.DespawnAll();
		}

		public void Init(UGUI_WheelBlockControllerEx WheelCtrl)
		{
			// Recreates the lists when OnDestroy has nulled them.
			if (m_FlyToGreenSymbolList == null)
			{
				m_FlyToGreenSymbolList = new DynamicList<G82_FeatureEffectCtrl>();
			}

			if (m_FlyToGoldSymbolList == null)
			{
				m_FlyToGoldSymbolList = new DynamicList<G82_FeatureEffectCtrl>();
			}
			m_WheelCtrl = WheelCtrl;
			// The predicate reads the field on every check, so this one instance serves every fly
			// round.
			m_WaitForAllFlyComplete = new WaitUntil(() => { return m_FlyEffectCount <= 0; });
			m_OriginFuxingPrizeTextScale = m_ShowValueText.transform.localScale;
		}

		/// <summary>
		/// Rebuilds the three grids from saved reels. RecoveryReelDataList[wheel][row] gives the
		/// symbol id and RecoveryDataList gives that cell's award. Id 2 spawns a scatter effect, 5
		/// a green one and 6 a gold one; any other id leaves the cell empty.
		/// </summary>
		public void Recovery(List<int[]> RecoveryReelDataList, List<double[]> RecoveryDataList)
		{
			m_FuxingPrizeTotalValue = 0;
			m_ScatterDataAry = new G82_FeatureEffectCtrl[15];
			m_GreenSymbolDataAry = new G82_FeatureEffectCtrl[15];
			m_GoldSymlbolDataAry = new G82_FeatureEffectCtrl[15];
			UGUI_SymbolEx sym = null;
			for (m_TempX = 0; m_TempX < m_WheelCtrl.WheelAmount; m_TempX++)
			{
				// GetSymbolByIndex is called with row+1, while the visible-sorted lookups
				// elsewhere take the row unchanged.
				for (m_TempY = 0; m_TempY < 3; m_TempY++)
				{
					int symId = RecoveryReelDataList[m_TempX][m_TempY];
					if (symId > 0)
					{
						sym = m_WheelCtrl.GetSymbolByIndex(m_TempX, m_TempY + 1);
						G82_FeatureEffectCtrl effectCtrl = null;
						if (symId == 2)
						{
							// m_TempX and m_TempY hold the current cell here, which
							// CreateFeatureEffect relies on to stamp the effect's position.
							effectCtrl = CreateFeatureEffect(m_ScatterEffectPrefabs, sym.transform.GetSiblingIndex(), sym.transform.position, RecoveryDataList[m_TempX][m_TempY]);
							m_ScatterDataAry[m_TempX * 3 + m_TempY] = effectCtrl;
						}
						else if (symId == 5)
						{
							effectCtrl = CreateFeatureEffect(m_GreenSymbolEffectPrefabs, sym.transform.GetSiblingIndex(), sym.transform.position, RecoveryDataList[m_TempX][m_TempY]);
							m_GreenSymbolDataAry[m_TempX * 3 + m_TempY] = effectCtrl;
						}
						else if (symId == 6)
						{
							effectCtrl = CreateFeatureEffect(m_GoldSymbolEffectPrefabs, sym.transform.GetSiblingIndex(), sym.transform.position, RecoveryDataList[m_TempX][m_TempY]);
							m_GoldSymlbolDataAry[m_TempX * 3 + m_TempY] = effectCtrl;
						}
					}
				}
			}
		}

		/// <summary>
		/// 進入遊戲時動畫
		/// </summary>
		public int[] Enter()
		{
			// Clears the green and gold grids and the running total so nothing carries over from
			// an earlier round; SetScatterLock rebuilds the scatter grid.
			m_NowShowTarget = null;
			m_FlyToGreenSymbolList.Clear();
			m_FlyToGoldSymbolList.Clear();
			m_GreenSymbolDataAry = new G82_FeatureEffectCtrl[15];
			m_GoldSymlbolDataAry = new G82_FeatureEffectCtrl[15];
			m_FuxingPrizeTotalValue = 0;
			return SetScatterLock();
		}

		/// <summary>
		/// 離開Feature動畫
		/// </summary>
		public void Exit()
		{
			// For each cell, scatter wins over green and green over gold when choosing the symbol
			// to change to; a cell with no effect keeps its symbol.
			for (m_TempX = 0; m_TempX < m_WheelCtrl.WheelAmount; m_TempX++)
			{
				for (m_TempY = 0; m_TempY < 3; m_TempY++)
				{
					G82_SymbolEx sym = m_WheelCtrl.GetSymbolByVisibleSortedIndex(m_TempX, m_TempY) as G82_SymbolEx;
					G82_FeatureEffectCtrl effectCtrl = null;
					SlotGameEx.SymbolInfomation info = null;
					if (m_ScatterDataAry[m_TempX * 3 + m_TempY] != null)
					{
						effectCtrl = m_ScatterDataAry[m_TempX * 3 + m_TempY];
						info = m_WheelCtrl.GetSymbolInfo((int)G82_GameInfomation.FruitParty_SymType.Scatter);
					}
					else if (m_GreenSymbolDataAry[m_TempX * 3 + m_TempY] != null)
					{
						effectCtrl = m_GreenSymbolDataAry[m_TempX * 3 + m_TempY];
						info = m_WheelCtrl.GetSymbolInfo((int)G82_GameInfomation.FruitParty_SymType.FGGreenOpen);
					}
					else if (m_GoldSymlbolDataAry[m_TempX * 3 + m_TempY] != null)
					{
						effectCtrl = m_GoldSymlbolDataAry[m_TempX * 3 + m_TempY];
						info = m_WheelCtrl.GetSymbolInfo((int)G82_GameInfomation.FruitParty_SymType.FGGoldOpen);
					}

					if (info != null)
					{
						// Moves the effect's accumulated award onto the reel symbol before the
						// effects are despawned below.
						sym.ChangeSymbol(effectCtrl.AwardValue, info);
					}
				}
			}

			m_Pool.DespawnAll();
			// The arrays are null after this, so Enter or Recovery must run before any other show.
			m_GreenSymbolDataAry = null;
			m_GoldSymlbolDataAry = null;
			m_ScatterDataAry = null;
		}

		/// <summary>
		/// 設置新滾輪時原來有的Feature Items
		/// </summary>
		public int[] SetFlyFeatureSymbols(JSON[] GreenDataAry, JSON[] GoldDataAry)
		{
			// Returns how many new targets land on each wheel. For example, greens at (0,1) and
			// (0,2) plus a gold at (3,0) give {2,0,0,1,0}. Each JSON's "x" must fall within the
			// five wheels.
			m_FlyToGreenSymbolList.Clear();
			m_FlyToGoldSymbolList.Clear();
			int[] AmountAry = new int[5];
			G82_FeatureEffectCtrl flyEffectData = null;
			int tempCount = GreenDataAry.Length;
			for (int i = 0; i < tempCount; i++)
			{
				JSON tempJson = GreenDataAry[i];
				flyEffectData = ParseSingleObject(tempJson, false);
				m_FlyToGreenSymbolList.Add(flyEffectData);
				AmountAry[flyEffectData.WheelIndex]++;
			}

			tempCount = GoldDataAry.Length;
			for (int i = 0; i < tempCount; i++)
			{
				JSON tempJson = GoldDataAry[i];
				flyEffectData = ParseSingleObject(tempJson, true);
				m_FlyToGoldSymbolList.Add(flyEffectData);
				AmountAry[flyEffectData.WheelIndex]++;
			}

			return AmountAry;
		}

		/// <summary>
		/// 確認還有沒有其他Symbol動畫
		/// </summary>
		public void CheckPlayAllFeatureSymbolShow()
		{
			// Pops one target per call. The fly coroutine calls back here when it finishes, so the
			// queues drain one by one until ShowAllComplete runs.
			if (m_FlyToGreenSymbolList.Count > 0)
			{
				m_NowShowTarget = m_FlyToGreenSymbolList[0];
				m_FlyToGreenSymbolList.RemoveAt(0);
				StartCoroutine(DoPlayAllFeatureSymbolFly(false));
			}
			else if (m_FlyToGoldSymbolList.Count > 0)
			{
				m_NowShowTarget = m_FlyToGoldSymbolList[0];
				m_FlyToGoldSymbolList.RemoveAt(0);
				StartCoroutine(DoPlayAllFeatureSymbolFly(true));
			}
			else
			{
				ShowAllComplete();
			}
		}

		/// <summary>
		/// 表演結束，清空資料後返回
		/// </summary>
		private void ShowAllComplete()
		{
			m_NowShowTarget = null;
			m_FlyToGreenSymbolList.Clear();
			m_FlyToGoldSymbolList.Clear();

			if (Event_FlyShowFinished != null)
			{
				Event_FlyShowFinished();
			}
		}

		/// <summary>
		/// 播放Feature Symbol Fly動畫
		/// </summary>
		private IEnumerator DoPlayAllFeatureSymbolFly(bool IsTargetGoldSymbol)
		{
			// Every scatter first sends its value to the current target. A gold target also
			// receives from each green and then each gold already in the grid, with a longer pause
			// between groups. For example, scatters of 100 and 50 give a green target 150; a later
			// gold target then collects 100 + 50 + 150 = 300.
			if (m_WaitForDelayToNextSendSymbolPlay == null)
			{
				m_WaitForDelayToNextSendSymbolPlay = new WaitForSeconds(m_DelayNextFlyTime);
			}

			if (m_WaitForDelayToNextOtherSymbolPlay == null)
			{
				m_WaitForDelayToNextOtherSymbolPlay = new WaitForSeconds(m_DelayNextFeatureFlyTime);
			}
			for (int i = 0; i < 15; i++)
			{
				if (m_ScatterDataAry[i] != null)
				{
					G82_FeatureEffectCtrl item = m_ScatterDataAry[i];
					// The count is raised before the send starts, so the wait below cannot pass
					// while this send is still running.
					m_FlyEffectCount++;
					item.PlaySendStart((G82_FeatureEffectCtrl TargetItem) => { OnPlaySendStartComplete(TargetItem); });
					yield return m_WaitForDelayToNextSendSymbolPlay;
				}
			}

			if (IsTargetGoldSymbol)
			{
				yield return m_WaitForDelayToNextOtherSymbolPlay;
				for (int i = 0; i < 15; i++)
				{
					if (m_GreenSymbolDataAry[i] != null)
					{
						G82_FeatureEffectCtrl item = m_GreenSymbolDataAry[i];
						m_FlyEffectCount++;
						item.PlaySendStart((G82_FeatureEffectCtrl TargetItem) => { OnPlaySendStartComplete(TargetItem); });
						yield return m_WaitForDelayToNextSendSymbolPlay;
					}
				}

				yield return m_WaitForDelayToNextOtherSymbolPlay;
				for (int i = 0; i < 15; i++)
				{
					if (m_GoldSymlbolDataAry[i] != null)
					{
						G82_FeatureEffectCtrl item = m_GoldSymlbolDataAry[i];
						m_FlyEffectCount++;
						item.PlaySendStart((G82_FeatureEffectCtrl TargetItem) => { OnPlaySendStartComplete(TargetItem); });
						yield return m_WaitForDelayToNextSendSymbolPlay;
					}
				}
			}

			// Resumes only after every receive animation on the target has reported back.
			yield return m_WaitForAllFlyComplete;

			m_NowShowTarget.ResetPlayEndFirstFlag();
			// The target is written into its grid only after collecting, so it never sends to
			// itself; later rounds treat it as a sender.
			m_TempX = m_NowShowTarget.WheelIndex;
			m_TempY = m_NowShowTarget.VisSymbolIndex;
			if (IsTargetGoldSymbol)
			{
				m_GoldSymlbolDataAry[m_TempX * 3 + m_TempY] = m_NowShowTarget;
			}
			else
			{
				m_GreenSymbolDataAry[m_TempX * 3 + m_TempY] = m_NowShowTarget;
			}

			if (m_WaitForNextGetSymbolPlayMoreSeconds == null)
			{
				m_WaitForNextGetSymbolPlayMoreSeconds = new WaitForSeconds(m_DelayNextGetAwardSymbolShowDuration);
			}
			yield return m_WaitForNextGetSymbolPlayMoreSeconds;
			CheckPlayAllFeatureSymbolShow();
		}

		/// <summary>
		/// 設置Scatter鎖住動畫
		/// </summary>
		private int[] SetScatterLock()
		{
			// Counts scatters per wheel and builds an effect for each one, carrying the symbol's
			// current award.
			int[] AmountAry = new int[5];
			m_ScatterDataAry = new G82_FeatureEffectCtrl[15];
			G82_SymbolEx sym;
			for (m_TempX = 0; m_TempX < m_WheelCtrl.WheelAmount; m_TempX++)
			{
				for (m_TempY = 0; m_TempY < 3; m_TempY++)
				{
					sym = m_WheelCtrl.GetSymbolByIndex(m_TempX, m_TempY + 1) as G82_SymbolEx;
					if (sym.m_SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
					{
						G82_FeatureEffectCtrl effectCtrl = CreateFeatureEffect(sym);
						m_ScatterDataAry[m_TempX * 3 + m_TempY] = effectCtrl;
						AmountAry[m_TempX]++;
					}
				}
			}

			return AmountAry;
		}

		/// <summary>
		/// 解析物件
		/// </summary>
		private G82_FeatureEffectCtrl ParseSingleObject(JSON JsonData, bool IsGold)
		{
			// Sets the shared cursors to the JSON cell so the effect records its own wheel and
			// row.
			m_TempX = JsonData.ToInt("x");
			m_TempY = JsonData.ToInt("y");

			Transform SymbolTrans = m_WheelCtrl.GetSymbolTransByVisibleSortedIndex(m_TempX, m_TempY);
			Transform Eff;
			if (IsGold)
			{
				// The parent is this object's row-th child, so effects are layered by row.
				Eff = m_Pool.Spawn(m_GoldSymbolEffectPrefabs, transform.GetChild(m_TempY));
			}
			else
			{
				Eff = m_Pool.Spawn(m_GreenSymbolEffectPrefabs, transform.GetChild(m_TempY));
			}

			Eff.localScale = Vector3.one;
			Eff.position = SymbolTrans.transform.position;

			// Spawned hidden with an award of 0; its value comes only from sends once it becomes
			// the current target.
			Eff.gameObject.SetActive(false);
			G82_FeatureEffectCtrl effectCtrl = Eff.GetComponent<G82_FeatureEffectCtrl>();
			effectCtrl.WheelIndex = m_TempX;
			effectCtrl.VisSymbolIndex = m_TempY;
			effectCtrl.AwardValue = 0;
			return effectCtrl;
		}

		/// <summary>
		/// 創造飛行動畫
		/// </summary>
		private void CreateFlyEffect(Vector3 StartPos, Vector3 TargetPos)
		{
			Transform flyObj = m_Pool.Spawn(m_FlyEffectPrefabs, transform);
			flyObj.localScale = Vector3.one;
			flyObj.transform.position = StartPos;

			PlayFlyEffectAudio();
			// Linear move over m_FlySpeed seconds. On arrival the target plays its receive
			// animation, and the fly object returns to the pool 0.65 s later.
			flyObj.DOMove(TargetPos, m_FlySpeed).SetEase(Ease.Linear).SetAutoKill(true).SetId(c_TweenFlyEffectKeyName).OnComplete(() =>
			{
				OnPlayFlyEffectOnTarget(flyObj);
				DOVirtual.DelayedCall(Mathf.Max(0.65f, 0), () =>
				{
					m_Pool.Despawn(flyObj);
				}).SetAutoKill(true).SetId(c_TweenFlyEffectKeyName);
			});
		}

		/// <summary>
		/// 製作Feature
		/// </summary>
		private G82_FeatureEffectCtrl CreateFeatureEffect(G82_SymbolEx Sym)
		{
			Transform effObj;
			// The parent is the child one below the symbol's sibling index, placing the effect in
			// the layer that matches the symbol's depth.
			effObj = m_Pool.Spawn(m_ScatterEffectPrefabs, transform.GetChild(Sym.transform.GetSiblingIndex() - 1));
			effObj.localScale = Vector3.one;
			effObj.position = Sym.transform.position;

			G82_FeatureEffectCtrl effectCtrl = effObj.GetComponent<G82_FeatureEffectCtrl>();
			effectCtrl.WheelIndex = m_TempX;
			effectCtrl.VisSymbolIndex = m_TempY;
			effectCtrl.AwardValue = Sym.GetNowAwardValue;
			effectCtrl.SetAwardInText();
			return effectCtrl;
		}

		/// <summary>
		/// 製作Feature
		/// </summary>
		private G82_FeatureEffectCtrl CreateFeatureEffect(GameObject Prefabs, int Depth, Vector3 Pos, double Award)
		{
			Transform effObj;
			effObj = m_Pool.Spawn(Prefabs, transform.GetChild(Depth - 1));
			effObj.localScale = Vector3.one;
			effObj.position = Pos;

			G82_FeatureEffectCtrl effectCtrl = effObj.GetComponent<G82_FeatureEffectCtrl>();
			effectCtrl.WheelIndex = m_TempX;
			effectCtrl.VisSymbolIndex = m_TempY;
			effectCtrl.AwardValue = Award;
			effectCtrl.SetAwardInText();

			return effectCtrl;
		}

		/// <summary>
		/// 顯示最終結果
		/// </summary>
		public void ShowFinal()
		{
			StartCoroutine(DoShowFinal());
		}

		private WaitForSeconds m_WaitForNextMoveTextSeconds;

		/// <summary>
		/// 表演更新獎金
		/// </summary>
		private IEnumerator DoShowFinal()
		{
			// Built once from m_FlyTextSpeed; this is the pause between consecutive texts.
			if (m_WaitForNextMoveTextSeconds == null)
			{
				m_WaitForNextMoveTextSeconds = new WaitForSeconds(m_FlyTextSpeed);
			}

			Vector3 targetPos = m_ShowValueText.transform.position;
			G82_FlyTextCtrl flyTextCtrl;
			List<G82_FeatureEffectCtrl> effAry = new List<G82_FeatureEffectCtrl>();
			m_NowFuxingPrizeTextScale = m_OriginFuxingPrizeTextScale;
			// Starting level for the count sound; each MoveText raises it by its AddScale step.
			m_AudioLevel = 0.5f;

			// Scatter
			effAry.AddRange(m_ScatterDataAry);
			// Sorting puts the lowest awards first and every null slot last, so the loop handles
			// real effects in rising value order.
			effAry.Sort(SortCompare);
			for (int i = 0; i < 15; i++)
			{
				if (effAry[i] != null)
				{
					flyTextCtrl = CreateFlyText(effAry[i].GetTextPos());

					flyTextCtrl.SetScatterText(effAry[i].AwardValue);
					// The cell's displayed value drops to zero once its text leaves, since the
					// total now carries it.
					effAry[i].AwardValue = 0;
					effAry[i].SetAwardInText();
					effAry[i].PlayShowLight();
					MoveText(flyTextCtrl, targetPos, false, 0.025f);
					yield return m_WaitForNextMoveTextSeconds;
				}
			}
			effAry.Clear();

			// Green Symbols
			effAry.AddRange(m_GreenSymbolDataAry);
			effAry.Sort(SortCompare);
			for (int i = 0; i < 15; i++)
			{
				if (effAry[i] != null)
				{
					flyTextCtrl = CreateFlyText(effAry[i].GetTextPos());

					flyTextCtrl.SetGreenText(effAry[i].AwardValue);
					effAry[i].AwardValue = 0;
					effAry[i].SetAwardInText();
					effAry[i].PlayShowLight();
					// The first green text and the first gold text use a double scale step of
					// 0.05.
					if (i == 0)
					{
						MoveText(flyTextCtrl, targetPos, false, 0.05f);
					}
					else
					{
						MoveText(flyTextCtrl, targetPos, false, 0.025f);
					}
					yield return m_WaitForNextMoveTextSeconds;
				}
			}
			effAry.Clear();

			// Gold Symbols
			effAry.AddRange(m_GoldSymlbolDataAry);
			effAry.Sort(SortCompare);
			for (int i = 0; i < 15; i++)
			{
				if (effAry[i] != null)
				{
					flyTextCtrl = CreateFlyText(effAry[i].GetTextPos());

					flyTextCtrl.SetGoldText(effAry[i].AwardValue);
					effAry[i].AwardValue = 0;
					effAry[i].SetAwardInText();
					effAry[i].PlayShowLight();
					// IsFinal is set on the last gold text, either when the next slot is null or
					// at slot 14. It delays the shrink back and plays the ending sound instead of
					// the count sound. With no gold effects, no text is flagged final.
					if (i == 0)
					{
						MoveText(flyTextCtrl, targetPos, effAry[i + 1] == null, 0.05f);
					}
					else if (i < 14)
					{
						if (effAry[i + 1] == null)
						{
							MoveText(flyTextCtrl, targetPos, true, 0.025f);
						}
						else
						{
							MoveText(flyTextCtrl, targetPos, false, 0.025f);
						}
					}
					else
					{
						MoveText(flyTextCtrl, targetPos, true, 0.025f);
					}
					yield return m_WaitForNextMoveTextSeconds;
				}
			}

			// One more pause lets the last text land before the event fires.
			yield return m_WaitForNextMoveTextSeconds;
			effAry.Clear();
			effAry = null;
			// Scale is restored directly in case a scale tween is still running.
			m_ShowValueText.transform.localScale = m_OriginFuxingPrizeTextScale;

			if (Event_MoveTextShowFinished != null)
			{
				Event_MoveTextShowFinished();
			}
		}

		/// <summary>
		/// 排序
		/// </summary>
		/// <param name="A"></param>
		/// <param name="B"></param>
		/// <returns></returns>
		private int SortCompare(G82_FeatureEffectCtrl A, G82_FeatureEffectCtrl B)
		{
			// Non-null effects sort by award ascending, then by x position left to right, then by
			// higher y first. For example, two equal awards at x=10 and x=-10 put x=-10 first. A
			// null sorts after any non-null effect.
			if (A != null && B != null)
			{
				int compareLvl = A.AwardValue.CompareTo(B.AwardValue);
				if (compareLvl == 0)
				{
					//格子位置由遊戲角度從左至右判定
					compareLvl = A.transform.position.x.CompareTo(B.transform.position.x);
					if (compareLvl == 0)
					{
						compareLvl = -A.transform.position.y.CompareTo(B.transform.position.y);
					}
				}

				return compareLvl;
			}

			if (A == null)
			{
				return 1;
			}
			else if (B == null)
			{
				return -1;
			}

			// Two nulls compare as equal.
			return 0;
		}

		/// <summary>
		/// 創建飛行文字
		/// </summary>
		private G82_FlyTextCtrl CreateFlyText(Vector3 Pos)
		{
			Transform effObj;
			// Spawned under the text root at the effect's text position; the caller sets its
			// value.
			effObj = m_Pool.Spawn(m_FlyTextPrefabs, m_FlyTextRoot);
			effObj.localScale = Vector3.one;
			effObj.position = Pos;

			G82_FlyTextCtrl effectCtrl = effObj.GetComponent<G82_FlyTextCtrl>();

			return effectCtrl;
		}

		/// <summary>
		/// 移動文字
		/// </summary>
		private void MoveText(G82_FlyTextCtrl Ctrl, Vector3 TargetPos, bool IsFinal = false, float AddScale = 0.025f)
		{
			PlayFlyFuxingTextAudio();
			// The level rises when the text is sent but is read when it lands, so the sound volume
			// reflects every text sent so far.
			m_AudioLevel += AddScale;
			Ctrl.transform.DOMove(TargetPos, m_FlySpeed).SetEase(Ease.Linear).SetAutoKill(true).SetId(c_TweenFlyEffectKeyName).OnComplete(() =>
			{
				if (DOTween.IsTweening(c_TweenFlyEffectKeyName))
				{
					DOTween.Kill(c_TweenFlyEffectKeyName);
				}

				// Adds the value to the running total and shows it with group separators and no
				// decimals.
				AddFuxingTotalPrizeInText(Ctrl.GetAwardValue);
				m_NowFuxingPrizeTextScale += new Vector3(AddScale, AddScale, 0);
				// Caps the width at 0.5 and takes the overshoot off the height. For example,
				// (0.48, 0.48) plus 0.05 gives x 0.53, which is stored as (0.5, 0.5, 1).
				if (m_NowFuxingPrizeTextScale.x > 0.5f)
				{
					float overValue = m_NowFuxingPrizeTextScale.x - 0.5f;
					m_NowFuxingPrizeTextScale = new Vector3(0.5f, m_NowFuxingPrizeTextScale.y - overValue, 1);
				}
				m_ShowValueText.transform.localScale = m_NowFuxingPrizeTextScale;
				m_Pool.Despawn(Ctrl.transform);
				SpawnTextFlyEndEffect(TargetPos);
				if (IsFinal)
				{
					m_ShowValueText.transform.DOScale(m_OriginFuxingPrizeTextScale, 0.33f).SetDelay(0.2f).SetId(c_TweenFlyEffectKeyName);
					PlayFinalFlyFuxingTextEndAudio();
				}
				else
				{
					m_ShowValueText.transform.DOScale(m_OriginFuxingPrizeTextScale, 0.33f).SetId(c_TweenFlyEffectKeyName);
					PlayFlyFuxingTextEndAudio(m_AudioLevel);
				}

			});
		}

		private void AddFuxingTotalPrizeInText(double Value)
		{
			// The total accumulates from the zero set by Enter or Recovery.
			m_FuxingPrizeTotalValue += Value;
			m_ShowValueText.text = m_FuxingPrizeTotalValue.ToString("N0");
		}

		/// <summary>
		/// 顯示跳字終點特效
		/// </summary>
		private void SpawnTextFlyEndEffect(Vector3 TargetPos)
		{
			// Placed at the target in world space under the pool's own transform; ShowEndEffect
			// despawns it after 1.2 s.
			Transform child = m_Pool.Spawn(m_FlyTextEndPrefabs.transform, TargetPos, Quaternion.identity, m_Pool.transform);
			child.transform.localScale = Vector3.one;
			StartCoroutine(ShowEndEffect(child));
		}

		private IEnumerator ShowEndEffect(Transform Child)
		{
			yield return m_WaitForEndEffectFinished;
			m_Pool.Despawn(Child);
		}

		public void ShowFifteenSymbolsShow(float NextSymbolPlayDelayTime, System.Action OnAllShowed)
		{
			// The delay is cached on the first call, so later calls reuse the first
			// NextSymbolPlayDelayTime.
			if (m_WaitForGrandShowNextSymbolPlay == null)
			{
				m_WaitForGrandShowNextSymbolPlay = new WaitForSeconds(NextSymbolPlayDelayTime);
			}
			StartCoroutine(DoShowFiftennSymbolsShow(OnAllShowed));
		}

		private IEnumerator DoShowFiftennSymbolsShow(System.Action OnAllShowed)
		{
			// Walks rows from 2 down to 0 and wheels right to left, so indices run 14, 11, 8, 5,
			// 2, then 13, 10 and so on, ending at 0. Each cell waits the delay even when empty;
			// only index 0 skips the wait and calls OnAllShowed.
			int index = 0;
			for (m_TempY = 2; m_TempY >= 0; m_TempY--)
			{
				for (m_TempX = m_WheelCtrl.WheelAmount - 1; m_TempX >= 0; m_TempX--)
				{
					index = m_TempX * 3 + m_TempY;
					if (m_ScatterDataAry[index] != null)
					{
						m_ScatterDataAry[index].PlayShowWinGrand(null);
					}
					else if (m_GreenSymbolDataAry[index] != null)
					{
						m_GreenSymbolDataAry[index].PlayShowWinGrand(null);
					}
					else if (m_GoldSymlbolDataAry[index] != null)
					{
						m_GoldSymlbolDataAry[index].PlayShowWinGrand(null);
					}

					if (index > 0)
					{
						yield return m_WaitForGrandShowNextSymbolPlay;
					}
					else
					{
						if (OnAllShowed != null)
						{
							OnAllShowed();
						}
					}
				}
			}
		}

		private void OnPlaySendStartComplete(G82_FeatureEffectCtrl TargetItem)
		{
			// The target's award grows by each sender's value before the fly effect leaves.
			m_NowShowTarget.AwardValue += TargetItem.AwardValue;
			CreateFlyEffect(TargetItem.transform.position, m_NowShowTarget.transform.position);
		}

		private void OnPlayFlyEffectOnTarget(Transform FlyEffectItem)
		{
			PlayCollectAudio();
			// Each arrival replays the target's receive animation, and its callback lowers the
			// in-flight count.
			m_NowShowTarget.PlayGetEnd((G82_FeatureEffectCtrl TargetItem) => { OnPlayGetEndComplete(TargetItem); });
		}

		private void OnPlayGetEndComplete(G82_FeatureEffectCtrl TargetItem)
		{
			m_FlyEffectCount--;
		}

		private void PlayFlyEffectAudio()
		{
			SlotAudioManager.Instance.PlayOnce("82_scatter_show");
		}

		private void PlayCollectAudio()
		{
			SlotAudioManager.Instance.PlayOnce("82_scatter_hit");
		}

		private void PlayFlyFuxingTextAudio() {
			SlotAudioManager.Instance.PlayOnce("82_value_fly");
		}

		private void PlayFlyFuxingTextEndAudio(float AudioVolume)
		{
			// The count sound plays 0.15 below the level. For example, when the first scatter text
			// lands alone, the volume is 0.5 + 0.025 - 0.15 = 0.375.
			AudioVolume -= 0.15f;
			SlotAudioManager.Instance.PlayOnceWithVolume("82_value_count", AudioVolume);
		}

		private void PlayFinalFlyFuxingTextEndAudio()
		{
			SlotAudioManager.Instance.PlayOnce("82_fg_increase_coins_end");
		}
	}
}
