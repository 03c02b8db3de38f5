using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite emitter for coin/gem/ticket flights: each Play launches spriteAmount copies of the
/// sprite template, speed seconds apart, under spriteRoot; each flies along worldPath (three points
/// give a curve through the middle one as control point) with each point moved by up to
/// worldPathRandomOffset, eased by tweenType over flyTime seconds, and is removed on landing.
/// PlayAndCallback sends the given message to the target once every sprite in flight has landed.
/// </summary>
public class FireworkManager : MonoBehaviour
{
    public GameObject sprite;                       // template of one flying sprite
    public Transform spriteRoot;
    public Transform[] worldPath;
    public Vector2[] worldPathRandomOffset;
    public int spriteAmount = 1;
    public iTween.EaseType tweenType = iTween.EaseType.linear;
    public float speed = 0.05f;                     // seconds between two sprites of one Play
    public float flyTime = 1f;

    private readonly List<GameObject> m_FlyingList = new List<GameObject>();
    private GameObject m_CallbackTarget;
    private string m_sCallbackName;

    public void Play() { Play(0f, false); }

    public void Play(bool _bClearFlying) { Play(0f, _bClearFlying); }

    public void Play(float _fDelay) { Play(_fDelay, false); }

    /// <summary>Launches after _fDelay seconds; _bClearFlying first removes sprites still in flight.</summary>
    public void Play(float _fDelay, bool _bClearFlying)
    {
        if (_bClearFlying)
        {
            for (int i = 0; i < m_FlyingList.Count; i++)
                if (m_FlyingList[i] != null)
                    Destroy(m_FlyingList[i]);
            m_FlyingList.Clear();
        }
        if (sprite == null || worldPath == null || worldPath.Length == 0)
            return;
        for (int i = 0; i < spriteAmount; i++)
            StartCoroutine(Fly(_fDelay + i * speed));
    }

    public void PlayAndCallback(GameObject _Target, string _sFuncName)
    {
        m_CallbackTarget = _Target;
        m_sCallbackName = _sFuncName;
        Play(0f, false);
        if (m_FlyingList.Count == 0 && (sprite == null || worldPath == null || worldPath.Length == 0))
            SendCallback();
    }

    public void ResetStartLocalPosition(Vector3 _Pos)
    {
        if (worldPath != null && worldPath.Length > 0 && worldPath[0] != null)
            worldPath[0].position = _Pos;
    }

    private IEnumerator Fly(float _fDelay)
    {
        GameObject flyingObj = Instantiate(sprite);
        flyingObj.transform.SetParent(spriteRoot != null ? spriteRoot : transform, false);
        flyingObj.SetActive(false);
        m_FlyingList.Add(flyingObj);
        if (_fDelay > 0f)
            yield return new WaitForSeconds(_fDelay);

        Vector3[] points = new Vector3[worldPath.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = worldPath[i] != null ? worldPath[i].position : transform.position;
            if (worldPathRandomOffset != null && i < worldPathRandomOffset.Length)
            {
                Vector2 range = worldPathRandomOffset[i];
                points[i] += new Vector3(Random.Range(-Mathf.Abs(range.x), Mathf.Abs(range.x)), Random.Range(-Mathf.Abs(range.y), Mathf.Abs(range.y)), 0f);
            }
        }

        if (flyingObj != null)
        {
            flyingObj.SetActive(true);
            flyingObj.transform.position = points[0];
        }
        float t = 0f;
        while (flyingObj != null && t < 1f)
        {
            t = flyTime > 0f ? Mathf.Min(1f, t + Time.deltaTime / flyTime) : 1f;
            flyingObj.transform.position = PathPoint(points, Ease(t));
            if (t < 1f)
                yield return null;
        }

        m_FlyingList.Remove(flyingObj);
        if (flyingObj != null)
            Destroy(flyingObj);
        if (m_FlyingList.Count == 0)
            SendCallback();
    }

    private float Ease(float t)
    {
        switch (tweenType)
        {
            case iTween.EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
            default: return t;
        }
    }

    private static Vector3 PathPoint(Vector3[] p, float t)
    {
        if (p.Length == 1)
            return p[0];
        if (p.Length == 3)
            return (1 - t) * (1 - t) * p[0] + 2 * (1 - t) * t * p[1] + t * t * p[2];
        float f = t * (p.Length - 1);
        int i = Mathf.Min((int)f, p.Length - 2);
        return Vector3.Lerp(p[i], p[i + 1], f - i);
    }

    private void SendCallback()
    {
        if (m_CallbackTarget == null || string.IsNullOrEmpty(m_sCallbackName))
            return;
        GameObject target = m_CallbackTarget;
        string name = m_sCallbackName;
        m_CallbackTarget = null;
        m_sCallbackName = null;
        target.SendMessage(name, SendMessageOptions.DontRequireReceiver);
    }
}
