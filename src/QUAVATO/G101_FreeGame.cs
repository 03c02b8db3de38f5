namespace QUAVATO
{
    /// <summary>
    /// This game's free spins (see G56_FreeGame). The feature keeps it told where the cowherd and
    /// weaver feature wilds stand (wheel by row, 0 for none).
    /// </summary>
    public class G101_FreeGame : G56_FreeGame
    {
        private short[][] m_FeatureWildValue;

        public void SetFeatureWildValue(short[][] PeopleResult)
        {
            m_FeatureWildValue = PeopleResult;
        }
    }
}
