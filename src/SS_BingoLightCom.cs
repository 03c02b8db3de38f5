/*
 * Switches a light's SpriteRenderer among normal, highlighted and disabled sprites. The renderer
 * is fetched in Start, so ChangeSpriteState needs Start to have run first.
 */
using UnityEngine;

public class SS_BingoLightCom : MonoBehaviour
{
    [SerializeField]
    private Sprite HighlightedSprite;
    [SerializeField]
    private Sprite DisabledSprite;
    [SerializeField]
    private Sprite NormalSprite;

    private SpriteRenderer m_SPlight;

    private void Start()
    {
        if (m_SPlight == null)
        {
            m_SPlight = GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Only replaces the stored sprites; the displayed sprite changes on the next ChangeSpriteState
    /// call.
    /// </summary>
    public void SetSprite(Sprite NormalSprite, Sprite HighlightedSprite, Sprite DisabledSprite)
    {
        this.NormalSprite = NormalSprite;
        this.HighlightedSprite = HighlightedSprite;
        this.DisabledSprite = DisabledSprite;
    }

    /// <summary>
    /// A State value outside the three named members leaves the sprite unchanged.
    /// </summary>
    public void ChangeSpriteState(State state)
    {
        switch (state)
        {
            case State.Normal:
                m_SPlight.sprite = NormalSprite;
                break;
            case State.Highlighted:
                m_SPlight.sprite = HighlightedSprite;
                break;
            case State.Disabled:
                m_SPlight.sprite = DisabledSprite;
                break;
        }
    }

    public enum State
    {
        Normal = 0,
        Highlighted = 1,
        Disabled = 3,
    }
}
