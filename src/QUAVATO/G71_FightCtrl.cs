/*
 * Stages a two-character fight. Init wires this controller to the round board and to every
 * character, and PrepareFight or RecoveryFight then picks the pair and moves them in. After that,
 * the round board calls, Fight and ExitFight drive the sequence. Callbacks from the board and the
 * characters advance m_FightState, which callers read through NowFightState, and each
 * stage-starting method first resets it to None. Round and hit sounds play alongside the
 * animations; the hit sound is delayed and is cancelled if this object is destroyed before it
 * fires.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G71_FightCtrl : MonoBehaviour
    {
        public Action<bool> Event_ResultAniShowStart;

        [SerializeField]
        private G71_RoundBoardCtrl m_RoundBoard;
        [SerializeField]
        private GameObject m_AttackEffect;
        [SerializeField]
        private G71_PkCharacterCtrl[] m_Characters;

        [Header("Position")]
        [SerializeField]
        private float m_CharactorY;
        [SerializeField]
        private Transform m_LeftStartSeat;
        [SerializeField]
        private Transform m_RightStartSeat;

        /// <summary>
        /// Both indices stay -1 until SetFightingCharacterID runs, so Fight and ExitFight need
        /// PrepareFight or RecoveryFight to have been called first.
        /// </summary>
        private int m_LeftIndex = -1;
        private int m_RightIndex = -1;
        /// <summary>
        /// Counts OnFightComplete callbacks for the current fight and is reset by Fight.
        /// </summary>
        private int m_CompleteTimes = 0;
        /// <summary>
        /// Tag on the delayed hit-sound call, so OnDestroy can kill it if it has not fired yet.
        /// </summary>
        private const string c_DelayToCallPlayAudioKey = "G71_DelayToCallPlayAudioKey";

        /// <summary>
        /// 使用於等待所有動畫播放完成用
        /// </summary>
        private FightState m_FightState = FightState.None;
        public FightState NowFightState { get { return m_FightState; } }

        private void OnDestroy()
        {
            m_RoundBoard.Event_RoundPlayFinish -= OnRoundShowFinished;

            for (int i = 0, imax = m_Characters.Length; i < imax; i++)
            {
                m_Characters[i].Event_EnterComeplete -= OnCharacterEnterFinished;
                m_Characters[i].Event_Attacking -= OnAttacking;
                m_Characters[i].Event_AttackEnd -= OnAttackEnd;
                m_Characters[i].Event_FightComeplete -= OnFightComplete;
                m_Characters[i].Event_ResultAniShowStart -= OnResultShowStart;
            }

            DOTween.Kill(c_DelayToCallPlayAudioKey);
        }


        /// <summary>
        /// Must run before the other methods, because the callbacks that advance the state arrive
        /// only after these subscriptions; OnDestroy removes the same handlers.
        /// </summary>
        public void Init()
        {
            m_AttackEffect.SetActive(false);
            m_RoundBoard.gameObject.SetActive(false);


            m_RoundBoard.Event_RoundPlayFinish += OnRoundShowFinished;
            for (int i = 0, imax = m_Characters.Length; i < imax; i++)
            {
                m_Characters[i].Event_EnterComeplete += OnCharacterEnterFinished;
                m_Characters[i].Event_Attacking += OnAttacking;
                m_Characters[i].Event_AttackEnd += OnAttackEnd;
                m_Characters[i].Event_FightComeplete += OnFightComplete;
                m_Characters[i].Event_ResultAniShowStart += OnResultShowStart;
            }
        }

        public void PrepareFight(int LeftID, int RightID)
        {
            m_FightState = FightState.None;
            SetFightingCharacterID(LeftID, RightID);
            // Both characters stand at the shared m_CharactorY height, with x taken from each
            // start seat. The second argument is true only for the left character.
            m_Characters[m_LeftIndex].EnterIn(new Vector3(m_LeftStartSeat.localPosition.x, m_CharactorY), true, false);
            m_Characters[m_RightIndex].EnterIn(new Vector3(m_RightStartSeat.localPosition.x, m_CharactorY), false, false);
        }

        public void RecoveryFight(int LeftID, int RightID)
        {
            m_FightState = FightState.None;
            SetFightingCharacterID(LeftID, RightID);
            // Same as PrepareFight, except that the third EnterIn argument is true.
            m_Characters[m_LeftIndex].EnterIn(new Vector3(m_LeftStartSeat.localPosition.x, m_CharactorY), true, true);
            m_Characters[m_RightIndex].EnterIn(new Vector3(m_RightStartSeat.localPosition.x, m_CharactorY), false, true);
        }

        public void PlayRoundApear(int RoundIndex)
        {
            m_FightState = FightState.None;
            m_RoundBoard.gameObject.SetActive(true);
            m_RoundBoard.ChangeRound(RoundIndex);
            m_RoundBoard.Appear();

            PlayRoundAudio();
        }

        public void PlayRoundDissapear()
        {
            m_RoundBoard.Dissapear();
        }

        public void Fight(bool IsLeftWin, bool IsNeedShowResult)
        {
            // The two results are always opposite: IsLeftWin true gives the left character Win and
            // the right one Lose.
            G71_PkCharacterCtrl.ResultStatus left = IsLeftWin ? G71_PkCharacterCtrl.ResultStatus.Win : G71_PkCharacterCtrl.ResultStatus.Lose;
            G71_PkCharacterCtrl.ResultStatus right = !IsLeftWin ? G71_PkCharacterCtrl.ResultStatus.Win : G71_PkCharacterCtrl.ResultStatus.Lose;

            // When no result should be shown, both sides get None whatever IsLeftWin is.
            if (IsNeedShowResult == false)
            {
                left = G71_PkCharacterCtrl.ResultStatus.None;
                right = G71_PkCharacterCtrl.ResultStatus.None;
            }

            // Reset before the characters start, so both of this fight's completions are counted,
            // including one raised during the Fight calls.
            m_CompleteTimes = 0;
            m_Characters[m_LeftIndex].Fight(m_RightIndex, left);
            m_Characters[m_RightIndex].Fight(m_LeftIndex, right);

            PlayHitAudio();
        }

        public void ExitFight()
        {
            m_Characters[m_LeftIndex].ExitOut();
            m_Characters[m_RightIndex].ExitOut();
        }


        private void SetFightingCharacterID(int LeftID, int RightID)
        {
            m_FightState = FightState.None;
            // The offset is chosen from LeftID and also applied to RightID. LeftID 12 and RightID
            // 15 give add 10 and indices 2 and 5, while LeftID 23 gives add 20 and index 3.
            int add = LeftID < 20 ? 10 : 20;
            m_LeftIndex = LeftID - add;
            m_RightIndex = RightID - add;
        }

        #region 動畫事件
        private void OnCharacterEnterFinished(bool IsLeftCharacter)
        {

        }

        private void OnRoundShowFinished()
        {
            m_FightState = FightState.RoundShowFinishd;
        }

        private void OnAttacking(bool IsLeftCharacter)
        {
            // Only the left character's attack shows the effect. Turning it off and then on
            // restarts the effect even while it is still active from a previous hit.
            if (IsLeftCharacter)
            {
                m_AttackEffect.SetActive(false);
                m_AttackEffect.SetActive(true);
            }
        }
        private void OnAttackEnd(bool IsLeftCharacter)
        {
            // Whichever character's attack ends first moves the state here; the second one sets
            // the same value.
            m_FightState = FightState.AfterAttackEnd;
        }

        private void OnResultShowStart(bool IsLeftCharacter)
        {
            if (Event_ResultAniShowStart != null)
            {
                Event_ResultAniShowStart(IsLeftCharacter);
            }
        }

        private void OnFightComplete(bool IsLeftCharacter)
        {
            m_CompleteTimes++;

            // Two callbacks mean both fighters have finished, and only then is
            // FightEndShowFinished reached.
            if (m_CompleteTimes >= 2)
            {
                m_FightState = FightState.FightEndShowFinished;
            }
        }
        #endregion

        #region 處理音效
        private void PlayRoundAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_fight_round");
        }

        private void PlayHitAudio()
        {
            // The hit sound plays 0.1 seconds after Fight starts the attack animations.
            DOVirtual.DelayedCall(0.1f, () =>
                {
                    SlotAudioManager.Instance.PlayOnce("71_fight_hit");
                }).SetId(c_DelayToCallPlayAudioKey);
        }

        #endregion



        /// <summary>
        /// Stages in the order they are reached during one round. Each stage-starting call restores
        /// None.
        /// </summary>
        public enum FightState
        {
            None,
            RoundShowFinishd,
            AfterAttackEnd,
            FightEndShowFinished,
        }
    }

}
