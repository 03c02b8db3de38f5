/*
 * Declares serializable UnityEvent subclasses for GameObject, int, double, string and animator
 * state callbacks, so that fields of these types can be set up in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace JallaNia
{
    [System.Serializable]
    public class GameObejectUnityEvent : UnityEvent<GameObject>
    {
    }

    [System.Serializable]
    public class IntegerUnityEvent : UnityEvent<int>
    {
    }

    [System.Serializable]
    public class DoubleUnityEvent : UnityEvent<double>
    {
    }

    [System.Serializable]
    public class StringUnityEvent : UnityEvent<string>
    {
    }

    [System.Serializable]
    public class StateMachineUnityEvent : UnityEvent<Animator,AnimatorStateInfo,int>
    {
    }
}
