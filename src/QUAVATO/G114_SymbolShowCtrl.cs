/*
 * Customizes the shared symbol-show controller for a layout with a fire wild, an ice wild and an
 * m_OnmyojiID symbol. When a wheel stops, OnCheckPlayWheelStopAudio passes that wheel's visible
 * IDs to the show rule and decides its stop sound. CreateShinyPrefabs and CreateStopAnim gate
 * their effects through the wheel flags m_bFireWild and m_bIceWild. On a win,
 * SpawnBingoAnimaPrefab walks the win mask and calls CreateBingoAnim, which picks a prefab and
 * sends it down the normal or SG path. The wild flags and m_bPlayStopAudio persist across a spin,
 * and AllWheelStopped clears them before the base handler runs.
 */
namespace QUAVATO
{
    using System.Collections.Generic;
    using UnityEngine;


    public class G114_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        #region 插件 / Object
        /// <summary>
        /// Bingo prefab for the m_OnmyojiID symbol outside SG bingo; it is used instead of that
        /// symbol's configured prefab.
        /// </summary>
        [SerializeField] Transform m_Symbol001Prefab;
        /// <summary>
        /// Bingo prefab for a wild with m_FireWildID outside SG bingo.
        /// </summary>
        [SerializeField] Transform m_FireWildPrefab;
        /// <summary>
        /// Bingo prefab for a wild with m_IceWildID outside SG bingo.
        /// </summary>
        [SerializeField] Transform m_IceWildPrefab;
        #endregion

        #region 參數 / Variable
        const int m_FireWildID = 1;
        const int m_IceWildID = 4;

        /// <summary>
        /// Set when a fire wild shows on wheel 1. It unlocks effects on wheels 1 and 2 and,
        /// together with m_bIceWild, on wheels 3 and up; cleared in AllWheelStopped.
        /// </summary>
        bool m_bFireWild;
        /// <summary>
        /// Set when an ice wild shows on wheel 3; needed alongside m_bFireWild for effects on wheel
        /// 3 and above.
        /// </summary>
        bool m_bIceWild;

        /// <summary>描述更換小轉軸指定的ID。</summary>
        int[] m_iLittleSymbolIDAry = { 15, 16, 17, 18, 19 };

        const int m_OnmyojiID = 10;

        /// <summary>
        /// One stop-sound flag per wheel, indexed by wheel index, so wheel indexes passed to
        /// OnCheckPlayWheelStopAudio must stay below 5. A fire wild sets wheel 0 or 1; an ice wild
        /// sets wheel 2 or higher once wheel 1 is set.
        /// </summary>
        bool[] m_bPlayStopAudio = new bool[5];
        #endregion

