using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Helpers shared by the slot games: short score strings, NGUI tween starters, Bézier points and
/// range checks.
/// </summary>
public static class SlotBaseFunc
{
    /// <summary>A score with a unit from a thousand up (K, M, B, T) and iDecimals decimals
    /// (rounded down); below a thousand the plain number with separators.</summary>
    public static string ScoreAbbr(double dScore, int iDecimals = 0)
    {
        string[] units = { "", "K", "M", "B", "T" };
        int iUnit = 0;
        double d = dScore;
        while (System.Math.Abs(d) >= 1000 && iUnit < units.Length - 1)
        {
            d /= 1000;
            iUnit++;
        }
        if (iUnit == 0)
        {
            return dScore.ToString("N0", CultureInfo.InvariantCulture);
        }
        double dPow = System.Math.Pow(10, iDecimals);
        d = System.Math.Floor(d * dPow) / dPow;
        return d.ToString("N" + iDecimals, CultureInfo.InvariantCulture) + units[iUnit];
    }

    public static void PlayTweenAlpha(TweenAlpha tween, float fFrom, float fTo, float fDuration)
    {
        if (tween == null)
        {
            return;
        }
        tween.from = fFrom;
        tween.to = fTo;
        tween.duration = fDuration;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public static void PlayTweenColor(TweenColor tween, Color from, Color to, float fDuration)
    {
        if (tween == null)
        {
            return;
        }
        tween.from = from;
        tween.to = to;
        tween.duration = fDuration;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>The quadratic Bézier point at t from p0 through control p1 to p2.</summary>
    public static Vector3 SquareBezier(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float u = 1 - t;
        return u * u * p0 + 2 * u * t * p1 + t * t * p2;
    }

    /// <summary>The cubic Bézier point at t from p0 through controls p1, p2 to p3.</summary>
    public static Vector3 CubeBezier(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1 - t;
        return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
    }

    /// <summary>The Bézier point at t over any number of points (de Casteljau).</summary>
    public static Vector3 RecursiveBezier(List<Vector3> points, float t)
    {
        if (points.Count == 1)
        {
            return points[0];
        }
        List<Vector3> next = new List<Vector3>(points.Count - 1);
        for (int i = 0; i < points.Count - 1; i++)
        {
            next.Add(Vector3.Lerp(points[i], points[i + 1], t));
        }
        return RecursiveBezier(next, t);
    }

    /// <summary>True when iValue lies outside iMin..iMax.</summary>
    public static bool CheckOutOfRange(int iMin, int iMax, int iValue)
    {
        return iValue < iMin || iValue > iMax;
    }
}
