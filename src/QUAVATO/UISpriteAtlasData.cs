namespace QUAVATO
{
    /// <summary>An atlas and a sprite name of it, kept to put a UISprite back as it was.</summary>
    public class UISpriteAtlasData
    {
        public UIAtlas AtlasData;
        public string SpriteName;

        public UISpriteAtlasData(UIAtlas Atlas, string Name)
        {
            ResetAtlasData(Atlas, Name);
        }

        public void ResetAtlasData(UIAtlas Atlas, string Name)
        {
            AtlasData = Atlas;
            SpriteName = Name;
        }
    }
}
