/*
 * Plays a chain of Spine animations each time the object is enabled. The first name plays once
 * from a reset, and the remaining names are queued in order with no delay. Disabling the object
 * resets it to the first name.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G84_PrewinAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl;

        [System.Serializable]
        public class AnimNameReorderList : ReorderableList<string> { }

        private int m_AnimNameListCount;

        /// <summary>
        /// 第一個為起始動畫，其餘依序接著播放
        /// </summary>
        [SerializeField]
        AnimNameReorderList m_AnimNameList = new AnimNameReorderList();

        private void Awake()
        {
            // Cached once, so list changes made after Awake are ignored.
            m_AnimNameListCount = m_AnimNameList.Count;
        }

        void OnEnable()
        {
            SetAnima();

            // Starts at 1 because SetAnima already played index 0.
            for (int i = 1; i < m_AnimNameListCount; i++)
            {
                m_SpineAnimCtrl.AddSpineAnima(m_AnimNameList[i], false, 0f);
            }
        }

        private void OnDisable()
        {
            SetAnima();
        }

        private void SetAnima()
        {
            // An empty list leaves the Spine controller untouched.
            if (m_AnimNameListCount > 0)
            {
                m_SpineAnimCtrl.m_sAnimationName = m_AnimNameList[0];
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima(-1);
            }
        }
    }
}
