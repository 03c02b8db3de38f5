/*
 * Runs one character's side of a pk fight as a chain of Spine animations. EnterIn places, faces
 * and subscribes the character. Fight stores the target index and result, then starts
 * Attack_start; after that, each animation that completes in OnCharacterFightAllAniComplete picks
 * the next step: tween to the target point, end the attack, walk back, then show Win or Lose. The
 * fields m_IsFlip, m_OriginPos, m_FightTargetIndex and m_ResultStatus carry the fight between
 * these steps, and every public event reports m_IsFlip. EnterIn must come before Fight, because
 * only EnterIn attaches the Spine handlers and Hide removes them.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;
using Event = Spine.Event;

namespace QUAVATO
{
    // pk牌, 切角色
    public class G71_PkCharacterCtrl : MonoBehaviour
    {
        /// <summary>
        /// Each of these events passes m_IsFlip, so a shared listener can tell which side's
        /// character raised it.
        /// </summary>
        public Action<bool> Event_EnterComeplete;
        public Action<bool> Event_Attacking;
        public Action<bool> Event_AttackEnd;
        public Action<bool> Event_FightComeplete;
        public Action<bool> Event_ResultAniShowStart;

        [SerializeField] private GameObject            m_Target;
        [SerializeField] private Animator              m_Animator;
        [SerializeField] private SkeletonAnimation     m_CharacterSpine;
        /// <summary>
        /// Holds the local points the character tweens toward, indexed by m_FightTargetIndex in
        /// AttackAndMove.
        /// </summary>
        [SerializeField] private Transform[]           m_FightCharacterPointAry;

        private bool                   m_IsFlip;
        /// <summary>
        /// Stays -1 until Fight sets it; AttackAndMove indexes the point array with it, so Fight
        /// must run before Attack_start completes.
        /// </summary>
        private int                    m_FightTargetIndex = -1;
        private ResultStatus           m_ResultStatus;
        /// <summary>
        /// Set in EnterIn; MoveBackToOrigin tweens only its x component back.
        /// </summary>
        private Vector3                m_OriginPos;
        private const string           c_TweenMoveXKey = "G71TweenCharacterXKey_";

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            m_CharacterSpine.state.Complete -= OnCharacterFightAllAniComplete;
            m_CharacterSpine.state.Event    -= OnCharacterHitEvent;

            // Uses the same tween id that MoveX sets, so an unfinished move is stopped along with
            // the object.
            DOTween.Kill($"{c_TweenMoveXKey}{gameObject.name}");
        }

        public void Init()
        {
            // Initialize builds the Spine state when none exists yet, because the lines below
            // dereference state.
            if (m_CharacterSpine.state == null) {
                m_CharacterSpine.Initialize(true);
            }

            m_CharacterSpine.state.SetAnimation(0, "Stay", true);

            // Plays the Out animator state, so the character starts off stage until EnterIn.
            ExitOut();
        }

        private void Hide()
        {
            // Moves the character far off rather than deactivating it, and drops the Spine
            // handlers so no fight step runs while hidden.
            m_Target.transform.localPosition = new Vector3(10000, 0, 0);

            m_CharacterSpine.state.Complete -= OnCharacterFightAllAniComplete;
            m_CharacterSpine.state.Event    -= OnCharacterHitEvent;
        }

        public void EnterIn(Vector3 LocalPos, bool IsFlip, bool IsRecovery)
        {
            m_OriginPos                 = LocalPos;
            m_Target.transform.localPosition = LocalPos;

            m_IsFlip = IsFlip;
            // Mirrors the character with a negative x scale; AttackAndMove negates the target x to
            // match.
            if (m_IsFlip) {
                m_Target.transform.localScale = new Vector3(-1, 1, 1);
            } else {
                m_Target.transform.localScale = new Vector3(1, 1, 1);
            }

            if (IsRecovery) {
                m_Animator.Play("Recovery", 0, 0);
            } else {
                m_Animator.Play("In", 0, 0);
            }

            // Removes each handler before adding it, so repeated EnterIn calls leave one
            // subscription per handler from this class.
            m_CharacterSpine.state.Complete -= OnCharacterFightAllAniComplete;
            m_CharacterSpine.state.Complete += OnCharacterFightAllAniComplete;

            m_CharacterSpine.state.Event -= OnCharacterHitEvent;
            m_CharacterSpine.state.Event += OnCharacterHitEvent;

            m_CharacterSpine.state.SetAnimation(0, "Stay", true);
            // A zero-time update makes the Stay entry current right away.
            m_CharacterSpine.state.Update(0);

            // Resets the result so a previous fight's result does not carry over; Fight overwrites
            // it.
            m_ResultStatus = ResultStatus.None;
        }

        public void ExitOut()
        {
            m_Animator.Play("Out", 0, 0);
        }

        public void Fight(int FightTargetIndex, ResultStatus FightResult)
        {
            m_ResultStatus      = FightResult;
            m_FightTargetIndex = FightTargetIndex;

            // Starts the chain; the result stored here decides the branch taken after Attack_end.
            m_CharacterSpine.state.SetAnimation(0, "Attack_start", false);
            m_CharacterSpine.Update(0);
        }

        // 播放攻擊並移動到對方角色位置
        private void AttackAndMove()
        {
            m_CharacterSpine.state.SetAnimation(0, "Attack", false);
            m_CharacterSpine.Update(0);
            // The point array is read for the unflipped side, so a flipped character uses the
            // mirrored x; for example, 300 becomes -300.
            float posX = m_FightCharacterPointAry[m_FightTargetIndex].localPosition.x;
            if (m_IsFlip) {
                posX *= -1;
            }

            // The tween lasts as long as the Attack animation (AnimationEnd, in seconds), so
            // arrival lines up with the end of the clip.
            float aniTime = m_CharacterSpine.state.GetCurrent(0).AnimationEnd;
            MoveX(posX, aniTime);
        }

        private void AttackCollide()
        {
            if (Event_Attacking != null) {
                Event_Attacking.Invoke(m_IsFlip);
            }
        }

        private void AttackEnd()
        {
            m_CharacterSpine.state.SetAnimation(0, "Attack_end", false);
            m_CharacterSpine.Update(0);
        }

        private void AfterAttack()
        {
            // None and Win walk back to the origin; Lose plays its result where the character
            // stands and never returns.
            if (m_ResultStatus== ResultStatus.None ||
                m_ResultStatus== ResultStatus.Win) {
                var aniObj = m_CharacterSpine.state.Data.SkeletonData.FindAnimation("Re_start");
                if (aniObj != null) {
                    m_CharacterSpine.state.SetAnimation(0, aniObj, false);
                    m_CharacterSpine.Update(0);
                } else {
                    // 找不到動畫就直接移回原位
                    MoveBackToOrigin();
                }
            } else if (m_ResultStatus== ResultStatus.Lose) {
                m_CharacterSpine.state.SetAnimation(0, "Lose", false);
                if (Event_ResultAniShowStart != null) {
                    Event_ResultAniShowStart.Invoke(m_IsFlip);
                }
            }

            // Raised on every branch, after the next animation has been set.
            if (Event_AttackEnd != null) {
                Event_AttackEnd.Invoke(m_IsFlip);
            }
        }

        private void MoveBackToOrigin()
        {
            m_CharacterSpine.state.SetAnimation(0, "Re", false);
            m_CharacterSpine.Update(0);

            // The return tween lasts as long as the Re animation.
            float aniTime = m_CharacterSpine.state.GetCurrent(0).AnimationEnd;
            MoveX(m_OriginPos.x, aniTime);
        }

        private void AfterBackToOrigin()
        {
            var aniObj = m_CharacterSpine.state.Data.SkeletonData.FindAnimation("Re_end");
            if (aniObj != null) {
                m_CharacterSpine.state.SetAnimation(0, aniObj, false);
                m_CharacterSpine.Update(0);
            } else {
                // 找不到動畫就直接結束
                AfterBackEnd();
            }

        }

        private void AfterBackEnd()
        {
            // Only Win can reach ShowResult here, because Lose never enters the return path; None
            // ends at once and goes back to Stay.
            if (m_ResultStatus== ResultStatus.None) {
                ThisFightFinished();
            } else {
                ShowResult();
            }
        }

        private void ShowResult()
        {
            if (m_ResultStatus== ResultStatus.Win) {
                m_CharacterSpine.state.SetAnimation(0, "Win", false);
                if (Event_ResultAniShowStart != null) {
                    Event_ResultAniShowStart.Invoke(m_IsFlip);
                }
            }
        }

        private void ThisFightFinished()
        {
            // Win and Lose keep their non-looping result animation; only None goes back to the
            // looping Stay.
            if (m_ResultStatus== ResultStatus.None) {
                m_CharacterSpine.state.SetAnimation(0, "Stay", true);
            }

            if (Event_FightComeplete != null) {
                Event_FightComeplete.Invoke(m_IsFlip);
            }
        }

        private void MoveX(float PosX, float MoveTime, float DelayTime = 0)
        {
            m_Target.transform.DOLocalMoveX(PosX, MoveTime).SetDelay(DelayTime)
                .SetId($"{c_TweenMoveXKey}{gameObject.name}");
        }

        /// <summary>
        /// Public hook that forwards to Event_EnterComeplete; it does nothing else.
        /// </summary>
        public void OnEnterComplete()
        {
            if (Event_EnterComeplete != null) {
                Event_EnterComeplete.Invoke(m_IsFlip);
            }
        }

        /// <summary>
        /// Clearing every track before Hide stops any fight animation that is still running.
        /// </summary>
        public void OnExitComplete()
        {
            m_CharacterSpine.state.ClearTracks();
            Hide();
        }

        private void OnCharacterHitEvent(TrackEntry Entry, Event e)
        {
            // Only the Spine event named attack counts as the hit; all other events are ignored.
            if (e.Data.Name != "attack") {
                return;
            }

            AttackCollide();
        }

        private void OnCharacterFightAllAniComplete(TrackEntry Entry)
        {
            // The animation that just completed selects the next step: Attack_start, Attack,
            // Attack_end, optional Re_start, Re, optional Re_end, then the result. Stay and any
            // other name fall through.
            if (Entry.Animation.Name == "Attack_start") {
                AttackAndMove();
            } else if (Entry.Animation.Name == "Attack") {
                AttackEnd();
            } else if (Entry.Animation.Name == "Attack_end") {
                AfterAttack();
            } else if (Entry.Animation.Name == "Re_start") {
                MoveBackToOrigin();
            } else if (Entry.Animation.Name == "Re") {
                AfterBackToOrigin();
            } else if (Entry.Animation.Name == "Re_end") {
                AfterBackEnd();
            } else if (Entry.Animation.Name == "Win" || Entry.Animation.Name == "Lose") {
                ThisFightFinished();
            }
        }

        /// <summary>
        /// None shows no result; the character only returns and idles.
        /// </summary>
        public enum ResultStatus
        {
            None,       // 什麼都不接
            Win,        // 贏
            Lose        // 輸
        }
    }
}
