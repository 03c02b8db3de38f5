using UnityEngine;

/// <summary>
/// Shows and hides UI objects without deactivating them: a hidden object sits offset to the right
/// along x (so its scripts keep running), a shown one is moved back.
/// </summary>
public static class TigerCtrl
{
    public const float DefaultOffset = 10000f;

    public static void ShowGameObject(GameObject go, bool show, float offset = DefaultOffset)
    {
        if (go == null)
        {
            return;
        }
        Vector3 p = go.transform.localPosition;
        bool hidden = p.x >= offset / 2f;
        if (show && hidden)
        {
            go.transform.localPosition = new Vector3(p.x - offset, p.y, p.z);
        }
        else if (!show && !hidden)
        {
            go.transform.localPosition = new Vector3(p.x + offset, p.y, p.z);
        }
    }

    public static void MoveGameObject(GameObject go, bool show)
    {
        ShowGameObject(go, show);
    }
}
