using System;

namespace ALLAVEX
{
    /// <summary>The grid main game host (module 2 and 3 machines): as MainGameHost, and it announces each spin it starts.</summary>
    public class MainGameHostPlus_Grid : MainGameHost
    {
        public event Action Event_SpinRequest;
        /// <summary>The machine's spin, bet and start buttons.</summary>
        public InputController InputController;

        /// <summary>Raised with the start game reply's arguments once it is taken in.</summary>
        public event Action<EventArgs> Event_StartGameFinished;

        protected override void OnReceiveStartGameData(object sender, EventArgs e)
        {
            base.OnReceiveStartGameData(sender, e);
            Event_StartGameFinished?.Invoke(e);
        }

        public override void spinWheelRequest()
        {
            if (IsReadyToSpin())
            {
                Event_SpinRequest?.Invoke();
            }
            base.spinWheelRequest();
        }
    }
}
