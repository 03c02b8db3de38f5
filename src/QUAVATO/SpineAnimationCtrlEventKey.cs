using System;

namespace QUAVATO
{
    /// <summary>
    /// A SpineAnimationCtrl with a list of animations that code or Animator event keys play by index.
    /// </summary>
    public class SpineAnimationCtrlEventKey : SpineAnimationCtrl
    {
        [Serializable]
        public class SpineAnimationCtrlInfo
        {
            public string m_sAnimationName;
            public bool IsLoop;
        }

        public SpineAnimationCtrlInfo[] m_SpineAnimationCtrlInfoAry = new SpineAnimationCtrlInfo[0];

        /// <summary>Plays entry Index of the list from its beginning; an index outside the list does nothing.</summary>
        public void SetSpineAnimationCtrl(int Index)
        {
            if (Index < 0 || Index >= m_SpineAnimationCtrlInfoAry.Length || m_SpineAnimationCtrlInfoAry[Index] == null)
            {
                return;
            }

            m_sAnimationName = m_SpineAnimationCtrlInfoAry[Index].m_sAnimationName;
            IsLoop = m_SpineAnimationCtrlInfoAry[Index].IsLoop;
            ResetSpineAnima();
        }
    }
}
