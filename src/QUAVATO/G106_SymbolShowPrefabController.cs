/*
 * Drives the per-symbol animations and sounds of a slot wheel display. Each stopped symbol's spine
 * controller is recorded. The first scatter of a spin starts a polling coroutine that moves
 * finished "in" animations onto the looping "wait" animation. Each time a wheel stops, the class
 * decides whether stop audio and symbol animations are needed. It also configures bingo prefabs by
 * swapping little-symbol sprites and setting wild multiplier text, and it spawns and fades
 * multiplier wild overlays from positions pushed in through SetWildMultiplierInfo.
 * OnPrepareSpinFinish resets all of this per-spin state, and Start must cache the animation
 * lengths before any coroutine waits on them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;

namespace QUAVATO
{

    public class G106_SymbolShowPrefabController : UGUI_SymbolShowPrefabCtrl
    {
        #region Inspector

        [SerializeField]
        private Spine.Unity.SkeletonDataAsset m_ScatterSkeletonDataAsset;

        [SerializeField]
        private Spine.Unity.SkeletonDataAsset m_FeatureWildSkeletonDataAsset;

        [SerializeField]
        private G106_LockFrameManager m_LockFrameManager;

        [SerializeField]
        private SpawnPool m_MultiplierWildSpawnPool;

        [SerializeField]
        private GameObject m_FeatureWildGObj;

        #endregion Inspector

        #region Variable

        /// <summary>
        /// Per-spin multiplier wilds, where x is the wheel index and y the sorted index into
        /// m_SymbolShowInfoAry. Bingo text and overlay spawning read this list in insertion order,
        /// and OnPrepareSpinFinish empties it.
        /// </summary>
        private List<MultiplierWildInfo>    m_MultiplierWildInfoList            = new List<MultiplierWildInfo>();
        /// <summary>
        /// Symbol IDs whose bingo prefab gets its sprite changed through
        /// LittleSymbolShowCtrl.ChangeSymbol in PlayBingoAnimaPrefab.
        /// </summary>
        private int[]                       m_iLittleSymbolIDAry                = { 15, 16, 17, 18, 19, 20 };
        private int                         m_iScatterSymbolID                  = 2;
        private int                         m_iWildSymbolID                     = 1;
        private string                      m_sScatterWheelStopAnimaName        = "in";
        private string                      m_sScatterLoopAnimaName             = "wait";
        /// <summary>
        /// Holds a spine animation name, not a float. Its cached length sets how long
        /// HideFeatureWildSymbol waits and the final wait in ShowWildMultiplierInfo.
        /// </summary>
        private string                      m_fFeatureWildWheelStopAnimName     = "animation";
        private float                       m_fFadeOutDuration                  = 0.5f;
        private float                       m_fFeatureWildShowMultiplierGapTime = 1f;
        /// <summary>
        /// Set by the first scatter stop of a spin so that only one loop coroutine is started.
        /// OnPrepareSpinFinish clears it.
        /// </summary>
        private bool                        m_bIsFirstPlayLoopAnima             = false;


        /// <summary>
        /// When true, visible symbols that sit inside a lock frame skip the stop-audio check in
        /// OnCheckPlayWheelStopAudio.
        /// </summary>
        public bool                         m_IsFreeGame                        = false;
        private float                       m_fScatterWheelStopAnimaDuration;
        private float                       m_fScatterLoopAnimaDuration;
        private float                       m_fFeatureWildWheelStopAnimDuration;
        private Coroutine                   m_PlayScatterLoopAnimaCoroutine;
        /// <summary>
        /// Spine controllers of the prefabs passed to PlayWheelStopAnimaPrefab this spin. The
        /// scatter loop coroutine polls this list.
        /// </summary>
        private List<SpineAnimationCtrl>    m_ScatterSpineAnimationCtrlLst      = new List<SpineAnimationCtrl>();


        #endregion Variable

        #region Method

        /// <summary>
        /// Caches animation lengths from the skeleton data. Each FindAnimation result is used
        /// directly, so every named animation must exist in its asset.
        /// </summary>
        private void Start()
        {
            m_fScatterWheelStopAnimaDuration        = m_ScatterSkeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(m_sScatterWheelStopAnimaName).Duration;
            m_fScatterLoopAnimaDuration             = m_ScatterSkeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(m_sScatterLoopAnimaName).Duration;
            m_fFeatureWildWheelStopAnimDuration     = m_FeatureWildSkeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(m_fFeatureWildWheelStopAnimName).Duration;
        }

        /// <summary>
        /// Per-spin reset. Without stopping the coroutine, the endless scatter loop from the
        /// previous spin would keep polling alongside the next one.
        /// </summary>
        protected override void OnPrepareSpinFinish()
        {
            m_MultiplierWildSpawnPool.DespawnAll();
            m_bIsFirstPlayLoopAnima = false;
            m_ScatterSpineAnimationCtrlLst.Clear();
            m_MultiplierWildInfoList.Clear();
            if (m_PlayScatterLoopAnimaCoroutine != null)
            {
                StopCoroutine(m_PlayScatterLoopAnimaCoroutine);
            }
        }



        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // Recorded for every symbol ID, so the polling loop checks all stopped prefabs, not
            // just scatters.
            m_ScatterSpineAnimationCtrlLst.Add(_PrefabTform.GetComponent<SpineAnimationCtrl>());

            // Later scatters in the same spin only get recorded. The already-running coroutine
            // picks them up on its next pass.
            if (m_iScatterSymbolID == _iSymbolId && !m_bIsFirstPlayLoopAnima)
            {
                m_bIsFirstPlayLoopAnima = true;

                m_ScatterSpineAnimationCtrlLst.Add(_PrefabTform.GetComponent<SpineAnimationCtrl>());
                if (m_PlayScatterLoopAnimaCoroutine != null)
                {
                    StopCoroutine(m_PlayScatterLoopAnimaCoroutine);
                }
                m_PlayScatterLoopAnimaCoroutine = StartCoroutine(PlayScatterSymbolLoopAnima());
            }
        }



        /// <summary>
        /// Waits one "in" length, then on each pass switches any recorded controller whose track 0
        /// is still on "in" and has played it through to the looping "wait", and sleeps one "wait"
        /// length. Example: with "in" at 1.0s and "wait" at 2.0s, checks happen at 1.0s, 3.0s and
        /// 5.0s, so an "in" that ends at 2.5s holds until 3.0s. It never exits by itself and must
        /// be stopped.
        /// </summary>
        private IEnumerator PlayScatterSymbolLoopAnima()
        {
            yield return new WaitForSeconds(m_fScatterWheelStopAnimaDuration);
            while (true)
            {
                for (int i = 0; i < m_ScatterSpineAnimationCtrlLst.Count; i++)
                {
                    // Entries are null when a prefab carries no SpineAnimationCtrl, so they are
                    // skipped.
                    if (m_ScatterSpineAnimationCtrlLst[i] != null)
                    {
                        if (m_ScatterSpineAnimationCtrlLst[i].GetSpineAnime.state.GetCurrent(0).Animation.Name == m_sScatterWheelStopAnimaName && m_ScatterSpineAnimationCtrlLst[i].GetSpineAnime.state.GetCurrent(0).TrackTime >= m_ScatterSpineAnimationCtrlLst[i].GetSpineAnime.state.GetCurrent(0).Animation.Duration)
                        {
                            m_ScatterSpineAnimationCtrlLst[i].GetSpineAnime.state.SetAnimation(0, m_sScatterLoopAnimaName, true);
                        }
                    }
                }
                yield return new WaitForSeconds(m_fScatterLoopAnimaDuration);

            }
        }



        /// <summary>
        /// _SymbolList is indexed as [wheel][visible row], where a value of 1 marks a winning cell.
        /// For each active winning cell, the current prefab is hidden and a bingo prefab is spawned
        /// if one is configured. An audio key is remembered, and only the last key found is played
        /// once after the scan.
        /// </summary>
        protected override void SpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            string _sTempAudioKey = string.Empty;
            for (var r = 0; r < _SymbolList.Count; r++)
            {

                for(int c = 0; c < _SymbolList[r].Length; ++c)
                {
                    if (_SymbolList[r][c] == 1)
                    {
                        // Converts a visible row to an index in the sorted arrays. Example: with
                        // OutOfTopSymbolAmount 1 and c 0, _iIndex is 1.
                        int _iIndex = c + m_WheelBlockControllerEx.WheelAry[r].OutOfTopSymbolAmount;

                        // Inactive cells get nothing: no hide, no bingo prefab and no audio key.
                        if (!m_SymbolShowInfoAry[r][_iIndex].ActiveSelf())
                        {
                            continue;
                        }

                        UGUI_SymbolEx _SymbolEx = m_WheelBlockControllerEx.WheelAry[r].GetSymbolEx(_iIndex);
                        SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                        {
                            return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID;
                        });

                        HideAnimaPrefab(r, _iIndex);

                        if (_SymbolShowSetting != null)
                        {
                            if (_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                            {
                                CreateBingoAnim(_SymbolShowSetting, _SymbolEx, r, _iIndex, _bIsShowSGBingo);
                            }

                            if (_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty)
                            {
                                // Checked after CreateBingoAnim, so a scatter still animates but
                                // does not supply its audio key unless scatter bingo is being
                                // shown.
                                if (m_WheelBlockControllerEx.WheelAry[r].GetSymbolEx(_iIndex).m_SymbolInfo.SymbolID == m_iScatterSymbolID && !_bIsShowSGBingo)  
                                {
                                    continue;
                                }
                                _sTempAudioKey = _SymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                            }
                        }
                    }
                }
            }

            // Stays empty when no matched cell had a usable key, and then no bingo audio plays.
            if (_sTempAudioKey != string.Empty)
            {
                PlayBingoTempAudio(_sTempAudioKey);
            }
        }



        /// <summary>
        /// For the little-symbol IDs, swaps the prefab's sprite. For the wild ID, hides the text,
        /// fires the Bingo trigger, and shows the text again only when a recorded multiplier
        /// matches this wheel and sorted index. Example: an entry at (2,3) with 5 shows "x5" on the
        /// wild at wheel 2, sorted index 3. The first matching entry wins.
        /// </summary>
        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            for (int i = 0; i < m_iLittleSymbolIDAry.Length; i++)
            {
                if (m_iLittleSymbolIDAry[i] == _iSymbolId)
                {
                    _PrefabTform.GetComponent<LittleSymbolShowCtrl>().ChangeSymbol(_iSymbolId);
                }
            }
            
            if(_iSymbolId == m_iWildSymbolID)
            {
                Text _Text = _PrefabTform.GetComponentInChildren<Text>(true);
                _Text.gameObject.SetActive(false);
                _PrefabTform.GetComponent<Animator>().SetTrigger(G106_WildSymbolTrigger.Bingo.ToString());
                for(int i = 0; i < m_MultiplierWildInfoList.Count; i++)
                {
                    MultiplierWildInfo _MultiplierWildInfo = m_MultiplierWildInfoList[i];
                    if ((int)_MultiplierWildInfo.m_WildPosV2.x == _iWheelIndex && (int)_MultiplierWildInfo.m_WildPosV2.y == _iSortedIndex)
                    {
                        _Text.gameObject.SetActive(true);
                        _Text.text = "x" + _MultiplierWildInfo.m_iMultiplier.ToString();
                        return;
                    }
                }
            }
        }



        /// <summary>
        /// Entries are appended without merging duplicates, and their order sets the reveal order
        /// in ShowWildMultiplierInfo.
        /// </summary>
        public void SetWildMultiplierInfo(Vector2 _WildPosV2, int _iMultiplier)
        {
            MultiplierWildInfo _MultiplierWildInfo = new MultiplierWildInfo(_WildPosV2, _iMultiplier);
            m_MultiplierWildInfoList.Add(_MultiplierWildInfo);
        }



        private class MultiplierWildInfo
        {
            public Vector2 m_WildPosV2 = Vector2.zero;
            public int m_iMultiplier;
            public MultiplierWildInfo(Vector2 _WildPosV2, int _iMultiplier)
            {
                m_WildPosV2 = _WildPosV2;
                m_iMultiplier = _iMultiplier;
            }
        }



        /// <summary>
        /// Spawns one pooled overlay per recorded multiplier wild at that symbol's position. Each
        /// gets "x" plus the multiplier and the In trigger, spaced by the gap time, and then a
        /// final wait of one feature wild animation length follows. Example: with three entries and
        /// a 1s gap, spawns happen at 0s, 1s and 2s before the final wait. An empty list gives only
        /// the final wait.
        /// </summary>
        public IEnumerator ShowWildMultiplierInfo()
        {
            for (int i = 0; i < m_MultiplierWildInfoList.Count; i++)
            {
                if(i != 0)
                {
                    yield return new WaitForSeconds(m_fFeatureWildShowMultiplierGapTime);
                }
                SlotAudioManager.Instance.PlayOnce(G106_AudioKey.free_game_wild_multiplier.ToString());
                MultiplierWildInfo _MultiplierWildInfo  = m_MultiplierWildInfoList[i];
                Transform _MultiplierWildTform          = m_MultiplierWildSpawnPool.Spawn(m_FeatureWildGObj);
                // The float position is truncated to array indices, so positions must hold whole
                // numbers.
                _MultiplierWildTform.SetParent(m_SymbolShowInfoAry[(int)_MultiplierWildInfo.m_WildPosV2.x][(int)_MultiplierWildInfo.m_WildPosV2.y].m_SymbolEx.transform);
                _MultiplierWildTform.localPosition      = Vector3.zero;
                _MultiplierWildTform.localScale         = Vector3.one;

                SpineAnimationCtrl  _SpineAnimationCtrl = _MultiplierWildTform.GetComponentInChildren<SpineAnimationCtrl>(true);
                // Pool instances can be reused, so the spine state is reset before the controller
                // is disabled.
                _SpineAnimationCtrl.ResetSpineAnima();
                _SpineAnimationCtrl.enabled             = false;

                Text _Text              = _MultiplierWildTform.GetComponentInChildren<Text>(true);
                _Text.text              = "x" + _MultiplierWildInfo.m_iMultiplier.ToString();
                _Text.gameObject.SetActive(true);
                _MultiplierWildTform.GetComponent<Animator>().SetTrigger(G106_WildSymbolTrigger.In.ToString());
            }

            yield return new WaitForSeconds(m_fFeatureWildWheelStopAnimDuration);
        }
        #endregion Method



        /// <summary>
        /// Polls every frame until the wheel-stop prefab's spine time reaches the cached feature
        /// wild length. It then fades the mesh material alpha from 1 to 0 over m_fFadeOutDuration,
        /// and after the same delay hides the prefab. If there is no MeshRenderer, nothing is faded
        /// or hidden.
        /// </summary>
        public IEnumerator HideFeatureWildSymbol(int _iWheelIndex, int _iSortedIndex)
        {
            SpineAnimationCtrl _SpineAnimationCtrl  = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_WheelStopAnimaPrefabTform.GetComponentInChildren<SpineAnimationCtrl>(true);
            MeshRenderer _MeshRenderer              = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_WheelStopAnimaPrefabTform.GetComponentInChildren<MeshRenderer>(true);

            while (_SpineAnimationCtrl.GetAnimationTime() < m_fFeatureWildWheelStopAnimDuration)
            {
                yield return null;
            }

            if (_MeshRenderer != null)
            {
                // The skeleton stays disabled for the whole fade. The delayed call below
                // re-enables it.
                _SpineAnimationCtrl.GetSpineAnime.enabled = false;
                Color _Color                    = new Color(1, 1, 1, 1);
                DOVirtual.Float(1f, 0f, m_fFadeOutDuration, (_fAlpha)=> 
                {
                    _Color.a                = _fAlpha;
                    _MeshRenderer.material.color     = _Color;
                });

                DOVirtual.DelayedCall(m_fFadeOutDuration, () =>
                {
                    HideAnimaPrefab(_iWheelIndex, _iSortedIndex);
                    // Alpha and the skeleton are restored after hiding, so the prefab is opaque
                    // and animating the next time it is shown.
                    _Color.a                        = 1f;
                    _MeshRenderer.material.color    = _Color;
                    _SpineAnimationCtrl.GetSpineAnime.enabled = true;
                });
            }
        }
        #region Method


        /// <summary>
        /// Despawns the multiplier overlays, which live in their own pool, before clearing the base
        /// prefabs.
        /// </summary>
        public void ClearAllAnim()
        {
            m_MultiplierWildSpawnPool.DespawnAll();
            ClearAllPrefab();
        }

        /// <summary>
        /// Ignores its arguments and only clears queued temp audio.
        /// </summary>
        public override void StopBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            ClearAllTempAudio();
        }
        #endregion Method



        /// <summary>
        /// Sends the stopped wheel's visible IDs to the rule object. Then each visible symbol that
        /// passes CheckSymbolShow and has a setting picks its stop audio: from the replacement
        /// setting when a replacement applies, or from its own setting unless it is a free-game
        /// symbol inside a lock frame. The return is true when any symbol queued stop audio, which
        /// also raises m_iMultipleAudioLevel up to m_iMaxAudioLevel.
        /// </summary>
        protected override bool OnCheckPlayWheelStopAudio(int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry, short[] _SpecialStopAry)
        {
            // The visible range is [OutOfTopSymbolAmount, OutOfTopSymbolAmount +
            // VisibleSymbolAmount). Example: with 1 above the top and 3 visible, indices 1 to 3
            // are checked.
            int _iStopIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            List<int> _SymbolIdList = new List<int>();
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _iStopIndex; i++)
            {
                _SymbolIdList.Add(_SortedSymbolAry[i].m_SymbolInfo.SymbolID);
            }
            m_SymbolShowPrefabRule.SetSingleWheelData(_iWheelIndex, _SymbolIdList.ToArray());

            m_bIsHaveShowAnimOnReel = false;
            // Not reset per symbol, so a symbol that skips the check keeps the previous value. The
            // reel flag below ORs each value in.
            bool _bIsHaveShowAnim = false;
            int _iReplaceSymbolId = 0;
            bool _bIsNeedReplace = false;
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _iStopIndex ; i++)
            {
                UGUI_SymbolEx _SymbolEx = _SortedSymbolAry[i];
                if (!m_SymbolShowPrefabRule.CheckSymbolShow(_iWheelIndex, _SymbolEx.m_SymbolInfo.SymbolID))
                {
                    continue;
                }

                SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                {
                    return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID;
                });

                if (_SymbolShowSetting != null)
                {
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(_SymbolShowSetting.m_iSymbolID, ref _bIsNeedReplace, ref _iReplaceSymbolId);
                    if (_bIsNeedReplace)
                    {
                        SymbolShowSetting _ReplaceSymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                        {
                            return _SearchSymbolShowSetting.m_iSymbolID == _iReplaceSymbolId;
                        });
                        // When a symbol is replaced, the stop audio comes from the replacement's
                        // setting; without one in the list, no stop sound is queued.
                        _bIsHaveShowAnim = _ReplaceSymbolShowSetting != null && CheckStopAudio(_ReplaceSymbolShowSetting);
                    }
                    else
                    {
                        // The lock-frame check only runs in free game, and symbols inside a lock
                        // frame queue no stop audio.
                        if (!m_IsFreeGame || !m_LockFrameManager.CheckSymbolIntoTheLockFrame(_iWheelIndex, i))
                        {
                            _bIsHaveShowAnim = CheckStopAudio(_SymbolShowSetting);
                        }
                    }

                    if (_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null || _SymbolShowSetting.m_SymbolShinyPrefabTform != null)
                    {
                        m_SymbolShowInfoAry[_iWheelIndex][i].m_bNeedShowSymbolAnim = true;
                    }

                    m_bIsHaveShowAnimOnReel = _bIsHaveShowAnim || m_bIsHaveShowAnimOnReel;
                }
            }


            // Some preWin symbols need to play audio
            if (!m_WheelBlockControllerEx.IsDoQuickStop || (m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin == true))
            {
                // Queued stop audio plays on normal stops, and on quick stops only during a
                // prewin.
                PlayAllStopWheelTempAudio();
            }

            if (m_bIsHaveShowAnimOnReel)
            {
                // Example: at level 2 with a max of 3 it becomes 3, and further stops keep it at
                // 3.
                m_iMultipleAudioLevel++;
                if (m_iMultipleAudioLevel > m_iMaxAudioLevel)
                {
                    m_iMultipleAudioLevel = m_iMaxAudioLevel;
                }
            }

            return m_bIsHaveShowAnimOnReel;
        }
    }

}
