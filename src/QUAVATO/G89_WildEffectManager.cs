/*
 * Runs the wild-wheel feature on a five-reel slot. SetResultList records which reels enter the
 * feature and loads their results into overlay G89_WildWheel objects. CheckIsFeatureTime then
 * reorders the main reels' stop sequence and arms the header state. On spin, OnSpin either shows
 * the header first (state 1) or rotates at once (state 2), and RotateFeatureWheel hides the chosen
 * main reels and spins their overlays. Each overlay stop copies its symbols back to its main reel;
 * after the last stop, an external handler runs or the other reels spin normally. Feature BGM is
 * started, ducked and faded here, with award handlers attached only while it plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUAVATO;

namespace QUAVATO
{
    public class G89_WildEffectManager : MonoBehaviour
    {

        /// <summary>
        /// Invoked once the last overlay wheel stops. When a handler is set, it replaces the
        /// default delayed RotateOtherWheels call. It is cleared in OnDestroy.
        /// </summary>
        public Action Event_WhenFeatureWheelsAllStopped;

        [SerializeField]
        G89_FeatureHeader m_FeatureHeaderCtrl;  //特殊玩法的出現/消失

        [SerializeField]
        G89_WildWheel[] m_FeatureWheelAry;      //特殊玩法的轉輪(UGUI)

        [SerializeField]
        Animator[] m_LightFrameAry;             //轉盤亮框

        /// <summary>
        /// Per-reel flags from SetResultList, where true marks a reel that enters the feature. The
        /// five-reel loops read indices 0 to 4, so a non-null array is expected to hold at least
        /// five entries.
        /// </summary>
        bool[] m_StatusAry;       //曾經是否顯示過百搭數字(True:有百搭數字 False:是百搭盤但需要隱藏數字)
        /// <summary>
        /// Header state machine: CheckIsFeatureTime moves it from 0 to 1 and ShowFeatureHeader from
        /// 1 to 2. HideFeatureHeader, or a CheckIsFeatureTime with no feature reels, returns it to
        /// 0.
        /// </summary>
        short m_FeatureHeaderStatus; //疊翻本的呼籲訊息(0.隱藏 1.等待顯示 2.顯示中)
        /// <summary>
        /// Equals the size of m_PlayFeatureWildList after SetResultList. Any value above zero is
        /// what GetIsFeatureNow and OnSpin treat as feature mode.
        /// </summary>
        int m_PlayFeatureWheelCount; //準備進入百搭玩法的輪面共有幾個
        /// <summary>
        /// Set in RotateFeatureWheel and counted down in OnFeatureWheelStop. Reaching zero or below
        /// ends the overlay phase.
        /// </summary>
        int m_RotatingWheelCount;    //百搭盤中，有多少個輪面正在進行轉動中

        /// <summary>
        /// Left true by RotateOtherWheels or RotateFreeGameWheels only when no reel was spun
        /// normally, that is, all five are feature reels. CheckIsAllFeature consumes it and clears
        /// it.
        /// </summary>
        bool m_IsAllFeature = false; //是否全部轉輪都需要跑百搭玩法
        DynamicList<int> m_PlayFeatureWildList= new DynamicList<int>(); //進入百搭玩法的輪面索引
        /// <summary>
        /// Tween id for the delayed BGM duck set in OnProcessFinished, so PlayBGM, StopBGM and
        /// OnExit can kill it by key.
        /// </summary>
        const string c_DelayHideBGMTweenKey = "G89_DelayHideFeatureBGMTween";
        /// <summary>
        /// Non-null from PlayBGM until StopBGM's fade completes. Whether it is null decides if
        /// PlayBGM starts a new loop and attaches the award handlers.
        /// </summary>
        private AudioSource m_Music;//百搭玩法還沒開始轉動前播放的預轉BGM
        private bool m_IsMusicLower = false;

        void Awake()
        {
            // Only Init and Exit are hooked here. The spin and process-finished subscriptions and
            // the overlay wheel setup happen in OnInit.
            MainGameHostEx.s_Init += OnInit;
            MainGameHostEx.s_Exit += OnExit;
            m_FeatureHeaderStatus = 0;
        }


        void OnDestroy()
        {
            // Award handlers are still attached if the feature BGM was playing, so they are
            // removed here as well as in StopBGM and OnExit.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            AwardControllerEx.s_FinishEvent -= OnNoMainGameBGM;
            Event_WhenFeatureWheelsAllStopped = null;
        }


        //伺服器取回特殊玩法的結果後，由此先預計百搭盤要呈現的結果
        public void SetResultList(List<short[]> ResultList,bool[] StatusAry)
        {
            // The array is stored by reference, so later reads see any changes the caller makes to
            // it.
            m_StatusAry = StatusAry;
            // Cleared first, so a null StatusAry leaves the list empty and the feature count at
            // zero.
            m_PlayFeatureWildList.Clear();

            if (m_StatusAry != null)
            {
                for (int i = 0; i < m_StatusAry.Length; i++)
                {
                    if (m_StatusAry[i])
                    {
                        m_PlayFeatureWildList.Add(i);
                        // ResultList is indexed by reel, so it needs an entry at every flagged
                        // reel. For example, flags {F,T,F,T,F} load ResultList[1] and
                        // ResultList[3] into overlay wheels 1 and 3 and leave the list as {1,3}.
                        SlotGameEx.SymbolInfomation[] infoAry = G89_GameManager.Instance.WheelCtrl.GetSymbolArrayInfo(ResultList[i]);
                        m_FeatureWheelAry[i].SetResultWheelSymbolAry(infoAry);
                    }
                }
            }

            m_PlayFeatureWheelCount = m_PlayFeatureWildList.Count;
        }

        //其他輪面都停了以後，直接呼叫Finish
        public void CheckIsAllFeature(bool IsNeedDelayCall = false)
        {
            if (m_IsAllFeature)
            {
                if (IsNeedDelayCall)
                {
                    // Defers Finished by the last frame's duration instead of calling it inside
                    // the current call. The tween carries the shared G89ProcessTween id.
                    DOVirtual.DelayedCall(Time.deltaTime, G89_GameManager.Instance.WheelCtrl.Finished, false).SetId("G89ProcessTween");
                }
                else
                {
                    G89_GameManager.Instance.WheelCtrl.Finished();
                }
            }
            // Cleared whether or not Finished ran, so each time the flag is set it is consumed by
            // one call.
            m_IsAllFeature = false;
        }


        //根據暫時取回來的結果，直接修正母輪的顯示
        public void CheckIsFeatureTime()
        {
            // When there are no feature reels, the main reel controller is set to spin on start;
            // otherwise it waits.
            bool IsNoFeatureWheel = (m_PlayFeatureWheelCount == 0); //進入特殊玩法的盤面，必須是0個

            //顯示便便結果的輪面，切換成必須點一下才能開始轉動的模式
            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.WheelControllerList[0].ActiveOnStart = IsNoFeatureWheel;
            // Tells the subscriber whether this round has no feature reels. The call is skipped
            // when nobody is subscribed.
            if(SlotGDK.Instance.Event_NeedSendCommand != null)
            {
                SlotGDK.Instance.Event_NeedSendCommand(IsNoFeatureWheel);
            }

            bool HasStatusAry = m_StatusAry != null && m_StatusAry.Length > 0;
            bool IsChangeFeatureWheelStopSequencAfterRotate = false;
            // Feature reels get stop sequence -1, which takes them out of the main stop order;
            // other reels get their own index and are set idle. The flag records any real change.
            // Examples are a reel holding 2 that becomes a feature reel, or a reel at -1 that
            // returns to normal.
            for (int i = 0; i < 5; i++)
            {
                if (HasStatusAry && m_StatusAry[i])
                {
                    IsChangeFeatureWheelStopSequencAfterRotate = IsChangeFeatureWheelStopSequencAfterRotate || (G89_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] > -1);
                    G89_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] = -1;
                    G89_GameManager.Instance.SymbolShowCtrl.SetRuleDisplayWheel(i, true);
                }
                else
                {
                    IsChangeFeatureWheelStopSequencAfterRotate = IsChangeFeatureWheelStopSequencAfterRotate || (G89_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] == -1);
                    G89_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] = i;
                    G89_GameManager.Instance.WheelCtrl.WheelAry[i].Idle();
                    G89_GameManager.Instance.SymbolShowCtrl.SetRuleDisplayWheel(i, false);
                }
            }
            // SortWheelStop runs only when some reel's stop entry switched between -1 and a real
            // index.
            if(IsChangeFeatureWheelStopSequencAfterRotate)
            {
                G89_GameManager.Instance.WheelCtrl.SortWheelStop();
            }

            // State 1 is set only from 0, so a header already showing (state 2) stays at 2 across
            // consecutive feature rounds. With no feature reels the state resets to 0.
            if (!IsNoFeatureWheel && m_FeatureHeaderStatus == 0)
            {
                m_FeatureHeaderStatus = 1;
            }
            else if (IsNoFeatureWheel)
            {
                m_FeatureHeaderStatus = 0;
            }
        }

        //收到百搭盤的停輪結果後，由此決定呈現出來的結果
        public void ShowFeatureHeader(short QuickStyle = 0)
        {
            // Only the waiting state shows the board, so repeat calls do nothing. The light frames
            // follow 1.1 seconds later.
            if (m_FeatureHeaderStatus == (short)1)
            {
                m_FeatureHeaderStatus= 2;
                m_FeatureHeaderCtrl.ShowBoard(QuickStyle);
                DOVirtual.DelayedCall(1.1f, ChangeLightFrames, false).SetId("G89ProcessTween");
                G89_GameManager.Instance.SceneryCtrl.ShowFeatureGameScenery(true); //轉到百搭盤時，底圖顯示深色系
            }            
        }

        public void HideFeatureHeader(bool IsAnima = true)
        {
            // Resets the header state to 0 and fades out the feature BGM through StopBGM.
            m_FeatureHeaderStatus = (short)0;
            m_FeatureHeaderCtrl.Hide(IsAnima);
            StopBGM();
        }

        public void RotateFeatureWheel()
        {
            // For each feature reel, the main wheel object is deactivated and its overlay is shown
            // and spun in special-game mode. The overlay's next symbol is the symbol info for id
            // 17, which G89_WildWheel.Rotation passes in before stopping.
            G89_GameManager.Instance.WheelCtrl.PrepareSpin();
            // Set before any overlay starts, so every overlay stop decrements a known total.
            m_RotatingWheelCount = m_PlayFeatureWheelCount;
            for (int i=0; i < m_PlayFeatureWheelCount;i++)
            {
                int theIndex = m_PlayFeatureWildList[i];
                // The main reel is reactivated in OnFeatureWheelStop once its overlay lands.
                G89_GameManager.Instance.WheelCtrl.WheelAry[theIndex].gameObject.SetActive(false);
                G89_WildWheel theWheel = m_FeatureWheelAry[theIndex];
                theWheel.Show();
                theWheel.SetNextSymbol(G89_GameManager.Instance.WheelCtrl.GetSymbolInfo(17));
                theWheel.Spin(G89_GameManager.Instance.WheelCtrl.GetRotateInfo(SlotGameEx.GamePlayMode.SpecialGame), null);
            }
            PlayWildMoveAudio();

            //主迴圈BGM 要暫時暫停
            MainGameHostEx.MonoRef.SetMainGameBGMPause(Time.deltaTime);
        }

        //百搭盤轉動完成後，其他剩下不是百搭模式的輪面要開始做轉動動作
        void RotateOtherWheels()
        {
            // Spins every reel that is not a feature reel in normal mode, then raises
            // Event_SendSpinCommand. If all five are feature reels, nothing spins and
            // m_IsAllFeature stays true for CheckIsAllFeature.
            G89_GameManager.Instance.SymbolShowCtrl.ResetWildStopAudioStatus();


            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.WheelControllerList[0].ActiveOnStart = true; //對於母輪，把會自動轉動的模式關掉，改為必須按啟動按鈕才會轉動的模式

            bool IsNeedSetFinish = true;
            m_IsAllFeature = true;
            for (int i = 0; i < 5; i++)
            {
                IsNeedSetFinish = true;
                // The count check ignores a leftover status array when this round has no feature
                // reels, so all five reels spin.
                if (m_PlayFeatureWheelCount > 0 && m_StatusAry != null && m_StatusAry[i])
                {
                    IsNeedSetFinish = false;
                }
                if (IsNeedSetFinish)
                {
                    m_IsAllFeature = false;
                    G89_GameManager.Instance.WheelCtrl.SpinSingle(i, SlotGameEx.GamePlayMode.Normal);
                }
            }
            
            if (SlotGDK.Instance.Event_SendSpinCommand != null)
            {
                SlotGDK.Instance.Event_SendSpinCommand();
            }
        }

        //Freegame中的Call傳送訊息主要要做Spin動作的方法
        public void RotateFreeGameWheels()
        {
            // Same reel selection as RotateOtherWheels, but without raising Event_SendSpinCommand.
            G89_GameManager.Instance.SymbolShowCtrl.ResetWildStopAudioStatus();

            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.WheelControllerList[0].ActiveOnStart = true; //對於母輪，把會自動轉動的模式關掉，改為必須按啟動按鈕才會轉動的模式

            bool IsNeedSetFinish = true;
            m_IsAllFeature = true;
            for (int i = 0; i < 5; i++)
            {
                IsNeedSetFinish = true;
                if (m_PlayFeatureWheelCount > 0 && m_StatusAry != null && m_StatusAry[i])
                {
                    IsNeedSetFinish = false;
                }
                if (IsNeedSetFinish)
                {
                    m_IsAllFeature = false;
                    G89_GameManager.Instance.WheelCtrl.SpinSingle(i, SlotGameEx.GamePlayMode.Normal);
                }
            }
        }

        //轉盤亮框元件的顯示與消失
        public void ChangeLightFrames()
        {
            // Frames are shown for feature reels and hidden for the rest. With a null status
            // array, all five are hidden.
            for (int i = 0; i < 5; i++)
            {
                if (m_StatusAry!=null && m_StatusAry[i])
                {
                    ShowLightFramesByWheelIndex(i);
                }
                else
                {
                    HideLightFrameByWheelIndex(i);
                }
            }
        }

        public void HideLightFrames()
        {
            for (int i = 0; i < 5; i++)
            {
                HideLightFrameByWheelIndex(i);
            }
        }


        void ShowLightFramesByWheelIndex(int WheelIndex)
        {
            // The Playing bool mirrors whether the frame is shown. The Play trigger therefore
            // fires only on a change from hidden to shown, and repeated calls do not restart the
            // animation.
            if (!m_LightFrameAry[WheelIndex].GetBool("Playing"))
            {
                m_LightFrameAry[WheelIndex].SetTrigger("Play");

            }

            m_LightFrameAry[WheelIndex].SetBool("Playing", true);

        }

        void HideLightFrameByWheelIndex(int WheelIndex)
        {
            // Exit fires only if the frame was showing, matching the check in
            // ShowLightFramesByWheelIndex.
            if (m_LightFrameAry[WheelIndex].GetBool("Playing"))
            {
                m_LightFrameAry[WheelIndex].SetTrigger("Exit");
            }
            m_LightFrameAry[WheelIndex].SetBool("Playing", false);
        }


        public bool GetIsFeatureNow()
        {
            return m_PlayFeatureWheelCount > 0;
        }

        public bool GetIsShowFeatureHeaderNow()
        {
            return m_FeatureHeaderStatus == 2;
        }

        public bool[] GetFeatureWheelStatusAry()
        {
            return m_StatusAry;
        }
        
        public bool GetIsFeatureWheel(int WheelIndex)
        {
            // An index outside the array, or a missing array, reads as not a feature reel.
            if(m_StatusAry != null && m_StatusAry.Length > WheelIndex)
            {
                return m_StatusAry[WheelIndex];
            }
            return false;
        }




        //進入遊戲場景的初始化
        void OnInit()
        {
            // Detaches itself so later Init events do not repeat this setup. It then hooks spin
            // and process-finished, and initialises, subscribes and hides all five overlay wheels.
            MainGameHostEx.s_Init -= OnInit;
            MainGameHostEx.s_Event_ProcessFinished += OnProcessFinished;
            SlotGDK.Instance.Event_Spin += OnSpin;
            for (int i = 0; i < 5; i++)
            {
                m_FeatureWheelAry[i].Init(i);
                m_FeatureWheelAry[i].Event_WheelStopped += OnFeatureWheelStop;
                m_FeatureWheelAry[i].Hide();
            }
        }

        //離開遊戲場景的設定
        void OnExit()
        {
            // Undoes every subscription this class can hold, clears the status array and kills any
            // pending BGM duck tween.
            MainGameHostEx.s_Init -= OnInit;
            MainGameHostEx.s_Exit -= OnExit;
            MainGameHostEx.s_Event_ProcessFinished -= OnProcessFinished;
            SlotGDK.Instance.Event_Spin -= OnSpin;
            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.Event_Finished -= OnWheelManagerAllStop;
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            AwardControllerEx.s_FinishEvent -= OnNoMainGameBGM;
            for (int i = 0; i < 5; i++)
            {
                m_FeatureWheelAry[i].Event_WheelStopped -= OnFeatureWheelStop;
            }
            m_StatusAry = null;
            if (DOTween.IsTweening(c_DelayHideBGMTweenKey))
            {
                DOTween.Kill(c_DelayHideBGMTweenKey);
            }
        }

        //按下啟動鍵後
        void OnSpin()
        {
            // Removing before adding keeps exactly one subscription, even if OnSpin runs again
            // before the wheels report finished.
            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.Event_Finished -= OnWheelManagerAllStop;
            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.Event_Finished += OnWheelManagerAllStop;

            // In state 1 the header is shown and the overlays start 2.5 seconds later. In state 2,
            // with the header already up, the frames are refreshed and the overlays spin at once.
            // In state 0 nothing more happens.
            if (m_PlayFeatureWheelCount > 0)
            {

                //上面預告的部分，都延後到輪面
                PlayBGM();
                G89_GameManager.Instance.WheelCtrl.PrepareSpin();
                if (m_FeatureHeaderStatus == (short)1)
                {
                    ShowFeatureHeader();
                    DOVirtual.DelayedCall(2.5f, RotateFeatureWheel, false).SetId("G89ProcessTween");
                }
                //完全沒有動過畫面
                else if (m_FeatureHeaderStatus > (short)0)
                {
                    if (m_StatusAry != null && m_StatusAry.Length>0)
                    {
                        ChangeLightFrames();
                    }
                    RotateFeatureWheel();
                }

            }
        }

        //百搭盤的輪面停止動作的方法
        private void OnFeatureWheelStop(int WheelIndex, UGUI_SymbolEx[] ary)
        {
            // Copies the overlay's landed symbols onto the hidden main reel before reactivating
            // it, so the main reel shows the feature result.
            G89_GameManager.Instance.WheelCtrl.WheelAry[WheelIndex].SetResultWheelSymbolAry(m_FeatureWheelAry[WheelIndex].GetResultInfoAry());
            G89_GameManager.Instance.WheelCtrl.WheelAry[WheelIndex].gameObject.SetActive(true);
            G89_GameManager.Instance.SymbolShowCtrl.CallSpecialWheelStop(WheelIndex, ary);
            m_FeatureWheelAry[WheelIndex].Hide();
            // With two feature reels, for example, the count goes 2, 1, 0, and only the second
            // stop runs the branch below.
            m_RotatingWheelCount--;
            if (m_RotatingWheelCount <= 0)
            {
                if (Event_WhenFeatureWheelsAllStopped != null)
                {
                    Event_WhenFeatureWheelsAllStopped();
                }
                else
                {
                    // The true argument makes this delay ignore Unity's time scale, unlike the
                    // other delayed calls here.
                    DOVirtual.DelayedCall(0.5f, RotateOtherWheels, true).SetId("G89ProcessTween");
                }
            }
        }

        //所有輪面都停止動作
        void OnWheelManagerAllStop()
        {
            // One-shot handler that OnSpin re-attaches each spin. After feature state and frames
            // are re-evaluated, a round with no feature reels also hides the header and frames and
            // restores the main scenery.
            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.Event_Finished -= OnWheelManagerAllStop;
            CheckIsFeatureTime();
            ChangeLightFrames();

            if (m_PlayFeatureWheelCount == 0)
            {
                HideFeatureHeader();
                HideLightFrames();
                G89_GameManager.Instance.SceneryCtrl.ShowMainGameScenery(); //大盤面要開始轉動時，底圖顯示淡色系
            }
        }

        //跑完停輪結果後
        void OnProcessFinished()
        {
            // Any earlier pending duck is replaced. Five seconds after processing ends, the BGM
            // drops from its current volume to 0.1 over 0.2 seconds, unless PlayBGM or StopBGM
            // kills the tween first. The inner null check covers music stopped during the wait.
            if (DOTween.IsTweening(c_DelayHideBGMTweenKey))
            {
                DOTween.Kill(c_DelayHideBGMTweenKey);
            }

            if (m_Music != null)
            {
                DOVirtual.DelayedCall(5f, ()=>
                {
                    if (m_Music != null)
                    {
                        m_IsMusicLower = true;
                        SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.1f, 0.2f);
                    }
                }, false).SetId(c_DelayHideBGMTweenKey);
            }
        }
        
        private void PlayBGM()
        {
            // A new loop also attaches the award handlers, which StopBGM removes. An existing loop
            // below full volume is instead raised over 0.25 seconds, though only if it was flagged
            // as lowered.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("musketeers_featurebgm");

                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                AwardControllerEx.s_FinishEvent += OnNoMainGameBGM;
            }
            else if(m_Music.volume<1)
            {
                TweenBGMHigher(0.25f);
            }

            if (DOTween.IsTweening(c_DelayHideBGMTweenKey))
            {
                DOTween.Kill(c_DelayHideBGMTweenKey);
            }
            // The main-game BGM pause is requested every time, whether or not a new loop started.
            MainGameHostEx.MonoRef.SetMainGameBGMPause(Time.deltaTime);
        }

        private void StopBGM()
        {
            // Fades to 0.01 over 0.25 seconds, and only when the fade finishes does it stop the
            // source and clear m_Music. Until then, a PlayBGM call sees the fading source rather
            // than null.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            AwardControllerEx.s_FinishEvent -= OnNoMainGameBGM;
            if (DOTween.IsTweening(c_DelayHideBGMTweenKey))
            {
                DOTween.Kill(c_DelayHideBGMTweenKey);
            }
            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f,()=> {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });                    
            }
        }


        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower()
        {
            TweenBGMLower(0.1f, 0.5f);
        }

        private void OnNoMainGameBGM()
        {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(Time.deltaTime);
        }

        public void TweenBGMLower(float VolumeValue =0.1f,float TweenTime = 0.5f)
        {
            // m_IsMusicLower records the duck, so TweenBGMHigher only raises a volume that was
            // lowered this way.
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if(m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, TweenTime);
            }
        }

        public bool CheckIsBGMHighPlay()
        {
            // True only when the feature BGM exists and is above half volume. A volume of 1 after
            // TweenBGMHigher gives true; 0.1 after a duck gives false.
            if (m_Music == null)
            {
                return false;
            }
            else
            {
                return m_Music.volume > 0.5f;
            }            
        }
        //百搭被點出來時的音效
        void PlayWildMoveAudio()
        {
            SlotAudioManager.Instance.PlayOnce("musketeers_wildslide", null, true);
        }

    }
}
