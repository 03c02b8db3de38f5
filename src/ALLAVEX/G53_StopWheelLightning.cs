/*
 * Flashes one lightning frame per wheel. PlayLightningEffect shows frame _index and plays its
 * animations, then a coroutine hides the frame and pauses them after _time seconds. Start hides
 * and pauses every frame first.
 */
using UnityEngine;
using System.Collections;

namespace ALLAVEX
{
    public class G53_StopWheelLightning : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_LightningFrame;

        //--------------------------------------------------------------------
        public void PlayLightningEffect( float _time , int _index )
        {
            UISpriteAnimation[] anim = m_LightningFrame[_index].GetComponentsInChildren<UISpriteAnimation>();
            for ( int i=0; i<anim.Length; i++) {
                anim[i].Play();
            }
            m_LightningFrame[ _index ].GetComponent<UIWidget>().alpha = 1.0F;

            // Each call starts its own timer, so if a second call on the same index comes before
            // the first timer ends, the frame is still hidden when the first timer runs out.
            StartCoroutine( DelayFadeOutFrame( _time , _index ) );
        }
        //--------------------------------------------------------------------
        IEnumerator DelayFadeOutFrame( float _time , int _index )
        {
            yield return new WaitForSeconds(_time);
            m_LightningFrame[ _index ].GetComponent<UIWidget>().alpha = 0.01F;

            // Looks the child animations up again here instead of reusing the array from the play
            // call.
            UISpriteAnimation[] _AnimAry = m_LightningFrame[_index].GetComponentsInChildren<UISpriteAnimation>();
            for ( int i=0; i<_AnimAry.Length; i++) {
                _AnimAry[i].Pause();
            }
        }

        void Start ()
        {
            for ( int i=0; i<m_LightningFrame.Length; i++ ) {
                m_LightningFrame[ i ].GetComponent<UIWidget>().alpha = 0.01F;

                UISpriteAnimation[] anim = m_LightningFrame[ i ].GetComponentsInChildren<UISpriteAnimation>();
                for ( int j=0;j<anim.Length; j++ ) {
                    anim[ j ].Pause();
                }
            }
        }

        void Update ()
        {

        }
    }
}
