/*
 * Lets other code change the speed of one Animator. The Animator comes from the inspector, or else
 * from the same GameObject in Awake. With neither, calls do nothing.
 */
using UnityEngine;

public class FishLockPivot : MonoBehaviour
{
    private void Awake()
    {
        if (this.m_Animator == null)
        {
            this.m_Animator = base.GetComponent<Animator>();
        }
    }

    public void SetAnimationSpeed(float Speed)
    {
        if (this.m_Animator != null)
        {
            this.m_Animator.speed = Speed;
        }
    }

    [SerializeField]
    private Animator m_Animator;
}
