using System;

namespace ALLAVEX
{
    /// <summary>
    /// A reel of the grid machines: a Wheel that announces each symbol it turns (wheel, symbol
    /// index, symbol), the start of its stop, and, once halted, each shown row from the top down
    /// (wheel, row counted from the bottom, symbol).
    /// </summary>
    public class Wheel_Grid : global::Wheel
    {
        public enum State
        {
            Stop,
            Rotating,
            Stopping,
        }

        public new State Status { get { return (State)base.Status; } }

        public event Action<int, int, Symbol> Event_SymbolChanged;
        public event Action<int> Event_WheelStopping;
        public event Action<int, int, Symbol> Event_PlaySymbolStop;

        protected override void OnSymbolChanged(int SymbolIndex, Symbol Target)
        {
            Event_SymbolChanged?.Invoke(WheelIndex, SymbolIndex, Target);
        }

        protected override void OnStopRequested()
        {
            Event_WheelStopping?.Invoke(WheelIndex);
        }

        protected override void OnStopped()
        {
            for (int _row = Symbols.Length - 2; _row >= 1; _row--)
            {
                Event_PlaySymbolStop?.Invoke(WheelIndex, _row, SymbolAtRow(_row));
            }
            base.OnStopped();
        }
    }
}
