/*
 * Sets this RectTransform's pivot to match the Image sprite's own pivot, then resizes the image to
 * the sprite's native size. Reset runs it when the component is added or reset in the editor, and
 * ImageCorrect can be called at any time. It needs an Image with a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class iG_UImageCorrect : MonoBehaviour
{
    [HideInInspector]
    public RectTransform m_RectTransform;/// m_RectTransform.sizeDelta:寬高

    [HideInInspector]
    public Image m_Image;/// m_Image.rectTransform.rect:寬高

    private Vector2 V2;

    void Awake()
    {
        m_RectTransform = GetComponent<RectTransform>();

        m_Image = GetComponent<Image>();

        if(m_RectTransform == null || m_Image == null)
        {
            Debug.LogError("GameObject has no RectTransform or Image.");

            return;
        }
    }

    void Reset()
    {
        ImageCorrect();
    }

    public void ImageCorrect()
    {
        if(m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        if(m_Image == null)
        {
            m_Image = GetComponent<Image>();
        }

        // The sprite's pivot in pixels is divided by its rect size to get the 0-to-1 pivot.
        // Example: a 200×100 sprite with pivot (50,100) gives (0.25,1).
        V2.x = m_Image.sprite.pivot.x / m_Image.sprite.rect.width;
        V2.y = m_Image.sprite.pivot.y / m_Image.sprite.rect.height;
        m_RectTransform.pivot = V2;

        // The pivot is set before the resize, so the native-size change grows around the sprite's
        // own pivot point.
        m_Image.SetNativeSize();
    }

    void OnDestroy()
    {
        m_RectTransform = null;

        m_Image = null;
    }
}
