using System;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The older framework's win counter: it counts the win up on WinNumber (announcing each
    /// update, with whether it animates and for how long) or stops the count at once.
    /// </summary>
    public class AwardDisplayControl : MonoBehaviour
    {
        public class UpdateWinNumberEventArgs : EventArgs
        {
            public bool m_bUseAnimation;
            public float m_fWinTime;
        }

        public static event EventHandler UpdateWinNumberEvent;
        public static event EventHandler ForceStopWinNumberEvent;
        /// <summary>Raised when a round's scatter award (free spins won) is shown.</summary>
        public event Action Event_ShowScatterAward;

        public NumberAnimation WinNumber;
        [SerializeField] private float m_fWinTime = 1f;
        [SerializeField] private float m_fBigWinTime = 3f;

        /// <summary>Counts up to this round's win; a big win counts longer.</summary>
        public void UpdateWinNumbers(bool bUseAnimation, bool bIsBigWin)
        {
            var _args = new UpdateWinNumberEventArgs { m_bUseAnimation = bUseAnimation, m_fWinTime = bIsBigWin ? m_fBigWinTime : m_fWinTime };
            double _win = GameData.Instance.ThisWinNum;
            if (WinNumber != null)
            {
                if (bUseAnimation)
                {
                    WinNumber.m_fTotalAnimationTime = _args.m_fWinTime;
                    WinNumber.SetTargetNumberWithAnumation(_win);
                }
                else
                {
                    WinNumber.SetNowNumber(_win);
                }
            }
            UpdateWinNumberEvent?.Invoke(this, _args);
        }

        public void ShowScatterAward()
        {
            Event_ShowScatterAward?.Invoke();
        }

        public void ForceStopWinNumber()
        {
            if (WinNumber != null)
            {
                WinNumber.SetNowNumber(GameData.Instance.ThisWinNum);
            }
            ForceStopWinNumberEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
