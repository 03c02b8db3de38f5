/// <summary>One frame of a frame animation over several atlases: the atlas's index and the sprite's name.</summary>
public class MultiSpriteData
{
    public int AtlasID;
    public string SpriteName;

    public MultiSpriteData(int AtlasIndex, string Name)
    {
        AtlasID = AtlasIndex;
        SpriteName = Name;
    }
}
