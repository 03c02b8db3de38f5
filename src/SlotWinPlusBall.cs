/*
 * Shows a win multiplier ball. SetPlusSprte picks a multiplier sprite and a VIP tier sprite and
 * clears the animator flags, and BallToMove later starts the animation for the stored multiplier.
 * If SetPlusSprte is not called first, m_fPlus keeps its default of 1 and BallToMove plays "is1".
 */
using UnityEngine;

public class SlotWinPlusBall : MonoBehaviour
{
    [SerializeField] NGUISpriteChange m_VIPSpriteChange = null;
    [SerializeField] NGUISpriteChange m_PlusSpriteChange = null;
    public Animator m_Animator;

    /// <summary>
    /// Multiplier from the last SetPlusSprte call, read by BallToMove.
    /// </summary>
    float m_fPlus = 1f;

    public void SetPlusSprte(float fPlus , int vip)
    {
        this.m_fPlus = fPlus;

        if( m_Animator != null )
        {
            // Both flags are cleared, so a reused ball does not keep its previous animation state.
            m_Animator.SetBool("is125", false);
            m_Animator.SetBool("is1", false);
        }

        // Six multipliers map to sprite indices 0 to 5: 1, 1.25, 1.5, 2, 2.5 and 4. For example,
        // 2.5 selects index 4. Any other value hides the multiplier sprite.
        if( BaseFunc.CompareFloat(fPlus, 1f, 2 ) == 0 )
        {
            m_PlusSpriteChange.ChangeSprite(0);
        }
        else if( BaseFunc.CompareFloat(fPlus, 1.25f, 2) == 0 )
        {
            m_PlusSpriteChange.ChangeSprite(1);
        }
        else if( BaseFunc.CompareFloat(fPlus, 1.5f, 2) == 0 )
        {
            m_PlusSpriteChange.ChangeSprite(2);
        }
        else if( BaseFunc.CompareFloat(fPlus, 2f, 2) == 0 )
        {
            m_PlusSpriteChange.ChangeSprite(3);
        }
        else if( BaseFunc.CompareFloat(fPlus, 2.5f, 2) == 0 )
        {
            m_PlusSpriteChange.ChangeSprite(4);
        }
        else if( BaseFunc.CompareFloat(fPlus, 4f, 2) == 0 )
        {
            m_PlusSpriteChange.ChangeSprite(5);
        }
        else 
        {
            m_PlusSpriteChange.gameObject.SetActive(false);
        }

        // VIP levels BRONZE through SVIP map to indices 0 to 5. Any other value hides the VIP
        // sprite.
        switch (vip)
        {
            case (int)Config.LEVEL_VIP.BRONZE:
                m_VIPSpriteChange.ChangeSprite(0);
                break;
            case (int)Config.LEVEL_VIP.SILVER:
                m_VIPSpriteChange.ChangeSprite(1);
                break;
            case (int)Config.LEVEL_VIP.GOLDEN:
                m_VIPSpriteChange.ChangeSprite(2);
                break;
            case (int)Config.LEVEL_VIP.PLATINUM:
                m_VIPSpriteChange.ChangeSprite(3);
                break;
            case (int)Config.LEVEL_VIP.DIAMOND:
                m_VIPSpriteChange.ChangeSprite(4);
                break;
            case (int)Config.LEVEL_VIP.SVIP:
                m_VIPSpriteChange.ChangeSprite(5);
                break;
            default:
                m_VIPSpriteChange.gameObject.SetActive(false);
                break;
        }
    }

    public void BallToMove()
    {
        if (m_Animator == null)
        {
            return;
        }

        // Only a multiplier stored as exactly 1.25f plays "is125". Every other value, including
        // 1.5 or 4, plays "is1".
        if( m_fPlus == 1.25f )
        {
            m_Animator.SetBool("is125", true);
        }
        else 
        {
            m_Animator.SetBool("is1", true);
        }
    }
}
