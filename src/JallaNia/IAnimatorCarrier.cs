/*
 * Runs a callback on this object once the first child Animator's current animation has had time to
 * play out. OnAnimationEnd starts a coroutine that reads the length of the layer-0 state and waits
 * that many seconds; with no Animator it logs an error and fires the callback at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace JallaNia
{
    /// <summary>
    /// 開NEW 動畫 End Trigger
    /// </summary>
    public class IAnimatorCarrier : MonoBehaviour
    {
        /// <summary>
        /// 執行 CallBack
        /// </summary>
        /// <param name="CallBack"></param>
        public void OnAnimationEnd(UnityAction<GameObject> CallBack)
        {
            Animator _Anim = GetComponentInChildren<Animator>();
            if (_Anim == null) {
                Debug.LogError(this.GetType().Name + " OnAnimationEnd Animator not found");
                CallBack(this.gameObject);
                return;
            }

            StartCoroutine(_TriggerEventAsync(_Anim, CallBack));
        }

        private IEnumerator _TriggerEventAsync(Animator Anim, UnityAction<GameObject> CallBack) {
            // Waiting for the end of the frame comes before the state length is read below.
            yield return new WaitForEndOfFrame();
            AnimatorStateInfo _State = Anim.GetCurrentAnimatorStateInfo(0);
            float _Second = _State.length;
            yield return new WaitForSeconds(_Second);
            Debug.Log(this.GetType().Name + " _TriggerEventAsync wait :" + _Second,Debug.PrintLevel.all);
            CallBack(this.gameObject);
        }
    }
}
