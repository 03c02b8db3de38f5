// Stand-in for the iTween library: Hash, MoveTo (along a "path") and RotateBy, run on the frame loop by
// an iTween component added to the moved GameObject, and iTweenPath (the editor path's nodes).
// Argument names are read without regard to case. A path is a Catmull-Rom curve through its points,
// travelled at even speed; RotateBy's "x"/"y"/"z" are whole turns about the local axes. When the time
// is up the component sends "oncomplete" (with "oncompleteparams") to "oncompletetarget" (default: the
// moved object) and removes itself; "loop" restarts and "pingPong" goes back and forth without end.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutSine, easeInBack, easeInOutBack }
    public enum LoopType { none, loop, pingPong }

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd last argument is dropped silently here, whereas iTween logs an error and returns
        // null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, false);
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, true);

    bool m_Rotate, m_Realtime, m_Backwards;
    float m_Time = 1f, m_Delay, m_Elapsed;
    /// <summary>
    /// The default ease here is easeOutSine; iTween's default is easeOutExpo.
    /// </summary>
    EaseType m_Ease = EaseType.easeOutSine;
    LoopType m_Loop;
    string m_OnComplete;
    GameObject m_OnCompleteTarget;
    object m_OnCompleteParams;
    Vector3[] m_Points;
    float[] m_Lengths;
    Vector3 m_TurnBy;
    Quaternion m_StartRotation;

    static void Launch(GameObject target, Hashtable args, bool rotate)
    {
        var a = new Hashtable();
        foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        var tw = target.AddComponent<iTween>();
        tw.m_Rotate = rotate;
        // A "speed" argument, which iTween accepts in place of "time", is ignored here.
        if (a["time"] != null) tw.m_Time = System.Convert.ToSingle(a["time"]);
        if (a["delay"] != null) tw.m_Delay = System.Convert.ToSingle(a["delay"]);
        if (a["ignoretimescale"] is bool b) tw.m_Realtime = b;
        if (a["easetype"] != null) tw.m_Ease = a["easetype"] is EaseType et ? et : (EaseType)System.Enum.Parse(typeof(EaseType), a["easetype"].ToString());
        if (a["looptype"] != null) tw.m_Loop = a["looptype"] is LoopType lt ? lt : (LoopType)System.Enum.Parse(typeof(LoopType), a["looptype"].ToString());
        tw.m_OnComplete = a["oncomplete"] as string;
        tw.m_OnCompleteTarget = a["oncompletetarget"] as GameObject ?? target;
        tw.m_OnCompleteParams = a["oncompleteparams"];
        if (rotate)
        {
            tw.m_StartRotation = target.transform.localRotation;
            tw.m_TurnBy = new Vector3(Turns(a["x"]), Turns(a["y"]), Turns(a["z"])) * 360f;
        }
        else
        {
            // Only "path" is read. A MoveTo given "position" or "x"/"y"/"z", which iTween moves
            // to, builds a one-point path here and the object stays where it is.
            var nodes = new List<Vector3> { target.transform.position };
            if (a["path"] is Vector3[] v) nodes.AddRange(v);
            else if (a["path"] is Transform[] t) foreach (var x in t) nodes.Add(x.position);
            tw.BuildPath(nodes);
        }
    }

    static float Turns(object v) => v == null ? 0f : System.Convert.ToSingle(v);

    void BuildPath(List<Vector3> wp)
    {
        const int steps = 10;
        var pts = new List<Vector3> { wp[0] };
        for (int i = 0; i < wp.Count - 1; i++)
        {
            Vector3 p0 = wp[Mathf.Max(0, i - 1)], p1 = wp[i], p2 = wp[i + 1], p3 = wp[Mathf.Min(wp.Count - 1, i + 2)];
            for (int s = 1; s <= steps; s++)
            {
                float u = (float)s / steps;
                pts.Add(0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u)));
            }
        }
        m_Points = pts.ToArray();
        m_Lengths = new float[m_Points.Length];
        for (int i = 1; i < m_Points.Length; i++) m_Lengths[i] = m_Lengths[i - 1] + Vector3.Distance(m_Points[i - 1], m_Points[i]);
    }

    void Update()
    {
        float dt = m_Realtime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_Delay > 0f) { m_Delay -= dt; if (m_Delay > 0f) return; dt = -m_Delay; m_Delay = 0f; }
        m_Elapsed += dt;
        float t = m_Time <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / m_Time);
        Apply(Evaluate(m_Backwards ? 1f - t : t));
        if (t < 1f) return;
        if (m_Loop == LoopType.none)
        {
            Destroy(this);
            if (!string.IsNullOrEmpty(m_OnComplete) && m_OnCompleteTarget != null)
                m_OnCompleteTarget.SendMessage(m_OnComplete, m_OnCompleteParams, SendMessageOptions.DontRequireReceiver);
            return;
        }
        m_Elapsed = 0f;
        if (m_Loop == LoopType.pingPong) m_Backwards = !m_Backwards;
    }

    void Apply(float f)
    {
        if (m_Rotate) { transform.localRotation = m_StartRotation * Quaternion.Euler(m_TurnBy * f); return; }
        float total = m_Lengths[m_Lengths.Length - 1], d = Mathf.Clamp01(f) * total;
        int i = 1;
        while (i < m_Points.Length - 1 && m_Lengths[i] < d) i++;
        if (m_Points.Length == 1) { transform.position = m_Points[0]; return; }
        float seg = m_Lengths[i] - m_Lengths[i - 1];
        transform.position = Vector3.LerpUnclamped(m_Points[i - 1], m_Points[i], seg > 0f ? (d - m_Lengths[i - 1]) / seg : 1f);
    }

    float Evaluate(float t)
    {
        const float s = 1.70158f, s2 = s * 1.525f;
        switch (m_Ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
            case EaseType.easeInOutBack:
                return t < 0.5f ? (2f * t) * (2f * t) * ((s2 + 1f) * 2f * t - s2) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((s2 + 1f) * (2f * t - 2f) + s2) + 2f) / 2f;
            default: return Mathf.Sin(t * Mathf.PI / 2f); // easeOutSine
        }
    }
}

/// <summary>A path drawn in the editor: its points.</summary>
public class iTweenPath : MonoBehaviour
{
    public List<Vector3> nodes = new List<Vector3>();
}
