/*
 * When OnAnimationEnd is called, raises onAnimationEndCallback if it has subscribers; OnDestroy
 * drops every subscriber.
 */
using UnityEngine;

public class AnimationEventCallback : MonoBehaviour
{
    public event VoidEmptyCallBack onAnimationEndCallback;

    void OnAnimationEnd()
    {
        if(onAnimationEndCallback != null)
        {
            onAnimationEndCallback();
        }
    }

    void OnDestroy()
    {
        onAnimationEndCallback = null;
    }
}
