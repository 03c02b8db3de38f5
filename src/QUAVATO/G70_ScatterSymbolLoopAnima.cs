/*
 * Moves a scatter symbol's Animator from a finished Appear state into its loop by setting IsLoop.
 * Calls while the object is inactive, or before Appear reaches normalizedTime 1 on layer 0, do
 * nothing.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G70_ScatterSymbolLoopAnima : MonoBehaviour
    {

        [SerializeField]
        Animator m_Animator;

        public void PlayScatterLoopAnima()
        {
            if (this.gameObject.activeSelf == false)
                return;

            if(m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Appear"))
            {
                if(m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    m_Animator.SetTrigger("IsLoop");
                }
            }
            
        }
    }
}
