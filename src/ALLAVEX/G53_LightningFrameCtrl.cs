/*
 * Staggers a two-part lightning effect. Enabling this object activates the hit object at once and
 * the frame object after m_fIntervalTime seconds. Disabling it cancels that delay, hides both
 * objects and resets their sprite animations, so the next enable replays from the start.
 */
using UnityEngine;
using System.Collections;

namespace ALLAVEX
{
    public class G53_LightningFrameCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_LightningFrameObj;
        [SerializeField]
        private GameObject m_LightningHitObj;

        [SerializeField]
        private float m_fIntervalTime = 0.2f;

        private UISpriteAnimationPlus m_FrameAnim = null;
        private UISpriteAnimationPlus m_LightningAnim = null;
        private UISprite m_FrameSprite = null;
        private UISprite m_LightningSprite = null;
        // Use this for initialization
        void Awake ()
        {
            m_FrameAnim = m_LightningFrameObj.GetComponent<UISpriteAnimationPlus>();
            m_FrameSprite = m_LightningFrameObj.GetComponent<UISprite>();
            m_LightningAnim = m_LightningHitObj.GetComponent<UISpriteAnimationPlus>();
            m_LightningSprite = m_LightningHitObj.GetComponent<UISprite>();
            
        }

        // Update is called once per frame
        void Update ()
        {

        }

        void OnEnable()
        {
            m_LightningHitObj.SetActive(true);
            // With the default of 0.2, the frame object appears 0.2 s after the hit object.
            StartCoroutine( this.DelayActiveObj( m_fIntervalTime , m_LightningFrameObj) );
        }

        IEnumerator DelayActiveObj( float _time , GameObject _obj )
        {
            yield return new WaitForSeconds(_time);
            _obj.SetActive(true);
        }

        void OnDisable()
        {
            // Stops a pending delay so the frame object cannot switch itself on after this object
            // has been disabled.
            StopAllCoroutines();
            m_LightningFrameObj.SetActive(false);
            m_LightningHitObj.SetActive(false);

            m_FrameAnim.ResetSpriteAnim();
            m_LightningAnim.ResetSpriteAnim();

            // Turns the animation and sprite components back on so both objects start fully
            // enabled on the next activation.
            m_FrameAnim.enabled = true;
            m_LightningAnim.enabled = true;
            m_FrameSprite.enabled = true;
            m_LightningSprite.enabled = true;
        }
            

    }
}
