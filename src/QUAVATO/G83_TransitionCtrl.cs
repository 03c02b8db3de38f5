/*
 * Cross-fades CanvasGroups for the special game over m_fFadeTime seconds: one stage's board by its
 * StageType index, or the select group out and the spin group in together. Every fade goes through
 * Fade, which activates a group before fading it in and deactivates it only when a fade-out
 * completes. Every tween is tagged with c_TweenKey so OnDestroy can kill them all.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Fades of the special game: each stage's wheel board in and out, and the pick screen over
    /// to the spinning wheels.
    /// </summary>
    public class G83_TransitionCtrl : MonoBehaviour
    {
        public static G83_TransitionCtrl Instance = null;

        /// <summary>Wheel boards, indexed by G83_SG_SelectPartCtrl.StageType.</summary>
        [SerializeField] private CanvasGroup[] m_StageBoards;
        [SerializeField] private CanvasGroup m_SelectGroup;
        [SerializeField] private CanvasGroup m_SpinGroup;
        [SerializeField] private float m_fFadeTime = 0.5f;

        private const string c_TweenKey = "G83TransitionTween";

        private void Awake()
        {
            // The first instance to wake becomes Instance and later ones leave it as it is;
            // OnDestroy clears it only if it still points here.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void FadeInBoard(G83_SG_SelectPartCtrl.StageType Type)
        {
            Fade(m_StageBoards[(int)Type], true);
        }

        public void FadeOutBoard(G83_SG_SelectPartCtrl.StageType Type)
        {
            Fade(m_StageBoards[(int)Type], false);
        }

        public void FadeSelectToSpin()
        {
            Fade(m_SelectGroup, false);
            Fade(m_SpinGroup, true);
        }

        private void Fade(CanvasGroup Group, bool IsIn)
        {
            if (IsIn)
            {
                Group.gameObject.SetActive(true);
            }
            // The tween starts from the group's current alpha, which is not reset here.
            Group.DOFade(IsIn ? 1f : 0f, m_fFadeTime).SetId(c_TweenKey).OnComplete(() =>
            {
                if (!IsIn)
                {
                    Group.gameObject.SetActive(false);
                }
            });
        }
    }
}
