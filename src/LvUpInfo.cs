/// <summary>
/// The pending level-up that LevelUpCtrl holds for the level-up popup (LevelUpTypeMono picks the
/// banner from it).
/// </summary>
public class LvUpInfo
{
    public LevelUpType m_LevelUpType;
}
