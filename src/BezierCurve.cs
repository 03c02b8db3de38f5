/*
 * Moves m_TweenTarget along a quadratic Bezier curve from a start point to an end point, pulled
 * toward a middle control point. Init fixes the three points from their transforms, each plus a
 * per-axis random offset. Play can redo that and then starts the GO coroutine, which eases
 * progress through m_AnimationCurve and raises OnAnimationFinish when done.
 */
using UnityEngine;
using System.Collections;
using System;

public class BezierCurve : MonoBehaviour
{
    public Action<BezierCurve> OnAnimationFinish;

    public Transform m_TweenTarget;
    public AnimationCurve m_AnimationCurve;

    public Transform m_StartTf;
    public Transform m_EndTf;
    public Transform m_MediumPointTf;

    public float m_AnimationTime = 1;

    public Vector3 m_StartRandomRange = Vector3.zero;
    public Vector3 m_EndRandomRange = Vector3.zero;
    public Vector3 m_MediumRandomRange = Vector3.zero;
    public Vector3 m_RandomRange = Vector3.zero; //for Pay now

    Vector3 m_StartPointV3 = Vector3.zero;
    Vector3 m_EndPointV3 = Vector3.zero;
    Vector3 m_MediumPointV3 = Vector3.zero;
    float m_fUpdateInterval = -1f;

    void Start()
    {
        Init();
    }

    void Init()
    {
        // If any of the three transforms is unset, the points keep their previous values, which
        // start at zero. Each offset is drawn per axis between -range and +range, so a zero range
        // adds nothing.
        if (m_StartTf != null && m_EndTf != null && m_MediumPointTf != null)
        {
            m_StartPointV3 = m_StartTf.position + new Vector3(UnityEngine.Random.Range(-m_StartRandomRange.x, m_StartRandomRange.x), UnityEngine.Random.Range(-m_StartRandomRange.y, m_StartRandomRange.y), UnityEngine.Random.Range(-m_StartRandomRange.z, m_StartRandomRange.z));
            m_EndPointV3 = m_EndTf.position + new Vector3(UnityEngine.Random.Range(-m_EndRandomRange.x, m_EndRandomRange.x), UnityEngine.Random.Range(-m_EndRandomRange.y, m_EndRandomRange.y), UnityEngine.Random.Range(-m_EndRandomRange.z, m_EndRandomRange.z));
            m_MediumPointV3 = m_MediumPointTf.position + new Vector3(UnityEngine.Random.Range(-m_MediumRandomRange.x, m_MediumRandomRange.x), UnityEngine.Random.Range(-m_MediumRandomRange.y, m_MediumRandomRange.y), UnityEngine.Random.Range(-m_MediumRandomRange.z, m_MediumRandomRange.z));
        }
        m_fUpdateInterval = 1f / m_AnimationTime;
    }


    public void Play(bool _isResetPoint = false)
    {
        if (_isResetPoint)
            Init();
        // A running GO is not stopped, so calling Play again during a run leaves two coroutines
        // writing the position.
        StartCoroutine(GO());
    }


    IEnumerator GO()
    {
        float _fTime = 0;
        while (_fTime < 1)
        {
            yield return new WaitForEndOfFrame();
            // Progress is normalized over m_AnimationTime seconds: with 2 s and a 0.016 s frame it
            // grows by 0.008 per frame. The last step can pass 1 before the loop ends.
            _fTime += Time.deltaTime / m_AnimationTime;
            float _fValue = m_AnimationCurve.Evaluate(_fTime);

            // Lerping the two lerps gives the quadratic Bezier: at 0.5 the result is 0.25 start +
            // 0.5 middle + 0.25 end. Unclamped lerps let curve values outside 0..1 overshoot the
            // ends.
            var _v1 = Vector3.LerpUnclamped(m_StartPointV3, m_MediumPointV3, _fValue);
            var _v2 = Vector3.LerpUnclamped(m_MediumPointV3, m_EndPointV3, _fValue);
            var _Final = Vector3.LerpUnclamped(_v1, _v2, _fValue);

            m_TweenTarget.position = _Final;

        }

        if (OnAnimationFinish != null)
        {
            OnAnimationFinish(this);
        }

    }

}
