namespace OceanKing
{
    /// <summary>A running feature that OceanKingFeatureHandler ends when m_WaitTime has passed since m_StartTime.</summary>
    public class FeatureJobData
    {
        public Timer m_StartTime = new Timer();
        public float m_WaitTime;
        public OceanKing_FeatureKind m_Kind;
        public string m_FeatureID;
        public int m_TriggerSeat;

        public FeatureJobData(float waitTime, OceanKing_FeatureKind kind, string featureID, int triggerSeat)
        {
            m_WaitTime = waitTime;
            m_Kind = kind;
            m_FeatureID = featureID;
            m_TriggerSeat = triggerSeat;
        }
    }
}
