namespace JallaNia
{
    /// <summary>
    /// The thunder skill of the triple-strike crab (item 30006): the thunder gun with its effect and
    /// sign, as SkillThunder; its strike count is set by SkillThunderTwoObject.
    /// </summary>
    public class SkillThunderTwo : SkillThunder
    {
    }
}
