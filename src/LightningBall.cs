/*
 * Draws the glowing ball at the end of a lightning bolt: two halo sprites and any number of
 * particle systems that can be recolored, resized and placed on a sorting order together. Start
 * applies curColor, which defaults to green, and Hit switches the ball to blue.
 * PlayLightGasAnimator shows the gas object and fires ExplosionCallbackEvent in the same call.
 * Lightning relies on that callback to learn that the explosion has finished. OnDestroy clears
 * both delegates.
 */
using UnityEngine;

public class LightningBall : MonoBehaviour
{
    #region DELEGATE
    /// <summary>
    /// Invoked synchronously from PlayLightGasAnimator, so subscribers must be attached before that
    /// call.
    /// </summary>
    public delegate void ExplosionCallback();
    public delegate void CollisionTigger();
    #endregion

    #region PUBLIC DATA MEMBER
    public GameObject m_LightGasAnimator;
    public GameObject m_LightHalo;
    public GameObject m_LightHaloTwinkle;

    // 魔物死亡特效
    public ParticleSystem[] m_ParticleSys;
    #endregion

    #region Event
    public ExplosionCallback ExplosionCallbackEvent;
    public CollisionTigger CollisionTiggerEvent;
    #endregion

    #region PUBLIC ENUM
    public enum enumColor
    {
        enumBlue,
        enumGreen
    }
    #endregion

    #region Private Data member
    private bool tempHitState = false;
    float LIGHT_HALO_SIZE = 1;
    float LIGHT_HALO_TWINKLE_SIZE = 1;
    float LIGHTENING_START_SIZE = 215;
    #endregion

    public enumColor curColor = enumColor.enumGreen;

    void Start()
    {
        ChangeColor(curColor);
    }

    /// <summary>
    /// Only Start and Hit call this method, so once Hit turns the ball blue it stays blue.
    /// </summary>
    private void ChangeColor(enumColor _color)
    {
        switch (_color)
        {
            case enumColor.enumBlue:
                // Blue gives both halos the same tint at 0.4 alpha. The particles get the same hue
                // fully opaque through startColor, which affects only newly emitted particles.
                m_LightHalo.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.5f, 1.0f, 0.4f);
                m_LightHaloTwinkle.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.5f, 1.0f, 0.4f);
                // A null or empty particle array simply skips the particle recolor.
                if (m_ParticleSys != null && m_ParticleSys.Length > 0) {
                    for (int idx = 0; idx < m_ParticleSys.Length; ++idx) {
                        m_ParticleSys[idx].startColor = new Color(0.0f, 0.5f, 1.0f);
                    }
                }
                break;
            case enumColor.enumGreen:
                // Green uses different alphas for the halo (0.15) and the twinkle (0.196), and a
                // separate green for the particles.
                m_LightHalo.GetComponent<SpriteRenderer>().color = new Color(0.2f, 1.0f, 0.0f, 0.15f);
                m_LightHaloTwinkle.GetComponent<SpriteRenderer>().color = new Color(0.2f, 1.0f, 0.0f, 0.196f);
                if (m_ParticleSys != null && m_ParticleSys.Length > 0) {
                    for (int idx = 0; idx < m_ParticleSys.Length; ++idx) {
                        m_ParticleSys[idx].startColor = new Color(0.0f, 1.0f, 0.5f);
                    }
                }
                break;
        }
    }

    public void Hit()
    {
        ChangeColor(enumColor.enumBlue);
    }

    public void PlayLightGasAnimator()
    {
        m_LightGasAnimator.SetActive(true);
        if (ExplosionCallbackEvent != null)
        {
            // The callback runs immediately, not when the gas animation ends.
            ExplosionCallbackEvent();
        }
    }

    public void SetColliderActive(bool _isActive) {
        GetComponent<CircleCollider2D>().enabled = _isActive;
    }

    public float GetSpriteSize() {
        // Returns the halo's world-space width, which already includes its current scale. The
        // value therefore grows after ChangeSize, and Lightning divides by it.
        return m_LightHalo.GetComponent<Renderer>().bounds.size.x;
    }

    /// <summary>
    /// Sets absolute scales rather than multiplying the current ones. For example, _size 2 gives
    /// the halos a scale of 2 and the particles a startSize of 430.
    /// </summary>
    public void ChangeSize(float _size)
    {
        if (m_LightHalo != null) {
            float finalSize = LIGHT_HALO_SIZE * _size;
            m_LightHalo.transform.localScale = new Vector3(finalSize, finalSize, 1);
        }
        if (m_LightHaloTwinkle != null) {
            float finalSize = LIGHT_HALO_TWINKLE_SIZE * _size;
            m_LightHaloTwinkle.transform.localScale = new Vector3(finalSize, finalSize, 1);
        }
        // ========== 電擊魔物特效 ==========
        if (m_ParticleSys != null && m_ParticleSys.Length > 0) {
            for (int idx = 0; idx < m_ParticleSys.Length; ++idx) {
                m_ParticleSys[idx].startSize = LIGHTENING_START_SIZE * _size;
            }
        }
    }

    // 設定閃電魚的層級
    public void SetLayer(int _fishLayer) {
        // Every part goes on the "Fish" sorting layer at order _fishLayer*3+2, so a fish layer of
        // 4 gives order 14 for the halos and the particles alike.
        if (m_LightHalo != null) {
            m_LightHalo.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
            m_LightHalo.GetComponent<SpriteRenderer>().sortingOrder = _fishLayer * 3 + 2;
        }
        if (m_LightHaloTwinkle != null) {
            m_LightHaloTwinkle.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
            m_LightHaloTwinkle.GetComponent<SpriteRenderer>().sortingOrder = _fishLayer * 3 + 2;
        }
        // ========== 電擊魔物特效 ==========
        if (m_ParticleSys != null && m_ParticleSys.Length > 0) {
            for (int idx = 0; idx < m_ParticleSys.Length; ++idx) {
                m_ParticleSys[idx].GetComponent<Renderer>().sortingLayerName = "Fish";
                m_ParticleSys[idx].GetComponent<Renderer>().sortingOrder = _fishLayer * 3 + 2;
            }
        }
    }

    void Finished()
    {
    }

    void CollisionFinished()
    {
        Finished();
    }

    void OnDestroy()
    {
        // Clearing the delegates drops the references to subscribers such as Lightning.
        ExplosionCallbackEvent = null;
        CollisionTiggerEvent = null;
    }

}
