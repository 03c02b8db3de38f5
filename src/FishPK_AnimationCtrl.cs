/*
 * Lets an animation report the end of a round by invoking AnimationPlayOver, if a handler is set.
 */
using System;
using UnityEngine;

public class FishPK_AnimationCtrl : MonoBehaviour
{
    public Action AnimationPlayOver;
    public void RoundOver()
    {
        if (AnimationPlayOver != null)
        {
            AnimationPlayOver();
        }
    }
}