        /// <summary>
        /// _SymbolList holds one row per wheel, and a 1 marks a winning cell among the visible
        /// rows. Each winning symbol that is active is hidden and, when a setting exists, replaced
        /// by its bingo prefab.
        /// </summary>
        protected override void SpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // Only the last non-empty audio key found survives the loops, and it is played only
            // for SG bingo.
            string _AudioKey = string.Empty;
            for (int i = 0; i < _SymbolList.Count; i++)
            {
                // 第i個輪帶顯示的Symbol是否有開出Bingo線
                for (int j = 0; j < _SymbolList[i].Length; j++)
                {
                    // 1為中獎的線
                    if (_SymbolList[i][j] == 1)
                    {
                        // 算出輪帶中應該播放中獎特效的
                        int _iSymbolIndex = j + m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount;
                        // 檢查Symbol在界面在否有顯示在可視範圍內
                        if (!m_SymbolShowInfoAry[i][_iSymbolIndex].ActiveSelf()) { continue; }

                        // Mask row j counts from the top of the visible area, so it is shifted by
                        // the wheel's hidden top symbols; with OutOfTopSymbolAmount 1, row 0 maps
                        // to symbol index 1.
                        UGUI_SymbolEx _SymbolEx = m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(_iSymbolIndex);
                        SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID);

                        // 界面的Symbol消失
                        HideAnimaPrefab(i, _iSymbolIndex);

                        // The symbol is hidden before this check, so a winning symbol without a
                        // setting still disappears but gets no animation.
                        if (_SymbolShowSetting == null) { continue; }

                        // 是否有設定要顯示的Bingo Prefab
                        if (_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform)
                        {
                            CreateBingoAnim(_SymbolShowSetting, _SymbolEx, i, _iSymbolIndex, _bIsShowSGBingo);
                        }

                        // 有設定要撥放的Audio
                        if (_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty)
                        {
                            _AudioKey = _SymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                        }
                    }
                }
            }

            // The coin-count sound plays at half volume only when SG bingo is shown and some
            // setting supplied an audio key.
            if (_bIsShowSGBingo && _AudioKey != string.Empty)
            {
                PlayBingoTempAudio(_AudioKey);
                SlotAudioManager.Instance.PlayOnceWithVolume("FG_CoinCount2", 0.5f);
            }
        }

        /// <summary>
        /// Outside SG bingo, the fire wild, the ice wild and the m_OnmyojiID symbol get this
        /// class's own prefabs. Every other symbol, and every symbol during SG bingo, uses the
        /// setting's prefab.
        /// </summary>
        protected override void CreateBingoAnim(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex, bool _bIsShowSGBingo)
        {
            Transform _PrefabTform = null;
            if (!_bIsShowSGBingo && _SymbolEx.m_SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
            {
                // 火wild
                if (_SymbolEx.m_SymbolInfo.SymbolID == m_FireWildID)
                {
                    _PrefabTform = CreatPrefab(m_FireWildPrefab, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
                }
                // 冰wild
                else if (_SymbolEx.m_SymbolInfo.SymbolID == m_IceWildID)
                {
                    _PrefabTform = CreatPrefab(m_IceWildPrefab, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
                }                    
            }
            // 輪帶化X
            else if (!_bIsShowSGBingo && _SymbolEx.m_SymbolInfo.SymbolID == m_OnmyojiID)
            {
                _PrefabTform = CreatPrefab(m_Symbol001Prefab, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
            }
            else
            {
                _PrefabTform = CreatPrefab(_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
            }
            // Stored in the symbol's show info by wheel and row, and WaitToHideSymbol is started
            // for the same prefab and slot.
            m_SymbolShowInfoAry[_iWheelIndex][_iSymbolIndex].m_BingoAnimaPrefabTform = _PrefabTform;
            StartCoroutine(WaitToHideSymbol(_PrefabTform, _iWheelIndex, _iSymbolIndex));

            if (_bIsShowSGBingo)
            {
                PlayEnterSGBingoAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _PrefabTform, _iWheelIndex, _iSymbolIndex);
            }
            else
            {
                PlayBingoAnimaPrefab(_SymbolEx.m_SymbolInfo.SymbolID, _PrefabTform, _iWheelIndex, _iSymbolIndex);
            }
        }

        /// <summary>可繼承的撥放Bingo-Prefab動畫方法。</summary>
        /// <param name="_iSymbolId"></param>
        /// <param name="_PrefabTform"></param>
        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // Only IDs 15 to 19 reach the prefab's LittleSymbolShowCtrl, so those prefabs need
            // that component. Other IDs do nothing here, and base is not called.
            for (int i = 0; i < m_iLittleSymbolIDAry.Length; i++)
            {
                if (m_iLittleSymbolIDAry[i] == _iSymbolId)
                {
                    _PrefabTform.GetComponent<LittleSymbolShowCtrl>().ChangeSymbol(_iSymbolId);
                }
            }
        }

        /// <summary>
        /// Runs as one wheel stops. It records the wheel's visible IDs, decides which symbols play
        /// a stop sound and need an animation, and returns whether any symbol on this wheel played
        /// a sound.
        /// </summary>
        protected override bool OnCheckPlayWheelStopAudio(int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry, short[] _SpecialStopAry)
        {
            // Hidden top symbols come first in _SortedSymbolAry, so the loops start after them;
            // with 1 hidden and 3 visible symbols, indexes 1 to 3 are read.
            int _iSymbolAmount = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;

            List<int> _DataList = new List<int>();
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _iSymbolAmount; i++)
            {
                _DataList.Add(_SortedSymbolAry[i].m_SymbolInfo.SymbolID);
            }
            // The wheel's data is handed to the rule before CheckSymbolShow and
            // GetReplaceSymbolData read it below.
            m_SymbolShowPrefabRule.SetSingleWheelData(_iWheelIndex, _DataList.ToArray());
            G114_GameManager.Instance.FeatureCtrl.OnPrewinFinished(_iWheelIndex);

            // Reset for each wheel, so the return value describes only this wheel.
            m_bIsHaveShowAnimOnReel = false;
            bool _bIsPlayAudio = false;
            int _iReplaceSymbolId = 0;
            bool _bIsHaveReplaceSymbol = false;
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _iSymbolAmount; i++)
            {
                UGUI_SymbolEx _SymbolEx = _SortedSymbolAry[i];
                if (!m_SymbolShowPrefabRule.CheckSymbolShow(_iWheelIndex, _SymbolEx.m_SymbolInfo.SymbolID)) { continue; }
                SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID);
                if (_SymbolShowSetting != null)
                {
                    // Both values are declared outside the loop and passed by ref, so they carry
                    // from one symbol to the next unless the rule overwrites them.
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(_SymbolShowSetting.m_iSymbolID, ref _bIsHaveReplaceSymbol, ref _iReplaceSymbolId);
                    if(_bIsHaveReplaceSymbol)
                    {
                        SymbolShowSetting _ReplaceSymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) => _SearchSymbolShowSetting.m_iSymbolID == _iReplaceSymbolId);
                        // A replaced symbol takes its stop sound from the replacement ID's
                        // setting.
                        _bIsPlayAudio = CheckStopAudio(_ReplaceSymbolShowSetting);
                    }
                    // 火3軸或火4軸有開
                    else if (_iWheelIndex > 1)
                    {
                        // Wheels 2 and up only sound after a fire wild has flagged wheel 1.
                        if (m_bPlayStopAudio[1])
                        {
                            // 如果是冰Wild
                            if (_SymbolEx.m_SymbolInfo.SymbolID == m_IceWildID)
                            {
                                // The flag is set before the skip test below, so an ice wild that
                                // is then skipped still flags its wheel.
                                m_bPlayStopAudio[_iWheelIndex] = true;
                            }
                            // 前一軸是否已經撥放音效或是上兩軸已撥放音效
                            if (_SymbolEx.m_SymbolInfo.SymbolID == m_OnmyojiID && m_bPlayStopAudio[_iWheelIndex - 1] == false ||
                                _SymbolEx.m_SymbolInfo.SymbolID == m_IceWildID && m_bPlayStopAudio[_iWheelIndex - 2] == false)
                            {
                                // Example: an m_OnmyojiID symbol on wheel 4 sounds only if an ice
                                // wild flagged wheel 3, and an ice wild on wheel 2 also needs
                                // wheel 0 flagged by a fire wild. A skipped symbol also misses the
                                // animation flag below.
                                continue;
                            }
                            _bIsPlayAudio = CheckStopAudio(_SymbolShowSetting);
                        }
                    }
                    // 檢查並播放特別Symbol音效
                    else
                    {
                        if (_SymbolEx.m_SymbolInfo.SymbolID == m_FireWildID)
                        {
                            // A fire wild on wheel 0 or 1 flags its wheel, and that flag is what
                            // later wheels test.
                            m_bPlayStopAudio[_iWheelIndex] = true;
                        }

                        // The m_OnmyojiID symbol is silent on wheel 1 but still plays on wheel 0.
                        if (_iWheelIndex == 1 && _SymbolEx.m_SymbolInfo.SymbolID == m_OnmyojiID)
                        {
                            continue;
                        }
                        _bIsPlayAudio = CheckStopAudio(_SymbolShowSetting);
                    }

                    // Only symbols with a stop prefab or a shiny prefab are marked for the later
                    // symbol animation.
                    if (_SymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform || _SymbolShowSetting.m_SymbolShinyPrefabTform)
                    {
                        m_SymbolShowInfoAry[_iWheelIndex][i].m_bNeedShowSymbolAnim = true;
                    }
                    // The OR keeps the wheel's result true once any symbol has played.
                    // _bIsPlayAudio is not reset per symbol, so a branch that assigns nothing
                    // leaves the previous symbol's value.
                    m_bIsHaveShowAnimOnReel = _bIsPlayAudio || m_bIsHaveShowAnimOnReel;
                }
            }

            // Stop sounds are skipped on a quick stop unless a prewin is running.
            if (!m_WheelBlockControllerEx.IsDoQuickStop || (m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin)) { PlayAllStopWheelTempAudio(); }

            if (m_bIsHaveShowAnimOnReel)
            {
                // Each wheel that played a sound raises the audio level by one, up to
                // m_iMaxAudioLevel; with a maximum of 3, a fourth such wheel keeps it at 3.
                m_iMultipleAudioLevel++;
                if (m_iMultipleAudioLevel > m_iMaxAudioLevel) { m_iMultipleAudioLevel = m_iMaxAudioLevel; }
            }

            return m_bIsHaveShowAnimOnReel;
        }

        /// <summary>
        /// Wheel 0 always gets the base effect. Wheels 1 and 2 get it only once a fire wild has
        /// shown on wheel 1, and wheels 3 and up also need an ice wild on wheel 3. The flags are
        /// set before the test, so the unlocking wild itself qualifies, but symbols on that wheel
        /// handled before it do not.
        /// </summary>
        protected override void CreateShinyPrefabs(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex)
        {
            if (_iWheelIndex == 1 && _SymbolEx.m_SymbolInfo.SymbolID == m_FireWildID)
            {
                m_bFireWild = true;
            }

            if (_iWheelIndex == 3 && _SymbolEx.m_SymbolInfo.SymbolID == m_IceWildID)
            {
                m_bIceWild = true;
            }

            if (_iWheelIndex == 0 || m_bFireWild)
            {
                if (_iWheelIndex < 3)
                {
                    base.CreateShinyPrefabs(_SymbolShowSetting, _SymbolEx, _iWheelIndex, _iSymbolIndex);
                }
                else if (_iWheelIndex >= 3 && m_bIceWild)
                {
                    base.CreateShinyPrefabs(_SymbolShowSetting, _SymbolEx, _iWheelIndex, _iSymbolIndex);
                }
            }
        }

        /// <summary>生成Symbol-Stop發光特效。</summary>
        /// <param name="_SymbolShowSetting"></param>
        /// <param name="_SymbolEx"></param>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_iSymbolIndex"></param>
        protected override void CreateStopAnim(SymbolShowSetting _SymbolShowSetting, UGUI_SymbolEx _SymbolEx, int _iWheelIndex, int _iSymbolIndex)
        {
            // Uses the same gating as CreateShinyPrefabs, but runs once for each special rule not
            // yet broken. With no unbroken rule there is no stop animation; with two, base is
            // called twice.
            for (int i = 0; i < m_SymbolShowPrefabRule.SpecialSymbolRuleList.Count; i++)
            {
                if (!m_SymbolShowPrefabRule.SpecialSymbolRuleList[i].m_bRuleBreak)
                {
                    if (_iWheelIndex == 1 && _SymbolEx.m_SymbolInfo.SymbolID == m_FireWildID)
                    {
                        m_bFireWild = true;
                    }

                    if (_iWheelIndex == 3 && _SymbolEx.m_SymbolInfo.SymbolID == m_IceWildID)
                    {
                        m_bIceWild = true;
                    }

                    if (_iWheelIndex == 0 || m_bFireWild)
                    {
                        if(_iWheelIndex < 3)
                        {
                            base.CreateStopAnim(_SymbolShowSetting, _SymbolEx, _iWheelIndex, _iSymbolIndex);
                        }
                        else if (_iWheelIndex >= 3 && m_bIceWild)
                        {
                            base.CreateStopAnim(_SymbolShowSetting, _SymbolEx, _iWheelIndex, _iSymbolIndex);
                        }
                    }
                }
            }
        }

        /// <summary>輪帶停止</summary>
        /// <param name="_iCtrlIndex"></param>
        protected override void AllWheelStopped(int _iCtrlIndex)
        {
            // The wild flags are cleared so the next spin starts locked again.
            m_bFireWild = false;
            m_bIceWild = false;
            
            SlotGameEx.SpecialGameState _SGState = G114_GameManager.Instance.FeatureCtrl.m_SGState;

            // Clears every wheel's stop-sound flag for the next spin.
            for (int i = 0; i < m_bPlayStopAudio.Length; i++)
            {
                if (m_bPlayStopAudio[i])
                {
                    m_bPlayStopAudio[i] = false;
                }
            }

            // In the base game, when show prefabs are pooled, every special rule is marked broken
            // and rechecked; while a rule stays broken, CreateStopAnim skips it.
            if(_SGState == SlotGameEx.SpecialGameState.NO_SG && m_SymbolShowSpawnPool.Count > 0)
            {
                SymbolShowPrefabRule _SymbolShowPrefabRule = G114_GameManager.Instance.SymbolShowPrefabRule;
                for (int i = 0; i < _SymbolShowPrefabRule.SpecialSymbolRuleList.Count; i++)
                {
                    _SymbolShowPrefabRule.SpecialSymbolRuleList[i].m_bRuleBreak = true;
                    _SymbolShowPrefabRule.CheckRlueBreak(_SymbolShowPrefabRule.SpecialSymbolRuleList[i].m_iSymbolId);
                }
            }

            // The stored prewin result is dropped once all wheels have stopped.
            if(G114_GameManager.Instance.FeatureCtrl.m_PrewinResult != null)
            {
                G114_GameManager.Instance.FeatureCtrl.m_PrewinResult = null;
            }

            // The base handler runs last, after this class's state has been cleared.
            base.AllWheelStopped(_iCtrlIndex);
        }
    }
}
