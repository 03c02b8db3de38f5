using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// A machine's free game show in the older framework: the host marks it started when free
    /// spins begin and ending when they are used up, and calls PlayPerform with each spin's
    /// result so it can switch the scenery (returning the seconds the host should wait).
    /// </summary>
    public abstract class FreeGameBase : MonoBehaviour
    {
        protected bool m_IsEnding;

        public bool IsStarted { get; set; }

        public bool IsEnding
        {
            get { return m_IsEnding; }
            set { m_IsEnding = value; }
        }

        public abstract float PlayPerform(int[] nResultAry);
    }
}
