using System;

namespace ALLAVEX
{
    /// <summary>The module 2 main game host: as MainGameHost, and it announces each spin it starts.</summary>
    public class MainGameHostVer2 : MainGameHost
    {
        public event Action OnReadyToSpinEvent;

        public override void spinWheelRequest()
        {
            if (IsReadyToSpin())
            {
                OnReadyToSpinEvent?.Invoke();
            }
            base.spinWheelRequest();
        }
    }
}
