/*
 * Passes an Animator state's enter and exit callbacks on to two UnityEvents set in the inspector,
 * along with the animator, state info and layer index.
 */
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// Animator 状态机观察着
    /// </summary>
    public class StateMachineObserver : StateMachineBehaviour
    {
        public StateMachineUnityEvent StateEnterEvent;
        public StateMachineUnityEvent StateExitEvent;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Either event may be left unassigned; the null check skips it.
            if (StateEnterEvent != null)
            {
                StateEnterEvent.Invoke(animator, stateInfo, layerIndex);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (StateExitEvent != null)
            {
                StateExitEvent.Invoke(animator, stateInfo, layerIndex);
            }
        }
    }
}
