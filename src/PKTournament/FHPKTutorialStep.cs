/*
 * Base for tutorial step panels: CloseTutorial hides the panel and raises the static close event
 * that FHPKTutorialCtrl listens to, passing m_ret_data, which subclasses fill before calling it.
 */
using UnityEngine;

namespace PKTournament
{
    public class FHPKTutorialStep : MonoBehaviour
    {
        public delegate void CloseTutorialStep(JSON _retData);

        public static event CloseTutorialStep OnCloseTutorialEvent;

        protected JSON m_ret_data;

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Start()
        {
            // Created in Start, so subclasses write to it only after base.Start has run.
            this.m_ret_data = new JSON();
        }

        /// <summary>
        /// 關閉該步驟
        /// </summary>
        public virtual void CloseTutorial()
        {
            gameObject.SetActive(false);

            OnCloseTutorialEvent(this.m_ret_data);
        }
    }
}
