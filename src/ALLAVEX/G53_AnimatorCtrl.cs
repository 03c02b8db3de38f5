/*
 * When OnAnimationEnd is called, for instance from an animation event, it disables this
 * GameObject's Animator so the Animator stops writing to its animated properties.
 */
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// Animator修改mointor save
    /// </summary>
    public class G53_AnimatorCtrl : MonoBehaviour
    {
        /// <summary>
        /// animator執行完後讓eventplay禁用 防止save檔紀錄會閃樣
        /// </summary>
        public void OnAnimationEnd()
        {
            Animator aymEvent = gameObject.GetComponent<Animator>();
            aymEvent.enabled = false;
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
