using UnityEngine;

/// <summary>
/// Scale for an object whose layout was drawn for a given screen size, under the 640-high UI root
/// (BaseFunc.s_f1920x1080ScaleSize for 1920x1080 layouts).
/// </summary>
public static class GameObjectScaleCtrl
{
    public enum ObjectCreateForScreenSizeType
    {
        CREATE_FOR_SCREEN_1920x1080,
    }

    public static Vector3 GetScaleV3ByScreenSizeType(ObjectCreateForScreenSizeType _Type)
    {
        switch (_Type)
        {
            case ObjectCreateForScreenSizeType.CREATE_FOR_SCREEN_1920x1080:
                return Vector3.one * BaseFunc.s_f1920x1080ScaleSize;
            default:
                return Vector3.one;
        }
    }
}
