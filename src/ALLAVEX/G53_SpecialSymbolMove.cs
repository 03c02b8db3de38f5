/*
 * Slides a panel holding a special symbol in from the top or bottom position to the centre, and
 * plays a lightning group at the matching edge. PlayMovingEffect finds the symbol's sprite slot in
 * the scene's symbol table, sets one of two sprite changers, tweens the root and then makes the
 * panel visible. DisableSymbolMove only hides the panel again. Start caches the panel and
 * lightning components and hides everything, so calls made before Start meet null fields.
 */
using UnityEngine;

namespace ALLAVEX
{
    public class G53_SpecialSymbolMove : MonoBehaviour
    {
        public enum MoveType
        {
            UP = 1,
            DOWN = 2,
            /// <summary>
            /// NONE is the default for ActiveLightning and leaves the positions unchanged.
            /// </summary>
            NONE = -1
        };

        // 輸入值
        [SerializeField]
        private Vector3 m_TopVector;
        [SerializeField]
        private Vector3 m_DownVector;
        [SerializeField]
        private Vector3 m_CenterVector;

        [SerializeField]
        private Vector3 m_LightningTopVec;
        [SerializeField]
        private Vector3 m_LightningDownVec;

        [SerializeField]
        private GameObject m_LightningRoot;
        [SerializeField]
        private GameObject m_SpecialSymbolRoot;
        [SerializeField]
        private NGUISpriteChange m_TopSymbol;
        [SerializeField]
        private NGUISpriteChange m_DownSymbol;

        private UIPanel m_ThisPanel;

        private UISprite[] m_LightningSpriteAry;
        private UISpriteAnimation[] m_LightningAnimAry;

        //--------------------------------------------------------------------------------------
        public void PlayMovingEffect( MoveType _type, int _symbolID, float _time ) 
        {
            // Finds the table slot holding _symbolID. The last match wins, and an ID not in the
            // table gives 0. Example: table {3, 7, 7} with ID 7 gives 2.
            int[] ids = GameData.Instance.sceneData.SymbolIndexTable;
            int sprited = 0;
            for( int i = 0; i < ids.Length; i++ )
            {
                if( ids[i] == _symbolID ) sprited = i;
            }

            TweenPosition posCompt = m_SpecialSymbolRoot.GetComponent<TweenPosition>();
            if ( posCompt == null ) {
                posCompt = m_SpecialSymbolRoot.AddComponent<TweenPosition>();
            }
            posCompt.enabled = false;
            // Disabling and resetting before configuring makes the tween restart from the new
            // start point.
            posCompt.Reset();

            switch ( _type ) {
                // UP enters from the bottom and sets the top symbol; DOWN enters from the top and
                // sets the bottom symbol.
                case MoveType.UP:
                    m_SpecialSymbolRoot.transform.transform.localPosition = m_DownVector;
                    posCompt.from = m_DownVector;
                    posCompt.to = m_CenterVector;
                    posCompt.duration = _time;
                    m_TopSymbol.ChangeSprite( sprited );
                    m_TopSymbol.gameObject.GetComponent<UISprite>().MakePixelPerfect();
                break;

                case MoveType.DOWN:
                    m_SpecialSymbolRoot.transform.transform.localPosition = m_TopVector;
                    posCompt.from = m_TopVector;
                    posCompt.to = m_CenterVector;
                    posCompt.duration = _time;
                    m_DownSymbol.ChangeSprite( sprited );
                    m_DownSymbol.gameObject.GetComponent<UISprite>().MakePixelPerfect();
                break;

                // For NONE the tween is still re-enabled with whatever from, to and duration it
                // had before, and no symbol is changed.
                default:
                break;
            }

            posCompt.enabled = true;
            m_ThisPanel.alpha = 1;
        }
        //--------------------------------------------------------------------------------------
        public void DisableSymbolMove() 
        {
            // Hides by alpha only; the position tween and the lightning state are left as they
            // are.
            m_ThisPanel.alpha = 0.01f;
        }
        //--------------------------------------------------------------------------------------
        public void ActiveLightning( bool _active, MoveType _type = MoveType.NONE )
        {
            if ( _active ) {
                switch ( _type ) {
                    case MoveType.UP:
                        // The lightning sits at the edge the symbol enters from: the bottom for
                        // UP, the top for DOWN.
                        m_LightningRoot.transform.localPosition = m_LightningDownVec; break;

                    case MoveType.DOWN:
                        m_LightningRoot.transform.localPosition = m_LightningTopVec; break;

                    default: break;
                }

                // Both arrays are indexed by the sprite count, so the root needs at least as many
                // sprite animations as sprites among its children.
                for ( int i=0; i<m_LightningSpriteAry.Length; i++ ) {
                    m_LightningAnimAry[ i ].Play();
                    m_LightningSpriteAry[ i ].alpha = 1;
                }
            }else {
                for ( int i=0; i<m_LightningSpriteAry.Length; i++ ) {
                    m_LightningAnimAry[ i ].Pause();
                    m_LightningSpriteAry[ i ].alpha = 0.01f;
                }
            }
        }
        //--------------------------------------------------------------------------------------
        void Start ()
        {
            m_ThisPanel = gameObject.GetComponent<UIPanel>();
            m_ThisPanel.alpha = 0.01f;

            // GetComponentsInChildren without arguments skips inactive children, so lightning
            // sprites under inactive objects are not cached or driven.
            m_LightningSpriteAry    = m_LightningRoot.GetComponentsInChildren<UISprite>();
            m_LightningAnimAry      = m_LightningRoot.GetComponentsInChildren<UISpriteAnimation>();
            ActiveLightning(false);
        }
        //--------------------------------------------------------------------------------------
        void Update ()
        {

        }
    }
}
