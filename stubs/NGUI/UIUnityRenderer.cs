// Stand-in for the UIUnityRenderer add-on to NGUI (a Unity renderer drawn in NGUI's widget
// order): the material set here is the one the object's renderer draws with.
using UnityEngine;

public class UIUnityRenderer : UIWidget
{
    public Material material
    {
        get { Renderer r = GetComponent<Renderer>(); return r != null ? r.sharedMaterial : null; }
        set { Renderer r = GetComponent<Renderer>(); if (r != null) r.sharedMaterial = value; }
    }
}
