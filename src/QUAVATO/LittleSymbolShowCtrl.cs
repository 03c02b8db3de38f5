/*
 * Shows one slot symbol on a SpriteRenderer and pulses it: FixedUpdate alternately grows and
 * shrinks the symbol, while an optional glow sprite spins continuously and fades in and out in
 * step with the pulse. ChangeSymbol picks the sprite from two parallel serialized arrays, and
 * ChangeDepth sets the draw order. OnEnable resets scale, glow alpha and direction, so each
 * activation starts with a growth phase.
 */
using UnityEngine;

namespace QUAVATO
{
    public class LittleSymbolShowCtrl : MonoBehaviour
    {
        [Header("Symbol And Sprite")]
        [SerializeField] private int[] m_SymbolIDAry = null;
        [SerializeField] private Sprite[] m_SymbolSpriteAry = null;

        [Header("Sprite")]
        [SerializeField] private SpriteRenderer m_SymbolImage = null;
        [SerializeField] private SpriteRenderer m_ShinyImage = null;
        [SerializeField] private bool m_IsShinySymbolImage = false;

        private float m_fDeltaTime = 0f;
        private float m_fDelayCountTime = 0f;

        [Header("Setting")]
        [SerializeField]
        [Tooltip("動畫播放的時間，通常是兩秒。")]
        private float m_fAnimeTime = 1.8f;
        [SerializeField]
        [Tooltip("放大縮小的次數，放大跟縮小各算一次，所以通常是偶數。")]
        private int m_iAnimeCount = 2;
        [Tooltip("動畫初始的大小，因應sprite renderer 在某些canvas底下，需要調成100。")]
        [SerializeField]
        private float m_fSymbolLocalScale = 1f;
        [Tooltip("動畫放大與縮小的範圍，通常要放大到原本的1.1倍的話就是填0.1f。")]
        [SerializeField]
        private float m_fSymbolZoomSpeed = 0.1f;
        [Tooltip("特效光的一閃一閃速度。")]
        [SerializeField]
        private float m_fShinyAlphaSpeed = 10f;
        [Tooltip("特效光的旋轉速度。")]
        [SerializeField]
        private float m_fShinyRotationSpeed = 100f;
        [Tooltip("放大跟縮小之間的停頓時間")]
        [SerializeField]
        private float m_fDelayTime = 0.2f;

        //1 放大, -1 縮小
        private float m_fFilpFlop = 1f;

        /// <summary>
        /// Looks up the ID in m_SymbolIDAry and takes the sprite at the same index in
        /// m_SymbolSpriteAry; the first match wins, and an unknown ID leaves the current sprite in
        /// place.
        /// </summary>
        public void ChangeSymbol(int _SymbolID)
        {
            for (int i = 0; i < m_SymbolIDAry.Length; i++)
            {
                if (m_SymbolIDAry[i] != _SymbolID)
                {
                    continue;
                }

                m_SymbolImage.sprite = m_SymbolSpriteAry[i];
                if (m_IsShinySymbolImage && m_ShinyImage != null)
                {
                    m_ShinyImage.sprite = m_SymbolSpriteAry[i];
                }
                break;
            }
        }

        public void ChangeDepth(int OrderValue)
        {
            m_SymbolImage.sortingOrder = OrderValue;
            if (m_IsShinySymbolImage && m_ShinyImage != null)
            {
                // Keeps the glow 100 sorting orders above the symbol so it draws on top.
                m_ShinyImage.sortingOrder = OrderValue + 100;
            }
        }

        private void OnEnable()
        {
            m_fDeltaTime = 0f;
            Vector3 startScale = new Vector3(m_fSymbolLocalScale, m_fSymbolLocalScale, m_fSymbolLocalScale);
            m_SymbolImage.transform.localScale = startScale;
            if (m_ShinyImage != null)
            {
                m_ShinyImage.color = new Color(1f, 1f, 1f, 0f);
                m_ShinyImage.transform.localScale = startScale;
            }
            m_fFilpFlop = 1f;
        }

        private void FixedUpdate()
        {
            //放大縮小間的停頓
            if (m_fDelayCountTime > 0f)
            {
                m_fDelayCountTime -= Time.fixedDeltaTime;
                return;
            }

            float fStep = Time.fixedDeltaTime;
            m_fDeltaTime += fStep;

            Vector3 symbolScale = m_SymbolImage.transform.localScale;
            // Growth is added to the current scale rather than multiplied. With the defaults each
            // phase lasts 1.8 / 2 = 0.9 s, so the scale moves by 0.1 × 0.9 = 0.09 and then back,
            // while z is always written as 1.
            float fNextScale = symbolScale.x + fStep * m_fFilpFlop * m_fSymbolZoomSpeed;
            m_SymbolImage.transform.localScale = new Vector3(fNextScale, fNextScale, 1f);

            if (m_ShinyImage != null)
            {
                float fAngle = m_ShinyImage.transform.localEulerAngles.z + fStep * m_fShinyRotationSpeed;
                m_ShinyImage.transform.localEulerAngles = new Vector3(0f, 0f, fAngle);

                // Alpha follows the same direction flag, rising during growth and falling during
                // shrinking by m_fShinyAlphaSpeed per second.
                float fAlpha = m_ShinyImage.color.a + fStep * m_fFilpFlop * m_fShinyAlphaSpeed;
                m_ShinyImage.color = new Color(1f, 1f, 1f, fAlpha);
            }

            if (m_fDeltaTime >= m_fAnimeTime / m_iAnimeCount)
            {
                m_fDeltaTime = 0f;
                m_fFilpFlop *= -1f;
                // Multiplying by -1 keeps the value exactly 1 or -1, so this exact comparison
                // holds; the pause is inserted only after a shrink phase, before the next growth.
                if (m_fFilpFlop == 1f)
                {
                    m_fDelayCountTime = m_fDelayTime;
                }
            }
        }
    }
}
