/*
 * Color masks selecting one channel of a mask texture; gray weighs red, green and blue a third
 * each.
 */
using UnityEngine;

namespace SoftMasking
{
    public static class MaskChannel
    {
    public static Color alpha    = new Color(0f, 0f, 0f, 1f);
    public static Color red      = new Color(1f, 0f, 0f, 0f);
    public static Color green    = new Color(0f, 1f, 0f, 0f);
    public static Color blue     = new Color(0f, 0f, 1f, 0f);
    public static Color gray     = new Color(1f, 1f, 1f, 0f) / 3f;
    }
}
