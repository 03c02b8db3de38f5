/*
 * Keeps the lobby's two-layer jackpot panel in step with the shared JackpotNumberCount controller.
 * Start hides the root, fetches the controller and the layer-A warning threshold, then starts
 * RepeatUpdate. Every two end-of-frame waits, that loop reads both layer amounts and shows the
 * panel only while both are positive. It writes them as grouped whole numbers, toggles the light
 * effect once layer A passes the threshold, and re-skins the upper layer from the controller's
 * colour string. If Start finds no controller, the component disables itself and the loop never
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 機台列表下半部，雙 JP 處理物件
/// </summary>
public class HRLobbyDoubleJackpot : MonoBehaviour
{

    [SerializeField]
    UILabel m_LayerAJackpotLabel;   //!< 外層獎池顯示數值.. 

    [SerializeField]
    UILabel m_LayerBJackpotLabel;   //!< 內層獎池顯示數值.. 

    [SerializeField]
    Transform m_LightEffect;        //!< 外層獎池達到指定數值  會觸發的特效.. 

    /// <summary>
    /// Parent object toggled by SetUIActive; it is hidden first in Start so the panel stays
    /// invisible until both layer amounts are seen to be positive.
    /// </summary>
    [SerializeField]
    Transform m_Root;

    /// <summary>
    /// Set once in Start from the shared JackpotNumberCount reference; RepeatUpdate reads every
    /// amount, threshold and skin string through it.
    /// </summary>
    private JackpotNumberCount m_Ctrl;
    private Coroutine m_UpdateCor;

    /// <summary>
    /// 右上角 龍物件
    /// </summary>
    [SerializeField]
    Transform[] m_DragonDecoAry;

    [SerializeField]
    UISprite m_LayerABg;
    [SerializeField]
    UISprite[] m_LayerABgAry;
    [SerializeField]
    UISprite[] m_LayerBBgAry;

    [SerializeField]
    UISprite[] m_LightSpriteAry;

    [SerializeField]
    UITexture[] m_GlowDotTextureAry;

    /// <summary>
    /// Read by index 0 and 1 in ChangeMainJackpotToLayer, so it needs at least two entries: the
    /// left piece first, then the right.
    /// </summary>
    [SerializeField]
    UISprite[] m_NextOnSpriteAry;

    [SerializeField]
    Material m_GlowDotSkinAMaterial;

    [SerializeField]
    Material m_GlowDotSkinBMaterial;

    /// <summary>
    /// 外層次獎池警戒值.
    /// </summary>
    private double m_dSecondaryThreshold = -1.0;

    /// <summary>
    /// 外層皮膚
    /// </summary>
    private Skin m_LayerASkin = Skin.RED;

    /// <summary>
    /// 外層獎池 換背景圖案
    /// </summary>
    private bool m_isFirstTimeCheckSkin = true;

    [SerializeField]
    Color m_LightSkinAColor = Color.white;
    [SerializeField]
    Color m_LightSkinBColor = Color.white;
    [SerializeField]
    Color m_GlowDotSkinAColor = Color.white;
    [SerializeField]
    Color m_GlowDotSkinBColor = Color.white;

    /// <summary>
    /// 皮膚種類
    /// </summary>
    private enum Skin
    {
        BLUE,   //!<    最高的主顏色為藍色.. 背景圖案
        RED,    //!<    最高主顏色為紅色.. 背景圖案
    }

    /// <summary>
    /// unity engine hook start event. 
    /// </summary>
    void Start()
    {

        SetUIActive(false);

        m_Ctrl = JackpotNumberCount.MonoRef;
        // With no controller nothing can be read, so the component disables itself and the panel
        // stays hidden from the SetUIActive(false) above.
        if (m_Ctrl == null)
        {
            this.enabled = false;
            return;
        }

        // The field stays at -1 unless a value is returned here; the effect test needs a positive
        // threshold, so zero or a negative value keeps the light effect off.
        m_dSecondaryThreshold = m_Ctrl.GetTopbarSecondaryThreshold(JackpotType.HRC_LAYER_A);

        // Stops any loop started earlier before storing the new handle, so only one RepeatUpdate
        // writes to the labels.
        if (m_UpdateCor != null)
        {
            StopCoroutine(m_UpdateCor);
        }
        m_UpdateCor = StartCoroutine(RepeatUpdate());
    }

    /// <summary>
    /// 定時更新畫面顯示的數值
    /// </summary>
    /// <returns>Coroutine.</returns>
    IEnumerator RepeatUpdate()
    {
        // One wait object is reused on every pass rather than allocated each frame.
        WaitForEndOfFrame _Wait = new WaitForEndOfFrame();

        // Keys are "HRC_" followed by the enum member name, the form in which GetTopbarCoin is
        // queried here.
        string _LayerA = "HRC_" + JackpotType.HRC_LAYER_A.ToString();
        string _LayerB = "HRC_" + JackpotType.HRC_LAYER_B.ToString();
        while (true)
        {
            // Two end-of-frame waits per pass, so the values refresh about every second frame.
            yield return _Wait;
            yield return _Wait;

            double _dALayerCoin = m_Ctrl.GetTopbarCoin(_LayerA);
            double _dBLayerCoin = m_Ctrl.GetTopbarCoin(_LayerB);
            // The panel shows only while both layers are above zero; if either is zero or negative
            // it hides, but labels, effect and skin are still updated behind it.
            SetUIActive(_dALayerCoin > 0 && _dBLayerCoin > 0);
            UpdateLayerAJackpotLabel(_dALayerCoin);
            UpdateLayerBJackpotLabel(_dBLayerCoin);

            // Example: with a threshold of 5000, layer A at 5000 keeps the effect off and 5001
            // turns it on.
            bool _isSecondaryEffectActive = m_dSecondaryThreshold > 0 && (_dALayerCoin > m_dSecondaryThreshold);
            SetSecondaryEffectActive(_isSecondaryEffectActive);

            // 上層獎池顯示的 換色動作..
            ChangeMainJackpotToLayer(ParserColorToSkin(m_Ctrl.GetTopbarJpSkin(JackpotType.HRC_LAYER_A)));
        }
    }

    /// <summary>
    /// 現實或隱藏 這個物件的 Transform.
    /// </summary>
    /// <param name="_isActive">代入值.true=顯示, false=隱藏.</param>
    void SetUIActive(bool _isActive)
    {
        if (m_Root.gameObject.activeInHierarchy != _isActive)
        {
            m_Root.gameObject.SetActive(_isActive);
        }
    }

    /// <summary>
    /// 顯示最外層獎池的數值
    /// 並且 顯示時 附帶加了千分位符號
    /// </summary>
    /// <param name="_dValue">獎池數字.</param>
    void UpdateLayerAJackpotLabel(double _dValue)
    {
        // "N0" groups thousands and rounds to no decimals using the current culture, e.g.
        // 1234567.6 shows as 1,234,568 where commas are the group separator.
        m_LayerAJackpotLabel.text = _dValue.ToString("N0");
    }

    /// <summary>
    /// 顯示內層獎池的數值
    /// 並且 顯示時 附帶加了千分位符號
    /// </summary>
    /// <param name="_dValue">獎池數字.</param>
    void UpdateLayerBJackpotLabel(double _dValue)
    {
        m_LayerBJackpotLabel.text = _dValue.ToString("N0");
    }

    /// <summary>
    /// 顯示或隱藏 最高獎池背景特效
    /// </summary>
    /// <param name="_isActive">true=顯示.</param>
    void SetSecondaryEffectActive(bool _isActive)
    {
        if (m_LightEffect.gameObject.activeInHierarchy != _isActive)
        {
            m_LightEffect.gameObject.SetActive(_isActive);
        }
    }

    /// <summary>
    /// 解析請求轉換皮膚類型
    /// </summary>
    /// <param name="_sColor">字串.</param>
    /// <returns>結果.</returns>
    Skin ParserColorToSkin(string _sColor)
    {
        // Exact, case-sensitive match; any other string, including null or "Red", falls through to
        // BLUE.
        if (_sColor == "blue")
        {
            return Skin.BLUE;
        }
        else if (_sColor == "red")
        {
            return Skin.RED;
        }
        return Skin.BLUE;
    }

    /// <summary>
    /// 上層獎池顯示的 換色動作..
    /// </summary>
    /// <param name="_Skin">Skin.</param>
    void ChangeMainJackpotToLayer(Skin _Skin)
    {
        // 和現在皮膚一樣不需要更新.. 
        if (m_LayerASkin == _Skin && !m_isFirstTimeCheckSkin)
        {
            // Skips the redraw when the skin is unchanged, so the sprite and material assignments
            // run only on a change.
            return;
        }
        // The skin field starts as RED, so without this flag a first RED reading would hit the
        // early return and the RED look would never be applied.
        m_isFirstTimeCheckSkin = false;
        m_LayerASkin = _Skin;

        // The BLUE look pairs the skin-A light colour with the skin-B glow material and colour and
        // hides the dragon decorations; the other branch does the reverse.
        if (_Skin == Skin.BLUE)
        {
            m_LayerABg.spriteName = "DoubleJP_UpBg";

            for (int i = 0; i < m_LayerABgAry.Length; i++)
            {
                m_LayerABgAry[i].spriteName = "DoubleJP_DownBg";
            }

            for (int i = 0; i < m_LayerBBgAry.Length; i++)
            {
                m_LayerBBgAry[i].spriteName = "DoubleJP_NextOnBg_Red";
            }


            for (int i = 0; i < m_LightSpriteAry.Length; i++)
            {
                m_LightSpriteAry[i].color = m_LightSkinAColor;
            }

            for (int i = 0; i < m_GlowDotTextureAry.Length; i++)
            {
                m_GlowDotTextureAry[i].material = m_GlowDotSkinBMaterial;
                m_GlowDotTextureAry[i].color = m_GlowDotSkinBColor;
            }

            for (int i = 0; i < m_DragonDecoAry.Length; i++)
            {
                m_DragonDecoAry[i].gameObject.SetActive(false);
            }


            m_NextOnSpriteAry[0].spriteName = "NextOn_red_L";
            m_NextOnSpriteAry[1].spriteName = "NextOn_red_R";
        }
        else
        {
            m_LayerABg.spriteName = "DoubleJP_UpBg_red";

            for (int i = 0; i < m_LayerABgAry.Length; i++)
            {
                m_LayerABgAry[i].spriteName = "DoubleJP_DownBg_red";
            }

            for (int i = 0; i < m_LayerBBgAry.Length; i++)
            {
                m_LayerBBgAry[i].spriteName = "DoubleJP_NextOnBg";
            }


            for (int i = 0; i < m_LightSpriteAry.Length; i++)
            {
                m_LightSpriteAry[i].color = m_LightSkinBColor;
            }

            for (int i = 0; i < m_GlowDotTextureAry.Length; i++)
            {
                m_GlowDotTextureAry[i].material = m_GlowDotSkinAMaterial;
                m_GlowDotTextureAry[i].color = m_GlowDotSkinAColor;
            }

            for (int i = 0; i < m_DragonDecoAry.Length; i++)
            {
                m_DragonDecoAry[i].gameObject.SetActive(true);
            }

            m_NextOnSpriteAry[0].spriteName = "NextOn_L";
            m_NextOnSpriteAry[1].spriteName = "NextOn_R";
        }
    }

}
