/*
 * Shared effect controller for the reel symbols. It spawns wild, fly and shine effects from one
 * SpawnPool, runs the wolf kill, and plays bingo loops on wild symbols in response to wheel and
 * award events. Awake waits for MainGameHostEx.s_Init, then Init unsubscribes itself and hooks the
 * bingo and stop-array events, which OnDestroy removes again. BuildStopShowArray fills
 * m_PlayShinyList from each spin result, and G57_SymbolEffects later calls PlayShiny per cell to
 * read it. Each of the three effect sounds keeps at most one tracked source at a time.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G57_SymbolEffectsCtrl : MonoBehaviour
    {
        #region Control references

        /// <summary>
        /// Wheel Controller.
        /// </summary>
        [Header("Controller")]
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl = null;

        /// <summary>
        /// Runs the wolf kill; when the kill completes, its callback clears the need-kill flag on
        /// every wheel.
        /// </summary>
        [SerializeField]
        G57_WolfFeature m_WolfFeature = null;

        #endregion Control references

        #region Pool

        /// <summary>
        /// 特效池.
        /// </summary>
        [Header("Root & Pool")]
        [SerializeField]
        private SpawnPool m_Pool = null;

        /// <summary>
        /// Parent for spawned wild and shine effects.
        /// </summary>
        [SerializeField]
        GameObject m_WildParentRoot = null;

        /// <summary>
        /// Parent for spawned fly effects.
        /// </summary>
        [SerializeField]
        GameObject m_FlyParentRoot = null;

        #endregion Pool

        #region Prefabs

        /// <summary>
        /// 飛翔特效.
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        GameObject m_FlyPrefabs = null;

        /// <summary>
        /// 第一滿版特效.
        /// </summary>
        [SerializeField]
        GameObject m_PigWild1 = null;

        /// <summary>
        /// 第二滿版畫面.
        /// </summary>
        [SerializeField]
        GameObject m_PigWild2 = null;

        /// <summary>
        /// 第三滿版畫面.
        /// </summary>
        [SerializeField]
        GameObject m_PigWild3 = null;

        /// <summary>
        /// 狼人滿版畫面.
        /// </summary>
        [SerializeField]
        GameObject m_WildPrefabs = null;

        /// <summary>
        /// S2光影PREFABS.
        /// </summary>
        [SerializeField]
        GameObject m_ShinyPrefabs = null;

        #endregion Prefabs

        /// <summary>
        /// PlayShiny LIST.
        /// </summary>
        private List<Int16[]> m_PlayShinyList = null;

        /// <summary>
        /// 是否FeatureGame.
        /// </summary>
        private bool m_IsFeatureGame = false;

        /// <summary>
        /// 是否為FinalWheel殺
        /// </summary>
        private bool m_IsFinalWheelNeedKill = false;

        /// <summary>
        /// 殺象徵兵音源.
        /// </summary>
        private AudioSource m_KillAudio = null;

        /// <summary>
        /// 象徵兵飛翔音源.
        /// </summary>
        private AudioSource m_FlyWildAudio = null;

        /// <summary>
        /// 一般象徵兵飛翔音源.
        /// </summary>
        private AudioSource m_FlySymbolAudio = null;

        void Awake()
        {
            // Subscription is deferred until the host raises s_Init, so m_WheelCtrl's events are
            // hooked only after game initialisation.
            MainGameHostEx.s_Init += Init;
        }

        private void OnDestroy()
        {
            // Removes every handler added in Awake and Init; removing a handler that was never
            // added has no effect in C#.
            MainGameHostEx.s_Init -= Init;
            AwardControllerEx.s_StartShowBingoDataEvent -= OnPlayWildBingo;
            m_WheelCtrl.Event_ShowBingo -= OnPlayWildBingoPerLine;
            m_WheelCtrl.Event_StopBingo -= OnStopWildBingo;
            m_WheelCtrl.Event_BuildStopShowArray -= BuildStopShowArray;
            m_FlyPrefabs = null;
            m_PigWild1 = null;
            m_PigWild2 = null;
            m_PigWild3 = null;
            m_WildPrefabs = null;
            m_ShinyPrefabs = null;
        }

        public void Init()
        {
            // Unsubscribing first keeps a second s_Init raise from hooking the events twice.
            MainGameHostEx.s_Init -= Init;
            AwardControllerEx.s_StartShowBingoDataEvent += OnPlayWildBingo;
            m_WheelCtrl.Event_ShowBingo += OnPlayWildBingoPerLine;
            m_WheelCtrl.Event_StopBingo += OnStopWildBingo;
            m_WheelCtrl.Event_BuildStopShowArray += BuildStopShowArray;
        }

        /// <summary>
        /// 清Pool.
        /// </summary>
        public void ClearPool()
        {
            // Despawns every pooled effect, including wilds that G57_SymbolEffects instances still
            // reference.
            m_Pool.DespawnAll();
        }

        /// <summary>
        /// 清子物件.
        /// </summary>
        /// <param name="Child"></param>
        public void ClearChild(Transform Child)
        {
            // PlayKill uses this to return a cell's wild to the pool.
            m_Pool.Despawn(Child);
        }

        /// <summary>
        /// 飛翔發射.
        /// </summary>
        /// <param name="SymObj"></param>
        /// <param name="wildChildCtrl"></param>
        /// <param name="OnComplete"></param>
        /// <returns></returns>
        public bool PlayFlyCtrl(SymbolEx SymObj, G57_SymbolPrefabsCtrl wildChildCtrl, Action<G57_SymbolPrefabsCtrl> OnComplete)
        {
            // A cell that has no wild yet gets a newly spawned one here.
            if (wildChildCtrl == null)
            {
                wildChildCtrl = CreateWild(SymObj);
            }

            // Checked before Init so the caller learns whether the wild has an "Appear" state; the
            // fly runs either way.
            bool isDoWildChange = wildChildCtrl.CheckHasState(0, "Appear");

            // Hides the wild's Animator and Spine objects, so the wild stays invisible until
            // Appear plays.
            wildChildCtrl.Init();

            // The fly effect is spawned under the fly root at the symbol's position with unit
            // scale, because pooled objects keep their last transform.
            Transform child = m_Pool.Spawn(m_FlyPrefabs.transform, m_FlyParentRoot.transform);
            child.transform.position = SymObj.transform.position;
            child.transform.localScale = Vector3.one;
            G57_SymbolPrefabsCtrl symbolCtrl = child.GetComponent<G57_SymbolPrefabsCtrl>();

            // Order of events: the fly sound starts, and the Spine fly runs, with its "start"
            // event hiding the symbol sprite. At the "symbol" event the wild sound and the Appear
            // animation play. When Appear reports completion, the symbol sprite is shown again,
            // the fly effect is despawned and OnComplete receives the wild.
            PlaySymbolFlyAudio();
            symbolCtrl.PlaySpineFly(SymObj,() =>
            { 
                PlayFlyWildAudio();  

                wildChildCtrl.SetSpriteAndPlayAni(null, "Appear", 0, () =>
                {
                    //ani End.
                    SymObj.GetSprite().enabled = true;
                    m_Pool.Despawn(child);
                    if (OnComplete != null)
                    {
                        OnComplete(wildChildCtrl);
                    }
                });
            });

            // Returned at once, before any of the animations finish.
            return isDoWildChange;
        }

        public void PlayChangeWild(SymbolEx SymObj, G57_SymbolPrefabsCtrl childCtrl, Action<G57_SymbolPrefabsCtrl> OnComplete)
        {
            // Same creation rule as PlayFlyCtrl.
            if(childCtrl == null)
            {
                childCtrl = CreateWild(SymObj);
            }
            // Activated here, unlike on the fly path; G57_SymbolEffects hides it again in its
            // callback.
            childCtrl.gameObject.SetActive(true);
            bool logtemp = childCtrl.CheckHasState(0, "Change");
            // Without a "Change" state, the callback runs immediately, so the caller still gets
            // its wild back.
            if (logtemp)
            {
                childCtrl.SetSpriteAndPlayAni(null, "Change", 0, () =>
                {
                    if (OnComplete != null)
                    {
                        OnComplete(childCtrl);
                    }
                });
            }
            else
            {
                if (OnComplete != null)
                {
                    OnComplete(childCtrl);
                }
            }
        }


        /// <summary>
        /// 產生Wild.
        /// </summary>
        /// <param name="SymObj"></param>
        /// <returns></returns>
        public G57_SymbolPrefabsCtrl CreateWild(SymbolEx SymObj)
        {
            //先確認Type是否為併入第一、第二或第三滿版.
            Transform child = null;
            // Maps the symbol ID to a wild prefab: S10_WOLF1 or S6_RED uses m_PigWild1, S11_WOLF2
            // or S7_GREEN uses m_PigWild2, S12_WHITE_WOLF or S8_PURPLE uses m_PigWild3, and any
            // other ID uses m_WildPrefabs.
            if (SymObj.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S10_WOLF1 
                || SymObj.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S6_RED)
            {
                child = m_Pool.Spawn(m_PigWild1.transform, m_WildParentRoot.transform);
            }
            else if (SymObj.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S11_WOLF2 
                || SymObj.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S7_GREEN)
            {
                child = m_Pool.Spawn(m_PigWild2.transform, m_WildParentRoot.transform);
            }
            else if(SymObj.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S12_WHITE_WOLF 
                || SymObj.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S8_PURPLE)
            {
                child = m_Pool.Spawn(m_PigWild3.transform, m_WildParentRoot.transform);
            }
            else
            {
                //都不用併入
                child = m_Pool.Spawn(m_WildPrefabs.transform, m_WildParentRoot.transform);
            }
            if (child != null)
            {
                child.transform.position = SymObj.transform.position;
                child.transform.localScale = Vector3.one;
                G57_SymbolPrefabsCtrl symbolCtrl = child.GetComponent<G57_SymbolPrefabsCtrl>();
                // One step above the symbol's sprite depth, so the wild draws over it; SetDepth
                // also shifts the wild's other sprites.
                symbolCtrl.SetDepth(SymObj.GetSprite().depth + 1);
                return symbolCtrl;
            }

            return null;
        }

        /// <summary>
        /// 狼Kill.
        /// </summary>
        public void KillWolf()
        {
            m_WolfFeature.Kill(() =>
            {
                // Runs once the wolf feature's kill finishes, and treats every wheel as a
                // G57_WheelEx.
                for (int wheelIndex = 0; wheelIndex < m_WheelCtrl.WheelAmount; wheelIndex++)
                {
                    G57_WheelEx wheel = m_WheelCtrl.WheelAry[wheelIndex] as G57_WheelEx;
                    wheel.SetNeedKillWolf(false);
                }
            });
        }

        public void StopKillWolf()
        {
            m_WolfFeature.StopKill();
        }

        public void PlayShiny(int WheelIndex,int SortedIndex , SymbolEx SymObj)
        {
            // Shines only after BuildStopShowArray has built the table and marked this wheel and
            // row; each wheel's entry holds 3 rows.
            if(m_PlayShinyList != null && m_PlayShinyList[WheelIndex][SortedIndex] == 1)
            {
                Transform shinyChild = m_Pool.Spawn(m_ShinyPrefabs.transform, m_WildParentRoot.transform);
                shinyChild.transform.position = SymObj.transform.position;
                shinyChild.transform.localScale = Vector3.one;

                // DOTween fades the widget's alpha from 1 to 0 over 0.3 seconds, then the shine is
                // despawned.
                DOVirtual.Float(1f, 0f, 0.3f, (a) =>
                {
                    shinyChild.GetComponent<UIWidget>().alpha = a;
                }).OnComplete(() =>
                {
                    // The shine may already have been returned during the fade, for example by
                    // ClearPool, so it is despawned only if it is still spawned.
                    if (m_Pool.IsSpawned(shinyChild))
                    {
                        m_Pool.Despawn(shinyChild);
                    }
                });

            }
        }

        #region 線獎象徵動畫

        /// <summary>
        /// 播放線獎象徵動畫(Wild)
        /// </summary>
        /// <param name="BingoDataList"></param>
        private void OnPlayWildBingo(List<SlotGameEx.BingoArgs> BingoDataList)
        {
            if (BingoDataList == null) return;

            foreach (SlotGameEx.BingoArgs bingoData in BingoDataList)
            {
                // Each BingoArgs holds one position array per wheel, where 1 marks a winning cell;
                // only winning cells whose symbol type is Wild start the bingo loop.
                for (int wheelIndex = 0; wheelIndex < m_WheelCtrl.WheelAmount; wheelIndex++)
                {
                    G57_WheelEx wheel = m_WheelCtrl.WheelAry[wheelIndex] as G57_WheelEx;
                    short[] posList = bingoData.BingoPosList[wheelIndex];
                    for (int sortedIndex = 0; sortedIndex < wheel.SymbolAmount; sortedIndex++)
                    {
                        if (posList[sortedIndex] == 1)
                        {
                            switch (wheel.GetSymbolBySortedIndex(sortedIndex).SymbolInfo.Type)
                            {
                                case SlotGameEx.SymbolType.Wild:
                                    wheel.PlayWildBingo(sortedIndex);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 播放一般線獎象徵動畫(Wild)
        /// </summary>
        /// <param name="BingoPosList"></param>
        /// <param name="IsSG"></param>
        private void OnPlayWildBingoPerLine(List<Int16[]> BingoPosList, bool IsSG)
        {
            // Does nothing when IsSG is true; otherwise runs the same scan as OnPlayWildBingo over
            // a single position list.
            if (IsSG) return;

            for (int wheelIndex = 0; wheelIndex < m_WheelCtrl.WheelAmount; wheelIndex++)
            {
                G57_WheelEx wheel = m_WheelCtrl.WheelAry[wheelIndex] as G57_WheelEx;
                short[] posList = BingoPosList[wheelIndex];
                for (int sortedIndex = 0; sortedIndex < wheel.SymbolAmount; sortedIndex++)
                {
                    if (posList[sortedIndex] == 1)
                    {
                        switch (wheel.GetSymbolBySortedIndex(sortedIndex).SymbolInfo.Type)
                        {
                            case SlotGameEx.SymbolType.Wild:
                                wheel.PlayWildBingo(sortedIndex);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 關閉線獎象徵動畫
        /// </summary>
        /// <param name="bingoPosList"></param>
        /// <param name="IsSG"></param>
        private void OnStopWildBingo(List<Int16[]> bingoPosList, bool IsSG)
        {
            if (IsSG) return;

            // The positions are not read here: every Wild cell on every wheel gets StopWildBingo.
            for (int wheelIndex = 0; wheelIndex < m_WheelCtrl.WheelAmount; wheelIndex++)
            {
                G57_WheelEx wheel = m_WheelCtrl.WheelAry[wheelIndex] as G57_WheelEx;
                for (int sortedIndex = 0; sortedIndex < wheel.SymbolAmount; sortedIndex++)
                {
                    switch (wheel.GetSymbolBySortedIndex(sortedIndex).SymbolInfo.Type)
                    {
                        case SlotGameEx.SymbolType.Wild:
                            wheel.StopWildBingo(sortedIndex);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion



        /// <summary>
        /// 決定光影用陣列(FeatureGame).
        /// </summary>
        /// <param name="WheelAry"></param>
        /// <param name="ResultData"></param>
        /// <param name="killPosList"></param>
        public void BuildStopShowArray(WheelEx[] WheelAry, List<Int16[]> ResultData, List<Int16[]> killPosList)
        {
            // Records whether any of the first three rows of wheel 4 in killPosList is 1, then
            // builds the table. The private overload resets both flags when it ends, so they
            // affect only this call.
            m_IsFeatureGame = true;
            m_IsFinalWheelNeedKill = false;
            for (int index = 0; index < 3; ++index)
            {
                if (killPosList[4][index] == 1)
                {
                    m_IsFinalWheelNeedKill = true;
                    break;
                }
            }
            BuildStopShowArray(WheelAry, ResultData);
        }

        /// <summary>
        /// 決定哪個盤面需要顯示光影.
        /// </summary>
        /// <param name="WheelAry"></param>
        /// <param name="resultData"></param>
        /// <returns></returns>
        private List<Int16[]> BuildStopShowArray(WheelEx[] WheelAry, List<Int16[]> resultData)
        {
            int shinIndex1 = -1;
            int shinIndex2 = -1;
            int shinIndexFinal = -1;

            // Scans wheels 0, 2 and 4 for the first row holding S2_YELLOW_RED; any later match on
            // the same wheel is ignored.
            for (int resultWheelIndex = 0; resultWheelIndex < m_WheelCtrl.WheelAmount; resultWheelIndex += 2)
            {
                Int16[] result = resultData[resultWheelIndex];
                int sortedIndex = Array.FindIndex(result, v => v == (Int16)CSFT_SYMBOL_ID.S2_YELLOW_RED);
                if (sortedIndex > -1)
                {
                    switch (resultWheelIndex)
                    {
                        case 0:
                            shinIndex1 = sortedIndex;
                            break;
                        case 2:
                            shinIndex2 = sortedIndex;
                            break;
                        case 4:
                            shinIndexFinal = sortedIndex;
                            break;
                    }
                }
            }

            //FeatureGame時最後一輪不需殺象徵且沒有光影，就不要顯示.
            if (m_IsFeatureGame == true && m_IsFinalWheelNeedKill == false && shinIndexFinal == -1)
            {
                shinIndex1 = -1;
                shinIndex2 = -1;
            }

            //確認顯示Shiny.
            if (shinIndex1 == -1)
            {
                shinIndex2 = -1;
                shinIndexFinal = -1;
            }
            else if (shinIndex2 == -1)
            {
                shinIndexFinal = -1;
            }

            // A null table makes every PlayShiny call do nothing until the next build.
            m_PlayShinyList = null;
            if (shinIndex1 > -1)
            {
                m_PlayShinyList = new List<Int16[]>();
                for (int wheelIndex = 0; wheelIndex < m_WheelCtrl.WheelAmount; wheelIndex++)
                {
                    // Each wheel gets a 3-row array of zeros.
                    m_PlayShinyList.Add(new Int16[3]);
                }

                m_PlayShinyList[0][shinIndex1] = 1;
                if (shinIndex2 > -1)
                {
                    m_PlayShinyList[2][shinIndex2] = 1;
                }

                if (shinIndexFinal > -1)
                {
                    m_PlayShinyList[4][shinIndexFinal] = 1;
                }
            }

            // Both flags are reset so they apply only to the call that set them.
            m_IsFeatureGame = false;
            m_IsFinalWheelNeedKill = false;
            return null;
        }

        private void PlaySymbolFlyAudio()
        {
            // Only one fly-symbol source is tracked, and a request is dropped while it is held.
            // StopFlySymbolAudio, given to PlayOnce as its callback, stops the source and clears
            // the field.
            if(m_FlySymbolAudio == null)
            {
                m_FlySymbolAudio = SlotAudioManager.Instance.PlayOnce(
                    "14_Feature_blow",
                    StopFlySymbolAudio);
            }
        }

        private void PlayFlyWildAudio()
        {
            if (m_FlyWildAudio == null)
            {
                m_FlyWildAudio = SlotAudioManager.Instance.PlayOnce(
                    "16_Feature_Wild",
                    StopFlyWildAudio);
            }
        }

        /// <summary>
        /// Public so that G57_SymbolEffects.PlayKill can call it; it follows the same one-source
        /// rule.
        /// </summary>
        public void PlayKillAudio()
        {
            if (m_KillAudio == null)
            {
                m_KillAudio = SlotAudioManager.Instance.PlayOnce(
                    "03.Symbol_Erase",
                    StopKillAudio);
            }
        }

        private void StopKillAudio()
        {
            if (m_KillAudio != null)
            {
                // Stops the source and clears the field, so the next PlayKillAudio can start a new
                // one.
                SlotAudioManager.Instance.Stop(m_KillAudio);
                m_KillAudio = null;
            }
        }

        private void StopFlyWildAudio()
        {
            if(m_FlyWildAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_FlyWildAudio);
                m_FlyWildAudio = null;
            }
        }

        private void StopFlySymbolAudio()
        {
            if(m_FlySymbolAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_FlySymbolAudio);
                m_FlySymbolAudio = null;
            }
        }
    }
}
