using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// A scatter's animation prefab: PlayScatterLoopAnima replays its loop clip from the start,
    /// so all scatters on the board loop in step.
    /// </summary>
    public class G74_ScatterSymbolLoopAnima : MonoBehaviour
    {
        [SerializeField] private Animator m_Animator;
        [SerializeField] private string m_LoopStateName = "Loop";

        public void PlayScatterLoopAnima()
        {
            m_Animator.Play(m_LoopStateName, 0, 0f);
        }
    }
}
