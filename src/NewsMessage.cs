/*
 * Sets up a news popup. On Start it plays the open sound, orders panel depths, shows the backdrop,
 * and scales itself by 1.12 under a UIRoot with a manual height of 720. SetStyle resizes the
 * background, frame and clip area for the product-info style and leaves other styles as laid out.
 */
using UnityEngine;

public class NewsMessage : PopUpMessageBase
{
    public delegate void GetSignPrompt();
    public static GetSignPrompt OnGetSignPrompt;

    public GameObject m_Buttom;
    public UISprite m_Bg;
    public UISprite m_Frame;
    public UISprite m_NoiseBg;
    public UIPanel m_ClipPanel;

    private void Start()
    {
        StartSound();
        SortPanelDepth();
        ShowBlackScreenBlock(true);

        GameObject root = NGUITools.GetRoot(gameObject);
        if (root != null)
        {
            UIRoot ui = root.GetComponent<UIRoot>();
            if (ui != null && ui.manualHeight == 720)
            {
                transform.localScale = new Vector3(1.12f, 1.12f, 1.12f);
            }
        }
    }

    public void ClickXButton()
    {
        base.ClickXButton(null);
    }

    private void OnDisable()
    {
    }

    public void SetStyle(NewsWeb.NEWS_WEB_STYLE style)
    {
        if (style == NewsWeb.NEWS_WEB_STYLE.PRODUCT_INFO)
        {
            m_Buttom.transform.localPosition = new Vector3(389f, 355f);

            m_Bg.width = 742;
            m_Bg.height = 667;

            m_Frame.width = 754;
            m_Frame.height = 678;

            m_NoiseBg.width = 742;
            m_NoiseBg.height = 667;

            m_ClipPanel.baseClipRegion = new Vector4(0, 0, 444.666656f, 371f);
            // Halves the x softness and divides y by 1.5, e.g. (20, 30) becomes (10, 20). Calling
            // SetStyle twice reduces the softness again.
            m_ClipPanel.clipSoftness = new Vector2(m_ClipPanel.clipSoftness.x / 2, m_ClipPanel.clipSoftness.y / 1.5f);
        }
    }
}
