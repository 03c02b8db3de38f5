using System;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// A rabbit token covering a reel symbol in the free game: it jumps in from the right, jumps
    /// to the next reel, jumps off the board, fades in or out, or just stands. Callbacks get the
    /// token's ID or the reel and symbol index it landed on.
    /// </summary>
    public class G79_RabbitSymbolAnimeCtrl : MonoBehaviour
    {
        [NonSerialized] public int ID;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private float m_fJumpTime = 0.4f;
        /// <summary>Distance to the left of the board where a token leaving it lands.</summary>
        [SerializeField] private float m_fJumpOutDistance = 200f;

        private void OnDisable()
        {
            transform.DOKill();
        }

        public void JumpIn(Vector3 TargetPos, int WheelIndex, int SymbolIndex, Action<int, int> OnLanded)
        {
            Jump(TargetPos, () => OnLanded?.Invoke(WheelIndex, SymbolIndex));
        }

        public void JumpNext(Vector3 TargetPos, int WheelIndex, int SymbolIndex, Action<int, int> OnLanded)
        {
            Jump(TargetPos, () => OnLanded?.Invoke(WheelIndex, SymbolIndex));
        }

        public void JumpOut(Action<int> OnFinished)
        {
            Jump(transform.localPosition + new Vector3(-m_fJumpOutDistance, 0f), () => OnFinished?.Invoke(ID));
        }

        public void FadeIn(int WheelIndex, int SymbolIndex, float FadeTime)
        {
            ShowStop();
            m_CanvasGroup.alpha = 0f;
            m_CanvasGroup.DOFade(1f, FadeTime);
        }

        public void FadeOut(float FadeTime, Action<int> OnFinished)
        {
            m_CanvasGroup.DOFade(0f, FadeTime).OnComplete(() => OnFinished?.Invoke(ID));
        }

        public void ShowStop()
        {
            m_CanvasGroup.alpha = 1f;
            m_Animator.Play("Stop", 0, 0f);
        }

        private void Jump(Vector3 TargetPos, TweenCallback OnLanded)
        {
            m_CanvasGroup.alpha = 1f;
            m_Animator.Play("Jump", 0, 0f);
            transform.DOLocalMove(TargetPos, m_fJumpTime).OnComplete(() =>
            {
                m_Animator.Play("Stop", 0, 0f);
                OnLanded();
            });
        }
    }
}
