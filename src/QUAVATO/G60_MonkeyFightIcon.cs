/*
 * Moves a monkey icon through one fight round, using an Animator for the attack pose and DOTween
 * for moving and stretching. Fight stores the target X and starts the "Fight" animation.
 * OnShowCudgel stretches the cudgel sprites toward that target and back, then raises
 * Event_MonkeyAttack. OnFightEnd stops the animator and slides the icon to the target, raising
 * Event_MonkeyFightFinished when it arrives. ShowMonkeyDown spins the icon and drops it out,
 * ShowMonkeyWin plays the win sound, and Reset returns the icon to its resting state. Tweens carry
 * constant string ids, which every instance of this component shares, so OnDestroy can kill them
 * by id.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G60_MonkeyFightIcon : MonoBehaviour
    {
        /// <summary>
        /// Raised from OnShowCudgel right after the cudgel tween is started, not when it finishes.
        /// </summary>
        public Action Event_MonkeyAttack;
        /// <summary>
        /// Raised when the post-fight slide in MoveMonkeyGoing completes.
        /// </summary>
        public Action Event_MonkeyFightFinished;
        [SerializeField] UISprite m_MonkeyNormalSprite;
        [SerializeField] Animator m_MokeyAnimator;
        [SerializeField] UISprite m_GoldenCudgelSprite;
        [SerializeField] UISprite m_GoldenCudgelLightSprite;

        [Header("Down Effect")]
        [SerializeField] UIMultiAtlasAnimation m_MagmaSpriteAni;

        /// <summary>
        /// Set by Fight and read later by OnFightEnd and OnShowCudgel, so Fight must run first in
        /// each round.
        /// </summary>
        float m_TargetX = default;
        /// <summary>
        /// Resting cudgel width captured in Init; every stretch starts from it and shrinks back to
        /// it.
        /// </summary>
        float m_OriginCudgelLength = default;

        /// <summary>
        /// Added to every target X so the icon stops 30 units short of it, e.g. target 500 puts the
        /// icon at 470.
        /// </summary>
        private const float c_MonkeyPosDisplacement = -30f;
        private const string c_MoveMonkeyTweenKey = "MoveMonkeyTweenKey";
        private const string c_RotateMonkeyTweenKey = "RotateMonkeyTweenKey";
        private const string c_ShowCudgelTweenKey = "ShowCudgelTweenKey";
        private const string c_DelayTweenKey = "MonkeyKingDelayTweenKey";

        void Awake()
        {
            Init();
        }

        void OnDestroy()
        {
            if (DOTween.IsTweening(c_MoveMonkeyTweenKey))
            {
                DOTween.Kill(c_MoveMonkeyTweenKey);
            }

            if (DOTween.IsTweening(c_ShowCudgelTweenKey))
            {
                DOTween.Kill(c_ShowCudgelTweenKey);
            }

            if (DOTween.IsTweening(c_DelayTweenKey))
            {
                DOTween.Kill(c_DelayTweenKey);
            }
        }

        public void Init()
        {
            // Must be read before any stretch changes the width; Awake calls Init so this holds
            // from the start.
            m_OriginCudgelLength = m_GoldenCudgelSprite.width;
            Reset();
        }

        public void Reset()
        {
            m_MokeyAnimator.enabled = false;
            transform.localPosition = new Vector3(0f, 0f);
            transform.localRotation = new Quaternion();
            // Restores the base sprite name, which also drops the "_Blur" suffix that
            // ShowMonkeyDown appends.
            m_MonkeyNormalSprite.spriteName = "FG_Symbol_001";
        }

        public void Fight(float TargetX)
        {
            m_TargetX = TargetX;
            m_MokeyAnimator.enabled = true;
            m_MokeyAnimator.Play("Fight", 0, 0f);

            PlayFightAudio();
        }

        public void SetMonkeyPos(float TargetX)
        {
            var monkeyTargetX = TargetX + c_MonkeyPosDisplacement;
            transform.localPosition = new Vector3(monkeyTargetX, 0f);
        }

        public void MoveMonkeyBack(float TargetX)
        {
            var monkeyTargetX = TargetX + c_MonkeyPosDisplacement;
            transform.DOLocalMoveX(monkeyTargetX, 0.3f).SetId(c_MoveMonkeyTweenKey);
        }

        public void MoveMonkey(float TargetX)
        {
            var monkeyTargetX = TargetX + c_MonkeyPosDisplacement;
            transform.DOLocalMoveX(monkeyTargetX, 0.3f).SetEase(Ease.OutCirc).SetId(c_MoveMonkeyTweenKey);
        }

        void MoveMonkeyGoing()
        {
            var monkeyTargetX = m_TargetX + c_MonkeyPosDisplacement;
            // Slide time is 0.3 s per 100 units still to travel, e.g. target 500 from x = 0: (470
            // − 0) × 0.003 = 1.41 s.
            var goPosTime = (monkeyTargetX - transform.localPosition.x) * 0.01f * 0.3f;
            var delayTime = 0.3f;

            transform.DOLocalMoveX(monkeyTargetX, goPosTime).SetDelay(delayTime).OnComplete(() =>
            {
                if (Event_MonkeyFightFinished != null)
                {
                    Event_MonkeyFightFinished();
                }
            }).SetEase(Ease.OutCirc).SetId(c_MoveMonkeyTweenKey);
        }

        public void ShowCudgelElongation()
        {
            // Reach is the current cudgel width plus the gap to the offset target, e.g. width 100,
            // target 500, x 0: 100 + 500 − 0 − 30 = 570.
            float distance = m_GoldenCudgelSprite.width + m_TargetX - transform.localPosition.x + c_MonkeyPosDisplacement;
            float duration = 0.0003f * distance;

            // Any computed duration under 400 s is replaced by 0.1 s; for 570 units, 0.171 s
            // becomes 0.1 s.
            if(duration < 400f)
            {
                duration = 0.1f;
            }

            Debug.Log("<color='#ffafc1'>ShowCudgelElongation() distance = " + distance + " | duration = " + duration + "</color>", Debug.PrintLevel.all);
         
            // Stretches out with InOutExpo, then shrinks back over 0.15 s; both tweens share an id
            // so OnDestroy kills either phase.
            DOVirtual.Float(m_OriginCudgelLength, distance, duration, OnCudgelChange).SetEase(Ease.InOutExpo).SetId(c_ShowCudgelTweenKey).OnComplete(
                () => 
                {
                    DOVirtual.Float(distance, m_OriginCudgelLength, 0.15f, OnCudgelChange).SetId(c_ShowCudgelTweenKey);
                });
        }

        public void ShowMonkeyDown(Action<float, bool> DropMagmaEvent)
        {
            PlayMonkeyLoseAudio();

            var delayTime = 1f;
            
            // Three 0.5 s full turns run at the same time as the 0.5 s drop, both after the same 1
            // s delay.
            transform.DOLocalRotate(new Vector3(0, 0, 360f), 0.5f, RotateMode.FastBeyond360).SetDelay(delayTime).SetLoops(3).SetId(c_RotateMonkeyTweenKey);
            // The drop targets a world-space Y taken from shared game data, unlike the local-space
            // X moves above.
            transform.DOMoveY(SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3.y, 0.5f).SetDelay(delayTime).OnStart(() =>
            {
                m_MonkeyNormalSprite.spriteName = m_MonkeyNormalSprite.spriteName + "_Blur";

            }).OnComplete(() =>
            {
                // Passes the icon's final local X with false to the caller.
                DropMagmaEvent(this.transform.localPosition.x, false);
            }).SetId(c_MoveMonkeyTweenKey);
        }

        public void ShowMonkeyWin(Action AudioFinishedEvent)
        {
            PlayMonkeyWinAudio(AudioFinishedEvent);
        }

        public void OnFightEnd()
        {
            m_MokeyAnimator.enabled = false;
            MoveMonkeyGoing();
        }

        public void OnShowCudgel()
        {
            ShowCudgelElongation();

            if (Event_MonkeyAttack != null)
            {
                Event_MonkeyAttack();
            }
        }

        void OnCudgelChange(float d)
        {
            // Both cudgel sprites get the same width, truncated to int, so they stay matched
            // during the tween.
            m_GoldenCudgelSprite.width = (int)d;
            m_GoldenCudgelLightSprite.width = (int)d;
        }

        private void PlayFightAudio()
        {
            SlotAudioManager.Instance.PlayOnce("monkey_fg_attack", null, true);
        }

        private void PlayMonkeyWinAudio(Action AudioFinishedEvent)
        {
            SlotAudioManager.Instance.PlayOnce("monkey_fg_win", AudioFinishedEvent, true);
        }

        private void PlayMonkeyLoseAudio()
        {
            SlotAudioManager.Instance.PlayOnce("monkey_fg_lose", null, true);
        }
    }
}
