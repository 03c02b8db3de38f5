/*
 * Fades or snaps a set of canvas groups between alpha 0 and 1, and restarts a looping Spine lamp
 * animation when shown. Fade tweens last 0.5 s and share one tween id, so OnDestroy can kill them
 * all. They report completion only through the tween on the first canvas group. The immediate
 * variants call the callback synchronously.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

namespace QUAVATO
{
    public class G84_SceneryItem : MonoBehaviour
    {
        private const string c_TweenKey = "G84_TweenSceneryKey";

        [SerializeField]
        private CanvasGroup[] m_CanvasGroupAry;

        [SerializeField]
        private SkeletonAnimation m_LampSpine;
        [SerializeField]
        private string m_LampSpineAnimKey = string.Empty;


        private void OnDestroy()
        {
            // Kills every tween tagged with the shared id, including ones started by other
            // instances, so no OnComplete runs on a destroyed object.
            DOTween.Kill(c_TweenKey);
        }

        public void ShowImmediately(Action OnFinished)
        {
            for (int i = 0; i < m_CanvasGroupAry.Length; i++)
            {
                m_CanvasGroupAry[i].alpha = 1.0f;
            }

            SetSpineAnimImmediately();

            if (OnFinished != null)
            {
                OnFinished();
            }
        }

        public void HideImmediately(Action OnFinished)
        {
            for (int i = 0; i < m_CanvasGroupAry.Length; i++)
            {
                m_CanvasGroupAry[i].alpha = 0.0f;
            }

            if (OnFinished != null)
            {
                OnFinished();
            }
        }

        public void ShowWithFadeIn(Action OnFinished)
        {
            for (int i = 0; i < m_CanvasGroupAry.Length; i++)
            {
                // Only the first group's tween carries the callback; all groups use the same
                // duration, so it marks the end of the whole fade. With an empty array the
                // callback is not called.
                if (i == 0 && OnFinished != null)
                {
                    m_CanvasGroupAry[i].DOFade(1.0f, 0.5f).
                        SetId(c_TweenKey).OnComplete(() =>
                        {
                            OnFinished();
                        });
                }
                else
                {
                    m_CanvasGroupAry[i].DOFade(1.0f, 0.5f).SetId(c_TweenKey);
                }
            }

            SetSpineAnimSlowly();
        }

        public void HideWithFadeOut(Action OnFinished)
        {
            for (int i = 0; i < m_CanvasGroupAry.Length; i++)
            {
                if (i == 0 && OnFinished != null)
                {
                    m_CanvasGroupAry[i].DOFade(0.0f, 0.5f).SetId(c_TweenKey).OnComplete(() => 
                    {
                        OnFinished();
                    });
                }
                else
                {
                    m_CanvasGroupAry[i].DOFade(0.0f, 0.5f).SetId(c_TweenKey);
                }
            }
        }

        private void SetSpineAnimImmediately()
        {
            m_LampSpine.state.SetAnimation(0, m_LampSpineAnimKey, true);
            // Advancing the skeleton by zero time applies the new animation's pose right away
            // instead of waiting for the next frame's update.
            m_LampSpine.Update(0.0f);
        }

        private void SetSpineAnimSlowly()
        {
            m_LampSpine.state.SetAnimation(0, m_LampSpineAnimKey, true);
        }
    }
}
