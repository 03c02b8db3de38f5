/*
 * Runs a witch feature over the reels. PlayFeature reads a per-reel growth count and adds it to
 * each reel's visible symbols. It zooms the wheel down, then steps through the reels, starting a
 * witch fly on each reel with a positive count. G56_FlyEvent callbacks from each fly grow the
 * frame, hide the witch and reveal symbol overlays. The sequence is a small state machine:
 * SwitchState either acts at once or reschedules itself through DelaySwitchState, and
 * m_iCurrentWitchIndex carries the position between calls. The next spin restores the reel sizes,
 * zoom and frames and re-enables quick stop.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    public class G56_FeatureRemote : FeatureRemoteEx
    {
        /// <summary>
        /// ZOOM_DOWN waits for any zoom to finish, SINGLE_WITCH_FLY advances one reel per call, and
        /// END calls Finish.
        /// </summary>
        private enum Status { ZOOM_DOWN, SINGLE_WITCH_FLY, END }

        [SerializeField]
        private MainGameHostEx m_MainGameHost;
        [SerializeField]
        private G56_FreeGame m_FreeGame;

        [SerializeField]
        private WheelBlockControllerEx m_WheelBlockCtrl;
        [SerializeField]
        private G56_GameRootSizeCtrl m_FeatureWheelCtrl;
        [SerializeField]
        private G56_BgAndFrameCtrl m_WheelFrameCtrl;

        [SerializeField]
        private GameObject[] m_WitchFlyObj;
        [SerializeField]
        private Spine.Unity.SkeletonAnimation[] m_WitchFlySpine;
        [SerializeField]
        private G56_FlyEvent[] m_FlyEventAry;

        [SerializeField]
        private GameObject[] m_SymbolShow;

        [Header("Parameter")]
        [SerializeField]
        private float m_fWitchFlyToTopTime = 0.5f;
        [SerializeField]
        private float m_fWitchFlyInterval = 0.1f;
        [SerializeField]
        private float m_fEndDelayTime = 0.5f;

        /// <summary>
        /// Set by StartFeature and cleared by the next OnSpin_Event, which then restores the wheel.
        /// </summary>
        private bool m_bHaveFeature;
        /// <summary>
        /// Set on the free game's last spin and cleared by the feature reset in OnSpin_Event. While
        /// it is true, both frame controllers receive the data and grow, not only the current one.
        /// </summary>
        private bool m_bMustTwoFrameGrowUp;
        /// <summary>
        /// One entry per reel, giving how many extra symbols that reel shows.
        /// </summary>
        private int[] m_iGrowUpData;
        private List<short[]> m_ResultAry;
        /// <summary>
        /// Starts at -1 so the first SINGLE_WITCH_FLY increment lands on reel 0.
        /// </summary>
        private int m_iCurrentWitchIndex = -1;

        public override void StartFeature()
        {
            m_bHaveFeature = true;
        }

        public override void PlayEnding()
        {

        }

        public override bool PlayFeature(QUAVATO.SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            m_ResultAry = ResultAry;
            // DataArg.Value must be an IList; each item goes through Convert.ToInt32, so a list
            // {0, 2, 1} becomes {0, 2, 1}.
            var data = DataArg.Value as System.Collections.IList;

            m_iGrowUpData = new int[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                m_iGrowUpData[i] = Convert.ToInt32(data[i]);
            }

            if (m_bMustTwoFrameGrowUp)
            {
                m_WheelFrameCtrl.m_FreeGameGrowUpFrameCtrl.m_GrowUpData = m_iGrowUpData;
                m_WheelFrameCtrl.m_MainGameGrowUpFrameCtrl.m_GrowUpData = m_iGrowUpData;
            }
            else
            {
                m_WheelFrameCtrl.m_CurrentGUFrameCtrl.m_GrowUpData = m_iGrowUpData;
            }

            // Must run after m_iGrowUpData is filled.
            CheckWheelSymbolAmount(m_iGrowUpData);

            // This starts the sequence and returns at once; the rest runs through coroutines and
            // ends with Finish.
            SwitchState(Status.ZOOM_DOWN);
            SlotAudioManager.Instance.PlayOnce("WitchTrigger");
            return base.PlayFeature(DataArg, ResultAry);
        }

        /// <summary>
        /// A spin request that carries any feature disables quick stop, and OnSpin_Event enables it
        /// again.
        /// </summary>
        private void CheckAndBlockQuickStop(SlotGameEx.WheelBlockResultArgs Args)
        {
            if (Args.FeaturList != null && Args.FeaturList.Count != 0)
            {
                m_WheelBlockCtrl.CanQuickStop = false;
            }
        }

        /// <summary>
        /// Moves symbols from above the top into view for each positive entry. For example, a 2 on
        /// a reel with 4 visible and 3 above gives 6 visible and 1 above. The data must not be
        /// longer than WheelAry.
        /// </summary>
        private void CheckWheelSymbolAmount(int[] _data)
        {
            for (int i = 0; i < _data.Length; i++)
            {
                if (_data[i] > 0)
                {
                    m_WheelBlockCtrl.WheelAry[i].VisibleSymbolAmount += _data[i];
                    m_WheelBlockCtrl.WheelAry[i].OutOfTopSymbolAmount -= _data[i];
                }
            }
        }

        private void End()
        {
            // Resetting before Finish lets the next feature start again at reel 0.
            m_iCurrentWitchIndex = -1;
            Finish();
        }

        private void SwitchState(Status _state)
        {
            switch (_state)
            {
                case Status.ZOOM_DOWN:
                    if (m_FeatureWheelCtrl.IsZooming)
                    {
                        // Polls every 0.5 s until the zoom ends.
                        StartCoroutine(DelaySwitchState(Status.ZOOM_DOWN, 0.5f));
                    }
                    else
                    {
                        // The first reel starts right after the zoom begins, without waiting for
                        // it to end.
                        m_FeatureWheelCtrl.TweenZoom(false);
                        SwitchState(Status.SINGLE_WITCH_FLY);
                    }
                    break;
                case Status.SINGLE_WITCH_FLY:
                    m_iCurrentWitchIndex++;
                    if (m_iCurrentWitchIndex >= m_WheelBlockCtrl.WheelAry.Length)
                    {
                        // After the last reel, End runs m_fEndDelayTime later.
                        StartCoroutine(DelaySwitchState(Status.END, m_fEndDelayTime));
                    }
                    else if (m_iGrowUpData[m_iCurrentWitchIndex] > 0)
                    {
                        // The next reel is tried after m_fWitchFlyInterval, so witches overlap
                        // instead of waiting for each other. For example, with data {0, 2, 1} on 3
                        // reels, reel 0 is skipped, reel 1 starts at 0 s, reel 2 at 0.1 s, and End
                        // runs at 0.2 + 0.5 s.
                        m_WitchFlyObj[m_iCurrentWitchIndex].SetActive(true);
                        m_WitchFlySpine[m_iCurrentWitchIndex].state.SetAnimation(0, "UP2", false);
                        StartCoroutine(DelaySwitchState(Status.SINGLE_WITCH_FLY, m_fWitchFlyInterval));
                        SlotAudioManager.Instance.PlayOnce("WitchAppear");
                    }
                    else
                    {
                        // Reels with no growth are skipped immediately by recursion.
                        SwitchState(Status.SINGLE_WITCH_FLY);
                    }
                    break;
                case Status.END:
                    End();
                    break;
                default:
                    break;
            }
        }

        private IEnumerator DelaySwitchState(Status _state, float _time)
        {
            yield return new WaitForSeconds(_time);
            SwitchState(_state);
        }

        /// <summary>
        /// Raised when a witch reaches the top; _index selects the reel whose frame grows.
        /// </summary>
        private void GrowUpWheel_Event(int _index)
        {
            if (m_bMustTwoFrameGrowUp)
            {
                m_WheelFrameCtrl.m_FreeGameGrowUpFrameCtrl.GrowUpWheel(_index);
                m_WheelFrameCtrl.m_MainGameGrowUpFrameCtrl.GrowUpWheel(_index);
            }
            else
            {
                m_WheelFrameCtrl.m_CurrentGUFrameCtrl.GrowUpWheel(_index);
            }
        }

        private void CloseWitchFly_Event(int _index)
        {
            m_WitchFlyObj[_index].SetActive(false);
        }

        /// <summary>
        /// Checks rows 1 and 2 of the reel's result for the value 10. Row 1 needs a growth above 1
        /// and row 2 a growth above 0; the overlays sit at _index*2 and _index*2+1. For example,
        /// reel 1 with rows 1 and 2 both 10 and a growth of 1 shows only m_SymbolShow[3]. The sound
        /// plays once even when both overlays show.
        /// </summary>
        private void GrowUpEnd_Event(int _index)
        {
            bool artworks= false;
            if (m_ResultAry[_index][1] == 10 && m_iGrowUpData[_index] > 1)
            {
                m_SymbolShow[_index * 2].SetActive(true);
                artworks = true;
            }
            if (m_ResultAry[_index][2] == 10 && m_iGrowUpData[_index] > 0)
            {
                m_SymbolShow[_index * 2 + 1].SetActive(true);
                artworks = true;
            }

            if (artworks)
            {
                SlotAudioManager.Instance.PlayOnce("ShowWitchSymbol");
            }
        }

        /// <summary>
        /// Subscribed to both Event_AllSpin and FreeSpin_Event, so every main or free spin passes
        /// through here.
        /// </summary>
        private void OnSpin_Event()
        {
            if (m_bHaveFeature)
            {
                m_bMustTwoFrameGrowUp = false;
                m_bHaveFeature = false;

                for (var i = 0; i < m_WheelBlockCtrl.WheelAry.Length; i++)
                {
                    // These fixed values undo any growth CheckWheelSymbolAmount added, whatever it
                    // was.
                    m_WheelBlockCtrl.WheelAry[i].VisibleSymbolAmount = 4;
                    m_WheelBlockCtrl.WheelAry[i].OutOfTopSymbolAmount = 3;
                }

                m_FeatureWheelCtrl.TweenZoom(true);
                m_WheelFrameCtrl.m_FreeGameGrowUpFrameCtrl.RecoverFrame();
                m_WheelFrameCtrl.m_MainGameGrowUpFrameCtrl.RecoverFrame();
            }

            // Quick stop is re-enabled on every spin, after CheckAndBlockQuickStop may have
            // disabled it.
            if (!m_WheelBlockCtrl.CanQuickStop)
            {
                m_WheelBlockCtrl.CanQuickStop = true;
            }
        }

        private void SetMustTwoFrameGrowUp()
        {
            m_bMustTwoFrameGrowUp = true;
        }

        void Start()
        {
            // Subscriptions are made in Start and removed in OnDestroy; every G56_FlyEvent in the
            // array feeds the same three handlers.
            m_WheelBlockCtrl.Event_AllSpin += OnSpin_Event;
            m_FreeGame.FreeSpin_Event += OnSpin_Event;
            m_FreeGame.LastSpin_Event += SetMustTwoFrameGrowUp;

            m_WheelBlockCtrl.Event_GetSpinRequest += CheckAndBlockQuickStop;

            for (int i = 0; i < m_FlyEventAry.Length; i++)
            {
                m_FlyEventAry[i].FlyToTopEvent += GrowUpWheel_Event;
                m_FlyEventAry[i].AnimEndEvent += CloseWitchFly_Event;
                m_FlyEventAry[i].FlyOutScreenEvent += GrowUpEnd_Event;
            }
        }

        void OnDestroy()
        {
            m_WheelBlockCtrl.Event_AllSpin -= OnSpin_Event;
            m_FreeGame.FreeSpin_Event -= OnSpin_Event;
            m_FreeGame.LastSpin_Event -= SetMustTwoFrameGrowUp;

            m_WheelBlockCtrl.Event_GetSpinRequest -= CheckAndBlockQuickStop;

            for (int i = 0; i < m_FlyEventAry.Length; i++)
            {
                m_FlyEventAry[i].FlyToTopEvent -= GrowUpWheel_Event;
                m_FlyEventAry[i].AnimEndEvent -= CloseWitchFly_Event;
                m_FlyEventAry[i].FlyOutScreenEvent -= GrowUpEnd_Event;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
