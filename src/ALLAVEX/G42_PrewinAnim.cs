/*
 * Overlays a looping sprite animation on each cell of one reel whose symbol sprite is
 * MG_Symbol_013 while that reel spins, then switches those overlays to a one-shot sequence that
 * hides itself once the reel has stopped. Start finds the reel by matching this object's name to
 * "Wheel_" plus an index and subscribes to its wheel-down event. Update polls the reel status
 * every frame and routes to PlayFireEffect while spinning or to the stop handling otherwise. Two
 * flags carry state between frames: one limits the stop handling to once per stop, the other lets
 * the loop restart only after reel 4 has stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    public class G42_PrewinAnim : MonoBehaviour
    {
        [SerializeField]
        private WheelManager m_WheelManager;
        [SerializeField]
        private WheelStateController m_WheelStateController;
        [SerializeField]
        private UISprite[] m_SymbolSprite;
        /// <summary>
        /// Parallel to m_SymbolSprite: entry i is the overlay for symbol cell i, so this array
        /// needs at least as many entries as m_SymbolSprite.
        /// </summary>
        [SerializeField]
        private UISprite[] m_SpriteAnim;

        private bool m_bStopEffectPlayed;

        private UISpriteAnimationPlus m_UISpriteAnimationPlus;
        private UISpriteAnimationPlus m_SpAnimPlus;

        /// <summary>
        /// Stays -1 if no wheel name matches this object's name in Start.
        /// </summary>
        private int m_iWheelIndex = -1;
        /// <summary>
        /// Starts true so the first spin initialises the looping overlays.
        /// </summary>
        private bool m_bResetFireEffect = true;


        void Start()
        {

            // Overlays start hidden; PlayFireEffect shows them only over matching cells.
            for (int i = 0; i < m_SpriteAnim.Length; i++)
            {
                m_SpriteAnim[i].gameObject.SetActive(false);
            }

            if (m_WheelManager != null)
            {
                for (int i = 0; i < m_WheelManager.Wheels.Length; i++)
                {
                    // For example, an object named "Wheel_2" binds to Wheels[2]; every other wheel
                    // is left unsubscribed.
                    if (gameObject.name == ("Wheel_" + i).ToString())
                    {
                        m_WheelManager.Wheels[i].OnWheelDownEvent += PlayScatterStopSound;
                        m_iWheelIndex = i;
                    }
                }
            }
            else
            {
                Debug.LogError("m_WheelManager = null");
            }
        }

        private void Update()
        {

            ScatterPrewinFireAnim();

        }

        private void ScatterPrewinFireAnim()
        {
            // Reads the status each frame, so any status other than STOP counts as spinning.
            if (gameObject.GetComponent<G42_Wheel>().Status != global::Wheel.STATUS.STOP)
            {
                PlayFireEffect();
                // Cleared on every spinning frame so that the next stop runs the one-time handling
                // again.
                m_bStopEffectPlayed = false;
            }
            else
            {
                if (!m_bStopEffectPlayed)
                {
                    CheckAndPlayScatterInSound();
                    m_bStopEffectPlayed = true;
                }

                for (int i = 0; i < m_SpriteAnim.Length; i++)
                {
                    // Converts an overlay only once the looping sequence shows frame 19 and this
                    // reel is not shiny, so the one-shot sequence follows on from that frame.
                    if (m_SpriteAnim[i] && m_SpriteAnim[i].spriteName == "MG_Symbol_013a_19" && gameObject.GetComponent<G42_Wheel>().ShinyNow == false)
                    {
                        m_SpriteAnim[i].spriteName = "MG_Symbol_013b_20";
                        m_UISpriteAnimationPlus = m_SpriteAnim[i].gameObject.GetComponent<UISpriteAnimationPlus>();
                        m_UISpriteAnimationPlus.style = UITweener.Style.Once;
                        m_UISpriteAnimationPlus.namePrefix = "MG_Symbol_013b_";
                        m_UISpriteAnimationPlus.hideWhenEnd = true;
                    }
                    // Uses fixed indices 0, 2 and 4, so the manager must hold at least five
                    // wheels.
                    if (m_WheelManager.Wheels[0].Status == global::Wheel.STATUS.STOP && m_WheelManager.Wheels[2].Status == global::Wheel.STATUS.STOP && !m_WheelManager.Wheels[2].ShinyNow)
                    {
                        for (int j = 0; j < m_SpriteAnim.Length; j++)
                        {
                            m_SpriteAnim[j].spriteName = "MG_Symbol_013b_20";
                            m_UISpriteAnimationPlus = m_SpriteAnim[j].gameObject.GetComponent<UISpriteAnimationPlus>();
                            m_UISpriteAnimationPlus.style = UITweener.Style.Once;
                            m_UISpriteAnimationPlus.namePrefix = "MG_Symbol_013b_";
                            m_UISpriteAnimationPlus.hideWhenEnd = true;
                        }
                    }

                    if (m_WheelManager.Wheels[4].Status == global::Wheel.STATUS.STOP)
                    {
                        for (int k = 0; k < m_SpriteAnim.Length; k++)
                        {
                            m_SpriteAnim[k].spriteName = "MG_Symbol_013b_20";
                            m_UISpriteAnimationPlus = m_SpriteAnim[k].gameObject.GetComponent<UISpriteAnimationPlus>();
                            m_UISpriteAnimationPlus.style = UITweener.Style.Once;
                            m_UISpriteAnimationPlus.namePrefix = "MG_Symbol_013b_";
                            m_UISpriteAnimationPlus.hideWhenEnd = true;
                        }
                        // Only reel 4 stopping rearms the loop, so the next spin resets every
                        // overlay to frame 00.
                        m_bResetFireEffect = true;
                    }
                }

            }
        }

        private void CheckAndPlayScatterInSound()
        {

        }

        /// <summary>
        /// Runs on every spinning frame; the reset block runs once per rearm, and the
        /// show-and-place pass runs on every call.
        /// </summary>
        private void PlayFireEffect()
        {
            if (m_bResetFireEffect)
            {
                m_bResetFireEffect = false;
                for (int i = 0; i < m_SymbolSprite.Length; i++)
                {
                    // Indexes m_SpriteAnim by the m_SymbolSprite loop counter, relying on the two
                    // arrays being parallel.
                    m_SpriteAnim[i].spriteName = "MG_Symbol_013a_00";
                    m_SpAnimPlus = m_SpriteAnim[i].gameObject.GetComponent<UISpriteAnimationPlus>();
                    // Reset and re-enable before changing the style, so an overlay hidden by the
                    // one-shot sequence plays again from the start.
                    m_SpAnimPlus.Reset();
                    m_SpAnimPlus.enabled = true;
                    m_SpAnimPlus.style = UITweener.Style.Loop;
                    m_SpAnimPlus.namePrefix = "MG_Symbol_013a_";
                    m_SpAnimPlus.hideWhenEnd = false;
                }
            }

            for (int i = 0; i < m_SymbolSprite.Length; i++)
            {
                if (m_SymbolSprite[i].spriteName == "MG_Symbol_013")
                {
                    m_SpriteAnim[i].gameObject.SetActive(true);
                    m_SpriteAnim[i].enabled = true;
                    // Recomputed every frame so the overlay follows its symbol as the reel
                    // scrolls: x matches the symbol, y sits 39 units above it, and the overlay's
                    // own z is kept.
                    m_SpriteAnim[i].gameObject.transform.localPosition = new Vector3(m_SymbolSprite[i].gameObject.transform.localPosition.x, m_SymbolSprite[i].gameObject.transform.localPosition.y + 39f, m_SpriteAnim[i].gameObject.transform.localPosition.z);
                }
                else
                {
                    m_SpriteAnim[i].gameObject.SetActive(false);
                }
            }
        }

        private void PlayScatterStopSound()
        {
            StartCoroutine(DelayPlayScatterStopSound());
        }

        /// <summary>
        /// Polls every 0.1 seconds by starting a fresh coroutine until the manager reports this
        /// reel stopped.
        /// </summary>
        private IEnumerator DelayPlayScatterStopSound()
        {
            bool PlaySound = false;
            //確保用
            if (!m_WheelManager.IsStopSingle(m_iWheelIndex))
            {
                yield return new WaitForSeconds(0.1f);
                StartCoroutine(DelayPlayScatterStopSound());
            }
            else if (!PlaySound)
            {
                for (int i = 0; i < m_SymbolSprite.Length; i++)
                {
                    if (m_SymbolSprite[i].spriteName == "MG_Symbol_013")
                    {
                        // Counts how many cells sit lower than cell i; with seven cells, the third
                        // from the bottom gives 2 and the second from the top gives 5.
                        int diff = 0;
                        for (int j = 0; j < m_SymbolSprite.Length; j++)
                        {
                            if (m_SymbolSprite[i].transform.localPosition.y > m_SymbolSprite[j].transform.localPosition.y)
                            {
                                diff++;
                            }
                        }
                        if (diff >= 2 && diff <= 5)
                        {
                            PlaySound = true;
                            // Stops at the first MG_Symbol_013 cell whose count falls in 2..5.
                            break;
                        }
                    }
                }
            }
        }

        void OnDestroy()
        {
            if (m_WheelManager.Wheels != null)
            {
                for (int i = 0; i < m_WheelManager.Wheels.Length; i++)
                {
                    if (m_WheelManager.Wheels[i].OnWheelDownEvent != null)
                    {
                        // Removes the handler from every wheel; removing a delegate that was never
                        // added leaves that event unchanged.
                        m_WheelManager.Wheels[i].OnWheelDownEvent -= PlayScatterStopSound;
                    }
                }
            }
        }
    }
}
