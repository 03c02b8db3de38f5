/*
 * Layers extra objects over slot-reel symbols: sprite copies that draw a symbol outside the reel's
 * clipping, animation prefabs for reel stops and payouts, and queued stop sounds. Awake hooks the
 * wheel controller and host events. Init runs from the host's after-start-game event, builds a
 * per-wheel, per-row table of SymbolShowInfo, makes copies for the symbols already on screen and
 * preloads pool instances. On each spin, OnPrepareSpin clears the effects,
 * OnCheckPlayWheelStopAudio marks rows and queues sounds as a wheel stops,
 * SpawnWheelStopAnimaPrefab spawns the effects, AllWheelStopped flushes the sounds, and the bingo
 * handlers swap payout animations in and out. Every spawned object comes from one SpawnPool, and
 * the empty virtual methods let subclasses place, play and stop effects.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class SymbolShowPrefabControllerEx : MonoBehaviour
    {
        /// <summary>
        /// Template for off-clipping copies: a bare GameObject with a UISprite, built once in Init
        /// and handed to the pool as the prefab that CreatOffClippingTform spawns.
        /// </summary>
        protected Transform m_EmptyUISpriteTform;
        /// <summary>
        /// Indexed [wheel][sorted row]. Sorted rows include those above the window, so visible rows
        /// start at OutOfTopSymbolAmount. Sized in Init from each wheel's SymbolAry, so it stays
        /// null until Init runs.
        /// </summary>
        protected SymbolShowInfo[][] m_SymbolShowInfoAry;

        /// <summary>
        /// Parent under which off-clipping sprite copies are spawned.
        /// </summary>
        [SerializeField]
        protected Transform m_OffClippingSymbolTform;
        /// <summary>
        /// Parent for stop, shiny and bingo animation instances, including those preloaded in Init.
        /// </summary>
        [SerializeField]
        protected Transform m_AnimaPrefabTform;
        /// <summary>
        /// Owns every instance this class spawns; HideAllPrefab's DespawnAll returns copies,
        /// animations and preloaded instances to it in one call.
        /// </summary>
        [SerializeField]
        protected SpawnPool m_SymbolShowSpawnPool;
        /// <summary>
        /// Fed each stopped wheel's visible IDs, then asked per symbol whether its stop effect may
        /// show and which ID replaces it; reset at the start of each spin.
        /// </summary>
        [SerializeField]
        protected SymbolShowPrefabRule m_SymbolShowPrefabRule;
        [SerializeField]
        protected WheelBlockControllerEx m_WheelBlockControllerEx;
        [Header("Symbol Show Setting")]
        public ShowerReorderableListTable m_SymbolShowSettingList = new ShowerReorderableListTable();

        private float m_fRecovePreCreateObjDelayTime = 3f;

        // 紀錄滾輪停止時要播放聲音的KEY
        protected List<string> m_StopWheelPlayAudioKey = new List<string>();

        [Serializable]
        public class ShowerReorderableListTable
            : ReorderableList<SymbolShowSetting>
        {
        }

        [Serializable]
        public class SymbolShowSetting
        {
            /// <summary>
            /// Reel symbol ID this entry applies to.
            /// </summary>
            public int m_iSymbolID;
            /// <summary>
            /// When true, the reel symbol is hidden and a sprite copy under
            /// m_OffClippingSymbolTform takes its place until the next spin clears it.
            /// </summary>
            public bool m_bOffClipping;
            /// <summary>
            /// Brief flash spawned on stop instead of the stop animation when a quick stop without
            /// prewin happens or when no stop animation is set; it fades out and despawns itself.
            /// </summary>
            public Transform m_SymbolShinyPrefabTform;
            public AnimaPrefabArgs m_StopWheelAnimaPrefabArgs;

            public AnimaPrefabArgs m_BingoAnimaPrefabArgs;

            /// <summary>
            /// Init spawns this many instances of both the stop and the bingo prefab, so the
            /// default of 5 with both prefabs set preloads 10 objects for this symbol.
            /// </summary>
            public int m_iInitCreatPrefabCount = 5;
        }

        [Serializable]
        public class AnimaPrefabArgs
        {
            public Transform m_AnimaPrefabTform;
            /// <summary>
            /// An empty key plays nothing; stop keys are queued and deduplicated, while bingo keys
            /// are played directly by SpawnBingoAnimaPrefab.
            /// </summary>
            public string m_sAudioKey = string.Empty;
        }

        /// <summary>
        /// Tracks what this class has done to one reel row: the symbol it manages, its off-clipping
        /// copy and any live animation instance.
        /// </summary>
        protected class SymbolShowInfo
        {
            public SymbolEx m_SymbolEx;
            public Transform m_OffClippingTform;
            public Transform m_WheelStopAnimaPrefabTform;
            public Transform m_BingoAnimaPrefabTform;

            /// <summary>
            /// Set by OnCheckPlayWheelStopAudio when the symbol may show and has a stop or shiny
            /// prefab; SpawnWheelStopAnimaPrefab spawns nothing for a row without it. Cleared by
            /// Reset.
            /// </summary>
            public bool m_bNeedShowSymbolAnim;

            /// <summary>
            /// Drops references only; HideAllPrefab calls it after HideAnimaPrefab and leaves
            /// despawning to DespawnAll.
            /// </summary>
            public void Reset()
            {
                m_SymbolEx = null;
                m_OffClippingTform = null;
                m_WheelStopAnimaPrefabTform = null;
                m_BingoAnimaPrefabTform = null;

                m_bNeedShowSymbolAnim = false;
            }

            /// <summary>
            /// Gate in HideAnimaPrefab: a row with no live stop or bingo animation is left
            /// untouched, copy and symbol included.
            /// </summary>
            public bool HaveAnimaPrefabTform()
            {
                if (m_WheelStopAnimaPrefabTform != null || m_BingoAnimaPrefabTform != null)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Becomes true once the row tracks a symbol or copy, which this class does only for
            /// IDs with a setting; SpawnBingoAnimaPrefab skips rows where this is false.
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
        /// The host event is passed by ref to the sort after Init is added, so these two lines must
        /// keep this order for Init to be part of what is sorted.
        /// </summary>
        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += Init;
            CallEventOrderSorting.Sort<CallEventOrderSorting.ExToolInitOrder>(ref MainGameHostEx.s_Event_AfterStartGameRequest);
            m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
            // 在滾輪停止時播放
            m_WheelBlockControllerEx.Event_SingleWheelStopped += SpawnWheelStopAnimaPrefab;
            // 在全部滾輪停止的時候會播放在滾輪停止時播放，
            // 但滾輪是每單台停止，所以必須做個暫存集合，
            // 待全停再播放。
            m_WheelBlockControllerEx.Event_AllStopped += AllWheelStopped;
            // 符號派彩播放
            m_WheelBlockControllerEx.Event_ShowBingo += SpawnBingoAnimaPrefab;
            // 符號派彩軋停
            m_WheelBlockControllerEx.Event_StopBingo += DeSpawnBingoAnimaPrefab;
            // 檢查是否有客製化停止聲音讀到輪
            m_WheelBlockControllerEx.Event_CheckAndShowCustomStopEffect += OnCheckPlayWheelStopAudio;
            // 符號不能被顯示時，會呼叫這個事件，
            // 用於復原移動的Prefab(OffClipping Animation Prefab)
            m_SymbolShowPrefabRule.RuleBreak += RuleBreak;
        }

        /// <summary>
        /// Mirrors Awake: drops the row table, detaches each handler added there, then runs the
        /// DeInitialFinish hook for subclasses.
        /// </summary>
        private void OnDestroy()
        {
            m_SymbolShowInfoAry = null;
            MainGameHostEx.s_Event_AfterStartGameRequest -= Init;
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped -= SpawnWheelStopAnimaPrefab;
            // 在全部滾輪停止的時候會播放在滾輪停止時播放，
            // 但滾輪是每單台停止，所以必須做個暫存集合，
            // 待全停再播放。
            m_WheelBlockControllerEx.Event_AllStopped -= AllWheelStopped;
            m_WheelBlockControllerEx.Event_ShowBingo -= SpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo -= DeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_CheckAndShowCustomStopEffect -= OnCheckPlayWheelStopAudio;
            // 符號不能被顯示時，會呼叫這個事件，
            // 用於復原移動的Prefab(OffClipping Animation Prefab)
            m_SymbolShowPrefabRule.RuleBreak -= RuleBreak;
            DeInitialFinish();
        }

        /// <summary>
        /// Steps run in order. The row table comes first because CreatCurrentResultOffClipping
        /// writes into it, and the sprite template next because copies are spawned from it.
        /// Preloading and the InitialFinish hook follow. Example: three wheels whose SymbolAry has
        /// five entries give a 3×5 table of fresh SymbolShowInfo on each call.
        /// </summary>
        public void Init(EventArgs _Args)
        {
            m_SymbolShowInfoAry = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry.Length][];

            for (int _i = 0; _i < m_SymbolShowInfoAry.Length; _i++)
            {
                m_SymbolShowInfoAry[_i] = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry[_i].SymbolAry.Length];

                for (int _j = 0; _j < m_SymbolShowInfoAry[_i].Length; _j++)
                {
                    m_SymbolShowInfoAry[_i][_j] = new SymbolShowInfo();
                }
            }

            // The template is made once and kept, so later Init calls reuse it.
            if (m_EmptyUISpriteTform == null)
            {
                // A new GameObject starts at scene root, so it is parented under this controller,
                // placed at zero and given a UISprite to serve as a poolable prefab.
                m_EmptyUISpriteTform = new GameObject().transform;
                m_EmptyUISpriteTform.SetParent(transform);
                m_EmptyUISpriteTform.position = Vector3.zero;
                m_EmptyUISpriteTform.localScale = Vector3.one;
                m_EmptyUISpriteTform.gameObject.AddComponent<UISprite>();
                m_EmptyUISpriteTform.name = "OffClippingPrefab";
            }

            CreatCurrentResultOffClipping();

            // Preloaded instances are spawned far off at (100, 100, 100). They stay out until the
            // first OnPrepareSpin, whose DespawnAll puts them back as ready-made pool entries.
            Vector3 _HidePos = Vector3.one * 100;

            // Two settings, each with a count of 5 and both prefabs set, spawn 5 × 2 × 2 = 20
            // instances here. A null prefab is skipped without changing how many of the other
            // prefab are made.
            for (int _i = 0; _i < m_SymbolShowSettingList.Count; _i++)
            {
                for (int _j = 0; _j < m_SymbolShowSettingList[_i].m_iInitCreatPrefabCount; _j++)
                {
                    if (m_SymbolShowSettingList[_i].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {
                        CreatPrefab(m_SymbolShowSettingList[_i].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform,
                            m_AnimaPrefabTform, _HidePos, Vector3.one);
                    }

                    if (m_SymbolShowSettingList[_i].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {
                        CreatPrefab(m_SymbolShowSettingList[_i].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform,
                            m_AnimaPrefabTform, _HidePos, Vector3.one);
                    }
                }
            }

            InitialFinish();
        }

        // 初始畫面上的符號使用Clipping取代為移動且顯示的Prefab
        private void CreatCurrentResultOffClipping()
        {
            // Walks only the visible rows, from OutOfTopSymbolAmount to OutOfTopSymbolAmount +
            // VisibleSymbolAmount − 1; with 1 row above and 3 visible, that is sorted rows 1 to 3.
            // Inactive symbols are skipped, and a symbol is recorded only when its ID has a
            // setting.
            for (int _WheelIndex = 0; _WheelIndex < m_WheelBlockControllerEx.WheelAry.Length; _WheelIndex++)
            {
                int _iVisibleIndexMax = m_WheelBlockControllerEx.WheelAry[_WheelIndex].VisibleSymbolAmount +
                                        m_WheelBlockControllerEx.WheelAry[_WheelIndex].OutOfTopSymbolAmount;

                for (int _SortedIndex = m_WheelBlockControllerEx.WheelAry[_WheelIndex].OutOfTopSymbolAmount;
                    _SortedIndex < _iVisibleIndexMax;
                    _SortedIndex++)
                {
                    SymbolEx _SymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_WheelIndex,
                        _SortedIndex);

                    if (!_SymbolEx.gameObject.activeSelf)
                    {
                        continue;
                    }

                    SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find(
                        (_SearchSymbolShowSetting) => { return (_SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID); });

                    if (_SymbolShowSetting != null)
                    {
                        m_SymbolShowInfoAry[_WheelIndex][_SortedIndex].m_SymbolEx = _SymbolEx;

                        if (_SymbolShowSetting.m_bOffClipping)
                        {
                            CreatOffClippingTform(_SymbolEx, _WheelIndex, _SortedIndex);
                        }
                    }
                }
            }
        }

        // 在清除SG訊號後，會呼叫這個方法，在此做大部分清除的動作。
        private void OnPrepareSpin()
        {
            // The rule is reset before the rows are cleared, and subclasses get
            // OnPrepareSpinFinish once the rows and pool are cleared.
            m_SymbolShowPrefabRule.Reset();
            HideAllPrefab();
            OnPrepareSpinFinish();
        }

        // 輪子停止時設定規則資料，並收集需要播放的停止聲音。
        protected virtual bool OnCheckPlayWheelStopAudio(WheelEx _WheelEx, SymbolEx[] _SortedSymbolAry, short[] _SpecialStopAry)
        {
            // Makes two passes over the visible rows. The first hands the wheel's IDs to the rule,
            // so that CheckSymbolShow in the second pass judges against this wheel's data. The
            // returned flag is reassigned for each qualifying symbol, so it reflects the last
            // visible symbol that passed the rule and has a setting; with none it stays false.
            bool _IsPlaySound = false;
            int _iVisibleIndexMax = _WheelEx.VisibleSymbolAmount + _WheelEx.OutOfTopSymbolAmount;
            List<int> _SortedSymbolIDLIST = new List<int>();

            for (int _SortedIndex = _WheelEx.OutOfTopSymbolAmount;
                _SortedIndex < _iVisibleIndexMax;
                _SortedIndex++)
            {
                _SortedSymbolIDLIST.Add(_SortedSymbolAry[_SortedIndex].SymbolInfo.SymbolID);
            }

            m_SymbolShowPrefabRule.SetSingleWheelData(_WheelEx.WheelIndex, _SortedSymbolIDLIST.ToArray());

            // 替換圖案的ID
            int _iReplaceSymbolId = 0;
            bool _bCanReplace = false;

            for (int _SortedIndex = _WheelEx.OutOfTopSymbolAmount;
                _SortedIndex < _iVisibleIndexMax;
                _SortedIndex++)
            {
                SymbolEx _SymbolEx = _SortedSymbolAry[_SortedIndex];

                // 驗證是否需停止後顯示動畫
                if (!m_SymbolShowPrefabRule.CheckSymbolShow(_WheelEx.WheelIndex, _SymbolEx.SymbolInfo.SymbolID))
                {
                    continue;
                }

                SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find(
                        (_SearchSymbolShowSetting) => { return (_SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID); });

                // A symbol ID that has no setting is skipped. If the rule says the symbol is
                // replaced, the replacement's setting chooses the stop sound; a replacement ID
                // with no entry in the list queues none.
                if (_SymbolShowSetting != null)
                {
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(_SymbolShowSetting.m_iSymbolID,
                       ref _bCanReplace,
                       ref _iReplaceSymbolId);

                    if (_bCanReplace)
                    {
                        SymbolShowSetting _ReplaceSymbolShowSetting = m_SymbolShowSettingList.Find(
                        (_SearchSymbolShowSetting) => { return (_SearchSymbolShowSetting.m_iSymbolID == _iReplaceSymbolId); });

                        _IsPlaySound = _ReplaceSymbolShowSetting != null && CheckStopAudio(_ReplaceSymbolShowSetting);
                    }
                    else
                    {
                        _IsPlaySound = CheckStopAudio(_SymbolShowSetting);
                    }

                    // 有需求才可以進行信號記錄
                    if (_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null
                        || _SymbolShowSetting.m_SymbolShinyPrefabTform != null)
                    {
                        m_SymbolShowInfoAry[_WheelEx.WheelIndex][_SortedIndex].m_bNeedShowSymbolAnim = true;
                    }
                }
            }

            // The condition reduces to !IsDoQuickStop || IsPrewin. In a quick stop without prewin,
            // the keys stay queued until AllWheelStopped flushes them, so they play together once
            // the block stops rather than wheel by wheel.
            if (!m_WheelBlockControllerEx.IsDoQuickStop ||
                 (m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin))
            {
                PlayAllStopWheelTempAudio();
            }

            return _IsPlaySound;
        }

        // 在輪子停止時檢查是否需要約束的符號ID相符，產生額外顯示的物件。
        private void SpawnWheelStopAnimaPrefab(int _iWheelCtrlIndex, int _iWheelIndex, SymbolEx[] _SortedSymbolAry)
        {
            // Every visible, active symbol with a setting is recorded and, if it is off-clipping,
            // copied. Effects spawn only on rows that OnCheckPlayWheelStopAudio flagged, so that
            // check must run for the wheel before this handler for anything to show.
            int _iVisibleIndexMax = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount +
                                    m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;

            for (int _SortedIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
                _SortedIndex < _iVisibleIndexMax;
                _SortedIndex++)
            {
                SymbolEx _SymbolEx = _SortedSymbolAry[_SortedIndex];

                if (!_SymbolEx.gameObject.activeSelf)
                {
                    continue;
                }

                SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find(
                    (_SearchSymbolShowSetting) => { return (_SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID); });

                if (_SymbolShowSetting != null)
                {
                    m_SymbolShowInfoAry[_iWheelIndex][_SortedIndex].m_SymbolEx = _SymbolEx;

                    if (_SymbolShowSetting.m_bOffClipping)
                    {
                        CreatOffClippingTform(_SymbolEx, _iWheelIndex, _SortedIndex);
                    }

                    if (!m_SymbolShowInfoAry[_iWheelIndex][_SortedIndex].m_bNeedShowSymbolAnim)
                    {
                        continue;
                    }

                    // 替換圖案的ID
                    int _iReplaceSymbolId = 0;
                    bool _bCanReplace = false;

                    m_SymbolShowPrefabRule.GetReplaceSymbolData(_SymbolShowSetting.m_iSymbolID,
                        ref _bCanReplace,
                        ref _iReplaceSymbolId);

                    // Shiny wins when it is set and either a quick stop without prewin is in
                    // progress or no stop animation exists. Example: with both prefabs set, a
                    // normal stop plays the stop animation, while a quick stop without prewin
                    // plays the shiny flash.
                    if ((_SymbolShowSetting.m_SymbolShinyPrefabTform != null
                        && m_WheelBlockControllerEx.IsDoQuickStop
                        && !m_WheelBlockControllerEx.IsPrewin)
                        || (_SymbolShowSetting.m_SymbolShinyPrefabTform != null
                        && _SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform == null))
                    {
                        Transform _ShinyPrefabTform = CreatPrefab(_SymbolShowSetting.m_SymbolShinyPrefabTform,
                        m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);

                        // Fades the widget alpha from 1 to 0 over 0.3 seconds, then despawns. The
                        // IsSpawned check matters because the instance is not stored on the row,
                        // so a HideAllPrefab within those 0.3 seconds may already have returned it
                        // through DespawnAll.
                        DOVirtual.Float(1, 0, 0.3f, (float _Value) =>
                        {
                            _ShinyPrefabTform.GetComponent<UIWidget>().alpha = _Value;
                        }).OnComplete(() =>
                        {
                            if (m_SymbolShowSpawnPool.IsSpawned(_ShinyPrefabTform))
                            {
                                m_SymbolShowSpawnPool.Despawn(_ShinyPrefabTform);
                            }
                        });

                        PlayWheelStopShinyPrefab(_SymbolEx.SymbolInfo.SymbolID, _iWheelIndex, _SortedIndex);

                    }
                    else if (_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {
                        Transform _AnimaPrefabTform = CreatPrefab(_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform,
                        m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);

                        // Hiding the copy and symbol first leaves only the animation visible;
                        // storing the instance on the row lets HideAnimaPrefab despawn it and
                        // bring them back.
                        ShowAnima(_AnimaPrefabTform, _iWheelIndex, _SortedIndex);
                        m_SymbolShowInfoAry[_iWheelIndex][_SortedIndex].m_WheelStopAnimaPrefabTform = _AnimaPrefabTform;
                        PlayWheelStopAnimaPrefab(_SymbolEx.SymbolInfo.SymbolID, _AnimaPrefabTform, _iWheelIndex, _SortedIndex);
                    }
                }
            }
        }

        // 當輪子全部停止時播放
        private void AllWheelStopped(int _iCtrlIndex)
        {
            // Flushes any stop sounds still queued, such as those held back during a quick stop
            // without prewin.
            PlayAllStopWheelTempAudio();
        }

        // 觸發規則的檢查，如果已經是非法的會進行移除的動作
        private void RuleBreak(int _iSymbolId)
        {
            // Scans every row, including rows outside the visible window, and passes each row
            // whose tracked symbol has the broken ID to HideAnimaPrefab, which leaves rows with no
            // live animation as they are.
            for (int _WheelIndex = 0; _WheelIndex < m_SymbolShowInfoAry.Length; _WheelIndex++)
            {
                for (int _SortedIndex = 0; _SortedIndex < m_SymbolShowInfoAry[_WheelIndex].Length; _SortedIndex++)
                {
                    if (m_SymbolShowInfoAry[_WheelIndex][_SortedIndex].m_SymbolEx != null
                        && m_SymbolShowInfoAry[_WheelIndex][_SortedIndex].m_SymbolEx.SymbolInfo.SymbolID == _iSymbolId)
                    {
                        HideAnimaPrefab(_WheelIndex, _SortedIndex);
                    }
                }
            }
        }

        // 各遊戲開發不同的方式各有差異，讓外部從繼承的類別進行實作。
        protected virtual void SpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // _SymbolList holds one array per wheel, with entries counted from the first visible
            // row and 1 marking a winning row; OutOfTopSymbolAmount is added to reach the sorted
            // row. Example: one row above the window and a 1 at entry 2 give sorted row 3. Only
            // the last non-empty bingo audio key found is played, once, after all rows are
            // handled.
            string _sAudioKey = string.Empty;

            for (int _WheelIndex = 0; _WheelIndex < _SymbolList.Count; _WheelIndex++)
            {
                for (int _DownwardSortedIndex = 0; _DownwardSortedIndex < _SymbolList[_WheelIndex].Length; _DownwardSortedIndex++)
                {
                    if (_SymbolList[_WheelIndex][_DownwardSortedIndex] == 1)
                    {
                        int _SortedIndex = _DownwardSortedIndex + m_WheelBlockControllerEx.WheelAry[_WheelIndex].OutOfTopSymbolAmount;

                        if (!m_SymbolShowInfoAry[_WheelIndex][_SortedIndex].ActiveSelf())
                        {
                            continue;
                        }

                        // The symbol is fetched from the wheel controller rather than from the
                        // row's stored reference, so the setting matches whatever symbol now sits
                        // at that row.
                        SymbolEx _SymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_WheelIndex, _SortedIndex);

                        SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find(
                        (_SearchSymbolShowSetting) => { return (_SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID); });


                        // Clears a stop animation on the row before the bingo animation takes its
                        // place; this runs before, and regardless of, the setting check.
                        HideAnimaPrefab(_WheelIndex, _SortedIndex);

                        if (_SymbolShowSetting != null)
                        {
                            if (_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                            {
                                Transform _AnimaPrefabTform = CreatPrefab(_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform,
                                m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);

                                ShowAnima(_AnimaPrefabTform, _WheelIndex, _SortedIndex);
                                m_SymbolShowInfoAry[_WheelIndex][_SortedIndex].m_BingoAnimaPrefabTform = _AnimaPrefabTform;
                                PlayBingoAnimaPrefab(_SymbolEx.SymbolInfo.SymbolID, _AnimaPrefabTform, _WheelIndex, _SortedIndex);
                            }

                            if (_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty)
                            {
                                _sAudioKey = _SymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                            }
                        }

                    }
                }
            }

            if (_sAudioKey != string.Empty)
            {
                SlotAudioManager.Instance.PlayOnce(_sAudioKey, null, true);
            }
        }

        // 收到出銅結束的訊號時移除符號上移出去的Prefab，形同局部的TimeOut方法。
        private void DeSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // With a null list, every row is cleared unless the host reports IsReadyToEnterSG, in
            // which case the method returns before clearing anything and before
            // AfterDespawnAllBingoPrefabs. A non-null list maps its entries of 1 to sorted rows
            // exactly as SpawnBingoAnimaPrefab does.
            if (MainGameHostEx.MonoRef.IsReadyToEnterSG()
                && _SymbolList == null)
            {
                return;
            }

            if (_SymbolList == null)
            {
                for (int _WheelIndex = 0; _WheelIndex < m_SymbolShowInfoAry.Length; _WheelIndex++)
                {
                    for (int _SortedIndex = 0; _SortedIndex < m_SymbolShowInfoAry[_WheelIndex].Length; _SortedIndex++)
                    {
                        HideAnimaPrefab(_WheelIndex, _SortedIndex);
                    }
                }
            }
            else
            {
                for (int _WheelIndex = 0; _WheelIndex < _SymbolList.Count; _WheelIndex++)
                {
                    for (int _DownwardSortedIndex = 0; _DownwardSortedIndex < _SymbolList[_WheelIndex].Length; _DownwardSortedIndex++)
                    {
                        if (_SymbolList[_WheelIndex][_DownwardSortedIndex] == 1)
                        {
                            HideAnimaPrefab(_WheelIndex, 
                                            _DownwardSortedIndex + m_WheelBlockControllerEx.WheelAry[_WheelIndex].OutOfTopSymbolAmount);
                        }
                    }
                }
            }

            AfterDespawnAllBingoPrefabs();
        }

        protected SymbolShowInfo GetTargetSymbolShowInfo(int _iWheelIndex, int _iSymbolIndex)
        {
            // Returns null when either index is past the end. Only upper bounds are tested, so
            // callers must pass non-negative indices. GetLength(0) on this jagged array is its
            // wheel count.
            if (_iWheelIndex >= m_SymbolShowInfoAry.GetLength(0))
            {
                return null;
            }

            if (_iSymbolIndex >= m_SymbolShowInfoAry[_iWheelIndex].Length)
            {
                return null;
            }

            return m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex];
        }

        // 創建相同樣式的Prefab做Clipping using，但位置定位問題需各遊戲處理。
        protected virtual void CreatOffClippingTform(SymbolEx _SymbolEx, int _iWheelIndex, int _iSortedIndex)
        {
            // Spawns the blank template under the off-clipping parent, copies the reel sprite's
            // depth, atlas and sprite name, and lets MakePixelPerfect size it to the sprite, then
            // sets the position again. The row's symbol is hidden through the stored reference, so
            // callers must store the symbol on the row first, as the callers in this class do.
            Transform _ResultSymbolPrefabTform = CreatPrefab(m_EmptyUISpriteTform, m_OffClippingSymbolTform, _SymbolEx.transform.position, Vector3.one);
            UISprite _ResultSymbolPrefabUISprite = _ResultSymbolPrefabTform.GetComponent<UISprite>();
            _ResultSymbolPrefabUISprite.depth = _SymbolEx.GetSprite().depth;
            _ResultSymbolPrefabUISprite.atlas = _SymbolEx.GetSprite().atlas;
            _ResultSymbolPrefabUISprite.spriteName = _SymbolEx.GetSprite().spriteName;
            _ResultSymbolPrefabUISprite.MakePixelPerfect();
            _ResultSymbolPrefabUISprite.transform.position = _SymbolEx.transform.position;
            GetOffClippingTform(_SymbolEx.SymbolInfo.SymbolID, _ResultSymbolPrefabTform, _iWheelIndex, _iSortedIndex);
            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_SymbolEx.Hide();
            m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_OffClippingTform = _ResultSymbolPrefabTform;
        }

        // 移除顯示的額外效果，並重新顯示符號原本的樣式。
        protected virtual void HideAnimaPrefab(int _iWheelIndex, int _iSortedIndex)
        {
            // Removes one animation per call: the stop animation if present, otherwise the bingo
            // one, so a row holding both needs two calls. Each is despawned before its Stop hook
            // runs, and the hook reads the row's symbol ID, which this class stores before any
            // animation. Then the copy is reactivated if there is one; otherwise the reel symbol
            // is shown.
            SymbolShowInfo _SymbolShowInfo = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex];

            if (_SymbolShowInfo.HaveAnimaPrefabTform())
            {
                if (_SymbolShowInfo.m_WheelStopAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(_SymbolShowInfo.m_WheelStopAnimaPrefabTform.transform);

                    StopWheelStopAnimaPrefab(_SymbolShowInfo.m_SymbolEx.SymbolInfo.SymbolID,
                        _SymbolShowInfo.m_WheelStopAnimaPrefabTform,
                        _iWheelIndex,
                        _iSortedIndex);

                    _SymbolShowInfo.m_WheelStopAnimaPrefabTform = null;
                }
                else if (_SymbolShowInfo.m_BingoAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(_SymbolShowInfo.m_BingoAnimaPrefabTform.transform);

                    StopBingoAnimaPrefab(_SymbolShowInfo.m_SymbolEx.SymbolInfo.SymbolID,
                        _SymbolShowInfo.m_BingoAnimaPrefabTform,
                        _iWheelIndex,
                        _iSortedIndex);

                    _SymbolShowInfo.m_BingoAnimaPrefabTform = null;
                }

                // The copy takes precedence, so an off-clipping row goes back to showing the copy
                // while the original stays hidden.
                if (_SymbolShowInfo.m_OffClippingTform != null)
                {
                    _SymbolShowInfo.m_OffClippingTform.gameObject.SetActive(true);
                }
                else if (_SymbolShowInfo.m_SymbolEx != null)
                {
                    _SymbolShowInfo.m_SymbolEx.Show();
                }
            }
        }

        protected Transform CreatPrefab(Transform _CreatPrefabTform, Transform _ParentTform, Vector3 _PosV3, Vector3 _ScaleV3)
        {
            // Spawns from the shared pool under _ParentTform, then sets local scale and world
            // position; the transform is returned for the caller to store or tween.
            Transform _CreatObject = m_SymbolShowSpawnPool.Spawn(_CreatPrefabTform, _ParentTform);
            _CreatObject.localScale = _ScaleV3;
            _CreatObject.position = _PosV3;
            return _CreatObject;
        }

        protected void ShowAnima(Transform _AnimaPrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // Hides whatever stands for the row, the copy by deactivation and the symbol through
            // Hide, so a spawned animation is the only thing drawn there.
            SymbolShowInfo _SymbolShowInfo = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex];

            if (_SymbolShowInfo.m_OffClippingTform != null)
            {
                _SymbolShowInfo.m_OffClippingTform.gameObject.SetActive(false);
            }

            if (_SymbolShowInfo.m_SymbolEx != null)
            {
                _SymbolShowInfo.m_SymbolEx.Hide();
            }
        }

        protected void AddStopWheelTempAudio(string _sAudioKey)
        {
            // Duplicate keys are dropped, so two symbols with the same stop sound on one wheel
            // play it once per flush.
            if (!m_StopWheelPlayAudioKey.Contains(_sAudioKey))
            {
                m_StopWheelPlayAudioKey.Add(_sAudioKey);
            }
        }

        protected void PlayAllStopWheelTempAudio()
        {
            // Plays each queued key once, then clears the queue, so a second flush with nothing
            // new plays nothing.
            for (int _AudioIndex = 0; _AudioIndex < m_StopWheelPlayAudioKey.Count; _AudioIndex++)
            {
                SlotAudioManager.Instance.PlayOnce(m_StopWheelPlayAudioKey[_AudioIndex], null, true);
            }

            m_StopWheelPlayAudioKey.Clear();
        }

        protected bool CheckStopAudio(SymbolShowSetting _SymbolShowSetting)
        {
            // A non-empty stop key is queued and reported as true; an empty key queues nothing and
            // returns false.
            if (_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey != string.Empty)
            {
                AddStopWheelTempAudio(_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey);
                return true;
            }

            return false;
        }

        public void SetTargetSymbolShowInfo(int _iWheelIndex, int _iSymbolIndex, SymbolEx _SymbolEx)
        {
            // Swaps the symbol tracked at a row from outside. An existing copy is returned to the
            // pool and the old symbol shown again before the new one is checked. If the new
            // symbol's ID has no setting, the row keeps its old symbol reference; otherwise it is
            // stored and either copied off clipping or shown. Animations and the need-anim flag on
            // the row are not touched.
            SymbolShowInfo _SymbolShowInfo = GetTargetSymbolShowInfo(_iWheelIndex, _iSymbolIndex);
            if (_SymbolShowInfo == null)
            {
                return;
            }

            if (_SymbolShowInfo.m_OffClippingTform != null)
            {
                m_SymbolShowSpawnPool.Despawn(_SymbolShowInfo.m_OffClippingTform);
                _SymbolShowInfo.m_OffClippingTform = null;
                // Shows the previously stored symbol, which is present whenever a copy exists
                // because copies are made only after the symbol is stored.
                _SymbolShowInfo.m_SymbolEx.Show();
            }

            SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find(
                (_SearchSymbolShowSetting) => { return (_SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID); });

            if (_SymbolShowSetting != null)
            {
                m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex].m_SymbolEx = _SymbolEx;

                if (_SymbolShowSetting.m_bOffClipping)
                {
                    CreatOffClippingTform(_SymbolEx, _iWheelIndex, _iSymbolIndex);
                }
                else
                {
                    _SymbolEx.Show();
                }
            }
        }

        public void HideAllPrefab()
        {
            // Each tracked row is restored, shown and reset in that order, since HideAnimaPrefab
            // needs the references that Reset clears. DespawnAll then returns every remaining pool
            // instance, off-clipping copies and preloaded objects included, before the subclass
            // hook runs.
            SymbolShowInfo _SymbolShowInfo = null;

            for (int _WheelIndex = 0; _WheelIndex < m_SymbolShowInfoAry.Length; _WheelIndex++)
            {
                for (int _SortedIndex = 0; _SortedIndex < m_SymbolShowInfoAry[_WheelIndex].Length; _SortedIndex++)
                {
                    _SymbolShowInfo = m_SymbolShowInfoAry[_WheelIndex][_SortedIndex];

                    if (_SymbolShowInfo.m_SymbolEx != null)
                    {
                        HideAnimaPrefab(_WheelIndex, _SortedIndex);
                        _SymbolShowInfo.m_SymbolEx.Show();
                        _SymbolShowInfo.Reset();
                    }
                }
            }

            m_SymbolShowSpawnPool.DespawnAll();
            AfterHideAllPrefab();
        }

        // 初始化完畢的情況
        protected virtual void InitialFinish()
        {

        }

        /// <summary>
        /// Called from OnDestroy after the handlers are detached and the row table is dropped.
        /// </summary>
        protected virtual void DeInitialFinish()
        {

        }

        // 在輪子準備轉動前
        protected virtual void OnPrepareSpinFinish()
        {

        }

        // 可以提供客製化位置控制，繼承此類別處理。
        public virtual void GetOffClippingTform(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {

        }

        /// <summary>
        /// Called after the stop animation is spawned at the symbol, the row is hidden and the
        /// instance is stored on it.
        /// </summary>
        public virtual void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {

        }

        /// <summary>
        /// Called after the shiny flash starts fading; the instance is not passed because it
        /// despawns itself.
        /// </summary>
        public virtual void PlayWheelStopShinyPrefab(int _iSymbolId, int _iWheelIndex, int _iSortedIndex)
        {

        }

        /// <summary>
        /// Called after the bingo animation is spawned, the row is hidden and the instance is
        /// stored on it; bingo audio plays later, after all rows.
        /// </summary>
        public virtual void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {

        }

        /// <summary>
        /// Called by HideAnimaPrefab after the instance is despawned and before the row reference
        /// is cleared.
        /// </summary>
        public virtual void StopWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {

        }

        /// <summary>
        /// Same timing as StopWheelStopAnimaPrefab, for the bingo instance.
        /// </summary>
        public virtual void StopBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {

        }

        // 用於在送出所有派彩都Despawn後，有些特殊的效果需要在所有派彩符號都Despawn時一起清除，
        // 例如Combo線的光線效果，在進行Bingo時一定會移除，等同外面的動畫效果，不再由此程序進行管理。
        protected virtual void AfterDespawnAllBingoPrefabs()
        {

        }

        /// <summary>
        /// Runs after DespawnAll, once the rows are reset and the pool is cleared.
        /// </summary>
        protected virtual void AfterHideAllPrefab()
        {

        }
    }
}
