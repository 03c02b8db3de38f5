/*
 * Manages the extra visuals drawn over slot symbols after wheels stop and while wins are shown,
 * limited to the rows that the clouds controller reports as open. When a wheel stops,
 * OnCheckPlayWheelStopAudio passes that wheel's open rows to the show rule and flags the rows that
 * need animation. SpawnWheelStopAnimaPrefab then builds off-clipping copies, fading shiny
 * overlays, lanterns and stop animations for the flagged rows. SpawnBingoAnimaPrefab clears each
 * winning row through HideAnimaPrefab before spawning its win animation. Each row's spawned
 * transforms are tracked in m_SymbolShowInfoAry and go back to the spawn pool through the clear
 * and kill methods. Scatter stop prefabs detached by SetTargetSymbolShowInfoByID wait in a side
 * list until one of those clears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QUAVATO;
using QUAVATO.SlotGameEx;
using DG.Tweening;

namespace QUAVATO
{
    public class G92_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// Entry k holds the symbol for ID 4 + k, filled in by InitialFinish.
        /// SetTargetSymbolShowInfoByID relies on that offset when it indexes by SymbolID - 4.
        /// </summary>
        [SerializeField]
        UGUI_SymbolEx[] m_LanterSymbolAry;
        /// <summary>
        /// Scatter stop prefabs detached from their rows. They are despawned oldest first by
        /// ClearAllPrefab, by ClearCloudHideSymbolsPrefabs when a covered row was empty, and one at
        /// a time when a lantern switches to a scatter win.
        /// </summary>
        List<Transform> m_ScatterStopChildList = new List<Transform>();
        /// <summary>
        /// Animation controller of the first scatter that started playing. Later scatter loops
        /// start from its loop time; it is reset to null by the clears.
        /// </summary>
        G92_AnimSymCtrl m_FirstScatter;
        /// <summary>
        /// Scale given to spawned sprite copies and shiny overlays; its z stays 0.
        /// </summary>
        Vector3 m_HundredVec = new Vector3(100, 100);


        protected override void InitialFinish()
        {
            for (int i = 0; i < m_LanterSymbolAry.Length; i++)
            {
                // Symbol info IDs 4, 5, 6 … are assigned in array order, which sets the ID to
                // index mapping used elsewhere.
                SymbolInfomation _info = m_WheelBlockControllerEx.GetSymbolInfo((short)(4 + i));
                m_LanterSymbolAry[i].ChangeSymbol(_info);
            }

        }

        protected override void DeInitialFinish()
        {
            // Drops every handler the wheel controller holds on this event, not only ones added
            // here.
            m_WheelBlockControllerEx.Event_CheckAndShowCustomStopEffect = null;
        }

        /// <summary>
        /// Walks every wheel's open rows and records the active symbols that have a show setting.
        /// Those with off-clipping enabled also get a sprite copy.
        /// </summary>
        public override void CreateAllShowingSymbolsOffclipping()
        {
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                int _sortedSymbolAmount = m_WheelBlockControllerEx.WheelAry[i].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount;
                // Example: 3 visible rows, 1 row above the top and 2 open frames give a start of
                // 2. The loop covers rows 1 to 3, and only rows 2 and 3 pass the check below.
                int _openStartIndex = m_WheelBlockControllerEx.WheelAry[i].VisibleSymbolAmount - G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(i) + 1;
                for (int j = m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount; j < _sortedSymbolAmount; j++)
                {
                    if (j < _openStartIndex)
                        continue;

                    UGUI_SymbolEx _symbolEx = m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(j);
                    // Inactive symbols are skipped, so their slots keep whatever symbol reference
                    // they already had.
                    if (_symbolEx.gameObject.activeSelf == false)
                        continue;

                    SymbolShowSetting _setting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == _symbolEx.m_SymbolInfo.SymbolID; });
                    if (_setting != null)
                    {
                        // The reference must be stored before CreatOffClippingTform runs, because
                        // that method hides the symbol through this slot.
                        m_SymbolShowInfoAry[i][j].m_SymbolEx = _symbolEx;
                        if (_setting.m_bOffClipping)
                            CreatOffClippingTform(_symbolEx, i, j);
                    }
                }
            }
        }
        public override void ClearAllPrefab()
        {
            // Resets the first scatter so the next round's loops start from 0, then returns every
            // detached scatter prefab to the pool.
            base.ClearAllPrefab();
            m_FirstScatter = null;
            for (; m_ScatterStopChildList.Count > 0;)
            {
                m_SymbolShowSpawnPool.Despawn(m_ScatterStopChildList[0]);
                m_ScatterStopChildList.RemoveAt(0);
            }
        }

        #region Override
        /// <summary>
        /// Rows at or below the open start receive a world-space sprite copy of the UI symbol. The
        /// copy takes the symbol's sprite, order and position on the clipping sorting layer, and
        /// the UI symbol is then hidden.
        /// </summary>
        protected override void CreatOffClippingTform(UGUI_SymbolEx Sym, int WheelIndex, int SortedIndex)
        {
            // Same open-start rule as CreateAllShowingSymbolsOffclipping, so covered rows never
            // receive a copy.
            int _openStartIndex = m_WheelBlockControllerEx.WheelAry[WheelIndex].VisibleSymbolAmount - G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(WheelIndex) + 1;
            if (SortedIndex < _openStartIndex)
                return;
            // If the pooled prefab has no SpriteRenderer, it is still stored and passed on, just
            // without the sprite fields set.
            Transform tform = CreatPrefab(m_EmptyUISpriteTform, m_OffClippingSymbolTform, Sym.transform.position, m_HundredVec);

            var _spriteRenderer = tform.GetComponent<SpriteRenderer>();
            if (_spriteRenderer != null)
            {
                _spriteRenderer.sortingOrder = Sym.GetOrder();
                _spriteRenderer.sprite = Sym.GetSprite() as Sprite;
                _spriteRenderer.sortingLayerName = m_ClippingSortingLayer;
                _spriteRenderer.transform.position = Sym.transform.position;
            }

            AfterCreateOffClippingTform(Sym.m_SymbolInfo.SymbolID, tform, WheelIndex, SortedIndex);
            // Uses the slot's recorded symbol, so callers must set m_SymbolEx first; a null
            // reference there throws.
            m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_SymbolEx.Hide();
            m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_OffClippingTform = tform;
        }
        /// <summary>
        /// Removes the row's current stop or win animation and restores whatever should be visible
        /// beneath it, either the off-clipping copy or the symbol.
        /// </summary>
        protected override void HideAnimaPrefab(int WheelIndex, int SortedIndex)
        {
            var _showInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
            if (_showInfo.HaveAnimaPrefabTform())
            {
                if (_showInfo.m_WheelStopAnimaPrefabTform != null)
                {
                    var _scatParticle = _showInfo.m_WheelStopAnimaPrefabTform.GetComponent<G92_AnimSymCtrl>();
                    if (_scatParticle != null)
                    {
                        // A scatter that is still playing is not removed here. Its completion
                        // callback later runs OnScatterStopAnimStop, which calls this method again
                        // for the same row.
                        if (_scatParticle.IsAnimEnd)
                        {
                            m_SymbolShowSpawnPool.Despawn(_showInfo.m_WheelStopAnimaPrefabTform.transform);
                            if (_showInfo.m_SymbolEx != null)
                                StopWheelStopAnimaPrefab(_showInfo.m_SymbolEx.m_SymbolInfo.SymbolID, _showInfo.m_WheelStopAnimaPrefabTform, WheelIndex, SortedIndex);

                            _showInfo.m_WheelStopAnimaPrefabTform = null;
                        }
                        else
                        {
                            // Assignment replaces any handler already on this event rather than
                            // adding to it.
                            _scatParticle.Event_AnimComplete = OnScatterStopAnimStop;
                        }
                    }
                    else
                    {
                        // Prefabs without a G92_AnimSymCtrl are stopped first and then despawned.
                        // This branch reads m_SymbolEx without a null check.
                        StopWheelStopAnimaPrefab(_showInfo.m_SymbolEx.m_SymbolInfo.SymbolID, _showInfo.m_WheelStopAnimaPrefabTform, WheelIndex, SortedIndex);
                        m_SymbolShowSpawnPool.Despawn(_showInfo.m_WheelStopAnimaPrefabTform.transform);
                        _showInfo.m_WheelStopAnimaPrefabTform = null;
                    }

                }
                else if (_showInfo.m_BingoAnimaPrefabTform != null)
                {

                    StopBingoAnimaPrefab(_showInfo.m_SymbolEx.m_SymbolInfo.SymbolID, _showInfo.m_BingoAnimaPrefabTform, WheelIndex, SortedIndex);
                    m_SymbolShowSpawnPool.Despawn(_showInfo.m_BingoAnimaPrefabTform.transform);
                    _showInfo.m_BingoAnimaPrefabTform = null;

                    // A Special symbol's win animation hides its lantern, so the lantern and the
                    // wheel symbol are shown again after that animation is removed.
                    if (_showInfo.m_SymbolEx.m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
                    {
                        G92_GameManager.Instance.LanternsCtrl.ShowTargetLantern(WheelIndex, SortedIndex);
                        m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex).Show();
                    }
                }
            }

            // This restore step runs even when a scatter animation was left playing above.
            if (_showInfo.m_OffClippingTform != null)
            {
                _showInfo.m_OffClippingTform.gameObject.SetActive(true);
            }
            else if (_showInfo.m_SymbolEx != null)
            {
                _showInfo.m_SymbolEx.Show();
                m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex).Show();
            }
            else
            {
                m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex).Show();
            }

        }
        /// <summary>
        /// Returns whether the stop effect audio should play for this wheel. Along the way it gives
        /// the show rule the IDs of the open rows and flags the rows that SpawnWheelStopAnimaPrefab
        /// will animate.
        /// </summary>
        protected override bool OnCheckPlayWheelStopAudio(int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry, short[] SpecialStopAry)
        {
            //檢查這個轉輪滾停的Symbol是否需要撥放目前正在停的轉輪的音效。
            bool _bPlayWheelStopEffectAudio = false;

            G92_WheelEx _wheelEx = m_WheelBlockControllerEx.WheelAry[WheelIndex] as G92_WheelEx;
            int _columnCount = G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(WheelIndex);
            // Unlike the open-start formula elsewhere, this adds the rows above the top. Example:
            // 3 visible rows, 1 above the top and 2 open frames give rows 2 and 3.
            int _columnStartIndex = _wheelEx.VisibleSymbolAmount - _columnCount + _wheelEx.OutOfTopSymbolAmount;
            int[] _newSymbolArray = new int[_columnCount];
            for (int i = 0; i < _columnCount; i++)
            {
                _newSymbolArray[i] = SortedSymbolAry[i + _columnStartIndex].m_SymbolInfo.SymbolID;
            }
            // The rule receives this wheel's data before CheckSymbolShow queries it in the loop
            // below.
            m_SymbolShowPrefabRule.SetSingleWheelData(WheelIndex, _newSymbolArray);
            int _iReplaceSymbolId = 0;
            bool _bIsReplaceSymbol = false;

            for (int i = _columnStartIndex; i < _columnCount + _columnStartIndex; i++)
            {
                UGUI_SymbolEx _symbolEx = SortedSymbolAry[i];
                if (m_SymbolShowPrefabRule.CheckSymbolShow(WheelIndex, _symbolEx.m_SymbolInfo.SymbolID) == false)
                    continue;

                //先抓取Inspector上Symbol設定
                //檢查目前的Symbol是否有特別設定。
                SymbolShowSetting setting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == _symbolEx.m_SymbolInfo.SymbolID; });

                if (setting != null)
                {
                    // Fills the two ref values: whether this ID is replaced, and by which ID.
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(setting.m_iSymbolID, ref _bIsReplaceSymbol, ref _iReplaceSymbolId);

                    //檢查目前的Symbol和將生成的Symbol ID 是不是一樣，如果是重複的Symbol則後面的SymbolShowSetting會被覆蓋，導致撥放時間異常。
                    if (_bIsReplaceSymbol)
                    {
                        SymbolShowSetting settingPrefab = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == _iReplaceSymbolId; });
                        // The returned flag is overwritten by each qualifying row, so the last
                        // such row decides it.
                        _bPlayWheelStopEffectAudio = CheckStopAudio(settingPrefab);
                    }
                    else
                        _bPlayWheelStopEffectAudio = CheckStopAudio(setting);

                    if (setting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null || setting.m_SymbolShinyPrefabTform != null)
                    {
                        // This flag is the gate that SpawnWheelStopAnimaPrefab checks before
                        // creating shiny or stop animations.
                        m_SymbolShowInfoAry[WheelIndex][i].m_bNeedShowSymbolAnim = true;
                    }
                }
            }

            // The condition reduces to: no quick stop, or a prewin. Only a quick stop without a
            // prewin skips the temporary stop audio.
            if (!m_WheelBlockControllerEx.IsDoQuickStop || (m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin))
                PlayAllStopWheelTempAudio();

            // Rows that fail the rule or have no setting leave the flag untouched, and it stays
            // false if no row qualifies.
            return _bPlayWheelStopEffectAudio;
        }
        /// <summary>
        /// For each open row that has a setting, this records the symbol and optionally makes an
        /// off-clipping copy. Rows flagged by OnCheckPlayWheelStopAudio then get a shiny overlay or
        /// a stop animation, or, for Special symbols, a lantern.
        /// </summary>
        protected override void SpawnWheelStopAnimaPrefab(int WheelCtrlIndex, int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry)
        {
            //生成當前轉輪可見的Symbol動畫。
            //生成Symbol前先向Spawnpool抓取動畫Prefab，成功抓到Pefab後會再檢查Prefab內是否有Animator，有Animator就要撥放指定的動畫階層。
            G92_WheelEx _wheelEx = m_WheelBlockControllerEx.WheelAry[WheelIndex] as G92_WheelEx;
            int _columnCount = G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(WheelIndex);
            int _columnStartIndex = _wheelEx.VisibleSymbolAmount - _columnCount + _wheelEx.OutOfTopSymbolAmount;
            for (int i = _columnStartIndex; i < _columnCount + _columnStartIndex; i++)
            {
                UGUI_SymbolEx symbol = SortedSymbolAry[i];
                SymbolShowSetting symbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == symbol.m_SymbolInfo.SymbolID; });

                if (symbolShowSetting != null)
                {
                    // Stored before CreatOffClippingTform, which hides the symbol through this
                    // slot.
                    m_SymbolShowInfoAry[WheelIndex][i].m_SymbolEx = symbol;

                    //檢測目前的Symbol是否需要做OffClipping。
                    if (symbolShowSetting.m_bOffClipping)
                        CreatOffClippingTform(symbol, WheelIndex, i);

                    // Past this point only flagged rows remain. A shiny overlay is used when the
                    // setting has one and either the stop was a quick stop without a prewin or the
                    // setting has no stop animation.
                    if (m_SymbolShowInfoAry[WheelIndex][i].m_bNeedShowSymbolAnim == false)
                        continue;

                    //檢查Symbol是否需要撥放Shiny動畫
                    if( (symbolShowSetting.m_SymbolShinyPrefabTform != null && m_WheelBlockControllerEx.IsDoQuickStop && !m_WheelBlockControllerEx.IsPrewin) ||
                        (symbolShowSetting.m_SymbolShinyPrefabTform != null && symbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform == null))
                    {
                        var _shinyPrefabTform = CreatPrefab(symbolShowSetting.m_SymbolShinyPrefabTform, m_SymbolShinyTform, symbol.transform.position, m_HundredVec);
                        var _imageSprite = _shinyPrefabTform.GetComponent<SpriteRenderer>();
                        if (_imageSprite != null)
                        {
                            // A for loop shares one i across all closures, so this copy keeps the
                            // tween callback tied to this row.
                            int _symbolIndex = i;
                            // Fades the overlay's alpha from 0.8 to 0 over 0.3 seconds, keeping
                            // its colour. The tween id allows it to be found or killed by that id.
                            DOVirtual.Float(0.8f, 0.0f, 0.3f, (float a) =>
                            {
                                _imageSprite.color = new Color(_imageSprite.color.r, _imageSprite.color.g, _imageSprite.color.b, a);
                            })
                            .OnComplete(() =>
                            {
                                // The pool check keeps a prefab that was already returned, for
                                // example by a clear during the fade, from being despawned twice.
                                if (m_SymbolShowSpawnPool.IsSpawned(_shinyPrefabTform))
                                    m_SymbolShowSpawnPool.Despawn(_shinyPrefabTform);

                                //G92的螢火蟲Symbol不會在Shiny撥放時撥放動畫，而是等Shiny撥放結束後再撥放。
                                if (symbol.m_SymbolInfo.SymbolID == 2 && symbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                                {
                                    // For ID 2 the stop animation waits until the shiny fade ends
                                    // and is then started as a loop instead.
                                    CreateScatterLoop(WheelIndex, _symbolIndex, symbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, symbol);
                                }

                            })
                            .SetId("G92ProcessTween");
                        }
                        else
                        {
                            if (m_SymbolShowSpawnPool.IsSpawned(_shinyPrefabTform))
                                m_SymbolShowSpawnPool.Despawn(_shinyPrefabTform);
                        }
                    }
                    else if (symbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {                            
                        //進行動畫Prefab撥放
                        //Lantern Animation play Condition
                        if (symbol.m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
                        {
                            //撥放燈籠的開啟動畫及燈光閃爍。
                            //Play Lantern open anim and light flash.
                            G92_GameManager.Instance.LanternsCtrl.CreateLantern(symbol.transform.position, symbol.m_SymbolInfo.SymbolID, WheelIndex, i);

                            //因為Lantern的動畫撥放方式與一般Animator不同，因此這邊需要換State來撥放指定的動畫。
                            m_SymbolShowInfoAry[WheelIndex][i].m_WheelStopAnimaPrefabTform = null;
                        }
                        else
                        {
                            //一般的動畫Animator物件並撥放預設動畫。
                            CreateStopAnim(symbolShowSetting, symbol, WheelIndex, i);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// SymbolList holds one array per wheel, and an entry of 1 marks a winning visible row.
        /// Each winning row is cleared, given its win animation and scheduled for hiding. At most
        /// one audio key is played once after all rows are done, the last non-empty key found.
        /// </summary>
        protected override void SpawnBingoAnimaPrefab(List<short[]> SymbolList, bool IsShowSGBingo)
        {
            string strTmpWheelBingoAnimaAudio = string.Empty;

            for (int i = 0; i < SymbolList.Count; i++)
            {
                for (int j = 0; j < SymbolList[i].Length; j++)
                {
                    if (SymbolList[i][j] == 1)
                    {
                        // Entries count from the first visible row, so the rows above the top are
                        // added to reach the sorted index.
                        int tmpIndex = j + m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount;
                        UGUI_SymbolEx tmpSym;

                        // The slot may hold a lantern symbol placed by
                        // SetTargetSymbolShowInfoByID, which takes priority over the wheel's own
                        // symbol.
                        if (m_SymbolShowInfoAry[i][tmpIndex].m_SymbolEx != null)
                        {
                            tmpSym = m_SymbolShowInfoAry[i][tmpIndex].m_SymbolEx;
                        }
                        else
                        {
                            tmpSym = m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(tmpIndex);
                        }

                        SymbolShowSetting setting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                        { return _SearchSymbolShowSetting.m_iSymbolID == tmpSym.m_SymbolInfo.SymbolID; });

                        // The previous animation is cleared before the setting is used, so the new
                        // win animation replaces it.
                        HideAnimaPrefab(i, tmpIndex);

                        if (setting != null)
                        {
                            #region AnimaPrefab
                            if (setting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                            {
                                Transform tmpTransform = null;
                                if (IsShowSGBingo)//如果是進免狀態
                                {
                                    if (tmpSym.m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
                                    {
                                        //隱藏燈籠
                                        G92_GameManager.Instance.LanternsCtrl.HideTargetLantern(i, tmpIndex);
                                        //切換為螢火蟲symbol
                                        //Change Symbol To Scatter
                                        setting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                                        { return _SearchSymbolShowSetting.m_iSymbolID == 2; });
                                        //抓取螢火蟲Symbol
                                        m_SymbolShowInfoAry[i][tmpIndex].m_SymbolEx =
                                            m_WheelBlockControllerEx.GetSymbolByIndex(i, tmpIndex);
                                        // From here the ID 2 setting and the wheel's own symbol
                                        // drive the prefab, its position and the audio key.
                                        tmpSym = m_SymbolShowInfoAry[i][tmpIndex].m_SymbolEx;

                                        // Each lantern converted this way releases one detached
                                        // scatter prefab, oldest first; when the list is empty
                                        // nothing is released.
                                        if (m_ScatterStopChildList.Count > 0)
                                        {
                                            m_SymbolShowSpawnPool.Despawn(m_ScatterStopChildList[0]);
                                            m_ScatterStopChildList.RemoveAt(0);
                                        }
                                    }

                                    tmpTransform = CreatPrefab(
                                        setting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, 
                                        m_AnimaPrefabTform, 
                                        tmpSym.transform.position, 
                                        Vector3.one);
                                    // The ID is fixed at 2 here; that method only sets the depth.
                                    PlayEnterSGBingoAnimaPrefab(2, tmpTransform, i, tmpIndex);
                                }
                                else
                                {
                                    //非進免狀態
                                    tmpTransform = CreatPrefab(
                                        setting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, 
                                        m_AnimaPrefabTform, 
                                        tmpSym.transform.position, 
                                        Vector3.one);
                                    if (tmpSym.m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
                                    {
                                        // The recorded symbol may be a lantern symbol from another
                                        // place, so the prefab is moved onto the wheel's own
                                        // symbol position.
                                        tmpTransform.transform.position = m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(tmpIndex).transform.position;
                                        G92_GameManager.Instance.LanternsCtrl.HideTargetLantern(i, tmpIndex);
                                    }
                                    PlayBingoAnimaPrefab(tmpSym.m_SymbolInfo.SymbolID, tmpTransform, i, tmpIndex);
                                }

                                // Recorded so that HideAnimaPrefab, KillTargetPrefabe or the
                                // clears can remove it later.
                                m_SymbolShowInfoAry[i][tmpIndex].m_BingoAnimaPrefabTform = tmpTransform;

                                // Runs for every spawned win prefab on both the free and the
                                // normal path.
                                StartCoroutine(WaitToHideSymbol(tmpTransform, i, tmpIndex));
                            }
                            #endregion

                            #region BingoAudio

                            // Only a non-empty key replaces the pending one; rows without audio
                            // keep the earlier key.
                            if (setting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty)
                            {
                                strTmpWheelBingoAnimaAudio = setting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                            }

                            #endregion
                        }
                    }
                }
            }

            // Nothing plays when no winning row's setting had an audio key.
            if (strTmpWheelBingoAnimaAudio != string.Empty)
                PlayBingoTempAudio(strTmpWheelBingoAnimaAudio);
        }

        /// <summary>
        /// Sets the depth and starts the stop animation; the rest applies to ID 2 only. The first
        /// scatter to play here becomes m_FirstScatter.
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            //撥放指定的動畫。
            //Play Specific Symbol Animation
            G92_AnimSymCtrl tmpOrderCtrl = PrefabTform.GetComponent<G92_AnimSymCtrl>();
            if (tmpOrderCtrl != null)
            {
                tmpOrderCtrl.SetDepth(CheckDepth(SymbolId, WheelIndex, SortedIndex));
                if (SymbolId == 2)
                {
                    if (m_FirstScatter == null)
                        m_FirstScatter = tmpOrderCtrl;

                    tmpOrderCtrl.PlayStop(WheelIndex, SortedIndex);
                    // Wheel 0 is not checked for a lantern, so a scatter there keeps full alpha.
                    if (WheelIndex > 0)
                    {
                        var _lanter = G92_GameManager.Instance.LanternsCtrl.GetTargetLantersData(WheelIndex, SortedIndex);
                        if (_lanter != null)
                        {
                            // A lantern at the same wheel and row puts the scatter at half alpha.
                            tmpOrderCtrl.SetHelfOfAlpha();
                        }
                    }
                }
            }
        }
        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            //撥放指定的Bingo動畫。
            //Play Specific Symbol Bingo Animation
            G92_AnimSymCtrl tmpOrderCtrl = PrefabTform.GetComponent<G92_AnimSymCtrl>();
            if (tmpOrderCtrl != null)
            {
                tmpOrderCtrl.SetDepth(CheckDepth(SymbolId, WheelIndex, SortedIndex));
                tmpOrderCtrl.PlayBingo(SymbolId);
                // For IDs 10 and above, fire is shown or hidden from the wheel's fire status at
                // this row.
                if (SymbolId >= 10)
                {
                    G92_WheelEx _wheelEx = m_WheelBlockControllerEx.WheelAry[WheelIndex] as G92_WheelEx;
                    if (_wheelEx.GetFireStatus(SortedIndex))
                    { tmpOrderCtrl.ShowFire(); } else { tmpOrderCtrl.HideFire(); }
                }
            }
        }
        public override void PlayEnterSGBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            //如果Bingo的Symbol號碼是螢火蟲，則改插入Scatter的中獎動畫。
            G92_AnimSymCtrl tmpOrderCtrl = PrefabTform.GetComponent<G92_AnimSymCtrl>();
            if (tmpOrderCtrl != null)
            {
                // The depth depends only on the wheel: wheel 2 gets 202, while CheckDepth gives
                // for example 67 for wheel 2, row 3, ID 5.
                tmpOrderCtrl.SetDepth(200 + WheelIndex);
            }

        }
        #endregion

        /// <summary>
        /// 替換當前Wheel輸贏的Symbol
        /// 當SymbolShowInfo.m_SymbolEx為空時將在執行OffclippingTform與Animation時出現NullException的錯誤。
        /// </summary>
        public void SetTargetSymbolShowInfoByID(int WheelIndex, int SymbolIndex, int SymbolID)
        {
            //確認該位置是否有BINGO的動畫在撥放。
            //Check Target Symbol to decide to save it or remove it.
            SymbolShowInfo target = GetTargetSymbolShowInfo(WheelIndex, SymbolIndex);
            // Only the reference is dropped; the copy's transform is not despawned here.
            if (target.m_OffClippingTform != null)
            {
                target.m_OffClippingTform = null;
            }
            // A scatter stop prefab is detached to the side list instead of being removed, so
            // later clears of this slot leave it running.
            if (target.m_SymbolEx != null &&
                target.m_SymbolEx.m_SymbolInfo.SymbolID == 2 &&
                target.m_WheelStopAnimaPrefabTform != null)
            {
                m_ScatterStopChildList.Add(target.m_WheelStopAnimaPrefabTform);
                target.m_WheelStopAnimaPrefabTform = null;
            }
            else
            {
                // Other symbols are shown again, except Special ones, which stay hidden under
                // their lantern.
                if (m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SymbolIndex).m_SymbolInfo.Type != SlotGameEx.SymbolType.Special)
                    m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SymbolIndex).Show();
            }

            SymbolShowSetting setting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == SymbolID; });
            if (setting != null)
            {
                // Requires SymbolID to be at least 4 and within the lantern array. Example: ID 6
                // selects entry 2, which InitialFinish filled with ID 6.
                m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_SymbolEx = m_LanterSymbolAry[SymbolID - 4];
            }
        }
        public void KillTargetPrefabe(int WheelIndex, int SortedIndex)
        {
            //確認該位置是否有組合線或特殊動畫在撥放。
            //Check Target Transform to decide to save or remove it.
            SymbolShowInfo _target = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
            //如果是撥放常態Animator的話就會走這個流程
            if (_target.m_WheelStopAnimaPrefabTform != null)
            {
                // Both prefabs are returned to the pool without calling their stop methods. The
                // off-clipping copy is kept.
                m_SymbolShowSpawnPool.Despawn(_target.m_WheelStopAnimaPrefabTform);
                _target.m_WheelStopAnimaPrefabTform = null;
            }
            //如果是撥放飛入Bingo2方式撥放的會走這塊流程
            if (_target.m_BingoAnimaPrefabTform != null)
            {
                m_SymbolShowSpawnPool.Despawn(_target.m_BingoAnimaPrefabTform);
                _target.m_BingoAnimaPrefabTform = null;
            }

            // The recorded symbol is shown again when there is one, which may be a lantern array
            // symbol.
            if (_target.m_SymbolEx != null)
            {
                _target.m_SymbolEx.Show();
            }

        }
        //清除可能正在撥放的動畫
        public void ClearCloudHideSymbolsPrefabs()
        {
            // Set when any covered row had neither an animation nor an off-clipping copy. That
            // alone triggers the scatter reset below.
            bool _BFrameStopFg = false;

            for (int CloudIndex = 0; CloudIndex < m_WheelBlockControllerEx.WheelAry.Length; CloudIndex++)
            {
                int _iOutterIndexMax = m_WheelBlockControllerEx.WheelAry[CloudIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[CloudIndex].OutOfTopSymbolAmount;
                // Same open start as CreateAllShowingSymbolsOffclipping, but this loop takes the
                // rows before it. Example: 3 visible, 1 above, 2 open gives only row 1.
                int _iOpenIndexStart = m_WheelBlockControllerEx.WheelAry[CloudIndex].VisibleSymbolAmount - G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(CloudIndex) + 1;//隱藏的數量
                // Each covered row loses its animation or copy, and the wheel symbol is shown
                // again in every case.
                for (int i = m_WheelBlockControllerEx.WheelAry[CloudIndex].OutOfTopSymbolAmount; i < _iOpenIndexStart; i++)
                {
                    SymbolShowInfo _target = m_SymbolShowInfoAry[CloudIndex][i];

                    if (_target.HaveAnimaPrefabTform())
                    {
                        if (_target.m_WheelStopAnimaPrefabTform != null)
                        {
                            m_SymbolShowSpawnPool.Despawn(_target.m_WheelStopAnimaPrefabTform.transform);
                            StopWheelStopAnimaPrefab(_target.m_SymbolEx.m_SymbolInfo.SymbolID, _target.m_WheelStopAnimaPrefabTform, CloudIndex, i);
                            _target.m_WheelStopAnimaPrefabTform = null;

                        }
                        else if (_target.m_BingoAnimaPrefabTform != null)
                        {
                            m_SymbolShowSpawnPool.Despawn(_target.m_BingoAnimaPrefabTform.transform);
                            StopBingoAnimaPrefab(_target.m_SymbolEx.m_SymbolInfo.SymbolID, _target.m_BingoAnimaPrefabTform, CloudIndex, i);
                            _target.m_BingoAnimaPrefabTform = null;
                        }
                    }
                    else if (_target.m_OffClippingTform != null)
                    {
                        m_SymbolShowSpawnPool.Despawn(_target.m_OffClippingTform);
                        _target.m_OffClippingTform = null;
                    }
                    else
                    {
                        // Rows that had an animation or copy do not set the flag.
                        _BFrameStopFg = true;
                    }
                    UGUI_SymbolEx _symbolEx = m_WheelBlockControllerEx.WheelAry[CloudIndex].GetSymbolEx(i);
                    _symbolEx.Show();
                }
            }

            // All detached scatter prefabs and the first scatter are released together, not row by
            // row.
            if (_BFrameStopFg)
            {
                m_FirstScatter = null;
                for (; m_ScatterStopChildList.Count > 0;)
                {
                    m_SymbolShowSpawnPool.Despawn(m_ScatterStopChildList[0]);
                    m_ScatterStopChildList.RemoveAt(0);
                }
            }
        }
        public int GetFirstScatterLoopIndex()
        {
            // Returns 0 when no scatter has started, which is what the first loop receives.
            return m_FirstScatter == null? 0:m_FirstScatter.GetLoopTime();
        }
        private void CreateScatterLoop(int WheelIndex, int SymbolIndex, Transform Prefabs, UGUI_SymbolEx Sym)
        {
            // The same show rule as the stop audio check applies, so rows the rule rejects get no
            // loop.
            if (m_SymbolShowPrefabRule.CheckSymbolShow(WheelIndex, Sym.m_SymbolInfo.SymbolID) == false)
                return;

            Transform tmpTsfm = CreatPrefab(Prefabs, m_AnimaPrefabTform, Sym.transform.position, Sym.transform.localScale);
            // Stored as the row's stop prefab so that HideAnimaPrefab, KillTargetPrefabe and
            // SetTargetSymbolShowInfoByID treat it like other scatter stops.
            m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_WheelStopAnimaPrefabTform = tmpTsfm;

            G92_AnimSymCtrl animSym = tmpTsfm.GetComponent<G92_AnimSymCtrl>();
            // The loop time is read before the check below. The first loop therefore starts at 0,
            // and later ones start at the first scatter's loop time.
            animSym.PlayLoop(GetFirstScatterLoopIndex());

            // Only set when no earlier scatter, including one from PlayWheelStopAnimaPrefab, has
            // already claimed it.
            if(m_FirstScatter == null)
            {
                m_FirstScatter = animSym;
            }
        }

        //檢查Symbol要撥出的Depth是否 >= symbol line >= warfing
        public int CheckDepth(int SymbolId, int WheelIndex, int SortedIndex)
        {
            // Each wheel takes a block of 7, and IDs 4 to 9 are lifted by 50. Example: wheel 2,
            // row 3 gives 17 for ID 2 and 67 for ID 5.
            int _depth = (WheelIndex * 7) + SortedIndex;
            if (SymbolId >= 4 && SymbolId < 10)
                _depth += 50;
            return _depth;
        }

        void OnScatterStopAnimStop(G92_AnimSymCtrl AnimCtrl)
        {
            // Unsubscribing first stops the event from running this handler again for the same
            // controller.
            AnimCtrl.Event_AnimComplete -= OnScatterStopAnimStop;

            // Runs HideAnimaPrefab again for the position the controller recorded, so its checks
            // are repeated now that the animation has finished.
            HideAnimaPrefab(AnimCtrl.GetWheelIndex, AnimCtrl.GetSymbolIndex);
        }
    }
}
