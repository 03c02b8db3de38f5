/*
 * Returns the serialized clip whose array index equals the G78_AnimationClipName value, so the
 * enum order must match the array order.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace QUAVATO
{
    public class G78_AnimationClipRef : MonoBehaviour
    {
        [SerializeField] AnimationClip[] m_AnimaClipAry;

        public AnimationClip GetAnimationClip(G78_AnimationClipName _AnimationClipName)
        {
            return m_AnimaClipAry[(int)_AnimationClipName];
        }
    }
}
