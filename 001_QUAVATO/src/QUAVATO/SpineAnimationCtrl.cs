using UnityEngine;
namespace QUAVATO
{
    public class SpineAnimationCtrl : MonoBehaviour { }
    public class SpineAnimationCtrlEventKey : MonoBehaviour { }
    public class SpineEventCtrl : MonoBehaviour { }
    public class UIWidgetDepthSorting : MonoBehaviour { }
    public class UISpriteAtlasData { }
    public class UIAnimationData { }
}
