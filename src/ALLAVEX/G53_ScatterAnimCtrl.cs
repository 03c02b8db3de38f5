/*
 * Drives the animation of a single symbol sprite on this object. Start caches the sprite, adds an
 * animation component if there is none, and hides the sprite. PlayFGSymbolFlickerAnima plays a
 * one-shot flicker sequence and names PlaySymbolFlickerLoopAnima as its finish callback, which
 * then loops a second sequence. The loop runs until StopSymbolAnima detaches the callback, resets
 * the animation and hides the sprite. Every public method does nothing while the cached components
 * are still null, that is, before Start has run.
 */
using UnityEngine;

namespace ALLAVEX
{
    public class G53_ScatterAnimCtrl : MonoBehaviour
    {
        /// <summary>
        /// Name prefixes handed to the animation through namePrefix, one for each sequence.
        /// </summary>
        private const string c_sFGSymbolNormalImgName       = "MG_Symbol_011";
        private const string c_sFGSymbolFlickerAnimaName    = "MG_Symbol_011_A_";
        private const string c_sFGSymbolFlickerLoopAnimaName= "MG_Symbol_011_B_";
        private const string c_sFGSymbolWinAnimaFirstSpriteName = "MG_Symbol_011_C_00";

        private UISprite            m_SymbolSprite;
        private UISpriteAnimationPlus    m_SymbolAnima;

        [SerializeField]
        private UIAtlas             m_NormalAtlas;
        [SerializeField]
        private UIAtlas             m_AnimaAtlas;

        //------------------------------------------------------------------
        public void PlayFGSymbolFlickerAnima()
        {
            if ( m_SymbolSprite == null || m_SymbolAnima == null ){
                return;
            }

            ShowSprite();

            m_SymbolSprite.atlas                    = m_AnimaAtlas;
            // The one-shot pass plays at 15 frames per second; the loop that follows runs at 10.
            m_SymbolAnima.framesPerSecond           = 15;
            m_SymbolAnima.hideWhenEnd               = true;
            m_SymbolAnima.showFirstSpriteWhenEnd    = true;
            m_SymbolAnima.loop                      = 1;
            m_SymbolAnima.style                     = UITweener.Style.Once;
            m_SymbolAnima.namePrefix                = c_sFGSymbolFlickerAnimaName;
            m_SymbolAnima.PlaySpriteAnim( true );

            // The finish callback is given as a method name on this GameObject, so renaming
            // PlaySymbolFlickerLoopAnima breaks the chain without any compile error.
            m_SymbolAnima.eventReceiver             = this.gameObject;
            m_SymbolAnima.callWhenFinished          = "PlaySymbolFlickerLoopAnima";
            m_SymbolSprite.MakePixelPerfect();
        }
        //------------------------------------------------------------------
        void PlaySymbolFlickerLoopAnima()
        {
            // Reached through the callback name set above. It sets the atlas and shows the sprite
            // again before starting the looping sequence.
            m_SymbolSprite.atlas                    = m_AnimaAtlas;
            ShowSprite();
            
            m_SymbolAnima.framesPerSecond           = 10;
            m_SymbolAnima.hideWhenEnd               = false;
            m_SymbolAnima.showFirstSpriteWhenEnd    = false;
            m_SymbolAnima.loop                      = 0;
            m_SymbolAnima.style                     = UITweener.Style.Loop;
            m_SymbolAnima.namePrefix                = c_sFGSymbolFlickerLoopAnimaName;
            m_SymbolAnima.PlaySpriteAnim( true );

            m_SymbolSprite.MakePixelPerfect();
        }
        //------------------------------------------------------------------
        public void ShowSprite()
        {
            if ( m_SymbolSprite == null ){
                return;
            }

            m_SymbolSprite.enabled = true;
        }
        //------------------------------------------------------------------
        public void HideSprite()
        {
            if ( m_SymbolSprite == null ){
                return;
            }

            m_SymbolSprite.enabled = false;
        }
        //------------------------------------------------------------------
        public void StopSymbolAnima()
        {
            if ( m_SymbolSprite == null || m_SymbolAnima == null ){
                return;
            }

            // Clearing the receiver first keeps an unfinished one-shot pass from starting the loop
            // after this stop.
            m_SymbolAnima.eventReceiver     = null;
            m_SymbolAnima.callWhenFinished  = string.Empty;
            m_SymbolAnima.PauseSpriteAnim();
            m_SymbolAnima.ResetSpriteAnim();

            HideSprite();
        }
        //------------------------------------------------------------------
        void Start (){
            m_SymbolSprite  = gameObject.GetComponent<UISprite>();
            m_SymbolAnima   = gameObject.GetComponent<UISpriteAnimationPlus>();
            // Adds the animation component when it is missing, so later calls have one to
            // configure.
            if ( m_SymbolAnima == null ){
                m_SymbolAnima   = gameObject.AddComponent<UISpriteAnimationPlus>();
            }

            HideSprite();
        }

        void Update ()
        {

        }
    }
}
