/*
 * Runs a reel feature with a Spine character. A FeatureKey of "0" plays a short EnterB teaser that
 * calls Finish after one second unless a key "1" arrives first. A key "1" parses up to three
 * entries into a queue and starts the full run, which Spine completions and events chain together:
 * EnterA dims the reels and takes the first entry, and each entry walks to its column and plays
 * LookOut. FrameOut frames that column, wildend turns the flagged cells Wild, and each LookOut
 * completion takes the next entry or walks out. WalkOut stops the music, fades the mask, clears
 * the flag and calls Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
using Spine;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 偷瞄機制
    /// </summary>
    public class G61_FeatureRemote : FeatureRemoteEx
    {
        #region Params_UnitySet
        [SerializeField] private WheelBlockControllerEx m_WheelBlockCtrl = null;
        [SerializeField] private G61_SymbolShowCtrl m_SymbolShowCtrl = null;
        [SerializeField] private GameObject m_FeatureObj = null;
        /// <summary>
        /// Indexed by an entry's Index (0 to 2), as are m_FramePositions and m_WheelBlocks, so each
        /// needs an element for every key that can arrive.
        /// </summary>
        [SerializeField] private Transform[] m_FeaturePositions = null;
        [SerializeField] private Transform[] m_FramePositions = null;
        [SerializeField] private Transform m_MysteryPosition = null;
        [SerializeField] private Transform m_EndPosition = null;
        [SerializeField] private GameObject m_SH_3x3Box = null;
        [SerializeField] private GameObject[] m_SH_3X3BoxParticle = null;
        [SerializeField] private Transform m_FeatureWild = null;
        [SerializeField] private UISprite m_WheelAllBlock = null;
        [SerializeField] private GameObject[] m_WheelBlocks = null;
        [SerializeField] private GameObject m_gCurrentWheelBlock = null;
        [SerializeField] private SkeletonAnimation m_FeatureSkeletionAimation = null;
        #endregion

        #region Params_Class
        /// <summary>
        /// One parsed entry. Index is the JSON key 0, 1 or 2, which picks the walk target and the
        /// frame column. Wilds holds rows of flags in which 1 marks a cell to turn Wild.
        /// </summary>
        public class FeatureData
        {
            public int Index;
            public List<short[]> Wilds;
        }

        /// <summary>
        /// A queue that SetFeatureData consumes from the front and ParserFeature rebuilds on each
        /// parse.
        /// </summary>
        private List<FeatureData> m_FeatureDataList = new List<FeatureData>();

        private FeatureData m_CurrentFeature;
        #endregion

        #region Params
        /// <summary>
        /// Set by a non-empty parse and cleared when WalkOut finishes or the teaser ends. While it
        /// is set, a key "0" call returns true without playing the teaser or reaching base.
        /// </summary>
        private bool m_bIsFreatureing = false;
        private AudioSource m_FeatureBGM;
        /// <summary>
        /// The column the character stands at. ParserFeature resets it to -1, so the first walk is
        /// timed from one step before column 0.
        /// </summary>
        private int m_iLastIndex = -2;
        /// <summary>
        /// Shared by the walk tween and the exit tween, so a new parse can kill whichever one is
        /// still running.
        /// </summary>
        private string m_HolmesDoTweenKey = "m_HolmesDoTweenKey";
        /// <summary>
        /// 0 during a teaser and 1 once a full feature is parsed; the teaser's delayed callback
        /// reads it.
        /// </summary>
        private int m_FeatureStatus = 0;
        private List<short[]> m_Result = new List<short[]>();
        #endregion

        #region Method_Unity
        private void Start()
        {
            // These subscriptions drive the whole feature chain and are removed in OnDestroy.
            m_FeatureSkeletionAimation.state.Complete += OnSpineComplete;
            m_FeatureSkeletionAimation.state.Event += HandleEvent;
            m_FeatureObj.SetActive(false);

            // Width over height. For example, 1024x768 gives 1.333, which moves the start point
            // and lights particle 0; 1920x1080 gives 1.778 and lights particle 1.
            float m_Rate = ((float)Screen.width / Screen.height);

            if(m_Rate <= 1.335f)
            {
                m_MysteryPosition.localPosition = new Vector3(550f, -240f);
                if (m_SH_3X3BoxParticle.Length > 0)
                {
                    m_SH_3X3BoxParticle[0].SetActive(true);
                }
            }
            else
            {
                if (m_SH_3X3BoxParticle.Length > 1)
                {
                    m_SH_3X3BoxParticle[1].SetActive(true);
                }
            }
            m_FeatureObj.transform.position = m_MysteryPosition.position;
        }

        private void OnDestroy()
        {
            m_FeatureSkeletionAimation.state.Complete -= OnSpineComplete;
            m_FeatureSkeletionAimation.state.Event -= HandleEvent;
        }
        #endregion

        #region Method_Funcion
        /// <summary>
        /// 獨立播放偷瞄玩法
        /// </summary>
        public override void StartFeature()
        {
        }

        /// <summary>
        /// 單純播放偷瞄動畫
        /// </summary>
        public override void PlayEnding()
        {
        }

        /// <summary>
        /// 判斷需要播放廷伸遊戲
        /// </summary>
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            // Both keys then fall through to base.PlayFeature; only a key "0" while a feature is
            // running returns early.
            if (DataArg.FeatureKey == "0")
            {
                if (m_bIsFreatureing)
                {
                    return true;
                }
                m_bIsFreatureing = false;
                m_FeatureStatus = 0;
                onMystery();
            } else if( DataArg.FeatureKey == "1")
            {
                // Setting status 1 before parsing stops a teaser's pending callback from calling
                // Finish during the full run.
                m_FeatureStatus = 1;
                m_Result = ResultAry;
                ParserFeature(DataArg);
            }


                return base.PlayFeature(DataArg, ResultAry);
        }

        /// <summary>
        /// 福爾摩斯按鍵閃爍
        /// </summary>
        public void onMystery()
        {
            SlotAudioManager.Instance.PlayOnce("61_mg_probe");
            // Only x and y are copied, so z becomes 0.
            m_FeatureObj.transform.position = new Vector2(m_MysteryPosition.position.x, m_MysteryPosition.position.y);

            if (!m_FeatureObj.activeInHierarchy)
            {
                m_FeatureObj.SetActive(true);
            }

            // If the skeleton lacks EnterB, nothing plays, but the one-second check still runs.
            if (m_FeatureSkeletionAimation.Skeleton.Data.FindAnimation("EnterB") != null)
            {
                m_FeatureSkeletionAimation.state.SetAnimation(0, "EnterB", false);
            }
            // Finish here happens only if no key "1" set the status to 1 within the second;
            // otherwise the full feature calls Finish itself.
            DOVirtual.DelayedCall(1f, () => {
                if(m_FeatureStatus == 0)
                {
                    m_bIsFreatureing = false;
                    Finish();
                }
            });
        }
        #endregion

        #region Method_Event

        /// <summary>
        /// spine動畫播放完畢事件
        /// </summary>
        /// <param name="_TrackEntry"></param>
        private void OnSpineComplete(TrackEntry _TrackEntry)
        {
            // Handles three completions: EnterB hides the character, LookOut advances the queue,
            // and EnterA starts the run. Other animation names are ignored.
            string name = _TrackEntry.Animation.Name;
            if (name == "EnterB")
            {
                if (m_FeatureObj.activeInHierarchy)
                {
                    m_FeatureObj.SetActive(false);
                }
            }
            else if (name == "LookOut")
            {
                if (m_FeatureDataList.Count > 0)
                {
                    SetFeatureData();
                }
                else
                {
                    WalkOut();
                }
            }
            else if (name == "EnterA")
            {
                SetSymbolAlpha(true);
                SetFeatureData();
                // Lowers the main-game music with 0.5 and starts the looping feature track, which
                // WalkOut or a new parse stops.
                MainGameHostEx.MonoRef.SetMainGameBGMLower(0.5f);
                m_FeatureBGM = SlotAudioManager.Instance.PlayLoop("61_feature_trigger");
            }
        }

        /// <summary>
        /// spine動畫事件
        /// </summary>
        /// <param name="track"></param>
        /// <param name="e"></param>
        private void HandleEvent(TrackEntry track, Spine.Event e)
        {
            // At wildend the column frame and column block give way to the full-reel mask before
            // the Wilds spawn one by one.
            if (e.Data.Name == "wildend")
            {
                if (m_SH_3x3Box.activeInHierarchy)
                {
                    m_SH_3x3Box.SetActive(false);
                }
                if(m_gCurrentWheelBlock != null)
                {
                    m_gCurrentWheelBlock.SetActive(false);
                }

                if (!m_WheelAllBlock.gameObject.activeInHierarchy)
                {
                    m_WheelAllBlock.gameObject.SetActive(true);
                }
                StartCoroutine(ChangeWild());
            }
            else if( e.Data.Name == "headback")
            {
                SlotAudioManager.Instance.PlayOnce("61_mg_retract");
            }
            else if( e.Data.Name == "FrameOut")
            {
                m_WheelAllBlock.gameObject.SetActive(false);
                // Uses the column WalkStart just set, so this event has to come after a walk has
                // moved m_iLastIndex into 0..2.
                m_gCurrentWheelBlock = m_WheelBlocks[m_iLastIndex];
                m_gCurrentWheelBlock.SetActive(true);
                m_SH_3x3Box.SetActive(true);
                SlotAudioManager.Instance.PlayOnce("61_feature_frame");
            }
        }
        #endregion

        #region Method_Private
        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="DataArg"></param>
        public void ParserFeature(SlotGameEx.FeatureData DataArg)
        {
            // Kills a walk still in progress from an earlier feature, and stops its music, before
            // the queue is rebuilt.
            if (DOTween.IsTweening(m_HolmesDoTweenKey))
            {
                DOTween.Kill(m_HolmesDoTweenKey);
                if (m_FeatureBGM != null)
                {
                    SlotAudioManager.Instance.Stop(m_FeatureBGM);
                    m_FeatureBGM = null;
                }
            }

            // The queue is emptied and the column reset, so each parse starts fresh. For example,
            // keys "0" and "2" give walks of 0.6 s and then 1.2 s.
            m_FeatureDataList.Clear();
            m_iLastIndex = -1;

            if (m_FeatureObj.activeInHierarchy)
            {
                m_FeatureObj.SetActive(false);
            }

            if (m_SH_3x3Box.activeInHierarchy)
            {
                m_SH_3x3Box.SetActive(false);
            }

            m_FeatureObj.transform.position = new Vector2(m_MysteryPosition.position.x, m_MysteryPosition.position.y);
            JSON _json = (JSON)DataArg.Value;
            // Only keys "0" to "2" are read, in ascending order, and missing keys are skipped.
            // Queue indexes therefore rise and walk durations stay positive.
            for (int i = 0; i < 3; ++i)
            {
                if (_json.fields.ContainsKey(i.ToString()))
                {
                    FeatureData _data = new FeatureData();
                    _data.Index = i;
                    _data.Wilds = new List<short[]>();
                    IList _wildList = (IList)_json.fields[i.ToString()];
                    for (int _WildIndex = 0; _WildIndex < _wildList.Count; ++_WildIndex)
                    {
                        IList _wheels = (IList)_wildList[_WildIndex];
                        short[] _wheelsAry = new short[_wheels.Count];
                        for (int k = 0; k < _wheels.Count; ++k)
                        {
                            // Each cell value is converted to short; ChangeWild treats a value of
                            // 1 as a Wild cell.
                            _wheelsAry[k] = Convert.ToInt16(_wheels[k]);
                        }
                        _data.Wilds.Add(_wheelsAry);
                    }
                    m_FeatureDataList.Add(_data);
                }
            }
            m_FeatureObj.SetActive(true);
            // An empty result calls Finish at once, with the character placed at its start point.
            if (m_FeatureDataList.Count > 0)
            {
                m_bIsFreatureing = true;
                if (m_FeatureSkeletionAimation.Skeleton.Data.FindAnimation("EnterA") != null)
                {
                    SlotAudioManager.Instance.PlayOnce("61_mg_probe");
                    m_FeatureSkeletionAimation.state.SetAnimation(0, "EnterA", false);
                }
                else
                {
                    Debug.LogError("[61 Fearture spine animation Error]  EnterA");
                    ErrorProcess();
                }

            }
            else
            {
                m_bIsFreatureing = false;
                Finish();
            }
        }

        /// <summary>
        /// 設定轉輪遮罩透明度
        /// </summary>
        /// <param name="isTransparent"></param>
        private void SetSymbolAlpha(bool isTransparent)
        {
            if(m_WheelAllBlock == null)
            {
                return;
            }

            if (isTransparent)
            {
                // The mask is set to alpha 0 only if it was inactive. The fade then runs from 0 to
                // 0.8 over 1 s, restarting from 0 even if the mask was already showing.
                if (!m_WheelAllBlock.gameObject.activeInHierarchy)
                {
                    m_WheelAllBlock.alpha = 0;
                    m_WheelAllBlock.gameObject.SetActive(true);
                }
                DOVirtual.Float(0f, 0.8f, 1f, (m_Value) => {
                    m_WheelAllBlock.alpha = m_Value;
                });
            }
            else
            {
                // Fades from 0.8 to 0 over 0.5 s whatever the current alpha is, then removes the
                // spawned Wild effects and hides the mask.
                DOVirtual.Float(0.8f, 0f, 0.5f, (m_Value) =>
                {
                    m_WheelAllBlock.alpha = m_Value;
                }).OnComplete(() =>
                {
                    m_SymbolShowCtrl.DeSpawnFeatureWilds();
                    m_WheelAllBlock.gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// 設定Wild事件
        /// </summary>
        public void SetFeatureData()
        {
            if (m_FeatureDataList.Count > 0)
            {
                // The front entry becomes m_CurrentFeature, which ChangeWild reads when wildend
                // fires.
                m_CurrentFeature = m_FeatureDataList[0];
                m_FeatureDataList.RemoveAt(0);
                WalkStart();
            }
        }

        private void WalkStart()
        {
            if (m_FeatureSkeletionAimation.Skeleton.Data.FindAnimation("Look_Walk2") != null)
            {
                m_FeatureSkeletionAimation.state.SetAnimation(0, "Look_Walk2", true);
            }
            else
            {
                Debug.LogError("[61 Fearture spine animation Error]  Look_Walk2");
                ErrorProcess();
                return;
            }

            // Walk time is 0.6 s per column crossed. For example, column 0 to column 2 takes 1.2
            // s, and a first walk to column 0 takes 0.6 s.
            float Duration = (m_CurrentFeature.Index - m_iLastIndex) * 0.6f;
            m_iLastIndex = m_CurrentFeature.Index;
            // The frame box moves in x only, to the target column, before the character arrives.
            m_SH_3x3Box.transform.position = new Vector2(m_FramePositions[m_iLastIndex].position.x, m_SH_3x3Box.transform.position.y);
            // On arrival LookOut plays; its FrameOut and wildend events and its completion carry
            // out the rest of this entry.
            m_FeatureObj.transform.DOMoveX(m_FeaturePositions[m_iLastIndex].position.x, Duration).OnComplete(() => {
                if (m_FeatureSkeletionAimation.Skeleton.Data.FindAnimation("LookOut") != null)
                {
                    m_FeatureSkeletionAimation.state.SetAnimation(0, "LookOut", false);
                }
                else
                {
                    Debug.LogError("[61 Fearture spine animation Error] LookOut");
                    ErrorProcess();
                    return;
                }
            }).SetId(m_HolmesDoTweenKey);
        }

        /// <summary>
        /// 開啟Wild動畫
        /// </summary>
        /// <returns></returns>
        private IEnumerator ChangeWild()
        {
            SymbolEx _SymbolEx = null;
            List<short[]> _wheels = m_CurrentFeature.Wilds;
            SlotGameEx.SymbolInfomation _info = new SlotGameEx.SymbolInfomation(SlotGameEx.SymbolType.Wild, 10, 1, 0);
            SlotAudioManager.Instance.PlayOnce("61_mg_wild2");
            // For each cell equal to 1 at outer index i and inner index j, the symbol at that
            // sorted index becomes Wild and a Wild effect spawns at its position. The cells turn
            // 0.05 s apart, so three flagged cells take 0.15 s.
            for (int i = 0; i < _wheels.Count; i++)
            {
                for (int j = 0; j < _wheels[i].Length; ++j)
                {
                    if (_wheels[i][j] == 1)
                    {
                        _SymbolEx = m_WheelBlockCtrl.GetTargetSymbolBySortedIndex(i, j);
                        _SymbolEx.ChangeSymbol(_info);
                        m_SymbolShowCtrl.CreateFeatureWildSymbolInPool(m_FeatureWild, _SymbolEx.transform.position);
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
        }

        /// <summary>
        /// 離場
        /// </summary>
        private void WalkOut()
        {
            string AniKey = "Look_Walk2";
            // Exit time is 4.5 s minus the column: 4.5 s from column 0 and 3.5 s from column 1.
            // From column 2 the other walk animation plays, at half of 2.5 s, which is 1.25 s.
            float Duration = 4.5f - m_iLastIndex;
            if(m_iLastIndex == 2)
            {
                AniKey = "Look_Walk";
                Duration = Duration * 0.5f;
            }

            // If the animation is missing, the move still runs and Finish is still reached.
            if (m_FeatureSkeletionAimation.Skeleton.Data.FindAnimation(AniKey) != null)
            {
                m_FeatureSkeletionAimation.state.SetAnimation(0, AniKey, true);
            }

            // Keyed like the walk, so a new parse kills this exit before its completion runs.
            m_FeatureObj.transform.DOMoveX(m_EndPosition.position.x, Duration).OnComplete(() => {
                if (m_FeatureObj.activeInHierarchy)
                {
                    m_FeatureObj.SetActive(false);
                }

                if(m_FeatureBGM != null)
                {
                    SlotAudioManager.Instance.Stop(m_FeatureBGM);
                    m_FeatureBGM = null;
                }

                // The flag is cleared before Finish so that a later key "0" plays its teaser
                // again.
                m_bIsFreatureing = false;
                SetSymbolAlpha(false);
                Finish();
            }).SetId(m_HolmesDoTweenKey);
        }

        private void ErrorProcess()// 表演處理
        {
            // 表演意外錯誤處理
            if (m_SH_3x3Box.activeInHierarchy)
            {
                m_SH_3x3Box.SetActive(false);
            }
            if (m_gCurrentWheelBlock != null)
            {
                m_gCurrentWheelBlock.SetActive(false);
            }
            // Still converts the current entry's cells, so a missing animation skips only the
            // character's performance and not the Wilds. It then takes the next entry or starts
            // the exit walk.
            StartCoroutine( ChangeWild());
            if (m_FeatureDataList.Count > 0)
            {
                SetFeatureData();
            }
            else
            {
                WalkOut();
            }
        }
        #endregion
    }
}
