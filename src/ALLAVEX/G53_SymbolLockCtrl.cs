/*
 * Shows lock sprites over a grid of wheels. m_SymbolLockList holds SYMBOL_AMOUNT consecutive
 * entries per wheel, first wheel first. Single symbols are shown by ID with a delay or a fade,
 * whole wheels by a flag array, and AllSymbolDisable hides the whole list. The per-symbol methods
 * add 4 to the index, so their index 0 is the first entry of the second wheel.
 */
using UnityEngine;
using System.Collections;

namespace ALLAVEX
{
    public class G53_SymbolLockCtrl : MonoBehaviour
    {
        private const int SYMBOL_AMOUNT = 4;
        [SerializeField]
        private UISprite[] m_SymbolLockList;
        [SerializeField]
        private string m_sHerculesSymName;
        [SerializeField]
        private string m_sWildSymName;
        [SerializeField]
        private int m_iHerculesID;
        [SerializeField]
        private int m_iWildID;


        // Use this for initialization
        void Start ()
        {
        }

        // Update is called once per frame
        void Update ()
        {

        }

        public void Show1stWheelLock( bool _active )
        {
            // Covers only the first four entries and always uses m_sHerculesSymName, so the list
            // must hold at least four entries.
            for ( int i=0; i<SYMBOL_AMOUNT; i++ ) {
                m_SymbolLockList[ i ].spriteName = m_sHerculesSymName;
                if ( _active ) {
                    m_SymbolLockList[ i ].alpha = 1.0F;
                }else {
                    m_SymbolLockList[ i ].alpha = 0.01F;
                }
            }
        }

        public void AllSymbolDisable()
        {
            // 開始獎數表演時，全部重置
            for ( int i=0; i<m_SymbolLockList.Length; i++ ) {
                m_SymbolLockList[ i ].alpha = 0.01F;
            }
        }

        //------------------------------------------------------------------------------
        public void ActiveLockSymbol( int _id , int _index , bool _active , float _time )
        {
            StartCoroutine( DelayActiveLockSymbol( _id , _index , _active , _time ) );
        }

        public void fadeInLockSym( int _id , int _index , float _time)
        {
            // An ID that matches neither configured ID keeps the entry's current sprite name.
            // Example: _index 2 addresses entry 6.
            _index += 4;

            if ( _id == m_iHerculesID ){
                m_SymbolLockList[ _index ].spriteName = m_sHerculesSymName;
            }else if( _id == m_iWildID ){
                m_SymbolLockList[ _index ].spriteName = m_sWildSymName;
            }

            TweenAlpha alphaCompt = m_SymbolLockList[ _index ].gameObject.GetComponent<TweenAlpha>();
            if ( alphaCompt == null ) {
                alphaCompt = m_SymbolLockList[ _index ].gameObject.AddComponent<TweenAlpha>();
            }
            alphaCompt.enabled = false;
            alphaCompt.Reset();
            alphaCompt.from = 0.01F;
            alphaCompt.to = 1.0F;
            alphaCompt.duration = _time;
            alphaCompt.enabled = true;
        }

        IEnumerator DelayActiveLockSymbol( int _id , int _index , bool _active , float _time )
        {
            // Here _time is a wait before the change, unlike in fadeInLockSym, where it is the
            // length of the fade.
            yield return new WaitForSeconds(_time);
            _index += 4;

            if ( _id == m_iHerculesID ){
                m_SymbolLockList[ _index ].spriteName = m_sHerculesSymName;
            }else if( _id == m_iWildID ){
                m_SymbolLockList[ _index ].spriteName = m_sWildSymName;
            }
            if ( _active ) {
                m_SymbolLockList[ _index ].alpha = 1.0F;
            }else {
                m_SymbolLockList[ _index ].alpha = 0.01F;
            }

        }

        /// <summary>
        /// Returned as an enumerator, so it has an effect only when run through StartCoroutine.
        /// Wheel 0 is skipped, and each later wheel whose flag is 1 has entries i*4 to i*4+3 set.
        /// Example: flags {1, 0, 1} change entries 8 to 11 only.
        /// </summary>
        public IEnumerator ActiveSingleWheelLock( short[] _wheel , bool _active , float _time )
        {
            yield return new WaitForSeconds(_time);

            for ( int i=1; i<_wheel.Length; i++ ){
                if ( _wheel[i] == 1 ) {
                    for ( int j=( i*SYMBOL_AMOUNT ); j<( i+1 )*SYMBOL_AMOUNT; j++ ) {
                        if ( _active ) {
                            m_SymbolLockList[ j ].alpha = 1.0F;
                        }else {
                            m_SymbolLockList[ j ].alpha = 0.01F;
                        }
                    }
                }
            }
        }
    }
}
