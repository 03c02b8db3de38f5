/*
 * Sets the look of one wheel slot: white or black multiplier text, a light, a hit effect, and a
 * dark overlay whose alpha sets how dimmed the slot is. Init resets the slot to its plain state;
 * after that, SetBright, SetBlur, SetBlur2 and SetHit switch it among dimmed and highlighted
 * states.
 */
using UnityEngine;

public class RouletteTriangleMono : MonoBehaviour {
    public NGUISpriteChange m_ColorLight;
    public GameObject m_LightObj;
    public UISprite m_DarkObj;
    public UILabel m_MultiplierWhite, m_MultiplierBlack;

    public GameObject m_HitEffect;
    public Animation m_HitCycleAni;

    /// <summary>
    /// Overlay alphas: 0.55 for a slot left dark, and 0.3 and 0.4 for the two lighter dims.
    /// </summary>
    const float c_fDeepDark = 0.55f;
    const float c_fBlurDark = 0.3f;
    const float c_fBlur2Dark = 0.4f;



    /// <summary>
    /// An unlit slot gets the deep 0.55 dim, and a lit one loses the overlay; the light itself
    /// stays off in both cases.
    /// </summary>
    public void SetBright(bool bIsLight) {
        m_LightObj.SetActive(false);
        m_DarkObj.gameObject.SetActive(!bIsLight);
        m_MultiplierBlack.gameObject.SetActive(false);
        m_MultiplierWhite.gameObject.SetActive(true);

        if (!bIsLight) {
            m_DarkObj.alpha = RouletteTriangleMono.c_fDeepDark;
        }
    }

    public void SetBlur() {
        m_DarkObj.gameObject.SetActive(true);
        m_DarkObj.alpha = RouletteTriangleMono.c_fBlurDark;
    }

    public void SetBlur2() {
        m_DarkObj.gameObject.SetActive(true);
        m_DarkObj.alpha = RouletteTriangleMono.c_fBlur2Dark;
    }

    /// <summary>
    /// Marks the hit slot with black text, the hit effect and the cycle animation. When bIsLight is
    /// true, the light shows and the overlay hides; when it is false, the reverse.
    /// </summary>
    public void SetHit(bool bIsLight) {
        m_LightObj.SetActive(bIsLight);
        m_DarkObj.gameObject.SetActive(!bIsLight);
        m_MultiplierBlack.gameObject.SetActive(true);
        m_MultiplierWhite.gameObject.SetActive(false);
        m_HitEffect.SetActive(true);
        m_HitCycleAni.gameObject.SetActive(true);
        m_HitCycleAni.Play();
    }

    /// <summary>
    /// A multiplier of 3.0 shows "x3" and 1.5 shows "x1.5". The overlay alpha is preset to 0.55
    /// even though the overlay starts hidden.
    /// </summary>
    public void Init(RouletteArgs args) {
        string sStringFormat = BaseFunc.isIntegerNumber(args.m_fMultiplier.ToString()) ? "N0" : "N1";
        m_MultiplierBlack.text = "x" + args.m_fMultiplier.ToString(sStringFormat);
        m_MultiplierWhite.text = "x" + args.m_fMultiplier.ToString(sStringFormat);
        m_MultiplierBlack.gameObject.SetActive(false);
        m_MultiplierWhite.gameObject.SetActive(true);

        m_LightObj.SetActive(false);
        m_DarkObj.alpha = RouletteTriangleMono.c_fDeepDark;
        m_DarkObj.gameObject.SetActive(false);
        m_HitEffect.SetActive(false);
        m_HitCycleAni.gameObject.SetActive(false);

        m_ColorLight.ChangeSprite(args.m_iColorIndex);
    }

    /// <summary>
    /// Same reset as the other Init, but the color sprite is left as it is.
    /// </summary>
    public void Init(float fMultiplier, string sColorName) {
        string sStringFormat = BaseFunc.isIntegerNumber(fMultiplier.ToString()) ? "N0" : "N1";
        m_MultiplierBlack.text = "x" + fMultiplier.ToString(sStringFormat);
        m_MultiplierWhite.text = "x" + fMultiplier.ToString(sStringFormat);
        m_MultiplierBlack.gameObject.SetActive(false);
        m_MultiplierWhite.gameObject.SetActive(true);

        m_LightObj.SetActive(false);
        m_DarkObj.alpha = RouletteTriangleMono.c_fDeepDark;
        m_DarkObj.gameObject.SetActive(false);
        m_HitEffect.SetActive(false);
        m_HitCycleAni.gameObject.SetActive(false);
    }
}
