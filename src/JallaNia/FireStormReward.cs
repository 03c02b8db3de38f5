/*
 * Plays the Fire Storm result: a multiplier ball flies into place, the score text counts up to the
 * final total, then the end animation plays and Event_FinshReward fires. SetData decides the path.
 * With a ball it first shows total divided by multiplier and runs the ball sequence from WaitMove.
 * Without one it scrolls the text from 0 to the current _TempScore. Both paths then run
 * TrueCurrentPrize. Score tweens use this component as their id, so a new count can pause an older
 * one and OnDestroy can kill them.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class FireStormReward : MonoBehaviour
    {
        [SerializeField]
        private Text m_TotalMul;

        [SerializeField]
        private Text m_TotalMul_2;

        [SerializeField]
        private GameObject m_MultiplierBall;

        [SerializeField]
        private Text m_ScoreText;

        [SerializeField]
        private Animator m_BallAnimate;
        private double _TempScore;
        private bool b_IsMoveBall;
        private Vector3 v_GoalPos = Vector3.zero;
        private double m_ResultScore;
        private bool b_IsSelf;

        [SerializeField]
        private GameObject m_FireEffect;

        [SerializeField]
        private GameObject m_FireEffect_1;

        /// <summary>
        /// Raised with 0.5 right after the end trigger, on both branches of TrueCurrentPrize.
        /// </summary>
        public Action<float> Event_FinshReward;

        [SerializeField]
        private Animator m_Aimator;

        private void OnDestroy()
        {
            // Kills tweens whose id or target is this component, which includes the score count
            // tagged in ScrollingPrize.
            DOTween.Kill(this);
        }

        public void SetData(int Mul, Vector3 Pos, double Scroe,bool IsTop = false,bool IsSelf=false)
        {
            m_ResultScore = Scroe;
            b_IsSelf = IsSelf;
            if (m_MultiplierBall == null)
            {
                b_IsMoveBall = false;
                ScrollingPrize(_TempScore,2f, 0);
            }
            else
            {
                // Base amount shown before the ball lands; for example, total 3000 with Mul 5
                // gives 600, and a Mul of 0 gives infinity.
                _TempScore = Scroe/Mul;
                m_TotalMul_2.text = m_TotalMul.text = "X" + Mul.ToString();
                b_IsMoveBall = true;
                SetCurrentPrize(_TempScore);

                // The ball's placed local position is saved as its landing point before the ball
                // is moved to Pos.
                v_GoalPos = m_MultiplierBall.transform.localPosition;
                m_MultiplierBall.transform.position = new Vector3(Pos.x, Pos.y, 0);
            }
            WaitMove(IsTop);
        }

        private void WaitMove(bool IsTop)
        {
            if (b_IsMoveBall)
            {
                // The ball first hops 130 units down when IsTop and up otherwise.
                int direction = IsTop ?  -1:1;
                m_MultiplierBall.SetActive(true);
                Sequence sqc = DOTween.Sequence();
                // Timeline: a 1 second elastic hop, a 1 second pause, the move trigger, a 0.5
                // second flight to the landing point, a 0.3 second pause, then bon, the sound and
                // the count.
                sqc.Append(m_MultiplierBall.transform.DOLocalMoveY(m_MultiplierBall.transform.localPosition.y + (130 * direction), 1f).SetEase(Ease.OutElastic)).
                AppendInterval(1f).AppendCallback(() => {
                    m_BallAnimate.SetTrigger("move");
                }).Append(m_MultiplierBall.transform.DOLocalMove(v_GoalPos, .5f).SetEase(Ease.InQuint))
                .AppendInterval(0.3f)
                .AppendCallback(()=> {
                    m_BallAnimate.SetTrigger("bon");
                    if (b_IsSelf && AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlaySound("Firestorm_ball", false, 1);
                    }
                    StartCoroutine(TrueCurrentPrize());
                });
            }
            else
            {
                
                StartCoroutine(TrueCurrentPrize());
            }
        }

        private IEnumerator TrueCurrentPrize()
        {
            // For example, total 3000 and base 600 differ, so after 0.9 seconds the text counts
            // from 600 to 3000 over 0.9 seconds; equal values go straight to the pulse.
            if (m_ResultScore != _TempScore)
            {
                yield return new WaitForSeconds(0.9f);
                if (b_IsSelf && AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySound("28_whale_count_c", false, 1);
                }
                ScrollingPrize(m_ResultScore, 0.9f, _TempScore);
                yield return new WaitForSeconds(0.9f);
                // The text snaps to 1.6 scale and then eases back to 1.1, not to 1.
                m_ScoreText.transform.DOScale(1.6f, 0.01f).OnComplete(() => {
                    m_ScoreText.transform.DOScale(1.1f, 0.25f).SetEase(Ease.Linear);
                });
                yield return new WaitForSeconds(1.5f);
                m_Aimator.SetTrigger("end");

                if (Event_FinshReward != null)
                {
                    Event_FinshReward(0.5f);
                }
            }
            else
            {

                yield return new WaitForSeconds(0.18f);
                m_ScoreText.transform.DOScale(1.6f, 0.01f).OnComplete(() => {
                    m_ScoreText.transform.DOScale(1.1f, 0.25f).SetEase(Ease.Linear);
                });
                yield return new WaitForSeconds(1.5f);

                m_Aimator.SetTrigger("end");

                if (Event_FinshReward != null)
                {
                    Event_FinshReward(0.5f);
                }
            }
        }

        private void ScrollingPrize(double _val, float duration, double _ResultVal)
        {
            // Pausing an earlier count stops it from writing over the new one.
            if (DOTween.IsTweening(this))
                DOTween.Pause(this);

            // Here _ResultVal is the starting value and _val the target; the start is written at
            // once so the first frame already shows it.
            SetCurrentPrize(_ResultVal);

            DOTween.To(() => _ResultVal, SetCurrentPrize, _val, duration).SetId(this).OnComplete(() => {
                if (b_IsSelf && AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySound("30_whale_countend", false, 1);
                }
            });
        }

        private void SetCurrentPrize(double _prize)
        {
            // N0 rounds to a whole number with group separators; for example, 2999.6 shows as
            // 3,000 under an en-US culture.
            m_ScoreText.text = _prize.ToString("N0");
        }

        public void SetFireEffectScale( bool isSelf)
        {
            // Fire effects are shown at half scale for other players.
            if (isSelf)
            {
                m_FireEffect_1.transform.localScale = m_FireEffect.transform.localScale = Vector3.one;
            }
            else
            {
                m_FireEffect_1.transform.localScale = m_FireEffect.transform.localScale =  Vector3.one * 0.5f;
            }
        }
    }
}
