using UnityEngine;

public class FishBehavior : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Plays the death animation, then disables the collider so the fish can no longer be hit.
    /// </summary>
    void Kill ()
    {
        DeadAnimation();
        DisableCollider();
    }

    void DeadAnimation ()
    {
        Animator[] animator = transform.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animator.Length; i++) 
        {
            animator[i].SetBool("isKilled", true);
        }
    }

    void DisableCollider ()
    {
        // Throws if this object has no Collider2D.
        GetComponent<Collider2D>().enabled = false;
    }
}
