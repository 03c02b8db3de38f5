/*
 * Drives the dung beetle character's Spine animations, the reel behind its door, the bet tips,
 * particles and a screen shake for a slot feature, moving through collect levels in the main game
 * and door-ball stages in the free game. A collect counter divided by m_iCollectThreshold picks a
 * level, 0 to 3, and Activate, RecoveryStatus and CollectEnergy each choose their looping
 * animation from it. Public calls set the next Spine animation, and the Spine start, event and
 * complete callbacks registered in Start carry the sequence forward. Those callbacks open and spin
 * the reel and raise the four Action events that the owning controller listens to.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G88_DungBeetleSystem : MonoBehaviour
    {
        /// <summary>
        /// 當滾輪表演完後執行
        /// </summary>
        public Action Event_CloseReelEnd;
        /// <summary>
        /// 當關門表演完後執行
        /// </summary>
        public Action Event_DungBeetleReelSpin;
        /// <summary>
        /// 當觸發表演完後執行
        /// </summary>
        public Action Event_TriggerFGEnd;
        /// <summary>
        /// 當1個Loop完後執行
        /// </summary>
        public Action Event_RetriggerEnd;

        #region Inspactor
        /// <summary>
        /// Energy hits needed per collect level; it must be above zero, since every level check
        /// divides the counter by it.
        /// </summary>
        [SerializeField]
        private int m_iCollectThreshold = 5;
        [SerializeField]
        private G88_DungBeetleReelCtrl m_ReelCtrl;
        [SerializeField]
        private SpineAnimationCtrl m_AnimeCtrl;
        [SerializeField]
        private CanvasGroup m_ActiveTip;
        [SerializeField]
        private CanvasGroup m_DeactiveTip;
        [SerializeField]
        private Text[] m_DeactiveTipText;
        [SerializeField]
        private float m_fDelayCloseTipTime = 3.0f;
        [SerializeField]
        private float m_fFadeTime = 0.5f;
        [SerializeField]
        private ParticleSystem m_DoorSmoke;
        [SerializeField]
        private ParticleSystem m_BGSmoke;
        /// <summary>
        /// Transforms moved up and down together by the Earthquake coroutine.
        /// </summary>
        [SerializeField]
        private Transform[] m_ShakingTransfrom;
        [SerializeField]
        private float m_fShakeSpeed = 1.0f;
        /// <summary>
        /// Fixed-update steps per half shake for the door smoke shake; the reel shake uses
        /// m_iReelShakeUpdateTime instead.
        /// </summary>
        [SerializeField]
        private int m_iShakeUpdateTime = 10;
        [SerializeField]
        private ParticleSystem m_CollectParticle;
        [SerializeField]
        private ParticleSystem m_CollectParticleLoop;
        [SerializeField]
        private float m_fReelShakeSpeed = 15.0f;
        [SerializeField]
        private int m_iReelShakeUpdateTime = 4;
        #endregion
        /// <summary>
        /// Collect counter. Only CollectEnergy raises it and only TriggerFeature clears it; it
        /// stops at 3 × threshold because level 3 no longer increments.
        /// </summary>
        private int m_iCurrentColleect = 0;

        private Tweener m_ActiveTipTweener = null;
        private Tweener m_DeactiveTipTweener = null;
        private Tween m_DelayCloseTip = null;
        /// <summary>
        /// Tip last faded in, which CloseJpTip fades out after the delay.
        /// </summary>
        private CanvasGroup m_CurrentGroup;

        /// <summary>
        /// Shows the active tip, plays the bet start animation, then queues the idle animation for
        /// the current collect level.
        /// </summary>
        public void Activate()
        {
            ChangeTip(true);
            m_AnimeCtrl.m_sAnimationName = "MG_BetStart";
            m_AnimeCtrl.ResetSpineAnima();

            switch (m_iCurrentColleect / m_iCollectThreshold)
            {
                case 0:
                    {
                        m_AnimeCtrl.AddSpineAnima("MG_BetNormal");

                    }
                    break;
                case 1:
                case 2:
                    m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level1&2", true);
                    break;
                case 3:
                    m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level3_Appear");
                    m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level3_Loop", true);
                    break;
            }
        }

        /// <summary>
        /// Shows the inactive tip and returns the beetle to its plain idle animation, stopping the
        /// level 2 particle loop.
        /// </summary>
        public void Deactivate()
        {
            ChangeTip(false);
            m_AnimeCtrl.m_sAnimationName = "MG_RemoveBet";
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("MG_Normal");
            m_CollectParticleLoop.Stop();
        }

        /// <summary>
        /// Restores the idle state without intro animations, for example after returning from the
        /// free game; the reel is hidden first.
        /// </summary>
        public void RecoveryStatus(bool _betEnought)
        {
            m_ReelCtrl.gameObject.SetActive(false);

            if (_betEnought)
            {
                switch (m_iCurrentColleect / m_iCollectThreshold)
                {
                    case 0:
                        m_AnimeCtrl.m_sAnimationName = "MG_BetNormal";
                        m_AnimeCtrl.ResetSpineAnima();
                        break;
                    case 1:
                        m_AnimeCtrl.m_sAnimationName = "MG_Collect_Loop_Level1&2";
                        m_AnimeCtrl.IsLoop = true;
                        m_AnimeCtrl.ResetSpineAnima();
                        break;
                    // Level 2 differs from level 1 only by the looping collect particles.
                    case 2:
                        m_CollectParticleLoop.Play();
                        m_AnimeCtrl.m_sAnimationName = "MG_Collect_Loop_Level1&2";
                        m_AnimeCtrl.IsLoop = true;
                        m_AnimeCtrl.ResetSpineAnima();
                        break;
                    case 3:
                        m_AnimeCtrl.m_sAnimationName = "MG_Collect_Loop_Level3_Appear";
                        m_AnimeCtrl.IsLoop = false;
                        m_AnimeCtrl.ResetSpineAnima();
                        m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level3_Loop", true);
                        break;
                }
            }
            else
            {
                m_AnimeCtrl.m_sAnimationName = "MG_Normal";
                m_AnimeCtrl.ResetSpineAnima();
            }
        }

        /// <summary>
        /// Passes the fake symbol values read at game start on to the reel.
        /// </summary>
        public void SetReelFakeMulti(int[] _ary)
        {
            m_ReelCtrl.SetFakeSymbolAry(_ary);
        }

        /// <summary>
        /// 觸發特色開關門
        /// </summary>
        public void TriggerFeature()
        {
            // While the collect animation plays, retry every 0.1 s so the trigger does not cut it
            // off.
            if (m_AnimeCtrl.GetSpineAnime.AnimationName == "MG_Collect")
            {
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    TriggerFeature();
                });
                return;
            }

            // Triggering spends the collected energy; the counter starts again at level 0.
            m_iCurrentColleect = 0;
            m_AnimeCtrl.m_sAnimationName = "MG_Trigger";
            m_AnimeCtrl.IsLoop = false;
            // MG_Trigger fires the CloseDoor event (reel shown and spun) and, on completion,
            // raises Event_DungBeetleReelSpin.
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("MG_Loop", true);
        }

        /// <summary>
        /// Plays the collect animation and adds one hit, then queues the idle for the level read
        /// before the increment. Example with threshold 5: counter 4 gives level 0, becomes 5 and
        /// queues MG_BetNormal; the next call reads level 1.
        /// </summary>
        public void CollectEnergy()
        {
            m_AnimeCtrl.m_sAnimationName = "MG_Collect";
            m_AnimeCtrl.ResetSpineAnima();
            m_CollectParticle.Play();
            m_CollectParticleLoop.Stop();

            switch (m_iCurrentColleect / m_iCollectThreshold)
            {
                case 0:
                    m_iCurrentColleect++;
                    m_AnimeCtrl.AddSpineAnima("MG_BetNormal");
                    break;
                case 1:
                case 2:
                    m_iCurrentColleect++;
                    m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level1&2", true);
                    break;
                case 3:
                    m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level3_Appear");
                    m_AnimeCtrl.AddSpineAnima("MG_Collect_Loop_Level3_Loop", true);
                    break;
            }
        }

        public void StopReel(int[] _result)
        {
            m_ReelCtrl.Stop(_result);
        }

        /// <summary>
        /// Plays the closing animation; its completion raises Event_CloseReelEnd.
        /// </summary>
        public void CloseReel()
        {
            m_AnimeCtrl.m_sAnimationName = "MG_End";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("MG_BetNormal");
        }

        /// <summary>
        /// Stops the main game particles and starts the free game transition; on completion the
        /// reel is shown and Event_TriggerFGEnd is raised.
        /// </summary>
        public void TriggeFG()
        {
            m_CollectParticleLoop.Stop();
            m_AnimeCtrl.m_sAnimationName = "MGTriggerFG";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("FG_Normal");
            m_iDoorCountingBall = 0;
        }

        /// <summary>
        /// Rebuilds the free game idle after recovery; status 0 and 1 pick the empty or one-ball
        /// idle, and other values leave FG_Open as the last queued animation.
        /// </summary>
        public void FGRecovery(int _status)
        {
            m_CollectParticleLoop.Stop();
            m_AnimeCtrl.m_sAnimationName = "MGTriggerFG";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("FG_Open");

            switch (_status)
            {
                case 0:
                    m_AnimeCtrl.AddSpineAnima("FG_StopNormal");
                    break;
                case 1:
                    m_AnimeCtrl.AddSpineAnima("FG_Collect_OneNormal");
                    break;
            }
        }

        public void SetReelDataSet(int[] _result, int[] _reelSet)
        {
            m_ReelCtrl.SetFGReelSet(_result, _reelSet);
        }

        /// <summary>
        /// Opens the door at the start of a free game and settles on the empty idle.
        /// </summary>
        public void OpenDoorWhenFGStart()
        {
            m_AnimeCtrl.m_sAnimationName = "FG_Open";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("FG_StopNormal");
        }

        /// <summary>
        /// Plays the one-ball or two-ball collect animation; other status values only play the
        /// particles.
        /// </summary>
        public void AddDoorBallCount(int _status)
        {
            m_CollectParticle.Play();

            switch (_status)
            {
                case 1:
                    m_AnimeCtrl.m_sAnimationName = "FG_Collect_One";
                    m_AnimeCtrl.ResetSpineAnima();
                    m_AnimeCtrl.AddSpineAnima("FG_Collect_OneNormal");
                    break;
                case 2:
                    m_AnimeCtrl.m_sAnimationName = "FG_Collect_Two";
                    m_AnimeCtrl.ResetSpineAnima();
                    m_AnimeCtrl.AddSpineAnima("FG_Collect_TwoNormal");
                    break;
            }
        }

        /// <summary>
        /// FG_CollectTrigger completion spins the reel to its next symbol and starts the reel
        /// shake.
        /// </summary>
        public void TriggerNextLevel()
        {
            m_AnimeCtrl.m_sAnimationName = "FG_CollectTrigger";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("FG_Loop");
        }

        /// <summary>
        /// Sets the loop flag before starting the coroutine so the shake repeats until
        /// StopEarthquake clears it.
        /// </summary>
        public void PlayEarthquake(float _speed, int _time, Action _playSmoke = null)
        {
            m_bEarthquakeLoop = true;
            StartCoroutine(Earthquake(_speed, _time, _playSmoke));
        }

        public void StopEarthquake()
        {
            m_bEarthquakeLoop = false;
        }

        /// <summary>
        /// Puts the formatted bet into each inactive tip text wherever "{0}" appears.
        /// </summary>
        public void SetTipBet(double _bet)
        {
            for (int i = 0; i < m_DeactiveTipText.Length; ++i)
            {
                m_DeactiveTipText[i].text = m_DeactiveTipText[i].text.Replace("{0}", _bet.ToString("N0"));
            }
        }

        #region Private Function
        private int m_iDoorCountingBall = 0;
        private bool m_bEarthquakeLoop = false;

        /// <summary>
        /// Each pass runs the callback, raises the transforms by speed × fixedDeltaTime per step
        /// for _time steps, then lowers them by the same amount. The flag is checked only after a
        /// full pass, so a shake ends back at the start height, and a shake started with the flag
        /// cleared runs exactly one pass.
        /// </summary>
        IEnumerator Earthquake(float _speed, int _time, Action _playSmoke = null)
        {
            do
            {
                _playSmoke?.Invoke();
                Vector3 _force = Vector3.up * _speed * Time.fixedDeltaTime;

                for (int _count = 0; _count < _time; ++_count)
                {
                    for (int i = 0; i < m_ShakingTransfrom.Length; ++i)
                    {
                        var _pos = m_ShakingTransfrom[i].localPosition;
                        _pos.y += _force.y;
                        m_ShakingTransfrom[i].localPosition = _pos;
                    }
                    yield return new WaitForFixedUpdate();
                }

                _force = Vector3.down * _speed * Time.fixedDeltaTime;

                for (int _count = 0; _count < _time; ++_count)
                {
                    for (int i = 0; i < m_ShakingTransfrom.Length; ++i)
                    {
                        var _pos = m_ShakingTransfrom[i].localPosition;
                        _pos.y += _force.y;
                        m_ShakingTransfrom[i].localPosition = _pos;
                    }
                    yield return new WaitForFixedUpdate();
                }
            } while (m_bEarthquakeLoop);
        }

        /// <summary>
        /// Reel finished showing its next symbol: close the free game loop and stop the symbol
        /// shine; FG_LoopEnd completion raises Event_RetriggerEnd.
        /// </summary>
        private void OnSpinNextSymbolShowEnd()
        {
            m_AnimeCtrl.m_sAnimationName = "FG_LoopEnd";
            m_AnimeCtrl.IsLoop = false;
            m_AnimeCtrl.ResetSpineAnima();
            m_AnimeCtrl.AddSpineAnima("FG_StopNormal");
            m_ReelCtrl.StopSymbolShiny();
        }

        /// <summary>
        /// The reel has stopped, so the reel shake ends after its current pass.
        /// </summary>
        private void OnSpinNextSymbolStopped()
        {
            StopEarthquake();
        }

        /// <summary>
        /// Spine completion handler. Names that raise events return at once; MG_BetStart and
        /// MG_Collect drop through to the particle check below, and unknown names do nothing.
        /// </summary>
        private void SpineEndEvent(string _name)
        {
            switch (_name)
            {
                case "MG_BetStart":
                    break;
                case "MG_Collect":
                    break;
                case "MG_End":
                    Event_CloseReelEnd?.Invoke();
                    return;
                case "MG_Trigger":
                    Event_DungBeetleReelSpin?.Invoke();
                    return;
                case "MGTriggerFG":
                    m_ReelCtrl.gameObject.SetActive(true);
                    Event_TriggerFGEnd?.Invoke();
                    return;
                case "FG_CollectTrigger":
                    m_ReelCtrl.FGSpinToNextSymbol();
                    PlayEarthquake(m_fReelShakeSpeed, m_iReelShakeUpdateTime);
                    return;
                case "FG_LoopEnd":
                    Event_RetriggerEnd?.Invoke();
                    return;
                default:
                    return;
            }

            // Level 2 keeps the looping collect particles only while the Level1&2 loop is queued
            // next on a track; otherwise they stop.
            if (m_iCurrentColleect / m_iCollectThreshold == 2
                && m_AnimeCtrl.GetSpineAnime.state.Tracks.Find(t => t.Next.Animation.Name == "MG_Collect_Loop_Level1&2") != null)
                m_CollectParticleLoop.Play();
            else
                m_CollectParticleLoop.Stop();
        }

        /// <summary>
        /// Plays the trigger sound as each trigger animation starts.
        /// </summary>
        private void SpineStartEvent(TrackEntry track)
        {
            switch (track.Animation.Name)
            {
                case "MG_Trigger":
                case "FG_CollectTrigger":
                case "MGTriggerFG":
                    SlotAudioManager.Instance.PlayOnce("trigger_fire");
                    break;
            }
        }

        /// <summary>
        /// Handles events keyed inside the Spine animations, tying the reel, smoke, shake and door
        /// sounds to the animation timeline.
        /// </summary>
        private void SpineEvent(TrackEntry track, Spine.Event e)
        {
            switch (e.Data.Name)
            {
                case "CloseDoor":
                    m_ReelCtrl.gameObject.SetActive(true);
                    m_ReelCtrl.Spin();
                    break;
                case "OpenDoor":
                    m_ReelCtrl.gameObject.SetActive(false);
                    break;
                case "Smoke":
                    // One shake pass, since the loop flag is not set here, with the background
                    // smoke played each pass.
                    StartCoroutine(Earthquake(m_fShakeSpeed, m_iShakeUpdateTime, m_BGSmoke.Play));
                    m_DoorSmoke.Play();
                    SlotAudioManager.Instance.PlayOnce("door_close");
                    break;
                case "OpenDoorSound":
                    SlotAudioManager.Instance.PlayOnce("door_open");
                    break;
            }
        }

        /// <summary>
        /// Kills every running tip fade and the pending auto close first so tweens cannot fight
        /// over the alpha, then fades out the other tip if visible, fades in the requested one and
        /// schedules its fade out after m_fDelayCloseTipTime.
        /// </summary>
        private void ChangeTip(bool _acive)
        {
            if (m_ActiveTipTweener != null)
            {
                m_ActiveTipTweener.Kill();
                m_ActiveTipTweener = null;
            }
            if (m_DeactiveTipTweener != null)
            {
                m_DeactiveTipTweener.Kill();
                m_DeactiveTipTweener = null;
            }

            if (m_DelayCloseTip != null)
            {
                m_DelayCloseTip.Kill();
                m_DelayCloseTip = null;
            }

            if (_acive)
            {
                if (m_DeactiveTip.alpha > 0f)
                {
                    m_DeactiveTipTweener = FadeTip(m_DeactiveTip, true, m_fFadeTime);
                }
                m_ActiveTipTweener = FadeTip(m_ActiveTip, false, m_fFadeTime);
                m_CurrentGroup = m_ActiveTip;
                m_DelayCloseTip = DOVirtual.DelayedCall(m_fDelayCloseTipTime, CloseJpTip);
            }
            else
            {
                if (m_ActiveTip.alpha > 0f)
                {
                    m_ActiveTipTweener = FadeTip(m_ActiveTip, true, m_fFadeTime);
                }
                m_DeactiveTipTweener = FadeTip(m_DeactiveTip, false, m_fFadeTime);
                m_CurrentGroup = m_DeactiveTip;
                m_DelayCloseTip = DOVirtual.DelayedCall(m_fDelayCloseTipTime, CloseJpTip);
            }
        }

        /// <summary>
        /// Fades out whichever tip ChangeTip showed last; nothing happens before the first
        /// ChangeTip call.
        /// </summary>
        private void CloseJpTip()
        {
            if (m_CurrentGroup == null)
            {
                return;
            }

            if (m_DelayCloseTip != null)
            {
                m_DelayCloseTip.Kill();
                m_DelayCloseTip = null;
            }

            if (m_CurrentGroup == m_ActiveTip)
            {
                m_ActiveTipTweener = FadeTip(m_ActiveTip, true, m_fFadeTime);
            }
            else
            {
                m_DeactiveTipTweener = FadeTip(m_DeactiveTip, true, m_fFadeTime);
            }
        }

        /// <summary>
        /// Fades from the current alpha, so an interrupted fade carries on without a jump.
        /// </summary>
        private Tweener FadeTip(CanvasGroup _group, bool _bIsFadeOut, float _duration)
        {
            float _fromValue = _group.alpha;
            if (_bIsFadeOut)
            {
                return DOVirtual.Float(_fromValue, 0f, _duration, value => _group.alpha = value);
            }

            return DOVirtual.Float(_fromValue, 1f, _duration, value => _group.alpha = value);
        }
        #endregion

        /// <summary>
        /// Hides the reel and subscribes to Spine and reel callbacks; the skeleton is initialised
        /// first if its state does not exist yet, so there is a state to attach to.
        /// </summary>
        private void Start()
        {
            m_ReelCtrl.gameObject.SetActive(false);
            if (m_AnimeCtrl.GetSpineAnime.state == null)
                m_AnimeCtrl.GetSpineAnime.Initialize(true);
            m_AnimeCtrl.GetSpineAnime.state.Event += SpineEvent;
            m_AnimeCtrl.GetSpineAnime.state.Start += SpineStartEvent;
            m_AnimeCtrl.SetCompleteEvent(SpineEndEvent);
            m_ReelCtrl.Event_ShowSpinNextSymbolEnd += OnSpinNextSymbolShowEnd;
            m_ReelCtrl.Event_SpinNextSymbolStopped += OnSpinNextSymbolStopped;
        }

        /// <summary>
        /// Undoes every subscription made in Start.
        /// </summary>
        void OnDestroy()
        {
            if (m_AnimeCtrl.GetSpineAnime.state == null)
                m_AnimeCtrl.GetSpineAnime.Initialize(true);
            m_AnimeCtrl.GetSpineAnime.state.Event -= SpineEvent;
            m_AnimeCtrl.GetSpineAnime.state.Start -= SpineStartEvent;
            m_AnimeCtrl.SetCompleteEvent(null);
            m_ReelCtrl.Event_ShowSpinNextSymbolEnd -= OnSpinNextSymbolShowEnd;
            m_ReelCtrl.Event_SpinNextSymbolStopped -= OnSpinNextSymbolStopped;
        }
    }
}
