using DG.Tweening;
using UnityEngine;

/// <summary>
/// Colour effects of one fish sprite: a hit flash, half transparency, fading in and out.
/// </summary>
public class SpriteFlicker : MonoBehaviour
{
    [SerializeField] SpriteRenderer m_SpriteRenderer;
    /// <summary>Seconds of a fade.</summary>
    public float FadeTime = 0.5f;

    Color m_Color = Color.white;
    /// <summary>The colour a flash returns to (the transparency's colour while transparent).</summary>
    Color m_RestColor = Color.white;

    void Awake()
    {
        if (m_SpriteRenderer == null)
        {
            m_SpriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (m_SpriteRenderer != null)
        {
            m_Color = m_RestColor = m_SpriteRenderer.color;
        }
    }

    /// <summary>
    /// Flashes to colour and back loops times, time seconds each way; a running flash is
    /// finished first when isForce, else left to run.
    /// </summary>
    public void FlickColor(Color colour, float time = 0.12f, int loops = 4, bool isForce = false)
    {
        if (m_SpriteRenderer == null)
        {
            return;
        }
        if (DOTween.IsTweening(m_SpriteRenderer))
        {
            if (!isForce)
            {
                return;
            }
            m_SpriteRenderer.DOKill();
        }
        m_SpriteRenderer.DOColor(colour, time).SetLoops(loops, LoopType.Yoyo).OnComplete(() => m_SpriteRenderer.color = m_RestColor);
    }

    /// <summary>Half transparent on, or back to the sprite's own colour.</summary>
    public void Transparent(bool isTrue)
    {
        if (m_SpriteRenderer == null)
        {
            return;
        }
        Color colour = m_Color;
        if (isTrue)
        {
            colour.a = 0.5f;
        }
        m_SpriteRenderer.color = m_RestColor = colour;
    }

    /// <summary>Fades the sprite out after delay seconds (at once when immediately).</summary>
    public void FadeOut(float delay = 0f, bool immediately = false)
    {
        if (m_SpriteRenderer == null)
        {
            return;
        }
        if (immediately)
        {
            Dispear();
            return;
        }
        m_SpriteRenderer.DOFade(0f, FadeTime).SetDelay(delay);
    }

    public void FadeIn()
    {
        if (m_SpriteRenderer == null)
        {
            return;
        }
        Color colour = m_RestColor;
        colour.a = 0f;
        m_SpriteRenderer.color = colour;
        m_SpriteRenderer.DOFade(m_RestColor.a, FadeTime);
    }

    /// <summary>Gone at once.</summary>
    public void Dispear()
    {
        if (m_SpriteRenderer == null)
        {
            return;
        }
        m_SpriteRenderer.DOKill();
        Color colour = m_SpriteRenderer.color;
        colour.a = 0f;
        m_SpriteRenderer.color = colour;
    }

    /// <summary>Brings every running effect to its end.</summary>
    public void DoTweenOnComplete()
    {
        if (m_SpriteRenderer != null)
        {
            m_SpriteRenderer.DOComplete();
        }
    }
}
