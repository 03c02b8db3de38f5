/// <summary>
/// Empty abstract class with no members and no behaviour of its own.
/// </summary>
public abstract class IAIState
{

}
