/*
 * Runs the win presentation after a slot spin. InitAndStart stores the award and the bingo lines,
 * dims the symbols and starts the win-count animation with a delayed fallback. It then launches a
 * coroutine that shows the lines either one at a time or all at once. Each shown line turns on its
 * line object and light converter, plays its symbol animations through the wheel controller and
 * spawns pooled frames over its marked positions. A shared roll-finished flag is set by the
 * count-finish event or the fallback tween, and waiting coroutines poll it before raising the
 * frame-end event. AllStop and the skip handler stop the coroutines and restore the frames, lines
 * and dimming.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
	public class SS_ResultControllerEx : FrameControllerExBase
	{
		private const float SINGLE_INTERVAL_TIME = 1.3f;

		/// <summary>
		/// Copied into m_isSingleLoopFlag by each InitAndStart; when set and at least two lines
		/// won, Single mode replays the lines after each pass.
		/// </summary>
		public bool m_isNeedShowLoopFlag;

		public SS_ResultControllerEx.ShowMode m_NormalShowMode;

		public SS_ResultControllerEx.ShowMode m_AutoSpinShowMode = SS_ResultControllerEx.ShowMode.ShowAll;

		public GameObject m_BingoFramePrefab;

		public SpawnPool m_BingoFramePool;

		public SS_BingoLightCom[] m_vecSS_BingoLightConverter;

		public GameObject[] m_vecBingoLine;

		public SS_SymbolDarkCtrl m_SymbolDarkCtrl;

		public Transform m_TFFrameRoot;

		public GameObject[] m_vecObjHide;

		public SS_ResultControllerEx.LightMode m_LightMode;

		private WheelblockCtrlExBase m_WheelBlocksCtrl;

		private List<SlotGameEx.BingoArgs> m_BingoArgsList;

		/// <summary>
		/// The line shown in Single mode. It is cleared when the next line replaces it or when
		/// AllStop runs, and AllStop uses it to stop only this line's symbols.
		/// </summary>
		private SlotGameEx.BingoArgs m_ShowingBingoArgsList;

		private bool m_bIsAutoSpin;

		private SS_ResultControllerEx.ShowMode m_nowShowMode;

		private Coroutine m_nowShowFlow;

		private Coroutine m_waitRollingFlow;

		private WaitForSeconds m_CoroutineBingoStayTime;

		/// <summary>
		/// Pause between lines in Single mode when no of-kind animation is playing; it is created
		/// once and reused on every yield.
		/// </summary>
		private WaitForSeconds m_CoroutineSingleBingoLineIntervalTime = new WaitForSeconds(1.3f);

		/// <summary>
		/// Of-kind class per won line, parallel to m_BingoArgsList and built by InitNumOfKindFlag.
		/// </summary>
		private SS_ResultControllerEx.NumOfKindType[] m_vecBingoLineNumOfKindType;

		/// <summary>
		/// True during replay passes of ShowSingleFlow, so the of-kind animations and the
		/// roll-finish waiter start only on the first pass.
		/// </summary>
		private bool m_bisShowSingleLoop;

		/// <summary>
		/// Set by OnGameRollingFinish and polled every frame by the WaitGameRollingFinish
		/// coroutines.
		/// </summary>
		private bool m_isGameRollingFinish;

		private AwardControllerEx.AwardData m_AwardData;

		/// <summary>
		/// Per-round copy of the loop setting, cleared for big wins so the replay stops.
		/// </summary>
		private bool m_isSingleLoopFlag;

		private float m_isGameRollingTime;

		/// <summary>
		/// Fallback that calls OnGameRollingFinish after the expected roll time if the finish event
		/// has not come; it is paused when the event arrives first.
		/// </summary>
		private Tween m_WaitGameRollingFinish;

		private void Awake()
		{
			// Paired with the removal in OnDestroy; C# delegate removal matches on target and
			// method, so the new Action there removes this one.
			SlotGDK.Instance.Event_ActiveAutoSpin += new Action<bool>(this.OnClickedAutoSpin);
		}

		private void OnDestroy()
		{
			SlotGDK.Instance.Event_ActiveAutoSpin -= new Action<bool>(this.OnClickedAutoSpin);
		}

		public override void InitAndStart(List<SlotGameEx.BingoArgs> BingoArgsList, WheelblockCtrlExBase WheelBlockCtrl, AwardControllerEx.AwardData AwardData)
		{
			this.m_AwardData = AwardData;
			this.m_isSingleLoopFlag = this.m_isNeedShowLoopFlag;
			this.m_isGameRollingFinish = false;
			// Subscribed each round. Whichever comes first, this event or the delayed tween, sets
			// the flag and disarms the other.
			SlotGDK.Instance.Event_WinNumAnimFinish += new Action(this.OnGameRollingFinish);
			this.m_CoroutineBingoStayTime = new WaitForSeconds(AwardData.m_fBingoFrameStayTime);
			if (this.m_bIsAutoSpin)
			{
				this.m_nowShowMode = this.m_AutoSpinShowMode;
			}
			else
			{
				this.m_nowShowMode = this.m_NormalShowMode;
			}
			this.m_BingoArgsList = BingoArgsList;
			this.m_WheelBlocksCtrl = WheelBlockCtrl;
			// Must run before ShowSingleFlow, which indexes m_vecBingoLineNumOfKindType by line
			// position.
			this.InitNumOfKindFlag(this.m_BingoArgsList);
			if (this.m_SymbolDarkCtrl != null)
			{
				this.m_SymbolDarkCtrl.DarkAllSymbol();
			}
			for (int i = 0; i < this.m_vecSS_BingoLightConverter.Length; i++)
			{
				// ShowWhenNormal starts every converter Disabled so only winning lines light up;
				// HideWhenNormal starts them Normal.
				this.m_vecSS_BingoLightConverter[i].ChangeSpriteState((this.m_LightMode != SS_ResultControllerEx.LightMode.ShowWhenNormal) ? SS_BingoLightCom.State.Normal : SS_BingoLightCom.State.Disabled);
			}
			for (int j = 0; j < this.m_vecObjHide.Length; j++)
			{
				this.m_vecObjHide[j].gameObject.SetActive(false);
			}
			this.m_bisShowSingleLoop = false;
			if (SlotGDK.Instance.Event_ShowWinAnim != null)
			{
				if (this.m_isShowLine)
				{
					// Roll time scales with this spin's win, e.g. a win of 60 counts for 60 / 30 =
					// 2 seconds.
					this.m_isGameRollingTime = (float)AwardData.m_dThisWin / 30f;
					SlotGDK.Instance.Event_ShowWinAnim(AwardData.m_dTotalWin, this.m_isGameRollingTime);
				}
				else
				{
					// With line display off, the roll lasts a fixed 4 seconds, the per-line
					// callback fires at once, and WaitGameRollingFinishNoShow raises frame-end
					// when the roll finishes.
					this.m_isGameRollingTime = 4f;
					SlotGDK.Instance.Event_ShowWinAnim(AwardData.m_dTotalWin, 4f);
					if (this.m_OneBingoLineShowFinish != null)
					{
						this.m_OneBingoLineShowFinish();
					}
					base.StartCoroutine(this.WaitGameRollingFinishNoShow());
				}
				// DOVirtual.DelayedCall with true ignores Time.timeScale. It is created only when
				// a win-animation handler exists; otherwise the roll flag depends on the finish
				// event alone.
				this.m_WaitGameRollingFinish = DOVirtual.DelayedCall(this.m_isGameRollingTime, new TweenCallback(this.OnGameRollingFinish), true);
			}
			if (this.m_isShowLine)
			{
				if (this.m_nowShowMode == SS_ResultControllerEx.ShowMode.Single)
				{
					// Skip is wired only in Single mode. It is removed by OnSkipShowResultAnim, or
					// by WaitGameRollingFinish for non-big wins.
					SlotGDK.Instance.Event_ClickSkipButton += new Action(this.OnSkipShowResultAnim);
					this.m_nowShowFlow = base.StartCoroutine(this.ShowSingleFlow());
				}
				else if (this.m_nowShowMode == SS_ResultControllerEx.ShowMode.ShowAll)
				{
					this.m_nowShowFlow = base.StartCoroutine(this.ShowAllFlow());
				}
			}
		}

		public override void StopSGSymbolAnim()
		{
			if (this.m_WheelBlocksCtrl != null)
			{
				this.m_WheelBlocksCtrl.StopSGSymbolsShowAnimation();
				this.m_WheelBlocksCtrl.HideOverFrameSymbol();
			}
			this.HideBingoFrame();
		}

		public override void ShowSymbolAnim(List<short[]> AnimPosList, WheelblockCtrlExBase WheelBlockCtrl, bool bIsSpecialSymbol)
		{
			int count = AnimPosList.Count;
			bool anyFramed = false;
			// A special-symbol show first clears the current SG animation and frames and stops the
			// line display flow.
			if (bIsSpecialSymbol)
			{
				this.StopSGSymbolAnim();
				if (this.m_nowShowFlow != null)
				{
					base.StopCoroutine(this.m_nowShowFlow);
				}
			}
			this.m_WheelBlocksCtrl = WheelBlockCtrl;
			this.m_WheelBlocksCtrl.ShowBingoSymbolAnim(AnimPosList, bIsSpecialSymbol);
			// AnimPosList is indexed [wheel][visible slot], and any entry of 1 or more gets a
			// frame, e.g. {[0,1,0],[1,0,0]} frames wheel 0 slot 1 and wheel 1 slot 0.
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < AnimPosList[i].Length; j++)
				{
					if (AnimPosList[i][j] >= 1)
					{
						this.ShowBingoFrame(i, j);
						anyFramed = true;
					}
				}
			}
			// Dims everything, then lights only the given positions, and only when at least one
			// frame was placed.
			if (anyFramed && bIsSpecialSymbol && this.m_SymbolDarkCtrl != null)
			{
				this.m_SymbolDarkCtrl.DarkAllSymbol();
				this.m_SymbolDarkCtrl.LightBingoSymbol(AnimPosList);
			}
		}

		public override void StopSymbolAnim(List<short[]> bingoSymbolList, bool bIsSpecialSymbol)
		{
			if (this.m_WheelBlocksCtrl != null)
			{
				this.m_WheelBlocksCtrl.StopSymbolsShowAnimation(bingoSymbolList, bIsSpecialSymbol);
			}
			if (bIsSpecialSymbol && this.m_SymbolDarkCtrl != null)
			{
				this.m_SymbolDarkCtrl.LightAllSymbol();
			}
			this.HideBingoFrame();
		}

		public override void AllStop()
		{
			if (this.m_nowShowFlow != null)
			{
				base.StopCoroutine(this.m_nowShowFlow);
			}
			if (this.m_waitRollingFlow != null)
			{
				base.StopCoroutine(this.m_waitRollingFlow);
				this.m_waitRollingFlow = null;
			}
			this.HideBingoFrame();
			if (this.m_WheelBlocksCtrl != null)
			{
				// In Single mode only the current line is active, so only its symbols and line
				// object are stopped. Otherwise all symbols stop and every won line object is
				// hidden. LineID is 1-based into m_vecBingoLine, and 0 has no line object.
				if (this.m_ShowingBingoArgsList != null)
				{
					this.StopSymbolAnim(this.m_ShowingBingoArgsList.BingoPosList, false);
					if (this.m_vecBingoLine.Length > 0 && this.m_ShowingBingoArgsList.LineID != 0)
					{
						this.m_vecBingoLine[this.m_ShowingBingoArgsList.LineID - 1].SetActive(false);
					}
					this.m_ShowingBingoArgsList = null;
				}
				else
				{
					this.m_WheelBlocksCtrl.StopAllSymbolsShowAnimation();
					if (this.m_BingoArgsList != null)
					{
						int i = 0;
						while (i < this.m_BingoArgsList.Count)
						{
							if (this.m_vecBingoLine.Length > 0 && this.m_BingoArgsList[i].LineID != 0)
							{
								this.m_vecBingoLine[this.m_BingoArgsList[i].LineID - 1].SetActive(false);
							}
							i++;
						}
					}
				}
			}
			if (this.m_SymbolDarkCtrl != null)
			{
				this.m_SymbolDarkCtrl.LightAllSymbol();
			}
			// Returns the converters and hidden objects to their idle state, undoing what
			// InitAndStart set.
			for (int j = 0; j < this.m_vecSS_BingoLightConverter.Length; j++)
			{
				this.m_vecSS_BingoLightConverter[j].ChangeSpriteState(SS_BingoLightCom.State.Normal);
			}
			for (int k = 0; k < this.m_vecObjHide.Length; k++)
			{
				this.m_vecObjHide[k].gameObject.SetActive(true);
			}
			// Cleared so later stop calls skip the wheel until InitAndStart or ShowSymbolAnim sets
			// it again.
			this.m_WheelBlocksCtrl = null;
		}

		private IEnumerator ShowAllFlow()
		{
			// Lights every line at once, then waits the award's stay time once before raising
			// frame-end.
			for (int i = 0; i < this.m_BingoArgsList.Count; i++)
			{
				List<short[]> bingoFrameInWheel = this.m_BingoArgsList[i].BingoPosList;
				if (this.m_vecBingoLine.Length > 0 && this.m_BingoArgsList[i].LineID != 0)
				{
					this.m_vecBingoLine[this.m_BingoArgsList[i].LineID - 1].SetActive(true);
				}
				if (this.m_vecSS_BingoLightConverter.Length > 0 && this.m_BingoArgsList[i].LineID != 0)
				{
					this.m_vecSS_BingoLightConverter[this.m_BingoArgsList[i].LineID - 1].ChangeSpriteState(SS_BingoLightCom.State.Highlighted);
				}
				this.ShowSymbolAnim(bingoFrameInWheel, this.m_WheelBlocksCtrl, false);
				if (this.m_SymbolDarkCtrl != null)
				{
					this.m_SymbolDarkCtrl.LightBingoSymbol(bingoFrameInWheel);
				}
			}
			yield return this.m_CoroutineBingoStayTime;
			if (SlotGDK.Instance.Event_BingoFrameEnd != null)
			{
				SlotGDK.Instance.Event_BingoFrameEnd();
			}
			yield break;
		}

		private IEnumerator ShowSingleFlow()
		{
			// Local flag captured by the of-kind callbacks; the wait below spins until the
			// callback clears it.
			bool m_isNowShowOfKind = false;
			for (int i = 0; i < this.m_BingoArgsList.Count; i++)
			{
				List<short[]> bingoFrameInWheel = this.m_BingoArgsList[i].BingoPosList;
				// Tears down the previous line: hides its line object, disables its converter,
				// stops its symbols and dims them again.
				if (this.m_ShowingBingoArgsList != null)
				{
					if (this.m_vecBingoLine.Length > 0 && this.m_ShowingBingoArgsList.LineID != 0)
					{
						this.m_vecBingoLine[this.m_ShowingBingoArgsList.LineID - 1].SetActive(false);
					}
					if (this.m_vecSS_BingoLightConverter.Length > 0 && this.m_ShowingBingoArgsList.LineID != 0)
					{
						this.m_vecSS_BingoLightConverter[this.m_ShowingBingoArgsList.LineID - 1].ChangeSpriteState(SS_BingoLightCom.State.Disabled);
					}
					this.StopSymbolAnim(this.m_ShowingBingoArgsList.BingoPosList, false);
					if (this.m_SymbolDarkCtrl != null)
					{
						this.m_SymbolDarkCtrl.DarkBingoSymbol(this.m_ShowingBingoArgsList.BingoPosList);
					}
					this.m_ShowingBingoArgsList = null;
				}
				// Of-kind animations play only on the first pass, never on replays.
				if (!this.m_bisShowSingleLoop)
				{
					if (this.m_vecBingoLineNumOfKindType[i] == SS_ResultControllerEx.NumOfKindType.FOUR_4_OF_KIND && this.m_PlayFourOfKindAni != null)
					{
						m_isNowShowOfKind = true;
						this.m_PlayFourOfKindAni(delegate
						{
							m_isNowShowOfKind = false;
						});
					}
					else if (this.m_vecBingoLineNumOfKindType[i] == SS_ResultControllerEx.NumOfKindType.FIVE_5_OF_KIND && this.m_PlayFiveOfKindAni != null)
					{
						m_isNowShowOfKind = true;
						this.m_PlayFiveOfKindAni(delegate
						{
							m_isNowShowOfKind = false;
						});
					}
				}
				if (SlotGDK.Instance.Event_ShowBingoLine != null && this.m_BingoArgsList[i].LineID != 0)
				{
					SlotGDK.Instance.Event_ShowBingoLine(this.m_BingoArgsList[i].LineID, this.m_BingoArgsList[i].WinAmount, m_isNowShowOfKind);
				}
				if (this.m_vecBingoLine.Length > 0 && this.m_BingoArgsList[i].LineID != 0)
				{
					this.m_vecBingoLine[this.m_BingoArgsList[i].LineID - 1].SetActive(true);
				}
				if (this.m_vecSS_BingoLightConverter.Length > 0 && this.m_BingoArgsList[i].LineID != 0)
				{
					this.m_vecSS_BingoLightConverter[this.m_BingoArgsList[i].LineID - 1].ChangeSpriteState(SS_BingoLightCom.State.Highlighted);
				}
				this.ShowSymbolAnim(bingoFrameInWheel, this.m_WheelBlocksCtrl, false);
				if (this.m_SymbolDarkCtrl != null)
				{
					this.m_SymbolDarkCtrl.LightBingoSymbol(bingoFrameInWheel);
				}
				this.m_ShowingBingoArgsList = this.m_BingoArgsList[i];
				// Holds on this line until the of-kind animation calls back; otherwise it waits
				// the fixed interval.
				if (m_isNowShowOfKind)
				{
					while (m_isNowShowOfKind)
					{
						yield return null;
					}
				}
				else
				{
					yield return this.m_CoroutineSingleBingoLineIntervalTime;
				}
			}
			// Only the first pass starts the roll waiter, so big-win handling and frame-end happen
			// once.
			if (!this.m_bisShowSingleLoop)
			{
				this.m_waitRollingFlow = base.StartCoroutine(this.WaitGameRollingFinish());
			}
			// Starts a new pass from the first line and stores it in m_nowShowFlow, so each
			// finished pass restarts while m_isSingleLoopFlag stays set and at least two lines
			// exist.
			if (this.m_isSingleLoopFlag && this.m_BingoArgsList.Count >= 2)
			{
				this.m_bisShowSingleLoop = true;
				base.StopCoroutine(this.m_nowShowFlow);
				this.m_nowShowFlow = base.StartCoroutine(this.ShowSingleFlow());
			}
			yield break;
		}

		private IEnumerator WaitGameRollingFinish()
		{
			while (!this.m_isGameRollingFinish)
			{
				yield return null;
			}
			// Depends on WinType order. BigWin or higher stops the loop and takes the skip path,
			// which stops everything and raises frame-end after 0.5 s. Lower wins drop the skip
			// handler and raise frame-end now while the line display continues.
			if ((int)this.m_AwardData.m_WinType >= (int)SlotGameEx.WinType.BigWin)
			{
				this.m_isSingleLoopFlag = false;
				this.OnSkipShowResultAnim();
			}
			else
			{
				SlotGDK.Instance.Event_ClickSkipButton -= new Action(this.OnSkipShowResultAnim);
				if (SlotGDK.Instance.Event_BingoFrameEnd != null)
				{
					SlotGDK.Instance.Event_BingoFrameEnd();
				}
			}
			yield break;
		}

		private IEnumerator WaitGameRollingFinishNoShow()
		{
			while (!this.m_isGameRollingFinish)
			{
				yield return null;
			}
			if (SlotGDK.Instance.Event_BingoFrameEnd != null)
			{
				SlotGDK.Instance.Event_BingoFrameEnd();
			}
			yield break;
		}

		private IEnumerator DelayShowReward()
		{
			yield return new WaitForSeconds(0.5f);
			if (SlotGDK.Instance.Event_BingoFrameEnd != null)
			{
				SlotGDK.Instance.Event_BingoFrameEnd();
			}
			yield break;
		}

		private void ShowBingoFrame(int WheelIndex, int FrameIndex)
		{
			// Spawned under m_TFFrameRoot and then moved to the symbol's world position and scale;
			// m_WheelBlocksCtrl must be set.
			Transform frame = this.m_BingoFramePool.Spawn(this.m_BingoFramePrefab, this.m_TFFrameRoot);
			frame.gameObject.SetActive(true);
			SS_SpriteAnimationCom spriteAnim = frame.GetComponent<SS_SpriteAnimationCom>();
			if (spriteAnim != null)
			{
				spriteAnim.ResetToBeginningAndPlay(false);
			}
			Transform symbolTrans = this.m_WheelBlocksCtrl.GetSymbolTransByVisibleSortedIndex(WheelIndex, FrameIndex);
			frame.transform.position = symbolTrans.position;
			frame.transform.localScale = symbolTrans.localScale;
		}

		private void HideBingoFrame()
		{
			// Fires the per-line finished callback before despawning every pooled frame.
			if (this.m_OneBingoLineShowFinish != null)
			{
				this.m_OneBingoLineShowFinish();
			}
			this.m_BingoFramePool.DespawnAll();
		}

		private void InitNumOfKindFlag(List<SlotGameEx.BingoArgs> bingoList)
		{
			// Returns without building the array on a null or empty list or when the first line
			// has no positions.
			if (bingoList == null)
			{
				return;
			}
			if (bingoList.Count <= 0)
			{
				return;
			}
			if (bingoList[0].BingoPosList == null)
			{
				return;
			}
			int markedCount = 0;
			int count = bingoList.Count;
			this.m_vecBingoLineNumOfKindType = new SS_ResultControllerEx.NumOfKindType[count];
			for (int i = 0; i < count; i++)
			{
				markedCount = 0;
				this.m_vecBingoLineNumOfKindType[i] = SS_ResultControllerEx.NumOfKindType.NONE;
				SlotGameEx.BingoArgs bingoArgs = bingoList[i];
				for (int j = 0; j < bingoArgs.BingoPosList.Count; j++)
				{
					for (int k = 0; k < bingoArgs.BingoPosList[j].Length; k++)
					{
						// Counts every positive cell in the line across all wheels, whether or not
						// they are adjacent. Four cells give FOUR_4_OF_KIND, five or more give
						// FIVE_5_OF_KIND, and fewer give NONE.
						if (bingoArgs.BingoPosList[j][k] > 0)
						{
							markedCount++;
							if (markedCount >= 5)
							{
								this.m_vecBingoLineNumOfKindType[i] = SS_ResultControllerEx.NumOfKindType.FIVE_5_OF_KIND;
							}
							else if (markedCount >= 4)
							{
								this.m_vecBingoLineNumOfKindType[i] = SS_ResultControllerEx.NumOfKindType.FOUR_4_OF_KIND;
							}
						}
					}
				}
			}
		}

		private void OnClickedAutoSpin(bool isActive)
		{
			this.m_bIsAutoSpin = isActive;
		}

		private void OnGameRollingFinish()
		{
			if (this.m_WaitGameRollingFinish != null)
			{
				this.m_WaitGameRollingFinish.Pause<Tween>();
			}
			SlotGDK.Instance.Event_WinNumAnimFinish -= new Action(this.OnGameRollingFinish);
			this.m_isGameRollingFinish = true;
		}

		private void OnSkipShowResultAnim()
		{
			// Unsubscribes first, then stops any of-kind animation, tears everything down with
			// AllStop and raises frame-end after 0.5 s.
			SlotGDK.Instance.Event_ClickSkipButton -= new Action(this.OnSkipShowResultAnim);
			if (this.m_StopNumOfKindAni != null)
			{
				this.m_StopNumOfKindAni();
			}
			this.AllStop();
			base.StartCoroutine(this.DelayShowReward());
		}

		public enum ShowMode
		{
			Single,
			ShowAll
		}

		public enum LightMode
		{
			ShowWhenNormal,
			HideWhenNormal
		}

		private enum NumOfKindType
		{
			FIVE_5_OF_KIND,
			FOUR_4_OF_KIND,
			NONE
		}
	}
}
