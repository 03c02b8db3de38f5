/// <summary>
/// Pairs a per-step delay with the number of cells it lasts.
/// </summary>
public class LittleMarioTempo
{
	public float m_fInterval;
	public int m_iStep;
}
