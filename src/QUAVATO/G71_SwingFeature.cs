/*
 * Plays the swing feature that places wild overlays on reel cells. PlayFeature reads one or two
 * swing result sets from the feature data and shows the header and the black block. The header's
 * completion starts the queen Spine swing, whose numbered events spawn pooled wild overlays over
 * the cells flagged 1 on that wheel. Each overlay's animation end writes symbol 1 into the wheel
 * and lowers a pending counter. Once the swing animations are done and no overlay is pending,
 * Finish runs after a short delay; when there is a second set, a Right swing plays in between.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using Spine;
using Event = Spine.Event;
using Animator = UnityEngine.Animator;

namespace QUAVATO
{
    // 攀藤特色
    // 因為美術根本不用動細節..所以合在一起了
    // 上半好後蓋黑背景,然後複製wheelcell來掉落, 
    public class G71_SwingFeature : FeatureRemoteEx
    {
        [SerializeField] private SkeletonAnimation              m_HeaderSpineObj;
        [SerializeField] private SkeletonAnimation              m_QueenSpineObj; // 特色spine皇后部分
        [SerializeField] private GameObject                     m_BalckBlock;
        [SerializeField] private WheelBlockControllerEx         m_WheelCtrl;
        [SerializeField] private G71_SymbolShowCtrl             m_SymbolShowCtrl;
        [SerializeField] private SpawnPool                      m_WildsPools;

        [SerializeField] private float           m_TimeOfTimeout = 6f;
        private bool                            m_SpineFinished;
        /// <summary>
        /// Counts the wild animations still running; it is a count, not a flag, and CheckFinish
        /// waits for it to reach zero.
        /// </summary>
        private int                             m_WildAnisAllFinished;
        /// <summary>
        /// While a swing plays, 1 or 2 selects which list ShowWilds reads; Hide sets 0 so late
        /// Spine events spawn nothing.
        /// </summary>
        private int                             m_SwingTimes                        = 1;
        /// <summary>
        /// Each list holds five arrays, one per wheel, indexed by visible row; a 1 marks a wild.
        /// </summary>
        private List<short[]>                   m_FirstSwingList                   = new List<short[]>();
        private List<short[]>                   m_SecondSwingList                  = new List<short[]>();

        private const string                    c_DelayProcessKey                        = "G71FeatureDelayProcessKey";
        private const string                    c_TimeOutKey                             = "G71FeatureTimeOutKey";

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            // spine的event應該會一直佔著，就算end掛掉也可能還在frameupdate 
            if (m_QueenSpineObj.state != null) {
                m_QueenSpineObj.state.Event    -= OnSpineEvent;
                m_QueenSpineObj.state.Complete -= OnSpineCompleteEvent;
            }

            if (m_HeaderSpineObj.state != null) {
                m_HeaderSpineObj.state.Complete -= OnHeaderCompleteEvent;
            }

            // Kills both delay ids, so no Finish or second swing fires after destroy.
            DOTween.Kill(c_DelayProcessKey);
            DOTween.Kill(c_TimeOutKey);
        }

        public void Init()
        {
            if (m_QueenSpineObj.state == null) {
                m_QueenSpineObj.Initialize(true);
            }
            if (m_HeaderSpineObj.state == null) {
                m_HeaderSpineObj.Initialize(true);
            }
            m_QueenSpineObj.state.Event    += OnSpineEvent;
            m_QueenSpineObj.state.Complete += OnSpineCompleteEvent;
            m_HeaderSpineObj.state.Complete += OnHeaderCompleteEvent;

            Hide();
        }

        public void Reset()
        {
            m_SpineFinished = false;
            m_WildAnisAllFinished = 0;
            m_QueenSpineObj.state.SetAnimation(0, "Left", false);
            m_QueenSpineObj.state.TimeScale = 0; // 這是強制跳過停在第一幀
            m_WildsPools.DespawnAll();
        }

        public override void StartFeature()
        {
            IsPlaying = true;
            SlotGDK.Instance.Event_ActiveSpinBtn( true);
        }

        // 攀藤就不用看spin ani或curtain了, 直接讀取feature內的result
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;

            var dataObj = DataArg.Value as JSON;
            // Key 1 holds the swings; the first is always read, a second only when present, and
            // each is read for wheels 0 to 4.
            var swingDataAry = dataObj.ToArray<JSON>("1");
            m_FirstSwingList.Clear();
            m_SecondSwingList.Clear();

            var targetObj = swingDataAry[0];
            for (var wheelIndex = 0; wheelIndex < 5; wheelIndex++)
            {
                var key = wheelIndex.ToString();
                var dataAry = targetObj.ToArray<short>(key);
                m_FirstSwingList.Add(dataAry);
            }

            if (swingDataAry.Length > 1)
            {
                targetObj = swingDataAry[1];
                for (var wheelIndex = 0; wheelIndex < 5; wheelIndex++)
                {
                    var key = wheelIndex.ToString();
                    var dataAry = targetObj.ToArray<short>(key);
                    m_SecondSwingList.Add(dataAry);
                }
            }

            // Nothing else starts here: the header's completion starts the queen swing, and Spine
            // events drive the rest.
            ShowHeader();
            ShowBlackBlock();

            return true;
        }

        public override void PlayEnding()
        {
            Hide();
            m_WildsPools.DespawnAll();
        }

        private void ShowHeader()
        {
            m_HeaderSpineObj.gameObject.SetActive(true);
            if (m_HeaderSpineObj.state == null) {
                m_HeaderSpineObj.Initialize(true);
            }
            m_HeaderSpineObj.state.SetAnimation(0, "AllShow2", false); // 1則要先撥桿子
            m_HeaderSpineObj.Update(0);
            PlaySwingTipAudio();
        }

        private void HideHeader()
        {
            m_HeaderSpineObj.gameObject.SetActive(false);
        }

        private void Hide()
        {
            m_SwingTimes = 0;
            m_QueenSpineObj.transform.localPosition = new Vector3(100000, 0, 0);
            HideHeader();
            HideBlackBlock();
            Reset();
        }

        private void ShowQueenSwing()
        {
            m_QueenSpineObj.transform.localPosition = new Vector3(0, 0, 0);
            // Clears both flags before the swing resumes, so the finish check counts only this
            // run's wilds.
            m_SpineFinished = false;
            m_WildAnisAllFinished = 0;

            PlayFirstSwing();
        }

        private void ShowBlackBlock()
        {
            m_BalckBlock.transform.localPosition = new Vector3(0, 0, 0);
        }

        private void HideBlackBlock()
        {
            m_BalckBlock.transform.localPosition = new Vector3(10000, 0, 0);
        }

        private void PlayFirstSwing()
        {
            m_SwingTimes = 1;
            // Resumes the Left entry that Reset froze at its first frame, instead of setting a new
            // animation.
            m_QueenSpineObj.state.TimeScale = 1;
            PlaySwingingAudio();
        }
         
        private void PlaySecondSwing()
        {
            m_SwingTimes = 2;
            // The second swing plays Right; its completion while m_SwingTimes is 2 ends the Spine
            // part.
            m_QueenSpineObj.state.SetAnimation(0, "Right", false);
            PlaySwingingAudio();
        }

        private void ShowWilds(int WheelIndex)
        {
            short[] dataAry = null;
            // When m_SwingTimes is 0, dataAry stays null, so events outside a swing do nothing.
            if (m_SwingTimes == 1) {
                dataAry = m_FirstSwingList[WheelIndex];
            } else if (m_SwingTimes == 2) {
                dataAry = m_SecondSwingList[WheelIndex];
            }

            if (dataAry != null) {
                for (int visibleIndex = 0, max = dataAry.Length; visibleIndex < max; visibleIndex++) {
                    if (dataAry[visibleIndex] == 1) {
                        SpawnWild(WheelIndex, visibleIndex);
                    }
                }
            }
        }

        private void SpawnWild(int WheelIndex, int VisibleIndex)
        {
            // Maps the visible row to the sorted index with an offset of 3; row 0, for example, is
            // sorted index 3.
            int sortedIndex = VisibleIndex + 3;
            var sym = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelIndex, sortedIndex);
            // Spawns the pool's first prefab at the wheel symbol's world position and rotation.
            var targetObj = m_WildsPools.Spawn(m_WildsPools._perPrefabPoolOptions[0].prefab, sym.transform.position, sym.transform.rotation, m_WildsPools.transform);
            var ctrl = targetObj.GetComponent<G71_SpecialSymbolCtrl>();

            //spawn後把原本sym sprite先關掉, 把原本的seletSym更改後壓到顯示軸上, 動畫結束把sprite開回來, 把原本sprite收掉
            sym.GetSprite().enabled = false;

            if (ctrl != null) {
                // The change sound plays only when no wild animation is pending.
                if (m_WildAnisAllFinished == 0) {
                    PlayCutWildAudio();
                }

                m_WildAnisAllFinished++;
                ctrl.Event_FinishedAnim = (Ctrl) => {
                    // The handler clears itself, so a pooled instance reused later does not rerun
                    // this closure.
                    Ctrl.Event_FinishedAnim = null;
                    sym.GetSprite().enabled = true;
                    // Writes symbol 1 at the visible index, while the show controller takes the
                    // sorted index.
                    var changedSym = m_WheelCtrl.SetTargetSymbolInfo(WheelIndex, VisibleIndex, 1);
                    m_SymbolShowCtrl.SetTargetSymbolShowInfo(WheelIndex, sortedIndex, changedSym);

                    m_WildAnisAllFinished--;
                    CheckFinish();
                };
            }
            else {
                m_WheelCtrl.SetTargetSymbolInfo(WheelIndex, VisibleIndex, 1);
            }
        }

        // 還有動畫沒結束要等,動畫都結束開始倒數轉移下一回合
        private void CheckFinish()
        {
            // Finishing needs the Spine part done, no wild pending and the feature still playing;
            // each wild end and each Spine end calls this check.
            if (m_SpineFinished && m_WildAnisAllFinished == 0 && IsPlaying) {
                // 都撥完了已經不需要倒數了, 保險期間
                DOTween.Kill(c_TimeOutKey);
                // A single swing waits 1.5 s before Finish; two swings wait 1.0 s.
                float waitTime = 1.5f;
                if (m_SecondSwingList.Count > 0) {
                    waitTime = 1.0f; // 雙次拉的話把等待時間變短
                }

                DOVirtual.DelayedCall(waitTime, Finish).SetId(c_DelayProcessKey);
            }
        }

        private void CheckTimeOut()
        {
            // Calls Finish only while IsPlaying is set.
            if (IsPlaying) {
                Finish();
            }
        }

        private void OnHeaderCompleteEvent(TrackEntry TargetEntry)
        {
            // Any completion on the header track starts the queen swing.
            ShowQueenSwing();
        }

        private void OnSpineEvent(TrackEntry TargetTrackEntry, Event e)
        {
            // Queen event names are wheel numbers starting at 1, so event 3 shows wilds on wheel
            // index 2; a non-numeric name makes int.Parse throw.
            int wheelIndex = int.Parse(e.Data.Name) - 1;
            ShowWilds(wheelIndex);
        }

        private void OnSpineCompleteEvent(TrackEntry TargetTrackEntry)
        {
            // After the first swing, when a second set exists, Right plays after a 1.5 s delay;
            // m_SpineFinished stays false meanwhile, so wild ends cannot finish early.
            if (m_SwingTimes == 1) {
                if (m_SecondSwingList.Count > 0) {
                    DOVirtual.DelayedCall(1.5f, PlaySecondSwing).SetId(c_DelayProcessKey);
                } else {
                    m_SpineFinished = true;
                    CheckFinish();
                }
            } else if (m_SwingTimes == 2) {
                m_SpineFinished = true;
                CheckFinish();
            }
        }

        private void PlaySwingTipAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_mg_tip", null, true);
        }

        private void PlaySwingingAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_mg_swing", null, true);
        }

        private void PlayCutWildAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_mg_change", null, true);
        }
    }
}
