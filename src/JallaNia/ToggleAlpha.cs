/*
 * Cross-fades two groups of Images with DOTween. When State is true, m_TargetFadeIn goes from From
 * to To and m_TargetFadeOut from To to From; when false, the groups swap. Each image first snaps
 * to its start alpha and then tweens over Duration. With the defaults From 1 and To 0, the FadeIn
 * group goes from opaque to transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JallaNia
{
    /*使用方法: 掛在唯有的節點上: 添加物件並指定目標*/
    /*A讓B變化 B讓A變化*/
    public class ToggleAlpha: MonoBehaviour
    {
        [SerializeField] Image[] m_TargetFadeIn;
        [SerializeField] Image[] m_TargetFadeOut;
        public bool State;
        public float From = 1;
        public float To;
        public float Duration = 1f;

        public void TriggerToggle()
        {
            // Flips State and applies the matching direction.
            TriggerToggle(!State);        
        }

        public void TriggerToggle(bool bTo)
        {
            State = bTo;
            if (bTo)
            { 
                FadeIn(m_TargetFadeIn);
                FadeOut(m_TargetFadeOut);
            }
            else
            { 
                FadeOut(m_TargetFadeIn); 
                FadeIn(m_TargetFadeOut);
            }
        }

        void FadeIn(Image[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null)
                {
                    // Empty slots are logged and skipped, so the other images still fade.
                    Debug.Log("TpggleAlpha: m_Target[" + i + "] = null", Debug.PrintLevel.all);
                    continue;
                }
                Color _TempColor = target[i].color;
                _TempColor.a = From;
                target[i].color = _TempColor;
                target[i].DOFade(To, Duration);
            }
        }

        void FadeOut(Image[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null)
                {
                    Debug.Log("TpggleAlpha: m_Target[" + i + "] = null", Debug.PrintLevel.all);
                    continue;
                }
                Color _TempColor =target[i].color;
                _TempColor.a = To;
                target[i].color = _TempColor;
                target[i].DOFade(From, Duration);
            }        
        }
    }
}
