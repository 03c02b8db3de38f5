namespace ALLAVEX
{
    /// <summary>Machine 51's little wheel: its own reels, spun and stopped on the result it is given.</summary>
    public class G51_LittleWheelCtrl : WheelManager
    {
        public void StartSpin()
        {
            SpinAll();
        }

        public void StopWheelRequest(int[] Result)
        {
            StopAll(Result, null);
        }

        /// <summary>Shows again every symbol a zoom hid.</summary>
        public void ResetSymbol()
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                for (int j = 0; j < m_Wheels[i].Symbols.Length; j++)
                {
                    m_Wheels[i].Symbols[j].gameObject.SetActive(true);
                }
            }
        }
    }
}
