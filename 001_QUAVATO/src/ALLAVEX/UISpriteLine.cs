using UnityEngine;
namespace ALLAVEX
{
    public class UISpriteLine : MonoBehaviour { }
    public class UISpriteLineConfig { }
    public class UICommonUserListItem : MonoBehaviour { }
    public class TweenAlphaTo : MonoBehaviour { }
}
