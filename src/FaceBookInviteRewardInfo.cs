namespace FunctionStructs
{
    /// <summary>
    /// One reward step of the Facebook invite rewards: the invites it needs, its coins and its
    /// state (0 not reached, 1 can be collected, 2 collected).
    /// </summary>
    public class FaceBookInviteRewardInfo
    {
        public int m_iCount;
        public double m_Reward;
        public int m_State;
    }
}
