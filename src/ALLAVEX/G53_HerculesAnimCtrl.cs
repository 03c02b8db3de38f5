/*
 * Plays a layered symbol effect. PlayHerculesEffcet sets a sprite for each flashing slot by ID,
 * restarts the lightning object, schedules white flashes on one shared root widget, and starts
 * alpha and fill tweens on the main sprite. When the fill tween finishes it calls
 * PlayHerculesAnim, which restarts the sprite animation and raises Event_HerculesAnimEnble with
 * this controller's ID. StopHerculesAnim and ResetObj put the visuals back into the state the next
 * play starts from.
 */
using UnityEngine;
using System;
using System.Collections;

namespace ALLAVEX
{
    public class G53_HerculesAnimCtrl : MonoBehaviour
    {
        /// <summary>
        /// Raised from PlayHerculesAnim with m_AnimCtrlID once the fill tween ends; when it is null
        /// nothing is raised.
        /// </summary>
        public Action<int> Event_HerculesAnimEnble = null;

        [SerializeField]
        private int m_AnimCtrlID;
        [SerializeField]
        private UIWidget m_WhiteRoot;
        [SerializeField]
        private GameObject m_LightningObj; // 閃電
        [SerializeField]
        private GameObject m_HerculesObj; // 海克力斯UI

        [SerializeField]
        private UISprite[] m_WhiteSprite; // 白色閃爍符號

        [SerializeField]
        private UISpriteAnimation m_HerculesAnim; // 海克力斯動畫效果

        [Header("Parameter")]
        [SerializeField]
        private float[] m_WhiteDuration;
        /// <summary>
        /// Paired by index with m_WhiteDuration. The flash loop runs over this array's length, so
        /// m_WhiteDuration needs at least as many entries.
        /// </summary>
        [SerializeField]
        private float[] m_WhiteDelay;
        [SerializeField]
        private float m_HerculesDelay;
        [SerializeField]
        private float m_HerculesDuration;

        [SerializeField]
        private int m_iHerculesID;
        [SerializeField]
        private int m_iWildID;
        [SerializeField]
        private string m_sHerculesName;
        [SerializeField]
        private string m_sWildName;

        [Header("!!!TEST!!!")]
        [SerializeField]
        private bool TestFlag = false;

        // Use this for initialization
        void Start ()
        {

        }

        // Update is called once per frame
        void Update ()
        {
            // Inspector toggle that plays the effect once with a fixed four-entry type array, then
            // clears itself so it does not repeat every frame.
            if ( TestFlag == true ) {
                PlayHerculesEffcet( new short[]{10,10,10,10} );
                TestFlag = false;
            }
        }
        //----------------------------------------------------------------
        //
        public void PlayHerculesEffcet( short[] _whiteType )
        {
            // _whiteType needs at least as many entries as m_WhiteSprite. Any value other than the
            // two configured IDs gets the literal sprite name below.
            for ( int i=0; i<m_WhiteSprite.Length; i++ ){
                if ( _whiteType[i] == m_iHerculesID ) {
                    m_WhiteSprite[i].spriteName = m_sHerculesName;
                }else if ( _whiteType[i] == m_iWildID ) {
                    m_WhiteSprite[i].spriteName = m_sWildName;
                }else {
                    m_WhiteSprite[i].spriteName = "NONE";
                }
            }

            // Turning the object off first makes SetActive(true) run its components' OnEnable
            // again, even if it was already showing.
            if ( m_LightningObj.activeSelf ) {
                m_LightningObj.SetActive( false );
            }
            m_LightningObj.SetActive( true );

            // All flashes are scheduled now, so each delay counts from this call. For example,
            // delays {0, 0.5} with durations {0.3, 0.3} light the root from 0 to 0.3 s and again
            // from 0.5 to 0.8 s.
            for ( int i=0; i<m_WhiteDelay.Length; i++) {
                StartCoroutine( DelayActiveWhite( m_WhiteDuration[i] , m_WhiteDelay[i] ) );
            }

            TweenAlpha alphaCompt = m_HerculesObj.GetComponent<TweenAlpha>();
            alphaCompt.enabled = false;
            alphaCompt.Reset();
            alphaCompt.from = 0.01F;
            alphaCompt.to = 1.0F;
            alphaCompt.delay = m_HerculesDelay;
            // Alpha reaches full at half the fill time. With a duration of 1.0, the sprite is
            // opaque 0.5 s after the delay and the fill completes at 1.0 s.
            alphaCompt.duration = m_HerculesDuration/2;
            alphaCompt.enabled = true;

            // 啟動 Tween
            TweenFill fillCompt = m_HerculesObj.GetComponent<TweenFill>();
            fillCompt.enabled = false;
            fillCompt.Reset();
            // Clearing first keeps repeated plays from stacking PlayHerculesAnim callbacks on the
            // same tween.
            fillCompt.onFinished.Clear();
            fillCompt.AddOnFinished( new EventDelegate.Callback( PlayHerculesAnim ) );
            fillCompt.from = 0.01F;
            fillCompt.to = 1.0F;
            fillCompt.delay = m_HerculesDelay;
            fillCompt.duration = m_HerculesDuration;
            fillCompt.enabled = true;
        }
        //----------------------------------------------------------------
        IEnumerator DelayActiveWhite( float _duration , float _delay ) {

            yield return new WaitForSeconds(_delay);
            // Every coroutine writes the same root, so overlapping windows cut each other short:
            // the first one to end dims the root for all.
            m_WhiteRoot.alpha = 0.8f;

            yield return new WaitForSeconds(_duration);
            m_WhiteRoot.alpha = 0.01F;
        }
        //----------------------------------------------------------------
        public void PlayHerculesAnim()
        {
            // Restarts the sprite animation from its first frame each time the fill tween
            // completes.
            m_HerculesAnim.ResetToBeginning();
            m_HerculesAnim.enabled = true;
            if ( Event_HerculesAnimEnble != null )  Event_HerculesAnimEnble(m_AnimCtrlID);
        }
        //----------------------------------------------------------------
        public int GetHerculesFrameIndex()
        {
            return m_HerculesAnim.FrameIndex;
        }
        //----------------------------------------------------------------
        public void SetHerculesFrameIndex( int _index )
        {
            m_HerculesAnim.FrameIndex = _index;
        }
        public void StopHerculesAnim()
        {
            // Sets a fixed sprite name before disabling the animation, so the widget shows that
            // image rather than the last played frame.
            m_HerculesObj.GetComponent<UISprite>().spriteName = "MG_Symbol_001_A_000";
            m_HerculesAnim.enabled = false;
        }

        public void ResetObj()
        {
            if ( m_LightningObj.activeSelf ) {
                m_LightningObj.SetActive( false );
            }

            // Returns fill and alpha to the 0.01 start value of the play tweens. The sprite
            // animation and the white root are left as they are.
            m_HerculesObj.GetComponent<UIFilledSprite>().fillAmount = 0.01F;
            m_HerculesObj.GetComponent<UIFilledSprite>().alpha = 0.01F;
        }
    }
}
