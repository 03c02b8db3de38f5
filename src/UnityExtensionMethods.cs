using UnityEngine;

/// <summary>
/// The game's shorthand on engine types: child look-up by name, transform reset, sprite alpha,
/// moving a point between the main (world) camera and an overlay/UI camera, and putting the
/// main camera back after a shake tween.
/// </summary>
public static class UnityExtensionMethods
{
    /// <summary>The child at the given name or path, or null.</summary>
    public static GameObject FindChild(this GameObject _Obj, string _sName)
    {
        Transform child = _Obj.transform.Find(_sName);
        return child != null ? child.gameObject : null;
    }

    public static GameObject FindChild(this Component _Comp, string _sName)
    {
        return _Comp.gameObject.FindChild(_sName);
    }

    /// <summary>Local position zero, no rotation, scale one.</summary>
    public static void ResetLocal(this Transform _Trans)
    {
        _Trans.localPosition = Vector3.zero;
        _Trans.localRotation = Quaternion.identity;
        _Trans.localScale = Vector3.one;
    }

    public static void SetActive(this Transform _Trans, bool _bActive)
    {
        _Trans.gameObject.SetActive(_bActive);
    }

    public static void SetAlpha(this SpriteRenderer _Renderer, float _fAlpha)
    {
        Color color = _Renderer.color;
        color.a = _fAlpha;
        _Renderer.color = color;
    }

    /// <summary>
    /// The point seen at the same place on screen through another camera: a world position under
    /// _From becomes a world position under _To.
    /// </summary>
    public static Vector3 TransPosition(this Camera _From, Vector3 _Pos, Camera _To)
    {
        return _To.ScreenToWorldPoint(_From.WorldToScreenPoint(_Pos));
    }

    /// <summary>A world position under the main camera, as a position under the overlay camera.</summary>
    public static Vector3 WorldToOverlayPosition(this Vector3 _WorldPos, Camera _OverlayCamera)
    {
        return Camera.main.TransPosition(_WorldPos, _OverlayCamera);
    }

    /// <summary>Puts a camera back at x = y = 0 after a shake, keeping its depth.</summary>
    public static void ResetMainCameraPositionXY(this Camera _Camera)
    {
        if (_Camera == null)
            return;
        Vector3 pos = _Camera.transform.position;
        _Camera.transform.position = new Vector3(0f, 0f, pos.z);
    }

    public static void ResetMainCameraPositionXY()
    {
        Camera.main.ResetMainCameraPositionXY();
    }

    public static void ResetMainCameraRotation()
    {
        if (Camera.main != null)
            Camera.main.transform.rotation = Quaternion.identity;
    }
}
