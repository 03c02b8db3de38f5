/*
 * Lightning effects that the multiplier feature fires through the shared abstract base
 * G52_ILightningEffect. In both subclasses, RandomTimePlayAnima starts a coroutine that waits a
 * random time, turns on the light and lightning objects, and restarts a TweenAlphaPlus on the
 * light. The Alpha variant also restarts an alpha tween on the lightning object; the Anima variant
 * plays a sprite animation on it instead. Components are fetched on the first play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    public abstract class G52_ILightningEffect : MonoBehaviour
    {
        /// <summary>
        /// Returns at once; the effect itself starts later, after its own delay. StartCoroutine
        /// needs the GameObject to be active.
        /// </summary>
        public abstract void RandomTimePlayAnima();
    }

    public class G52_LightningEffect_Alpha : G52_ILightningEffect
    {
        [SerializeField]
        private GameObject m_Light;
        [SerializeField]
        private GameObject m_LightningGobj;

        /// <summary>
        /// Filled by Init on the first play, not in Awake or Start.
        /// </summary>
        private TweenAlphaPlus m_LightTA = null;
        private TweenAlphaPlus m_LightningGobjTA = null;

        private void Init()
        {
            m_LightTA = m_Light.GetComponent<TweenAlphaPlus>();
            m_LightningGobjTA = m_LightningGobj.GetComponent<TweenAlphaPlus>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                RandomTimePlayAnima();
            }
        }

        public override void RandomTimePlayAnima()
        {
            StartCoroutine(RandomPlayAnima_Sub());
        }

        private IEnumerator RandomPlayAnima_Sub()
        {
            // Init runs whenever either cached reference is still null, which covers the first
            // play.
            if (m_LightTA == null ||
                m_LightningGobjTA == null)
            {
                Init();
            }

            // The float Random.Range is inclusive of both ends, so each effect starts between 0
            // and 0.5 seconds after the call.
            yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));

            m_Light.SetActive(true);
            m_LightningGobj.SetActive(true);

            // Resetting before PlayForward replays the fade from its start every time, even if a
            // previous fade is still running.
            m_LightTA.GetComponent<TweenAlphaPlus>().ResetToBeginning(true);
            m_LightTA.GetComponent<TweenAlphaPlus>().PlayForward();

            m_LightningGobjTA.GetComponent<TweenAlphaPlus>().ResetToBeginning(true);
            m_LightningGobjTA.GetComponent<TweenAlphaPlus>().PlayForward();
        }
    }

    public class G52_LightningEffect_Anima : G52_ILightningEffect
    {
        [SerializeField]
        private GameObject m_Light;
        [SerializeField]
        private GameObject m_LightningGobj;

        private TweenAlphaPlus m_LightTA = null;
        private UISpriteAnimationPlus m_LightningSpAnima = null;

        private void Init()
        {
            m_LightTA = m_Light.GetComponent<TweenAlphaPlus>();
            m_LightningSpAnima = m_LightningGobj.GetComponent<UISpriteAnimationPlus>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                RandomTimePlayAnima();
            }
        }

        public override void RandomTimePlayAnima()
        {
            StartCoroutine(RandomPlayAnima_Sub());
        }

        private IEnumerator RandomPlayAnima_Sub()
        {
            if (m_LightTA == null ||
                m_LightningSpAnima == null)
            {
                Init();
            }

            yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));

            m_Light.SetActive(true);
            m_LightningGobj.SetActive(true);

            m_LightTA.GetComponent<TweenAlphaPlus>().ResetToBeginning(true);
            m_LightTA.GetComponent<TweenAlphaPlus>().PlayForward();

            // The sprite animation is started, then its sprite is made visible.
            m_LightningSpAnima.PlaySpriteAnim();
            m_LightningSpAnima.ShowSprite(true);
        }
    }
}
