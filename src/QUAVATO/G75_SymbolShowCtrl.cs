/*
 * Decides, for each stopped reel, which symbol stop sounds and effects play, and treats rows
 * hidden by the curtain as if they held no symbol. OnCheckPlayWheelStopAudio builds the reel's
 * visible symbol list with covered rows set to -1 and hands it to m_SymbolShowPrefabRule. It then
 * picks the stop audio and marks rows that need animation in m_SymbolShowInfoAry.
 * SpawnWheelStopAnimaPrefab reads those marks to spawn a fading shine or a stop animation prefab.
 * Both methods apply the same darkness test to m_CurtainCtrl.Result, so the curtain result for a
 * reel must be set before they run.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G75_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// Sets the curtain's reach. A row i is dark when OutOfTopSymbolAmount + 3 - Result &gt; i.
        /// For example, with OutOfTop 1 and Result 1, rows 1 and 2 are dark and row 3 is visible;
        /// Result 3 darkens nothing, and Result 0 darkens the first three visible rows.
        /// </summary>
        private const short DefaultCoverSymbolValue = 3;
        private const short ScatterID = 2;
        private const short GoldWuZetianID = 21;

        /// <summary>
        /// Result is indexed by wheel and gives how many of the first three visible rows stay
        /// uncovered.
        /// </summary>
        [SerializeField] G75_CurtainCtrl m_CurtainCtrl;

        /// <summary>
        /// Acts only for GoldWuZetianID. It gives the spawned prefab's G75_GoldWuZetianCtrl the
        /// reel's symbol at the sorted index; every other id does nothing here.
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == GoldWuZetianID)  //金武則天
            {
                G75_GoldWuZetianCtrl tBigKnifeCtrl = _PrefabTform.GetComponent<G75_GoldWuZetianCtrl>();
                tBigKnifeCtrl.RealSymbol = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].GetSymbolEx(_iSortedIndex);
            }
        }

        protected override bool OnCheckPlayWheelStopAudio(int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry, short[] _SpecialStopAry)
        {
            // This is the exclusive end index, so both loops cover only the visible rows, from
            // OutOfTopSymbolAmount up to the end.
            int tempFeatherEndIndex = (m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount);

            List<int> testSymbolArray = new List<int>();

            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < tempFeatherEndIndex; i++)
            {
                if (m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount + DefaultCoverSymbolValue - m_CurtainCtrl.Result[_iWheelIndex] > i)
                {
                    testSymbolArray.Add(-1); //全遮蔽不顯示
                }
                else
                {
                    testSymbolArray.Add(_SortedSymbolAry[i].m_SymbolInfo.SymbolID);
                }
            }

            // The rule gets the masked list, so covered symbols take no part in its later
            // CheckSymbolShow decisions for this reel.
            m_SymbolShowPrefabRule.SetSingleWheelData(_iWheelIndex, testSymbolArray.ToArray());

            // The return value is overwritten by each row that reaches CheckStopAudio, so it
            // reflects the last such row.
            m_bIsHaveShowAnimOnReel = false;
            int tempReplaceSymbolId = 0;
            bool tempReplace = false;
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < tempFeatherEndIndex; i++)
            {
                UGUI_SymbolEx TargetSymbol = _SortedSymbolAry[i];
                if (false == m_SymbolShowPrefabRule.CheckSymbolShow(_iWheelIndex, TargetSymbol.m_SymbolInfo.SymbolID))
                {
                    continue;
                }
                SymbolShowSetting tFindStopFeatherSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) =>
                {
                    return _SearchSymbolShowSetting.m_iSymbolID == TargetSymbol.m_SymbolInfo.SymbolID;
                });

                if (null != tFindStopFeatherSetting)
                {
                    // Covered rows get neither audio nor an animation mark, even when the rule
                    // accepts their id.
                    bool isDark = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount + DefaultCoverSymbolValue - m_CurtainCtrl.Result[_iWheelIndex] > i;
                    if (isDark)
                        continue;

                    // S151 修正如果有變色判斷的時候拉霸落停音效沒有正確播放 (只替換音效檔跟是否有播放動畫判斷,不覆蓋以前的邏輯)
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(tFindStopFeatherSetting.m_iSymbolID, ref tempReplace, ref tempReplaceSymbolId);
                    // When the rule reports a replacement id, the audio check uses that id's
                    // setting instead. List.Find returns null if no setting has that id.
                    if (tempReplace)
                    {
                        SymbolShowSetting tFindReplaceSymbolStopFeatherSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) =>
                        {
                            return _SearchSymbolShowSetting.m_iSymbolID == tempReplaceSymbolId;
                        });
                        m_bIsHaveShowAnimOnReel = CheckStopAudio(tFindReplaceSymbolStopFeatherSetting);
                    }
                    else
                    {
                        m_bIsHaveShowAnimOnReel = CheckStopAudio(tFindStopFeatherSetting);
                    }


                    // The animation mark comes from the original symbol's setting, not from the
                    // replacement's.
                    if (tFindStopFeatherSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null || tFindStopFeatherSetting.m_SymbolShinyPrefabTform != null)
                    {

                        m_SymbolShowInfoAry[_iWheelIndex][i].m_bNeedShowSymbolAnim = true;
                    }

                }
            }
            //非進入特色且快停或結算中的話不播放落輪音效
            if ((false == m_WheelBlockControllerEx.IsDoQuickStop) || ((true == m_WheelBlockControllerEx.IsDoQuickStop) && (true == m_WheelBlockControllerEx.IsPrewin)))
            {
                // Equivalent to !IsDoQuickStop || IsPrewin. A quick stop without prewin is the
                // only case that skips the reel sound.
                PlayAllStopWheelTempAudio();
            }

            if (m_bIsHaveShowAnimOnReel)
            {
                // Rises by one for each reel that has a show animation and is capped at
                // m_iMaxAudioLevel. For example, with max 3 a fourth such reel leaves it at 3.
                m_iMultipleAudioLevel++;
                if (m_iMultipleAudioLevel > m_iMaxAudioLevel)
                {
                    m_iMultipleAudioLevel = m_iMaxAudioLevel;
                }
            }
            return m_bIsHaveShowAnimOnReel;
        }

        /// <summary>
        /// For each visible, active, uncovered row that has a setting, this binds the symbol into
        /// the row's info and adds an off-clipping copy when the setting asks for one. Then, for
        /// rows that OnCheckPlayWheelStopAudio marked, it spawns either a shine or a stop animation
        /// prefab.
        /// </summary>
        protected override void SpawnWheelStopAnimaPrefab(int _iWheelCtrlIndex, int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry)
        {
            int tempFeatherEndIndex = (m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount);
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < tempFeatherEndIndex; i++)
            {
                UGUI_SymbolEx TargetSymbol = _SortedSymbolAry[i];
                // Inactive symbol objects are skipped before any setting lookup, so they never get
                // effects.
                if (!TargetSymbol.gameObject.activeSelf)
                {
                    continue;
                }

                var tFindSymbolShowSetting = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) =>
                {
                    return _SearchSymbolShowSetting.m_iSymbolID == TargetSymbol.m_SymbolInfo.SymbolID;
                });

                if (tFindSymbolShowSetting != null)
                {
                    bool isDark = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount + DefaultCoverSymbolValue - m_CurtainCtrl.Result[_iWheelIndex] > i;
                    if (isDark)
                        continue;

                    // The symbol is recorded even for rows that get no animation, which happens
                    // before the mark check below.
                    m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx = TargetSymbol;

                    if (tFindSymbolShowSetting.m_bOffClipping)
                    {
                        CreatOffClippingTform(TargetSymbol, _iWheelIndex, i);
                    }

                    if (m_SymbolShowInfoAry[_iWheelIndex][i].m_bNeedShowSymbolAnim == false)
                    {
                        continue;
                    }

                    // S151 修正如果有變色判斷的時候拉霸落停音效沒有正確播放 (只替換音效檔跟是否有播放動畫判斷,不覆蓋以前的邏輯)
                    int tempReplaceSymbolId = 0;
                    bool tempReplace = false;
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(tFindSymbolShowSetting.m_iSymbolID, ref tempReplace, ref tempReplaceSymbolId);



                    // && binds tighter than ||, so the shine is used when a shiny prefab exists
                    // and either the stop is quick without prewin or there is no animation prefab.
                    // For example, a setting with both prefabs under a normal stop takes the
                    // animation branch.
                    if (tFindSymbolShowSetting.m_SymbolShinyPrefabTform != null && m_WheelBlockControllerEx.IsDoQuickStop && !m_WheelBlockControllerEx.IsPrewin || 
                        (tFindSymbolShowSetting.m_SymbolShinyPrefabTform != null && tFindSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform == null))
                    {
                        //生成的光圖預設就是正常大小,所以參數的倍率輸入(1,1,1)就好
                        Transform tempShinyPrefabTform = CreatPrefab(tFindSymbolShowSetting.m_SymbolShinyPrefabTform, m_SymbolShinyTform, TargetSymbol.transform.position, Vector3.one);
                        SpriteRenderer sprite = tempShinyPrefabTform.GetComponent<SpriteRenderer>();

                        if (sprite != null)
                        {
                            // Fades the shine's alpha from 0.8 to 0 over 0.3, then despawns it if
                            // the pool still holds it.
                            DOVirtual.Float(0.8f, 0, 0.3f, (float a) =>
                            {
                                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, a);
                            }).OnComplete(() =>
                            {
                                if (m_SymbolShowSpawnPool.IsSpawned(tempShinyPrefabTform))
                                {
                                    m_SymbolShowSpawnPool.Despawn(tempShinyPrefabTform);
                                }
                            });
                        }
                        else if (m_SymbolShowSpawnPool.IsSpawned(tempShinyPrefabTform))
                        {
                            m_SymbolShowSpawnPool.Despawn(tempShinyPrefabTform);
                        }

                    }
                    else if (tFindSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                    {
                        //生成的表演預設就是正常大小,所以參數的倍率輸入(1,1,1)就好
                        Transform tempStopWheelAnimaPrefabTform = CreatPrefab(tFindSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, TargetSymbol.transform.position, Vector3.one);

                        // The spawned transform is stored in the row's info, then passed to
                        // PlayWheelStopAnimaPrefab so the gold symbol's prefab learns its real
                        // symbol.
                        StartCoroutine(WaitToHideSymbol(tempStopWheelAnimaPrefabTform, _iWheelIndex, i));
                        m_SymbolShowInfoAry[_iWheelIndex][i].m_WheelStopAnimaPrefabTform = tempStopWheelAnimaPrefabTform;
                        PlayWheelStopAnimaPrefab(TargetSymbol.m_SymbolInfo.SymbolID, tempStopWheelAnimaPrefabTform, _iWheelIndex, i);
                    }

                }
            }
        }
    }
}
