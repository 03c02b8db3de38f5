namespace ALLAVEX
{
    /// <summary>The reels of a grid machine: a WheelManager whose reels are Wheel_Grid.</summary>
    public class WheelController_Grid : WheelManager
    {
        private Wheel_Grid[] m_GridWheels;

        public new Wheel_Grid[] Wheels
        {
            get
            {
                if (m_GridWheels == null)
                {
                    m_GridWheels = System.Array.ConvertAll(m_Wheels, w => (Wheel_Grid)w);
                }
                return m_GridWheels;
            }
        }
    }
}
