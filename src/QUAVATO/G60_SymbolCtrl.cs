/*
 * Spawns, shows and despawns pooled animation prefabs over the visible symbols of a reel block. It
 * reacts to the wheel controller's spin, single-wheel-stop, bingo and all-stopped events, and to a
 * show-rule object's rule-break event. Per-cell state lives in m_SymbolShowInfoAry, indexed by
 * wheel and visible row. Each cell records the symbol, an optional copy of it drawn on a panel
 * outside the reel clipping, and the wheel-stop and bingo prefabs currently spawned for it;
 * showing a prefab hides the symbol and its copy, and hiding despawns it and brings them back.
 * Init must run on the after-start-game event before any other handler touches the grid, and each
 * spin starts with OnPrepareSpin clearing every cell and returning all pooled instances. Audio
 * keys collected while wheels stop are queued without duplicates and played together in one flush.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using PathologicalGames;
using QUAVATO.SlotGameEx;
using System;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// G60 表演控制器
    /// </summary>
    public class G60_SymbolCtrl : MonoBehaviour
    {
        /// <summary>
        /// 表演預置物動畫設定
        /// </summary>
        [Serializable]
        public class ShowerReorderableListTable : ReorderableList<SymbolShowSetting>
        { }

        /// <summary>
        /// Bingo時大猴王移到最下麵事件
        /// </summary>
        public Action Event_MonkeyKingStopInSG;

        /// <summary>
        /// 表演預置物動畫設定
        /// </summary>
        [Serializable]
        public class SymbolShowSetting
        {
            /// <summary>
            /// 符號ID
            /// </summary>
            public int m_iSymbolID;

            /// <summary>
            /// 超出滾桶，將符號從RT移出複製到安全區顯示
            /// </summary>
            public bool m_bOffClipping;

            /// <summary>
            /// 停輪表演設定
            /// </summary>
            public AnimaPrefabArgs m_StopWheelAnimaPrefabArgs;

            /// <summary>
            /// 穩定表演設定
            /// </summary>
            public AnimaPrefabArgs m_BingoAnimaPrefabArgs;

            /// <summary>
            /// 符號SG表演設定
            /// </summary>
            public AnimaPrefabArgs m_SGAnimaPrefabArgs;
        }

        /// <summary>
        /// Anima前置物設定
        /// </summary>
        [Serializable]
        public class AnimaPrefabArgs
        {
            /// <summary>
            /// 物件Tform
            /// </summary>
            public Transform m_AnimaPrefabTform;

            /// <summary>
            /// Anima額外播放聲音KEY
            /// </summary>
            public string m_sAudioKey= string.Empty;
        }

        /// <summary>
        /// 單一符號位置的表演資訊
        /// </summary>
        protected class SymbolShowInfo
        {
            /// <summary>
            /// 對應符號
            /// </summary>
            public SymbolEx m_SymbolEx;

            /// <summary>
            /// 超出滾桶顯示用Tform
            /// </summary>
            public Transform m_OffClippingTform;

            /// <summary>
            /// 停輪表演Tform
            /// </summary>
            public Transform m_WheelStopAnimaPrefabTform;

            /// <summary>
            /// 中獎表演Tform
            /// </summary>
            public Transform m_BingoAnimaPrefabTform;

            /// <summary>
            /// 清除所有資訊
            /// </summary>
            public void Reset()
            {
                // Only drops references; nothing is despawned or shown here, so HideAllPrefab
                // restores the symbol and despawns before calling this.
                m_SymbolEx = null;
                m_OffClippingTform = null;
                m_WheelStopAnimaPrefabTform = null;
                m_BingoAnimaPrefabTform = null;
            }

            /// <summary>
            /// 是否有表演中的預置物
            /// </summary>
            /// <returns></returns>
            public bool HaveAnimaPrefabTform()
            {
                // Only the two animation slots count; a cell holding just an off-clipping copy
                // reports false, so HideAnimaPrefab leaves such a cell untouched.
                if ( m_WheelStopAnimaPrefabTform != null || m_BingoAnimaPrefabTform != null )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Parent for the symbol copies made by CreatOffClippingTform, kept apart from the reel so
        /// the copies are not clipped by it.
        /// </summary>
        [SerializeField]
        private GameObject m_OffClippingSymbolPanel;

        /// <summary>
        /// Anima預置物Panel
        /// </summary>
        [SerializeField]
        protected GameObject m_AnimaPrefabPanel;

        /// <summary>
        /// 表演使用SpawnPool
        /// </summary>
        [SerializeField]
        protected SpawnPool m_SymbolShowSpawnPool;

        /// <summary>
        /// 表演規則設定
        /// </summary>
        [SerializeField]
        private SymbolShowPrefabRule m_SymbolShowPrefabRule;

        /// <summary>
        /// Indexed [wheel][visible row]; row 0 is the first visible symbol, that is the sorted
        /// index minus the wheel's OutOfTopSymbolAmount. Null until Init runs, and every handler
        /// that walks it depends on that.
        /// </summary>
        protected SymbolShowInfo[][] m_SymbolShowInfoAry;

        /// <summary>
        /// 輪子控制器特效版
        /// </summary>
        [SerializeField]
        protected WheelBlockControllerEx m_WheelBlockControllerEx;

        /// <summary>
        /// BINGO AniaprefabSprite用
        /// </summary>
        [SerializeField]
        private UIMultiAtlasAniManager m_SpriteAniManager;

        /// <summary>
        /// 表演預置物設定
        /// </summary>
        public ShowerReorderableListTable m_SymbolShowSettingList = new ShowerReorderableListTable();

        /// <summary>
        /// 進入SG的Scatter預設施物
        /// </summary>
        public AnimaPrefabArgs m_ScatterEnterSGSetting = new AnimaPrefabArgs();

        /// <summary>
        /// 急停時可中獎的Scatter的閃爍特效前置物往上層
        /// </summary>
        [Header("Symbol Show Setting")]
        public GameObject m_ScatterShinyPrefabs;

        /// <summary>
        /// 決定是否啟動InitCorountine
        /// </summary>
        Coroutine m_InitCoroutine;

        /// <summary>
        /// 清除Clipping用造Tform
        /// </summary>
        private Transform m_EmptyUISpriteTform;

        /// <summary>
        /// 是否播放過CRAZY語音
        /// </summary>
        private bool m_IsBingoAudioPlay = false;

        /// <summary>
        /// Unity調用
        /// </summary>
        private void Awake()
        {
            // MainGameHostEx's event is static, so the subscription keeps this object referenced
            // unless OnDestroy removes it.
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGame;
            m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped += OnSpawnWheelStopAnimaPrefab;
            m_WheelBlockControllerEx.Event_Finished += OnWheelAllStopped;
            m_WheelBlockControllerEx.Event_ShowBingo += OnSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo += OnDeSpawnBingoAnimaPrefab;
            // The rule object raises this with a symbol ID that should no longer be shown;
            // OnRuleBreak hides every cell holding that ID.
            m_SymbolShowPrefabRule.RuleBreak += OnRuleBreak;
        } // Awake

        /// <summary>
        /// Unity調用
        /// </summary>
        private void OnDestroy()
        {
            // The grid is only built by Init, so a controller destroyed before the game started
            // skips the cleanup.
            if ( m_SymbolShowInfoAry != null )
            {
                // Passing null walks every cell, returning recorded prefabs to the pool and
                // reshowing symbols or their copies.
                DespawnAndHideAnima(null);
            }
            // Mirrors Awake one for one, so no handler stays attached to the static host event,
            // the wheel controller or the rule object.
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGame;
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped -= OnSpawnWheelStopAnimaPrefab;
            m_WheelBlockControllerEx.Event_Finished -= OnWheelAllStopped;
            m_WheelBlockControllerEx.Event_ShowBingo -= OnSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo -= OnDeSpawnBingoAnimaPrefab;
            m_SymbolShowPrefabRule.RuleBreak -= OnRuleBreak;
        } // OnDestroy

        /// <summary>
        /// 大廳需求所使用變數必須等待大廳在SLot Routine呼叫BootGame(CS_GameInfo)後初始化
        /// </summary>
        private void Init()
        {
            // One row of cells per wheel, sized from that wheel's visible symbol count; the rows
            // above the window get no cell.
            m_SymbolShowInfoAry = new SymbolShowInfo[ m_WheelBlockControllerEx.WheelAry.Length ][];
            for ( int i = 0; i < m_SymbolShowInfoAry.Length; i++ )
            {
                WheelEx reel = m_WheelBlockControllerEx.WheelAry[ i ];
                m_SymbolShowInfoAry[ i ] = new SymbolShowInfo[ reel.VisibleSymbolAmount ];
                for ( int j = 0; j < reel.VisibleSymbolAmount; j++ )
                {
                    m_SymbolShowInfoAry[ i ][ j ] = new SymbolShowInfo();
                }
            }

            // An empty object carrying only a UISprite becomes the spawn template for off-clipping
            // copies; the pool clones it and CreatOffClippingTform fills in atlas, sprite and
            // depth.
            m_EmptyUISpriteTform = new GameObject().transform;
            m_EmptyUISpriteTform.SetParent( transform );
            m_EmptyUISpriteTform.position = Vector3.zero;
            m_EmptyUISpriteTform.localScale = Vector3.one;
            m_EmptyUISpriteTform.gameObject.AddComponent< UISprite >();
            m_EmptyUISpriteTform.name = "OffClippingPrefab";

            //輪子產生時建立超出滾桶的表演
            for ( int j = 0; j < m_WheelBlockControllerEx.WheelAmount; j++ )
            {
                // Walks only the visible sorted indices. With OutOfTopSymbolAmount 1 and
                // VisibleSymbolAmount 3, index runs 1, 2, 3 and maps to grid rows 0, 1, 2 below.
                for ( int i = m_WheelBlockControllerEx.WheelAry[ j ].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[ j ].OutOfTopSymbolAmount, index = m_WheelBlockControllerEx.WheelAry[ j ].OutOfTopSymbolAmount; index < i; index++ )
                {
                    SymbolEx tempSymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex( j, index );
                    // Symbols without a matching setting get no cell record, so later showing and
                    // hiding never reaches them.
                    SymbolShowSetting findSymbolShowSetting = m_SymbolShowSettingList.Find( (SymbolShowSetting _SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == tempSymbolEx.SymbolInfo.SymbolID; } );

                    if ( findSymbolShowSetting != null )
                    {
                        int reelIndex = index - m_WheelBlockControllerEx.WheelAry[ j ].OutOfTopSymbolAmount;
                        m_SymbolShowInfoAry[ j ][ reelIndex ].m_SymbolEx = tempSymbolEx;
                        // Copies made here cover the symbols already on the reels when the game
                        // starts, before any spin or stop event has fired.
                        if ( findSymbolShowSetting.m_bOffClipping )
                        {
                            CreatOffClippingTform( tempSymbolEx, j, reelIndex );
                        }
                    }
                }
            }

            // Prewarms the pool: for each configured ID up to 14, the stop, bingo and SG prefabs
            // are spawned several times at (100, 100, 100) under the anima panel. Settings with
            // IDs above 14 are skipped entirely.
            int imax = 0;
            Vector3 prefabPos = Vector3.one * 100f;
            for ( int i = 0; i < m_SymbolShowSettingList.Count; i++ )
            {
                int symbolID = m_SymbolShowSettingList[ i ].m_iSymbolID;
                if ( symbolID > 14 ) continue;

                // ID 1 gets five rounds, every other ID three. An ID 1 setting with all three
                // prefabs set thus spawns 5 × 3 = 15 instances, plus 5 from the scatter-enter
                // setting.
                switch ( symbolID )
                {
                    case 1:
                        imax = 5;
                        break;

                    default:
                        imax = 3;
                        break;
                }

                // These instances are not stored in any cell; they stay spawned until the first
                // OnPrepareSpin calls DespawnAll, after which the pool can hand them out again.
                for ( int j = 0; j < imax; j++ )
                {
                    //初始化每個表演產生預置物並且不秀出
                    if ( m_SymbolShowSettingList[ i ].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null )
                    {
                        CreatPrefab( m_SymbolShowSettingList[ i ].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, prefabPos, Vector3.one );
                    }

                    if ( m_SymbolShowSettingList[ i ].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null )
                    {
                        CreatPrefab( m_SymbolShowSettingList[ i ].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, prefabPos, Vector3.one );
                    }

                    if ( m_SymbolShowSettingList[ i ].m_SGAnimaPrefabArgs.m_AnimaPrefabTform != null )
                    {
                        CreatPrefab( m_SymbolShowSettingList[ i ].m_SGAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, prefabPos, Vector3.one );
                    }

                    //SC SG 特效
                    if ( symbolID == 1 )
                    {
                        // Unlike the three checks above, this prefab is spawned without a null
                        // check, so m_ScatterEnterSGSetting must have a prefab whenever an ID 1
                        // setting exists.
                        CreatPrefab( m_ScatterEnterSGSetting.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, prefabPos, Vector3.one );
                    }
                }
            }
        } // Init

        /// <summary>
        /// 清除Anima
        /// </summary>
        /// <param name="_SymbolList"></param>
        public void DespawnAndHideAnima( List< short[ ] > _SymbolList )
        {
            // Null means every cell; otherwise _SymbolList is read as [wheel][visible row] flags
            // and only cells flagged with 1 are hidden.
            if ( _SymbolList == null )
            {
                for ( int i = 0; i < m_SymbolShowInfoAry.Length; i++ )
                    for ( int j = 0; j < m_SymbolShowInfoAry[ i ].Length; j++ )
                    {
                        HideAnimaPrefab( i, j );
                    }
            }
            else
            {
                // The flag list is indexed straight into the grid, so its wheel count and row
                // lengths must not exceed the grid's.
                for ( int i = 0; i < _SymbolList.Count; i++ )
                    for ( int j = 0; j < _SymbolList[ i ].Length; j++ )
                    {
                        if ( _SymbolList[ i ][ j ] == 1 )
                        {
                            HideAnimaPrefab( i, j );
                        }
                    }
            }
        } // DespawnAndHideAnima

        /// <summary>
        /// 取消PrefabTform的顯示
        /// </summary>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_iSortedIndex"></param>
        public void HideAnimaPrefab( int _iWheelIndex, int _iSortedIndex )
        {
            // Does nothing unless a wheel-stop or bingo prefab is recorded for the cell.
            SymbolShowInfo _TargetSymbolShowInfo = m_SymbolShowInfoAry[ _iWheelIndex ][ _iSortedIndex ];

            if ( _TargetSymbolShowInfo.HaveAnimaPrefabTform() )
            {
                // The wheel-stop slot is checked first; the bingo slot is despawned only when no
                // wheel-stop prefab is recorded. Clearing the slot after each despawn keeps
                // HaveAnimaPrefabTform accurate for later calls.
                if ( _TargetSymbolShowInfo.m_WheelStopAnimaPrefabTform != null )
                {
                    m_SymbolShowSpawnPool.Despawn( _TargetSymbolShowInfo.m_WheelStopAnimaPrefabTform.transform );
                    _TargetSymbolShowInfo.m_WheelStopAnimaPrefabTform = null;
                }
                else if ( _TargetSymbolShowInfo.m_BingoAnimaPrefabTform != null )
                {
                    m_SymbolShowSpawnPool.Despawn( _TargetSymbolShowInfo.m_BingoAnimaPrefabTform.transform );

                    _TargetSymbolShowInfo.m_BingoAnimaPrefabTform = null;
                }

                // Reverses ShowAnima. The off-clipping copy takes priority over the reel symbol,
                // because when a copy exists CreatOffClippingTform already hid the reel symbol and
                // the copy is what is meant to be seen.
                if ( _TargetSymbolShowInfo.m_OffClippingTform != null )
                {
                    _TargetSymbolShowInfo.m_OffClippingTform.gameObject.SetActive( true );
                }
                else if ( _TargetSymbolShowInfo.m_SymbolEx != null )
                {
                    _TargetSymbolShowInfo.m_SymbolEx.Show();
                }
            }
        } // HideAnimaPrefab

        /// <summary>
        /// 改在大猴王風火輪時改SYMBOL透明度
        /// </summary>
        /// <param name="_fAlpha"></param>
        public void ChangeAllSymbolToAlpha( float _fAlpha )
        {
            // Loops over the sorted indices of the visible window and subtracts
            // OutOfTopSymbolAmount to reach the grid row, as Init does.
            for ( int i = 0; i < m_WheelBlockControllerEx.WheelAmount; i++ )
            {
                WheelEx _TempWheelEx = m_WheelBlockControllerEx.WheelAry[ i ];
                for ( int j = _TempWheelEx.OutOfTopSymbolAmount; j < _TempWheelEx.OutOfTopSymbolAmount + _TempWheelEx.VisibleSymbolAmount; j++ )
                {
                    SymbolEx tempSymbolEx = _TempWheelEx.GetSymbolBySortedIndex( j );

                    // IDs above 14 fade their own reel sprite; ID 1 fades its off-clipping copy
                    // instead, since its reel symbol is hidden behind the copy; all other IDs keep
                    // their alpha.
                    if ( tempSymbolEx.SymbolInfo.SymbolID > 14 )
                    {
                        tempSymbolEx.GetSprite().alpha = _fAlpha;
                    }
                    else if ( tempSymbolEx.SymbolInfo.SymbolID == 1 )
                    {
                        // Requires the ID 1 cell to have an off-clipping copy, which exists only
                        // when its setting has m_bOffClipping on.
                        m_SymbolShowInfoAry[ i ][ j - _TempWheelEx.OutOfTopSymbolAmount ].m_OffClippingTform.GetComponent<UISprite>().alpha = _fAlpha;
                    }
                }
            }
        }

        /// <summary>
        /// 回傳目標符號特效Tform
        /// </summary>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_iSymbolSortedIndex"></param>
        /// <returns></returns>
        public Transform GetTargetSymbolEffectTform( int _iWheelIndex, int _iSymbolSortedIndex )
        {
            // Only upper bounds are checked; a wheel or row past the end returns null instead of
            // throwing.
            if ( _iWheelIndex >= m_WheelBlockControllerEx.WheelAmount )
            {
                return null;
            }
            else if ( _iSymbolSortedIndex >= m_SymbolShowInfoAry[ _iWheelIndex ].Length )
            {
                return null;
            }
            else
            {
                // Can still be null when no wheel-stop prefab is recorded for that cell.
                Transform _ReturnTform = m_SymbolShowInfoAry[ _iWheelIndex ][ _iSymbolSortedIndex ].m_WheelStopAnimaPrefabTform;
                return _ReturnTform;
            }
        }

        /// <summary>
        /// 設定 Symbol Effect Depth
        /// </summary>
        /// <param name="_AnimaPrefabTform"></param>
        /// <param name="_Sym"></param>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_iSymbolIndex"></param>
        public int SetDepth( Transform _AnimaPrefabTform, SymbolEx _Sym, int _iWheelIndex, int _iSymbolIndex )
        {
            // Base order from GetTargetSymbolOrder, minus 12 per wheel, plus 10 per row. For ID 1
            // on wheel 2, row 1: 55 - 24 + 10 = 41; the same ID on wheel 0, row 0 gets 55, so
            // lower rows draw above and later wheels below.
            int _toDepth = GetTargetSymbolOrder( _Sym.SymbolInfo.SymbolID ) - ( _iWheelIndex * 12 ) + ( _iSymbolIndex * 10 );

            // With a null transform, as CreatOffClippingTform passes, the depth is only computed
            // and returned.
            if ( _AnimaPrefabTform != null && _AnimaPrefabTform.GetComponent<UIWidgetDepthSorting>() != null )
            {
                _AnimaPrefabTform.GetComponent<UIWidgetDepthSorting>().SortUIWidget( _toDepth, true );
            }
            return _toDepth;
        }

        /// <summary>
        /// Takes a sorted index that includes the rows above the window, spawns the symbol's SG
        /// prefab at the symbol's position and records it in the cell's wheel-stop slot, so later
        /// hides and HideSGBingo treat it like a stop animation.
        /// </summary>
        public Transform CreateAniObject( int _iWheelIndex, int _iSymbolIndex )
        {
            SymbolEx _TempSymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex( _iWheelIndex, _iSymbolIndex );
            // The setting is used without a null check, so the symbol at that index must have a
            // setting with an SG prefab.
            var findSymbolShowSetting = m_SymbolShowSettingList.Find( (SymbolShowSetting _SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == _TempSymbolEx.SymbolInfo.SymbolID; } );
            Transform _AniRange = CreatPrefab( findSymbolShowSetting.m_SGAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );
            int index = _iSymbolIndex - m_WheelBlockControllerEx.WheelAry[ 0 ].OutOfTopSymbolAmount;
            m_SymbolShowInfoAry[ _iWheelIndex ][ index ].m_WheelStopAnimaPrefabTform = _AniRange;

            // The G60_SpecialSymbol component is optional here; when present it is handed the
            // symbol ID to pick its sprite.
            G60_SpecialSymbol _ptr = _AniRange.GetComponent<G60_SpecialSymbol>();

            if ( _ptr != null )
            {
                _ptr.SetSprite( _TempSymbolEx.SymbolInfo.SymbolID );
            }

            return _AniRange;
        }

        #region Mono Event
        #region 遊戲初始化會執行到一次
        /// <summary>
        /// Runs after the start-game request; neither the grid nor the off-clipping template exists
        /// before this.
        /// </summary>
        private void OnAfterStartGame( EventArgs Args )
        {
            Init();
        }
        #endregion

        #region 符號旋轉
        /// <summary>
        /// 滚轮转动前隐藏所有动画并清空规则;
        /// </summary>
        private void OnPrepareSpin()
        {
            // Lets PlayEnterSGAudio sound again in the new spin.
            m_IsBingoAudioPlay = false;

            // Rule data is cleared before the wheels stop, because OnSpawnWheelStopAnimaPrefab
            // feeds it one wheel at a time.
            m_SymbolShowPrefabRule.Reset();

            // Clears every cell and returns all pooled instances, so each spin starts with the
            // reels showing their own symbols.
            HideAllPrefab();
        }
        #endregion

        #region 輪子停止
        #region ANIMA
        /// <summary>
        /// Runs once per stopped wheel with that wheel's symbols in sorted order. It records each
        /// visible symbol that has a setting, rebuilds its off-clipping copy, and spawns a stop
        /// animation when the show rule allows it, choosing the prefab by special-game state, quick
        /// stop, prewin and symbol type.
        /// </summary>
        private void OnSpawnWheelStopAnimaPrefab( int _iWheelCtrlIndex, int _iWheelIndex, SymbolEx[] _SortedSymbolAry )
        {
            WheelEx tempWheel = m_WheelBlockControllerEx.WheelAry[ _iWheelIndex ];
            int endIndex = tempWheel.VisibleSymbolAmount;
            // Only the visible window is collected; with OutOfTopSymbolAmount 1 and
            // VisibleSymbolAmount 3, sorted entries 1 to 3 become this wheel's ID array.
            List< int > tempSymbolIDAry = new List< int >();
            for ( int j = tempWheel.OutOfTopSymbolAmount; j < endIndex + tempWheel.OutOfTopSymbolAmount; j++ )
            {
                tempSymbolIDAry.Add( _SortedSymbolAry[ j ].SymbolInfo.SymbolID );
            }

            // Must come before the loop so CheckSymbolShow below judges with this wheel's symbols
            // already included.
            m_SymbolShowPrefabRule.SetSingleWheelData( _iWheelIndex, tempSymbolIDAry.ToArray() );

            for ( int i = 0; i < endIndex; i++ )
            {
                int tempSortedindex = i + tempWheel.OutOfTopSymbolAmount;
                SymbolEx _TempSymbolEx = _SortedSymbolAry[ tempSortedindex ];
                var findSymbolShowSetting = m_SymbolShowSettingList.Find( (SymbolShowSetting _SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == _TempSymbolEx.SymbolInfo.SymbolID; } );
                if ( findSymbolShowSetting != null )
                {
                    //設定 符號邏輯抓取規則
                    m_SymbolShowInfoAry[ _iWheelIndex ][ i ].m_SymbolEx = _TempSymbolEx;
                    if ( findSymbolShowSetting.m_bOffClipping )
                    {
                        // A fresh copy is made on every stop because HideAllPrefab reset the cell
                        // at spin start; it also hides the reel symbol.
                        CreatOffClippingTform( _TempSymbolEx, _iWheelIndex, i );
                    }

                    // Rejected symbols keep their record and copy but get no stop animation.
                    if ( !m_SymbolShowPrefabRule.CheckSymbolShow( _iWheelIndex, _TempSymbolEx.SymbolInfo.SymbolID ) )
                    {
                        continue;
                    }

                    bool Temp_IsShowAnima = false;
                    // Checks special game 0; while it runs, this branch replaces the normal stop
                    // animations below.
                    bool IsActivityingSG = MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExecuting( 0 );
                    if ( IsActivityingSG )
                    {
                        #region  activitySG 只有猴王輪有 stopanima
                        // During the special game only ID 10 with an SG prefab gets a stop
                        // animation; every other symbol gets none. The instance goes into the
                        // wheel-stop slot, where OnSpawnBingoAnimaPrefab later reuses it for ID 10
                        // instead of spawning again.
                        if ( findSymbolShowSetting.m_SGAnimaPrefabArgs.m_AnimaPrefabTform != null && _TempSymbolEx.SymbolInfo.SymbolID == 10 )
                        {
                            Transform temp_TargetTform = CreatPrefab( findSymbolShowSetting.m_SGAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );
                            m_SymbolShowInfoAry[ _iWheelIndex ][ i ].m_WheelStopAnimaPrefabTform = temp_TargetTform;
                            PlaySGStopEffect( _TempSymbolEx.SymbolInfo.SymbolID, temp_TargetTform as Transform );
                            Temp_IsShowAnima = true;
                            // Queues the stop audio key; it sounds at the flush at the end of this
                            // method or when all wheels have stopped.
                            PlayMonkeyStopInSGAudio();

                            // Raised once per qualifying ID 10 symbol, so a wheel with several of
                            // them raises it several times.
                            if ( Event_MonkeyKingStopInSG != null )
                            {
                                Event_MonkeyKingStopInSG();
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        //寶箱包含自己被換了QuickStop, 7選6的小紅猴的聖杯若沒換PreWin的話，只會播中間的
                        //2019-12-20 小紅猴判斷提出來
                        if ( m_WheelBlockControllerEx.IsDoQuickStop && !m_WheelBlockControllerEx.IsPrewin && _TempSymbolEx.SymbolInfo.Type == SlotGameEx.SymbolType.Wild )
                        {
                            //只要換了QuickStop 會直接播目標符號的ShinyPrefabs
                            Transform tempPrefab = CreatPrefab( m_ScatterShinyPrefabs.transform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );

                            // The shiny flash is not recorded in any cell; DOTween fades its
                            // UIWidget alpha from 1 to 0 over 0.3 seconds, then the completion
                            // callback returns it to the pool. The IsSpawned check skips the
                            // despawn when OnPrepareSpin's DespawnAll has already taken it back.
                            DOVirtual.Float( 1f, 0f, 0.3f, ( _fValue ) =>
                            {
                                tempPrefab.GetComponent<UIWidget>().alpha = _fValue;
                            } ).OnComplete( () =>
                            {
                                if ( m_SymbolShowSpawnPool.IsSpawned( tempPrefab ) )
                                {
                                    m_SymbolShowSpawnPool.Despawn( tempPrefab );
                                }
                            } );

                            // The audio key comes from the stop setting even though the shiny
                            // prefab, not the stop prefab, is what is shown.
                            if ( findSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey != string.Empty )
                            {
                                AddStopWheelTempAudio( findSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey );
                            }

                            // Keeps the regular stop animation below from also playing for the
                            // same symbol.
                            Temp_IsShowAnima = true;
                        }

                        // Outside the special game only Wild-type symbols get a stop animation;
                        // other types with settings just keep their record and copy.
                        if ( !Temp_IsShowAnima && _TempSymbolEx.SymbolInfo.Type == SlotGameEx.SymbolType.Wild && !IsActivityingSG && findSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null )
                        {
                            Transform tempPrefab = CreatPrefab( findSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );
                            // ShowAnima hides the symbol and its copy, so the prefab is the only
                            // thing drawn in the cell before it is recorded in the wheel-stop
                            // slot.
                            ShowAnima( tempPrefab, _iWheelIndex, i );
                            m_SymbolShowInfoAry[ _iWheelIndex ][ i ].m_WheelStopAnimaPrefabTform = tempPrefab;

                            // Symbol 1 loops its effect only while the wheel controller reports a
                            // prewin.
                            if ( _TempSymbolEx.SymbolInfo.SymbolID == 1 && m_WheelBlockControllerEx.IsPrewin == true )
                            {
                                PlayLoop( tempPrefab as Transform );
                            }

                            if ( findSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey != string.Empty )
                            {
                                AddStopWheelTempAudio( findSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_sAudioKey );
                            }
                        }
                    }
                }
            }

            // && binds tighter than ||, so this reads !quick || (quick && prewin): flush now
            // unless this is a quick stop without prewin. In that case the keys wait for
            // OnWheelAllStopped, and every wheel's audio sounds in one flush.
            if ( !m_WheelBlockControllerEx.IsDoQuickStop || m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin )
            {
                PlayAllStopWheelTempAudio();
            }
        } // OnSpawnWheelStopAnimaPrefab
        #region Prefab於此播放表演
        /// <summary>
        /// 規則破壞後呼叫
        /// </summary>
        /// <param name="_iSymbolId"></param>
        private void OnRuleBreak( int _iSymbolId )
        {
            // Scans every cell and hides those whose recorded symbol has the given ID; cells
            // without a record are skipped.
            for ( int i = 0; i < m_SymbolShowInfoAry.Length; i++ )
            {
                for ( int j = 0; j < m_SymbolShowInfoAry[ i ].Length; j++ )
                {
                    if ( m_SymbolShowInfoAry[ i ][ j ].m_SymbolEx != null && m_SymbolShowInfoAry[ i ][ j ].m_SymbolEx.SymbolInfo.SymbolID == _iSymbolId )
                    {
                        HideAnimaPrefab( i, j );
                    }
                }
            }
        }
        #endregion
        #endregion
        #region Bingo Anima
        /// <summary>
        /// 表演正式中獎表演
        /// </summary>
        /// <param name="_SymbolList"></param>
        private void OnSpawnBingoAnimaPrefab( List< short[] > _SymbolList, bool _bIsShowSGBingo )
        {
            // Only the last non-empty bingo audio key found in the normal branch is kept, so
            // several winning symbols queue a single key.
            string _sBingoAudioKey = string.Empty;

            // _SymbolList is [wheel][visible row] with 1 marking a winning cell; symbolRealIndex
            // adds OutOfTopSymbolAmount to reach the sorted index. With OutOfTopSymbolAmount 1,
            // row 2 becomes sorted index 3.
            for ( int i = 0; i < _SymbolList.Count; i++ )
            {
                for ( int j = 0, jmax = _SymbolList[ i ].Length; j < jmax; j++ )
                {
                    if ( _SymbolList[ i ][ j ] == 1 )
                    {
                        int symbolRealIndex = j + m_WheelBlockControllerEx.WheelAry[ i ].OutOfTopSymbolAmount;
                        SymbolEx _TempSymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex( i, symbolRealIndex );
                        var findSymbolShowSetting = m_SymbolShowSettingList.Find( (SymbolShowSetting _SearchSymbolShowSetting) => { return _SearchSymbolShowSetting.m_iSymbolID == _TempSymbolEx.SymbolInfo.SymbolID; } );

                        if ( findSymbolShowSetting != null )
                        {
                            m_SymbolShowInfoAry[ i ][ j ].m_SymbolEx = _TempSymbolEx;
                            // True when an SG prefab is configured for this symbol.
                            bool IsSGPrefabNull = findSymbolShowSetting.m_SGAnimaPrefabArgs.m_AnimaPrefabTform != null;

                            // Special game running and not an enter-SG bingo: the SG prefab path.
                            // A symbol without an SG prefab falls through to the last branch,
                            // since _bIsShowSGBingo is false here.
                            if ( MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExecuting( 0 ) && !_bIsShowSGBingo && IsSGPrefabNull )
                            {
                                Transform tempTransform = null;
                                // ID 10 reuses the prefab spawned when its wheel stopped; if none
                                // was spawned, the null branch below only logs.
                                if ( _TempSymbolEx.SymbolInfo.SymbolID == 10 )
                                {
                                    tempTransform = m_SymbolShowInfoAry[ i ][ j ].m_WheelStopAnimaPrefabTform;
                                }
                                else
                                {
                                    tempTransform = CreatPrefab( findSymbolShowSetting.m_SGAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );
                                    // Stored in the wheel-stop slot, so HideSGBingo later stops
                                    // its bingo effect instead of despawning it.
                                    m_SymbolShowInfoAry[ i ][ j ].m_WheelStopAnimaPrefabTform = tempTransform;
                                    SetDepth( tempTransform, _TempSymbolEx, i, j );
                                }

                                if ( tempTransform != null )
                                {
                                    Debug.Log( "<color='#f76788'>[SymbolCtrl] SpawnSGAnimaPrefab (" + i + "," + j + ") Symbol " + _TempSymbolEx.SymbolInfo.SymbolID.ToString() + "</color>", Debug.PrintLevel.all );
                                    // ShowAnima only toggles visibility and leaves the slots
                                    // alone, so the prefab stays recorded.
                                    ShowAnima( tempTransform, i, j );
                                    PlaySGBingoEffect( _TempSymbolEx.SymbolInfo.SymbolID, tempTransform as Transform );
                                }
                                else
                                {
                                    Debug.Log( "<color='#f76788'>[SymbolCtrl] ERROR!!DONT SpawnSGAnimaPrefab (" + i + "," + j + ") Symbol " + _TempSymbolEx.SymbolInfo.SymbolID.ToString() + "</color>", Debug.PrintLevel.all );
                                }
                            }
                            else if ( _bIsShowSGBingo )
                            {
                                Debug.Log( "<color='#f771f5'>[SymbolCtrl] IsShowSGBingo (" + i + "," + j + ") Symbol </color>", Debug.PrintLevel.all );
                                // Enter-SG bingo: every flagged cell gets the scatter-enter-SG
                                // prefab, whatever its symbol.
                                Transform tempTransform = CreatPrefab( m_ScatterEnterSGSetting.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );
                                // Clears any earlier prefab in the cell first; since that restores
                                // the symbol or its copy, ShowAnima must follow to hide them
                                // again.
                                HideAnimaPrefab( i, j ); //Hide W
                                ShowAnima( tempTransform, i, j );
                                // Filled only after HideAnimaPrefab, so the new instance is not
                                // despawned by it.
                                m_SymbolShowInfoAry[ i ][ j ].m_BingoAnimaPrefabTform = tempTransform;
                                SetDepth( tempTransform, _TempSymbolEx, i, symbolRealIndex );
                                // Plays at most once per spin, however many cells are flagged.
                                PlayEnterSGAudio();
                            }
                            else
                            {
                                // Normal bingo: a symbol without a bingo prefab leaves its cell as
                                // it is but can still supply the audio key.
                                if ( findSymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null )
                                {
                                    Debug.Log( "<color='#f771f5'>[SymbolCtrl] SpawnBingoAnimaPrefab (" + i + "," + j + ") Symbol " + _TempSymbolEx.SymbolInfo.SymbolID.ToString() + "</color>", Debug.PrintLevel.all );
                                    Transform tempTransform = CreatPrefab( findSymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabPanel.transform, _TempSymbolEx.transform.position, Vector3.one );
                                    HideAnimaPrefab( i, j );
                                    ShowAnima( tempTransform, i, j );
                                    m_SymbolShowInfoAry[ i ][ j ].m_BingoAnimaPrefabTform = tempTransform;
                                    SetDepth( tempTransform, _TempSymbolEx, i, symbolRealIndex );
                                }

                                if ( findSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty )
                                {
                                    _sBingoAudioKey = findSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                                }
                            }
                        }
                    }
                }
            }
            // Queued, not played; it sounds at the next PlayAllStopWheelTempAudio flush.
            if ( _sBingoAudioKey != string.Empty )
            {
                AddStopWheelTempAudio( _sBingoAudioKey );
            }

        } // OnSpawnBingoAnimaPrefab

        /// <summary>
        /// 收Anima
        /// </summary>
        /// <param name="_SymbolList"></param>
        private void OnDeSpawnBingoAnimaPrefab( List< short[] > _SymbolList, bool _bIsShowSGBingo )
        {
            // SG發大獎時 _SymbolList 為空時先不處理 保留
            if ( MainGameHostEx.MonoRef.IsReadyToEnterSG() == true && ( _SymbolList == null ) )
            {
                // While the special game is about to start, a null list keeps everything on
                // screen, unlike DespawnAndHideAnima, where null hides every cell.
                return;
            }

            // During the special game, prefabs in wheel-stop slots are only told to stop their
            // bingo effect and are not despawned.
            if ( MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExecuting( 0 ) )
            {
                HideSGBingo( _SymbolList );
            }
            else
            if ( MainGameHostEx.MonoRef.IsReadyToEnterSG() && !_bIsShowSGBingo )
            {
                // Before the special game starts, every recorded cell except ID 1 is cleared, so
                // the ID 1 animations stay on screen.
                SymbolShowInfo _Temp = null;

                for ( int i = 0; i < m_SymbolShowInfoAry.Length; i++ )
                {
                    for ( int j = 0; j < m_SymbolShowInfoAry[ i ].Length; j++ )
                    {
                        _Temp = m_SymbolShowInfoAry[ i ][ j ];
                        //取消所有表演(SCATTER不予取消)
                        if ( _Temp.m_SymbolEx != null && _Temp.m_SymbolEx.SymbolInfo.SymbolID != 1 )//填固定 1
                        {
                            HideAnimaPrefab( i, j );
                        }
                    }
                }
            }
            else
            {
                // Ordinary case: hides the flagged cells, or every cell when the list is null.
                DespawnAndHideAnima( _SymbolList );
            }
        } // OnDeSpawnBingoAnimaPrefab
        #endregion
        #region 輪子全停止
        /// <summary>
        /// 輪子全部停止，檢查有無異常
        /// </summary>
        /// <param name="_iWheelCtrlIndex"></param>
        private void OnWheelAllStopped( int _iWheelCtrlIndex )
        {
            // Unless the special game is about to start, ID 1 animations are removed once all
            // wheels are down, through the same path as a rule break.
            if ( !MainGameHostEx.MonoRef.IsReadyToEnterSG() )
            {
                OnRuleBreak( 1 );
            }
            // Plays any keys still queued, which covers the quick stop without prewin that skipped
            // the per-wheel flush.
            PlayAllStopWheelTempAudio();
        } // OnWheelAllStopped
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// 產生超出滾桶的Tform表演
        /// </summary>
        /// <param name="_SymbolEx"></param>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_iSortedIndex"></param>
        private void CreatOffClippingTform( SymbolEx _SymbolEx, int _iWheelIndex, int _iSortedIndex )
        {
            // Spawns a copy of the empty UISprite template on the off-clipping panel, copies the
            // symbol's atlas and sprite name, and sizes it with MakePixelPerfect.
            Transform tempTransform = CreatPrefab( m_EmptyUISpriteTform, m_OffClippingSymbolPanel.transform, _SymbolEx.transform.position, Vector3.one );
            UISprite tempSprite = tempTransform.GetComponent<UISprite>();

            // This depth is overwritten by the SetDepth result a few steps later.
            tempSprite.depth = _SymbolEx.GetSprite().depth;
            tempSprite.atlas = _SymbolEx.GetSprite().atlas;
            tempSprite.spriteName = _SymbolEx.GetSprite().spriteName;
            tempSprite.MakePixelPerfect();
            // SetDepth with a null transform only computes the value from symbol ID, wheel and
            // row.
            tempSprite.depth = SetDepth( null, _SymbolEx, _iWheelIndex, _iSortedIndex );
            tempSprite.transform.position = _SymbolEx.transform.position;
            // Uses the cell's recorded symbol, not the parameter, so callers must store m_SymbolEx
            // in the cell first, as Init and OnSpawnWheelStopAnimaPrefab do.
            m_SymbolShowInfoAry[ _iWheelIndex ][ _iSortedIndex ].m_SymbolEx.Hide();
            // The copy is not despawned when the cell is hidden; HideAllPrefab's DespawnAll
            // returns it to the pool.
            m_SymbolShowInfoAry[ _iWheelIndex ][ _iSortedIndex ].m_OffClippingTform = tempTransform;
        }

        /// <summary>
        /// 轉換Target為symbolID
        /// </summary>
        /// <param name="_SymbolEx"></param>
        /// <returns></returns>
        private int[] VisibleSymbolExToSymbolId( SymbolEx[] _SymbolEx )
        {
            // Maps each symbol to its ID in the same order; an empty input gives an empty array.
            List< int > _SymbolIdAry = new List< int >();
            for ( int i = 0; i < _SymbolEx.Length; i++ )
            {
                _SymbolIdAry.Add( _SymbolEx[ i ].SymbolInfo.SymbolID );
            }
            return _SymbolIdAry.ToArray();
        }

        /// <summary>
        /// Restores every recorded cell to its plain reel symbol and forgets it, then returns all
        /// pooled instances at once.
        /// </summary>
        private void HideAllPrefab()
        {
            SymbolShowInfo _Temp = null;

            for ( int i = 0; i < m_SymbolShowInfoAry.Length; i++ )
            {
                for ( int j = 0; j < m_SymbolShowInfoAry[ i ].Length; j++ )
                {
                    _Temp = m_SymbolShowInfoAry[ i ][ j ];
                    if ( _Temp.m_SymbolEx != null )
                    {
                        // HideAnimaPrefab may have reactivated the off-clipping copy; the explicit
                        // Show brings back the reel symbol itself, since the copy is about to be
                        // despawned.
                        HideAnimaPrefab( i, j );
                        _Temp.m_SymbolEx.Show();
                        // Dropping the references lets the next spin's stop events rebuild the
                        // cells from scratch.
                        _Temp.Reset();
                    }
                }
            }

            // Also covers instances no cell holds: off-clipping copies, shiny flashes and the
            // instances prewarmed by Init.
            m_SymbolShowSpawnPool.DespawnAll();
        }

        #region Prefab的控制
        /// <summary>
        /// 產生預置物位置
        /// </summary>
        /// <param name="_CreatPrefabTform"></param>
        /// <param name="_ParentTform"></param>
        /// <param name="_PosV3"></param>
        /// <param name="_ScaleV3"></param>
        /// <returns></returns>
        protected Transform CreatPrefab( Transform _CreatPrefabTform, Transform _ParentTform, Vector3 _PosV3, Vector3 _ScaleV3 )
        {
            // The pool spawns under the given parent; scale is set first, then the world position,
            // so the result lands at _PosV3 whatever the parent's own placement.
            Transform _ReturnTransfrom = m_SymbolShowSpawnPool.Spawn( _CreatPrefabTform, _ParentTform );
            _ReturnTransfrom.localScale = _ScaleV3;
            _ReturnTransfrom.position = _PosV3;
            return _ReturnTransfrom;
        }

        /// <summary>
        /// 顯示預置物
        /// </summary>
        /// <param name="_AnimaPrefabTform"></param>
        protected void ShowAnima( Transform _AnimaPrefabTform, int _iWheelIndex, int _iSortedIndex )
        {
            // Only changes visibility; the caller decides which slot, if any, records the prefab.
            SymbolShowInfo _TargetSymbolShowInfo = m_SymbolShowInfoAry[ _iWheelIndex ][ _iSortedIndex ];

            if ( _TargetSymbolShowInfo.m_OffClippingTform != null )
            {
                _TargetSymbolShowInfo.m_OffClippingTform.gameObject.SetActive( false );
            }

            if ( _TargetSymbolShowInfo.m_SymbolEx != null )
            {
                _TargetSymbolShowInfo.m_SymbolEx.Hide();
            }

            // A null prefab still hides the symbol and its copy.
            if ( _AnimaPrefabTform != null )
            {
                _AnimaPrefabTform.gameObject.SetActive( true );
            }
        } // ShowAnima

        /// <summary>
        /// 延遲播放
        /// </summary>
        /// <param name="_prefabTform"></param>
        /// <returns></returns>
        private IEnumerator DelayShowAnima( Transform _prefabTform, int _wheelIndex, int _sortedIndex )
        {
            // Defers ShowAnima to the end of the current frame.
            yield return new WaitForEndOfFrame();
            ShowAnima( _prefabTform, _wheelIndex, _sortedIndex );
        } // DelayShowAnima

        /// <summary>
        /// Stop Wheel的音效
        /// </summary>
        /// <param name="_sAudioKey"></param>
        private void AddStopWheelTempAudio( string _sAudioKey )
        {
            // Keys are kept unique, so several symbols sharing a key sound once per flush.
            if ( !m_StopWheelPlayAudioKey.Contains( _sAudioKey ) )
            {
                m_StopWheelPlayAudioKey.Add( _sAudioKey );
            }
        }

        /// <summary>
        /// 一次性播放輪子音效(合併執行)
        /// </summary>
        private void PlayAllStopWheelTempAudio()
        {
            // Plays each queued key once, then empties the queue so the next wheel stop starts
            // fresh.
            for ( int i = 0; i < m_StopWheelPlayAudioKey.Count; i++ )
            {
                SlotAudioManager.Instance.PlayOnce( m_StopWheelPlayAudioKey[ i ], null, true );
            }
            m_StopWheelPlayAudioKey.Clear();
        }
        #endregion

        #region Prefab Script Setting

        /// <summary>
        /// 停輪時待播放的音效KEY
        /// </summary>
        private DynamicList< string > m_StopWheelPlayAudioKey = new DynamicList< string >();

        /// <summary>
        /// 特別符號停止時表演
        /// </summary>
        /// <param name="SymID"></param>
        /// <param name="Target"></param>
        private void PlaySGStopEffect( int SymID, Transform Target )
        {
            // Expects a G60_SpecialSymbol component on the target; its only caller passes the SG
            // prefab spawned for ID 10.
            G60_SpecialSymbol _ptr = Target.GetComponent<G60_SpecialSymbol>();
            _ptr.SetSprite( SymID );
            _ptr.SetMainStatus();
        }

        /// <summary>
        /// ID 10 shows its bingo effect with no sprite data; other IDs fetch sprite data from
        /// m_SpriteAniManager keyed by the ID's decimal string, e.g. "12" for ID 12.
        /// </summary>
        private void PlaySGBingoEffect( int SymID, Transform Target )
        {
            G60_SpecialSymbol _ptr = Target.GetComponent<G60_SpecialSymbol>();
            _ptr.SetSprite( SymID );
            if ( SymID == 10 )
            {
                _ptr.ShowBingoEffect( null );
            }
            else
            {
                var _EffectSprite = m_SpriteAniManager.GetSpriteData( SymID.ToString() );
                _ptr.ShowBingoEffect( _EffectSprite );
            }
        }

        /// <summary>
        /// Starts the looping effect on the spawned stop prefab; its caller does this only for
        /// symbol 1 during a prewin.
        /// </summary>
        private void PlayLoop( Transform Target )
        {
            G60_SpecialSymbol _ptr = Target.GetComponent<G60_SpecialSymbol>();
            _ptr.ShowLoopEffect();
        }

        /// <summary>
        /// Prefabs in wheel-stop slots stay on screen with their bingo effect stopped; prefabs only
        /// in bingo slots are despawned. A null list covers all cells, otherwise only cells flagged
        /// 1.
        /// </summary>
        private void HideSGBingo( List< short[] > _SymbolList )
        {
            if ( _SymbolList == null )
            {
                for ( int i = 0; i < m_SymbolShowInfoAry.Length; i++ )
                {
                    for ( int j = 0; j < m_SymbolShowInfoAry[ i ].Length; j++ )
                    {
                        SymbolShowInfo _Temp = m_SymbolShowInfoAry[ i ][ j ];
                        if ( _Temp.HaveAnimaPrefabTform() )
                        {
                            if ( _Temp.m_WheelStopAnimaPrefabTform != null )
                            {
                                G60_SpecialSymbol _ptr = _Temp.m_WheelStopAnimaPrefabTform.GetComponent<G60_SpecialSymbol>();
                                _ptr.StopBingoEffect();
                            }
                            else if ( _Temp.m_BingoAnimaPrefabTform != null )
                            {
                                HideAnimaPrefab( i, j );
                            }
                        }
                    }
                }
            }
            else
            {
                for ( int i = 0; i < _SymbolList.Count; i++ )
                {
                    for ( int j = 0; j < _SymbolList[ i ].Length; j++ )
                    {
                        if ( _SymbolList[ i ][ j ] == 1 )
                        {
                            SymbolShowInfo _Temp = m_SymbolShowInfoAry[ i ][ j ];
                            if ( _Temp.HaveAnimaPrefabTform() )
                            {
                                if ( _Temp.m_WheelStopAnimaPrefabTform != null )
                                {
                                    G60_SpecialSymbol _ptr = _Temp.m_WheelStopAnimaPrefabTform.GetComponent<G60_SpecialSymbol>();
                                    _ptr.StopBingoEffect();
                                }
                                else if ( _Temp.m_BingoAnimaPrefabTform != null )
                                {
                                    HideAnimaPrefab( i, j );
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base depth before SetDepth adds the wheel and row offsets: IDs 1 and 10 to 14 get 55,
        /// every other ID 45.
        /// </summary>
        private int GetTargetSymbolOrder( int _iSymbolID )
        {
            int _result = 45;

            switch ( _iSymbolID )
            {
                case 1:             _result += 10; break;
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:            _result += 10;  break;
            }

            return _result;
        }

        /// <summary>
        /// Guarded by m_IsBingoAudioPlay, which OnPrepareSpin clears, so the enter-SG sound plays
        /// at most once per spin.
        /// </summary>
        private void PlayEnterSGAudio()
        {
            if ( m_IsBingoAudioPlay )
            {
                return;
            }

            m_IsBingoAudioPlay = true;

            SlotAudioManager.Instance.PlayOnce( "monkey_mg_triggerfg", null, true );
        }

        /// <summary>
        /// 風火輪停足動畫後播放
        /// </summary>
        private void PlayMonkeyStopInSGAudio()
        {
            // Queued rather than played, so it merges with the other stop audio at the next flush.
            AddStopWheelTempAudio( "monkey_fg_monkeystop" );
        }

        #endregion
    } // G60_SymbolCtrl
} // QUAVATO
