/*
 * Shows per-symbol effects on slot reels. When a reel stops it queues stop sounds and spawns stop
 * or shine animations for configured symbol IDs, and on bingo it spawns win animations. For
 * symbols marked off-clipping it draws a SpriteRenderer copy outside the reel mask and hides the
 * original. All effect objects come from one SpawnPool, and each reel cell's symbol, copy and
 * animations are tracked in a per-wheel array indexed by sorted symbol position. The wheel
 * controller's events drive the flow: prepare-spin clears everything, the stop-effect check flags
 * cells and queues audio, the single-wheel-stop handler spawns the flagged effects, and
 * all-stopped flushes held sounds.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;
using QUAVATO;
using FishCore;

namespace QUAVATO
{	
	/// <summary>
	/// Requires m_WheelBlockControllerEx and m_SymbolShowPrefabRule to be assigned before Awake,
	/// since Awake reads the controller's wheels and subscribes to both. Settings are looked up
	/// with List Find, so when two settings share a symbol ID only the first one in the list is
	/// used.
	/// </summary>
	public class UGUI_SymbolShowPrefabCtrl : MonoBehaviour
	{
		//-----Property-----//
        [Header("Symbol Show Setting")]
        public ShowerReorderableListTable m_SymbolShowSettingList = new ShowerReorderableListTable();//符號是否有顯示動畫
        //-----Property-----//

		//-----Component-----//		
		//UGUI
		[SerializeField]
		protected Transform m_OffClippingSymbolTform;//OSG上沒有Mask的Prefab實體
		/// <summary>
		/// Parent for pooled stop-wheel and bingo animation instances, including the ones prewarmed
		/// in Init.
		/// </summary>
		[SerializeField]
		protected Transform m_AnimaPrefabTform;//顯示動畫用Prefab實體
		/// <summary>
		/// Parent for pooled shine instances spawned by CreateShinyPrefabs.
		/// </summary>
		[SerializeField]
		protected Transform m_SymbolShinyTform;//圖騰閃爍Prefab實體
		/// <summary>
		/// Sorting layer given to every off-clipping SpriteRenderer copy; within it the copy keeps
		/// the original symbol's sorting order.
		/// </summary>
		[SerializeField]
		protected string m_ClippingSortingLayer = "SlotGame_SymbolShow";//如果是放在Clipping下會使用的SortingLayer

		//SGLib
		[SerializeField]
		protected SpawnPool m_SymbolShowSpawnPool;
        /// <summary>
        /// Decides per wheel whether a symbol ID counts for effects, reports ID replacements and
        /// raises RuleBreak; its Reset runs on every prepare-spin.
        /// </summary>
        [SerializeField]
        protected SymbolShowPrefabRule m_SymbolShowPrefabRule;
		/// <summary>
		/// Source of the wheel layout (WheelAry, visible and out-of-top counts), the quick-stop and
		/// prewin state, and every spin event handled here.
		/// </summary>
		[SerializeField]
	    protected UGUI_WheelBlockControllerEx m_WheelBlockControllerEx;
        //-----Component-----//

        //-----Native Ref-----//
        protected Transform m_EmptyUISpriteTform;//UI用來創建的空圖片
        //-----Native Ref-----//

        //-----Global Variable-----//
        protected SymbolShowInfo[][] m_SymbolShowInfoAry;
        /// <summary>
        /// True when the reel last checked in OnCheckPlayWheelStopAudio queued at least one stop
        /// sound; it drives the audio level step.
        /// </summary>
        protected bool m_bIsHaveShowAnimOnReel;
        /// <summary>
        /// Used without a level suffix, for quick stops that are not a prewin.
        /// </summary>
        [Header("Mutiple Stop Audio Setting")]
	    [Tooltip("如果有勾選使用SP音階，則在即停狀態會使用這個音效")]
	    [SerializeField]
	    protected string m_sMutipleQuickAudioName = "special_stop_5";//SP音效(倍率，用在下輪開始)
	    /// <summary>
	    /// Base name; CheckStopAudio appends an underscore and the current level, e.g. level 3
	    /// gives "special_stop_3".
	    /// </summary>
	    [Tooltip("如果有勾選使用SP音階，則在非即停狀態會使用這個音效")]
	    [SerializeField]
	    protected string m_sMutipleAudioName = "special_stop";//SP音效(計算在本輪)
	    /// <summary>
	    /// Cap for m_iMultipleAudioLevel; with 5, a sixth qualifying reel still uses level 5.
	    /// </summary>
	    [Tooltip("最多到幾個音階")]
	    [SerializeField]
	    protected int m_iMaxAudioLevel = 5;
	    /// <summary>
	    /// Pending stop-sound keys, deduplicated on add and cleared once played. Bingo keys are
	    /// recorded here too, so a bingo sound plays once until the list is cleared.
	    /// </summary>
	    protected List<string> m_StopWheelPlayAudioKey = new List<string>();
	    /// <summary>
	    /// Starts at 1 on each prepare-spin and after RuleBreak, and rises by one per reel that
	    /// queued a stop sound.
	    /// </summary>
	    protected int m_iMultipleAudioLevel = 1;
        /// <summary>
        /// Cached and reused by every WaitToHideSymbol run instead of allocating a new wait each
        /// time.
        /// </summary>
        protected WaitForEndOfFrame m_WaitForOneFrame = new WaitForEndOfFrame();
        //-----Global Variable-----//

        //-----System Function-----//
        private void Awake(){
			// Must run before any handler is attached, because the handlers index
			// m_SymbolShowInfoAry.
			InitOnAwake();
        	MainGameHostEx.s_Event_AfterStartGameRequest += Init;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += OnReStartGame;
            // Re-sorts the static event's handlers with the ExToolInitOrder ordering after Init is
            // added, so Init's place among other handlers follows that ordering.
            CallEventOrderSorting.Sort<CallEventOrderSorting.ExToolInitOrder>( ref MainGameHostEx.s_Event_AfterStartGameRequest );
			
			//停輪事件
			m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
			m_WheelBlockControllerEx.Event_SingleWheelStopped += SpawnWheelStopAnimaPrefab;
			m_WheelBlockControllerEx.Event_AllStopped += AllWheelStopped;
			m_WheelBlockControllerEx.Event_ShowBingo += SpawnBingoAnimaPrefab;
			m_WheelBlockControllerEx.Event_StopBingo += DeSpawnBingoAnimaPrefab;
            // This check sets the cell flags that SpawnWheelStopAnimaPrefab reads, so it has to
            // fire for a reel before that reel's stop event for its animations to appear.
            m_WheelBlockControllerEx.Event_CheckAndShowCustomStopEffect += OnCheckPlayWheelStopAudio;
            m_SymbolShowPrefabRule.RuleBreak += RuleBreak;
        }

		private void OnDestroy(){
            // With the array null, a later ClearAllPrefab returns early.
            m_SymbolShowInfoAry = null;
            
            // Static events outlive this component; without these removals they would keep
            // invoking handlers on a destroyed object.
            MainGameHostEx.s_Event_AfterStartGameRequest -= Init;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= OnReStartGame;

			//停輪事件
			m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
			m_WheelBlockControllerEx.Event_SingleWheelStopped -= SpawnWheelStopAnimaPrefab;
			m_WheelBlockControllerEx.Event_AllStopped -= AllWheelStopped;
			m_WheelBlockControllerEx.Event_ShowBingo -= SpawnBingoAnimaPrefab;
			m_WheelBlockControllerEx.Event_StopBingo -= DeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_CheckAndShowCustomStopEffect -= OnCheckPlayWheelStopAudio;
            m_SymbolShowPrefabRule.RuleBreak -= RuleBreak;
            // Stops pending WaitToHideSymbol coroutines so none of them touches cells after the
            // array is released.
            StopAllCoroutines();

            DeInitialFinish();
		}
		//-----System Function-----//

		//-----Init Function-----//
        #region Init Function
        #region Init
        private void InitOnAwake()
        {
			// One row per wheel, sized by that wheel's SymbolAmount, so sorted symbol indices,
			// including rows above the visible area, index it directly.
			m_SymbolShowInfoAry = new SymbolShowInfo[ m_WheelBlockControllerEx.WheelAry.Length][];
			for(int WheelCount = 0; WheelCount < m_SymbolShowInfoAry.Length; WheelCount ++){
				m_SymbolShowInfoAry[WheelCount] = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry[WheelCount].SymbolAmount];
				for(int SymbolCount = 0; SymbolCount < m_SymbolShowInfoAry[WheelCount].Length; SymbolCount++){
					m_SymbolShowInfoAry[WheelCount][SymbolCount] = new SymbolShowInfo();
				}
			}
        }

        public virtual void Init( EventArgs _Args )
		{
			// Far off-screen position for the template and the prewarmed instances so they are not
			// seen.
			Vector3 HidePositionV3 = new Vector3(1000000f, 0f, 0f);
			// The template is built once; later Init calls reuse it.
			if(m_EmptyUISpriteTform == null){
				m_EmptyUISpriteTform = new GameObject().transform;
				m_EmptyUISpriteTform.SetParent(m_OffClippingSymbolTform);
				m_EmptyUISpriteTform.position = HidePositionV3;
				m_EmptyUISpriteTform.localScale = Vector3.one;
				// The template is what CreatOffClippingTform spawns, so every copy gets its
				// SpriteRenderer from here.
				m_EmptyUISpriteTform.gameObject.AddComponent<SpriteRenderer>();
				m_EmptyUISpriteTform.name = "OffClippingPrefab";
				m_EmptyUISpriteTform.gameObject.layer = m_OffClippingSymbolTform.gameObject.layer;
			}
			
            CreateAllShowingSymbolsOffclipping();

			//檢查初始化數量
			for(int SymbolCount = 0; SymbolCount < m_SymbolShowSettingList.Count; SymbolCount ++){
				// Prewarms the pool: each setting spawns m_iInitCreatPrefabCount instances of its
				// stop and bingo prefabs at the hidden position. For example, 2 settings with the
				// default 5 and both prefabs set give 20 spawns. They stay spawned until
				// DespawnAll in ClearAllPrefab.
				for(int InitCount = 0; InitCount < m_SymbolShowSettingList[SymbolCount].m_iInitCreatPrefabCount; InitCount++){
					if(m_SymbolShowSettingList[SymbolCount].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null){
						CreatPrefab(m_SymbolShowSettingList[SymbolCount].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, HidePositionV3, Vector3.one);
					}
					if(m_SymbolShowSettingList[SymbolCount].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null){
						CreatPrefab(m_SymbolShowSettingList[SymbolCount].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, HidePositionV3, Vector3.one);
					}
				}
			}
            InitialFinish();
        }
        #endregion

        #region Reset
        /// <summary>
        /// Discards all tracked effects and copies, then rebuilds copies for the symbols now on the
        /// reels.
        /// </summary>
        private void OnReStartGame( EventArgs _Args )
        {
            ClearAllPrefab();
            CreateAllShowingSymbolsOffclipping();
        }

        //準備盤面事件觸發
        private void OnPrepareSpin(){
        	// Per-spin reset: the audio level goes back to 1, the rule state is reset, all effects
        	// and copies return to the pool, and queued sounds are dropped before the subclass
        	// hook runs.
        	m_iMultipleAudioLevel = 1;
            m_SymbolShowPrefabRule.Reset();
            ClearAllPrefab();
            ClearAllTempAudio();
            OnPrepareSpinFinish();
        }
        #endregion
        #endregion

        //-----Init Function-----//

        //-----Spawn Function-----//
        #region Spawn Function
        protected virtual bool OnCheckPlayWheelStopAudio(int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry, short[] _SpecialStopAry){
            // The visible range is [OutOfTopSymbolAmount, OutOfTop + Visible); e.g. 1 hidden top
            // row and 3 visible rows check sorted indices 1, 2 and 3.
            int iVisibleSymbolAmount = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            List<int> iVisibleSymbolIdList = new List<int>();
            for(int iSymbolIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; iSymbolIndex < iVisibleSymbolAmount; iSymbolIndex++ ){
                iVisibleSymbolIdList.Add(_SortedSymbolAry[iSymbolIndex].m_SymbolInfo.SymbolID);
            }
            // The rule receives this reel's visible IDs before any CheckSymbolShow or
            // GetReplaceSymbolData call for it.
            m_SymbolShowPrefabRule.SetSingleWheelData(_iWheelIndex, iVisibleSymbolIdList.ToArray());
			
			// Reset per reel, so the return value and the level step reflect only this reel.
			m_bIsHaveShowAnimOnReel = false;
            bool bIsStopSymbolAudio = false;
            int iReplaceSymbolId = 0;
            bool bIsIdReplace = false;
			for(int iSymbolIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; iSymbolIndex < iVisibleSymbolAmount; iSymbolIndex++ ){
				UGUI_SymbolEx SymbolEx = _SortedSymbolAry[iSymbolIndex];
				// Symbols the rule rejects for this wheel get neither a sound nor an animation
				// flag.
				if(!m_SymbolShowPrefabRule.CheckSymbolShow(_iWheelIndex, SymbolEx.m_SymbolInfo.SymbolID)){
					continue;
				}
				
                SymbolShowSetting TargetSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) => {
                    return _SearchSymbolShowSetting.m_iSymbolID == SymbolEx.m_SymbolInfo.SymbolID; });
                /*必需取得Symbol ID所影響目標的ID
                 *Bar1 -> Symbol1
                 *Bar2 -> Symbol2
                 *Symbol1.QJ -> _iSymbol = 87、_iReplaceSymbolId = 66, _iLinkTargetId = 2 (Symbol)
                 *Symbol2.QJ -> _iSymbol = 88、_iReplaceSymbolId = 77, _iLinkTargetId = 1 (Symbol)
                 */
                if(TargetSymbolShowSetting != null){
                    // When the rule reports a replacement, the sound comes from the replacement
                    // ID's setting, while the animation flag below still uses this symbol's own
                    // setting.
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(TargetSymbolShowSetting.m_iSymbolID, ref bIsIdReplace, ref iReplaceSymbolId);
                    if(bIsIdReplace){
                        SymbolShowSetting OffsetSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) => {
                            return _SearchSymbolShowSetting.m_iSymbolID == iReplaceSymbolId; });
                        
                        // If no setting exists for the replacement ID, no stop sound is queued.
                        bIsStopSymbolAudio = OffsetSymbolShowSetting != null && CheckStopAudio(OffsetSymbolShowSetting);
                    }else{
                        bIsStopSymbolAudio = CheckStopAudio(TargetSymbolShowSetting);
                    }

                    // Flags the cell for SpawnWheelStopAnimaPrefab only when a stop animation or a
                    // shine prefab exists.
                    if(TargetSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null || TargetSymbolShowSetting.m_SymbolShinyPrefabTform != null){
                        m_SymbolShowInfoAry[_iWheelIndex][iSymbolIndex].m_bNeedShowSymbolAnim = true;
                    }
                    // Sticky across the loop: one sound-queuing symbol marks the whole reel.
                    m_bIsHaveShowAnimOnReel = bIsStopSymbolAudio || m_bIsHaveShowAnimOnReel;
                }
			}
            // Sounds play now unless this is a quick stop without prewin; in that case they stay
            // queued and play once, deduplicated, in AllWheelStopped.
            if(!m_WheelBlockControllerEx.IsDoQuickStop || m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin){
                PlayAllStopWheelTempAudio();
            }

            // The step happens after this reel's sound was queued, so the first qualifying reel
            // uses level 1 and the next one uses level 2.
            if(m_bIsHaveShowAnimOnReel){
                m_iMultipleAudioLevel ++;
                if(m_iMultipleAudioLevel > m_iMaxAudioLevel){
                    m_iMultipleAudioLevel = m_iMaxAudioLevel;
                }
            }

            return m_bIsHaveShowAnimOnReel;
        }
        /// <summary>
        /// Uses the same visible range as OnCheckPlayWheelStopAudio and records each active
        /// configured symbol into its cell, which makes the cell visible to bingo, RuleBreak and
        /// the clear methods.
        /// </summary>
        protected virtual void SpawnWheelStopAnimaPrefab(int _iWheelCtrlIndex, int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry){
        	int iVisibleSymbolAmount = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
			
			for(int iSymbolIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; iSymbolIndex < iVisibleSymbolAmount; iSymbolIndex++ ){
				UGUI_SymbolEx SymbolEx = _SortedSymbolAry[iSymbolIndex];
				
				// Inactive symbol objects are left untracked.
				if(!SymbolEx.gameObject.activeSelf){
					continue;
				}
				
                SymbolShowSetting TargetSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) => {
                    return _SearchSymbolShowSetting.m_iSymbolID == SymbolEx.m_SymbolInfo.SymbolID; });
                if(TargetSymbolShowSetting != null){
                    m_SymbolShowInfoAry[_iWheelIndex][iSymbolIndex].m_SymbolEx = SymbolEx;
					// Off-clipping copies are made for every configured off-clipping symbol, even
					// those without an animation flag.
					if(TargetSymbolShowSetting.m_bOffClipping){
						//創建OffClipping物件
						CreatOffClippingTform(SymbolEx, _iWheelIndex, iSymbolIndex);
					}
                    //如果該圖騰沒有需要播放的VFX就直接跳出
                    if(!m_SymbolShowInfoAry[_iWheelIndex][iSymbolIndex].m_bNeedShowSymbolAnim){
                        continue;
                    }

                    //檢查圖騰的SymbolID他到底該不該是出現這張圖騰
                    int iReplaceSymbolId = 0;
                    bool bIsIdReplace = false;
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(TargetSymbolShowSetting.m_iSymbolID , ref bIsIdReplace, ref iReplaceSymbolId);

					// Shine wins when it is configured and either this is a quick stop without
					// prewin or there is no stop animation. For example, a setting with both
					// prefabs plays the stop animation on a normal stop and the shine on such a
					// quick stop.
					if(TargetSymbolShowSetting.m_SymbolShinyPrefabTform != null && m_WheelBlockControllerEx.IsDoQuickStop && !m_WheelBlockControllerEx.IsPrewin 
                    || TargetSymbolShowSetting.m_SymbolShinyPrefabTform != null && TargetSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform == null ){
						//創建圖騰反光物件
						CreateShinyPrefabs(TargetSymbolShowSetting, SymbolEx, _iWheelIndex, iSymbolIndex);
					}else if(TargetSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null){
						//創建停輪動畫物件
						CreateStopAnim(TargetSymbolShowSetting, SymbolEx, _iWheelIndex, iSymbolIndex);
					}
                }
			}
        }

        /// <summary>
        /// Flushes sounds held back during a quick stop without prewin; if
        /// OnCheckPlayWheelStopAudio already played them, the list is empty and nothing repeats.
        /// </summary>
        protected virtual void AllWheelStopped(int _iCtrlIndex){
			PlayAllStopWheelTempAudio();
		}

		/// <summary>
		/// Resets the audio level and removes animations from every tracked cell showing the broken
		/// symbol ID, restoring its copy or symbol.
		/// </summary>
		protected virtual void RuleBreak(int _iSymbolId){
            m_iMultipleAudioLevel = 1;
			for(int iWheelCount = 0; iWheelCount < m_SymbolShowInfoAry.Length; iWheelCount ++){
				for(int iSymbolIndex = 0; iSymbolIndex < m_SymbolShowInfoAry[iWheelCount].Length; iSymbolIndex++ ){
					if(m_SymbolShowInfoAry[iWheelCount][iSymbolIndex].m_SymbolEx != null && m_SymbolShowInfoAry[iWheelCount][iSymbolIndex].m_SymbolEx.m_SymbolInfo.SymbolID == _iSymbolId){
						HideAnimaPrefab(iWheelCount, iSymbolIndex);
					}
				}
			}
		}
        #endregion

        #region Bingo
        /// <summary>
        /// Each list entry is one wheel, with 1 marking a winning visible row. Row r maps to sorted
        /// index r + OutOfTopSymbolAmount, e.g. row 0 with one hidden top row is index 1.
        /// </summary>
        protected virtual void SpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo){
            string sAudioKey = string.Empty;
        	for(int iWheelCount = 0; iWheelCount < _SymbolList.Count; iWheelCount ++){
				for(int iSymbolCount = 0; iSymbolCount < _SymbolList[iWheelCount].Length; iSymbolCount ++){
					if(_SymbolList[iWheelCount][iSymbolCount] == 1){
						int iSymbolIndex = iSymbolCount + m_WheelBlockControllerEx.WheelAry[iWheelCount].OutOfTopSymbolAmount;
                        // Skips cells with neither a recorded symbol nor a copy, i.e. cells never
                        // bound by the stop or setup passes.
                        if (!m_SymbolShowInfoAry[iWheelCount][iSymbolIndex].ActiveSelf())continue;
						// The setting is found from the controller's symbol at that index, and any
						// stop animation on the cell is removed before the bingo animation is
						// placed.
						UGUI_SymbolEx SymbolEx = m_WheelBlockControllerEx.WheelAry[iWheelCount].GetSymbolEx(iSymbolIndex);
                        SymbolShowSetting TargetSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) => {
                        return _SearchSymbolShowSetting.m_iSymbolID == SymbolEx.m_SymbolInfo.SymbolID; });

						//配置後立馬隱藏該圖騰
						HideAnimaPrefab(iWheelCount, iSymbolIndex);
                        if(TargetSymbolShowSetting != null){
                            //如果該圖騰是的Bingo Prefab是空的則跳過
                            if (TargetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                            {
                                CreateBingoAnim(TargetSymbolShowSetting, SymbolEx, iWheelCount, iSymbolIndex, _bIsShowSGBingo);
                            }
                            
							// Only the last non-empty key among the winning cells is kept, so one
							// bingo sound plays per call.
							if(TargetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty){
								sAudioKey = TargetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
							}
                        }
					}
				}
			}
			if(sAudioKey != string.Empty){
				PlayBingoTempAudio(sAudioKey);
			}
        }

        /// <summary>
        /// A null list while the game is ready to enter the SG is ignored entirely, including the
        /// after-despawn hook. A null list otherwise clears every cell.
        /// </summary>
        protected virtual void DeSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo){
            // 如果正在換場 但 _SymbolList 是空的 就不要做事
            if (MainGameHostEx.MonoRef.IsReadyToEnterSG() && _SymbolList == null)
            {
                return;
            }

            // 如果 _SymbolList 是空的 直接全部取消
            if (_SymbolList == null)
            {
                for(int iWheelCount = 0; iWheelCount < m_SymbolShowInfoAry.Length; iWheelCount ++){
                    for(int iSymbolIndex = 0; iSymbolIndex < m_SymbolShowInfoAry[iWheelCount].Length; iSymbolIndex++ ){				
                            HideAnimaPrefab(iWheelCount, iSymbolIndex);
                    }
                }
            }
            else
            {
                for (int iWheelCount = 0; iWheelCount < _SymbolList.Count; iWheelCount++)
                {
                    for (int iSymbolCount = 0; iSymbolCount < _SymbolList[iWheelCount].Length; iSymbolCount++)
                    {
                        if (_SymbolList[iWheelCount][iSymbolCount] == 1)
                        {
                            int iSymbolIndex = iSymbolCount + m_WheelBlockControllerEx.WheelAry[iWheelCount].OutOfTopSymbolAmount;
                            HideAnimaPrefab(iWheelCount, iSymbolIndex);
                        }
                    }
                }
            }
            AfterDespawnAllBingoPrefabs();
        }
        #endregion
        
        #region Function
        /// <summary>
        /// Returns null for indices past either upper bound.
        /// </summary>
        protected SymbolShowInfo GetTargetSymbolShowInfo(int _iWheelIndex, int _iSymbolIndex){
            if(_iWheelIndex >= m_SymbolShowInfoAry.GetLength(0)){
                return null;
            }
            if(_iSymbolIndex >= m_SymbolShowInfoAry[_iWheelIndex].Length){
                return null;
            }
            return m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex];
        }

		//關閉該格圖騰的動畫
		protected virtual void HideAnimaPrefab(int _iWheelIndex, int _iSortedIndex){
			// Does nothing unless the cell holds a stop or bingo animation, and the stop animation
			// is handled first. The stop hook gets the transform after it has gone back to the
			// pool.
			SymbolShowInfo TempSymbolShowInfo = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex];
			if(TempSymbolShowInfo.HaveAnimaPrefabTform())
			{
				//關閉停輪動畫
				if(TempSymbolShowInfo.m_WheelStopAnimaPrefabTform != null)
				{
					m_SymbolShowSpawnPool.Despawn(TempSymbolShowInfo.m_WheelStopAnimaPrefabTform.transform);
					StopWheelStopAnimaPrefab(TempSymbolShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID, TempSymbolShowInfo.m_WheelStopAnimaPrefabTform, _iWheelIndex, _iSortedIndex);
					TempSymbolShowInfo.m_WheelStopAnimaPrefabTform = null;
				}
				//關閉Bingo動畫
				else if(TempSymbolShowInfo.m_BingoAnimaPrefabTform != null)
				{
					m_SymbolShowSpawnPool.Despawn(TempSymbolShowInfo.m_BingoAnimaPrefabTform.transform);
					StopBingoAnimaPrefab(TempSymbolShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID, TempSymbolShowInfo.m_BingoAnimaPrefabTform, _iWheelIndex, _iSortedIndex);
					TempSymbolShowInfo.m_BingoAnimaPrefabTform = null;
				}
				//打開OffClipping(如果是Symbol是在Clipping裡顯示的話則會把UGUI_Symbol打開)
				if(TempSymbolShowInfo.m_OffClippingTform != null)
				{
					// Restores whichever stands for the cell: the off-clipping copy if one exists,
					// otherwise the reel symbol.
					TempSymbolShowInfo.m_OffClippingTform.gameObject.SetActive(true);
				}
				else if(TempSymbolShowInfo.m_SymbolEx != null)
				{
					TempSymbolShowInfo.m_SymbolEx.Show();
				}
			}
		}

		//放置反光動畫
		protected virtual void CreateShinyPrefabs(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex)
		{
			//生成Prefab
			Transform _ShinyPrefabTform = CreatPrefab(_SymbolShowSetting.m_SymbolShinyPrefabTform, m_SymbolShinyTform, _SymbolEx.transform.position, Vector3.one);
            // The fade target depends on what the prefab carries, SpriteRenderer first and then UI
            // Image; DOTween moves alpha from 0.8 to 0 over 0.3 seconds.
            SpriteRenderer _sprite = _ShinyPrefabTform.GetComponent<SpriteRenderer>();
            Image _image = _ShinyPrefabTform.GetComponent<Image>();
            if(_sprite!=null)
            {
                DOVirtual.Float(0.8f, 0, 0.3f, (float a) => {
                _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, a);
                }).OnComplete(()=> {
                    // Checked because a DespawnAll from ClearAllPrefab during the fade may already
                    // have returned the instance.
                    if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
                    {
                        m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
                    }
                });
            }
            else if (_image != null)
            {
                // Sizes the Image to its sprite before the fade.
                _image.SetNativeSize();
                DOVirtual.Float(0.8f, 0, 0.3f, (float a) => {
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, a);
                }).OnComplete(() => {
                    if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
                    {
                        m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
                    }
                });
            }
            else if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
            {
                // With no renderer to fade, the instance is returned at once.
                m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
            }
        }

		//放置停輪動畫
		protected virtual void CreateStopAnim(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex)
		{
			//生成Prefab
			Transform _StopWheelAnimPrefabTform = CreatPrefab(_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
			
			//紀錄Prefab
			m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex].m_WheelStopAnimaPrefabTform = _StopWheelAnimPrefabTform;	
			
			//等一格後關閉圖騰
			StartCoroutine(WaitToHideSymbol(_StopWheelAnimPrefabTform, _iWheelIndex, _iSymbolIndex));
			
			//觸發事件
			PlayWheelStopAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _StopWheelAnimPrefabTform, _iWheelIndex, _iSymbolIndex);
		}

		//放置BINGO動畫
		protected virtual void CreateBingoAnim(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex, bool _bIsShowSGBingo)
		{
			//生成Prefab
			Transform _BingoAnimaPrefabTform = CreatPrefab(_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
			
			//紀錄Prefab
			m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex].m_BingoAnimaPrefabTform = _BingoAnimaPrefabTform;	
			
			//等一格後關閉圖騰
			StartCoroutine(WaitToHideSymbol(_BingoAnimaPrefabTform, _iWheelIndex, _iSymbolIndex));

            //觸發事件
            if (_bIsShowSGBingo)
            {
                // SG bingo uses its own hook, which by default forwards to PlayBingoAnimaPrefab.
                PlayEnterSGBingoAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _BingoAnimaPrefabTform, _iWheelIndex, _iSymbolIndex);
            }
            else
            {
                PlayBingoAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _BingoAnimaPrefabTform, _iWheelIndex, _iSymbolIndex);
            }
		}

		/// <summary>
		/// Spawns from the pool under the given parent, then sets local scale and world position,
		/// so the position is exact whatever the parent's transform.
		/// </summary>
		protected Transform CreatPrefab(Transform _CreatPrefabTform, Transform _ParentTform, Vector3 _PosV3, Vector3 _ScaleV3){
			Transform _TempTform = m_SymbolShowSpawnPool.Spawn(_CreatPrefabTform, _ParentTform);
			_TempTform.localScale = _ScaleV3;
			_TempTform.position = _PosV3;
			return _TempTform;
		}

		/// <summary>
		/// Started by CreateStopAnim and CreateBingoAnim right after the instance is recorded. It
		/// waits until the end of the frame, then hides the cell's symbol and copy so the animation
		/// replaces them; if the instance was deactivated meanwhile, the symbol stays shown.
		/// </summary>
		protected IEnumerator WaitToHideSymbol(Transform _AnimaPrefabTform, int _iWheelIndex, int _iSortedIndex){
			yield return m_WaitForOneFrame;
			if(_AnimaPrefabTform.gameObject.activeSelf){
				HideSymbol(_iWheelIndex, _iSortedIndex);
			}
		}
		#endregion

		#region OffClipping Function
		/// <summary>
		/// Spawns a copy of the empty SpriteRenderer template under the off-clipping parent and
		/// gives it the symbol's sprite, its order and the clipping sorting layer. The hook runs
		/// before the cell stores the copy, and the original symbol is hidden afterwards. The
		/// cell's m_SymbolEx must already be set, as each caller here does.
		/// </summary>
		protected virtual void CreatOffClippingTform(UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSortedIndex){
			Transform _OffClippingTform = CreatPrefab(m_EmptyUISpriteTform, m_OffClippingSymbolTform, _SymbolEx.transform.position, Vector3.one);	
			SpriteRenderer CopySymbolRender = _OffClippingTform.GetComponent<SpriteRenderer>();
			if(CopySymbolRender != null){
				CopySymbolRender.sortingOrder = _SymbolEx.GetOrder();
				CopySymbolRender.sprite = _SymbolEx.GetSprite();
				CopySymbolRender.sortingLayerName = m_ClippingSortingLayer;
				CopySymbolRender.transform.position = _SymbolEx.transform.position;
			}

            AfterCreateOffClippingTform(_SymbolEx.m_SymbolInfo.SymbolID, _OffClippingTform, _iWheelIndex, _iSortedIndex);

            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_SymbolEx.Hide();
			m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_OffClippingTform = _OffClippingTform;	
		}
		#endregion
		
		#region Audio
		/// <summary>
		/// A multiple-stop setting takes priority and always queues a sound: the quick name during
		/// a quick stop without prewin, otherwise the base name plus the level. Otherwise the stop
		/// animation's key is queued if it is non-empty. Returns whether anything was queued.
		/// </summary>
		protected bool CheckStopAudio(SymbolShowSetting _SymbolShowSetting){
            if(_SymbolShowSetting.m_bMultipleStopAudio){
                if(m_WheelBlockControllerEx.IsDoQuickStop && !m_WheelBlockControllerEx.IsPrewin)
                {
                    AddStopWheelTempAudio(m_sMutipleQuickAudioName);
                }
                else
                {
                    AddStopWheelTempAudio(m_sMutipleAudioName + "_" + m_iMultipleAudioLevel);
                }
                return true;
            }
            if(_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey != string.Empty)
            {
                AddStopWheelTempAudio(_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey);
                return true;
            }
            return false;
		}

        protected void AddStopWheelTempAudio(string _sAudioKey){
            if(!m_StopWheelPlayAudioKey.Contains(_sAudioKey)){
                m_StopWheelPlayAudioKey.Add(_sAudioKey);
            }
        }

        /// <summary>
        /// Plays each queued key once through SlotAudioManager, then empties the queue.
        /// </summary>
        protected void PlayAllStopWheelTempAudio()
        {
            for (int i = 0; i < m_StopWheelPlayAudioKey.Count; ++i)
            {
                SlotAudioManager.Instance.PlayOnce(m_StopWheelPlayAudioKey[i]);
            }
            m_StopWheelPlayAudioKey.Clear();
        }
        #endregion

        #region Bingo Audio
        /// <summary>
        /// Plays immediately, but only if the key is not already in the shared list.
        /// </summary>
        protected void PlayBingoTempAudio(string _sAudioKey){
            if(!m_StopWheelPlayAudioKey.Contains(_sAudioKey)){
				SlotAudioManager.Instance.PlayOnce(_sAudioKey);
                m_StopWheelPlayAudioKey.Add(_sAudioKey);
            }
        }
        #endregion

        #region Clear Audio
        public void ClearAllTempAudio(){
            m_StopWheelPlayAudioKey.Clear();
        }
        #endregion

        #region Others
        /// <summary>
        /// Rebinds one cell. It drops the existing copy and reshows the old symbol, then binds the
        /// given symbol, or the controller's symbol at that index. It makes a copy for off-clipping
        /// settings or shows the symbol otherwise. Symbols without a setting are neither recorded
        /// nor shown.
        /// </summary>
        public void SetTargetSymbolShowInfo(int _iWheelIndex, int _iSymbolIndex, UGUI_SymbolEx _SymbolEx = null){
            SymbolShowInfo TargetInfo = GetTargetSymbolShowInfo(_iWheelIndex, _iSymbolIndex);
            if(TargetInfo.m_OffClippingTform != null){
                m_SymbolShowSpawnPool.Despawn(TargetInfo.m_OffClippingTform);
                TargetInfo.m_OffClippingTform = null;
                TargetInfo.m_SymbolEx.Show();
            }
            if(_SymbolEx == null){
                _SymbolEx = m_WheelBlockControllerEx.GetSymbolByIndex(_iWheelIndex, _iSymbolIndex);
            }
			SymbolShowSetting TargetSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) => {
				return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID; });
			if(TargetSymbolShowSetting != null){
                m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex].m_SymbolEx = _SymbolEx;
				if(TargetSymbolShowSetting.m_bOffClipping){
					//創建OffClipping物件
					CreatOffClippingTform(_SymbolEx, _iWheelIndex, _iSymbolIndex);
				}else{
                    _SymbolEx.Show();
                }
            }
        }

        /// <summary>
        /// Walks the visible rows of every wheel and makes copies for active, configured,
        /// off-clipping symbols; Init and OnReStartGame use it.
        /// </summary>
        public virtual void CreateAllShowingSymbolsOffclipping(){
            for(int iWheelIndex = 0; iWheelIndex < m_WheelBlockControllerEx.WheelAry.Length; iWheelIndex ++){
				int iVisibleSymbolAmount = m_WheelBlockControllerEx.WheelAry[iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[iWheelIndex].OutOfTopSymbolAmount;
				
				for(int iSymbolIndex = m_WheelBlockControllerEx.WheelAry[iWheelIndex].OutOfTopSymbolAmount; iSymbolIndex < iVisibleSymbolAmount; iSymbolIndex++ ){
					UGUI_SymbolEx SymbolEx = m_WheelBlockControllerEx.WheelAry[iWheelIndex].GetSymbolEx(iSymbolIndex);
					
					if(!SymbolEx.gameObject.activeSelf){
						continue;
					}
					
                    SymbolShowSetting TargetSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) => {
                            return _SearchSymbolShowSetting.m_iSymbolID == SymbolEx.m_SymbolInfo.SymbolID; });
					if(TargetSymbolShowSetting != null){
                        m_SymbolShowInfoAry[iWheelIndex][iSymbolIndex].m_SymbolEx = SymbolEx;
						if(TargetSymbolShowSetting.m_bOffClipping){
							//創建OffClipping物件
							CreatOffClippingTform(SymbolEx, iWheelIndex, iSymbolIndex);
						}
					}
                }
            }
        }

        /// <summary>
        /// Hides both the copy and the symbol of one cell, so the animation placed there is all
        /// that shows.
        /// </summary>
        public void HideSymbol(int _iWheelIndex, int _iSortedIndex){
			SymbolShowInfo TempSymbolShowInfo = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex];
			if(TempSymbolShowInfo.m_OffClippingTform != null){
				TempSymbolShowInfo.m_OffClippingTform.gameObject.SetActive(false);
			}
            if(TempSymbolShowInfo.m_SymbolEx != null){
			    TempSymbolShowInfo.m_SymbolEx.Hide();
            }
		}

        /// <summary>
        /// Cells with no recorded symbol are skipped.
        /// </summary>
        public void HideAllSymbol(){
            SymbolShowInfo TempSymbolShowInfo = null;
		    for(int iWheelCount = 0; iWheelCount < m_SymbolShowInfoAry.Length; iWheelCount ++){
				for(int iSymbolIndex = 0; iSymbolIndex < m_SymbolShowInfoAry[iWheelCount].Length; iSymbolIndex++ ){
                    TempSymbolShowInfo = m_SymbolShowInfoAry[iWheelCount][iSymbolIndex];
					if(TempSymbolShowInfo.m_SymbolEx != null){
                        if(TempSymbolShowInfo.m_OffClippingTform != null){
                            TempSymbolShowInfo.m_OffClippingTform.gameObject.SetActive(false);
                        }
                        if(TempSymbolShowInfo.m_SymbolEx != null){
                            TempSymbolShowInfo.m_SymbolEx.Hide();
                        }
					}
				}
			}
        }

		/// <summary>
		/// Returns early after OnDestroy nulls the array.
		/// </summary>
		public virtual void ClearAllPrefab(){
			if(m_SymbolShowInfoAry == null){
				return;
			}
            SymbolShowInfo TempSymbolShowInfo = null;
			for(int iWheelCount = 0; iWheelCount < m_SymbolShowInfoAry.Length; iWheelCount ++){
				for(int iSymbolIndex = 0; iSymbolIndex < m_SymbolShowInfoAry[iWheelCount].Length; iSymbolIndex++ ){
					TempSymbolShowInfo = m_SymbolShowInfoAry[iWheelCount][iSymbolIndex];
					// For each tracked cell, animations are removed, the symbol is reshown and the
					// state is cleared. Copies are not despawned one by one; the DespawnAll below
					// returns them along with shine and prewarmed instances.
					if(TempSymbolShowInfo.m_SymbolEx != null){
						HideAnimaPrefab(iWheelCount, iSymbolIndex);
						TempSymbolShowInfo.m_SymbolEx.Show();
						TempSymbolShowInfo.Reset();
					}
				}
            }
            m_SymbolShowSpawnPool.DespawnAll();
			AfterHideAllPrefab();
        }
        #endregion

        #region Close Function
        /// <summary>
        /// Serializable list type so the settings table can be edited in the inspector.
        /// </summary>
        [System.Serializable]
        public class ShowerReorderableListTable : ReorderableList<SymbolShowSetting>
        {
            
        }
        /// <summary>
        /// Inspector settings for one symbol ID.
        /// </summary>
        [System.Serializable]
        public class SymbolShowSetting{
            public int m_iSymbolID;
            /// <summary>
            /// Selects the leveled multiple-stop sound over the stop animation's own key.
            /// </summary>
            public bool m_bMultipleStopAudio;
            /// <summary>
            /// Draws this symbol as a SpriteRenderer copy outside the clipping area.
            /// </summary>
            public bool m_bOffClipping;
            public Transform m_SymbolShinyPrefabTform;
            public AnimaPrefabArgs m_StopWheelAnimaPrefabArgs;
            public AnimaPrefabArgs m_BingoAnimaPrefabArgs;
            /// <summary>
            /// Number of instances of each prefab prewarmed in Init.
            /// </summary>
            public int m_iInitCreatPrefabCount = 5;
        }

        [System.Serializable]
        public class AnimaPrefabArgs{
            public Transform m_AnimaPrefabTform;
            /// <summary>
            /// Empty means no sound; the code compares against string.Empty.
            /// </summary>
            public string m_sAudioKey = string.Empty;
        }

        /// <summary>
        /// Runtime state of one reel cell, cleared by ClearAllPrefab through Reset.
        /// </summary>
        protected class SymbolShowInfo{
            public UGUI_SymbolEx m_SymbolEx;

            public Transform m_OffClippingTform;

            public Transform m_WheelStopAnimaPrefabTform;
            public Transform m_BingoAnimaPrefabTform;

            /// <summary>
            /// Set by OnCheckPlayWheelStopAudio and read by SpawnWheelStopAnimaPrefab.
            /// </summary>
            public bool m_bNeedShowSymbolAnim;

            public void Reset(){
                m_SymbolEx = null;
                m_OffClippingTform = null;
                m_WheelStopAnimaPrefabTform = null;
                m_BingoAnimaPrefabTform = null;
                m_bNeedShowSymbolAnim = false;
            }

            public bool HaveAnimaPrefabTform(){
                if(m_WheelStopAnimaPrefabTform != null || m_BingoAnimaPrefabTform != null){
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Reports whether the cell is bound, not whether any GameObject is active.
            /// </summary>
            public bool ActiveSelf()
            {
                if (m_SymbolEx != null || m_OffClippingTform != null)
                {
                    return true;
                }
                return false;
            }
        }

		/// <summary>
		/// Empty hooks for subclasses; this one runs at the end of Init.
		/// </summary>
		protected virtual void InitialFinish(){
		}
		
		protected virtual void DeInitialFinish(){
			
		}

		protected virtual void OnPrepareSpinFinish(){
			
		}

		/// <summary>
		/// Called before the copy is stored on the cell and before the original symbol is hidden.
		/// </summary>
		public virtual void AfterCreateOffClippingTform(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex){

		}

		/// <summary>
		/// Called right after the stop animation is spawned and recorded.
		/// </summary>
		public virtual void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex){

		} 

		public virtual void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex){

		} 

        public virtual void PlayEnterSGBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            PlayBingoAnimaPrefab(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);
        }


        /// <summary>
        /// Called from HideAnimaPrefab after the instance has been returned to the pool.
        /// </summary>
        public virtual void StopWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex){

		} 

		public virtual void StopBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex){

        }

		/// <summary>
		/// Runs after each handled bingo despawn, but not on the early return.
		/// </summary>
		protected virtual void AfterDespawnAllBingoPrefabs(){
			
		} 

		/// <summary>
		/// Runs after ClearAllPrefab's DespawnAll.
		/// </summary>
		protected virtual void AfterHideAllPrefab(){
			
		}
		#endregion
	}
}
