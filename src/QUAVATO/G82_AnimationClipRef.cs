using UnityEngine;

namespace QUAVATO
{
    /// <summary>The animation clips whose lengths this game's shows wait on, set in the inspector.</summary>
    public class G82_AnimationClipRef : MonoBehaviour
    {
        public AnimationClip[] m_AnimationClips;
    }
}
