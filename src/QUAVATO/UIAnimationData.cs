using System;
using System.Collections.Generic;

namespace QUAVATO
{
    /// <summary>What a UIMultiAtlasAnimation is to play: atlases, frames and how.</summary>
    public class UIAnimationData
    {
        public UIAtlas[] AtlasAry;
        public List<MultiSpriteData> SpriteList = new List<MultiSpriteData>();
        public bool IsLoop;
        public bool IsFixedSpriteSize;
        public int FramePerSecond = 30;
        /// <summary>Keep the sprite shown before playing, to go back to afterwards.</summary>
        public bool IsSetOriginSpriteData;
        public Action<UIMultiAtlasAnimation> Callback;
    }
}
