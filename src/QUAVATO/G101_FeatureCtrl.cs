/*
 * Plays the pairing feature on a grid of symbol IDs stored as [wheel][row]. PlayFeature copies
 * backend data into that grid, hands it to the free game panel and starts DoShowFeature.
 * DoShowFeature pairs ID 1 with an ID 4 further right in the same row, marks the covered cells in
 * m_SymbolShowCtrl.m_FeatureList, hides those symbols and opens an animator, then calls Finish.
 * OnWheelAllSpin, subscribed in Start, undoes all of this on the next spin. CloseStopAnimaPrefab
 * is attached per show to an animation event.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G101_FeatureCtrl : FeatureRemoteEx
    {
        //小游戏演出控制器
        [HeaderAttribute("Controller")]
        [SerializeField]
        UGUI_WheelBlockControllerEx m_WheelBlockControllerEx;
        [SerializeField]
        G101_SymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField]
        G101_FreeGame m_TheCowherdFreeGame;
        [SerializeField]
        G101_FeatureAnimatorCtrl[] m_FeatureWildTform;
        [SerializeField]
        G101_AnimeEvent[] m_FeatureWildAnima;

        /// <summary>
        /// Reset to 0 seconds at the start of each show and raised to 3 seconds once any row pairs,
        /// so Finish waits for the animation only when one plays.
        /// </summary>
        WaitForSeconds m_WaitForDelayFinished = new WaitForSeconds(0);

        /// <summary>
        /// Awake fills this with zeros sized wheels by visible rows, so OnWheelAllSpin can run
        /// before any PlayFeature. PlayFeature replaces it with the backend shape.
        /// </summary>
        short[][] m_PeopleCurrentResult;
        const int m_TheGirlWeaverID = 1;
        const int m_TheCowherdID = 4;
        int m_iWheelVisibleSymbolAmount;
        /// <summary>
        /// One flag per row, indexed by row, so each row pairs at most once per show. Rows beyond
        /// four would overrun it.
        /// </summary>
        bool[] m_bIsHaveFeature = new bool[4];
        bool m_bPlaySounded;
        int[] m_StopAnimaPfabNumber = new int[6];

        /// <summary>
        /// For each row, the number of wheels strictly between the paired IDs, or -1 when unpaired.
        /// It selects the animator and the G101_AnimeEvent entry used for that row.
        /// </summary>
        int[] m_iPeopleDistance;
        float[] m_fWheelPosX;
        float[] m_fSymbolPosY;

        void Awake()
        {
            UGUI_WheelEx[] s = m_WheelBlockControllerEx.WheelAry;

            //类变量初始化
            m_PeopleCurrentResult = new short[s.Length][];
            //数组初始化
            for (int i = 0; i < m_PeopleCurrentResult.Length; i++)
            {
                m_StopAnimaPfabNumber[i] = 0;
                m_PeopleCurrentResult[i] = new short[s[i].VisibleSymbolAmount];
                //赋值
                for (int z = 0; z < m_PeopleCurrentResult[i].Length; z++)
                {
                    m_PeopleCurrentResult[i][z] = 0;
                }
            }
            //获取Wheel的X坐标
            m_fWheelPosX = new float[s.Length];
            for (int i = 0; i < m_fWheelPosX.Length; i++)
            {
                m_fWheelPosX[i] = s[i].transform.localPosition.x;
            }
            //获取Wheel的Y坐标
            UGUI_WheelEx w = s[0];
            // Row-sized arrays take wheel 0's visible count, which assumes every wheel shows the
            // same number of rows.
            m_iWheelVisibleSymbolAmount = w.VisibleSymbolAmount;
            m_fSymbolPosY = new float[w.VisibleSymbolAmount];
            m_iPeopleDistance = new int[w.VisibleSymbolAmount];
            for (int i = 0; i < m_fSymbolPosY.Length; i++)
            {
                m_fSymbolPosY[i] = w.GetSymbolEx(i).transform.localPosition.y;
                m_iPeopleDistance[i] = -1;
            }
        }

        void Start()
        {
            //事件监听
            m_WheelBlockControllerEx.Event_AllSpin += OnWheelAllSpin;
        }

        /// <summary>
        /// Removing CloseStopAnimaPrefab from every anima is harmless where it was never added,
        /// since delegate removal of an absent handler does nothing.
        /// </summary>
        void OnDestroy()
        {
            //事件取消监听
            m_WheelBlockControllerEx.Event_AllSpin -= OnWheelAllSpin;

            for (int i = 0; i < m_FeatureWildAnima.Length; i++)
            {
                m_FeatureWildAnima[i].Event_StopAnimaPrefab -= CloseStopAnimaPrefab;
            }
        }

        /// <summary>
        /// Only flags the feature as playing; the show starts in PlayFeature.
        /// </summary>
        public override void StartFeature()
        {
            IsPlaying = true;
        }

        /// <summary>
        /// 显示小游戏画面，将数据传入
        /// </summary>
        /// <param name="DataArg"></param>
        /// <param name="ResultAry"></param>
        /// <returns></returns>
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            //FeatureData
            m_Data = DataArg;
            //获取后端数据
            IList Allscatter_list = (IList)DataArg.Value;
            // DataArg.Value must be a list of lists. Each inner value goes through
            // Convert.ToInt16, which throws if the value is outside the short range. DoShowFeature
            // later reads this by wheel count and visible rows, so the data must be at least that
            // size.
            short[][] iPeople_DataArray = new short[Allscatter_list.Count][];
            for (int i = 0; i < Allscatter_list.Count; i++)
            {
                IList MultiscatterArray_list = (IList)Allscatter_list[i];
                short[] MultiscatterArray = new short[MultiscatterArray_list.Count];
                for (int i2 = 0; i2 < MultiscatterArray_list.Count; i2++)
                {
                    MultiscatterArray[i2] = Convert.ToInt16(MultiscatterArray_list[i2]);
                }
                iPeople_DataArray[i] = MultiscatterArray;
            }
            m_PeopleCurrentResult = iPeople_DataArray;

            //小游戏结果面板赋值
            m_TheCowherdFreeGame.SetFeatureWildValue(m_PeopleCurrentResult);

            // The show runs as a coroutine and true returns at once; completion is signalled by
            // Finish after the wait.
            StartCoroutine(DoShowFeature());
            return true;
        }

        /// <summary>
        /// 显示小游戏演出
        /// </summary>
        /// <returns></returns>
        IEnumerator DoShowFeature()
        {
            //延时
            m_WaitForDelayFinished = new WaitForSeconds(0);

            // Scans every wheel and row for ID 1 in a row that has not paired yet.
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                for (int z = 0; z < m_iWheelVisibleSymbolAmount; z++)
                {
                    if (m_PeopleCurrentResult[i][z] == m_TheGirlWeaverID && m_bIsHaveFeature[z] == false)
                    {
                        // The search runs from wheel 5 down to the ID 1 wheel, so the farthest ID
                        // 4 is paired first. Every wheel from there back to i, including i, then
                        // counts as covered. Indexing wheel 5 needs at least six wheels.
                        for (int j = 5; j >= i; j--)
                        {
                            if (m_PeopleCurrentResult[j][z] == m_TheCowherdID && m_bIsHaveFeature[z] == false)
                            {
                                m_bIsHaveFeature[z] = true;
                                //供显示动画时间延长
                                m_WaitForDelayFinished = new WaitForSeconds(3f);
                                //此为Feature动画表现的数组为players中的数组顺序，用于表现动画
                                m_iPeopleDistance[z] = j - i - 1;
                                //遮挡牛倌，方便牛倌Feature演出表现
                                m_SymbolShowCtrl.m_iShowFeatureIndex[z] = m_iPeopleDistance[z];
                                //Feature动画表现，设定其位置
                                m_FeatureWildTform[z].OpenFeatureAnimator(m_iPeopleDistance[z], m_fWheelPosX[i]);
                            }
                            if (m_bIsHaveFeature[z] == true)
                            {
                                // Covered cells are flagged for the symbol controller, and the
                                // symbol is hidden after 0.5 seconds. The false argument keeps the
                                // delay scaled by Time.timeScale. Each iteration captures its own
                                // _symbol.
                                m_SymbolShowCtrl.m_FeatureList[j][z] = 1;
                                UGUI_SymbolEx _symbol = m_WheelBlockControllerEx.WheelAry[j].GetSymbolEx(z + 1);
                                
                                //演出中图标收回+的演出
                                DOVirtual.DelayedCall(0.5f, () =>
                                {
                                    _symbol.gameObject.SetActive(false);
                                }, false);
                            }
                            //播放游戏中的音效
                            if (m_bIsHaveFeature[z] == true && m_bPlaySounded == false)
                            {
                                // m_bPlaySounded limits "featurewild" to one play per show until
                                // OnWheelAllSpin clears it.
                                m_bPlaySounded = true;
                                SlotAudioManager.Instance.PlayOnce("featurewild", null, true);
                            }
                            // A covered cell that also holds a stop animation prefab on its wheel
                            // changes that prefab's sprite layer. It also hooks
                            // CloseStopAnimaPrefab to the anima for this row's distance, which
                            // undoes the layer change when that event fires.
                            if (m_SymbolShowCtrl.m_FeatureList[j][z] == 1 && m_SymbolShowCtrl.m_StopAnimaPrefabPos[j][z] == 1 && m_SymbolShowCtrl.m_StopAnimaPrefab[j] != null)
                            {
                                m_FeatureWildAnima[m_iPeopleDistance[z]].Event_StopAnimaPrefab += CloseStopAnimaPrefab;
                                m_SymbolShowCtrl.m_StopAnimaPrefab[j].GetComponent<G101_ScatterAnimCtrl>().ChangeSpriteObjLayer();
                            }
                        }
                    }
                }
            }

            // Waits 0 or 3 seconds, then Finish ends the feature.
            yield return m_WaitForDelayFinished;

            Finish();
        }

        /// <summary>
        /// Restores layer, hides the prefab and unhooks itself for every covered cell that has a
        /// stop prefab. It reads m_iPeopleDistance, so it relies on the event firing before
        /// OnWheelAllSpin resets that array to -1.
        /// </summary>
        void CloseStopAnimaPrefab()
        {
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                for (int z = 0; z < m_iWheelVisibleSymbolAmount; z++)
                {
                    if (m_SymbolShowCtrl.m_FeatureList[i][z] == 1)
                    {
                        if (m_SymbolShowCtrl.m_StopAnimaPrefabPos[i][z] == 1 && m_SymbolShowCtrl.m_StopAnimaPrefab[i] != null)
                        {
                            m_SymbolShowCtrl.m_StopAnimaPrefab[i].GetComponent<G101_ScatterAnimCtrl>().RecoverySpriteObjLayer();
                            m_SymbolShowCtrl.m_StopAnimaPrefab[i].SetActive(false);
                            m_FeatureWildAnima[m_iPeopleDistance[z]].Event_StopAnimaPrefab -= CloseStopAnimaPrefab;
                        }
                    }

                }
            }
        }

        public override void PlayEnding()
        {
        }

        /// <summary>
        /// 消除Feature演出
        /// </summary>
        void OnWheelAllSpin()
        {
            // Runs on each spin and clears every cell that holds a result or a coverage flag. It
            // reactivates the symbol at row z + 1, the same index DoShowFeature hid.
            for (int i = 0; i < m_PeopleCurrentResult.Length; i++)
            {
                for (int z = 0; z < m_PeopleCurrentResult[i].Length; z++)
                {
                    if (m_PeopleCurrentResult[i][z] != 0 || m_SymbolShowCtrl.m_FeatureList[i][z] != 0)
                    {
                        //小游戏和遮罩信息清空
                        m_PeopleCurrentResult[i][z] = 0;
                        m_SymbolShowCtrl.m_FeatureList[i][z] = 0;
                        UGUI_SymbolEx symbol = m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(z + 1);
                        symbol.gameObject.SetActive(true);
                    }
                    // For each paired row this block runs on the first wheel's pass, and the flag
                    // reset stops it repeating for later wheels.
                    if (m_bIsHaveFeature[z] == true)
                    {
                        // The animator closes before the distance is reset, since closing needs
                        // the stored index. The -1 written below lets the symbol controller keep
                        // its result.
                        m_FeatureWildTform[z].CloseFeatureAnimator(m_iPeopleDistance[z]);
                        //让其能够KeepResult
                        m_SymbolShowCtrl.m_iShowFeatureIndex[z] = -1;
                        m_iPeopleDistance[z] = -1;
                        m_bIsHaveFeature[z] = false;
                        m_bPlaySounded = false;
                    }
                }
            }
        }

    }
}
